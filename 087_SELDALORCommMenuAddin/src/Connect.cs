using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;

using Extensibility;
using Microsoft.VisualStudio.CommandBars;

using SELDALOR.Logger;

namespace SELDALOR.CommMenuAddin
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	public class Connect : IDTExtensibility2, EnvDTE.IDTCommandTarget
	{
        private static CCWLogger logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private CommandBarPopup commCommandBarPopup;

		private EnvDTE80.DTE2 applicationObject;
		private EnvDTE.AddIn addInInstance;

        /// <summary>Implements the constructor for the Add-in object.</summary>
        public Connect()
        {
		}

        #region IDTExtensibility2 Members

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param term='application'>Root object of the host application.</param>
        /// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param term='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            // These references are used by AddCommMenu, Exec and QueryStatus, so they are set
            // before AddUI can run.
            applicationObject = (EnvDTE80.DTE2)application;
            addInInstance = (EnvDTE.AddIn)addInInst;
			switch(connectMode)
			{
				// When loaded after the IDE is up, OnStartupComplete is not raised, so the menu is
				// built here; on a normal startup load it is built in OnStartupComplete instead,
				// so it is added once per path.
				case ext_ConnectMode.ext_cm_AfterStartup:
                    logger.Debug("In ext_ConnectMode.ext_cm_AfterStartup");
					AddUI();
					logger.Debug("Added UI");
					break;
				case ext_ConnectMode.ext_cm_Startup:
					// The Add-in was marked to load on startup
					// Handle this event in OnStartupComplete
					break;
				case ext_ConnectMode.ext_cm_UISetup:
					// The Add-in was run for the first time
					break;
            }
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref Array custom)
        {
            logger.Debug("In OnStartupComplete()");
            AddUI();
            logger.Debug("UI Added");
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref Array custom)
        {
        }

        private void AddUI()
        {
            logger.Debug("In AddUI()");

            AddCommMenu();
            logger.Debug("Comm Menu item added");
        }

        private void AddCommMenu()
        {
            CommandBars commandBars = (CommandBars)applicationObject.CommandBars;

            CommandBars menuBars = ((CommandBars)applicationObject.CommandBars);
            CommandBar menuBar = menuBars["MenuBar"];

            // "Tools" names the Tools menu's own command bar; its Parent is the control on the
            // main menu bar, whose Index gives the position there.
            CommandBar toolsPopup = commandBars["Tools"];
            CommandBarControl toolsPopupControl = (CommandBarControl)toolsPopup.Parent;
            int toolsIndex = toolsPopupControl.Index;
            // A new temporary popup is inserted on the main menu bar right after Tools, leaving
            // any menu already at that position untouched.
            int commIndex = toolsIndex + 1;
            CommandBarControl commPopupControl = menuBar.Controls.Add(MsoControlType.msoControlPopup, System.Type.Missing, System.Type.Missing, commIndex, true);
            commCommandBarPopup = (CommandBarPopup)commPopupControl;
            commCommandBarPopup.Caption = Resources.Communications;
            commCommandBarPopup.TooltipText = Resources.CommunicationsToolTip;

            const string commandName = "CCW_Configure";

            // Empty contexts, so the command gets no UI context restrictions from this call.
            object[] contexts = new object[] { };
            EnvDTE.Command command = null;
            // Item throws when no command by this name is registered, so the exception is
            // swallowed and command stays null.
            try
            {
                command = applicationObject.Commands.Item(addInInstance.ProgID + "." + commandName);
            }
            catch
            {
            }
            // A command left from an earlier load is deleted and recreated so that AddNamedCommand
            // does not fail on a duplicate name and no stale copy remains.
            if (command != null)
            {
                command.Delete();
                command = null;
            }
            // The full command name becomes ProgID + ".CCW_Configure", the string Exec and
            // QueryStatus compare against. The true argument with 642 picks a built-in Office icon
            // by its ID.
            command = applicationObject.Commands.AddNamedCommand(addInInstance, commandName, Resources.Configure, Resources.ConfigureToolTip, true, 642, ref contexts, (int)(EnvDTE.vsCommandStatus.vsCommandStatusSupported | EnvDTE.vsCommandStatus.vsCommandStatusEnabled));
            // Position Count + 1 appends the button after any existing entries in the popup.
            CommandBarButton commBarButton = (CommandBarButton)command.AddControl(commCommandBarPopup.CommandBar, commCommandBarPopup.Controls.Count + 1);
            commBarButton.Caption = Resources.Configure;
            commBarButton.TooltipText = Resources.ConfigureToolTip;
            commCommandBarPopup.Visible = true;
        }

        private void RemoveUI()
        {
            // Delete(true) removes the popup only for this session; without the null check a call
            // before AddCommMenu ran would throw.
            if (commCommandBarPopup != null)
            {
                commCommandBarPopup.Delete(true);
            }
        }

        #endregion

        #region IDTCommandTarget

        /// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
        /// <param term='commandName'>The name of the command to execute.</param>
        /// <param term='executeOption'>Describes how the command should be run.</param>
        /// <param term='variantIn'>Parameters passed from the caller to the command handler.</param>
        /// <param term='variantOut'>Parameters passed from the command handler to the caller.</param>
        /// <param term='handled'>Informs the caller if the command was handled or not.</param>
        /// <seealso class='Exec' />
        public void Exec(string commandName, EnvDTE.vsCommandExecOption executeOption, ref object variantIn, ref object variantOut, ref bool handled)
        {
            // Left false unless the setup dialog is actually launched, so the host can tell the
            // command was not carried out.
            handled = false;
            if (executeOption == EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                if (commandName == addInInstance.ProgID + ".CCW_Configure")
                {
                    // Only the browser whose runtime type name is exactly "FenleRoCommBrowser" is
                    // used; the search stops at the first match, even if it does not implement
                    // IConfigure.
                    foreach (BRIROTO.Comm.CommBrowser commBrowser in BRIROTO.Comm.CommBrowser.GetBrowserList())
                    {
                        if (commBrowser.GetType().Name == "FenleRoCommBrowser")
                        {
                            BRIROTO.Comm.IConfigure configure = commBrowser as BRIROTO.Comm.IConfigure;
                            if (configure == null)
                                break;
                            // The current process window handle is passed as owner so the setup
                            // dialog is parented to the IDE window.
                            configure.LaunchConfig(ElnoVan.Win32WindowWrapper.CurrentProcessWindow.Handle);
                            handled = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
        /// <param term='commandName'>The name of the command to determine state for.</param>
        /// <param term='neededText'>Text that is needed for the command.</param>
        /// <param term='statusOption'>The state of the command in the user interface.</param>
        /// <param term='commandText'>Text requested by the neededText parameter.</param>
        /// <seealso class='Exec' />
        public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus statusOption, ref object commandText)
        {
            // Status is set only when no text is requested; for other requests statusOption is
            // left as the caller passed it.
            if (neededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                if (commandName == addInInstance.ProgID + ".CCW_Configure")
                {
                    statusOption = EnvDTE.vsCommandStatus.vsCommandStatusEnabled | EnvDTE.vsCommandStatus.vsCommandStatusSupported;
                    return;
                }
                else
                {
                    // Any other command routed to this add-in is reported as unsupported.
                    statusOption = EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
                }
            }
        }
        #endregion
    }
}
