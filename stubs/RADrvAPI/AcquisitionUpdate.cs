// Stand-in for the drive-access server's (RADrvAPI) cyclic parameter acquisition: reads the listed parameters of
// the simulated drive at the requested period and reports them on the thread that created the acquisition.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RADrvAPI
{
    public enum UpdatePriority { HMI_HighPriority_Update, HMI_FirmwareUpdate }

    public enum CommLostTypes { CommLost, CommRegained }

    public class CommLostEventArgs : EventArgs
    {
        public CommLostEventArgs(int port, CommLostTypes type)
        {
            PortNumber = port;
            CommLossType = type;
        }

        public int PortNumber { get; }
        public CommLostTypes CommLossType { get; }
    }

    public delegate void CommLostEventHandler(object sender, CommLostEventArgs e);

    public class Parameters_ValIDEventArgs : EventArgs
    {
        public Parameters_ValIDEventArgs(ParameterValue_ID[] info)
        {
            ParameterInfo = info;
        }

        public ParameterValue_ID[] ParameterInfo { get; }
    }

    public delegate void Parameters_ValIDEventHandler(object sender, Parameters_ValIDEventArgs e);

    public interface IAcquisitionParameters
    {
        void AddUpdate(List<ParameterID> ids);
        void RemoveUpdate(List<ParameterID> ids);
        void GetUpdate(out List<ParameterID> ids);
        void StartUpdates(int periodMs, UpdatePriority priority);
        void StopUpdates();
    }

    public interface IRAAcquisitionUpdate : IDisposable
    {
        event Parameters_ValIDEventHandler ParametersUpdate;
        IAcquisitionParameters Parameters { get; }
    }

    class AcquisitionUpdate : IRAAcquisitionUpdate, IAcquisitionParameters
    {
        readonly DeviceAccess device;
        readonly CommLostEventHandler commLost;
        readonly SynchronizationContext context = SynchronizationContext.Current;
        readonly List<ParameterID> ids = new List<ParameterID>();
        Timer timer;
        bool lost;

        public AcquisitionUpdate(DeviceAccess device, CommLostEventHandler commLost)
        {
            this.device = device;
            this.commLost = commLost;
        }

        public event Parameters_ValIDEventHandler ParametersUpdate;
        public IAcquisitionParameters Parameters => this;

        public void AddUpdate(List<ParameterID> add) { lock (ids) ids.AddRange(add.Where(id => !ids.Contains(id))); }
        public void RemoveUpdate(List<ParameterID> remove) { lock (ids) ids.RemoveAll(remove.Contains); }
        public void GetUpdate(out List<ParameterID> list) { lock (ids) list = new List<ParameterID>(ids); }

        public void StartUpdates(int periodMs, UpdatePriority priority)
        {
            StopUpdates();
            timer = new Timer(_ => Post(Poll), null, periodMs, periodMs);
        }

        public void StopUpdates()
        {
            timer?.Dispose();
            timer = null;
        }

        void Post(Action action)
        {
            if (context != null) context.Post(_ => action(), null);
            else action();
        }

        void Poll()
        {
            if (timer == null) return;
            bool online;
            device.IsDeviceOnline(out online);
            if (online == lost)
            {
                lost = !online;
                commLost?.Invoke(this, new CommLostEventArgs(0, lost ? CommLostTypes.CommLost : CommLostTypes.CommRegained));
            }
            if (lost) return;
            List<ParameterID> list;
            GetUpdate(out list);
            var values = new List<ParameterValue_ID>();
            foreach (var id in list)
            {
                int value;
                string eng;
                if (device.GetParameterValue(id, out value) != DeviceAccess.Success) continue;
                device.GetParameterEngineerValueString(id, out eng);
                values.Add(new ParameterValue_ID(id, eng, value, null));
            }
            ParametersUpdate?.Invoke(this, new Parameters_ValIDEventArgs(values.ToArray()));
        }

        public void Dispose() => StopUpdates();
    }
}
