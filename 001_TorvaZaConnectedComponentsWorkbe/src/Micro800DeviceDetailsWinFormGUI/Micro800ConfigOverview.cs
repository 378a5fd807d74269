/*
 * Shows the controller picture with clickable overlay labels laid over its regions (Ethernet and
 * USB status, plugin slots, expansion I/O slots and the gaps between them), and supports dragging
 * catalog modules onto slots and moving expansion modules between slots. UpdatePresenterInfo
 * rebuilds every overlay from ControllerPresenter's region and image properties, attaches handlers
 * by region category, then defers slot geometry and cap placement through BeginInvoke. DragOver
 * handlers pick the allowed effect by asking ExpansionIOPresenter or UPConfigPresenter; DragDrop
 * handlers confirm replacements and forward to presenter add, move or insert calls.
 * HandleValueChanged keeps images and selection in step with the presenters. A landing zone (an
 * empty slot shown beside the cap) opens on hover and closes on mouse leave, on context menu close
 * or after a 5-second timer; OverlayLabels, isDraging and the cap position are the state these
 * paths share.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using SELDALOR.CatalogService;
    using SELDALOR.IOFramework;
    using SELDALOR.IOFramework.Base;
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.RunModeDownload;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
    using static TorvaZa.ConnectedComponentsWorkbench.Utilities.Collections;
    using static TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms.Controls;

    public partial class Micro800ConfigOverview : CCWUserControl
    {
        /// <summary>
        /// Overlay region category for Ethernet status labels; labels in it get a double-click
        /// handler and their tooltip and visibility from DealwithEthernetPortImage.
        /// </summary>
        private const string OverlayCategoryEthernetState = "ethernetState";

        /// <summary>
        /// Compared with an overlay image's Tag text: shows the ACD tooltip and makes a double
        /// click select the Ethernet feature.
        /// </summary>
        private const string ACDErrorImageTag = "ACD (ACDError)";

        /// <summary>
        /// Compared with an overlay image's Tag text: shows the port-disabled tooltip and makes a
        /// double click select the Ethernet feature.
        /// </summary>
        private const string EthernetPortDisabledImageTag = "EthernetDisabled (EthernetPortDisabled)";

        /// <summary>
        /// Overlay region category for USB status labels, handled by DealwithUSBPortImage and the
        /// double-click handler.
        /// </summary>
        private const string OverlayCategoryUSBState = "usbState";

        /// <summary>
        /// Compared with an overlay image's Tag text; a match makes a double click select the
        /// USBPort feature.
        /// </summary>
        private const string USBPortDisabledImageTag = "USBDisabled (EthernetPortDisabled)";

        /// <summary>
        /// Picture box holding the cap image at the right end of the expansion strip. It exists
        /// only while ExpansionIOPresenter.IsSupport is true, is a child of controllerImagePnl, and
        /// is moved by ReDrawExpansionIOCap, HighlightExpansionSlots and the landing-zone code.
        /// </summary>
        private PictureBox expansionIOCap;

        /// <summary>
        /// Drag threshold box centred on the last left-button press over an expansion slot; a drag
        /// starts only when a move with the left button held leaves it. Rectangle.Empty means no
        /// press is pending.
        /// </summary>
        private Rectangle expansionIOdragBoxFromMouseDown = Rectangle.Empty;

        /// <summary>
        /// Index of the highest occupied expansion slot the cap was last placed behind, or -1 when
        /// ReDrawExpansionIOCap finds no occupied slot.
        /// </summary>
        private int expansionIOCapIndex = -1;

        /// <summary>
        /// True from HighlightExpansionSlots or HighlightPluginSlots until the matching cancel;
        /// while set, ModuleOverlayLbl_MouseLeave leaves the module tooltip in place.
        /// </summary>
        private bool isDraging = false;

        /// <summary>
        /// Bracket label drawn just above the controller panel around a gap being hovered during a
        /// drag. It is added with this control (not the panel) as parent, so its position is
        /// computed in this control's coordinates.
        /// </summary>
        private OverlayLabel topExpansionIOGapComponent;

        /// <summary>
        /// Bracket label drawn just below the controller panel, paired with
        /// topExpansionIOGapComponent and always shown and hidden together with it.
        /// </summary>
        private OverlayLabel endExpansionIOGapComponent;

        /// <summary>
        /// Back colour given to every overlay label and to both gap brackets.
        /// </summary>
        private Color overLayLabelBackColor = Color.FromArgb(184, 220, 233); // Mist blue

        /// <summary>
        /// Border colour used for slot highlighting during drags and for the gap borders and
        /// brackets.
        /// </summary>
        private Color overLayLabelBorderColor = Color.FromArgb(41, 153, 255); // Dark skye blue

        /// <summary>
        /// Border width in pixels for all highlight borders.
        /// </summary>
        private int overLayLabelBorderThickness = 2;

        /// <summary>
        /// Last mouse position inside the landing-zone label, in that label's coordinates, recorded
        /// on each move while the landing zone shows. Mouse leave adds the label's X to it to tell
        /// whether the pointer left past the cap's right edge; it is reset to Point.Empty
        /// afterwards.
        /// </summary>
        private Point tempPointForLandingZone = Point.Empty;

        /// <summary>
        /// One-shot timer that closes an unused landing zone. Its callback runs on a thread-pool
        /// thread, so LandingZoneTimerCallback posts the real work to the UI thread.
        /// </summary>
        private System.Threading.Timer landingZoneTimer;

        public Micro800ConfigOverview()
        {
            // Creates the designer controls, including controllerImagePnl, before the Resize
            // handler below is attached to it.
            this.InitializeComponent();

            // The list must exist before any presenter update or event handler runs, since all of
            // them enumerate it.
            this.OverlayLabels = new List<OverlayLabel>();
            // Each panel resize checks the panel against the size the controller image plus the
            // expansion strip needs.
            this.controllerImagePnl.Resize += this.controllerImagePnl_Resize;
            // A Timer built with only a callback has an infinite due time and period, so it never
            // fires until StartLandingZoneTimer calls Change.
            this.landingZoneTimer = new System.Threading.Timer(new TimerCallback(this.LandingZoneTimerCallback));

            // Subscribes to the ConnectedController singleton so going offline hides the port
            // status images.
            ConnectedController.Instance.IsOnlineChanged += this.ConnectedController_IsOnlineChanged;
        }

        /// <summary>
        /// Resolved through GetPresenter on every access; GetPresenters adds
        /// ControllerPresenter.Instance so this lookup can find it.
        /// </summary>
        private ControllerPresenter ControllerPresenter
        {
            get
            {
                return this.GetPresenter<ControllerPresenter>();
            }
        }

        /// <summary>
        /// Resolved through GetPresenter on every access; it carries FeatureSelectionProp, which
        /// click, double click and slot changes write and HandleValueChanged reads.
        /// </summary>
        private SelectionPresenter SelectionPresenter
        {
            get
            {
                return this.GetPresenter<SelectionPresenter>();
            }
        }

        /// <summary>
        /// Overlay labels in presenter index order: position i holds the label for
        /// OverlayRegionProp and OverlayImageProp index i, because UpdatePresenterInfo adds them
        /// from index 0 upward. HandleValueChanged and the image lookups rely on this.
        /// </summary>
        private List<OverlayLabel> OverlayLabels { get; set; }

        /// <summary>
        /// Updates the help keyword each time the pointer enters the control, so help follows the
        /// current selection.
        /// </summary>
        private void Overview_MouseEnter(object sender, EventArgs e)
        {
            string helpTopic = this.GetHelpTopic();
            CCWHelpContextProvider.Instance.SetKeyword(helpTopic);
        }

        /// <summary>
        /// Uses the selection presenter's current help topic when any overlay label is selected,
        /// otherwise the general device overview topic. For example, with the Ethernet label
        /// selected, CurrHelpTopic is returned; with nothing selected, the "DeviceDetailsOverview"
        /// topic is looked up. The loop stops at the first selected label.
        /// </summary>
        private string GetHelpTopic()
        {
            bool needHelpHook = false;
            foreach (var loc in this.OverlayLabels)
            {
                if (loc.IsSelected)
                {
                    needHelpHook = true;
                    break;
                }
            }

            string helpTopic = null;
            if (needHelpHook)
            {
                helpTopic = this.SelectionPresenter.CurrHelpTopic;
            }
            else
            {
                helpTopic = HelpTopicProvider.Instance.GetTopic("DeviceDetailsOverview");
            }

            return helpTopic;
        }
        /// <summary>
        /// Left click on a selectable label writes its region name into FeatureSelectionProp; the
        /// change comes back through HandleValueChanged, which updates IsSelected on every label.
        /// UpdatePresenterInfo attaches this only to labels whose region has a name.
        /// </summary>
        private void OverlayLabel_MouseClick(object sender, MouseEventArgs e)
        {
            OverlayLabel ol = sender as OverlayLabel;

            if (ol != null)
            {
                if (e.Button == MouseButtons.Left && ol.SelectWhenClicked)
                {
                    // Passing this as the initiator lets the presenter report the change as coming
                    // from this control.
                    this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, ol.OverlayRegion.Name, this);
                }
            }
        }

        /// <summary>
        /// Double click on a port status label jumps to the feature its current image stands for.
        /// Both Ethernet tags select "Ethernet"; the USB tag selects "USBPort"; no image, a right
        /// button or any other tag changes nothing.
        /// </summary>
        private void OverlayLabel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            OverlayLabel ol = sender as OverlayLabel;

            if (ol != null)
            {
                if (ol.Image != null && e.Button == MouseButtons.Left)
                {
                    if (ol.Image.Tag.ToString() == EthernetPortDisabledImageTag
                    || ol.Image.Tag.ToString() == ACDErrorImageTag)
                    {
                        this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, "Ethernet", this);
                    }
                    else if (ol.Image.Tag.ToString() == USBPortDisabledImageTag)
                    {
                        this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, "USBPort", this);
                    }
                }
            }
        }

        /// <summary>
        /// Expected size is the controller image plus one empty-slot image per configured slot plus
        /// the cap. Example: background 220x200, empty slot 40 wide, 4 slots, cap 10 wide gives 220
        /// + 40 * 4 + 10 = 390, so 390x200. Height always follows the background image.
        /// </summary>
        private void controllerImagePnl_Resize(object sender, EventArgs e)
        {
            Size size = this.controllerImagePnl.Size;

            Size imageSize;
            if (ExpansionIOPresenter.Instance != null && ExpansionIOPresenter.Instance.IsSupport)
            {
                int expansionIOWidth = ExpansionIOPresenter.Instance.GetEmptyImage().Width * ExpansionIOPresenter.Instance.NumSlotsProp.GetCurrValue() + ExpansionIOPresenter.Instance.GetCapImage().Width;
                imageSize = new Size(this.controllerImagePnl.BackgroundImage.Width + expansionIOWidth, this.controllerImagePnl.BackgroundImage.Height);
            }
            else
            {
                imageSize = this.controllerImagePnl.BackgroundImage.Size;
            }

            // BeginInvoke posts the resize to the message queue, so the panel size is changed
            // after this Resize event has returned rather than inside it.
            if (size != imageSize)
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.ResizeControllerImageSize(imageSize);
                }));
            }
        }

        /// <summary>
        /// Geometry must be recalculated before the cap is placed, because ReDrawExpansionIOCap
        /// reads the slot labels' locations.
        /// </summary>
        private void ResizeControllerImageSize(Size controllerImageSize)
        {
            this.controllerImagePnl.Size = controllerImageSize;
            this.ReCalculateExpasnionIOOverlaySizeLocation();
            this.ReDrawExpansionIOCap(false);
        }

        /// <summary>
        /// Centres a drag box of the system drag size on the press point. Example: drag size 4x4
        /// and a press at (20, 30) gives a box at (18, 28) of size 4x4; moves inside it do not
        /// start a drag.
        /// </summary>
        private void ExpansionIOOverlayLbl_MouseDown(object sender, MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            expansionIOdragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
        }

        /// <summary>
        /// Shows the catalog ID of the module under the pointer: expansion slots read
        /// ExpansionIOCatalogIDProp and plugin slots read PluginCatalogIDProp at the label index.
        /// Other categories get a null tooltip.
        /// </summary>
        private void ModuleOverlayLbl_MouseHover(object sender, EventArgs e)
        {
            OverlayLabel ol = (OverlayLabel)sender;
            string catalogId = null;
            if (ol.OverlayRegion.Category == "expansionIO")
            {
                catalogId = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(ol.Index);
            }
            else if (ol.OverlayRegion.Category == "plugin")
            {
                catalogId = UPConfigPresenter.Instance.PluginCatalogIDProp.GetCurrValue(ol.Index);
            }

            this.ModuleToolTip.SetToolTip(ol, catalogId);

            // The landing zone opens only over an empty expansion slot while none is already
            // shown.
            if (ol.OverlayRegion.Category == "expansionIO"
            && string.IsNullOrEmpty(catalogId)
            && !ExpansionIOPresenter.Instance.IsShowLandingZone)
            {
                // The presenter decides which slot may serve as the landing zone; no value means
                // none is offered.
                int? landingZoneIndex = ExpansionIOPresenter.Instance.GetLandingZoneIndex();

                if (landingZoneIndex.HasValue)
                {
                    int indexOfOllable = ol.Index;
                    // The hovered slot must be the landing-zone slot and must start exactly where
                    // the cap currently sits, that is, directly after the last occupied slot.
                    if (indexOfOllable == landingZoneIndex.GetValueOrDefault()
                    && landingZoneIndex.HasValue)
                    {
                        // Shows the empty-slot image and marks the zone open so other hover, leave
                        // and timer paths see it.
                        ol.Image = ExpansionIOPresenter.Instance.GetEmptyImage();
                        ol.IsHidden = false;

                        ExpansionIOPresenter.Instance.IsShowLandingZone = true;

                        if (this.expansionIOCap != null)
                        {
                            Point expansionIOCapLocation = ol.Location;
                            // Moves the cap one slot width to the right so the revealed empty slot
                            // sits in front of it, then starts the 5-second auto-close timer.
                            if (expansionIOCapLocation.X == this.expansionIOCap.Location.X)
                            {
                                this.expansionIOCap.Location = new Point(ol.Location.X + ol.Width, this.expansionIOCap.Location.Y);
                                this.expansionIOCap.BringToFront();
                                this.StartLandingZoneTimer();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The module tooltip is cleared on leave except during a module drag, where it stays
        /// visible.
        /// </summary>
        private void ModuleOverlayLbl_MouseLeave(object sender, EventArgs e)
        {
            OverlayLabel overlay = (OverlayLabel)sender;
            if (!this.isDraging)
            {
                this.ModuleToolTip.SetToolTip(overlay, null);
            }

            // Expansion slot leave closes a landing zone. A slot that has both an overlay image
            // and a catalog ID is occupied, so nothing else happens.
            if (overlay.OverlayRegion.Category == "expansionIO")
            {
                // OverlayImageProp is indexed by list position, not by slot index, so the position
                // of the expansion label whose region index matches is looked up first.
                var indexOfOllable = OverlayLabels.IndexOfFirst(overlaylabel => (overlaylabel.OverlayRegion.Category == "expansionIO" && overlaylabel.OverlayRegion.Index == overlay.Index));
                string catalogId = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(overlay.Index);
                var image = this.ControllerPresenter.OverlayImageProp.GetCurrValue(indexOfOllable);
                if (image != null && !string.IsNullOrEmpty(catalogId))
                {
                    return;
                }

                ContextMenuStrip contextMenutStrip = overlay.OverLayLabelContextMenuStrip;
                // While the slot's context menu is open the landing zone stays;
                // ExpansionIOContextMenuStripClosed resets it when the menu closes.
                if (contextMenutStrip == null || !contextMenutStrip.Visible)
                {
                    ExpansionIOPresenter.Instance.IsShowLandingZone = false;
                    // Redrawn as a landing-zone redraw, so a selection that points at the
                    // now-empty slot is not reset.
                    this.ReDrawExpansionIOCap(true);

                    // When the timer had closed the zone, the flag is cleared only if the pointer
                    // left beyond the cap's right edge (the cap has just been moved back by the
                    // redraw). Example: label X 300, last move X 35, cap at 340 width 10: 335 is
                    // not beyond 350, so the flag stays and the next cap hover only consumes it.
                    if (ExpansionIOPresenter.Instance.IsAutoClosedLandingZone)
                    {
                        if (this.tempPointForLandingZone.X + overlay.Location.X > this.expansionIOCap.Location.X + this.expansionIOCap.Width)
                        {
                            ExpansionIOPresenter.Instance.IsAutoClosedLandingZone = false;
                        }
                    }
                    else
                    {
                        ExpansionIOPresenter.Instance.IsAutoClosedLandingZone = false;
                    }

                    this.tempPointForLandingZone = Point.Empty;
                }
            }
        }

        /// <summary>
        /// Starts moving an installed expansion module once the left button is held and the pointer
        /// has left the drag box. Empty slots (no catalog ID) never start a drag.
        /// </summary>
        private void ExpansionIOOverlayLbl_MouseMove(object sender, MouseEventArgs e)
        {
            OverlayLabel ol = sender as OverlayLabel;

            if (ol != null)
            {
                bool mouseMove = (e.Button & MouseButtons.Left) == MouseButtons.Left;
                if (mouseMove && expansionIOdragBoxFromMouseDown != Rectangle.Empty && !expansionIOdragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    string catalogId = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(ol.Index);
                    if (!string.IsNullOrEmpty(catalogId))
                    {
                        // The drag data is an IdentifiedValue whose Index is the source slot;
                        // DragOver and DragDrop read it to tell a move from a catalog copy.
                        IdentifiedValue catalogIDData = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(catalogId);
                        catalogIDData.Index = ol.Index;

                        this.ModuleToolTip.SetToolTip(ol, catalogId);
                        // DoDragDrop blocks until the drop or cancel finishes, so the slots are
                        // highlighted before it and unhighlighted right after it.
                        this.HighlightExpansionSlots();
                        ol.DoDragDrop(catalogIDData, DragDropEffects.Move);
                        this.CancelHighlightExpansionSlots();
                        this.ModuleToolTip.SetToolTip(ol, null);
                    }
                }
            }

            // Records the pointer while the landing zone shows, for the exit test in
            // ModuleOverlayLbl_MouseLeave; this runs for every move, with or without a button
            // held.
            if (ExpansionIOPresenter.Instance.IsShowLandingZone)
            {
                this.tempPointForLandingZone = e.Location;
            }
        }

        /// <summary>
        /// Clearing the box means a later move with no new press cannot start a drag.
        /// </summary>
        private void ExpansionIOOverlayLbl_MouseUp(object sender, MouseEventArgs e)
        {
            this.expansionIOdragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// The target is hit-tested on the controller panel at the drop point instead of taken from
        /// the sender, so the drop lands on the label under the cursor. Drops not over an overlay
        /// label are ignored.
        /// </summary>
        private void ExpansionIOOverlayLbl_DragDrop(object sender, DragEventArgs e)
        {
            Point point = this.controllerImagePnl.PointToClient(new Point(e.X, e.Y));
            Control control = this.controllerImagePnl.GetChildAtPoint(point) as OverlayLabel;
            if (control == null)
            {
                return;
            }

            OverlayLabel targetOverlaybel = control as OverlayLabel;
            int changedIndex = targetOverlaybel.Index;
            // e.Effect is what the last DragOver allowed: Move for a slot-to-slot move, Copy for a
            // module dragged from the catalog tree.
            if (e.Effect == DragDropEffects.Move && e.Data.GetDataPresent(typeof(IdentifiedValue)))
            {
                this.HandleMoveExpansionModule(e, targetOverlaybel, changedIndex);
            }
            else if (e.Effect == DragDropEffects.Copy && e.Data.GetDataPresent(typeof(TreeNode)))
            {
                this.HandleAddOrReplaceExpansionModule(e, targetOverlaybel);
            }
        }

        /// <summary>
        /// Adds a catalog module dragged from the tree. DragOver only allows Copy when the node's
        /// Tag is an IDeviceCatalogItem whose data is an expansion IIOModule, so those casts hold
        /// here.
        /// </summary>
        private void HandleAddOrReplaceExpansionModule(DragEventArgs e, OverlayLabel targetOverlaybel)
        {
            TreeNode nodeFromDrop = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var deviceCatalog = nodeFromDrop.Tag as IDeviceCatalogItem;
            IIOModule moduleInfo = deviceCatalog.CatalogItemData as IIOModule;
            IdentifiedValue catalogIDData = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(moduleInfo.CatalogName);
            catalogIDData.Index = targetOverlaybel.Index;

            // Configuration data takes a 1-based slot number: slot index 0 becomes slot 1.
            var iomodInfo = ExpansionIOPresenter.Instance.FormatExpasnionIOConfigData(moduleInfo, (uint)(targetOverlaybel.Index + 1));

            // On a slot the module is added or replaces the current one; on a gap it is inserted
            // there and later modules shift.
            if (targetOverlaybel.OverlayRegion.Category == "expansionIO")
            {
                string originExpansionIOCatalogID = string.Empty;
                // When the slot is occupied, the presenter fills in the installed catalog ID and
                // the user must confirm the replacement.
                if (ExpansionIOPresenter.Instance.IsExpansionIOReplace(targetOverlaybel.Index, ref originExpansionIOCatalogID))
                {
                    string strValue = string.Format(PresentationAndUIRes.ExpansionIOConfirmReplaceModuleMessage, originExpansionIOCatalogID);
                    DialogResult result = MessageBox.Show(
                            strValue,
                            PresentationAndUIRes.ExpansionIOMessageCaption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        ExpansionIOPresenter.Instance.AddOrReplaceExpansionIO(catalogIDData, targetOverlaybel, iomodInfo);
                    }
                    else
                    {
                        // DragOver set the slot image to null while hovering, so declining puts
                        // the presenter's image back.
                        Image expansionIOimage = ExpansionIOPresenter.Instance.ExpansionIOImageProp.GetCurrValue(targetOverlaybel.Index);
                        targetOverlaybel.Image = expansionIOimage;
                    }
                }
                else
                {
                    ExpansionIOPresenter.Instance.AddOrReplaceExpansionIO(catalogIDData, targetOverlaybel, iomodInfo);
                }
            }
            else if (targetOverlaybel.OverlayRegion.Category == "expansionIOGap")
            {
                ExpansionIOPresenter.Instance.InsertExpansionIO(catalogIDData, targetOverlaybel, iomodInfo);
            }
        }

        /// <summary>
        /// Moves an installed module. The IdentifiedValue is rebuilt from the source catalog ID
        /// string with the target index, while the original value keeps the source index.
        /// </summary>
        private void HandleMoveExpansionModule(DragEventArgs e, OverlayLabel targetOverlaybel, int changedIndex)
        {
            IdentifiedValue originCatalogIDData = (IdentifiedValue)e.Data.GetData(typeof(IdentifiedValue));
            IdentifiedValue catalogIDData = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(originCatalogIDData.Value.ToString());
            catalogIDData.Index = targetOverlaybel.Index;
            if (targetOverlaybel.OverlayRegion.Category == "expansionIO")
            {
                string originExpansionIOCatalogID = string.Empty;
                if (ExpansionIOPresenter.Instance.IsExpansionIOReplace(targetOverlaybel.Index, ref originExpansionIOCatalogID))
                {
                    string strValue = string.Format(PresentationAndUIRes.ExpansionIOConfirmReplaceModuleMessage, originExpansionIOCatalogID);
                    DialogResult result = MessageBox.Show(
                            strValue,
                            PresentationAndUIRes.ExpansionIOMessageCaption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        ExpansionIOPresenter.Instance.MoveExpansionIO(originCatalogIDData, catalogIDData, targetOverlaybel);
                    }
                    else
                    {
                        Image expansionIOimage = ExpansionIOPresenter.Instance.ExpansionIOImageProp.GetCurrValue(targetOverlaybel.Index);
                        targetOverlaybel.Image = expansionIOimage;
                    }
                }
                else
                {
                    ExpansionIOPresenter.Instance.MoveExpansionIO(originCatalogIDData, catalogIDData, targetOverlaybel);
                }
            }
            else if (targetOverlaybel.OverlayRegion.Category == "expansionIOGap")
            {
                // Gap index k sits in front of slot k. When the source slot is left of the gap,
                // removing it shifts later slots left by one. Example: source slot 1 dropped on
                // gap 3 is inserted at index 2.
                if (originCatalogIDData.Index < catalogIDData.Index)
                {
                    catalogIDData.Index -= 1;
                    changedIndex--;
                }
                ExpansionIOPresenter.Instance.InsertExpansionIO(originCatalogIDData, catalogIDData, targetOverlaybel);
            }
        }

        /// <summary>
        /// Plugin slots only accept modules copied from the catalog tree. An occupied slot goes
        /// through a confirmed replace; an empty one is filled directly.
        /// </summary>
        private void PluginOverlayLbl_DragDrop(object sender, DragEventArgs e)
        {
            Point point = this.controllerImagePnl.PointToClient(new Point(e.X, e.Y));
            Control control = this.controllerImagePnl.GetChildAtPoint(point) as OverlayLabel;
            if (control == null)
            {
                return;
            }

            OverlayLabel targetOverlaybel = control as OverlayLabel;
            if (e.Effect == DragDropEffects.Copy && e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode nodeFromDrop = (TreeNode)e.Data.GetData(typeof(TreeNode));
                var deviceCatalog = nodeFromDrop.Tag as IDeviceCatalogItem;
                IIOModule moduleInfo = deviceCatalog.CatalogItemData as IIOModule;
                // The DragOver copy check ensures the node Tag is a plugin IIOModule before Copy
                // is allowed, so moduleInfo is set when a drop arrives.
                if (UPConfigPresenter.Instance.IsNotEmptySlot(targetOverlaybel.Index))
                {
                    this.ReplaceUPModule(moduleInfo, targetOverlaybel);
                }
                else
                {
                    this.AddUPModule(moduleInfo, targetOverlaybel);
                }
            }
        }

        /// <summary>
        /// Fills an empty plugin slot; the label index is the slot number the presenter uses.
        /// </summary>
        private void AddUPModule(IIOModule iomodule, OverlayLabel targetOverlaybel)
        {
            UPConfigPresenter.Instance.ChangeUPModuleByIOModule(iomodule, targetOverlaybel.Index);
        }

        /// <summary>
        /// Asks before replacing an installed plugin. Whatever the answer, the slot image is read
        /// back from PluginImageProp, because DragOver had set it to null.
        /// </summary>
        private void ReplaceUPModule(IIOModule iomodule, OverlayLabel targetOverlaybel)
        {
            DialogResult result = MessageBox.Show(
                PresentationAndUIRes.PlugInConfirmReplaceModuleMessage,
                PresentationAndUIRes.ConnectedComponentsCaption,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (result == DialogResult.Yes)
            {
                this.ChangeUPModuleWithHscCheck(iomodule, targetOverlaybel.Index);
            }

            Image plugImage = UPConfigPresenter.Instance.PluginImageProp.GetCurrValue(targetOverlaybel.Index);
            targetOverlaybel.Image = plugImage;
        }

        /// <summary>
        /// When ExistFBAxisNode returns true for the slot, it fills a message that is shown with OK
        /// and Cancel; Cancel leaves the slot unchanged.
        /// </summary>
        private void ChangeUPModuleWithHscCheck(IIOModule iomodule, int slot)
        {
            string messageString = string.Empty;
            if (UPConfigPresenterExtensions.ExistFBAxisNode(slot, ref messageString))
            {
                DialogResult tempResult = CCWMessageBox.Show(
                                     messageString,
                                     PresentationAndUIRes.ConnectedComponentsCaption,
                                     MessageBoxButtons.OKCancel,
                                     MessageBoxIcon.Warning);

                if (tempResult == DialogResult.Cancel)
                {
                    return;
                }
            }

            UPConfigPresenter.Instance.ChangeUPModuleByIOModule(iomodule, slot);
        }

        /// <summary>
        /// Expansion drags default to no effect. Only expansion slots and gaps can be targets, and
        /// nothing is accepted while the controller is online or IsInRmd reports true.
        /// </summary>
        private void ExpansionIOOverlayLbl_DragOver(object sender, DragEventArgs e)
        {
            Point point = this.controllerImagePnl.PointToClient(new Point(e.X, e.Y));
            Control control = this.controllerImagePnl.GetChildAtPoint(point) as OverlayLabel;

            e.Effect = DragDropEffects.None;
            e.Effect = DragDropEffects.None;

            if (control == null || (((OverlayLabel)control).OverlayRegion.Category != "expansionIO" && ((OverlayLabel)control).OverlayRegion.Category != "expansionIOGap"))
            {
                return;
            }

            if (ControllerPresenter.Instance.IsOnlineProp.GetCurrValue() || RmdFacade.GetRmdStatusQuerier().IsInRmd())
            {
                return;
            }

            // The slot-to-slot drag started in ExpansionIOOverlayLbl_MouseMove allows exactly
            // Move; a catalog-tree drag must at least allow Copy and carry a TreeNode.
            if (e.AllowedEffect == DragDropEffects.Move && e.Data.GetDataPresent(typeof(IdentifiedValue)))
            {
                this.HandleExpansionDragOverForMoveAction(e, control, point);
            }
            else if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy && e.Data.GetDataPresent(typeof(TreeNode)))
            {
                this.HandleExpansionDragOverForCopyAction(e, control, point);
            }
        }

        /// <summary>
        /// Accepts only catalog items whose IIOModule has the Expansion category flag. The target
        /// is shown and its image cleared before the presenter check, so an unusable target also
        /// looks empty until DragLeave restores it.
        /// </summary>
        private void HandleExpansionDragOverForCopyAction(DragEventArgs e, Control control, Point clientPoint)
        {
            TreeNode nodeFromDrop = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var deviceCatalog = nodeFromDrop.Tag as IDeviceCatalogItem;
            if (deviceCatalog != null)
            {
                IIOModule moduleInfo = deviceCatalog.CatalogItemData as IIOModule;
                if (moduleInfo != null && (moduleInfo.Category & ModuleCategory.Expansion) != 0)
                {
                    this.HandleContolsDisplayedForExpansionIODragOver((OverlayLabel)control, clientPoint);
                    ((OverlayLabel)control).Image = null;

                    // A gap asks whether the module may be inserted at the gap index; a slot asks
                    // whether it may be added or replace the current module, passing the module's
                    // vendor, type, code and revision.
                    if (((OverlayLabel)control).OverlayRegion.Category == "expansionIOGap")
                    {
                        if (ExpansionIOPresenter.Instance.AllowInsertExpansionIO(false, null, ((OverlayLabel)control).Index, moduleInfo))
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                    }
                    else
                    {
                        string errorMessage;
                        if (ExpansionIOPresenter.Instance.AllowAddOrReplaceExpansionIO(false, moduleInfo.VendorID, moduleInfo.ProductType, moduleInfo.ProductCode, moduleInfo.ModuleRevision, ((OverlayLabel)control).Index, null, out errorMessage))
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hovering the source slot itself changes nothing and leaves the effect None.
        /// </summary>
        private void HandleExpansionDragOverForMoveAction(DragEventArgs e, Control control, Point clientPoint)
        {
            IdentifiedValue identifiedValueFrom = (IdentifiedValue)e.Data.GetData(typeof(IdentifiedValue));
            if (identifiedValueFrom.Index != ((OverlayLabel)control).Index)
            {
                this.HandleContolsDisplayedForExpansionIODragOver((OverlayLabel)control, clientPoint);
                ((OverlayLabel)control).Image = null;
                if (((OverlayLabel)control).OverlayRegion.Category == "expansionIOGap")
                {
                    int originIndex = identifiedValueFrom.Index;
                    int targetIndex = ((OverlayLabel)control).Index;
                    // Same shift as in HandleMoveExpansionModule: source slot 0 over gap 2 is
                    // checked as an insert at index 1.
                    if (originIndex < targetIndex)
                    {
                        targetIndex = targetIndex - 1;
                    }

                    if (ExpansionIOPresenter.Instance.AllowInsertExpansionIO(true, originIndex, targetIndex, null))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
                else
                {
                    string errorMessage;
                    // For a move the presenter gets the target and source slot indexes and no
                    // module identity fields.
                    if (ExpansionIOPresenter.Instance.AllowAddOrReplaceExpansionIO(true, null, null, null, null, ((OverlayLabel)control).Index, identifiedValueFrom.Index, out errorMessage))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }
        }

        /// <summary>
        /// Plugin targets only accept catalog copies; a slot-to-slot move is returned from with the
        /// effect left at None.
        /// </summary>
        private void PluginOverlayLbl_DragOver(object sender, DragEventArgs e)
        {
            Point point = this.controllerImagePnl.PointToClient(new Point(e.X, e.Y));
            Control control = this.controllerImagePnl.GetChildAtPoint(point) as OverlayLabel;

            e.Effect = DragDropEffects.None;
            if (control == null || ((OverlayLabel)control).OverlayRegion.Category != "plugin")
            {
                return;
            }

            if (ControllerPresenter.Instance.IsOnlineProp.GetCurrValue() || RmdFacade.GetRmdStatusQuerier().IsInRmd())
            {
                return;
            }

            if (e.AllowedEffect == DragDropEffects.Move && e.Data.GetDataPresent(typeof(IdentifiedValue)))
            {
                return;
            }
            else if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy && e.Data.GetDataPresent(typeof(TreeNode)))
            {
                this.HandlePlugInDragOverForCopyAction(e, control, point);
            }
        }

        /// <summary>
        /// A node without a catalog item explicitly sets None and leaves.
        /// </summary>
        private void HandlePlugInDragOverForCopyAction(DragEventArgs e, Control control, Point clientPoint)
        {
            TreeNode nodeFromDrop = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var deviceCatalog = nodeFromDrop.Tag as IDeviceCatalogItem;
            if (deviceCatalog == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            IIOModule moduleInfo = deviceCatalog.CatalogItemData as IIOModule;

            // plugin
            if (moduleInfo != null && (moduleInfo.Category & ModuleCategory.Plugin) != 0)
            {
                this.HandleContolsDisplayedForPluginDragOver((OverlayLabel)control, clientPoint);
                ((OverlayLabel)control).Image = null;

                // The slot has already been shown empty; while online the effect stays None.
                if (ControllerPresenter.Instance.IsOnlineProp.GetCurrValue())
                {
                    return;
                }

                string errorMessage;
                if (UPConfigPresenter.Instance.AllowAddOrReplacePlugin(false, moduleInfo, ((OverlayLabel)control).Index, null, out errorMessage))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Restores a label that DragOver emptied, which is recognised by a null image on a label
        /// that is not hidden.
        /// </summary>
        private void ExpansionIOOverlayLbl_DragLeave(object sender, EventArgs e)
        {
            OverlayLabel targetOverLay = sender as OverlayLabel;
            if (targetOverLay != null)
            {
                if (targetOverLay.Image == null && !targetOverLay.IsHidden)
                {
                    if (targetOverLay.OverlayRegion.Category == "expansionIO")
                    {
                        // Slot images are looked up by list position in OverlayImageProp; an empty
                        // slot is hidden again.
                        int currValueIndex = this.OverlayLabels.IndexOfFirst(overlaylabel => (overlaylabel.OverlayRegion.Category == "expansionIO" && overlaylabel.OverlayRegion.Index == targetOverLay.Index));
                        var image = this.ControllerPresenter.OverlayImageProp.GetCurrValue(currValueIndex);

                        if (image != null)
                        {
                            targetOverLay.Image = image;
                        }
                        else
                        {
                            targetOverLay.IsHidden = true;
                        }
                    }
                    else if (targetOverLay.OverlayRegion.Category == "expansionIOGap")
                    {
                        // A gap is only shown while a drag hovers it, so leaving hides it along
                        // with both brackets.
                        this.topExpansionIOGapComponent.Visible = false;
                        this.endExpansionIOGapComponent.Visible = false;
                        targetOverLay.IsHidden = true;
                        targetOverLay.Visible = false;
                    }

                    targetOverLay.Text = null;
                }
            }
        }

        /// <summary>
        /// Restores a plugin slot emptied by DragOver, from OverlayImageProp at its list position,
        /// or hides it when the slot is empty.
        /// </summary>
        private void PluginOverlayLbl_DragLeave(object sender, EventArgs e)
        {
            OverlayLabel targetOverLay = sender as OverlayLabel;
            if (targetOverLay != null)
            {
                if (targetOverLay.Image == null && !targetOverLay.IsHidden)
                {
                    if (targetOverLay.OverlayRegion.Category == "plugin")
                    {
                        int currValueIndex = this.OverlayLabels.IndexOfFirst(overlaylabel => (overlaylabel.OverlayRegion.Category == "plugin" && overlaylabel.OverlayRegion.Index == targetOverLay.Index));
                        var image = this.ControllerPresenter.OverlayImageProp.GetCurrValue(currValueIndex);

                        if (image != null)
                        {
                            targetOverLay.Image = image;
                        }
                        else
                        {
                            targetOverLay.IsHidden = true;
                        }
                    }

                    targetOverLay.Text = null;
                }
            }
        }

        /// <summary>
        /// Reacts to the presenter's sliding event for the slot in e.Index. Only when
        /// IsSlidingExpansionIO is true and the user confirms does the slide run and the selection
        /// return to the general "ExpansionIO" feature; otherwise nothing changes.
        /// </summary>
        private void ExpansionIOSliding(object sender, ExpansionIOChangedEventArgs e)
        {
            IdentifiedValue originIdentifiedValue = new IdentifiedValue();
            originIdentifiedValue.Index = e.Index;
            originIdentifiedValue.PropDesc = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp;

            if (ExpansionIOPresenter.Instance.IsSlidingExpansionIO())
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show(
                                PresentationAndUIRes.ExpansionIOConfirmSlideMessage,
                                PresentationAndUIRes.ExpansionIOMessageCaption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    ExpansionIOPresenter.Instance.SlidingExpansionIO(originIdentifiedValue, sender);
                    this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, "ExpansionIO", this);
                }
            }
        }

        /// <summary>
        /// Deletes the module identified by e.CatalogID at e.Index, then selects the general
        /// "ExpansionIO" feature so the selection does not stay on the removed slot.
        /// </summary>
        private void ExpansionIODeleting(object sender, ExpansionIOChangedEventArgs e)
        {
            IdentifiedValue deleteToDeviceValue = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(e.CatalogID);
            deleteToDeviceValue.Index = e.Index;
            ExpansionIOPresenter.Instance.DeleteExpansionIO(deleteToDeviceValue, sender);

            this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, "ExpansionIO", this);
        }

        private void ExpansionIONotAllowAddOrReplace(object sender, ExpansionIOChangedEventArgs e)
        {
            string errorMessage = e.ErrorMessage;
            // With no message from the presenter, a default names the catalog ID and the 1-based
            // slot: index 2 is shown as slot 3.
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                errorMessage = string.Format(PresentationAndUIRes.ExpansionIONotSupportInSlotMessage, e.CatalogID, e.Index + 1);
            }

            MessageBox.Show(
                 errorMessage,
                 PresentationAndUIRes.ExpansionIOMessageCaption,
                 MessageBoxButtons.OK,
                 MessageBoxIcon.Error);
        }

        /// <summary>
        /// Drag start from the module manager can arrive on a non-UI thread; Invoke runs the
        /// highlight on the UI thread and waits for it. An expansion drag wins when both flags are
        /// set.
        /// </summary>
        private void ModuleBeginDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            if (e.IsExpansion)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.HighlightExpansionSlots();
                    }));
                }
                else
                {
                    this.HighlightExpansionSlots();
                }
            }
            else if (e.IsUP)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.HighlightPluginSlots();
                    }));
                }
                else
                {
                    this.HighlightPluginSlots();
                }
            }
        }

        /// <summary>
        /// Mirrors ModuleBeginDrag, undoing the highlight for the same module kind on the UI
        /// thread.
        /// </summary>
        private void ModuleEndDrag(object sender, ModuleDragAndDropEventArgs e)
        {
            if (e.IsExpansion)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.CancelHighlightExpansionSlots();
                    }));
                }
                else
                {
                    this.CancelHighlightExpansionSlots();
                }
            }
            else if (e.IsUP)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.CancelHighlightPluginSlots();
                    }));
                }
                else
                {
                    this.CancelHighlightPluginSlots();
                }
            }
        }

        /// <summary>
        /// Moves the cap behind the highest-index slot and sends it back, so every slot, empty or
        /// not, is visible as a target. Then borders all expansion slots.
        /// </summary>
        private void HighlightExpansionSlots()
        {
            this.isDraging = true;

            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where o.OverlayRegion.Category == "expansionIO"
                                    orderby o.Index
                                    select o;

            this.expansionIOCap.Location = new Point(currValObollables.Last().Location.X + currValObollables.Last().Width, currValObollables.Last().Location.Y);
            this.expansionIOCap.SendToBack();

            foreach (OverlayLabel overlayLbl in currValObollables)
            {
                overlayLbl.BorderColor = this.overLayLabelBorderColor;
                overlayLbl.BorderThickness = this.overLayLabelBorderThickness;
                overlayLbl.IsDrawBorder = true;
            }
        }

        /// <summary>
        /// Borders every plugin slot; plugin slots have no cap to move.
        /// </summary>
        private void HighlightPluginSlots()
        {
            this.isDraging = true;

            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where o.OverlayRegion.Category == "plugin"
                                    orderby o.Index
                                    select o;

            foreach (OverlayLabel overlayLbl in currValObollables)
            {
                overlayLbl.BorderColor = this.overLayLabelBorderColor;
                overlayLbl.BorderThickness = this.overLayLabelBorderThickness;
                overlayLbl.IsDrawBorder = true;
            }
        }

        /// <summary>
        /// Removes expansion borders and puts the cap back behind the last occupied slot.
        /// </summary>
        private void CancelHighlightExpansionSlots()
        {
            this.isDraging = false;
            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where o.OverlayRegion.Category == "expansionIO"
                                    orderby o.Index
                                    select o;

            foreach (OverlayLabel overlayLbl in currValObollables)
            {
                overlayLbl.IsDrawBorder = false;
            }

            this.ReDrawExpansionIOCap(false);
        }

        /// <summary>
        /// Removes plugin borders and clears the drag flag.
        /// </summary>
        private void CancelHighlightPluginSlots()
        {
            this.isDraging = false;
            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where o.OverlayRegion.Category == "plugin"
                                    orderby o.Index
                                    select o;

            foreach (OverlayLabel overlayLbl in currValObollables)
            {
                overlayLbl.IsDrawBorder = false;
            }
        }

        private void ConnectedController_IsOnlineChanged(object sender, EventArgs e)
        {
            // Acts only on a change to offline: the last and current status must differ and the
            // current one must be offline. Port status images are then hidden.
            if (ConnectedController.Instance.LastOnlineStatus != ConnectedController.Instance.IsOnline
                            && !ConnectedController.Instance.IsOnline)
            {
                this.HideDisabledImage();
            }
        }

        /// <summary>
        /// Adds the controller and selection presenters to the base class list; the
        /// ControllerPresenter and SelectionPresenter properties look them up through GetPresenter.
        /// </summary>
        protected override IEnumerable<PresenterBase> GetPresenters()
        {
            var presenters = base.GetPresenters().ToList();
            presenters.Add(ControllerPresenter.Instance);
            presenters.Add(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SelectionPresenter.Instance);
            return presenters;
        }

        /// <summary>
        /// Full rebuild of the overlays. Steps: bind the labelled values, size the panel, dispose
        /// old overlays, cap and brackets, create one label per region, attach handlers by
        /// category, add the cap, brackets and presenter events, restore the selection, then defer
        /// slot geometry and cap placement.
        /// </summary>
        protected override void UpdatePresenterInfo()
        {
            base.UpdatePresenterInfo();

            if (this.ControllerPresenter != null)
            {
                this.productFamilyMgr.PropDesc = this.ControllerPresenter.CatalogIDProp;
                this.userDescriptionMgr.PropDesc = this.ControllerPresenter.UserDescriptionProp;
                var controllerImage = this.ControllerPresenter.ControllerImageProp.GetCurrValue();
                if (controllerImage != null)
                {
                    this.controllerImagePnl.BackgroundImage = controllerImage;

                    // Same size rule as controllerImagePnl_Resize: the controller image width plus
                    // one empty slot per configured slot plus the cap, at the image height.
                    Size imageSize;
                    if (ExpansionIOPresenter.Instance != null && ExpansionIOPresenter.Instance.IsSupport)
                    {
                        int expansionIOWidth = ExpansionIOPresenter.Instance.GetEmptyImage().Width * ExpansionIOPresenter.Instance.NumSlotsProp.GetCurrValue() + ExpansionIOPresenter.Instance.GetCapImage().Width;
                        imageSize = new Size(controllerImage.Size.Width + expansionIOWidth, controllerImage.Height);
                    }
                    else
                    {
                        imageSize = controllerImage.Size;
                    }

                    this.controllerImagePnl.Size = imageSize;
                }
            }

            this.controllerImagePnl.RemoveAndDisposeAll<OverlayLabel>();
            // The cap is a PictureBox on the panel, so this disposes it too; the reference is
            // cleared below so AddExpansionIOCapComponent creates a fresh one.
            this.controllerImagePnl.RemoveAndDisposeAll<PictureBox>();

            if (this.expansionIOCap != null)
            {
                this.expansionIOCap.MouseHover -= this.ExpansionIOCapPic_MouseHover;
            }

            this.expansionIOCap = null;

            // The brackets are children of this control, not of the panel, so the panel cleanup
            // above does not reach them.
            if (this.topExpansionIOGapComponent != null)
            {
                this.Controls.Remove(this.topExpansionIOGapComponent);
                this.topExpansionIOGapComponent.Dispose();
                this.topExpansionIOGapComponent = null;
            }

            if (this.endExpansionIOGapComponent != null)
            {
                this.Controls.Remove(this.endExpansionIOGapComponent);
                this.endExpansionIOGapComponent.Dispose();
                this.endExpansionIOGapComponent = null;
            }

            this.OverlayLabels.Clear();

            // MaxIndex is inclusive. Labels are added in index order, which keeps list position
            // equal to presenter index.
            for (int index = 0; index <= this.ControllerPresenter.OverlayRegionProp.MaxIndex; index++)
            {
                OverlayRegion region = this.ControllerPresenter.OverlayRegionProp.GetCurrValue(index);
                Image image = this.ControllerPresenter.OverlayImageProp.GetCurrValue(index);

                // A label starts hidden when its region has no image, is selectable only when its
                // region has a name, and accepts drops only for expansion slots, gaps and plugin
                // slots.
                OverlayLabel overLayLbl = new OverlayLabel(this.controllerImagePnl, region)
                {
                    Image = image,
                    IsHidden = (image == null),
                    SelectWhenClicked = !string.IsNullOrEmpty(region.Name),
                    BackColor = this.overLayLabelBackColor,
                    HelpTopic = string.Empty,
                    AllowDrop = (region.Category == "expansionIO" || region.Category == "expansionIOGap" || region.Category == "plugin")
                };

                // Each Add method acts only on its own categories and removes a handler before
                // adding it, so calling all three for every label never attaches a handler twice.
                this.AddModuleEventHandler(overLayLbl);

                this.AddExpansionIOEventHandler(overLayLbl);

                this.AddPluginEventHandler(overLayLbl);

                if (!string.IsNullOrEmpty(region.Name))
                {
                    overLayLbl.MouseClick += this.OverlayLabel_MouseClick;
                }

                // Port status labels get the double-click jump plus their initial tooltip and
                // visibility.
                if (overLayLbl.OverlayRegion.Category == OverlayCategoryEthernetState)
                {
                    overLayLbl.MouseDoubleClick += this.OverlayLabel_MouseDoubleClick;
                    this.DealwithEthernetPortImage(overLayLbl, overLayLbl.Image);
                }
                else if (overLayLbl.OverlayRegion.Category == OverlayCategoryUSBState)
                {
                    overLayLbl.MouseDoubleClick += this.OverlayLabel_MouseDoubleClick;
                    this.DealwithUSBPortImage(overLayLbl, overLayLbl.Image);
                }

                this.OverlayLabels.Add(overLayLbl);
            }

            // Needs the full label list, so it runs after the loop.
            this.AddExpansionIOCapComponent();

            this.AddExpansionIOGapComponent();

            this.AddExpansionIODeletedHandler();

            this.AddNotAllowAddedHandler();

            this.AddDragAndDrapHandler();

            string selection = string.Empty;
            // A dotted ExpansionIO selection keeps only the part before the first dot; for example
            // "ExpansionIO2.a" becomes "ExpansionIO2". Other selections are used whole here.
            if (this.SelectionPresenter.FeatureSelectionProp.GetCurrValue().StartsWith("ExpansionIO") && this.SelectionPresenter.FeatureSelectionProp.GetCurrValue().Contains("."))
            {
                selection = this.SelectionPresenter.FeatureSelectionProp.GetCurrValue().Substring(0, this.SelectionPresenter.FeatureSelectionProp.GetCurrValue().IndexOf("."));
            }
            else
            {
                selection = this.SelectionPresenter.FeatureSelectionProp.GetCurrValue();
            }

            this.UpdateSelection(selection, null);

            // Both posts run after the current message finishes and in posting order, so geometry
            // is updated before the cap is placed beside it.
            this.BeginInvoke(new Action(() =>
            {
                this.ReCalculateExpasnionIOOverlaySizeLocation();
            }));

            this.BeginInvoke(new Action(() =>
            {
                this.ReDrawExpansionIOCap(false);
            }));
        }

        /// <summary>
        /// Shows a USB status label with the port-disabled tooltip when it has an image and hides
        /// it otherwise. RemoveAll drops every tooltip this ToolTip holds, so each call starts
        /// clean.
        /// </summary>
        private void DealwithUSBPortImage(OverlayLabel overlayLbl, Image image)
        {
            overlayLbl.BackColor = Color.Transparent;
            this.USBPortStatusTooltip.RemoveAll();
            if (image != null)
            {
                this.USBPortStatusTooltip.SetToolTip(overlayLbl, PresentationAndUIRes.PortDisabledTooltipCaption);
                overlayLbl.Show();
                overlayLbl.BringToFront();
            }
            else
            {
                overlayLbl.Hide();
            }
        }

        /// <summary>
        /// Picks the tooltip text from the image Tag. An image with neither known tag is still
        /// shown, but with no tooltip, because RemoveAll has already cleared it.
        /// </summary>
        private void DealwithEthernetPortImage(OverlayLabel overlayLbl, Image image)
        {
            overlayLbl.BackColor = Color.Transparent;
            this.ACDTooltip.RemoveAll();
            if (image != null)
            {
                if (image.Tag.ToString() == EthernetPortDisabledImageTag)
                {
                    this.ACDTooltip.SetToolTip(overlayLbl, PresentationAndUIRes.PortDisabledTooltipCaption);
                }
                else if (image.Tag.ToString() == ACDErrorImageTag)
                {
                    this.ACDTooltip.SetToolTip(overlayLbl, PresentationAndUIRes.ACDDisabledTooltipCaption);
                }

                overlayLbl.Show();
                overlayLbl.BringToFront();
            }
            else
            {
                overlayLbl.Hide();
            }
        }

        protected override void HandleValueChanged(PresenterBase presenter, ValueChangedEventArgs e)
        {
            // The changed value's Index is a list position in OverlayLabels, because the list is
            // built in OverlayImageProp index order.
            if (e.NewValue.PropDesc == this.ControllerPresenter.OverlayImageProp)
            {
                OverlayLabel lbl = this.OverlayLabels[e.NewValue.Index];

                // A single non-expansion image updates only its own label, with the port labels
                // refreshing their tooltip and visibility.
                if (lbl.OverlayRegion.Category != "expansionIO" && lbl.OverlayRegion.Category != "expansionIOGap")
                {
                    lbl.Image = (Image)e.NewValue.Value;
                    lbl.IsHidden = (e.NewValue.Value == null);

                    if (lbl.OverlayRegion.Category == OverlayCategoryEthernetState)
                    {
                        this.DealwithEthernetPortImage(lbl, lbl.Image);
                    }
                    else if (lbl.OverlayRegion.Category == OverlayCategoryUSBState)
                    {
                        this.DealwithUSBPortImage(lbl, lbl.Image);
                    }
                }
                else
                {
                    // Any change to an expansion slot or gap image refreshes the whole strip:
                    // visible gaps and brackets are hidden, and every slot reloads its image from
                    // OverlayImageProp by list position.
                    for (int i = 0; i < this.OverlayLabels.Count; i++)
                    {
                        OverlayLabel overlayLbl = this.OverlayLabels[i];
                        if (overlayLbl.OverlayRegion.Category == "expansionIOGap" && overlayLbl.Visible)
                        {
                            overlayLbl.Visible = false;
                            overlayLbl.IsHidden = true;
                            overlayLbl.Text = null;
                            this.topExpansionIOGapComponent.Visible = false;
                            this.endExpansionIOGapComponent.Visible = false;
                        }
                        else if (overlayLbl.OverlayRegion.Category == "expansionIO")
                        {
                            Image image = this.ControllerPresenter.OverlayImageProp.GetCurrValue(i);
                            overlayLbl.Image = image;
                            overlayLbl.IsHidden = (image == null);
                            overlayLbl.Text = null;
                        }
                    }

                    // Slot widths may have changed with the images, so geometry is recalculated
                    // before the cap is moved.
                    this.ReCalculateExpasnionIOOverlaySizeLocation();

                    this.ReDrawExpansionIOCap(false);
                    return;
                }
            }
            else if (e.NewValue.PropDesc == this.SelectionPresenter.FeatureSelectionProp)
            {
                string selection = (string)e.NewValue.Value;
                // Any dotted selection is cut at the first dot; for example "A.B" becomes "A",
                // matching the region names on the labels.
                if (selection.Contains("."))
                {
                    selection = selection.Substring(0, selection.IndexOf("."));
                }

                this.UpdateSelection(selection, e.Initiator);
            }
            else
            {
                // Other property changes, such as the catalog ID and description shown by the
                // labelled values, go to the base handler.
                base.HandleValueChanged(presenter, e);
            }
        }

        /// <summary>
        /// A named label is selected only when its name equals the selection and it is selectable;
        /// unnamed labels keep their state. Empty expansion slots are made unselectable by
        /// ReDrawExpansionIOCap, so they never show as selected.
        /// </summary>
        private void UpdateSelection(string selection, object initiator)
        {
            foreach (OverlayLabel overlayLabel in this.OverlayLabels)
            {
                if (!string.IsNullOrEmpty(overlayLabel.OverlayRegion.Name))
                {
                    overlayLabel.IsSelected = ((overlayLabel.OverlayRegion.Name == selection) && overlayLabel.SelectWhenClicked);
                }
            }
        }

        private void HandleContolsDisplayedForExpansionIODragOver(OverlayLabel targetOverLay, Point clientPoint)
        {
            // Over a gap, the brackets and the gap are shown, with only the gap's left and right
            // edges drawn as two vertical lines.
            if (targetOverLay.OverlayRegion.Category == "expansionIOGap")
            {
                this.ShowExpansionIOGapTopEndComponent(targetOverLay);

                targetOverLay.Visible = true;
                targetOverLay.IsHidden = false;
                targetOverLay.BorderColor = this.overLayLabelBorderColor;
                targetOverLay.BorderThickness = this.overLayLabelBorderThickness;

                Point[] borderPointsOfLeftLine = new Point[] { new Point(0, 0), new Point(0, targetOverLay.Height) };
                Point[] borderPointsOfRightLine = new Point[] { new Point(targetOverLay.Width, 0), new Point(targetOverLay.Width, targetOverLay.Height) };
                IList<Point[]> borderPointsList = new List<Point[]>();
                borderPointsList.Add(borderPointsOfLeftLine);
                borderPointsList.Add(borderPointsOfRightLine);
                targetOverLay.BorderPointsList = borderPointsList;
                targetOverLay.IsDrawBorder = true;
            }
            else
            {
                // Over a slot, the slot is shown and the brackets and every gap are hidden, so
                // only one drop target is marked at a time.
                targetOverLay.IsHidden = false;
                this.topExpansionIOGapComponent.Visible = false;
                this.endExpansionIOGapComponent.Visible = false;

                var gapoOllables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                   where o.OverlayRegion.Category == "expansionIOGap"
                                   orderby o.Index descending
                                   select o;

                foreach (var overlayLbl in gapoOllables)
                {
                    overlayLbl.IsHidden = true;
                    overlayLbl.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows the hovered plugin slot; its image is cleared by the caller.
        /// </summary>
        private void HandleContolsDisplayedForPluginDragOver(OverlayLabel targetOverLay, Point clientPoint)
        {
            targetOverLay.IsHidden = false;
        }

        /// <summary>
        /// Lays out expansion slots left to right from the controller image's right edge. Each gap
        /// is centred on the right edge of the slot before it: sorted by index, gap element i+1
        /// follows slot i. There must be one more gap label than slot labels.
        /// </summary>
        private void ReCalculateExpasnionIOOverlaySizeLocation()
        {
            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where o.OverlayRegion.Category == "expansionIO"
                                    orderby o.Index
                                    select o;

            IList<OverlayLabel> expasionIOLabelArray = currValObollables.ToList<OverlayLabel>();

            var gapOllables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                              where o.OverlayRegion.Category == "expansionIOGap"
                              orderby o.Index
                              select o;

            IList<OverlayLabel> gapOllableArray = gapOllables.ToList<OverlayLabel>();

            double offsetRectAspectRatio = 0;
            for (int i = 0; i < expasionIOLabelArray.Count; i++)
            {
                OverlayLabel overlaylabel = expasionIOLabelArray[i];
                Image expansionIOImage = overlaylabel.Image;
                // An empty slot still takes the width of the empty-slot image, so later slots keep
                // their positions.
                if (expansionIOImage == null)
                {
                    expansionIOImage = ExpansionIOPresenter.Instance.GetEmptyImage();
                }

                OverlayRegion expasionIORegion = overlaylabel.OverlayRegion;
                Image controllerImage = this.ControllerPresenter.ControllerImageProp.GetCurrValue();
                // The running x offset starts at the controller image width and grows by each
                // slot's image width.
                if (i == 0)
                {
                    offsetRectAspectRatio = controllerImage.Width;
                }

                // Offsets are divided by image height times the region's RelativeVerticalOffset.
                // Example: controller 220x200 with a factor of 1 and slots 40x200 give slot 0 an
                // AspectRatio of 0.2 and an offset of 220 / 200 = 1.1, and slot 1 an offset of 260
                // / 200 = 1.3.
                expasionIORegion.AspectRatio = expansionIOImage.Width / (double)expansionIOImage.Height;
                expasionIORegion.OffsetRectAspectRatio = offsetRectAspectRatio / (controllerImage.Height * expasionIORegion.RelativeVerticalOffset);
                overlaylabel.UpdateGeometry();

                OverlayLabel gapOverlaylabel = gapOllableArray[i + 1];
                OverlayRegion gapOverRegion = gapOverlaylabel.OverlayRegion;
                // The gap's left edge is the slot's right edge minus half the gap width, which
                // centres the gap on that edge; this divisor uses the panel height.
                gapOverRegion.OffsetRectAspectRatio = (offsetRectAspectRatio + overlaylabel.Width - gapOverlaylabel.Width / 2) / (this.controllerImagePnl.Height * expasionIORegion.RelativeVerticalOffset);
                gapOverlaylabel.UpdateGeometry();

                offsetRectAspectRatio = offsetRectAspectRatio + expansionIOImage.Width;
            }
        }

        /// <summary>
        /// Places the cap behind the highest occupied slot and updates each slot's look. Nothing
        /// happens without a cap or when ExpansionIOImageProp has no entries.
        /// </summary>
        private void ReDrawExpansionIOCap(bool isLandingZone)
        {
            if (this.expansionIOCap != null)
            {
                if (ExpansionIOPresenter.Instance.ExpansionIOImageProp.MaxIndex < 0)
                {
                    return;
                }

                var expansionObllables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                         where o.OverlayRegion.Category == "expansionIO"
                                         orderby o.Index descending
                                         select o;

                bool isCapBehindEmptySlot = false;
                // Walking from the highest index down, the first occupied slot fixes the cap
                // position; later occupied slots only become selectable.
                foreach (var expansionOllable in expansionObllables)
                {
                    Image image = ExpansionIOPresenter.Instance.ExpansionIOImageProp.GetCurrValue(expansionOllable.Index);
                    if (image != null && !isCapBehindEmptySlot)
                    {
                        this.expansionIOCap.Location = new Point(expansionOllable.Location.X + image.Width, this.expansionIOCap.Location.Y);
                        this.expansionIOCap.BringToFront();
                        this.expansionIOCapIndex = expansionOllable.Index;
                        isCapBehindEmptySlot = true;
                    }

                    // An empty slot is hidden and cannot be selected.
                    if (image == null)
                    {
                        expansionOllable.SelectWhenClicked = false;
                        expansionOllable.IsHidden = true;
                        expansionOllable.Image = null;

                        string selection = this.SelectionPresenter.FeatureSelectionProp.GetCurrValue();
                        // Reads the slot number between the prefix and the first dot:
                        // "ExpansionIO3.x" and "ExpansionIO3" both give 3. If the selection points
                        // at this empty slot, it falls back to "ExpansionIO", except during a
                        // landing-zone redraw.
                        if (selection.StartsWith("ExpansionIO") && selection.Length != "ExpansionIO".Length)
                        {
                            int index = -1;
                            bool success = int.TryParse(selection.Substring("ExpansionIO".Length, selection.IndexOf(".") < 0 ? selection.Length - "ExpansionIO".Length : selection.IndexOf(".") - "ExpansionIO".Length), out index);
                            if (success)
                            {
                                if (index == expansionOllable.Index && !isLandingZone)
                                {
                                    this.SelectionPresenter.ChangeValue(this.SelectionPresenter.FeatureSelectionProp, "ExpansionIO", this);
                                }
                            }
                        }

                        expansionOllable.IsSelected = false;
                    }
                    else
                    {
                        expansionOllable.SelectWhenClicked = true;
                    }
                }

                // With no occupied slot, the cap goes to the X of the last element in descending
                // order, the lowest-index slot, and is sent back.
                if (!isCapBehindEmptySlot)
                {
                    this.expansionIOCapIndex = -1;
                    var lastExpansionObllable = expansionObllables.LastOrDefault();
                    this.expansionIOCap.Location = new Point(lastExpansionObllable.Location.X, this.expansionIOCap.Location.Y);
                    this.expansionIOCap.SendToBack();
                }
            }
        }

        /// <summary>
        /// Hover tooltips and landing-zone handling go on expansion and plugin labels whenever
        /// either feature is supported.
        /// </summary>
        private void AddModuleEventHandler(OverlayLabel overlayLbl)
        {
            if (overlayLbl.OverlayRegion.Category == "expansionIO"
                || overlayLbl.OverlayRegion.Category == "plugin")
            {
                overlayLbl.MouseHover -= this.ModuleOverlayLbl_MouseHover;
                overlayLbl.MouseLeave -= this.ModuleOverlayLbl_MouseLeave;
                if (ExpansionIOPresenter.Instance.IsSupport || UPConfigPresenter.Instance.IsUpmSupported)
                {
                    overlayLbl.MouseHover += this.ModuleOverlayLbl_MouseHover;
                    overlayLbl.MouseLeave += this.ModuleOverlayLbl_MouseLeave;
                }
            }
        }

        /// <summary>
        /// Expansion slots get press, move and release handlers for dragging plus a new context
        /// menu strip whose close resets the landing zone. Gap labels start invisible. Slots and
        /// gaps both get drag-target handlers when expansion is supported.
        /// </summary>
        private void AddExpansionIOEventHandler(OverlayLabel overlayLbl)
        {
            if (overlayLbl.OverlayRegion.Category == "expansionIO" || overlayLbl.OverlayRegion.Category == "expansionIOGap")
            {
                if (overlayLbl.OverlayRegion.Category == "expansionIO")
                {
                    overlayLbl.MouseDown -= this.ExpansionIOOverlayLbl_MouseDown;
                    overlayLbl.MouseMove -= this.ExpansionIOOverlayLbl_MouseMove;
                    overlayLbl.MouseUp -= this.ExpansionIOOverlayLbl_MouseUp;

                    if (overlayLbl.OverLayLabelContextMenuStrip != null)
                    {
                        overlayLbl.OverLayLabelContextMenuStrip.Closed -= this.ExpansionIOContextMenuStripClosed;
                    }

                    if (ExpansionIOPresenter.Instance.IsSupport)
                    {
                        overlayLbl.MouseDown += this.ExpansionIOOverlayLbl_MouseDown;
                        overlayLbl.MouseMove += this.ExpansionIOOverlayLbl_MouseMove;
                        overlayLbl.MouseUp += this.ExpansionIOOverlayLbl_MouseUp;

                        overlayLbl.OverLayLabelContextMenuStrip = new ContextMenuStrip();
                        overlayLbl.OverLayLabelContextMenuStrip.Closed += this.ExpansionIOContextMenuStripClosed;
                    }
                }

                if (overlayLbl.OverlayRegion.Category == "expansionIOGap")
                {
                    overlayLbl.Visible = false;
                }

                overlayLbl.DragDrop -= this.ExpansionIOOverlayLbl_DragDrop;
                overlayLbl.DragOver -= this.ExpansionIOOverlayLbl_DragOver;
                overlayLbl.DragLeave -= this.ExpansionIOOverlayLbl_DragLeave;

                if (ExpansionIOPresenter.Instance.IsSupport)
                {
                    overlayLbl.DragDrop += this.ExpansionIOOverlayLbl_DragDrop;
                    overlayLbl.DragOver += this.ExpansionIOOverlayLbl_DragOver;
                    overlayLbl.DragLeave += this.ExpansionIOOverlayLbl_DragLeave;
                }
            }
        }

        /// <summary>
        /// Plugin slots become drag targets only when the presenter reports UPM support.
        /// </summary>
        private void AddPluginEventHandler(OverlayLabel overlayLbl)
        {
            if (overlayLbl.OverlayRegion.Category == "plugin")
            {
                overlayLbl.DragDrop -= this.PluginOverlayLbl_DragDrop;
                overlayLbl.DragOver -= this.PluginOverlayLbl_DragOver;
                overlayLbl.DragLeave -= this.PluginOverlayLbl_DragLeave;

                if (UPConfigPresenter.Instance.IsUpmSupported)
                {
                    overlayLbl.DragDrop += this.PluginOverlayLbl_DragDrop;
                    overlayLbl.DragOver += this.PluginOverlayLbl_DragOver;
                    overlayLbl.DragLeave += this.PluginOverlayLbl_DragLeave;
                }
            }
        }

        /// <summary>
        /// Catalog drags start outside this control; the module manager's begin and end events are
        /// used to highlight the matching slots.
        /// </summary>
        private void AddDragAndDrapHandler()
        {
            ExpansionIOPresenter.Instance.IOModuleManager.ModuleBeginDrag -= this.ModuleBeginDrag;
            ExpansionIOPresenter.Instance.IOModuleManager.ModuleEndDrag -= this.ModuleEndDrag;

            if (ExpansionIOPresenter.Instance.IsSupport || UPConfigPresenter.Instance.IsUpmSupported)
            {
                ExpansionIOPresenter.Instance.IOModuleManager.ModuleBeginDrag += this.ModuleBeginDrag;
                ExpansionIOPresenter.Instance.IOModuleManager.ModuleEndDrag += this.ModuleEndDrag;
            }
        }

        /// <summary>
        /// Subscribes to the presenter's slide and delete requests, removing any earlier
        /// subscription first so rebuilds do not stack handlers.
        /// </summary>
        private void AddExpansionIODeletedHandler()
        {
            ExpansionIOPresenter.Instance.ExpansionIOSliding -= this.ExpansionIOSliding;
            ExpansionIOPresenter.Instance.ExpansionIODeleting -= this.ExpansionIODeleting;

            if (ExpansionIOPresenter.Instance.IsSupport)
            {
                ExpansionIOPresenter.Instance.ExpansionIOSliding += this.ExpansionIOSliding;
                ExpansionIOPresenter.Instance.ExpansionIODeleting += this.ExpansionIODeleting;
            }
        }

        /// <summary>
        /// Shows the presenter's rejection messages for add or replace, subscribed once per
        /// rebuild.
        /// </summary>
        private void AddNotAllowAddedHandler()
        {
            ExpansionIOPresenter.Instance.ExpansionIONotAllowAddOrReplace -= this.ExpansionIONotAllowAddOrReplace;

            if (ExpansionIOPresenter.Instance.IsSupport)
            {
                ExpansionIOPresenter.Instance.ExpansionIONotAllowAddOrReplace += this.ExpansionIONotAllowAddOrReplace;
            }
        }

        /// <summary>
        /// Creates the cap once, sized to its image and placed on the panel; without expansion
        /// support the reference is dropped so the cap code is skipped.
        /// </summary>
        private void AddExpansionIOCapComponent()
        {
            if (ExpansionIOPresenter.Instance.IsSupport)
            {
                if (this.expansionIOCap == null)
                {
                    this.expansionIOCap = new PictureBox();
                    this.expansionIOCap.Image = ExpansionIOPresenter.Instance.GetCapImage();
                    this.expansionIOCap.Size = this.expansionIOCap.Image.Size;
                    this.controllerImagePnl.Controls.Add(this.expansionIOCap);
                    this.expansionIOCap.MouseHover += this.ExpansionIOCapPic_MouseHover;
                }
            }
            else
            {
                if (this.expansionIOCap != null)
                {
                    this.expansionIOCap.MouseHover -= this.ExpansionIOCapPic_MouseHover;
                }

                this.expansionIOCap = null;
            }
        }

        /// <summary>
        /// Hovering the cap can open the landing zone. If the timer has just closed it, the hover
        /// only consumes that flag, so the zone does not reopen at once.
        /// </summary>
        private void ExpansionIOCapPic_MouseHover(object sender, EventArgs e)
        {
            if (ExpansionIOPresenter.Instance.IsAutoClosedLandingZone)
            {
                ExpansionIOPresenter.Instance.IsAutoClosedLandingZone = false;
                return;
            }

            int? index = ExpansionIOPresenter.Instance.GetLandingZoneIndex();
            if (index.HasValue)
            {
                // Landing-zone index 0 is not opened from the cap, and neither is an already shown
                // zone.
                if (index > 0 && index.HasValue && !ExpansionIOPresenter.Instance.IsShowLandingZone)
                {
                    OverlayLabel overlayLabel = this.OverlayLabels.FirstOrDefault(o => o.Index == index.GetValueOrDefault()
                                    && index.HasValue
                                    && o.OverlayRegion.Category == "expansionIO");
                    if (overlayLabel != null && expansionIOCap != null)
                    {
                        Point expansionIOCapLocation = overlayLabel.Location;
                        // Opens only when the landing-zone slot starts where the cap is, then
                        // shifts the cap one slot width right and starts the timer.
                        if (expansionIOCapLocation.X == this.expansionIOCap.Location.X && !ExpansionIOPresenter.Instance.IsShowLandingZone)
                        {
                            overlayLabel.Image = ExpansionIOPresenter.Instance.GetEmptyImage();
                            overlayLabel.IsHidden = false;

                            ExpansionIOPresenter.Instance.IsShowLandingZone = true;
                            if (this.expansionIOCap != null)
                            {
                                Point point = overlayLabel.Location;
                                if (point.X == this.expansionIOCap.Location.X)
                                {
                                    this.expansionIOCap.Location = new Point(overlayLabel.Location.X + overlayLabel.Width, this.expansionIOCap.Location.Y);
                                    this.expansionIOCap.BringToFront();
                                    this.StartLandingZoneTimer();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the two brackets once, hidden, with this control as their parent; without
        /// expansion support both references are dropped.
        /// </summary>
        private void AddExpansionIOGapComponent()
        {
            if (ExpansionIOPresenter.Instance.IsSupport)
            {
                if (this.topExpansionIOGapComponent == null)
                {
                    this.topExpansionIOGapComponent = new OverlayLabel(this, null);
                    this.topExpansionIOGapComponent.Visible = false;
                    this.topExpansionIOGapComponent.BackColor = this.overLayLabelBackColor;
                }

                if (this.endExpansionIOGapComponent == null)
                {
                    this.endExpansionIOGapComponent = new OverlayLabel(this, null);
                    this.endExpansionIOGapComponent.Visible = false;
                    this.endExpansionIOGapComponent.BackColor = this.overLayLabelBackColor;
                }
            }
            else
            {
                this.topExpansionIOGapComponent = null;
                this.endExpansionIOGapComponent = null;
            }
        }

        /// <summary>
        /// Detaches the per-label handlers and the presenter singleton events, so the singletons no
        /// longer call into this control after its handle is gone.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            var needDisposeOverlayLabels = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                           where o.OverlayRegion.Category == "expansionIO" || o.OverlayRegion.Category == "expansionIOGap" || o.OverlayRegion.Category == "plugin"
                                           select o;

            foreach (var overlayLable in needDisposeOverlayLabels)
            {
                if (overlayLable.OverlayRegion.Category == "expansionIO")
                {
                    overlayLable.MouseDown -= this.ExpansionIOOverlayLbl_MouseDown;
                    overlayLable.MouseMove -= this.ExpansionIOOverlayLbl_MouseMove;
                    overlayLable.MouseUp -= this.ExpansionIOOverlayLbl_MouseUp;
                }

                if (overlayLable.OverlayRegion.Category == "plugin")
                {
                    overlayLable.DragDrop -= this.PluginOverlayLbl_DragDrop;
                    overlayLable.DragOver -= this.PluginOverlayLbl_DragOver;
                    overlayLable.DragLeave -= this.PluginOverlayLbl_DragLeave;
                }

                if (overlayLable.OverlayRegion.Category == "expansionIO"
                    || overlayLable.OverlayRegion.Category == "plugin")
                {
                    overlayLable.MouseHover -= this.ModuleOverlayLbl_MouseHover;
                    overlayLable.MouseLeave -= this.ModuleOverlayLbl_MouseLeave;
                }

                if (overlayLable.OverlayRegion.Category == "expansionIO"
                    || overlayLable.OverlayRegion.Category == "expansionIOGap")
                {
                    overlayLable.DragDrop -= this.ExpansionIOOverlayLbl_DragDrop;
                    overlayLable.DragOver -= this.ExpansionIOOverlayLbl_DragOver;
                    overlayLable.DragLeave -= this.ExpansionIOOverlayLbl_DragLeave;
                }
            }

            ExpansionIOPresenter.Instance.ExpansionIOSliding -= this.ExpansionIOSliding;
            ExpansionIOPresenter.Instance.ExpansionIODeleting -= this.ExpansionIODeleting;
            ExpansionIOPresenter.Instance.ExpansionIONotAllowAddOrReplace -= this.ExpansionIONotAllowAddOrReplace;
            ExpansionIOPresenter.Instance.IOModuleManager.ModuleBeginDrag -= this.ModuleBeginDrag;
            ExpansionIOPresenter.Instance.IOModuleManager.ModuleEndDrag -= this.ModuleEndDrag;

            if (this.expansionIOCap != null)
            {
                this.expansionIOCap.MouseHover -= this.ExpansionIOCapPic_MouseHover;
            }

            base.OnHandleDestroyed(e);
        }

        private void ShowExpansionIOGapTopEndComponent(OverlayLabel target)
        {
            // Each bracket is twice the gap's width and 7 pixels high, with its left edge half a
            // gap width left of the gap, in this control's coordinates via the topLayout and panel
            // offsets.
            this.topExpansionIOGapComponent.Size = new Size(target.Width * 2, 7);
            int left = this.topLayout.Location.X + this.controllerImagePnl.Location.X + target.Location.X - target.Width / 2;
            int top = this.topLayout.Location.Y + this.controllerImagePnl.Location.Y - this.topExpansionIOGapComponent.Height;
            this.topExpansionIOGapComponent.Location = new Point(left, top);
            this.topExpansionIOGapComponent.Visible = true;
            this.topExpansionIOGapComponent.BorderColor = this.overLayLabelBorderColor;
            this.topExpansionIOGapComponent.BorderThickness = this.overLayLabelBorderThickness;

            // The polyline runs from 25% of the bottom edge round the top corners to 75%, leaving
            // the middle half of the bottom edge open over the gap. For example, a 10-wide gap
            // gives a 20-wide bracket that is open from x=5 to x=15.
            Point[] segtLinePoints = new Point[]
            {
                new Point((int)(0.25 * this.topExpansionIOGapComponent.Width), this.topExpansionIOGapComponent.Height),
                new Point(0, this.topExpansionIOGapComponent.Height),
                new Point(0, 0),
                new Point(this.topExpansionIOGapComponent.Width, 0),
                new Point(this.topExpansionIOGapComponent.Width, this.topExpansionIOGapComponent.Height),
                new Point((int)(0.75 * this.topExpansionIOGapComponent.Width), this.topExpansionIOGapComponent.Height)
            };

            IList<Point[]> points = new List<Point[]>();
            points.Add(segtLinePoints);
            this.topExpansionIOGapComponent.BorderPointsList = points;
            this.topExpansionIOGapComponent.IsDrawBorder = true;

            this.endExpansionIOGapComponent.Size = new Size(target.Width * 2, 7);

            int endLeft = this.topLayout.Location.X + this.controllerImagePnl.Location.X + target.Location.X - target.Width / 2;
            // The lower bracket sits directly under the panel, and its polyline mirrors the upper
            // one with the open side on top.
            int endTop = this.topLayout.Location.Y + this.controllerImagePnl.Location.Y + this.controllerImagePnl.Height;
            this.endExpansionIOGapComponent.Location = new Point(endLeft, endTop);
            this.endExpansionIOGapComponent.Visible = true;

            Point[] endSegtLinePoints = new Point[]
            {
                new Point((int)(0.25 * this.endExpansionIOGapComponent.Width), 0),
                new Point(0, 0),
                new Point(0, this.endExpansionIOGapComponent.Height),
                new Point(this.endExpansionIOGapComponent.Width, this.endExpansionIOGapComponent.Height),
                new Point(this.endExpansionIOGapComponent.Width, 0),
                new Point((int)(0.75 * this.endExpansionIOGapComponent.Width), 0)
            };

            IList<Point[]> endsegnts = new List<Point[]>();
            endsegnts.Add(endSegtLinePoints);
            this.endExpansionIOGapComponent.BorderPointsList = endsegnts;
            this.endExpansionIOGapComponent.BorderColor = this.overLayLabelBorderColor;
            this.endExpansionIOGapComponent.BorderThickness = this.overLayLabelBorderThickness;
            this.endExpansionIOGapComponent.IsDrawBorder = true;
        }

        /// <summary>
        /// Closing a slot's context menu ends any landing zone and clears both flags. Unless the
        /// menu closed because an item was clicked, the cap is redrawn at once as a landing-zone
        /// redraw.
        /// </summary>
        private void ExpansionIOContextMenuStripClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            ExpansionIOPresenter.Instance.IsShowLandingZone = false;
            this.tempPointForLandingZone = Point.Empty;
            ExpansionIOPresenter.Instance.IsAutoClosedLandingZone = false;
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                this.ReDrawExpansionIOCap(true);
            }
        }

        private void StartLandingZoneTimer()
        {
            // Due in 5000 ms with a period of -1 (infinite), so it fires once; calling this again
            // restarts the countdown.
            this.landingZoneTimer.Change(5000, -1);
        }

        private void LandingZoneTimerCallback(object o)
        {
            // The callback runs on a thread-pool thread; BeginInvoke moves the cleanup onto the UI
            // thread.
            this.BeginInvoke(new Action(() =>
            {
                this.ClearLandingZoneForTimerCallBack();
            }));
        }

        /// <summary>
        /// Closes the landing zone only if it is still open, the landing-zone slot label exists,
        /// and its context menu exists and is not visible. It marks the zone auto-closed so the
        /// next cap hover does not reopen it immediately.
        /// </summary>
        private void ClearLandingZoneForTimerCallBack()
        {
            int? landingZoneIndex = ExpansionIOPresenter.Instance.GetLandingZoneIndex();
            if (landingZoneIndex.HasValue)
            {
                var landingZone = this.OverlayLabels.FirstOrDefault(ol => ol.OverlayRegion.Category == "expansionIO" && ol.Index == landingZoneIndex.GetValueOrDefault() && landingZoneIndex.HasValue);
                if (landingZone != null
                   && landingZone.OverLayLabelContextMenuStrip != null
                   && !landingZone.OverLayLabelContextMenuStrip.Visible
                   && ExpansionIOPresenter.Instance.IsShowLandingZone)
                {
                    ExpansionIOPresenter.Instance.IsShowLandingZone = false;
                    ExpansionIOPresenter.Instance.IsAutoClosedLandingZone = true;
                    this.ReDrawExpansionIOCap(true);
                }
            }
        }

        /// <summary>
        /// Hides each visible port status label and clears its tooltips; the labels' images are
        /// left untouched.
        /// </summary>
        private void HideDisabledImage()
        {
            IEnumerable<OverlayLabel> needHideOverlayLabel = this.GetNeedHideOverlayLabel();
            foreach (OverlayLabel overlayLbl in needHideOverlayLabel)
            {
                if (overlayLbl.OverlayRegion.Category == OverlayCategoryUSBState)
                {
                    this.DealwithUSBPortImage(overlayLbl, null);
                }
                else
                {
                    this.DealwithEthernetPortImage(overlayLbl, null);
                }
            }
        }

        /// <summary>
        /// Visible USB and Ethernet status labels, highest index first; the query runs when
        /// HideDisabledImage enumerates it.
        /// </summary>
        private IEnumerable<OverlayLabel> GetNeedHideOverlayLabel()
        {
            var currValObollables = from o in this.OverlayLabels.Cast<OverlayLabel>()
                                    where !o.IsHidden &&
                                    (o.OverlayRegion.Category == OverlayCategoryUSBState || o.OverlayRegion.Category == OverlayCategoryEthernetState)
                                    orderby o.Index
                                    descending
                                    select o;

            return currValObollables;
        }
    }
}
