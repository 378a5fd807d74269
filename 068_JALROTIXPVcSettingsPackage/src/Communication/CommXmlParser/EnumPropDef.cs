namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    /// <summary>
    /// One choice of an enumerated driver property: InternalName is the stored name, DisplayName is
    /// what is shown.
    /// </summary>
    public class EnumPropDef
    {
        public string InternalName
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// It may be a string or a number. Of the type object.
        /// </summary>
        public object Value
        {
            get;
            set;
        }
    }
}
