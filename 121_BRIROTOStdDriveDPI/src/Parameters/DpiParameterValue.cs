namespace BRIROTO.StdDrive.DPI.Parameters
{
  internal class DpiParameterValue : BRIROTO.StdDrive.DPI.BasicParameters.DpiBasicParameterValue
  {
    public DpiParameterValue(BRIROTO.StdDrive.DPI.BasicParameters.IDpiBasicInternalParItem item, bool isInternal)
      : base(item, isInternal)
    {
    }

    /// <summary>
    /// Returns null unless the owning parameter is a config parameter and this value is internal.
    /// Otherwise it returns a one-entry config set with this parameter's number.
    /// </summary>
    public override object SaveValueAsConfigData(BRIROTO.BasicObjects.KindredData d)
    {
      // The cast assumes the caller passes KindredData of DpiParameterData. Any other type throws
      // InvalidCastException.
      var data = ((BRIROTO.BasicObjects.KindredData<BasicParameters.DpiParameterData>)d);

      // We can only save config data if this is a config file and it's an internal parameter.  Otherwise
      // we have nothing to save...
      if (!(this.m_owner.IsConfigParameter && this.m_IsInternal))
        return null;

      DpiParameterConfigData parConfigData = new DpiParameterConfigData
      {
        Parameters = new System.Collections.Generic.Dictionary<ushort, DpiParameterInstanceConfigData>
        {
          {
            this.Owner.Number, 
            new DpiParameterInstanceConfigData
            {
              Value = data.Value_Data.GetUIntToWrite()
            }
          }
        }
      };
      // The owner's owner is cast to IModuleData before the MELVIZA data is updated.
      parConfigData.UpdateMelvizaData(Owner.Owner, true);
      // Return the data...
      return parConfigData;
    }
  }
}
