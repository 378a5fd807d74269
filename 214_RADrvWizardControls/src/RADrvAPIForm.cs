using System.Collections.Generic;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>
    /// A tree wizard on one port of a drive: it holds the drive access object and the cached copies of the
    /// parameters its pages show.
    /// </summary>
    public class RADrvAPIForm : TreeWizardForm
    {
        readonly Dictionary<ParameterID, CachedParameter> cache = new Dictionary<ParameterID, CachedParameter>();

        public RADrvAPIForm(DeviceAccess deviceAccess, int portNumber)
        {
            DeviceAccessObj = deviceAccess;
            PortNumber = portNumber;
        }

        public DeviceAccess DeviceAccessObj { get; }
        public int PortNumber { get; }
        public ToolTip WizardToolTip { get; } = new ToolTip();
        public ErrorProvider WizardInfoProvider { get; } = new ErrorProvider();

        /// <summary>The cached parameter, read from the drive on first use; throws when the drive has no such parameter.</summary>
        public CachedParameter GetCachedParameter(ParameterID id)
        {
            CachedParameter cp;
            if (!cache.TryGetValue(id, out cp))
            {
                cp = new CachedParameter(DeviceAccessObj, id);
                cache[id] = cp;
            }
            return cp;
        }

        public CachedParameter GetCachedParameter(int port, int number) =>
            GetCachedParameter(new ParameterID(port, number, ParameterType.RAParamLong));

        public void SetCachedParameter(ParameterID id, string engineeringValue) => GetCachedParameter(id).SetValue(engineeringValue);

        /// <summary>Reads every cached parameter from the drive again; the pages' controls follow.</summary>
        public void RefreshPages()
        {
            foreach (var cp in new List<CachedParameter>(cache.Values))
                cp.Reload();
        }
    }
}
