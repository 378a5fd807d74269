// Stand-in for the drive behind the drive-access server (RADrvAPI): a simulated drive made of ports, each with a
// parameter table (name, units, decimals, limits, enumeration or bit texts, links) and what a reset of its
// module does. Values live in memory.
using System.Collections.Generic;
using System.Linq;

namespace RADrvAPI
{
    public class SimulatedParameter
    {
        public string Name, Units = "";
        public int Value, Min, Max = 65535, Default, Decimals;
        public string[] Texts;            // enumeration texts (value = index) or bit names
        public bool Bits, ReadOnly, Hidden, Indirect, LinkTarget;
    }

    public class SimulatedPort
    {
        public int Number, Master, Device;
        public string Name = "";
        public readonly SortedDictionary<int, SimulatedParameter> Parameters = new SortedDictionary<int, SimulatedParameter>();
        /// <summary>What the port's module does when it is reset (null: it takes no reset).</summary>
        public System.Action Reset;

        public SimulatedPort Add(int number, SimulatedParameter p)
        {
            if (p.Default == 0) p.Default = p.Value;
            Parameters[number] = p;
            return this;
        }
    }

    public class SimulatedDrive
    {
        public readonly SortedDictionary<int, SimulatedPort> Ports = new SortedDictionary<int, SimulatedPort>();
        public bool Online = true;
        public int ConnectedPort;

        public SimulatedParameter Find(ParameterID id)
        {
            SimulatedPort port;
            SimulatedParameter p;
            return id != null && Ports.TryGetValue(id.Port, out port) && port.Parameters.TryGetValue(id.Number, out p) ? p : null;
        }

        SimulatedPort Port(int number, string name, int master = 0, int device = 0)
        {
            var port = new SimulatedPort { Number = number, Name = name, Master = master, Device = device };
            Ports[number] = port;
            return port;
        }

        static SimulatedParameter Num(string name, string units, int value, int min, int max, int decimals = 0) =>
            new SimulatedParameter { Name = name, Units = units, Value = value, Min = min, Max = max, Decimals = decimals };

        static SimulatedParameter Enum(string name, int value, params string[] texts) =>
            new SimulatedParameter { Name = name, Value = value, Min = 0, Max = texts.Length - 1, Texts = texts };

        static SimulatedParameter Link(string name, int port, int number) =>
            new SimulatedParameter { Name = name, Indirect = true, Value = new ParameterID(port, number, ParameterType.RAParamLong).LinkValue, Min = 0, Max = int.MaxValue };

        /// <summary>A small AC drive: the motor nameplate data on its host port 0.</summary>
        public static SimulatedDrive Pf525()
        {
            var drive = new SimulatedDrive();
            drive.Port(0, "AC Drive")
                .Add(31, Num("Motor NP Volts", "V", 460, 20, 600))
                .Add(32, Num("Motor NP Hertz", "Hz", 60, 15, 500))
                .Add(33, Num("Mtr OL Current", "A", 340, 0, 1000, 2))
                .Add(34, Num("Motor NP FLA", "A", 340, 10, 1000, 2))
                .Add(35, Num("Motor NP Poles", "", 4, 2, 40))
                .Add(36, Num("Motor NP RPM", "RPM", 1750, 0, 24000))
                .Add(37, Num("Motor NP Power", "kW", 75, 0, 2200, 2))
                .Add(126, Num("Motor Data Parameter 126", "", 0, 0, 1000));
            return drive;
        }

