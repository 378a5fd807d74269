/*
 * Input-side pin that sets PinType to Input, moves the start point of every connect line whose
 * VMInputID matches this pin whenever its anchor changes, and narrows the base connection rules
 * with lane and single-line checks.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class InputPinVM : IOPinVMBase
    {
        public InputPinVM(VMBase parent)
            : base(parent)
        {
            PinType = IOPinType.Input;
        }

        #region LLAList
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
                    // The start point is rebuilt from both coordinates, so setting X and then Y
                    // updates the lines twice, the first time with the old Y.
                    var lines = this.EditorVM.ConnectLineVMList.FindAll(c => c.VMInputID == this.VMID);
                    if (lines != null)
                    {
                        lines.ForEach(c => c.StartPoint = new ConnectLinePointVM(this.AnchorPointX, this.AnchorPointY, c));
                    }
                }
            }
        }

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
                    // Same update as the X setter, applied when only the vertical anchor changes.
                    var lines = this.EditorVM.ConnectLineVMList.FindAll(c => c.VMInputID == this.VMID);
                    if (lines != null)
                    {
                        lines.ForEach(c => c.StartPoint = new ConnectLinePointVM(this.AnchorPointX, this.AnchorPointY, c));
                    }
                }
            }
        }

        // Add additional logic for check input pin can manually connect to output pin
        // 1 If current input pin's parent is in bypass lane is false
        // 2 if current input pin already have connect line, return false
        // 3 if input pin in fucntion block with same or height lane level with pending output pin, return false
        public override bool CheckPendingConnection()
        {
            // Base rules run first, so terminal pins, blocks without manual connect, same-type
            // pairs and loops are already excluded.
            if (!base.CheckPendingConnection())
            {
                return false;
            }
            if (this.VMParent is FunctionBlockVM && (this.VMParent as FunctionBlockVM).FunctionLane == SafetyFunctionLane.Bypass)
            {
                return false;
            }
            else if (this.EditorVM.ConnectLineVMList.Find(c => c.VMInputID == this.VMID) != null)
            {
                return false;
            }
            else
            {                
                var firstPin = this.EditorVM.GetFirstPendingPin();
                if (firstPin != null)
                {
                    if (firstPin.VMParent is FunctionBlockVM && this.VMParent is FunctionBlockVM)
                    {
                        FunctionBlockVM start = (FunctionBlockVM)firstPin.VMParent;
                        FunctionBlockVM end = (FunctionBlockVM)this.VMParent;
                        // The pending pin's block must sit in a lower lane than this block; for
                        // example equal lane values of 2 and 2 are rejected.
                        if (start != null && end != null && ((int)start.FunctionLane >= (int)end.FunctionLane))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        #endregion LLAList
    }
}
