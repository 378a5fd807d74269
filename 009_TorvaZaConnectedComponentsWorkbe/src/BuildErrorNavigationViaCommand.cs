/*
 * Adds a command name and numeric ID to a CCWBuildError, the same pair of values that
 * CommandNavigator.NavigateTo takes.
 */
using System;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public class BuildErrorNavigationViaCommand : CCWBuildError
    {
        public String CommandName { get; set; }

        public int CommandID { get; set; }
    }
}
