/*
 * A build error that also records a feature category GUID and a node name.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public class Micro800BuildError : CCWBuildError
    {
        public Guid FeatureCategory { get; set; }
        public String NodeName { get; set; }
    }
}
