namespace SELDALOR.RunModeDownload
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using ZalveLia.Acf.Control;
    using ZalveLia.CCW.ClientBase.Rmdd;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using SELDALOR.RunModeDownload.StateMachine;
    using ZalveLia.ZalveLia5.Internal.Control;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using SELDALOR.RunModeDownload.VariableMarker;

    /// <summary>
    /// Defines the operations which supports consistently AddIn's accessing to RMD features.
    /// </summary>
    public static class RmdFacade
    {
        /// <summary>
        /// Subscribes a delegate to inform the addin of RMD operations.
        /// </summary>
        /// <typeparam name="A">EventArgs</typeparam>
        /// <param name="eventType">To indicate the exact RMD operations</param>
        /// <param name="eventHandler">Delegate to receive the change</param>
        /// <returns>Whether the subscription succeeds or not</returns>
        public static bool Subscribe<A>(RmdEventTypes eventType, EventHandler<A> eventHandler) where A : EventArgs
        {
            // Subscriptions are keyed by event type and by the handler's EventArgs type. The
            // returned bool reports whether the event manager accepted the handler.
            return RmdUtilities.GetRmdEventManager().Subscribe<RmdEventTypes, A>(eventType, eventHandler);
        }

        /// <summary>
        /// Unsubscribes a delegate from the RMD operations.
        /// </summary>
        /// <typeparam name="A">EventArgs</typeparam>
        /// <param name="eventType">To indicate the exact RMD operations</param>
        /// <param name="eventHandler">Delegate to be removed</param>
        /// <returns>Whether the unsubscription succeeds or not</returns>
        public static bool Unsubscribe<A>(RmdEventTypes eventType, EventHandler<A> eventHandler) where A : EventArgs
        {
            // Removal must use the same event type and argument type that were used to subscribe.
            return RmdUtilities.GetRmdEventManager().Unsubscribe<RmdEventTypes, A>(eventType, eventHandler);
        }

        /// <summary>
        /// Gets the instance of RmdExecutableTask implements based on the type.
        /// </summary>
        /// <param name="type">Enum value for the type task.</param>
        /// <returns>Returns the object of IRmdExecutableTask.</returns>
        public static IRmdExecutableTask GetExecutableTask(TaskTypes type)
        {
            return RmdExecutableTaskFactory.GetExecutableTask(type);
        }

        /// <summary>
        /// Get the RMD status querier
        /// </summary>
        /// <returns>The RMD status querier</returns>
        public static IRmdStatusQuerier GetRmdStatusQuerier()
        {
            // A new querier is created on every call, so callers cannot rely on it keeping state
            // between queries.
            return new RmdStatusQuerier();
        }

        /// <summary>
        /// Updates the enablement of the Rmc menu
        /// </summary>
        /// <param name="deviceInstance">The deviceInstance</param>
        public static void UpdateRmdModeButtonStatus(IDeviceInfo deviceInstance)
        {
            // A null device falls back to the device from RmdUtilities.
            var tmpDeviceInstance = deviceInstance ?? RmdUtilities.GetDeviceInfo();
            RmdUtilities.UpdateRmdModeButtonStatus(tmpDeviceInstance);
        }

        /// <summary>
        /// Updates the RMD mode button by edition
        /// </summary>
        public static void UpdateRmdModeButtonByEdition()
        {
            RmdUtilities.UpdateRmdModeButtonByEdition();
        }

        /// <summary>
        /// Determines whether a rebuild is needed for ZalveLia
        /// </summary>
        public static bool IsRebuildNeededZalveLia()
        {
            return RmdUtilities.IsRebuildNeededZalveLia();
        }

        public static System.Collections.Generic.IEnumerable<IVariableConsumer> GetVariableConsumers()
        {
            return RmdUtilities.GetVariableConsumers();
        }


        public static void MarkGlobalVariable()
        {
            RmdUtilities.MarkGlobalVariable();
        }

        /// <summary>
        /// The two flags are independent. With both set, global variables are marked before the
        /// restrict state is updated. With neither set, nothing happens.
        /// </summary>
        public static void UpdateVariableRmdRestrictState(bool m800Cfg, bool cipSymbolic)
        {
            if (cipSymbolic)
            {
                MarkGlobalVariable();
            }

            if (m800Cfg)
            {
                RmdUtilities.UpdateVariableRmdRestrictState();
            }
        }

        public static void InitializeVariableReferenceCount()
        {
            RmdUtilities.InitializeVariableReferenceCount();
        }

        public static bool IsInterruptPou(IAcfPou acfPou)
        {
            return RmdUtilities.IsInterruptPou(acfPou);
        }

        /// <summary>
        /// Whether the variable mathced with the predicate.
        /// </summary>
        /// <param name="vars">Variable list</param>
        /// <param name="predicate">Predicate</param>
        /// <returns>Result of the variable matched.</returns>
        public static bool DoesAnyVariableMatched(IEnumerable<IAcfVariable> vars, Func<IAcfVariable, bool> predicate)
        {
            return RmdUtilities.DoesAnyVariableMatched(vars, predicate);
        }

        /// <summary>
        /// Variable PropertyChanged 
        /// </summary>
        /// <param name="sender">Variable object.</param>
        /// <param name="e">PropertyChangedEventArgs.</param>
        public static void VariablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RmdUtilities.VariablePropertyChanged(sender, e);
        }

        /// <summary>
        /// Unmark LocalVariable In Current Project
        /// </summary>
        public static void UnmarkLocalVariableInCurrentProject()
        {
            RmdUtilities.UnmarkLocalVariableInCurrentProject();
        }

        /// <summary>
        /// Determines is RMD feature existing in device.
        /// </summary>
        /// <param name="deviceInstance">The device instance</param>
        public static bool IsRmdFeatureExistingInDevice(IDeviceInfo deviceInstance = null)
        {
            // As in UpdateRmdModeButtonStatus, a null device falls back to the current device
            // info.
            var tmpDeviceInstance = deviceInstance ?? RmdUtilities.GetDeviceInfo();
            return RmdUtilities.IsRmdFeatureExistingInDevice(tmpDeviceInstance);
        }

        /// <summary>
        /// Determines this service is Developer edition or not
        /// </summary>
        public static bool IsDeveloperEdition()
        {
            // This reads a property on RmdUtilities rather than calling a method.
            return RmdUtilities.IsDeveloperEdition;
        }

        /// <summary>
        /// Get the client base operation object.
        /// </summary>
        /// <returns>Return the operation object interface </returns>
        public static ICcwRmddOperations GetCcwRmddOperations()
        {
            return RmdUtilities.GetCcwRmddOperations();
        }

        /// <summary>
        /// Gets the resource tree.
        /// </summary>
        /// <returns>Returns resrouce tree</returns>
        public static IAcfResource GetAcfResource()
        {
            var shellutility = RmdUtilities.GetCCWShellUtilities();
            // The resource comes from the shell utilities at call time and is not cached.
            return shellutility.GetResource();
        }

        /// <summary>
        /// Reset isExecuteDownlodingByEnterRmc
        /// </summary>
        public static void ResetIsExecuteDownlodingByEnterRmc()
        {
            // This resets the flag through the operation monitor singleton.
            RmdOperationMonitor.Instance.ResetIsExecuteUploadDownlodByEnterRmc();
        }

        /// <summary>
        /// check if there uncommitted change and untested change
        /// </summary>
        /// <param name="connectedController">device informaton</param>
        /// <param name="previousImageInfo">the information of last compile</param>
        /// <param name="compiledImageInfo">the information of current compile</param>
        /// <param name="runningImageInfo">the information of runtime</param>
        /// <returns>RmcPendingChangesType</returns>
        public static RmcPendingChangesType HaveRmcPendingChanges(IMicro800ConnectedController connectedController,
                                          IIsa5ResourceImageInfo previousImageInfo,
                                          IIsa5ResourceImageInfo compiledImageInfo,
                                          IIsa5ResourceImageInfo runningImageInfo)
        {
            return RmdUtilities.HaveRmcPendingChanges(connectedController, previousImageInfo, compiledImageInfo, runningImageInfo);
        }

        /// <summary>
        /// Enter test mode for uncommitted changes
        /// </summary>
        public static void EnterTestModeForUncommittedChanges()
        {
            RmdUtilities.EnterTestModeForUncommittedChanges();
        }

        /// <summary>
        /// Exit from RMC test mode 
        /// </summary>
        public static void ExitRmcTestMode()
        {
            var statusQuerier = new RmdStatusQuerier();
            // Quitting test logic is attempted only when the run-mode feature is active and test
            // logic is in progress. Otherwise the call returns without doing anything.
            if (!statusQuerier.IsInRmd() || !statusQuerier.IsInTestLogic())
            {
                return;
            }
            // A new state manager is created for each exit call.
            var RmdStateMgr = new RmcStateMgr();
            RmdStateMgr.QuitTestLogic();
        }

        /// <summary>
        /// Exit from RMC mode 
        /// </summary>
        /// <param name="detectPendingChanges">detect Pending Changes of device</param>
        /// <param name="stopDebug"> stop debug after exiting RMC</param>
        public static void ExitRmcMode(bool detectPendingChanges, bool stopDebug)
        {
            var statusQuerier = new RmdStatusQuerier();
            // This does nothing when the run-mode feature is not active. Both flags are passed
            // through unchanged.
            if (!statusQuerier.IsInRmd())
            {
                return;
            }
            var RmdStateMgr = new RmcStateMgr();
            RmdStateMgr.QuitRmc(detectPendingChanges, stopDebug);
        }

        /// <summary>
        /// Build pending change message
        /// </summary>
        /// <param name="action">current action</param>
        /// <param name="connectedController">device informaton</param>
        /// <param name="previousImageInfo">the information of last compile</param>
        /// <param name="compiledImageInfo">the information of current compile</param>
        /// <param name="runningImageInfo">the information of runtime</param>
        /// <returns>message of pending change</returns>
        public static string BuildPendingChangeMessage(string action, IMicro800ConnectedController connectedController,
                                          IIsa5ResourceImageInfo previousImageInfo,
                                          IIsa5ResourceImageInfo compiledImageInfo,
                                          IIsa5ResourceImageInfo runningImageInfo)
        {
            return RmdUtilities.BuildPendingChangeMessage(action, connectedController, previousImageInfo, compiledImageInfo, runningImageInfo);
        }
        
        /// <summary>
        /// check if RMC mode is entered
        /// </summary>
        /// <returns>whether RMC mode is entered</returns>
        public static bool IsInRmc()
        {
            // A new querier is created for every check.
            var statusQuerier = new RmdStatusQuerier();
            return statusQuerier.IsInRmd();
        }

        /// <summary>
        /// Refresh the cache for untest and uncommitted changes
        /// </summary>
        /// <param name="connectedController">device informaton</param>
        /// <param name="previousImageInfo">the information of last compile</param>
        /// <param name="compiledImageInfo">the information of current compile</param>
        /// <param name="runningImageInfo">the information of runtime</param>
        public static void RefreshUntestUncommittedChangesCache(IMicro800ConnectedController connectedController,
                                          IIsa5ResourceImageInfo previousImageInfo,
                                          IIsa5ResourceImageInfo compiledImageInfo,
                                          IIsa5ResourceImageInfo runningImageInfo)
        {
            // Outside the mode, both cached flags are forced to false so stale values do not
            // survive an exit.
            if (IsInRmc())
            {
                // If a result is unknown (null), it is stored as no pending changes.
                RmdOperationMonitor.Instance.HasUntestChangesInRmc = RmdUtilities.HaveUntestedChanges(previousImageInfo, compiledImageInfo, runningImageInfo) ?? false;
                RmdOperationMonitor.Instance.HasUncommittedChangesInRmc = RmdUtilities.HaveUncommittedChanges(connectedController) ?? false;
            }
            else
            {
                // The flags are cleared in the reverse order of the branch above. Each assignment
                // stands alone, so the order does not matter.
                RmdOperationMonitor.Instance.HasUncommittedChangesInRmc = false;
                RmdOperationMonitor.Instance.HasUntestChangesInRmc = false;
            }
        }
    }
}
