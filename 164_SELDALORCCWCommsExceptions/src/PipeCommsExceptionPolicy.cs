using System;
using System.Reflection;
using SELDALOR.Logger;

namespace SELDALOR.CCWCommsExceptions
{
    public delegate void RefAction<T>(ref T value);

    /// <summary>
    /// Runs a pipe communication call, catching and logging any exception it throws; the
    /// exception's HRESULT is kept for the caller, 0 when the call ran through.
    /// </summary>
    public class PipeCommsExceptionPolicy
    {
        private bool quiet_;

        public PipeCommsExceptionPolicy()
            : this(false)
        {
        }

        /// <summary>
        /// A quiet policy logs caught exceptions at Debug level only, for loops where a closed
        /// pipe is a normal end.
        /// </summary>
        public PipeCommsExceptionPolicy(bool quiet)
        {
            quiet_ = quiet;
        }

        public uint HRESULT { get; private set; }

        public void Process(Action action)
        {
            HRESULT = 0;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Handle(e);
            }
        }

        public void Process<T>(RefAction<T> action, ref T value)
        {
            HRESULT = 0;
            try
            {
                action(ref value);
            }
            catch (Exception e)
            {
                Handle(e);
            }
        }

        private void Handle(Exception e)
        {
            HRESULT = unchecked((uint)e.HResult);
            if (quiet_)
            {
                logger_.Debug("Pipe communication exception", e);
            }
            else
            {
                logger_.Error("Pipe communication exception", e);
            }
        }

        static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
