/*
 * Base for network diagnostic pages that poll their device through the controller's scan manager.
 * Setting IsAutoUpdating to a new value calls StartAutoScan or StopAutoScan. These add or remove a
 * single lazily created NetworkPortUpdateTransaction, registered at the slow scan rate with the
 * view model as its state. On each scan the transaction casts that state back and calls the
 * subclass's UpdateCommObject. OnVisibilityChanged recomputes the flag from online state,
 * visibility and the subclass's configuration check.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using System.Diagnostics;
    using SELDALOR.Micro800Controller;
    using SELDALOR.ScanManager;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

    public abstract class NetworkDiagnosePortViewModelBase : CCWViewModelBase, IDiagnosticPageViewModel
    {
        private bool _isAutoUpdating = false;

        private NetworkPortUpdateTransaction _updateTransaction;

        public abstract void UpdateCommObject();

        public abstract void Refresh();

        protected abstract bool CheckIsSameConfiguration();

        public bool IsDiagnoseValueEnable { get; set; }

        public virtual bool SupportResetCounters
        {
            get
            {
                return false;
            }
        }

        public bool IsAutoUpdating 
        {
            get
            {
                return _isAutoUpdating;
            }
            protected set
            {
                // Acts only on a real change, so setting the same value again neither re-registers
                // nor unregisters.
                if (value != _isAutoUpdating)
                {
                    _isAutoUpdating = value;
                    if (_isAutoUpdating)
                    {
                        this.StartAutoScan();
                    }
                    else
                    {
                        this.StopAutoScan();
                    }
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected NetworkPortUpdateTransaction UpdateTransaction
        {
            get
            {
                // The same instance is reused, so Remove targets exactly what Add registered.
                return _updateTransaction ?? (_updateTransaction = new NetworkPortUpdateTransaction());
            }
        }

        protected bool IsViewVisible
        {
            get;
            set;
        }

        public virtual void OnVisibilityChanged(bool isVisible)
        {
            this.IsViewVisible = isVisible;
            // The chained assignment sets both flags to the same result: online, visible and same
            // configuration.
            this.IsAutoUpdating = this.IsDiagnoseValueEnable = this.IsOnline && this.IsViewVisible && this.CheckIsSameConfiguration();
        }

        public virtual void ResetCounters()
        {
        }

        protected virtual void StartAutoScan()
        {
            var scanManager = GetScanManager();
            // Any earlier registration of the transaction is removed before it is added again.
            scanManager.Remove(this.UpdateTransaction);
            scanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, this.UpdateTransaction, this);
        }

        protected virtual void StopAutoScan()
        {
            GetScanManager().Remove(this.UpdateTransaction);
        }

        protected virtual IScanManager GetScanManager()
        {
            return ConnectedController.Instance.ScanManager;
        }

        public class NetworkPortUpdateTransaction : ScanItemTransaction
        {
            public override void Execute(object state)
            {
                // The state is the view model passed to Add; any other state is ignored.
                NetworkDiagnosePortViewModelBase portViewModel = state as NetworkDiagnosePortViewModelBase;
                if (portViewModel != null)
                {
                    portViewModel.UpdateCommObject();
                }
            }

            public override string Name
            {
                get 
                { 
                    return this.GetType().Name;
                }
            }
        }
    }
}
