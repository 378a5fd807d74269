/*
 * Serializable configuration that holds a major and minor version pair and an observable
 * collection of DLGRCP_Set entries, tagged with type version 6.0.
 */
using System;
using System.Collections.ObjectModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    [Serializable, TypeVersion("6.0")]
    public class DLGRCP_Config
    {
        public uint MajorVersion;

        public uint MinorVersion;

        public ObservableCollection<DLGRCP_Set> DLGRCP_Set;
    }

}
