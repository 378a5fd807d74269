/*
 * Carries a command identifier and its enabled flag as event data; both values can still be
 * changed after construction.
 */
namespace SELDALOR.PVC.vsx
{
	using System;

	public class CommandStateChangeEventArgs : EventArgs
	{
		private long command;
		private bool enable;

        /// <summary>
        /// The ref flag is only read here, so later changes to Enable do not reach the caller's
        /// variable.
        /// </summary>
        public CommandStateChangeEventArgs(long command, ref bool enable)
        {
			this.command = command;
			this.enable = enable;
		}

		public long Command
		{
			get {return command;}
			set	{command = value;}
		}

		public bool Enable
		{
			get {return enable;}
			set	{enable = value;}
		}
	}
}
