/*
 * Runs a restore of one memory module instance as an IAsyncWorkItem. BeginTransaction and every
 * later QueryStatus make the same Module.AsyncRestore call, each with a newly generated
 * transaction id. Each call turns the returned status and progress byte into a percentage on the
 * event args and sets Finished once that percentage reaches 100. Canceled is set by
 * CancelTransaction or by a failed poll, and once it is set QueryStatus returns without calling
 * the module.
 */
using System;
using SELDALOR.CustomControls.AsyncUIService;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// This class perform restore from nonvolatile 
    /// </summary>
    class RestoreWorkItem : IAsyncWorkItem
    {
        /// <summary>
        /// These flags are exposed read-only through Started, Finished and Canceled, and only Reset
        /// sets them back to false.
        /// </summary>
        private Boolean _started = false;
        private Boolean _finished = false;
        private Boolean _canceled = false;
        Int32 actionresult = 0;
        /// <summary>
        /// Holds the transaction id from the latest GenTransactionId call; Reset leaves it as it
        /// is.
        /// </summary>
        private Byte tid;

        public RestoreWorkItem(Micro800DeviceDetailsDataModel.MemoryModule module, ushort instance)
        {
            Reset();
            this.Module = module;
            this.Instance = instance;
        }

        public void Reset()
        {
            _started = false;
            _finished = false;
            _canceled = false;
            actionresult = 0;
        }

        public MemoryModule Module { get; set; }
        public UInt16 Instance { get; set; }
        public Boolean Started { get { return _started; } }
        public Boolean Canceled { get { return _canceled; } }
        public Boolean Finished { get { return _finished; } }
        public int ActionResult { get { return actionresult; } }

        public int BeginTransaction(object sender, AsyncEventArgs args)
        {
            _started = true;

            if (Module == null)
            {
                // Returned before any module call when no module is set, and Started is already
                // true by this point.
                return 0x2;
            }

            tid = Module.GenTransactionId();

            Byte ProgressValue = 0;

            // AsyncRestore writes the current progress into ProgressValue through the ref and
            // returns a COIStatus code.
            int Action = Module.AsyncRestore(Instance, tid, ref ProgressValue);

            if (Action == (int)COIStatus.Ok)
            {
                ProgressValue = 100;
            }
            else if (Action == (int)COIStatus.InProgress)
            {
                // Progress of 95 or more counts as done: a module reporting InProgress at 96 gives
                // Percentage 100, Finished true and an Ok return.
                if (ProgressValue >= 95)
                {
                    ProgressValue = 100;
                }
                // InProgress is passed on to the caller as Ok; any other code is returned
                // unchanged, with whatever progress the module wrote.
                Action = (int)COIStatus.Ok;
            }

            args.Percentage = ProgressValue;

            if (ProgressValue == 100)
            {
                _finished = true;
            }

            return Action;
        }

        public int EndTransaction(object sender, AsyncEventArgs args)
        {
            // There is nothing to finish, so this always reports Ok.
            return (int)COIStatus.Ok;
        }

        public int CancelTransaction(object sender, AsyncEventArgs args)
        {
            _canceled = true;

            return (int)COIStatus.Ok;
        }

        public int QueryStatus(object sender, AsyncEventArgs args)
        {
            if (Module == null)
            {
                // 1 means no module and 2 means canceled; neither path calls the module or touches
                // the event args.
                return 1;
            }

            if (Canceled)
            {
                return 2;
            }

            // Each poll sends a new restore request with a new transaction id rather than reusing
            // the one from BeginTransaction.
            tid = Module.GenTransactionId();

            Byte progressValue = 0;

            int action = Module.AsyncRestore(Instance, tid, ref progressValue);

            if (action == (int)COIStatus.Ok)
            {
                progressValue = 100;
            }
            else if (action == (int)COIStatus.InProgress)
            {
                if (progressValue >= 95)
                {
                    progressValue = 100;
                }

                action = (int)COIStatus.Ok;
            }
            else
            {
                // Unlike BeginTransaction, a failing code here also sets a message and marks the
                // item canceled, so later polls return 2.
                args.Message = "Fail to restore!";

                _canceled = true;
            }

            args.Percentage = progressValue;

            if (progressValue == 100)
            {
                _finished = true;
            }

            return action;
        }


    }
}
