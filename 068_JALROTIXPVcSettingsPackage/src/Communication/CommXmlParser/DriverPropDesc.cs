/*
 * Holds the attributes read from one driver element. DriverInfoExtractor sets Description from
 * Connection and Text, and any attribute the element lacks stays null.
 */
namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    public class DriverPropDesc
    {
        public string Key 
        { 
            get; 
            set; 
        }
        public string Value 
        { 
            get; 
            set; 
        }
        public string Connection 
        { 
            get; 
            set; 
        }
        public string Dll 
        { 
            get; 
            set; 
        }
        public string Text 
        { 
            get; 
            set; 
        }
        public string Description 
        { 
            get; 
            set; 
        }
    }
}
