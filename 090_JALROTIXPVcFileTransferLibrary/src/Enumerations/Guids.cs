namespace JALROTIX.PVcFileTransferLibrary.Enumerations
{
    #region Using
    using System;
    using System.Reflection;
    using System.ComponentModel;
    #endregion Using

    /// <summary>
    /// EnumEx class provides extension methods for enumeration type
    /// </summary>
    public static class EnumEx
    {
        /// <summary>
        /// this is an extension method for the enumeration type, which gets the description from enumeration.
        /// </summary>
        /// <param name="value">enumeration value</param>
        /// <returns>description</returns>
        public static string GetDescriptionFromEnum(this Enum value)
        {
            // Returns null rather than throwing when the value has no named member (for example a
            // combined flags value) or when the member carries no DescriptionAttribute.
            Type type = value.GetType();
            string name = Enum.GetName(type, value);

            if (name != null)
            {
                FieldInfo field = type.GetField(name);

                if (field != null)
                {
                    DescriptionAttribute descriptionAttribute =
                        Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;

                    if (descriptionAttribute != null)
                    {
                        return descriptionAttribute.Description;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// PVcGuid class provides guids for packages and pane.
    /// </summary>
    public class PVcGuid
    {
        // This very pane guid can be found in FileTransferDisplay.cs in PVcPackage project.
        // Be sure to keep the two guids identical.
        public const string GuidPVcDownloadOutputWindowPaneString = "910006CB-8D3B-4ae8-9286-CB2A67DCB5B5";
        /// <summary>
        /// Parsed once at type load so callers pass the same Guid to GetPane and CreatePane; a
        /// malformed string here fails the first use of the class.
        /// </summary>
        public static readonly Guid GuidPVcDownloadOutputWindowPane = new Guid(GuidPVcDownloadOutputWindowPaneString);
    }
}
