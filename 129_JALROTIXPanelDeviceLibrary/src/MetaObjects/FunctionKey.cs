/*
 * Represents a function-key assignment as an integer, where 1 to 12 name a key and any other value
 * means none. It converts between that integer and names such as "F3", showing the localized None
 * text when there is no name. Each key also carries a device data service reference, which the
 * copy constructor shares.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class FunctionKey
    {
        public const int NUM_OF_FUNC_KEY = 12;

        public FunctionKey()
        {
        }
        public FunctionKey(FunctionKey key)
        {
            // The service reference is shared with the source key, not duplicated.
            m_DevDataSvc = key.m_DevDataSvc;
            m_KeyValue = key.m_KeyValue;
        }

        int m_KeyValue;
        public int KeyValue
        {
            get { return m_KeyValue; }
            set
            {
                m_KeyValue = value;
            }
        }


        public string KeyName
        {
            get
            {
                // Only values 1 to 12 have a name; 0 or any out-of-range value, which the KeyValue
                // setter accepts without checking, yields an empty string.
                if (m_KeyValue >= 1 && m_KeyValue <= NUM_OF_FUNC_KEY)
                    return "F" + m_KeyValue.ToString();
                return "";
            }
            set
            {
                string key = value;
                if (key.Length > 0)
                {
                    int keyValue;
                    // The first character is skipped unchecked and the rest is parsed, so "F5"
                    // gives 5, while "F13" or "Fx" throws.
                    if (int.TryParse(key.Substring(1), out keyValue))
                    {
                        if (keyValue >= 1 && keyValue <= NUM_OF_FUNC_KEY)
                        {
                            m_KeyValue = keyValue;
                        }
                        else
                        {
                            throw new System.Exception("Invalid Function Key.");
                        }
                    }
                    else
                    {
                        throw new System.Exception("Invalid Function Key.");
                    }
                }
                else
                {
                    // An empty name clears the key to 0, which reads back as an empty KeyName.
                    m_KeyValue = 0;
                }
            }

        }

public static readonly string NONE_KEY = PVcPanelDeviceLibStrRes.None;
        public string KeyNameDisplay
        {
            get
            {
                if (KeyName.Length == 0)
                    return NONE_KEY;
                else
                    return KeyName;
            }
        }

        IDeviceDataService m_DevDataSvc;
        public void SetDeviceDataService(IDeviceDataService svc)
        {
            m_DevDataSvc = svc;
        }

        public IDeviceDataService GetDeviceDataService()
        {
            return m_DevDataSvc;
        }


        public override string ToString()
        {
            return KeyNameDisplay;
        }

    }
}
