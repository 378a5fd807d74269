/*
 * Checks a proposed target controller name for a WPF binding and returns a failed result with a
 * localized message at the first rule it breaks. The rules are checked in this order: the name is
 * blank, it contains a space, it contains a reserved character, or it matches an existing project
 * node name ignoring case. Existing names come from the bridge manager's project node name list.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Globalization;

    using SELDALOR.Micro800.Globalization;
    using CCWSingltonInstance = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

    /// <summary>
    /// Custom validation rule to validate the target controller name against the special characters and matching with existing devices in the project.  
    /// </summary>
    public class ControllerNameValidators : ValidationRule
    {
        /// <summary>
        /// Characters rejected anywhere in the name, so "PLC:1" or "A/B" fails.
        /// </summary>
        private readonly char[] SpecialChars = @"\/:*?""<>|".ToCharArray();

        /// <summary>
        /// Called when validating the target controller name.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns>Validation rule</returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string name = value as string;

            // Whitespace-only input such as "   " counts as empty. This check runs before the
            // space check, so blank input gets the empty message instead of the spaces message.
            if (string.IsNullOrEmpty(name.Trim()))
            {
                return new ValidationResult(false, PresentationAndUIRes.ControllerChangeTargetControllerEmptyValidationError);
            }

            if (name.Contains(" "))
            {
                return new ValidationResult(false, PresentationAndUIRes.ControllerChangeTargetControllerSpacesValidationError);
            }

            int index = name.IndexOfAny(SpecialChars);
            if (index != -1)
            {
                return new ValidationResult(false, PresentationAndUIRes.ControllerChangeControllerNameSpecialCharactersValidationError1);
            }

            List<string> projectNodeNameList = CCWSingltonInstance.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.ProjectNodeNameList) as List<string>;

            // With no list or an empty list, the duplicate check is skipped and the name passes.
            if (projectNodeNameList != null && projectNodeNameList.Count > 0)
            {
                projectNodeNameList = FormatProjectNodeNameList(projectNodeNameList);
                // Both sides are lowercased invariantly, so typed "Plc1" matches a node stored as
                // "PLC1*".
                if (projectNodeNameList.Contains(name.ToLowerInvariant()))
                {
                    return new ValidationResult(false, PresentationAndUIRes.ControllerChangeTargetControllerSameNameError);
                }
            }

            return new ValidationResult(true, null);
        }

        private List<string> FormatProjectNodeNameList(List<string> ProjectNodeNameList)
        {
            for (int i = 0; i<ProjectNodeNameList.Count; i++)
            {
                // Edits the entries in place and returns the same list. For example, "PLC1*"
                // becomes "plc1".
                ProjectNodeNameList[i] = ProjectNodeNameList[i].Replace("*", "").ToLowerInvariant();
            }

            return ProjectNodeNameList;
        }
    }
}
