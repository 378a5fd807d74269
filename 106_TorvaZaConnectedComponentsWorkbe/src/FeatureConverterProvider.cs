/*
 * Maps converter id strings to a shared IFeatureConverter instance. The static constructor creates
 * one instance of each converter before the class is first used. GetFeatureConverter hands that
 * same instance to every caller asking for its id, so any state a converter keeps is shared across
 * lookups.
 */
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public  class FeatureConverterProvider
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards. Keys are compared with
        /// the default case-sensitive string comparer, so ids must match exactly.
        /// </summary>
        private static Dictionary<string, IFeatureConverter> converterDic;
        static FeatureConverterProvider()
        {
            converterDic = new Dictionary<string, IFeatureConverter>();
            converterDic.Add("ExpansionIOConverter",new ExpansionIOConverter());
            converterDic.Add("FeatureConverterBase", new FeatureConverterBase());
            converterDic.Add("IdentityConverter", new IdentityConverter());
            converterDic.Add("InterruptConverter", new InterruptConverter());
            converterDic.Add("MotionConverter", new MotionConverter());
            converterDic.Add("SerialPortConverter", new SerialPortConverter());
            converterDic.Add("UPMConfigConverter", new UPMConfigConverter());
            converterDic.Add("EmbeddedIOConverter", new EmbeddedIOConverter());
            converterDic.Add("ModbusMappingConverter", new ModbusMappingConverter());
            converterDic.Add("StartupConverter", new StartupConverter());
            converterDic.Add("UsbPortConverter", new UsbPortConverter());
            converterDic.Add("DateTimeConverter", new DateTimeConverter());
            converterDic.Add("RemoteLCDConverter", new RemoteLCDConverter());
            converterDic.Add("DatalogConverter", new DatalogConverter());
            converterDic.Add("RecipeConverter", new RecipeConverter());
            converterDic.Add("UPMIOConverter", new UPMIOConverter());
            converterDic.Add("UPMMemRTCConverter", new UPMMemRTCConverter());
            converterDic.Add("UPMSerialConverter", new UPMSerialConverter());
            converterDic.Add("UPMTrimPotConverter", new UPMTrimPotConverter());
            converterDic.Add("UPMHSCConverter", new UPMHSCConverter());
            converterDic.Add("FBMotionConverter", new FBMotionConverter());
            converterDic.Add("HSCAppModeConverter", new HSCAppModeConverter());
        }
        /// <summary>
        /// Returns the registered instance for a known id and null for an unknown one. A null id
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static IFeatureConverter GetFeatureConverter(string converterId)
        {
            IFeatureConverter converter = null;

            if(converterDic.TryGetValue(converterId, out converter))
                return converter;

            return null;
        }
    }
}
