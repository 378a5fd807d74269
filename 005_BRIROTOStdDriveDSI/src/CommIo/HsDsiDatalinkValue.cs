using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.Cip.Basic;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI.Properties;

namespace BRIROTO.StdDrive.DSI.CommIo {
  /// <summary>
  ///   Use this DatalinkValueInfo in place of ushort to produce the nice value/descriptions for datalinks.
  /// </summary>
  public class DatalinkValueInfo: IChoiceValue, IEquatable<DatalinkValueInfo> {
    /// <summary>
    /// Only Value decides equality and hashing; the two texts are display strings rebuilt from the
    /// current parameter list.
    /// </summary>
    public ushort Value { get; private set; }
    public string FullText { get; private set; }
    public string TextEditDisplay { get; private set; }

    public DatalinkValueInfo(ushort value, string fullText, string textEditDisplay) {
      Value = value;
      FullText = fullText;
      TextEditDisplay = textEditDisplay;
    }

    #region Standard methods for comparisons and display

    /// <summary>
    ///   Standard test for comparing two tuples.
    /// </summary>
    /// <param name = "obj">the object to compare this one with</param>
    /// <returns>true if the values are equal, false otherwise</returns>
    public override bool Equals(object obj) {
      // Anything that is not a DatalinkValueInfo becomes null here and compares unequal.
      var other = obj as DatalinkValueInfo;
      return Equals(other);
    }

    /// <summary>
    ///   Default GetHashCode.
    /// </summary>
    public override int GetHashCode() {
      // The ushort widens to int unchanged, so distinct values hash apart and equal values hash
      // alike, matching Equals.
      return Value;
    }

    public override string ToString() {
      return FullText;
    }
    #endregion

    #region IEquatable<DatalinkValueInfo> members
    /// <summary>
    ///   Standard test for comparing two entities for equality.  This is required in order to simplify comparing items to determine if a
    ///   compare is required.
    /// </summary>
    /// <param name = "other">the entity to compare this one with</param>
    /// <returns>true if the values are equal, false otherwise</returns>
    public bool Equals(DatalinkValueInfo other) {
      if (other.IsNull()) return false;
      // Texts are ignored, so an entry built with a different label still equals the entry with
      // the same number.
      return Value == other.Value;
    }
#endregion
  }

  /// <summary>
  /// This is the internal representation of a datalink-type value.  It allows the interaction
  /// with FenleRo to read/write data.
  /// 
  /// This implements IReadableValue as to pretend to other systems that it can read data.
  /// 
  /// This implements IWritableValue as to pretend to other systems that it can read data.
  /// It passes through write commands to the higher level parameter.
  /// This allows the Tag Browser to write values directly to unused datalink slots ("blank" spares).
  /// This does not allow writing the datalinks directly outside the context of validated writing.  You
  /// cannot set a parameter's datalink value directly to some arbitrary value (outside of the 
  /// legal cycle-checked values).
  /// This does allow a write directly to the tag on blank spare datalink tags.
  /// </summary>
  class HsDsiDatalinkValue: IHsDsiDatalinkValue, IUpdatable {
    /// <summary>
    /// Provides a private setter for LastRead.  This is required because it cannot be
    /// a set-only property.
    /// </summary>
    private KindredData<DatalinkValueInfo> m_lastRead;

    private HsDsiHostIoClass m_owner;

