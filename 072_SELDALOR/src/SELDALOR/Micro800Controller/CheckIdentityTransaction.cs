/*
 * Reads identity and protection data from the connected controller and, when that fails, tells the
 * user why and moves the controller either offline or into a restart. Execute asks the controller
 * to upload the identity object and then the IXL configuration class. It uploads the IXL
 * configuration object only when the protection class reports authentication support. The result
 * of Controller.ChangeState becomes Succeeded, which CheckPostconditions returns unchanged.
 * HandleFailureStates acts only when Succeeded is false, chooses a message and buttons, and turns
 * the user's answer into the Offline or Restart verb before calling ChangeState again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DeviceDetails = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// This transaction checks the identity object of the device against
    /// the selected device. 
    /// </summary>
    public sealed class CheckIdentityTransaction : ConnectedControllerBaseTransaction
    {
        public CheckIdentityTransaction(ConnectedController controller)
            : base(controller)
        { }

        /// <summary>
        /// Copies the state of an existing transaction through the base copy constructor.
        /// </summary>
        public CheckIdentityTransaction(CheckIdentityTransaction old)
            : base(old)
        { }

        /// <summary>
        /// Verify connectivity of the device.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPreconditions()
        {
            // A missing controller throws instead of returning false, and HandleFailureStates
            // calls this method too, so a null Controller throws there as well.
            if (Controller == null)
            {
                throw new ArgumentNullException();
            }

            logger_.DebugFormat("Check Preconditions");
            // The only precondition is the controller's Connected flag.
            return (Controller.Connected);
        }

        /// <summary>
        /// no corrective action
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");
        }

        /// <summary>
        /// Get the identity object, which contains the device type.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: get the identity object from the controller.");
            Controller.UploadIdentityObject();

            // The protection class is read on the next line, right after this call, so this upload
            // has to come before that check.
            Controller.UploadIXLConfigClass();//we can't proceed until this is completed.

            if (Controller.ConnectedDeviceProtectionClass.SupportsAuthentication)
            {
                Controller.UploadIXLConfigObject();
            }

            // Succeeded depends only on ChangeState; the upload calls above return nothing that is
            // checked here.
            Succeeded = Controller.ChangeState();
        }

        /// <summary>
        /// check status.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded;
        }

        /// <summary>
        /// If target Controller can't be verified, present msg to the user.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            if (!Succeeded)//Identity Check Failed
            {
                // This is the default caption; only the INVALID_DEVICE and REVISION_MISMATCH cases
                // replace it with a fixed literal.
                string captionMismatch = ControllerStatusRes.OnlineOflineConnectToDeviceCaption;
                string msg_mismatch = string.Empty;
                // Only the default case sets this, so it is the only path that offers Yes and No
                // instead of OK.
                bool yesNo = false;

                // The code is read before the branches but is used only once connectivity and a
                // non-null identity are confirmed.
                int error = Controller.IdentityCheckErrorCode();
                // The checks run in order of precedence: lost connection first, then a missing
                // identity object, and only then the specific error code.
                if (!CheckPreconditions())
                {
                    msg_mismatch = ControllerStatusRes.CheckIdentityTransactionPreconditionNotMetMessage;
                }
                else if (Controller.ConnectedDeviceIdentity == null)
                {
                    msg_mismatch = ControllerStatusRes.CheckIdentityTransactionIdentityObjUploadFailedMessage;
                }
                else
                {
                    switch (error)
                    {
                        case (int)DeviceConnection.IdentityErrorCode.INVALID_DEVICE:
                            captionMismatch = "Connected Components Workbench";
                            // The first argument is the product ID of the device selected in the
                            // project and the second is the product ID reported by the connected
                            // device.
                            msg_mismatch = CheckIdentityTransaction.IdentityMismatchPrompt(DeviceDetails.DeviceInfo.Instance.Controller.ProductID, Controller.ConnectedDeviceIdentity.ProductID);
                            break;

                        case (int)DeviceConnection.IdentityErrorCode.REVISION_MISMATCH:
                            captionMismatch = "Connected Components Workbench";
                            msg_mismatch = CheckIdentityTransaction.IdentityRevisionMismatchPrompt(DeviceDetails.DeviceInfo.Instance.Controller.ProductID, Controller.ConnectedDeviceIdentity.ProductID);
                            break;

                        case (int)DeviceConnection.IdentityErrorCode.UPLOAD_FAILED:
                            msg_mismatch = ControllerStatusRes.CheckIdentityTransactionInvalidIdentityObjectMessage;
                            break;

                        default:
                            msg_mismatch = ControllerStatusRes.CheckIdentityTransactionUnknownDeviceTypeMessage;
                            // An unknown device type is the one case where the user can choose to
                            // reselect the device instead of only going offline.
                            yesNo = true;
                            break;
                    }
                }

                MessageBoxButtons buttons = (yesNo) ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
                DialogResult dlgResult = CCWMessageBox.Show(msg_mismatch, captionMismatch, buttons, MessageBoxIcon.Warning);


                // OK, which comes from the single-button dialogs, and No both go offline; Yes,
                // which only the unknown-type dialog offers, restarts; any other result leaves the
                // state as it is.
                if (dlgResult == DialogResult.No || dlgResult == DialogResult.OK)
                {
                    logger_.InfoFormat("No: complete the transaction and go offline");
                    Controller.ChangeOperation(ConnectedController.eVerbs.Offline);
                    Controller.ChangeState();
                }
                else if (dlgResult == DialogResult.Yes)
                {
                    logger_.InfoFormat("Yes: reselect device");
                    Controller.ChangeOperation(ConnectedController.eVerbs.Restart);
                    Controller.ChangeState();
                }
            }
        }

        /// <summary>
        /// Create an error message for identity object mismatch.
        /// </summary>
        /// <param name="targetID"></param>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public static string IdentityMismatchPrompt(CIPProductID targetID, CIPProductID deviceID)
        {
            // The tab-prefixed target name fills the first placeholder and the device name fills
            // the second.
            string msg1 = string.Format(ControllerStatusRes.CheckIdentityTransactionIdentityObjectMismatchMessage,
                                        "\t" + targetID.Name, "\t" + deviceID.Name);
            return msg1;
        }

        /// <summary>
        /// Create an error message for identity object revision mismatch.
        /// </summary>
        /// <param name="targetID"></param>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public static string IdentityRevisionMismatchPrompt(CIPProductID targetID, CIPProductID deviceID)
        {
            // Only major revisions appear in the message; for example, target major 10 and device
            // major 12 pass "\t10" and "\t12" after the target display name.
            string msg1 = string.Format(ControllerStatusRes.CheckIdentityTransactionIdentityObjectRevisionMismatchMessage,
                                        "\t" + targetID.DisplayName, "\t" + targetID.Revision.MajorRev.ToString(),
                                        "\t" + deviceID.Revision.MajorRev.ToString());
            return msg1;
        }

        /// <summary>
        /// Get an instance of the logger.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


    }
}
