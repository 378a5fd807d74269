using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
  /// <summary>
  /// DPI Device Language Class Interface.
  /// </summary>
  [Guid("DCAFE153-943C-4BA9-91C8-52073041F1AA")]
  public interface IDpiDeviceLanguageClass : IDpiModuleData, IEventSource
  {
    #region Properties

    /// <summary>
    /// Gets the language value.
    /// </summary>
    IDpiLanguageValue Language { get; }

    /// <summary>
    /// Gets the supported languages value.
    /// </summary>
    IDpiSupportedLanguagesValue SupportedLanguages { get; }

    /// <summary>
    /// Gets the language selection value.
    /// </summary>
		IDpiLanguageWasSelectedValue LanguageWasSelected { get; }

    /// <summary>
    /// Gets the no language parameter value.
    /// </summary>
    bool NoLanguageParameter { get; }

    #endregion
  }

  /// <summary>
  /// Interface for the language value item.
  /// </summary>
  public interface IDpiLanguageValue : IReadableValue<StdDrvLanguage>, IWritableValue<StdDrvLanguage>, IConfigValue, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceLanguageClass Owner { get; }

    /// <summary>
    /// If user has authority to write to this value.
    /// </summary>
    bool WriteEnabled { get; }
  }

  /// <summary>
  /// Interface for the supported languages value item.
  /// </summary>
  public interface IDpiSupportedLanguagesValue : IReadableValue<ReadOnlyCollection<StdDrvLanguage>>, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceLanguageClass Owner { get; }

    /// <summary>
    /// Languages available offline, which are the 'desired languages' supported by 
    /// both the drive and the host software.
    /// </summary>
    ReadOnlyCollection<StdDrvLanguage> OfflineLanguages { get; }
  }

  /// <summary>
  /// Interface for the language selection value item.
  /// </summary>
  public interface IDpiLanguageWasSelectedValue : IReadableValue<bool>, IWritableValue<bool>, IConfigValue, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceLanguageClass Owner { get; }
    /// <summary>
    /// If this attribute is supported or not.
    /// </summary>
    bool IsSupported { get; }
  }

  /// <summary>
  /// This is a common interface that a common data exchange utility interface that one or more objects can implement 
  /// that is used as additional utility to all driver/peripheral implementation of the Display and Device Language classes.
  /// This utility is shipped with STD DPI Common Service classes.
  /// </summary>
  public interface IDpiDeviceLanguageTranslator
  {
    /// <summary>
    /// Read the device's language.
    /// </summary>
    void ReadLanguage(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<StdDrvLanguage> callback);
    /// <summary>
    /// Sets the device's language.
    /// </summary>
    void WriteLanguage(byte portNumber, bool virtualPort, StdDrvLanguage language, object userToken, MessagePriority priority,
      Response<StdDrvLanguage> callback);
    /// <summary>
    /// Reads the supported languages.
    /// </summary>
    void ReadSupportedLanguages(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<List<StdDrvLanguage>> callback);
    /// <summary>
    /// Reads language selection.
    /// </summary>
    void ReadLanguageWasSelected(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<byte> callback);
    /// <summary>
    /// Writes language selection.
    /// </summary>
    void WriteLanguageWasSelected(byte portNumber, bool virtualPort, byte langWasSelected, object userToken, MessagePriority priority,
      Response<byte> callback);
  }
}
