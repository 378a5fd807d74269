/*
 * A build step that runs once and returns the problems it found as CCWBuildError entries.
 */
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public interface ICCWBuildTask
    {
        List<CCWBuildError> Execute();
    }
}
