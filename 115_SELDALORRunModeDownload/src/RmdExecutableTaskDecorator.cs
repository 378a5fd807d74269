/*
 * Wraps another executable task so that any exception it throws is logged with its stack trace and
 * rethrown as a CCWException. Callers see one exception type, and the original stays available as
 * the inner exception. The wrapped task is given once at construction, and Execute simply forwards
 * to it.
 */
using System;
using System.Reflection;
using SELDALOR.CCWCommsExceptions;
using SELDALOR.Logger;
using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;

namespace SELDALOR.RunModeDownload
{
    internal class RmdExecutableTaskDecorator : IRmdExecutableTask
    {
        private static ICCWLogger _logger;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ICCWLogger Logger
        {
            get
            {
                // The logger is created on first use and then reused by every instance.
                if (_logger == null)
                {
                    _logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return _logger;
            }
        }
        private IRmdExecutableTask executableTask;
        internal RmdExecutableTaskDecorator(IRmdExecutableTask executableTask)
        {
            this.executableTask = executableTask;
        }
        public void Execute()
        {
            try
            {
                executableTask.Execute();
            }
            catch (Exception ex)
            {
                // The stack trace is appended to the log text because the rethrown CCWException
                // carries only the fixed message.
                RmdLogUtilities.Error(Logger, "Throws Exception when call the execute in executeable task" + ex.StackTrace);
                // The caught exception is passed as the inner exception, so its type and trace are
                // still there for whoever catches this.
                throw new CCWException("Throws Exception when call the execute in executeable task", ex);
            }
        }
    }
}
