namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Element and attribute names of the device database XML (DataAndMetadataRes.SuperTDB).
    /// </summary>
    public static class MetaDataXMLConstants
    {
        public const string BaseProdType = "BaseProdType";
        public const string CatalogID = "CatalogID";
        public const string ControlOSMin = "ControlOSMin";
        public const string Controller = "Controller";
        public const string Controllers = "Controllers";
        public const string CustomFields = "CustomFields";
        public const string FWOSVersion = "FWOSVersion";
        public const string HSCPlugInSupport = "HSCPlugInSupport";
        public const string IOModule = "IOModule";
        public const string MaxLCDVar = "MaxLCDVar";
        public const string MaxUserDataMem = "MaxUserDataMem";
        public const string MaxUsrMem = "MaxUsrMem";
        public const string ModuleID = "ModuleID";
        public const string ModuleName = "ModuleName";
        public const string ModuleRev = "ModuleRev";
        public const string ModuleType = "ModuleType";
        public const string NumEII = "NumEII";
        public const string NumEIICfg = "NumEIICfg";
        public const string NumEmEth = "NumEmEth";
        public const string NumEmIn = "NumEmIn";
        public const string NumEmOut = "NumEmOut";
        public const string NumEmSer = "NumEmSer";
        public const string NumFilGp = "NumFilGp";
        public const string NumHSC = "NumHSC";
        public const string NumInputChan = "NumInputChan";
        public const string NumLatGp = "NumLatGp";
        public const string NumNEO = "NumNEO";
        public const string NumOutputChan = "NumOutputChan";
        public const string NumPTO = "NumPTO";
        public const string NumSTI = "NumSTI";
        public const string NumUPM = "NumUPM";
        public const string ProdCode = "ProdCode";
        public const string ProductCode = "ProductCode";
        public const string ProductType = "ProductType";
        public const string RawTDB = "RawTDB";
        public const string Series = "Series";
        public const string TDBVersion = "TDBVersion";
        public const string TargetName = "TargetName";
        public const string TemplateFile = "TemplateFile";
        public const string TotalInt = "TotalInt";
        public const string UISupport = "UISupport";
        public const string UPModule = "UPModule";
        public const string UPModules = "UPModules";
        public const string UniqueKey = "UniqueKey";
        public const string VendorID = "VendorID";
    }
}
