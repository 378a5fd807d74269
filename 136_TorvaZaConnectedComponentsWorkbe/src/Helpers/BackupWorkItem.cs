/*
 * Runs a memory module backup as an asynchronous work item and turns the module's progress into a
 * percentage for the caller. BeginTransaction gets a transaction id from the module and starts the
 * backup. QueryStatus then polls the module with that same id, so it has to follow
 * BeginTransaction. Both methods share one rule for turning the module's reply into a percentage,
 * a result code and the finished flag. CancelTransaction only sets a flag, and EndTransaction does
 * no work.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers {
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using SELDALOR.CustomControls.AsyncUIService;
    using SELDALOR.Micro800.Globalization;

    /// <summary>
    /// The flags and the last result are fields that the worker-thread methods write and callers
    /// read through the read-only properties.
    /// </summary>
    internal class BackupWorkItem: IAsyncWorkItem {
         /// <summary>
         /// Reset runs before Module and Instance are assigned. Reset itself never touches Module,
         /// Instance or the transaction id.
         /// </summary>
         public BackupWorkItem(MemoryModule module, ushort instance) {
            Reset();
            Module = module;
            Instance = instance;
        }
        /// <summary>
        /// Clears the three state flags and sets the stored result back to AD_NO_ERROR.
        /// </summary>
        public void Reset() {
            _started = false;
            _finished = false;
            _canceled = false;
            actionresult = (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR;
        }

        public MemoryModule Module { get; set; }
        public ushort Instance { get; set; }
        public bool Started { get { return _started; } }
        public bool Canceled { get { return _canceled; } }
        public bool Finished { get { return _finished; } }
        public int ActionResult { get { return actionresult; } }
        
        //  Backup thread.
        public int BeginTransaction(object sender, AsyncEventArgs args) {
            _started = true;
            if (Module == null) {                
                return (int)MemoryModuleConstants.ErrorCode.AD_NO_SERVICE;
            }
            // The id is stored in tid so that later QueryStatus calls ask about this same backup.
            tid = Module.GenTransactionId();
            const byte InitialValue = 0;
            byte per = InitialValue;
             // AsyncBackup reports progress through the ref argument, which starts at 0.
             actionresult = Module.AsyncBackup(Instance, tid, ref per);        
            if (actionresult == (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR) {
                per = 100;
            } else if (actionresult == (int)MemoryModuleConstants.ErrorCode.AD_TRANSACTION_IN_PROGRESS) {
                //we use 95% as a trick when it's actually a 100% completion because we
                //interface with controller faster when making transaction and may miss the
                //AD_NO_ERROR status.
                if (per >= 95) per = 100;
                // An in-progress reply counts as success, so callers keep polling instead of
                // failing. For example, a reply of 40% returns AD_NO_ERROR with 40% and no finish,
                // while 97% is raised to 100% and marks the backup finished.
                actionresult = (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR;
            }
            args.Percentage = per;
            // Any other error code keeps the percentage the module reported and is returned as it
            // is.
            if (per == 100) _finished = true;
            return actionresult;
        }

        //  GUI thread
        public int EndTransaction(object sender, AsyncEventArgs args) {
            return (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR;
        }
        
        //  Backup thread.
        public int CancelTransaction(object sender, AsyncEventArgs args) {
            _canceled = true;
            return (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR;
        }

        //  Backup thread.
        public int QueryStatus(object sender, AsyncEventArgs args) {
            // With no module this returns the literal 1, not an ErrorCode value.
            const int NoModuleResult = 1;
            if (Module == null) {
                return NoModuleResult;
            }
            const byte InitialValue = 0;
            byte per = InitialValue;
            // This reuses the tid generated in BeginTransaction.
            actionresult = Module.AsyncBackup(Instance, tid, ref per);
            if (actionresult == (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR) {
                per = 100;
            } else if (actionresult == (int)MemoryModuleConstants.ErrorCode.AD_TRANSACTION_IN_PROGRESS) {
                //we use 95% as a trick when it's actually a 100% completion because we
                //interface with controller faster when making transaction and may miss the
                //AD_NO_ERROR status.
                if (per >= 95) per = 100;
                actionresult = (int)MemoryModuleConstants.ErrorCode.AD_NO_ERROR;
            }
            args.Percentage = per;
            if (per == 100) _finished = true;

            return actionresult;
        }
        
        private bool _started;
        private bool _finished;
        private bool _canceled;
        private int actionresult;
        private byte tid;
    }
}
