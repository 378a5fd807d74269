/*
 * Presents the device-selection form in its upload variant. Both constructors set upload-specific
 * help context, instruction text, caption and image. It forces a reload of all available cache and
 * supplies upload-worded mismatch and boot-mode messages. Static checks compare an offline DSI
 * node with an online node by type, module compatibility and boot mode. The instance check runs
 * the base check, then confirms the port currently connected still exists on the chosen drive.
 * Clicking the entire-device image may first show a warning that can cancel the action.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens {
  /// <summary>
  /// The select upload form does not actually do any uploading.  The manager is responsible to actually upload.
  /// </summary>
  public class SelectUploadForm : SelectForm {
    #region Fields (1)

    /// <summary>
    /// Dispose releases this container only when it is non-null; InitializeComponent never assigns
    /// it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #endregion Fields

    #region Constructors (2)

    public SelectUploadForm(IUDCHost iUDCHost)
      : base(iUDCHost) {
      InitializeComponent();
      this.HelpContext = "UploadParameters";
      this.InstructionLabel.Text = Resources.SelectUploadType;
      this.EntireDeviceImage = Resources.upload;
      this.EntireDeviceCaption.Text = Resources.UploadEntireDeviceText;
    }

    public SelectUploadForm()
      : base() {
      InitializeComponent();
      this.HelpContext = "UploadParameters";
      this.InstructionLabel.Text = Resources.SelectUploadType;
      this.EntireDeviceImage = Resources.upload;
      this.EntireDeviceCaption.Text = Resources.UploadEntireDeviceText;
    }

    #endregion Constructors

    //###########################################################################

    #region Properties (1)

    protected override ForceReloadOptions ReloadOptions {
      // Every upload reloads all cache that is available rather than a narrower set.
      get { return ForceReloadOptions.ReloadAllAvailableCache; }
    }

    #endregion Properties

    #region Methods (7)

    // Protected Methods (5) 

    protected override string MismatchMessage(string sideCacheDesc, string primaryCacheDesc) {
      return String.Format(Resources.DeviceDoesNotMatchUpload, sideCacheDesc, primaryCacheDesc);
    }

    protected override string GetBootModeError(Int32 port) {
      return string.Format(Resources.BootUpload_Message, port);
    }

    /// <summary>
    /// Succeeds whenever the online node is a DSI node; the offline node contributes only its
    /// description to the failure text.
    /// </summary>
    public static ResultInfo VerifyIsOnlineDsi(IDsiNode offlineNode, INode onlineNode) {
      if (onlineNode is IDsiNode) {
        return ResultInfo.GetSuccessResult();
      }
      return new ResultInfo(
        new ResultInfoErrorText(Resources.DeviceTypeMismatch, String.Format(Resources.DeviceDoesNotMatchUpload, onlineNode.Description, offlineNode.Description)));
    }

    public static ResultInfo VerifyUserChosenDrive(IDsiNode offlineNode, INode onlineNode) {
      // Fails on any of three conditions: incompatible primary modules, an online module ID that
      // is not a DsiId, or an online node that is not a DSI node. The type test is evaluated last,
      // after AreModulesCompatible has already been called.
      if (!offlineNode.AreModulesCompatible(offlineNode.PrimaryModule, onlineNode.PrimaryModule) || !(onlineNode.PrimaryModule.ModuleID is DsiId) || !(onlineNode is IDsiNode)) {
        return new ResultInfo(
          new ResultInfoErrorText(Resources.DeviceDoesNotMatchTitle, String.Format(Resources.DeviceDoesNotMatchUpload, onlineNode.Description, offlineNode.Description)));
      }
      // The check above returns on a non-DSI node, so this cast yields a usable node.
      IDsiNode dsiNode = onlineNode as IDsiNode;
      bool isBootMode = false;
      IDsiDeviceInfo dsiDevInfo;
      int port = 0;
      // Ports are scanned in the dictionary's order, and modules without device info are skipped.
      // The scan stops at the first module whose last-read support bits show boot program mode; if
      // that module is on port 2, the message is formatted with 2.
      foreach (Module module in dsiNode.Ports.Values) {
        if (module.Data_TryGetValue<IDsiDeviceInfo>(out dsiDevInfo)) {
          isBootMode = dsiDevInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootProgramMode);
          if (isBootMode) {
            port = dsiNode.GetPort(module);
            break;
          }
        }
      }
      if (isBootMode) {
        return new ResultInfo(
          new ResultInfoErrorText(Resources.BootMode, String.Format(Resources.BootUpload_Message, port)));
      }
      return ResultInfo.GetSuccessResult();
    }

    /// <summary>
    /// The comm lost check is only for situations where the manager can't find the offline cache (certain name changes that would cause data corruption or the device
    /// wasn't in history).  We look for a cache that has comm matching to the online device.  We should do the check in the manager during startup as well.
    /// </summary>
    /// <param name="onlineNode"></param>
    /// <returns></returns>
    protected override ResultInfo VerifyUserChosenDrive(INode onlineNode) {
      // Base validation runs first, and its failure is returned unchanged.
      ResultInfo resultInfo = base.VerifyUserChosenDrive(onlineNode);
      if (!resultInfo.IsSuccess) {
        return resultInfo;
      }
      //below doesn't apply to the DSI MultiDrive offline view
      if (UDCHost.IsNotNull()) {
        if (!UDCHost.SupportBits.HasBit(UDCHostSupportBits.MultiDriveCorrelationMode) && m_node.ConnectedModule.IsNotNull()) {
          //see if current comm port still will be exists
          int matchPort = m_node.GetMatchingPortInOtherNode((IDsiNode)onlineNode, (Byte)m_node.GetPort(m_node.ConnectedModule));
          if (matchPort == -1) {
            string currentPortDescription = m_node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().DeviceDescription;
            return new ResultInfo(
              new ResultInfoErrorText(Resources.CannotUpload_Header,
                                      String.Format(Resources.LoseConnectedComm_Message, currentPortDescription),
                                      null,
                                      new string[] { String.Format(Resources.LoseConnectedComm_Sol1, currentPortDescription) }));
          }
        }
      }
      return resultInfo;
    }

    protected override void entireDeviceImage_Click(object sender, EventArgs e) {
      // The warning is considered only when a host exists that does not use a separate offline
      // app. It is shown only if RequiresShow is true, and Cancel returns before the base handler
      // runs, so nothing further happens.
      if (UDCHost.IsNotNull() && !UDCHost.SupportBits.IsBitSetUInt64(UDCHostSupportBits.UsesSeparateOfflineApp)) {
        UploadWarningForm w = new UploadWarningForm(m_node, m_selectionData.OnlineNode);
        if (w.RequiresShow()) {
          System.Windows.Forms.DialogResult result = w.ShowDialog(this);
          if (result == System.Windows.Forms.DialogResult.Cancel) { return; }
        }
      }
      base.entireDeviceImage_Click(sender, e);
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Methods

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUploadForm));
      this.SuspendLayout();
      // 
      // SelectUploadForm
      // 
      resources.ApplyResources(this, "$this");
      this.Name = "SelectUploadForm";
      this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code
  }
}
