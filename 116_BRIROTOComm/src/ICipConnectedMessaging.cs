using System.Linq;
using BRIROTO.BasicObjects;

namespace BRIROTO.Comm{
    /// <summary>
    /// used for pure EIP devices we don't want to accidentally direct cast
    /// this object would be aggregated in ResponseData. If the properties were 
    /// required from the Cip Comm objects, they would not fit in the more basic
    /// interface allowed in EIP objects!
    /// </summary>
    public interface ICipConnectedMessaging{
        //Debug values for client code to use if necessary
        uint CipConnectionTimeoutDefaultValue { get; }
        /// <summary>
        /// Defaults for client code to build ConnectedMessagingParameters.
        /// </summary>
        uint CipConnectionRpiDefaultValue { get; }
        uint CipConnectionMaxPacketSize { get; }
        uint ConnectionId { get; }

        /// <summary>
        /// Separate from the underlying connection state; true only after a CIP-level Connect.
        /// </summary>
        bool IsCipConnected { get; } //Connected at the CIP layer

        /// <summary>
        /// Opens the CIP connection using the supplied parameters and reports the outcome as
        /// ResultInfo.
        /// </summary>
        ResultInfo Connect(ConnectedMessagingParameters connectionParameters);

        //sets to defaults
        void Disconnect(); //CIP redirect service
    }
}
