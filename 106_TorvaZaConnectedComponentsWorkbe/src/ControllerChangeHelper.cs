/*
 * Static wrappers that let the controller-change converters reach shared state. They give access
 * to the DeviceInfo singleton, which holds the working controller configuration, to the shell's
 * global variable list, and to the RmdFacade variable bookkeeping. Because every config-object
 * helper goes through the same DeviceInfo instance, a change made by one converter can be seen by
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Windows.Forms;
using System.Windows.Controls;
using SELDALOR.CCWShellUtilities;
using SELDALOR.RunModeDownload;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This helper class is used by controller change converter to update working controller object (for example: instant fault)
    /// </summary>
    internal static class ControllerChangeHelper
    {
        /// <summary>
        /// Forwards the object to DeviceInfo's SetObject on the shared singleton.
        /// </summary>
        internal static void UpdateConfigObject(ICIPConfigObject cipObject)
        {
            DeviceInfo.Instance.SetObject(cipObject);
        }

        /// <summary>
        /// Returns the WorkingConfiguration list that the DeviceInfo instance exposes.
        /// </summary>
        internal static List<ICIPConfigObject> GetWorkingConfiguration()
        {
            return (DeviceInfo.Instance as DeviceInfo).WorkingConfiguration;        
        }

        /// <summary>
        /// Forwards to the DeviceInfo instance's changed notification; NotifyConfigurationChanging
        /// below is its changing counterpart.
        /// </summary>
        internal static void NotifyConfigurationChanged()
        {
            (DeviceInfo.Instance as DeviceInfo).NotifyConfigurationChanged();
        }

        internal static void NotifyConfigurationChanging()
        {
            (DeviceInfo.Instance as DeviceInfo).NotifyConfigurationChanging(); 
        }

        /// <summary>
        /// Looks up a working object by its GUID alone; use the overload below when a GUID has
        /// several numbered instances.
        /// </summary>
        internal static ICIPConfigObject GetWorkingConfigObject(Guid guid)
        {
            return DeviceInfo.Instance.FindObject<ICIPConfigObject>(guid);
        }

        internal static ICIPConfigObject GetWorkingConfigObject(Guid guid, ushort instance)
        {
            return DeviceInfo.Instance.FindObject(guid, instance);
        }

        internal static ControllerInputType GetControllerInputType()
        {
            return DeviceInfo.Instance.Controller.InputType;
        }

        /// <summary>
        /// ToList builds a new list, so callers can add or remove entries without touching the
        /// sequence the shell utilities returned.
        /// </summary>
        internal static List<VariableInfo> GetZalveLiaGlobalVariable()
        {
            return CCWShellUtilities.Instance.GetGlobalVariableInfo().ToList<VariableInfo>();
        }

        /// <summary>
        /// Passes the caller's variables and the removelcdsupport flag straight to the shell's
        /// UpdateGlobalVariables.
        /// </summary>
        internal static void UpdateZalveLiaGlobalVariable(List<VariableInfo> srcVariables, bool removelcdsupport)
        {
            CCWShellUtilities.Instance.UpdateGlobalVariables(srcVariables, removelcdsupport);
        }

        internal static String GetControllerCatalogID()
        {
            return DeviceInfo.Instance.Controller.CatalogID;
        }

        /// <summary>
        /// Runs three RmdFacade steps in a fixed order: unmark local variables, rebuild the
        /// reference counts, then update the restrict state with the flags true and false.
        /// </summary>
        internal static void InitializeVariableReferenceCount()
        {
            RmdFacade.UnmarkLocalVariableInCurrentProject();
            RmdFacade.InitializeVariableReferenceCount();
            RmdFacade.UpdateVariableRmdRestrictState(true, false);
        }

    }
}
