// Stand-in for the drive-access server (RADrvAPI): reads and writes the parameters of a simulated drive
// (SimulatedDrive), converts between internal and engineering values from each parameter's decimals, checks
// limits and read-only flags, answers port and link queries from the drive's table and resets a port's module.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RADrvAPI
{
    public class DeviceAccess
    {
        public const int Success = 0, ErrorNoParameter = 1, ErrorReadOnly = 2, ErrorOutOfRange = 3, ErrorBadValue = 4, ErrorNoPort = 5;

        public DeviceAccess(SimulatedDrive drive)
        {
            Drive = drive;
        }

        public SimulatedDrive Drive { get; }

        public void IsDeviceOnline(out bool online) => online = Drive.Online;

        public void GetConnectedPortValue(out int port) => port = Drive.ConnectedPort;

        public void GetDoesParameterExists(ParameterID id, out bool exists) => exists = Drive.Find(id) != null;

        public int GetParameterValue(ParameterID id, out int value)
        {
            var p = Drive.Find(id);
            value = p?.Value ?? 0;
            return p == null ? ErrorNoParameter : Success;
        }

        public int SetParameterValue(ParameterID id, int value)
        {
            var p = Drive.Find(id);
            if (p == null) return ErrorNoParameter;
            if (p.ReadOnly) return ErrorReadOnly;
            if (!p.Indirect && (value < p.Min || value > p.Max)) return ErrorOutOfRange;
            if (p.Indirect && value != 0 && Drive.Find(ParameterID.FromLinkValue(value)) == null) return ErrorOutOfRange;
            p.Value = value;
            return Success;
        }

        public int GetParameterInfo(ParameterID id, out ParameterInfo info, out ParameterEngInfo engInfo)
        {
            var p = Drive.Find(id);
            info = null;
            engInfo = null;
            if (p == null) return ErrorNoParameter;
            info = new ParameterInfo
            {
                strName = p.Name, nValue = p.Value, strEnumTexts = p.Texts ?? new string[0],
                Descriptor = new DescriptorAttributes { bParameterHiddenType = p.Hidden, bReadOnly = p.ReadOnly }
            };
            engInfo = new ParameterEngInfo
            {
                strEngValue = ToEngineer(p, p.Value), strEngMin = ToEngineer(p, p.Min), strEngMax = ToEngineer(p, p.Max), strUnits = p.Units
            };
            return Success;
        }

        public int GetParameterEngineerValueString(ParameterID id, out string value)
        {
            var p = Drive.Find(id);
            value = p == null ? "" : ToEngineer(p, p.Value);
            return p == null ? ErrorNoParameter : Success;
        }

        public int ConvertParameterInternalValueToEngineer(int port, int number, int value, out string engValue)
        {
            var p = Drive.Find(new ParameterID(port, number, ParameterType.RAParamLong));
            engValue = p == null ? "" : ToEngineer(p, value);
            return p == null ? ErrorNoParameter : Success;
        }

        public int ConvertParameterEngineerValueToInternal(ParameterID id, string engValue, out int value)
        {
            value = 0;
            var p = Drive.Find(id);
            if (p == null) return ErrorNoParameter;
            if (p.Texts != null && !p.Bits)
            {
                int index = Array.IndexOf(p.Texts, engValue);
                if (index >= 0) { value = index; return Success; }
            }
            decimal d;
            if (!decimal.TryParse(engValue, NumberStyles.Number, CultureInfo.CurrentCulture, out d)) return ErrorBadValue;
            d *= (decimal)Math.Pow(10, p.Decimals);
            if (d != Math.Round(d) || d < int.MinValue || d > int.MaxValue) return ErrorBadValue;
            value = (int)d;
            return Success;
        }

        static string ToEngineer(SimulatedParameter p, int value) =>
            p.Texts != null && !p.Bits && value >= 0 && value < p.Texts.Length ? p.Texts[value] : (value / (decimal)Math.Pow(10, p.Decimals)).ToString("F" + p.Decimals, CultureInfo.CurrentCulture);

        /// <summary>The parameters of a port that an indirect parameter may link to.</summary>
        public int GetParametersForIndirects(int port, ParameterID indirect, out ParameterName_ID[] ids)
        {
            ids = Drive.LinkTargets(port).ToArray();
            return Drive.Ports.ContainsKey(port) ? Success : ErrorNoPort;
        }

        public int GetPortDeviceInfo(int port, out int slavePort, out int master, out int device, out bool multiNodeBoard,
            out string wizardName, out string wizardAssembly)
        {
            SimulatedPort p;
            Drive.Ports.TryGetValue(port, out p);
            slavePort = port;
            master = p?.Master ?? 0;
            device = p?.Device ?? 0;
            multiNodeBoard = false;
            wizardName = p?.Name;
            wizardAssembly = "";
            return p == null ? ErrorNoPort : Success;
        }

        /// <summary>
        /// A generic request to a port's device (class, instance, attribute, service with data). The device knows the
        /// module reset that 033 sends (a set request: class 1, instance 19, attribute 0, service 3, data 3): the port
        /// does its reset; it refuses any other request.
        /// </summary>
        public int SendGeneric(int port, bool setRequest, int classCode, int instance, int attribute, int service, ref byte[] data, ref int length)
        {
            SimulatedPort p;
            if (!Drive.Online || !Drive.Ports.TryGetValue(port, out p)) return ErrorNoPort;
            bool reset = setRequest && classCode == 1 && instance == 19 && attribute == 0 && service == 3 && length == 1 && data[0] == 3;
            if (!reset || p.Reset == null) return ErrorBadValue;
            p.Reset();
            return Success;
        }

        public IRAAcquisitionUpdate GetNewAcquisitionUpdate(CommLostEventHandler commLost) => new AcquisitionUpdate(this, commLost);
    }
}
