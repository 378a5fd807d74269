/*
 * Looks up PLC variable addresses in a project's library database through HabPro native calls. The
 * constructor opens the database in the project folder, then walks the resources until one's name
 * matches the given resource, ignoring case. It keeps that resource handle for later GetVA calls,
 * and reports a failure to find it through the out flag. Dispose releases the project and resource
 * handles.
 */
using System;
//Demand for execution and unmanaged permissions
using System.Security.Permissions;
using HabProImport;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;


using Microsoft.Win32.SafeHandles;

namespace SELDALOR.CCWShellUtilities
{
    class VAResolver : IDisposable
    {
        #region Database File Variables


        private const string PROJECTDB = "PrjLibrary.mdb";

        #endregion
        #region Program Variables 
 

        private bool disposed;

        private SafePrjHandle prjHandle;
        private SafeResHandle resHandle;

        #endregion
        #region Public Interfaces 
        public VAResolver(string projectFullPath, ZalveLia.Acf.Control.IAcfResource resource, out VAResolverErrorFlag error)
        {
            error = VAResolverErrorFlag.NO_ERROR;
            // The database path is the project folder, a backslash, then PROJECTDB.
            this.prjHandle = new SafePrjHandle(HabProInvoke.hplcOpen(projectFullPath + "\\" + PROJECTDB));
            this.resHandle = new SafeResHandle(HabProInvoke.hplcGetFirstRes(this.prjHandle.Handle));
            HabProInvoke.str_AsPlcRD description = new HabProInvoke.str_AsPlcRD();
            // The loop ends when asGetResDescription returns false. A match returns early, leaving
            // resHandle on that resource and error at NO_ERROR.
            while (HabProInvoke.asGetResDescription(this.resHandle.Handle, ref description))
            {
                if (String.Equals(description.szResourceName, resource.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // Moves on by wrapping the handle that hplcGetNextRes returns for the current
                // resource.
                this.resHandle = new SafeResHandle(HabProInvoke.hplcGetNextRes(this.resHandle.Handle));
            }
            error = VAResolverErrorFlag.CANNOT_GET_RESOURCE_FROM_HABPRO;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // A handle is disposed only when it is non-null and valid. disposed is set
                    // only on the disposing path, so a call with false does nothing.
                    if (this.prjHandle != null && !this.prjHandle.IsInvalid)
                    {
                        this.prjHandle.Dispose();
                    }
                    if (this.resHandle != null && !this.resHandle.IsInvalid)
                    {
                        this.resHandle.Dispose();
                    }

                    this.disposed = true;
                }
            }
        }

        internal VAResolverErrorFlag GetVA(string variableName, ref uint returnVa)
        {
            VAResolverErrorFlag RetCode = VAResolverErrorFlag.NO_ERROR;
            HabProInvoke.str_HabPlcVD VaDescription = new HabProInvoke.str_HabPlcVD();

            // Uses the resource handle chosen in the constructor, so the result depends on that
            // lookup having succeeded.
            bool Vresult = HabProInvoke.hplcGetVarDescription(this.resHandle.Handle, variableName, ref VaDescription);

            if (!Vresult)
            {
                RetCode = VAResolverErrorFlag.UNRESOLVED_VARIABLE_ADDRESS;
            }

            // returnVa is overwritten even when the lookup fails, so callers must check the
            // returned flag before using it.
            returnVa = VaDescription.ulAddr;

            return RetCode;
        }
        #endregion
    }
}
