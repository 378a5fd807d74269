/*
 * Validates the embedded Ethernet TCP/IP settings during a build. The constructor fetches the
 * TCP/IP object for instance 1 and stores it in a map, keyed by the object, with its instance
 * number as the value. When the device supports TCP/IP, Execute runs VerifyTCPIPConfiguration,
 * which checks the IP address, subnet mask and gateway of each mapped object and records each
 * failure as a 'message|instance' string. GenerateTCPIPBuildError then splits those strings apart
 * again to build the errors.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    #region Assembly

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Resources;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800.Globalization;
    using Utilities;

    #endregion

    /// <summary>
    /// class of TCPIP Config build task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class TCPIPConfiguraitonBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// TCP/IP configuration instance
        /// </summary>
        public const ushort TCPIPEmbeddedInstantce = 0x0001;

        /// <summary>
        /// TCPIP objects for TCP/IP configuration dialog
        /// </summary>
        private Dictionary<TCPIPObject, ushort> tcpObjs = null;

        /// <summary>
        /// Constructor
        /// Update the TCPIP object and TCPIP object map
        /// </summary>
        public TCPIPConfiguraitonBuildTask() : base()
        {
            // The map is created even when no object is found, so tcpObjs is not null afterwards;
            // an empty map simply leads to no errors.
            tcpObjs = new Dictionary<TCPIPObject, ushort>();
            // If the lookup yields nothing, or something that is not a TCPIPObject, nothing is
            // added to the map and every later check is skipped.
            TCPIPObject tcpip = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_TCPIP, TCPIPEmbeddedInstantce) as TCPIPObject;
            if (tcpip != null)
            {
                tcpObjs.Add(tcpip, TCPIPEmbeddedInstantce);
            }
        }

        /// <summary>
        /// Is support TCPIP
        /// </summary>
        /// <returns>if device is support TCPIP return true, otherwise false</returns>
        private bool IsTCPIPSupported()
        {
            return BuildTaskHelper.IsSupportTCPIP();
        }

        /// <summary>
        /// Execute the task, invalid TCPIP configuration Settings will be returned.
        /// </summary>
        /// <returns>Build error list of TCP/IP configuration</returns>
        public override List<CCWBuildError> Execute()
        {
            if (!IsTCPIPSupported())
            {
                // Returns null when TCP/IP is not supported, but an empty list when it is
                // supported and the settings are valid.
                return null;
            }

            List<CCWBuildError> buildErrorList = new List<CCWBuildError>();
            List<string> buildTCPIPErrorList = null;
            if (tcpObjs != null)
            {
                if (!VerifyTCPIPConfiguration(out buildTCPIPErrorList))
                {
                    // Error conversion runs only when verification has reported at least one
                    // failure.
                    List<CCWBuildError> errorList = GenerateTCPIPBuildError(buildTCPIPErrorList);
                    if (errorList != null && errorList.Count > 0)
                    {
                        buildErrorList.AddRange(errorList);
                    }
                }
            }

            return buildErrorList;
        }

        /// <summary>
        /// Verify TCPIP configuration
        /// </summary>
        /// <param name="tcpipErrorList">TCPIP Error list</param>
        /// <returns>TCPIP configuration error</returns>
        private bool VerifyTCPIPConfiguration(out List<string> tcpipErrorList)
        {
            tcpipErrorList = new List<string>();

            // The result stays true when the map is empty, so no errors are generated.
            bool result = true;
            ushort portID;
            if (tcpObjs != null && tcpObjs.Count > 0)
            {
                foreach (KeyValuePair<TCPIPObject, ushort> item in tcpObjs)
                {
                    portID = item.Value;
                    if (!item.Key.VerifyIP())
                    {
                        result = false;
                        // Encodes the message and the instance in one string; for example, message
                        // M for instance 1 becomes 'M|1'. The three checks are independent, so one
                        // object can add up to three entries.
                        tcpipErrorList.Add(string.Format("{0}|{1}", DataAndMetadataRes.TCPIPInvalidIPMessage, portID));
                    }

                    if (!item.Key.VerifySubnet())
                    {
                        result = false;
                        tcpipErrorList.Add(string.Format("{0}|{1}", DataAndMetadataRes.TCPIPInvalidSubnetMaskMessage, portID));
                    }

                    if (!item.Key.VerifyGateway())
                    {
                        result = false;
                        tcpipErrorList.Add(string.Format("{0}|{1}", DataAndMetadataRes.TCPIPInvalidGatewayAddressMessage, portID));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Generate Build Error
        /// </summary>
        /// <param name="tcpipErrorList">TCPIP Error list</param>
        /// <returns>TCPIP configuration error</returns>
        private List<CCWBuildError> GenerateTCPIPBuildError(List<string> tcpipErrorList)
        {
            // Null or empty input returns null, which Execute's null check treats as no errors.
            if (tcpipErrorList == null || tcpipErrorList.Count == 0)
            {
                return null;
            }

            List<CCWBuildError> results = new List<CCWBuildError>();
            string portIDStr;
            ushort portID;
            Micro800BuildError error;
            foreach (string tcpType in tcpipErrorList)
            {
                // Splits at the first '|'. For 'M|1', the text after it ('1') is parsed as the
                // instance, and the text before it ('M') becomes the description.
                portIDStr = tcpType.Substring(tcpType.IndexOf('|') + 1);
                portID = Utility.UInt16Parse(portIDStr);
                error = new Micro800BuildError();
                error.Navigate += this.NavigateError;
                error.Type = CCWBuildErrorType.BuildError;
                error.Description = tcpType.Substring(0, tcpType.IndexOf('|'));
                error.FeatureCategory = SuperTDBConstants.GUID_TCPIP;
                // Only errors for instance 1 get the 'Ethernet' path; errors for any other
                // instance keep their default path.
                if (portID == TCPIPEmbeddedInstantce)
                {
                    error.ErrorPath = "Ethernet";
                }

                results.Add(error);
            }

            return results;
        }
    }
}
