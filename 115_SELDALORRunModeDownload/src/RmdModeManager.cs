/*
 * Holds the process-wide run-mode state as a single ModelRmdMode value in a singleton. Callers
 * switch it between None, Run and TestLogic through the enter and exit methods and read it with
 * GetMode.
 */
using ModelRmdMode = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.RmdMode;

namespace SELDALOR.RunModeDownload
{
    internal class RmdModeManager : IRmdModeManager
    {
        internal static RmdModeManager Instance { get; private set; }

        /// <summary>
        /// The constructor is private, so this instance is the only one.
        /// </summary>
        static RmdModeManager()
        {
            Instance = new RmdModeManager();
        }

        /// <summary>
        /// The locked methods all read and write _mode through this one object.
        /// </summary>
        private readonly object _syncRoot = new object(); 

        /// <summary>
        /// Holds the enum's default value until one of the enter or exit methods sets it.
        /// </summary>
        private ModelRmdMode _mode;
    
        private RmdModeManager()
        {
        }

        #region IRmdModeManager implementation
        public ModelRmdMode GetMode()
        {
            lock (_syncRoot)
            {
                return _mode;
            }
        }

        public void EnterRmdMode()
        {
            lock (_syncRoot)
            {
                _mode = ModelRmdMode.Run;
            }
        }

        public void ExitRmdMode()
        {
            lock (_syncRoot)
            {
                _mode = ModelRmdMode.None;
            }
        }

        public void EnterTestLogicMode()
        {
            lock (_syncRoot)
            {
                _mode = ModelRmdMode.TestLogic;
            }
        }

        public void ExitTestLogicMode()
        {
            // Sets Run, not None, so leaving test logic keeps the controller in run mode.
            _mode = ModelRmdMode.Run;
        }
        #endregion
    }
}
