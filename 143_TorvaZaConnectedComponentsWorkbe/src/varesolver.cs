/*
 * Opens the project library database in a project folder and walks its resources until one's name
 * matches the given resource, so that GetVA can then look up variable addresses within that
 * resource. The project handle's release calls the native close, while resource handles release
 * nothing. Callers construct it, call GetVA as needed, then Dispose.
 */
using System;
using System.Security.Permissions;

using HabProImport;
using ZalveLia.Acf.Control;
using TorvaZa.ConnectedComponentsWorkbench.BridgedObjects;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    internal class VAResolver : IDisposable
    {
        /// <summary>
        /// PRJ handle
        /// </summary>
        private SafePrjHandle prjHandle;

        /// <summary>
        /// RES handle
        /// </summary>
        private SafeResHandle resHandle;

        /// <summary>
        /// True means disposed, otherwise false.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The constructor of VAResovler
        /// </summary>
        /// <param name="projectFullPath">the folder path of the PrjLibrary.mdb</param>
        /// <param name="resource">the resource</param>
        public VAResolver(String projectFullPath, IAcfResource resource)
        {
            bool returnFlag = false;

            #region Initialization

            // Builds the database path by appending a backslash and the fixed file name, e.g. Proj
            // becomes Proj\PrjLibrary.mdb; a trailing separator in projectFullPath gives a doubled
            // one.
            string bmFullPath = projectFullPath;
            bmFullPath += "\\";
            bmFullPath += "PrjLibrary.mdb";
            this.prjHandle = new SafePrjHandle(HabProInvoke.hplcOpen(bmFullPath));
            this.resHandle = new SafeResHandle(HabProInvoke.hplcGetFirstRes(prjHandle.Handle));
            // An invalid first resource handle is only logged; construction goes on and the
            // description call below decides whether to stop.
            if (this.resHandle.IsInvalid)
            {
                System.Console.WriteLine(SELDALOR.Micro800.Globalization.DataAndMetadataRes.MBMappingResourceHandleMessage);
            }

            HabProInvoke.str_AsPlcRD stResDescription = new HabProInvoke.str_AsPlcRD();
            returnFlag = HabProInvoke.asGetResDescription(this.resHandle.Handle, ref stResDescription);
            if (!returnFlag)
            {
                System.Console.WriteLine(SELDALOR.Micro800.Globalization.DataAndMetadataRes.MBMappingCanNotGetHandleMessage);
                // An early return still yields a constructed object, but resHandle then does not
                // refer to the requested resource, and later GetVA calls query whatever handle it
                // holds.
                return;
            }

            #region Got the resource we need
            IAcfResource currentResource = resource;
            // The names are compared without regard to case; the loop stops when a resource
            // with this name is found or no further resource description can be read.
            while (!String.Equals(stResDescription.szResourceName, currentResource.Name, StringComparison.OrdinalIgnoreCase))
            {
                // Each step replaces resHandle; SafeResHandle releases nothing, so dropping the
                // previous wrapper needs no native close.
                this.resHandle = new SafeResHandle(HabProInvoke.hplcGetNextRes(this.resHandle.Handle));
                returnFlag = HabProInvoke.asGetResDescription(this.resHandle.Handle, ref stResDescription);
                if (!returnFlag)
                {
                    System.Console.WriteLine(SELDALOR.Micro800.Globalization.DataAndMetadataRes.MBMappingCanNotGetHandleMessage);
                    return;
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Get the variable address ref StVarDescription
        /// </summary>
        internal bool GetVA(string variableAccessName, ref UInt32 returnVa)
        {
            HabProInvoke.str_HabPlcVD stVarDescription = new HabProInvoke.str_HabPlcVD();
            bool returnFlag = HabProInvoke.hplcGetVarDescription(this.resHandle.Handle, variableAccessName, ref stVarDescription);

            if (!returnFlag)
            {
                System.Console.WriteLine(string.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.MBMappingAddressCanNotResolvedMessage, variableAccessName), true);
            }
            // returnVa is written even when the lookup fails, so callers need to check the return
            // value before using it.
            returnVa = stVarDescription.ulAddr;

            return returnFlag;
        }

        /// <summary>
        /// The implement of IDispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose function
        /// </summary>
        /// <param name="disposing">The disposing flag</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Only the project handle's release calls the native close; disposing the
                    // resource handle is a no-op in SafeResHandle, so the order of these two calls
                    // makes no difference.
                    if (this.prjHandle != null && !this.prjHandle.IsInvalid)
                    {
                        this.prjHandle.Dispose();
                    }

                    if (this.resHandle != null && !this.resHandle.IsInvalid)
                    {
                        this.resHandle.Dispose();
                    }

                    // disposed is set only on the disposing path, which is the one Dispose()
                    // takes, so a second Dispose does nothing.
                    this.disposed = true;
                }
            }
        }
    }
}
