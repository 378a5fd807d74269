// Plays the workbench host for the Micro800 data model (143): registers the bridge manager and the project's
// build folder, starts a Micro850 configuration from the device database, prints its identity, serial port,
// TCP/IP and embedded I/O, saves it, reads it back and prints the serial port's packet; then validates the TCP/IP
// object through CCWValidation (the validators App.config names): with a multicast gateway, and as it was.
using System;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

class Program
{
    static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "change") { ChangeControllerMode.Run(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "Micro850Config")); return; }
        // Serial mode needs a value after "serial", and uint.Parse throws if that value isn't a
        // number. The folder is then the third argument, so "serial" on its own is taken as a
        // folder name.
        bool serialMode = args.Length > 1 && args[0] == "serial";
        string folder = serialMode ? (args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "Micro850Config")) : args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "Micro850Config");
        Directory.CreateDirectory(folder);
        // Registered and given the build folder before Initialize.
        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);

        var info = (DeviceInfo)DeviceInfo.Instance;
        info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
        if (serialMode)
        {
            SerialPortMode.Run(info, folder, uint.Parse(args[1]));
            return;
        }
        var identity = info.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
        var serial = info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort);
        var tcpip = info.FindObject<TCPIPObject>(SuperTDBConstants.GUID_TCPIP);
        var embedded = info.FindObject<IOConfig>(SuperTDBConstants.GUID_IOConfig).EmbeddedIO;
        Console.WriteLine("{0}: product code {1}, revision {2}.{3}, {4} objects", info.Controller.ProductFamilyName, identity.ProductCode, identity.MajorRevision, identity.MinorRevision, info.WorkingConfiguration.Count);
        Console.WriteLine("Serial port: {0} baud, driver {1}", serial.BaudRate, serial.ComDriver);
        Console.WriteLine("TCP/IP: startup {0}, address 0x{1:X8}", tcpip.ConfControl.StartupConfig, tcpip.InterfaceConfiguration.IPAddress);
        Console.WriteLine("Embedded I/O: {0} inputs, {1} outputs", embedded.ConfigElement.NumberOfInputChannels, embedded.ConfigElement.NumberOfOutputChannels);

        string file = Path.Combine(folder, "Micro850.cfg");
        // The deep copies are taken before Write and Read, so the snapshot can't change along with
        // the objects that Read loads.
        var saved = info.WorkingConfiguration.Select(o => o.DeepCopy()).ToList();
        info.Write(file);
        info.Read(file);
        // This only checks that every saved object has an equal one read back; extra objects in
        // the read-back still print "equal".
        Console.WriteLine("Read back from {0}: {1}", file, saved.All(o => info.WorkingConfiguration.Any(r => r.Equals(o))) ? "equal" : "different");
        // Looked up again after Read, so the packet comes from the configuration as read back.
        Console.WriteLine("Serial port packet: {0}", BitConverter.ToString(info.FindObject<SerialPortObject>(SuperTDBConstants.GUID_SerialPort).ToPacket(null)));
    

        uint gateway = tcpip.InterfaceConfiguration.GatewayAddress;
        tcpip.InterfaceConfiguration.GatewayAddress = 0xE0000000u;
        foreach (IValidationResult result in CCWValidation.Validate(tcpip))
            Console.WriteLine("Gateway 224.0.0.0: {0}", result.Message);
        tcpip.InterfaceConfiguration.GatewayAddress = gateway;
        Console.WriteLine("As configured: {0} validation results", CCWValidation.Validate(tcpip).Count);
    }
}