    /// <summary>
    /// Provides a list of the available values.  DSI now has type-2 datalinks which have
    /// different lists, depending on the parameter type.
    /// </summary>
    public List<DatalinkValueInfo> GetLegalValues() {
      List<DatalinkValueInfo> list = new List<DatalinkValueInfo>();
      // Entry 0 (disabled) is always first, so the list is never empty even when no parameter
      // qualifies.
      list.Add(new DatalinkValueInfo(0, "0 - " + Resources.DefaultDisabledText, Resources.DefaultDisabledText));
      bool hasParameter = Parameter.IsNotNull();
      int min = 0;
      int max = 0;
      if (hasParameter) {
        // Parameter numbers inside the parent's own min..max are accepted without further checks
        // below.
        min = Parameter.MinimumInternalData.Value_Data.Value;
        max = Parameter.MaximumInternalData.Value_Data.Value;
      }
      ResultInfo resultInfo;
      foreach (IDsiParameterItem parameter in Parameter.Owner.Parameters.Values) {
        // For drive datalinks, read-only and not-datalink-in parameters are skipped; converter
        // datalinks may target any of them.
        if (!IsToDriveDatalink || !(parameter.Descriptor.ReadOnly | parameter.Descriptor.NotDatalinkIn)) {
          // A datalink parameter may not point at another datalink parameter, the same rule
          // Validate enforces; hidden parameters are left out of the list.
          if (!m_owner.DatalinkParameters.Contains(parameter.Number) && !parameter.Descriptor.Hidden) {
            if (hasParameter) {
              // Only numbers outside min..max go through the parent's full validation, and they
              // are dropped if it fails. With min 0 and max 500, parameter 620 is validated and
              // parameter 120 is not.
              if (parameter.Number < min || parameter.Number > max) {
                resultInfo = Parameter.InternalValue.Validate(new DsiInternalValue(parameter.Number, Parameter.Descriptor.ParameterType)).ResultInfo;
                if (!resultInfo.IsSuccess)
                  continue;
              }
            }
            // FullText is "number - name" for the list, while TextEditDisplay holds only the name.
            list.Add(new DatalinkValueInfo(parameter.Number, parameter.Number.ToString() + " - " + parameter.Name, parameter.Name));
          }
        }
      }
      return list;
    }

    public DatalinkValueInfo GetFullValue(int value) {
      if (value == 0) {
        return new DatalinkValueInfo(0, "0 - " + Resources.DefaultDisabledText, Resources.DefaultDisabledText);
      }
      // Values above 65535 wrap in this cast, so only the low 16 bits select the parameter, while
      // the text still shows the original number.
      var parameter = GetParameter((ushort)value);
      if (parameter.IsNull()) {
        // An unknown or disallowed number still yields an entry that keeps the raw number with an
        // invalid label, so an odd value read from the drive can still be shown.
        return new DatalinkValueInfo((ushort) value, value.ToString() + " - " + Resources.InvalidResponse_Header, Resources.InvalidResponse_Header);
      }
      return new DatalinkValueInfo(parameter.Number, parameter.Number.ToString() + " - " + parameter.Name, parameter.Name);
    }

    public DatalinkValueInfo GetFullValue(ushort value) {
      // Same mapping as the int overload, without the narrowing cast.
      if (value == 0) {
        return new DatalinkValueInfo(0, "0 - " + Resources.DefaultDisabledText, Resources.DefaultDisabledText);
      }
      var parameter = GetParameter(value);
      if (parameter.IsNull()) {
        return new DatalinkValueInfo(value, value.ToString() + " - " + Resources.InvalidResponse_Header, Resources.InvalidResponse_Header);
      }
      return new DatalinkValueInfo(parameter.Number, parameter.Number.ToString() + " - " + parameter.Name, parameter.Name);
    }

    /// <summary>
    /// Provides the HsDsiParameter that contains this datalink tag.
    /// </summary>
    public IDsiParameterItem Parameter { get; private set; }

    /// <summary>
    /// This property determines if this represents a drive datalink as opposed to a converter datalink.
    /// </summary>
    public bool IsToDriveDatalink { get; private set; }

    /// <summary>
    /// This is the constructor to create an HsDsiDatalinkValue.
    /// </summary>
    public HsDsiDatalinkValue(HsDsiHostIoClass owner, IDsiParameterItem parameter, bool isToDriveDatalink) {
      // These fields must be set before UpdateValue, because GetFullValue reads Parameter and
      // IsToDriveDatalink, and the event goes through Owner.
      m_owner = owner;
      Parameter = parameter;
      IsToDriveDatalink = isToDriveDatalink;
      // Seeding from the parameter's last read means m_lastRead is set once construction ends, so
      // the LastRead getter has data to rebuild.
      var dataRead = parameter.InternalValue.LastRead;
      UpdateValue(dataRead.Value_Data.Value, dataRead.UtcTimeStamp);
    }

