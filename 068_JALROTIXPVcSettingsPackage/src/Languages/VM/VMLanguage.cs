using System;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PVcSettingsPackage.Languages.VM
{
    /// <summary>
    /// Wraps a language identifier for list binding; DisplayName is used as the shown text and
    /// LangId as the value.
    /// </summary>
    public class VMLanguage
    {
        #region Members
        /// <summary>
        /// Numeric value representing a language.
        /// </summary>
        private EnumLanguage m_LangId;
        #endregion

        #region Properties
        /// <summary>
        /// Language identifier
        /// </summary>
        public EnumLanguage LangId
        {
            get
            {
                return m_LangId;
            }
        }

        /// <summary>
        /// Get the display name of the language.
        /// </summary>
        public String DisplayName
        {
            get
            {
                // A new converter is made on every read of the name.
                LanguageEnumConverter decl = new LanguageEnumConverter();
                String langIdName = (String)decl.ConvertTo(m_LangId, typeof(String));
                int id = Convert.ToInt32(m_LangId);
                // Appends the numeric identifier, for example a name with value 1033 shows as
                // "Name (1033)".
                return langIdName + " (" + id.ToString() + ")";
            }
        }
        #endregion

        /// <summary>
        /// Initialize and instance.
        /// </summary>
        public VMLanguage(EnumLanguage langId)
        {
            m_LangId = langId;
        }
    }
}
