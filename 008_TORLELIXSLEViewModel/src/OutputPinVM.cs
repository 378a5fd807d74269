/*
 * Represents an output pin in the editor. When its anchor point moves, the code moves the end
 * point of every connect line whose VMOutputID is this pin's VMID and asks EditorVM to update the
 * branch point. The branch length percentage is copied onto the same lines. CheckPendingConnection
 * decides whether this pin may complete a pending connection.
 */
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class OutputPinVM : IOPinVMBase
    {
        #region Data Members
        private float branchLengthPercent_;
        #endregion // Data Members

        #region Constructor
        public OutputPinVM(VMBase parent)
            : base(parent)
        {
            PinType = IOPinType.Output;
        }
        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Lines store this pin as their EndPoint. Each line gets a new ConnectLinePointVM built
        /// from both current coordinates, so moving X and then Y updates every line twice.
        /// </summary>
        public override double AnchorPointX
        {
            get
            {
                return anchorPointX_;
            }

            set
            {
                if (anchorPointX_ != value)
                {
                    anchorPointX_ = value;
                    List<ConnectLineVM> outList = new List<ConnectLineVM>();

                    // Check the pin to see if there are connected lines

                    // to update the line from the current pin
                    outList = EditorVM.ConnectLineVMList.FindAll(c => c.VMOutputID == VMID);

                    // Update the start and end point of the line
                    outList.ForEach(c => c.EndPoint =
                        new ConnectLinePointVM(AnchorPointX, AnchorPointY, c));

                    EditorVM.UpdateBranchPoint(this);
                }
            }
        }

        /// <summary>
        /// Same line update as AnchorPointX, using the current X together with the new Y.
        /// </summary>
        public override double AnchorPointY
        {
            get
            {
                return anchorPointY_;
            }

            set
            {
                if (anchorPointY_ != value)
                {
                    anchorPointY_ = value;

                    // Check the pin to see if there are connected lines
                    // to update the line from the current pin
                    List<ConnectLineVM> outList = EditorVM.ConnectLineVMList.FindAll(c =>
                        c.VMOutputID == VMID);

                    if (outList != null)
                    {
                        // Update the start and end point of the line
                        outList.ForEach(c => c.EndPoint =
                            new ConnectLinePointVM(AnchorPointX, AnchorPointY, c));
                    }

                    EditorVM.UpdateBranchPoint(this);
                }
            }
        }

        /// <summary>
        /// Pushed only to the lines present when the value changes. Setting the same value again
        /// updates nothing.
        /// </summary>
        public float BranchLengthPercent
        {
            get
            {
                return branchLengthPercent_;
            }

            set
            {
                if (branchLengthPercent_ != value)
                {
                    branchLengthPercent_ = value;

                    List<ConnectLineVM> outList = EditorVM.ConnectLineVMList.FindAll(c =>
                        c.VMOutputID == VMID);

                    if (outList != null)
                    {
                        // Update the branchLengthPercent of the line
                        outList.ForEach(c => c.BranchLengthPercent = branchLengthPercent_);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks run in order. First the base check, then a rule that an output pin on an
        /// OFIC-lane block never accepts a connection. Last comes the lane order: the pending pin's
        /// block must be in a lane strictly after this pin's block, so two blocks in the same lane
        /// are rejected. If either pin's parent is not a FunctionBlockVM, the lane comparison is
        /// skipped.
        /// </summary>
        public override bool CheckPendingConnection()
        {
            if (!base.CheckPendingConnection())
            {
                return false;
            }

            FunctionBlockVM fbVmParnet = VMParent as FunctionBlockVM;
            if (fbVmParnet != null)
            {
                if (fbVmParnet.FunctionLane == SafetyFunctionLane.OFIC)
                {
                    return false;
                }
            }

            IOPinVMBase pendingPin = EditorVM.GetFirstPendingPin();
            if (pendingPin != null)
            {
                FunctionBlockVM inputFbVmParent = pendingPin.VMParent as FunctionBlockVM;
                FunctionBlockVM outputFbVmParent = VMParent as FunctionBlockVM;

                if (inputFbVmParent != null && outputFbVmParent != null)
                {
                    if (inputFbVmParent.FunctionLane <= outputFbVmParent.FunctionLane)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
