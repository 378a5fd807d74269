using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using HabProImport;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// SafePrjHandle is the safe handle of Prj resource.
    /// </summary>
    internal class SafePrjHandle : SafeHandle
    {
        /// <summary>
        /// Get the inner handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // Exposes the raw pointer for the native calls; the SafeHandle still owns its
                // release.
                return this.handle;
            }
        }

        /// <summary>
        /// The construction function
        /// </summary>
        /// <param name="handle">The inner handle</param>
        public SafePrjHandle(IntPtr handle)
            : base(handle, true)
        {
        }

        /// <summary>
        /// Gets if this instance is invalid.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                // Only a zero pointer counts as invalid, so the runtime skips ReleaseHandle for a
                // failed open.
                return this.handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// The release handle.
        /// </summary>
        /// <returns>
        /// true means release successfully, otherwise false
        /// </returns>
        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            // Closes the project; the result is not checked and the release always reports
            // success.
            HabProInvoke.hplcClose(this.handle);
            return true;
        }
    }

    /// <summary>
    /// SafeResHandle is the safe handle of Prj resource
    /// </summary>
    internal class SafeResHandle : SafePrjHandle
    {
        /// <summary>
        /// The construction function
        /// </summary>
        /// <param name="handle">The inner handle</param>
        public SafeResHandle(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// The release handle.
        /// <para >The handle has been released by its PRJ handle, so simply return true.</para>
        /// </summary>
        /// <returns>
        /// true means release successfully, otherwise false
        /// </returns>
        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            // A resource handle is not closed on its own, because the project handle that owns it
            // frees it on close.
            return true;
        }
    }
}
