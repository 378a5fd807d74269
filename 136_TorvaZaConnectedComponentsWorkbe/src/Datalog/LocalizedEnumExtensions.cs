/*
 * Turns datalog/recipe separator enum values into localized display names, yielding one resource
 * string per input value in the same order as the input.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Datalog
{
    using System.Collections.Generic;
    using Micro800DeviceDetailsDataModel.DLGRCP;
    using SELDALOR.Micro800.Globalization;

    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Runs as a lazy iterator, so nothing is read until the result is enumerated, and a null
        /// source throws only then; duplicate inputs produce duplicate names.
        /// </summary>
        public static IEnumerable<string> GetLocalizedSeparatorNames(this IEnumerable<DLGRCP_SEPARATOR> enumValues)
        {
            foreach (DLGRCP_SEPARATOR e in enumValues)
            {
                switch (e)
                {
                    case DLGRCP_SEPARATOR.DLGRCP_SEPARATOR_COMMA:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorComma;
                        break;
                    case DLGRCP_SEPARATOR.DLGRCP_SEPARATOR_SEMICOLON:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorSemiColon;
                        break;
                    case DLGRCP_SEPARATOR.DLGRCP_SEPARATOR_SPACE:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorSpace;
                        break;
                    case DLGRCP_SEPARATOR.DLGRCP_SEPARATOR_TAB:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorTab;
                        break;
                    // Any value other than the four listed separators, including an out-of-range
                    // cast, maps to the undefined-separator text.
                    default:
                        yield return DataAndMetadataRes.DatalogRecipeSeparatorUndefined;
                        break;
                }
            }
        }
    }
}
