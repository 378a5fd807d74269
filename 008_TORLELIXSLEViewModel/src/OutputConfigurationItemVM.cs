/*
 * Pairs an embedded terminal type with the text shown for it and a group caption, so a list of
 * choices can be displayed and grouped while the chosen item still carries its type value.
 */
using System.Windows;
using TORLELIX.ModelInterface;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;

namespace TORLELIX.SLE.ViewModel
{
    public class OutputConfigurationItemVM : VMBase
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="realValue">the real value of this item</param>
        /// <param name="displayText">the text to be displayed</param>
        public OutputConfigurationItemVM(EmbededTerminalType realValue, string displayText, string group)
            : base(null)
        {
            Type = realValue;
            DisplayText = displayText;
            Group = group;
        }

        /// <summary>
        /// Uses the localized terminal output configuration caption as the group when none is
        /// given.
        /// </summary>
        public OutputConfigurationItemVM(EmbededTerminalType realValue, string displayText)
            : this(realValue, displayText, SafetyLogicEditorVMRes.TerminalOutputConfigurationGroupCaption)
        {
        }

        #endregion

        #region Public properties

        public EmbededTerminalType Type { get; set; }
        public string DisplayText { get; set; }
        public string Group { get; set; }

        #endregion

        #region ToString

        /// <summary>
        /// Returning DisplayText lets controls that show items through ToString display the text.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }

        #endregion
    }
}
