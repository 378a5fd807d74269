/*
 * Base view model for block connection pins, tracking an IOPinState and mirroring it into a
 * PinBackground colour string. Connections are made in two clicks through EditorVM's pending-pin
 * list: OnClicked cancels when the first pending pin is clicked again, otherwise validates with
 * CheckPendingConnection, adds this pin as pending and asks EditorVM to DrawConnection once a
 * second pending pin exists. UpdateState derives State from the editor's connect lines and marks
 * the first pending pin Disabled. Subclasses override the anchor points and CheckPendingConnection
 * to add direction-specific rules.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    public abstract class IOPinVMBase : VMBase
    {
        #region Class Data Members

        /// <summary>
        /// Created lazily on first access and shared by every pin subclass; the declaring type of
        /// the getter is IOPinVMBase, so all pins log under that type.
        /// </summary>
        private static BELMEMEXLogger logger;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = BELMEMEXLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }       

        private IOPinType pinType_;
        /// <summary>
        /// Protected so subclass anchor overrides can store coordinates without going back through
        /// the virtual properties.
        /// </summary>
        protected double anchorPointX_;
        protected double anchorPointY_;
        private IOPinState state_;
        private string pinBackground_;

        public event EventHandler StateChangedEventHandler;
        #endregion Class Data Members

        #region Constructor

        public IOPinVMBase(VMBase parent)
            : base(parent)
        {
            // Subscribing to the parent's delete event takes this pin out of the pending list when
            // its block is deleted.
            VMParent.DeleteEvent += FunctionBlockDelete;
            State = IOPinState.Unknown;
        }

        #endregion

        #region Event Raisers...

        protected void OnStateChanged()
        {
            if (StateChangedEventHandler != null)
            {
                StateChangedEventHandler(this, EventArgs.Empty);
            }
        }
        #endregion Event Raisers...

        #region IO Pin VM Type
        public IOPinType PinType
        {
            get { return pinType_; }
            set { pinType_ = value; }
        }

        #endregion

        #region LLALList
        public virtual double AnchorPointX { get; set; }
        public virtual double AnchorPointY { get; set; }

        public IOPinState State
        {
            get { return state_; }
            // On a real change the background is updated before PropertyChanged and
            // StateChangedEventHandler fire, so listeners already see the new colour.
            set
            {
                if (state_ != value)
                {
                    state_ = value;
                    UpdatePinBackground(value);
                    OnPropertyChanged("State");
                    OnStateChanged();
                }
            }
        }
        public string PinBackground
        {
            get { return pinBackground_; }
            set
            {
                // Change notification is raised only when the new string differs in an ordinal
                // comparison.
                if (!pinBackground_.EqualsOrdinal(value))
                {
                    pinBackground_ = value;
                    OnPropertyChanged("PinBackground");
                }
            }
        }
        /// <summary>
        /// Maps each state to a colour string; a state not listed leaves the background null.
        /// </summary>
        void UpdatePinBackground(IOPinState pinState)
        {
            string background = null;
            switch (pinState)
            {
                case IOPinState.Unknown:
                    background = "#007DFF";
                    break;
                case IOPinState.Disabled:
                    background = "#C3C3C3";
                    break;
                case IOPinState.Connected:
                    background = "#787878";
                    break;
            }

            PinBackground = background;
        }

        /// <summary>
        /// False while editing is disabled; the first pending pin reports true so its hover shows
        /// as valid, and any other pin defers to CheckPendingConnection.
        /// </summary>
        public bool IsValidPin
        {
            get
            {
                if (!IsEditEnabled)
                    return false;
                var firstPin = this.EditorVM.GetFirstPendingPin();
                //display correct hove state in first pin if pin match
                if (firstPin == this)
                    return true;
                else
                    return CheckPendingConnection();
            }
        }
        public List<ConnectLineVM> ConnectLines
        {
            get
            {
                // Includes lines where this pin is either end and builds a new list on every
                // access.
                return EditorVM.ConnectLineVMList.FindAll(c => c.VMInputID == this.VMID || c.VMOutputID == this.VMID);
            }
        }
        public void OnDeleteConnectLine(VMBase sender)
        {
            UpdateState();
        }

        /// <summary>
        /// Connected if any line touches this pin, otherwise Unknown, then Disabled if it is the
        /// first pending pin; a connected pending pin therefore goes Connected then Disabled,
        /// raising two state changes.
        /// </summary>
        public void UpdateState()
        {
            var lines = EditorVM.ConnectLineVMList.FindAll(c => c.VMInputID == this.VMID || c.VMOutputID == this.VMID);

            if (lines == null || lines.Count == 0)
            {
                State = IOPinState.Unknown;
            }
            else
            {
                State = IOPinState.Connected;
            }

            var firstPin = this.EditorVM.GetFirstPendingPin();
            if (firstPin != null && firstPin.VMID == this.VMID)
            {
                this.State = IOPinState.Disabled;
            }
        }
        
        public void OnClicked(double posX, double posY)
        {
            if (!IsEditEnabled)
                return;
            // Anchors are stored first so subclass setters move attached lines before any
            // connection is drawn.
            AnchorPointX = posX;
            AnchorPointY = posY;
            var firstPin = this.EditorVM.GetFirstPendingPin();
            if (firstPin == this)
            {
                // Clicking the first pending pin a second time cancels by clearing all pending
                // pins.
                this.EditorVM.ClearPendingPins();
                this.UpdateState();
            }
            else
            {
                bool matched = this.CheckPendingConnection();
                if (matched)
                {
                    //add this pin to pending list
                    this.EditorVM.AddPendingPin(this);

                    //Check whether connect line should be created.
                    if (this.EditorVM.GetSecondPendingPin() != null)
                    {
                        this.EditorVM.DrawConnection();
                    }
                }
                // State is refreshed whether or not the click matched, so a rejected pin still
                // shows its line state.
                this.UpdateState();
            }
        }
		// To check if pending pin can connect to this pin
        public virtual bool CheckPendingConnection()
        {
            if (!IsEditEnabled)
                return false;
            // Pins on terminals never take part in manual connection.
            if (this.VMParent is TerminalVMBase)
            {
                    return false;
            }
            if (this.VMParent is FunctionBlockVM)
            {
                var parent = (this.VMParent as FunctionBlockVM);
                if (!parent.AllowManualConnect)
                {
                    return false;
                }
            }

            // With no pending pin, any pin that passed the checks above may start a connection.
            var firstPin = this.EditorVM.GetFirstPendingPin();
            if (firstPin != null)
            {
                //check pin type match, for example, input pin type can only connect to output pin type
                if (firstPin.PinType == this.PinType)
                {
                    // Two pins of the same type are rejected, so an input can only be paired with
                    // an output.
                    return false;
                }
                // Both parents are treated as function blocks here, because terminal pins were
                // already rejected above.
                var firstFB = firstPin.VMParent as FunctionBlockVM;
                var secondFB = this.VMParent as FunctionBlockVM;
                if (!firstFB.CanDrawConnectionWith(secondFB))
                {
                    return false;
                }
                //check whether will build circle
                return !this.IsWillBuildCircle(this, firstPin);
            }

            return true;
        }

        /// <summary>
        /// Called with this pin first and the pending pin second; whichever is an InputPinVM
        /// decides the receiving block. A loop is reported only when one side is an
        /// LLAPassThroughVM whose lines on the other side already lead to a block the opposite
        /// block connects with; all other pairs return false.
        /// </summary>
        private bool IsWillBuildCircle(IOPinVMBase first, IOPinVMBase second)
        {
            FunctionBlockVM inFB = null;
            FunctionBlockVM outFB = null;
            if (second is InputPinVM)
            {
                inFB = second.VMParent as FunctionBlockVM;
                outFB = first.VMParent as FunctionBlockVM;
            }
            else
            {
                inFB = first.VMParent as FunctionBlockVM;
                outFB = second.VMParent as FunctionBlockVM;
            }
			// only llapassthrough can connect to itself
            if (inFB is LLAPassThroughVM)
            {
                foreach (var l in inFB.OutputLines)
                {
                    if (outFB.IsConnectWith((l.VMInput.VMParent as FunctionBlockVM)))
                    {
                        return true;
                    }
                }
            }
            else if (outFB is LLAPassThroughVM)
            {
                foreach (var l in outFB.InputLines)
                {
                    if (inFB.IsConnectWith((l.VMOutput.VMParent as FunctionBlockVM)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handler for the parent's delete event.
        /// </summary>
        private void FunctionBlockDelete(VMBase sender)
        {
            this.EditorVM.RemovePendingPin(this);
        }

        /// <summary>
        /// Removing the pin on its own deletion keeps the editor from holding a deleted pending
        /// pin.
        /// </summary>
        protected override void InternalDelete()
        {
            this.EditorVM.RemovePendingPin(this);
        }
        #endregion

    }
}
