using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Class, instance and attribute numbers of the DPI objects that the translators address.
    /// </summary>
    public static class DpiClasses
    {
        public const byte FileObjectClass = 0x11;
        public const byte InternalDeviceObjectClass = 0x27;
    }

    public static class InternalDeviceObjectClasses
    {
        public const byte Time = 0x2C;
    }

    public static class DpiInstance
    {
        public const ushort InstanceZero = 0;
    }

    public static class DpiTimeObjectInstances
    {
        /// <summary>Instance 0 holds the attributes of the time object as a whole.</summary>
        public const ushort DpiTimer = 0;
    }

    public static class DpiTimeObjectAttributes
    {
        public const byte NumberOfInstances = 2;
        public const byte FirstDeviceSpecificTimer = 3;
        public const byte TimeCommandWrite = 4;
        public const byte NumberOfSupportedTimeZones = 5;
        public const byte TimeZoneList = 6;
        public const byte ActiveTimeZoneID = 7;
        public const byte ActiveTimeZoneData = 8;
        public const byte CustomTimeZoneData = 9;
        public const byte ActiveTimeZoneListIndex = 10;
    }

    public static class DpiTimeDeviceSpecificTimerAttributes
    {
        public const byte TimerText = 1;
        public const byte TimerValue = 2;
        public const byte TimerDescriptorOptions = 3;
        public const byte InternationalTimerText = 4;
        public const byte ClockStatusBit = 5;
        public const byte ClockOptionsBit = 6;
        public const byte ClockOptionsEnableBit = 7;
    }

    /// <summary>Attributes of the network (router) object.</summary>
    public static class RouterSmall
    {
        public const byte NumberOfInstances = 2;
        public const byte NetworkText = 3;
        public const byte DataSizeNetworkAddress = 4;
        public const byte MinAddr = 5;
        public const byte MaxAddr = 6;
        public const byte NetAddr = 7;
        public const byte NetworkStatus = 8;
        public const byte NetworkDescriptorBits = 9;
        public const byte NetworkMask = 10;
        public const byte GatewayAddr = 11;
        public const byte RoutingSwitchMethod = 12;
        public const byte DHCPEnable = 13;
        public const byte SwitchesActive = 14;
    }

    /// <summary>The CIP access object (same numbers as the DSI CIP access translator).</summary>
    public static class CipClassType
    {
        public const byte CipAccess = 46;
    }

    public static class CipAccessAttribute
    {
        public const byte MessageFragmentSize = 1;
        /// <summary>Read on instance 0.</summary>
        public const byte MaxInstance = 2;
        /// <summary>Written on the connected-port instance.</summary>
        public const byte DataToSend = 2;
        public const byte ReceivedData = 3;
    }

    /// <summary>Device family codes of the device object.</summary>
    public static class DpiDriveFamily
    {
        public const ushort HandHeldInterface = 0x0001;
        public const ushort CommModule = 0x0002;
        public const ushort CommModule80Series = 0x0003;
        public const ushort CdedModule = 0x0004;
        public const ushort RhinoOption = 0x0005;
        public const ushort PFMXSlave = 0x0006;
        public const ushort CentrifugalPump = 0x0007;
        public const ushort CentrifugalFan = 0x0008;
    }

    /// <summary>Device configuration codes of native DSI slave modules.</summary>
    public static class SlaveModuleType
    {
        public const ushort NativeDSI20 = 20;
        public const ushort NativeDSI21 = 21;
        public const ushort NativeDSI22 = 22;
    }

    /// <summary>Error codes given to a DpiResultInfo when a parameter reply has the wrong length.</summary>
    public static class DpiParameterEvent
    {
        public const byte RecvdDataNotInProperFormat = (byte)DpiError.NotEnoughData;
        public const byte PacketSizeIncorrect = (byte)DpiError.TooMuchData;
    }

    public static class RAErrorId
    {
        public const byte NotEnoughResponseData = (byte)DpiError.NotEnoughData;
        public const byte UnexpectedResponseMessage = (byte)DpiError.TooMuchData;
    }

    public static class UcmmProtocol
    {
        public static class Cip
        {
            public static class CipEnums
            {
                public const byte GetAttributeSingle = BRIROTO.Cip.Basic.CipCommonServices.GetAttributeSingle;
            }
        }
    }
}

namespace BRIROTO.StdDrive.Dpi
{
    public static class AssemblyInstanceAtrributeSizeNetClass
    {
        /// <summary>Class number of the network (router) object.</summary>
        public const byte Netclass = 0x2F;
    }
}
