// Plays the workbench host for the controller-side libraries: builds a project in the workbench stand-in,
// names its variables through AcfUtil, reads a help topic by its key and parses a catalog module's attributes
// (prints its slot and product code); prints the product version, an IXL password packet and a change relayed by
// the event listener.
using System;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;

class Program
{
    static void Main()
    {
        var config = new AcfConfiguration("Micro850");
        var resource = config.Add(new Isa5Resource("RES"));
        var dint = new AcfDataType("DINT", AcfStandardDataType.Dint);
        var global = resource.Add(new Isa5VariableProxy("EDT", dint));
        var local = resource.Add(new AcfPou("MAIN")).Add(new Isa5VariableProxy("std", dint));
        Console.WriteLine("Variables: {0}, {1}", AcfUtil.GetVariableName(global), AcfUtil.GetVariableName(local));

        var global_ = new AcfFeatureMatrix().GetGlobalFeatureMatrix();
        var rights = global_.GetLocalFeatureMatrix(global_.New(Guid.NewGuid()));
        var feature = rights.New(Guid.NewGuid(), "Run_Mode_Download");
        rights.New(feature);
        rights.FeaturePermissionAccess = AcfFeaturePermissionAccess.ReadOnly;
        Console.WriteLine("Feature right: {0}", global_.New(feature).AllowedPermissionAccess);

        Console.WriteLine("Help topic of DeviceDetails: {0}", HelpTopicProvider.Instance.GetTopic("DeviceDetails"));

        var module = XElement.Parse("<Module Slot=\"2\" ProductCode=\"0x1F\" />");
        Console.WriteLine("Slot {0}, product code {1}", module.GetAttributeValue("Slot", "0"), module.GetAttributeValue("ProductCode", "0"));

        Console.WriteLine("Product version: {0}", SELDALOR.ProductVersion.CCWProductVersion.GetVersion());
        Console.WriteLine("Password packet: {0}", BitConverter.ToString(SELDALOR.IXL.IXLPacketBuilder.CheckPasswordPacket(1, new byte[] { 1, 2, 3, 4 })));

        var listener = SELDALOR.EventListener.EventListener.Instance;
        var owner = new Notifier();
        listener.PropertyChanged += (s, e) => Console.WriteLine("Relayed change: {0}", e.PropertyName);
        listener.Register(owner);
        owner.Raise("IsOnline");
        listener.Unregister(owner);
    }
}

class Notifier : System.ComponentModel.INotifyPropertyChanged
{
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public void Raise(string name)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
