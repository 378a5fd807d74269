/*
 * Event data for a finished revision change. It exposes the request that was processed, so
 * handlers can read its slot, IDs and revisions.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPRevisionChangedEventArg : EventArgs
    {
        private UPChangeRevisionRequest _changeRevisionRequest;

        public UPRevisionChangedEventArg(UPChangeRevisionRequest request)
        {
            _changeRevisionRequest = request;
        }

        public UPChangeRevisionRequest ChangeRevisionRequest
        {
            get
            {
                return _changeRevisionRequest;
            }
        }
    }
}
