/*
 * Provides the base for a drive's communication I/O configuration, where derived classes supply
 * the tag lists sent to and received from the controller. Initialization first checks the device's
 * last-read support bits. In boot mode it returns success without touching parameters. Otherwise
 * it binds the owner's parameter class and reads the XML node, which must define a fault action.
 * Host is looked up from the node's primary module each time it is read, not stored.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.DataModel.Storage;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.ConfigDataModel.CommIo;
using BRIROTO.DataModel.AddIns.CustomGuiControl;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.AddIns.CustomGuiControl.DefaultScreens;
using BRIROTO.Comm;
using BRIROTO.ConfigDataModel.Q_and_A;
using BRIROTO.Comm.Message;
using BRIROTO.ConfigDataModel.HostConfig;
using BRIROTO.ConfigDataModel.DeviceLogix.Cip;
using BRIROTO.DeviceLogix.Programming;
using BRIROTO.ConfigDataModel.Parameters.Enms;
using BRIROTO.DeviceLogix.ConfigDataModel;
using BRIROTO.DeviceLogix.Edds.Scripting;
using System.Xml.Serialization;
using BRIROTO.GUI.Utilities;
using System.Data.Common;
using System.Collections;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseComm.Cip;
using BRIROTO.ConfigDataModel.CommIo.Cip;
using BRIROTO.ConfigDataModel.HostConfig.Dpi;
using BRIROTO.Cip.Basic;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    abstract class DpiCommIoClass : DpiModuleData, IDpiCommIoClass
    {
        internal const string IDpiCommIoClassGuid = "B274191D-3CFB-4D89-BF92-73643047F2A9";

        public IDpiParameterClass Parameters { get; private set; }

        public DpiCommIoClass()
            : base(new Guid(IDpiCommIoClassGuid))
        {
        }

        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask,
            InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            //If we are in bootloader mode this class will not have access to parameters.  So just create
            //an object that will have nothing.
            KindredData<DpiProductSupportOptions> dpiProductSupport = DeviceInfo.SupportBits.LastRead;
            if (dpiProductSupport.Value_Data.IsBitSet(DpiProductSupportOptions.DeviceInBootMode))
            {
                // Parameters and FaultAction stay unset on this path, so members that use them
                // must expect null values for a device in boot mode.
                didInitializeFrom = InitializeFrom.None;
                return ResultInfo.GetSuccessResult();
            }

            Parameters = Owner.Data_GetValue<IDpiParameterClass>();

            ParseLoadNode(loadNode);

            // A load node without a FaultAction child makes initialization throw rather than
            // return a failed ResultInfo.
            if (FaultAction.IsNull())
                throw new Exception("Fault Action not defined in XML");

            didInitializeFrom = InitializeFrom.OfflineParameterValue;
            return ResultInfo.GetSuccessResult();
        }

        protected virtual void ParseLoadNode(XmlNode loadNode)
        {
            foreach(XmlNode node in loadNode.ChildNodes)
            {
                // If several FaultAction children exist, each one replaces the previous, so the
                // last one wins; children with other names are ignored here.
                if (node.Name == "FaultAction")
                {
                    FaultAction = new DpiCommIoFault(this, node);
                }
            }
        }

        #region IDpiCommIoClass Members

        public abstract IList<DpiCommIoTag> GetToControllerTags();

        public abstract IList<DpiCommIoTag> GetFromControllerTags();

        #endregion

        #region IModuleDataEx Members

        public bool CanCompare
        {
            get { return false; }
        }
        #endregion

        #region IDpiCommIoClass Members


        public XmlNode CustomXmlTag
        {
            get;
            set;
        }

        public IDpiCommIoFaultAction FaultAction { get; private set; }

        public IDpiHostIoClass Host
        {
            get 
            { 
                IDpiHostIoClass obj;
                // The try result is discarded, so the property returns whatever the lookup left in
                // obj when no host value is present.
                Node.PrimaryModule.Data_TryGetValue(out obj); 
                return obj; 
            }
        }

        #endregion
    }
}
