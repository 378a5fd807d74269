/*
 * Holds one text entry: an Id, a location type and the string itself, which starts empty rather
 * than null. Id carries no RuntimeProperty attribute.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.CommonLibrary.Runtime.LocaleManager
{
    public class TextRecord
    {
        private int m_Id;
        private EnumTextLocationType m_TextLocType;
        private string m_Text = string.Empty;

        public int Id { get { return m_Id; } set { m_Id = value; } }

        [RuntimeProperty(Name = "TextLocationType")]   
        public EnumTextLocationType TextLocType { set { m_TextLocType = value; } get { return m_TextLocType; } }

        /// <summary>
        /// The attribute name is "TextString", not "Text", and stays so if the property is renamed.
        /// </summary>
        [RuntimeProperty(Name = "TextString")]
        public string Text { set { m_Text = value; } get { return m_Text; } }
    }
}