        /// <summary>A modular AC drive: speed reference parameters on port 0, an analog I/O module on port 4 and an Ethernet adapter on port 13.</summary>
        public static SimulatedDrive Pf755()
        {
            var drive = new SimulatedDrive();
            var host = drive.Port(0, "AC Drive")
                .Add(31, Num("Motor NP Poles", "", 4, 2, 40))
                .Add(132, Link("Aux Vel Fdbk Sel", 0, 0))
                .Add(134, new SimulatedParameter { Name = "Aux Vel Fdbk", Units = "Hz", Decimals = 2, Min = -48000, Max = 48000, ReadOnly = true, LinkTarget = true })
                .Add(173, Link("DI Speed Sel 0", 0, 0)).Add(174, Link("DI Speed Sel 1", 0, 0)).Add(175, Link("DI Speed Sel 2", 0, 0))
                .Add(177, Link("DI MOP Inc", 0, 0)).Add(178, Link("DI MOP Dec", 0, 0))
                .Add(300, Enum("Speed Units", 0, "Hz", "RPM"))
                .Add(545, Link("Speed Ref A Sel", 0, 546))
                .Add(546, new SimulatedParameter { Name = "Speed Ref A Stpt", Units = "Hz", Decimals = 2, Min = -1412000, Max = 1412000, LinkTarget = true })
                .Add(547, Num("Speed Ref A AnlgHi", "Hz", 6000, -1412000, 1412000, 2))
                .Add(548, Num("Speed Ref A AnlgLo", "Hz", 0, -1412000, 1412000, 2))
                .Add(558, new SimulatedParameter { Name = "MOP Reference", Units = "Hz", Decimals = 2, Min = -1412000, Max = 1412000, ReadOnly = true, LinkTarget = true })
                .Add(559, new SimulatedParameter { Name = "Save MOP Ref", Bits = true, Texts = new[] { "At Pwr Down", "At Stop" }, Max = 3 })
                .Add(560, Num("MOP Rate", "Hz/s", 1000, 0, 48000, 2));
            for (int i = 1; i <= 7; i++)
                host.Add(570 + i, new SimulatedParameter { Name = "Preset Speed " + i, Units = "Hz", Decimals = 2, Value = 500 * i, Min = -1412000, Max = 1412000, LinkTarget = true });
            int[] refPorts = { 1, 2, 3, 4, 5, 6, 13, 14 };
            for (int i = 0; i < refPorts.Length; i++)
                host.Add(871 + i, new SimulatedParameter { Name = "Port " + refPorts[i] + " Reference", Units = "Hz", Decimals = 2, Min = -1412000, Max = 1412000, ReadOnly = true, LinkTarget = true });

            var io = drive.Port(4, "Analog I/O Module", 160, 5)
                .Add(45, new SimulatedParameter { Name = "Anlg In Type", Bits = true, Texts = new[] { "Anlg In0 Current", "Anlg In1 Current" }, Max = 3 })
                .Add(46, new SimulatedParameter { Name = "Anlg In Sqrt", Bits = true, Texts = new[] { "Anlg In0 Sqrt", "Anlg In1 Sqrt" }, Max = 3 });
            for (int i = 0; i < 2; i++)
                io.Add(50 + 10 * i, new SimulatedParameter { Name = "Anlg In" + i + " Value", Units = "V", Decimals = 3, Value = 5000, Min = -10000, Max = 10000, ReadOnly = true, LinkTarget = true })
                    .Add(51 + 10 * i, Num("Anlg In" + i + " Hi", "V", 10000, -10000, 10000, 3))
                    .Add(52 + 10 * i, Num("Anlg In" + i + " Lo", "V", 0, -10000, 10000, 3))
                    .Add(53 + 10 * i, Enum("Anlg In" + i + " LssActn", 0, "Ignore", "Alarm", "Flt Minor", "FltCoastStop"));

            string[] faultActions = { "Fault", "Stop", "Zero Data", "Hold Last", "Send Flt Cfg" };
            string[] rates = { "Autodetect", "10Mbps Full", "10Mbps Half", "100Mbps Full", "100Mbps Half" };
            var enet = drive.Port(13, "EtherNet/IP Adapter")
                .Add(34, new SimulatedParameter { Name = "DLs From Net Act", ReadOnly = true, Max = 16 })
                .Add(35, new SimulatedParameter { Name = "DLs To Net Act", ReadOnly = true, Max = 16 })
                .Add(36, Enum("BOOTP", 0, "Disabled", "Enabled"))
                .Add(37, Enum("Net Addr Src", 1, "Switches", "Parameters", "BOOTP"))
                .Add(50, Enum("Net Rate Cfg", 0, rates))
                .Add(51, new SimulatedParameter { Name = "Net Rate Act", ReadOnly = true, Value = 3, Max = 4, Texts = rates })
                .Add(52, Enum("Web Enable", 0, "Disabled", "Enabled"))
                .Add(53, new SimulatedParameter { Name = "Web Features", Bits = true, Texts = new[] { "E-mail Cfg" }, Max = 1 })
                .Add(54, Enum("Comm Flt Action", 0, faultActions))
                .Add(55, Enum("Idle Flt Action", 0, faultActions));
            // The configured address, subnet mask and gateway in P38-P49. 033 reads its actual boxes from P49-P60,
            // where P49-P55 are the parameters above; read-only actual values stand in P56-P60 (the subnet mask's
            // last byte and the gateway), and a module reset sets them to the configured ones.
            int[] ip = { 10, 0, 0, 20, 255, 255, 255, 0, 0, 0, 0, 0 };
            string[] ipNames = { "IP Addr ", "Subnet ", "Gateway " };
            for (int i = 0; i < 12; i++)
                enet.Add(38 + i, Num(ipNames[i / 4] + "Cfg " + (i % 4 + 1), "", ip[i], 0, 255));
            for (int i = 7; i < 12; i++)
                enet.Add(49 + i, new SimulatedParameter { Name = ipNames[i / 4] + "Act " + (i % 4 + 1), Value = ip[i], Max = 255, ReadOnly = true });
            enet.Reset = () =>
            {
                for (int i = 7; i < 12; i++) enet.Parameters[49 + i].Value = enet.Parameters[38 + i].Value;
            };
            return drive;
        }

        /// <summary>Parameters of a port that an indirect parameter may point at.</summary>
        public IEnumerable<ParameterName_ID> LinkTargets(int port)
        {
            SimulatedPort p;
            if (!Ports.TryGetValue(port, out p)) return Enumerable.Empty<ParameterName_ID>();
            return p.Parameters.Where(kv => kv.Value.LinkTarget)
                .Select(kv => new ParameterName_ID(new ParameterID(port, kv.Key, ParameterType.RAParamLong), kv.Value.Name));
        }
    }
}
