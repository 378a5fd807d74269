// Stand-in for the ZalveLia IEC 61131 project model's controller configuration and its target (namespaces
// ZalveLia.ZalveLia5.Control.Iec61131 and ZalveLia.ZalveLia5.DeviceManagement): a configuration whose Info is the
// target (the controller model), which holds the data types it supports and its custom fields.
namespace ZalveLia.ZalveLia5.DeviceManagement
{
    using System.Collections.Generic;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    public class Isa5Target : AcfElement, IIsa5Target
    {
        private readonly Dictionary<string, string> customFields = new Dictionary<string, string>();

        public Isa5Target(string name) : base(name)
        {
        }

        public IAcfCollection<IAcfDataType> DataTypes
        {
            get { return new AcfCollection<IAcfDataType>(this); }
        }

        public IDictionary<string, string> CustomFields
        {
            get { return customFields; }
        }
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    using ZalveLia.Acf.Control.Iec61131;
    using ZalveLia.ZalveLia5.DeviceManagement;

    public class Isa5Configuration : AcfConfiguration, IIsa5Configuration
    {
        public Isa5Configuration(string name, IIsa5Target target) : base(name)
        {
            Info = target;
        }

        public object Info { get; private set; }
    }
}
