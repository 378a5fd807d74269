/*
 * Models a connector between an input pin and an output pin as four points: start, two bend points
 * sharing one x, and end. The constructor subscribes to both pins' DeleteEvent so that deleting
 * either pin deletes the line. It then builds the point list from the pins' anchor points and sets
 * StartPoint and EndPoint. Setting StartPoint, EndPoint or BranchLengthPercent rebuilds VMPoints,
 * which also clears the cached BranchPoint and raises change notifications for both. Selection
 * switches LineColor between black and gray, and deletion removes the line from the editor.
 */
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TORLELIX.SLE.ViewModel
{
    public class ConnectLineVM : VMBase, IConnectLineVM
    {
        /// <summary>
        /// Lower bound on the horizontal distance from the start to the bend points; a percent of 0
        /// still gives this length.
        /// </summary>
        private const double MinBranchLength = 10.0;

        /// <summary>
        /// Fraction of the horizontal span added to MinBranchLength to place the bend points; read
        /// on every rebuild of VMPoints.
        /// </summary>
        private float branchLengthPercent_;

        private bool branchPointVisibility_;

        public ConnectLineVM(InputPinVM input, OutputPinVM output, float tunningPercent, VMBase parent)
            : base(parent)
        {
            this.VMInput = input;
            this.VMOutput = output;
            // Either pin being deleted deletes this line through IOPin_DeleteEvent.
            input.DeleteEvent +=new DeleteEventHandler(IOPin_DeleteEvent);
            output.DeleteEvent += new DeleteEventHandler(IOPin_DeleteEvent);
            this.VMParent = parent;

            double sx = input.AnchorPointX;
            double sy = input.AnchorPointY;
            double ex = output.AnchorPointX;
            double ey = output.AnchorPointY;

            this.branchLengthPercent_ = tunningPercent;

            VMPoints = GetPointsFromStartToEnd(
                                    sx,
                                    sy,
                                    ex,
                                    ey,
                                    this.branchLengthPercent_);

            // StartPoint and EndPoint are assigned through their setters, and each assignment
            // rebuilds VMPoints from the same coordinates.
            StartPoint = VMPoints.First();
            EndPoint = VMPoints.Last();

            DisplayContextMenu = true;
            this.SetDefaultColor();
        }

        void IOPin_DeleteEvent(VMBase sender)
        {
            this.Delete();
        }


        private List<ConnectLinePointVM> _vmPoints = new List<ConnectLinePointVM>();

        public List<ConnectLinePointVM> VMPoints
        {
            get { return _vmPoints; }
            set
            {
                _vmPoints = value;
                // Clearing the cache makes the next BranchPoint read take element 1 of the new
                // list.
                branchPoint_ = null;
                OnPropertyChanged("VMPoints");
                OnPropertyChanged("BranchPoint");
            }
        }
        public bool BranchPointVisibility
        {
            get
            {
                return branchPointVisibility_;
            }
            set 
            {
                branchPointVisibility_ = value;
                OnPropertyChanged("BranchPointVisibility");
            }
        }

        private ConnectLinePointVM startPoint_;

        public ConnectLinePointVM StartPoint
        {
            get
            {
                return startPoint_;
            }
            set
            {
                if (startPoint_ != value)
                {
                    startPoint_ = value;

                    // The opposite end comes from the current list, not from endPoint_, so the
                    // rebuilt route keeps the end's present position.
                    ConnectLinePointVM endPoint = VMPoints.Last();
                    VMPoints = GetPointsFromStartToEnd(
                                                startPoint_.XPos,
                                                startPoint_.YPos,
                                                endPoint.XPos,
                                                endPoint.YPos,
                                                branchLengthPercent_);
                }
            }
        }

        private ConnectLinePointVM endPoint_;

        public ConnectLinePointVM EndPoint
        {
            get
            {
                return endPoint_;
            }
            set
            {
                if (endPoint_ != value)
                {
                    endPoint_ = value;
                    // Mirrors StartPoint: the start comes from the first point of the current
                    // list.
                    ConnectLinePointVM startPoint = VMPoints.First();
                    VMPoints = GetPointsFromStartToEnd(
                                                startPoint.XPos,
                                                startPoint.YPos,
                                                endPoint_.XPos,
                                                endPoint_.YPos,
                                                branchLengthPercent_);
                }
            }
        }

        public float BranchLengthPercent
        {
            get
            {
                return branchLengthPercent_;
            }
            set
            {
                // Assigning the same value skips the rebuild and its notifications.
                if (branchLengthPercent_ != value)
                {
                    branchLengthPercent_ = value;

                    VMPoints = GetPointsFromStartToEnd(
                                                StartPoint.XPos,
                                                StartPoint.YPos,
                                                EndPoint.XPos,
                                                EndPoint.YPos,
                                                branchLengthPercent_);
                }
            }
        }

        public InputPinVM VMInput { get; set; }

        public OutputPinVM VMOutput { get; set; }

        public string VMInputID
        {
            get
            {
                return VMInput.VMID;
            }
        }

        public string VMOutputID
        {
            get
            {
                return VMOutput.VMID;
            }
        }

        private ConnectLinePointVM branchPoint_;

        public ConnectLinePointVM BranchPoint
        {
            get
            {
                // The point is cached on first read. VMPoints[1] is the first bend point. When
                // VMPoints is rebuilt the cache is cleared and refilled on the next read.
                if (branchPoint_ == null)
                {
                    this.branchPoint_ = VMPoints[1];
                }
                return branchPoint_;
            }
            set
            {
                branchPoint_ = value;
                OnPropertyChanged("BranchPoint");
            }
        }

        private string lineColor_;

        public string LineColor
        {
            get
            {
                return lineColor_;
            }
            set
            {
                // The color is replaced and announced only when it differs ordinally from the
                // current one.
                if (!lineColor_.EqualsOrdinal(value))
                {
                    lineColor_ = value;
                    OnPropertyChanged("LineColor");
                }
            }
        }

        /// <summary>
        /// Selected lines are black; otherwise the same gray that SetDefaultColor applies.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            if ( this.IsSelected)
            {
                this.LineColor = "Black";
            }
            else
            {
                this.LineColor = "#787878";
            }
        }

        /// <summary>
        /// Builds a start, horizontal, vertical, horizontal route. Example: startX 100, endX 300,
        /// percent 0.5 gives |100 - 300 - 20| = 220, times 0.5 = 110, plus 10 = 120, so the points
        /// are (100, startY), (220, startY), (220, endY), (300, endY). When startX is not less than
        /// endX the bend lies to the left of the start.
        /// </summary>
        private List<ConnectLinePointVM> GetPointsFromStartToEnd(double startX, double startY, double endX, double endY, float tunningPercent)
        {
            List<ConnectLinePointVM> points = new List<ConnectLinePointVM>();

            double branchLength = (Math.Abs(startX - endX - 20) * tunningPercent) + MinBranchLength;
            points.Add(new ConnectLinePointVM(startX, startY, this));

            //firstpoint -> (left or right) -> second point.
            points.Add(new ConnectLinePointVM(
                    startX < endX ? startX + branchLength : startX - branchLength,
                    startY,
                    this
                                            ));

            // Shares the bend x with the second point but takes endY, so this segment is vertical
            // and the last one is horizontal.
            points.Add(new ConnectLinePointVM(
                    startX < endX ? startX + branchLength : startX - branchLength,
                    endY,
                    this
                                            ));

            points.Add(new ConnectLinePointVM(endX, endY, this));
            return points;
        }

        /// <summary>
        /// Runs the base deletion before removing the line from the editor's collection.
        /// </summary>
        protected override void InternalDelete()
        {
            base.InternalDelete();
            EditorVM.RemoveConnectLineVM(this);
        }

        public void SetDefaultColor()
        {
            LineColor = "#787878";
        }
    }
}
