using System;
using System.CodeDom.Compiler;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Selections
{
    /// <summary>
    /// Represenst the structure of a single choice
    /// </summary>
    [Serializable]
    public class SelectionChoice
    {
        /// <summary>
        /// The text of the selected choice
        /// </summary>
        public String ChoiceText { get; set; }

        /// <summary>
        /// The value of the selected choice
        /// </summary>
        public UInt16 ChoiceValue { get; set; }

        /// <summary>
        /// Overridden ToString(), so that ResponseData property shows the Text value of this class
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lets a SelectionChoice display as its text wherever it is shown as an object.
            return ChoiceText;
        }

        public SelectionChoice()
        {
            // Defaults the text to empty rather than null, so ToString never returns null for a
            // new instance.
            ChoiceText = String.Empty;
        }
    }
    /// <summary>
    /// A simple class containing two attributes of the Class 26 instances of interest.
    /// </summary>
    public static class DdbSelectionInstances
    {
        /// <summary>
        /// Full 32-bit instance ids; the translator casts them to UInt16 when it builds a request,
        /// so only the low word is sent.
        /// </summary>
        private const UInt32 accessLevelSelectionInstance = 0x010001;

        private const UInt32 userSetSelectionInstance = 0x010002;

        public static UInt32 AccessLevelSelectionInstance
        {
            get { return accessLevelSelectionInstance; }
        }

        public static UInt32 UserSetSelectionInstance
        {
            get { return userSetSelectionInstance; }
        }
    }
}
