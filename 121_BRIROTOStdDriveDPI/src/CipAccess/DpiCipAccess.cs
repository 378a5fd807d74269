using System;
using System.Threading;                    // For event objects
using System.Collections.Generic;          // For trivial objects
using System.ComponentModel;               // For background worker

using System.Xml;                          // For data import

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Node;

using log4net;

namespace BRIROTO.StdDrive.DPI.CipAccess
{
  // Note that all data handling must be thread safe

  public class DpiCipAccess : DpiModuleData, IDpiCipAccess
  {
    /// <summary>
    /// Fixed identity for this module data type, passed to the base constructor.
    /// </summary>
    internal const String IDpiCipAccessGuid = "3A46FC56-9E5A-4eb2-A915-A0930252CD3D";
    public Boolean Supported { get; private set; }
    private UInt16 m_fragmentSizeForConnection;

    protected override CacheableObject CloneWithoutData()
    {
      return new DpiCipAccess();
    }

    // Default constructor
    public DpiCipAccess()
      : base(new Guid(IDpiCipAccessGuid))
    {
    }

    private static ILog logger = LogManager.GetLogger(typeof(DpiCipAccess));

    internal IDpiCipAccessTranslator Translator
    {
      get
      {
        return base.Translator as IDpiCipAccessTranslator;
      }
    }

    protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
    {
      // Default that we haven't imported anything
      didInitializeFrom = InitializeFrom.NoInitialization;

      progressTask.UpdateCompletion(0F, "Setting up CIP Access Object Information");
      try
      {
        DpiProductExtendedSupportOptions ConstantOptions = this.DeviceInfo.ExtendedSupportBits.ConstantOptions;

        // if any of the bits are not set, then we don't know the proper fragment size
        this.Supported = ConstantOptions.IsBitSet(DpiProductExtendedSupportOptions.DeviceLogix) || ConstantOptions.IsBitSet(DpiProductExtendedSupportOptions.SafetyObj) || ConstantOptions.IsBitSet(DpiProductExtendedSupportOptions.CipSafety);
        if (!Supported)
        {
          return ResultInfo.GetSuccessResult();
        }
        if (canInitializeFrom.IsBitSet(InitializeFrom.ProductFile))
        {
          // Get the fragment size - need for proper functionality
          int portNumber = ((DpiNode)Node).ConnectedPortNumber;
          // A negative port means there is no connection. This returns success without a fragment
          // size, leaving it 0.
          if (portNumber < 0)
          {
            // When we're not connected, we don't know about the fragment size
            return ResultInfo.GetSuccessResult();
          }

          // The port number is narrowed to a byte before widening, so only the low 8 bits are used
          // as the node address.
          var response = Translator.ReadMessageFragmentSize(this.Port.Number, IsVirtualDevice, (byte)portNumber, MessagePriority.Low);
          if (!response.ResultInfo.IsSuccess)
          {
            // Should fail or not?  I think we should fail - because config sync alerts and device header (both using messaging)
            return response.ResultInfo;
          }
          if (progressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
          // The size is stored and given to the translator only after the read succeeds and no
          // cancel is requested. Later writes use this value.
          m_fragmentSizeForConnection = response.ResponseData;
          Translator.SetFragmentSizeForMessaging(this.m_fragmentSizeForConnection);

          // Show we got this information
          didInitializeFrom |= InitializeFrom.ProductFile;
        }

        return ResultInfo.GetSuccessResult();
      }
      finally { progressTask.UpdateCompletion(1.0F, String.Empty); }
    }

    public ResponseMessage<byte[]> SendCipMessage(CipAccessCipMessage fullMessage)
    {
      return this.WriteCipMessage(fullMessage, MessagePriority.Low, null, null);
    }

    public void SendCipMessage(CipAccessCipMessage fullMessage, MessagePriority priority, Object userToken, Response<byte[]> callback)
    {
      // Runs WriteCipMessage on another thread, and the result reaches the caller only through the
      // callback.
      ThreadInvoker.BeginInvoke(new Func<CipAccessCipMessage, MessagePriority, object, Response<byte[]>, ResponseMessage<byte[]>>(this.WriteCipMessage), fullMessage, priority, userToken, callback);
    }


    private ResponseMessage<byte[]> WriteCipMessage(CipAccessCipMessage fullMessage, MessagePriority priority, Object userToken, Response<byte[]> callback)
    {
      // The node address is taken from the current connected port at send time. A negative port
      // becomes 255 when cast.
      Byte port = (byte)((DpiNode)Node).ConnectedPortNumber;
      var response = this.Translator.WriteFullCipMessage(this.Port.Number, IsVirtualDevice, port, this.m_fragmentSizeForConnection, fullMessage, priority: priority);
      if (callback != null)
      {
        // The token is attached before the callback so the caller can match the response to its
        // request.
        response.UserToken = userToken;
        callback(response);
      }
      return response;
    }
  }
}
