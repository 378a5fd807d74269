/*
 * Holds fixed names for device tree nodes: selection names first, then the names used by the Edit
 * Configuration and Download Configuration features. Every member is const, so callers compile the
 * string value in, and a changed value reaches another assembly only after that assembly is
 * rebuilt.
 */
using System;
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public static class DeviceInfoTreeConstants
    {
        public const string SelectionNameSerialPort = "SerialPort";
        public const string SelectionNameUSBPort = "USBPort";
        public const string SelectionNameEthernet = "Ethernet";
        public const string SelectionNameEmbeddedIO = "EmbeddedIO";
        public const string SelectionNameSlotPrefix = "Slot";
        public const string SelectionNameExpansionIOPrefix = "ExpansionIO";
        public const string SelectionNameAxis = "Axis";
        public const string SelectionMemoryCard = "SDCard";
        public const string SelectionNameLCDModule = "LCDModule";
        // Names for device tree nodes as used by Edit Configuration feature
        public const string MotionFeatureName = "Motion";
        public const string ExpModuleFeatureName = "Expansion Modules";
        public const string GeneralNodeName = "General";
        // Names for device tree nodes as used by Download Configuration feature
        public const string ControllerFeatureName = "Controller";
        /// <summary>
        /// Same value as SelectionNameEthernet, so comparing the strings alone cannot tell the two
        /// apart.
        /// </summary>
        public const string EthernetSubFeatureName = "Ethernet";
        public const string PlugInbFeatureName = "Plug-In Modules";
        public const string ModbusMappingSubFeatureName = "ModbusMapping";
        public const string DatalogFeatureName = "Datalog";
        public const string RecipeFeatureName = "Recipe";
        public const string RemoteLCDFeatureName = "RemoteLCD";
        /// <summary>
        /// Not the same string as SelectionMemoryCard, which is SDCard, so the selection name and
        /// this feature name never match.
        /// </summary>
        public const string MemoryCardFeatureName = "Memory Card";
        public const string StartupFeatureName = "Startup";
        public const string MemoryUsageFeatureName = "Memory";
    }
}