    /// <summary>
    /// This is the standard method for updating values and firing the appropriate events.
    /// Only successful reads will be processed.
    /// </summary>
    /// <param name="value">the new datalink value</param>
    /// <param name="timestamp">the timestamp the value was updated.</param>
    public void UpdateValue(int value, DateTime timestamp) {
      // Declared outside the lock so the data-read event fires after the lock is released, and
      // handlers never run while holding it.
      KindredData<DatalinkValueInfo> fullData;
      //We need to lock while we are updating the value and the properties so we don't cross collisions between UpdateCallback, SynchronousRead, and BeginRead.
      lock(this) {
        fullData = GetFullData(value, timestamp);
        LastRead = fullData;
      }
      ((ModuleData)Owner).FireDataRead(new DataChangingDatum(fullData, this, ResultInfo.GetSuccessResult()));
    }

    /// <summary>
    /// This function constructs a new KindredData that includes the fully defined data.
    /// </summary>
    /// <param name="value">the new data value</param>
    /// <param name="timestamp">the timestamp, in UTC, for the data</param>
    protected KindredData<DatalinkValueInfo> GetFullData(int value, DateTime timestamp) {
      var info = GetFullValue(value);
      // The display text is the name only, for example the disabled text for 0. The numeric forms
      // carry the raw value, not info.Value.
      return new KindredData<DatalinkValueInfo>(timestamp, info, info.TextEditDisplay, value, value);
    }

    /// <summary>
    /// This property returns the parameter that owns this datalink.
    /// </summary>
    public IHsDsiHostIoClass Owner {
      get {
        return m_owner;
      }
    }


    /// <summary>
    /// Provides a way to get the parameter for the given value.
    /// </summary>
    public IDsiParameterItem GetParameter(ushort value) {
      if (value == 0) {
        return null;
      }
      IDsiParameterItem parameter;
      // The || short-circuits, so parameter is only dereferenced when it was found.
      if (!Parameter.Owner.Parameters.TryGetValue(value, out parameter) ||
          (IsToDriveDatalink && parameter.Descriptor.ReadOnly | parameter.Descriptor.NotDatalinkIn)) {
        return null;
      }
      return parameter;
    }

    #region IReadableValue<DatalinkValueInfo> members
    /// <summary>
    /// Returns the underlying data for the datalink.  This is required in order to satisfy the
    /// IReadableValue&lt;DatalinkValueInfo&rt;interface.
    /// </summary>
    public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DatalinkValueInfo>> callback) {
      // The caller's token and callback travel inside an UpdateToken as the underlying user token,
      // and ReadCallback unpacks them.
      Parameter.InternalValue.BeginRead(priority, new UpdateToken<DatalinkValueInfo>(userToken, callback), ReadCallback);
    }

