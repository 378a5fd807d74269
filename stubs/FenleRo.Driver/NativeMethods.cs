// Stand-in for the FenleRo communication driver's DTL C API (the functions, structures and codes
// that BRIROTO.Comm.FenleRo calls). Requests go to the simulated devices of SimulatedNetwork; each
// send completes later through the caller's callback, as the driver does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using FenleRo.Driver;

namespace BRIROTO.Comm.FenleRo
{
    public static class NativeMethods
    {
        public const uint DTL_E_NOINIT = 0x2D;
        public const uint DTL_E_BADPATH = 0x40;
        public const uint DTL_E_NODRIVER = 0x41;
        public const uint DTL_E_NODEVICE = 0x42;
        public const uint DTL_E_BADDTSA = 0x43;
        public const uint DTL_E_NOCONN = 0x44;

        public static readonly Guid ETHERNETIP_GUID = SimulatedNetwork.EthernetIpBus;
        public static readonly Guid DEVICENET_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000001}");
        public static readonly Guid CONTROLNET_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000002}");
        public static readonly Guid DF1_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000003}");
        public static readonly Guid RSDH485_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000004}");
        public static readonly Guid RSDHPLUS_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000005}");
        public static readonly Guid VIRTCHASSIS_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000006}");
        public static readonly Guid MICRO800BUS3SLOT_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000007}");
        public static readonly Guid MICRO800BUS4SLOT_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000008}");
        public static readonly Guid MICRO800BUS6SLOT_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-000000000009}");
        public static readonly Guid DriveLogix_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-00000000000A}");
        public static readonly Guid DSI1769SM2_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-00000000000B}");
        public static readonly Guid DPI1769SM1_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-00000000000C}");
        public static readonly Guid WORKSTATION_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-00000000000D}");
        public static readonly Guid DEVICE_GUID = new Guid("{7A1C2B01-0001-4F00-9C00-00000000000E}");

        public enum DTL_DEFINES_CONNECTION_STATE : uint
        {
            DTL_CONN_ESTABLISHED = 1,
            DTL_CONN_ERROR = 2,
            DTL_CONN_FAILED = 3,
            DTL_CONN_TIMEOUT = 4,
            DTL_CONN_CLOSED = 5,
        }

        /// <summary>
        /// The DTL codes that carry a PCCC status: 0x100 + STS, or 0x200 + EXT STS.
        /// </summary>
        public enum FenleRoPcccError
        {
            PCCCSTS01 = 0x101, PCCCSTS02, PCCCSTS03, PCCCSTS04, PCCCSTS05, PCCCSTS06, PCCCSTS07, PCCCSTS08,
            PCCCSTS10 = 0x110, PCCCSTS20 = 0x120, PCCCSTS30 = 0x130, PCCCSTS40 = 0x140, PCCCSTS50 = 0x150,
            PCCCSTS60 = 0x160, PCCCSTS70 = 0x170, PCCCSTS80 = 0x180, PCCCSTS90 = 0x190, PCCCSTSA0 = 0x1A0,
            PCCCSTSA2 = 0x1A2, PCCCSTSA4 = 0x1A4, PCCCSTSA5 = 0x1A5, PCCCSTSA7 = 0x1A7, PCCCSTSA8 = 0x1A8,
            PCCCSTSA9 = 0x1A9, PCCCSTSB0 = 0x1B0, PCCCSTSC0 = 0x1C0,
            PCCCEXT01 = 0x201, PCCCEXT02, PCCCEXT03, PCCCEXT04, PCCCEXT05, PCCCEXT06, PCCCEXT07, PCCCEXT08,
            PCCCEXT09, PCCCEXT0A, PCCCEXT0B, PCCCEXT0C, PCCCEXT0D, PCCCEXT0E, PCCCEXT0F, PCCCEXT10, PCCCEXT11,
            PCCCEXT12, PCCCEXT13, PCCCEXT14, PCCCEXT15, PCCCEXT16, PCCCEXT17, PCCCEXT18, PCCCEXT19, PCCCEXT1A,
            PCCCEXT1B,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DTSA_AB_CIP_PATH
        {
            public int atype;
            public int driver_id;
            public ushort wControl;
            public uint dwLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 242)]
            public byte[] baPath;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DTSA_AB_CIP_CONN
        {
            public int atype;
            public uint driver_id;
            public uint dwConnection;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DTL_CIP_CONNECTION_PARAMETERS
        {
            public uint rpi;
            public ushort pkt_size;
            public byte pkt_type;
            public byte priority;
            public byte conn_type;
            public uint api;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DTL_CIP_TRANSPORT_CONNECTION
        {
            public uint ctype;
            public byte mode;
            public byte trigger;
            public byte transport;
            public byte tmo_mult;
            public DTL_CIP_CONNECTION_PARAMETERS OT;
            public DTL_CIP_CONNECTION_PARAMETERS TO;
        }

        private delegate void CallbackDelegate(uint userData, uint ioStatus);
        private delegate uint StatusDelegate(uint conn_id, uint conn_param, uint status, IntPtr info, uint info_size);

        private static readonly object s_lock = new object();
        private static int s_initCount;
        private static readonly Dictionary<IntPtr, string> s_dtsas = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<uint, KeyValuePair<string, IntPtr>> s_connections = new Dictionary<uint, KeyValuePair<string, IntPtr>>();
        private static uint s_nextConnection = 1;

        public static int DTL_INIT_RSI(int maxDefines, int version)
        {
            lock (s_lock)
                s_initCount++;
            return 0;
        }

        public static int DTL_UNINIT(int error)
        {
            lock (s_lock)
            {
                if (s_initCount == 0)
                    return (int)DTL_E_NOINIT;
                s_initCount--;
            }
            return 0;
        }

        public static uint DTL_ERROR_S(uint error, StringBuilder buffer, int bufferSize)
        {
            string text;
            switch (error)
            {
                case 0: text = "Success"; break;
                case DTL_E_NOINIT: text = "The DTL library is not initialized"; break;
                case DTL_E_BADPATH: text = "The path is not valid"; break;
                case DTL_E_NODRIVER: text = "No driver of that name is configured"; break;
                case DTL_E_NODEVICE: text = "No device answers at that path"; break;
                case DTL_E_BADDTSA: text = "The DTSA is not valid"; break;
                case DTL_E_NOCONN: text = "The connection does not exist"; break;
                default: text = string.Format("DTL error 0x{0:X}", error); break;
            }
            buffer.Length = 0;
            buffer.Append(text.Length < bufferSize ? text : text.Substring(0, Math.Max(0, bufferSize - 1)));
            return 0;
        }

        public static uint DTL_GetHandleByDriverName(string driverName)
        {
            int index = SimulatedNetwork.DriverIndex(driverName);
            return index < 0 ? 0xFFFFFFFF : (uint)index + 1;
        }

        /// <summary>
        /// Makes a DTSA for a path "driver\address". Flag 1 makes a CIP DTSA (atype 110), 0 a PCCC one.
        /// </summary>
        public static IntPtr DTL_CreateDtsaFromPathString(string path, ref uint result, int flags)
        {
            SimulatedDevice device;
            string[] parts = (path ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                result = DTL_E_BADPATH;
                return IntPtr.Zero;
            }
            if (!SimulatedNetwork.HasDriver(parts[0]))
            {
                result = DTL_E_NODRIVER;
                return IntPtr.Zero;
            }
            if (!SimulatedNetwork.TryGetDevice(path, out device))
            {
                result = DTL_E_NODEVICE;
                return IntPtr.Zero;
            }
            IntPtr dtsa = Marshal.AllocHGlobal(256);
            Marshal.WriteInt32(dtsa, 0, flags == 1 ? 110 : 1);
            Marshal.WriteInt32(dtsa, 4, (int)DTL_GetHandleByDriverName(parts[0]));
            lock (s_lock)
                s_dtsas[dtsa] = path;
            result = 0;
            return dtsa;
        }

        public static uint DTL_DestroyDtsa(IntPtr dtsa)
        {
            lock (s_lock)
            {
                if (!s_dtsas.Remove(dtsa))
                    return DTL_E_BADDTSA;
            }
            Marshal.FreeHGlobal(dtsa);
            return 0;
        }

        /// <summary>
        /// The device behind a DTSA made here, or behind a connected DTSA (atype 111).
        /// </summary>
        private static SimulatedDevice GetDevice(IntPtr dtsa)
        {
            string path = null;
            lock (s_lock)
            {
                if (!s_dtsas.TryGetValue(dtsa, out path) && dtsa != IntPtr.Zero && Marshal.ReadInt32(dtsa) == 111)
                {
                    KeyValuePair<string, IntPtr> connection;
                    if (s_connections.TryGetValue((uint)Marshal.ReadInt32(dtsa, 8), out connection))
                        path = connection.Key;
                }
            }
            SimulatedDevice device;
            return path != null && SimulatedNetwork.TryGetDevice(path, out device) ? device : null;
        }

        public static int DTL_PCCC_MSG_CB(IntPtr dtsa, byte cmd, byte[] data, uint dataSize, IntPtr response, IntPtr responseSize,
            uint timeout, IntPtr callback, uint context)
        {
            SimulatedDevice device = GetDevice(dtsa);
            if (device == null)
                return (int)DTL_E_BADDTSA;
            byte[] request = new byte[Math.Min(dataSize, data == null ? 0u : (uint)data.Length)];
            if (data != null)
                Array.Copy(data, request, request.Length);
            Complete(callback, context, () =>
            {
                byte ext;
                byte[] reply;
                byte sts = device.HandlePccc(cmd, request, out ext, out reply);
                if (sts != 0)
                    return sts == 0xF0 ? 0x200u + ext : 0x100u + sts;
                WriteBuffer(response, responseSize, reply);
                return 0;
            });
            return 0;
        }

        public static int DTL_CIP_MESSAGE_SEND_CB(IntPtr dtsa, byte service, byte[] ioi, byte[] data, uint dataSize,
            IntPtr response, IntPtr responseSize, IntPtr extendedStatus, IntPtr extendedStatusSize,
            uint timeout, IntPtr callback, uint context)
        {
            SimulatedDevice device = GetDevice(dtsa);
            if (device == null)
                return (int)DTL_E_BADDTSA;
            // The first byte of the path is its size in words.
            byte[] path = new byte[ioi == null || ioi.Length == 0 ? 0 : Math.Min(ioi.Length - 1, ioi[0] * 2)];
            if (path.Length > 0)
                Array.Copy(ioi, 1, path, 0, path.Length);
            byte[] request = new byte[Math.Min(dataSize, data == null ? 0u : (uint)data.Length)];
            if (data != null)
                Array.Copy(data, request, request.Length);
            Complete(callback, context, () =>
            {
                ushort[] ext;
                byte[] reply;
                byte status = device.HandleCip(service, path, request, out ext, out reply);
                var extBytes = new List<byte>();
                foreach (ushort word in ext)
                    extBytes.AddRange(BitConverter.GetBytes(word));
                WriteBuffer(extendedStatus, extendedStatusSize, extBytes.ToArray());
                WriteBuffer(response, responseSize, status == 0 ? reply : new byte[0]);
                return status == 0 ? 0 : 0x400u + status;
            });
            return 0;
        }

        public static uint DTL_CIP_CONNECTION_OPEN(IntPtr dtsa, byte[] ioi, ref uint connectionId, uint connectionParameter,
            IntPtr transportConnection, IntPtr reserved, IntPtr statusCallback, uint timeout)
        {
            string path;
            lock (s_lock)
            {
                if (!s_dtsas.TryGetValue(dtsa, out path))
                    return DTL_E_BADDTSA;
                connectionId = s_nextConnection++;
                s_connections[connectionId] = new KeyValuePair<string, IntPtr>(path, statusCallback);
            }
            uint id = connectionId;
            ThreadPool.QueueUserWorkItem(o => RaiseStatus(statusCallback, id, connectionParameter, DTL_DEFINES_CONNECTION_STATE.DTL_CONN_ESTABLISHED));
            return 0;
        }

        public static uint DTL_CIP_CONNECTION_CLOSE(uint connectionId, int timeout)
        {
            KeyValuePair<string, IntPtr> connection;
            lock (s_lock)
            {
                if (!s_connections.TryGetValue(connectionId, out connection))
                    return DTL_E_NOCONN;
                s_connections.Remove(connectionId);
            }
            ThreadPool.QueueUserWorkItem(o => RaiseStatus(connection.Value, connectionId, 0, DTL_DEFINES_CONNECTION_STATE.DTL_CONN_CLOSED));
            return 0;
        }

        /// <summary>
        /// The driver's configuration program is not part of the stand-in.
        /// </summary>
        public static int DTL_LaunchFenleRoHardwareConfigurationDialog()
        {
            return 0;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return true;
        }

        private static void RaiseStatus(IntPtr statusCallback, uint connectionId, uint parameter, DTL_DEFINES_CONNECTION_STATE state)
        {
            // Mono hands back the caller's own delegate for a pointer made from one, so it is
            // called without a cast.
            Delegate status = Marshal.GetDelegateForFunctionPointer(statusCallback, typeof(StatusDelegate));
            status.DynamicInvoke(connectionId, parameter, (uint)state, IntPtr.Zero, 0u);
        }

        /// <summary>
        /// Computes the reply on another thread and reports it through the caller's callback.
        /// </summary>
        private static void Complete(IntPtr callback, uint context, Func<uint> work)
        {
            Delegate done = Marshal.GetDelegateForFunctionPointer(callback, typeof(CallbackDelegate));
            ThreadPool.QueueUserWorkItem(o => done.DynamicInvoke(context, work()));
        }

        private static void WriteBuffer(IntPtr buffer, IntPtr size, byte[] data)
        {
            if (buffer == IntPtr.Zero || size == IntPtr.Zero)
                return;
            int length = Math.Min(data.Length, Marshal.ReadInt32(size));
            Marshal.Copy(data, 0, buffer, length);
            Marshal.WriteInt32(size, length);
        }
    }
}
