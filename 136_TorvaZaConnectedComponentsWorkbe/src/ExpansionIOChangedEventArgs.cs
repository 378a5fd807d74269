/*
 * Carries the position, catalog identifier and error message of an expansion I/O change, all
 * settable without checks.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class ExpansionIOChangedEventArgs : EventArgs
    {
        public int Index
        {
            get;
            set;
        }

        public string CatalogID
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