    private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response) {
      var interpreted = InterpretResponse(response);
      // This cast holds because BeginRead always passes an UpdateToken<DatalinkValueInfo>.
      var token = (UpdateToken<DatalinkValueInfo>) response.UserToken;
      // Callers get back their own token, not the wrapper.
      interpreted.UserToken = token.UserToken;
      if (token.Callback.IsNotNull()) token.Callback(interpreted);
    }


    private ResponseMessage<KindredData<DatalinkValueInfo>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response) {
      KindredData<DatalinkValueInfo> transformedData = null;
      // A failed read keeps its result and timestamp but carries null data. Reads here never
      // update LastRead; only UpdateValue does.
      if (response.ResultInfo.IsSuccess) {
        transformedData = GetFullData(response.ResponseData.Value_Data.Value, response.ReceiveTimeStamp);
      }
      return new ResponseMessage<KindredData<DatalinkValueInfo>>(response.UserToken, response.ResultInfo, transformedData, response.ReceiveTimeStamp);
    }

    /// <summary>
    /// This is the preferred method for reading data.  It will return the response that is returned
    /// from the underlying parameter object and allow modification as appropriate.
    /// </summary>
    /// <param name="priority">the message priority of this read.</param>
    /// <returns>the synchronous response from this read</returns>
    public ResponseMessage<KindredData<DatalinkValueInfo>> SynchronousRead(MessagePriority priority) {
      var response = Parameter.InternalValue.SynchronousRead(priority);
      return InterpretResponse(response);
    }

    /// <summary>
    /// Provides the last successful data read from DriveLINX.
    /// </summary>
    public KindredData<DatalinkValueInfo> LastRead {
      get {
        // Copied to a local so a concurrent UpdateValue cannot mix the value of one read with the
        // timestamp of another.
        var lastDataRead = m_lastRead;
        // Rebuilt on every access so the names reflect the current parameter list, not the list at
        // the time of the read.
        return GetFullData(lastDataRead.Value_Data.Value, lastDataRead.UtcTimeStamp);
      }
      private set {
        m_lastRead = value;
      }
    }

    KindredData IChangingValue.LastRead {
      get {
        return LastRead;
      }
    }

    /// <summary>
    /// This is a convenience interface that allows the user to determine the source of this data.  This indicates where the data came from, such
    ///   as DriveLINX or VisMin or Emulation.  For parameter items not interacting directly with external sources, it  can pass on this value from
    ///   a lower level item.
    /// </summary>
    public IEventSource EventSource {
      get { return m_owner; }
    }
    #endregion

    #region IReadableValue members
    /// <summary>
    /// Returns the underlying data for the datalink.  This is required in order to satisfy the
    /// IReadableValue interface.
    /// </summary>
    public void BeginRead(MessagePriority priority, object userToken, Response callback) {
      // A null callback passes through as null, and ReadCallback then skips the call.
      BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<DatalinkValueInfo>>((r) => callback(r)));
    }

    /// <summary>
    /// This function needs to be quick and supply feedback about network accessibility.
    /// It should not be taking any actions other than to check if this object is
    /// in an idle, operating state.  This is used for "Test All" sort of actions to determine
    /// if this object qualifies.
    /// </summary>
    /// <returns>whether this object is capable of performing read operations right now (ignoring other objects and checking only this object.)</returns>
    public CanWorkResult CanRead() {
      return Parameter.InternalValue.CanRead();
    }

    ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority) {
      return SynchronousRead(priority);
    }
    #endregion

    #region IWritableValue<ushort> members
    /// <summary>
    /// This interface allows writing a simple number to this datalink.  This can be useful for writing
    /// data to unassigned datalinks (for the purposes of list editing).  This allows this datalink to
    /// be accessible to the Tag Browser.
    /// </summary>
    /// <param name="data">the data value to write</param>
    /// <param name="priority">the message priority of this write</param>
    /// <param name="userToken">the user token</param>
    /// <param name="callback">the callback to call when the write completes</param>
    public void BeginWrite(ushort data, MessagePriority priority, object userToken, Response<KindredData<ushort>> callback) {
      // The raw number is sent as the parent parameter's own type, and the write is handed to the
      // parent parameter.
      var valueToWrite = new DsiInternalValue(data, Parameter.Descriptor.ParameterType);
      Parameter.InternalValue.BeginWrite(valueToWrite, priority, new UpdateToken<ushort>(userToken, callback), WriteCallback);
    }

    /// <summary>
    /// This function needs to be quick and supply feedback about network accessibility.
    /// It should not be taking any actions other than to check if this object is
    /// in an idle, operating state.  This is used for "Test All" sort of actions to determine
    /// if this object qualifies.
    /// </summary>
    /// <returns>whether this object is capable of performing write operations right now (ignoring other objects and checking only this object.)</returns>
    public CanWorkResult CanWrite() {
      return Parameter.InternalValue.CanWrite();
    }


    /// <summary>
    /// This interface allows writing a simple number to this datalink.  This can be useful for writing
    /// data to unassigned datalinks (for the purposes of list editing).  This allows this datalink to
    /// be accessible to the Tag Browser.
    /// </summary>
    /// <param name="data">the data value to write</param>
    /// <param name="priority">the message priority of this write</param>
    /// <returns>the result of the synchronous write</returns>
    public ResponseMessage<KindredData<ushort>> SynchronousWrite(ushort data, MessagePriority priority) {
      var valueToWrite = new DsiInternalValue(data, Parameter.Descriptor.ParameterType);
      var response = Parameter.InternalValue.SynchronousWrite(valueToWrite, priority);
      return InterpretWriteResponse(response);
    }

    private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response) {
      var interpreted = InterpretWriteResponse(response);
      var token = (UpdateToken<ushort>) response.UserToken;
      interpreted.UserToken = token.UserToken;
      if (token.Callback.IsNotNull()) token.Callback(interpreted);
    }


    private ResponseMessage<KindredData<ushort>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response) {
      KindredData<ushort> transformedData = null;
      if (response.ResultInfo.IsSuccess) {
        // The cast keeps only the low 16 bits of the returned value.
        transformedData = GetFullData2((ushort)response.ResponseData.Value_Data.Value, response.ReceiveTimeStamp);
      }
      return new ResponseMessage<KindredData<ushort>>(response.UserToken, response.ResultInfo, transformedData, response.ReceiveTimeStamp);
    }

    /// <summary>
    /// This function constructs a new KindredData that includes the fully defined data.
    /// </summary>
    /// <param name="value">the new data value</param>
    /// <param name="timestamp">the timestamp, in UTC, for the data</param>
    /// <returns>the fully-defined KindredData</returns>
    protected KindredData<ushort> GetFullData2(ushort value, DateTime timestamp) {
      var info = GetFullValue(value);
      // Unlike GetFullData, the value kept is the bare number; only the display text comes from
      // the lookup.
      return new KindredData<ushort>(timestamp, value, info.TextEditDisplay, value, value);
    }
    #endregion

    #region IWritableValue members
    /// <summary>
    /// Provides a parsing method to convert from an string to a ushort.  ushort's parsing
    /// method is used.  This means that this will be forgiving regarding hex strings and things
    /// like trailing characters.
    /// </summary>
    public ResultInfo TryParse(string strData, out KindredData<ushort> data) {
      data = null;
      uint numVal;
      // Numbers above 65535 wrap in the cast below, so "70000" becomes 4464. No validation happens
      // here; Validate is separate.
      if (uint.TryParse(strData, out numVal)) {
        data = GetFullData2((ushort)numVal, DateTime.UtcNow);
        return ResultInfo.GetSuccessResult();
      }
      // If the text is not a number, it is matched against parameter names, ignoring case. The
      // first match in dictionary order wins, and any parameter can match.
      foreach (IDsiParameterItem parameter in Parameter.Owner.Parameters.Values) {
        if (String.Equals(strData, parameter.Name, StringComparison.InvariantCultureIgnoreCase)) {
          data = GetFullData2(parameter.Number, DateTime.UtcNow);
          return ResultInfo.GetSuccessResult();
        }
      }
      return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.UnableToParse));
    }

    /// <summary>
    /// Provides the immediate validate method, which is compatible with ushort.  In essence, this
    /// determines if the user-proposed value is within range and matches a parameter in this
    /// drive.
    /// </summary>
    /// <param name="data">the value to validate</param>
    /// <returns>the ValidateResponse  of the validation</returns>
    public ValidateResponse<ushort> Validate(ushort data) {
      // 0 means disabled and is always valid.
      if (data == 0) {
        return new ValidateResponse<ushort>(data);
      }
      // The check order decides which message the user sees: unknown number, read-only,
      // not-datalink-in, datalink-to-datalink, then the parent's own validation.
      IDsiParameterItem parameter;
      if (!Parameter.Owner.Parameters.TryGetValue(data, out parameter)) {
        return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error_Illegal, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Resources.DLBadParError_Message, data))));
      }
      if (IsToDriveDatalink && parameter.Descriptor.ReadOnly) {
        return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error_Illegal, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Resources.DLROParError_Message1, data, parameter.Name))));
      }
      if (IsToDriveDatalink && parameter.Descriptor.NotDatalinkIn) {
        return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error_Illegal, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Resources.DLNDLIParError_Message, data, parameter.Name))));
      }
      // Applies to both datalink directions, matching the exclusion in GetLegalValues.
      if (m_owner.DatalinkParameters.Contains(data)) {
        return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error_Illegal, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Resources.DlToDlError_Message, parameter.Name))));
      }
      // The last check is the parent parameter's own validation. Unlike GetLegalValues, it applies
      // to every number and hidden parameters are not rejected.
      var result = Parameter.InternalValue.Validate(new DsiInternalValue(data, Parameter.Descriptor.ParameterType)).ResultInfo;
      if (!result.IsSuccess) return new ValidateResponse<ushort>(result);
      return new ValidateResponse<ushort>(data);
    }
    #endregion
  }
}
