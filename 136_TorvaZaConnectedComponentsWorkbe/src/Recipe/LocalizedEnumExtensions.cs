/*
 * Maps each separator enum value to its localized display name from resources, yielding one name
 * per input value in input order. A value outside the four handled separators maps to the
 * undefined-separator text instead of throwing, so the output always has as many names as the
 * input has values.
 */
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Recipe
{
    public static class LocalizedEnumExtensions
    {
        public static IEnumerable<string> GetLocalizedSeparatorNames(this IEnumerable<DLGRCP_SEPARATOR> enumValues)
        {
            // Because of yield, nothing runs until the caller enumerates, and resources are read
            // again on each re-enumeration.
            foreach (var e in enumValues)
            {
                switch (e)
                {
                    case DLGRCP_SEPARATOR.COMMA:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorComma;
                        break;
                    case DLGRCP_SEPARATOR.SEMICOLON:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorSemiColon;
                        break;
                    case DLGRCP_SEPARATOR.SPACE:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorSpace;
                        break;
                    case DLGRCP_SEPARATOR.TAB:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorTab;
                        break;
                    default:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorUndefined;
                        break;
                }
            }
        }
    }
}
