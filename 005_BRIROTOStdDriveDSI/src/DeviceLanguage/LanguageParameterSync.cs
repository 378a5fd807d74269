using System;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.DeviceLanguage
{
  using Properties;

  /// <summary>
  /// A class which manages the synchronization of a language-type-parameter that is not embedded in DsiTranslatableParameterItem.
  /// </summary>
  internal class LanguageParameterSync
  {
    DsiLanguageValue m_owner;
    IDsiParameterItem m_parameter;
    DirectUpdate m_update = new DirectUpdate();
    IDictionary<StdDrvLanguage, int> m_langToPar;
    IDictionary<int, StdDrvLanguage> m_parToLang;
    Response<StdDrvLanguage> m_callback;
    bool m_synchronizing;

    public LanguageParameterSync( DsiLanguageValue owner, IDsiParameterItem languageParameter, IDictionary<StdDrvLanguage, int> langToPar, Response<StdDrvLanguage> callback )
    {
      // Save relevant parameters..
      m_owner = owner;
      m_parameter = languageParameter;
      m_callback = callback;
      m_langToPar = langToPar;
      m_parToLang = new Dictionary<int, StdDrvLanguage>();
      foreach( var kvp in m_langToPar )
      {
        // Add throws if two languages share a parameter value, so langToPar must map each language
        // to a distinct value.
        m_parToLang.Add( kvp.Value, kvp.Key );
      }

      // With no parameter, nothing registers for updates and UpdateParameterForLanguage always
      // returns canceled.
      if( m_parameter.IsNull() ) { return; }

      // Register for update notifications of the parameter's raw value.
      m_update.CallbackData = CallbackData.TargetChanged;
      m_update.Items.Add( languageParameter.InternalValue );
      m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>( Parameter_Update );
    }

    // This method handles parameter value changes and invokes the UpdateLanguageForParameter:
    void Parameter_Update( object sender, EventArgs<DirectUpdateInfo> e )
    {
      if( e.Value.DataSource.RefEquals( m_parameter.InternalValue ) )
      {
        UpdateLanguageForParameter( (KindredData<DsiInternalValue>)e.Value.Data );
      }
    }


    public ResultInfo UpdateParameterForLanguage( KindredData<StdDrvLanguage> langValue )
    {
      if( m_parameter.IsNull() ) { return ResultInfo.GetCanceledResult(); }
      // Writing the parameter can raise Parameter_Update on the same thread; this flag stops the
      // echo from writing the language back, and the reverse.
      if( m_synchronizing ) { return ResultInfo.GetCanceledResult(); }
      m_synchronizing = true;
      try
      {
        // If the cached parameter value has newer information than the language value, then update what the languaguage WOULD be (if we were to update it).
        DateTime parameterTimestamp = m_parameter.InternalValue.LastRead.UtcTimeStamp;
        // Equal timestamps also cancel, so a language value read at the same moment as the
        // parameter never triggers a write.
        if( langValue.UtcTimeStamp <= parameterTimestamp ) { return ResultInfo.GetCanceledResult(); }

        int enumerationValue;
        if( m_owner.Owner.TransposeParameterValues )
        {
          // With transposed values the enum's numeric value is written directly and the lookup
          // table is ignored.
          enumerationValue = (int)langValue.Value_Data;
        }
        // Try to get the index for this language.. on fail, return error.
        else if( !m_langToPar.TryGetValue( langValue.Value_Data, out enumerationValue ) )
        {
          return new ResultInfo( new ResultInfoErrorText( Properties.Resources.IllegalLanguage, string.Empty ) );
        }

        // Send write-message to update the related parameter..
        ResponseMessage response = m_parameter.InternalValue.SynchronousWrite( new DsiInternalValue( enumerationValue, m_parameter.Descriptor.ParameterType ), MessagePriority.Low );
        return response.ResultInfo;
      }
      finally
      {
        m_synchronizing = false;
      }
    }
    ResultInfo UpdateLanguageForParameter( KindredData<DsiInternalValue> paramValue )
    {
      if( m_synchronizing ) { return ResultInfo.GetCanceledResult(); }
      m_synchronizing = true;
      try
      {
        // Check if the timestamp of the cached language value is newer than the data sent in this event (message).
        DateTime languageTimeStamp = m_owner.Owner.DeviceInfo.Language.LastRead.UtcTimeStamp;
        // A MinValue timestamp means the language was never read, so any parameter value is
        // accepted then.
        if( paramValue.UtcTimeStamp <= languageTimeStamp && languageTimeStamp != DateTime.MinValue ) { return ResultInfo.GetCanceledResult(); }

        // Try to parse the message to a according language.. On fail:
        StdDrvLanguage languageValue;
        if( m_owner.Owner.TransposeParameterValues )
        {
          // The cast through byte keeps only the low eight bits; a parameter value of 258 becomes
          // language 2.
          languageValue = (StdDrvLanguage)(byte)paramValue.Value_Data.Value;
        }
        else if( !m_parToLang.TryGetValue( paramValue.Value_Data.Value, out languageValue ) )
        {
          // The device returned a value without a matching language:
          ( m_owner.Owner.DeviceInfo.Language as DsiLanguageRead ).SetLastRead_FireEvent(0, paramValue.UtcTimeStamp );
          return new ResultInfo( new ResultInfoErrorText( Properties.Resources.IllegalLanguage, string.Empty ) );
        }

        // Signal success
        m_callback( new ResponseMessage<StdDrvLanguage>( languageValue, paramValue.UtcTimeStamp ) );
        return ResultInfo.GetSuccessResult();
      }
      finally
      {
        m_synchronizing = false;
      }
    } 
  }

}
