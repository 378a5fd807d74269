using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DeviceLogix;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
  /// <summary>
  /// The Device Logix module's data object implementation.
  /// </summary>
  [Guid("62B92289-CCF6-421F-9CAC-AA0C5B54645F")]
  public interface IDpiDeviceLogix : IDpiModuleData, IEventSource
  {
    #region Editor Launch Functions and Data

    /// <summary>
    /// Launches the Drive's integrated device logix editor.  The drive's current onboard hlp data
    /// is fed into the Devlix editor which this method tries to launch as a Modalless dialog.
    /// </summary>
    /// <param name="callback">Called when the.DevLix Editor is loaded, and returns whether it happened successfully or not.
    /// Use the State part of the response to know success or not.  RESULT_SUCCESS=1 (Ok), else (!Ok)</param>
    /// <param name="guiThread">A function that will invoke any action on the GUI thread.</param>
    void LaunchDeviceLogixEditor(ThreadInvoker guiThread, Response callback);


    /// <summary>
    /// Determines if the user is editing Device Logix.
    /// </summary>
    bool EditorLaunched { get; }

    /// <summary>
    /// Copy of currently uploaded Device Logix Hlp data,
    /// will contain an empty firmware initalized image if
    /// no hlp data is available.
    /// </summary>
    byte[] DeviceLogixHlpData { get; }

    /// <summary>
    /// Directs the drive modules to cancel, close, or exit any open GUIs from this interface,
    /// if any GUIs were supported by this interface.  Usually this method should exit any non-modal
    /// GUIs or send a message to a modal GUI to exit.  
    /// </summary>
    ResultInfo CloseDeviceLogixEditor();

    /// <summary>
    /// Determines if the specified DevLix Editor belongs to this instance.
    /// </summary>
    bool IsMyEditorLaunched { get; }

    /// <summary>
    /// Verifies the current device can accept a Device Logix profile as given by the 
    /// emulated capabilities returned by the driver module data.
    /// </summary>
    bool VerifyEditorConfiguration();

    /// <summary>
    /// This event is launched when the Start() method's Launch = true method is called to 
    /// indicate the Devlix editor opened or because this method will start conversations with
    /// the drive to retrieve various capabilities in the event the GUI is launched without
    /// a properly online device.
    /// </summary>
    event EventHandler<DeviceLogixOpenEventArgs> EditorOpenChanged;

    #endregion

    #region Emulated Driver Content Access

    /// <summary>
    /// This returns the complete array of system capabilities for the DevLix editor.
    /// </summary>
    byte[] DeviceLogixCapabilities { get; }

    /// <summary>
    /// May be used to obtain the default content returned from a specified device type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    byte[] DefaultHlpData { get; }

    /// <summary>
    /// This is the integrated Devlix Plugin.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    DeviceLogixPlugin DeviceLogixPlugin { get; }

    /// <summary>
    /// This identifies that the DeviceLogix Emulated Device Supports the DeviceLogix commands to 
    /// properly emulate Devlix Support.
    /// </summary>
    bool Supported { get; }

    #endregion
  }
}
