/*
 * Runs a shell menu command by name and ID through the shell utilities service, which is looked up
 * from CCWSingleton on every call; an empty or null name, or a missing service, makes the call do
 * nothing.
 */
using System;
using System.ComponentModel.Composition;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public static class CommandNavigator
    {
        public static void NavigateTo(String command, int commandID)
        {
            if (!String.IsNullOrEmpty(command))
            {
                ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.
                    GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;

                if (ccwShellUtilities != null)
                {
                    object objOutput = null;
                    object objError = null;

                    // The output and error values come back through the ref arguments but are not
                    // used here.
                    ccwShellUtilities.ExecuteShellMenuCommand(command, commandID, ref objOutput, ref objError);
                }
            }
        }
    }
}
