using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.DeviceLanguage
{
    //-------------------------------------------------------------------------------
    /// <summary>
    /// Implementation of IDsiDeviceLanguageClass class
    /// </summary>
    //-------------------------------------------------------------------------------
    class DsiDeviceLanguageClass : DsiModuleData, IDsiDeviceLanguageClass
    {
        /// <summary>
        /// Set to true by the mere presence of a TransposeParameterValues node; its content is
        /// ignored and it is never reset to false.
        /// </summary>
        public bool TransposeParameterValues { get; private set; }
        internal const string IDsiDeviceLanguageGuid = "56D4ECDB-C73D-493F-9946-0B0F834E4938";
        private static ILog logger = LogManager.GetLogger(typeof(DsiDeviceLanguageClass));

        private DsiLanguageValue m_language;

        //-------------------------------------------------------------------------------
        /// <summary>
        /// Constructor for the DsiDeviceLanguageClass class
        /// </summary>
        //-------------------------------------------------------------------------------
        public DsiDeviceLanguageClass()
            : base(new Guid(IDsiDeviceLanguageGuid))
        {
        }

        #region Implementation
        //-------------------------------------------------------------------------------
        /// <summary>
        /// Loads the info of the module from a database. Creates the information from the
        /// available data. The module id and type will have been loaded before this method
        /// executes, so they can be checked directly here.
        /// </summary>
        /// <param name="loadObject">The MelvizaModuleDataStore derived object that was
        /// saved to the DataModel (or database) containing data that is specific to the
        /// module object type.</param>
        /// <param name="loadNode">The XmlNode containing the information that was saved
        /// to intialize the object.</param>
        /// <param name="progressTask">The task to use to display progress</param>
        /// <param name="canInitializeFrom">The methods which are possible ways of initializing this object</param>
        /// <param name="didInitializeFrom">The method which was actually used to initialize this object.
        /// <c>NothingIsSet</c> can be used to indicate that this module chooses not to do
        /// any initialization. The selector then would not ever succeed in initializing
        /// the object.</param>
        /// <returns><see cref="ResultInfo"/> that indicates success or failure of the operation.</returns>
        //-------------------------------------------------------------------------------
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask,
            InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.Nothing;
            // Created before the boot mode check, so Language is never null after initialization,
            // even in boot mode.
            m_language = new DsiLanguageValue(this);

            // Cannot initialize these settings in Boot Mode
            if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode))
                return ResultInfo.GetSuccessResult();

            // only some of these values are available depending on the device type.
            // So we have to check and see which nodes are present.
            bool supported;
            // Node order matters only in that all nodes are read before Initialize below runs.
            foreach (XmlNode node in loadNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "LanguageParameter":
                        m_language.SetParameter(node);
                        break;
                    case "StdDrvLanguage":
                        m_language.AddAvailableLanguage(node);
                        break;
                    case "Supported":
                        // An unparsable Supported value is skipped and IsSupported keeps its
                        // previous value, false by default.
                        if (!bool.TryParse(node.InnerText, out supported))
                            continue;
                        IsSupported = supported;
                        break;
                    case "TransposeParameterValues":                        
                        TransposeParameterValues = true;
                        break;
                }
            }

            // Must run after the loop, since it needs the parameter and the supported flag read
            // from the nodes.
            m_language.Initialize();

            // Unlike the datalink class, didInitializeFrom is left as Nothing here even on
            // success.
            return ResultInfo.GetSuccessResult();
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// Clones the specific implementation of this class.
        /// </summary>
        /// <returns>A copy of the object.</returns>
        /// <remarks>The duplication DOES NOT involved duplication of any <see cref="IModuleData"/>
        /// that are "owned" by the object.</remarks>
        //-------------------------------------------------------------------------------
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiDeviceLanguageClass();
        }
        #endregion Implementation
        #region ImplInterface

        #region IDsiDeviceLanguageClass Members
        //-------------------------------------------------------------------------------
        /// <summary>
        /// Gets whether the DSI setup supports a language or not
        /// </summary>
        //-------------------------------------------------------------------------------
        public bool IsSupported
        {
            get;
            private set;
        }

        //-------------------------------------------------------------------------------
        /// <summary>
        /// The language value on the device
        /// </summary>
        //-------------------------------------------------------------------------------
        public IDsiLanguageValue Language
        {
            get { return m_language; }
        }
        #endregion
        #endregion
    }
}
