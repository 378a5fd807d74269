/*
 * Models CIP configuration objects that are read from and written to a controller. Each object
 * maps action GUIDs to handlers, and those handlers pass the verb and an object to
 * CIPConnectionWrapper.ExecuteAction. ActionToServiceConversion turns a verb into CIP service
 * requests. Reply-bearing requests route their data to FromPacket, and outgoing packets are built
 * from the object's own properties. CIPFile adds upload and download as two-step service
 * sequences. Get and Upload fill a freshly created instance of the same type and store it through
 * DeviceInfo.Instance.SetObject, leaving the original untouched.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Base for every CIP object: it holds the class code, instance and version, and owns the
    /// per-object table of action handlers. Serializable so DeepCopy can round-trip it through a
    /// BinaryFormatter.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public abstract class CIPObject : ICIPConfigObject
    {
        /// <summary>The class instance (0), which class-level requests address.</summary>
        protected const ushort defaultInstance = 0;

        /// <summary>
        /// One logger for the type, used by PerformGet and by the packet parse helpers when a field
        /// runs past the buffer.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

       #region Public Properties

      /// <summary>
      /// Handlers are keyed by action GUID; the constructor fills it and derived constructors such
      /// as CIPFile's add more, so a derived type adding a GUID already present would make
      /// Dictionary.Add throw.
      /// </summary>
      public Dictionary<Guid, _PerformAction> ActionDictionary { get
            {
                return actionDict_;
            }
        }

        #region Protected /Private Properties
        private Dictionary<Guid, _PerformAction> actionDict_ = new Dictionary<Guid, _PerformAction>();
        /// <summary>
        /// Shared across all CIPObject instances; each constructor takes the current value and
        /// increments it, so objects receive 0, 1, 2… in creation order.
        /// </summary>
        private static int s_instanceCounter_ = 0;
        private int instanceCounter_;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Registers the Get, Set and Apply handlers after setting identity and default version
        /// 0.1, so every derived object supports those three verbs before its own constructor adds
        /// any more.
        /// </summary>
        protected CIPObject(ushort classCode, ushort instance)
        {

            instanceCounter_ = s_instanceCounter_++;
            ClassCode = classCode;
            Instance = instance;

            //Set up the default version information
            MajorVer = 0x00;
            MinorVer = 0x01;

            // Populate the action dictionary.
            ActionDictionary.Add(SuperTDBConstants.GUID_Get, action => { var deviceInfo = PerformGet(action) as ICIPConfigObject; DeviceInfo.Instance.SetObject(deviceInfo); });
            ActionDictionary.Add(SuperTDBConstants.GUID_Set, PerformSet);
            ActionDictionary.Add(SuperTDBConstants.GUID_Apply, action => CIPConnectionWrapper.ExecuteAction(action.Verb, this));
        }
        #endregion

        #region Public Interface Methods
        /// <summary>
        /// Derived types are expected to override this; the base throws NotImplementedException.
        /// </summary>
        public virtual Guid GetGuid()
        {
            throw new NotImplementedException();
        }

        public virtual Guid GetCategory()
        {
            // Returns the all-zero Guid unless overridden.
            return new Guid();
        }

        public virtual CIPTypeInfo GetTypeInfo()
        {
            // Type info is just the class code and instance.
            return new CIPTypeInfo(this.ClassCode, this.Instance);
        }

        public virtual string GetDescription()
        {
            return this.GetType().Name;
        }

        public virtual void Initialize(ICIPGui cipGui)
        {
        }

        public virtual void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e)
        {
        }

        public virtual IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            return null;
        }

        // There is a possibility that during deserialization, a CIP object can be more than
        // one object(so one object with multiple, different instances within it). Subsequent gets could change the object.
        // This is always the case for CIP Files, as for CIP PGM 7 instance corresponds to the PGM.         
        public virtual ICIPObject DeepCopy()
        {
            // The whole object graph is serialized, so every field reachable from a derived type
            // must be serializable too. Event subscribers are skipped because ObjectDownloaded's
            // backing field is NonSerialized.
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binFormatter = new BinaryFormatter();
            binFormatter.Serialize(memStream, this);
            // Rewinds to the start so Deserialize reads the bytes just written.
            memStream.Seek(0, SeekOrigin.Begin);
            return binFormatter.Deserialize(memStream) as ICIPObject;
        }


        /// <summary>
        /// Maps a verb to the service commands that carry it out. Get yields one GetAttributesAll
        /// whose reply goes to FromPacket. Apply yields one Apply request. Any other verb yields an
        /// empty list.
        /// </summary>
        public virtual List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            List<ICIPServiceCommand> serviceCmdList = new List<ICIPServiceCommand>();

            if (action == SuperTDBConstants.GUID_Get)
            {
                // FromPacket throws unless the derived type overrides it, so a Get on such an
                // object fails when the reply arrives.
                serviceCmdList.Add(GetAttributesAll(Instance, FromPacket));
            }
            else if (action == SuperTDBConstants.GUID_Apply)
            {
                serviceCmdList.Add(Apply(Instance));
            }

            return serviceCmdList;
        }

        public void OnDownloaded()
        {
            // Copying the delegate to a local before the null check means an unsubscribe between
            // check and call cannot leave a null to invoke.
            EventHandler<EventArgs> downloadedEvent = ObjectDownloaded;
            if (downloadedEvent != null)
            {
                downloadedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handlers are not serialized, so a DeepCopy or other deserialized copy starts with no
        /// subscribers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<EventArgs> ObjectDownloaded;

        public virtual ushort CIPClass()
        {
            return ClassCode;
        }

        public virtual ushort CIPInstance()
        {
            return Instance;
        }

        public virtual bool IsCIPFile()
        {
            return false;
        }

        public virtual uint CIPFileSize()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Equals compares this value, so a derived type that overrides it changes which objects
        /// compare equal.
        /// </summary>
        public virtual ushort CIPVersion()
        {
            return 0x0001;
        }
        #endregion


        #region Public Member Interface
        /// <summary>
        /// Shown read-only and in hex in a PropertyGrid; the attributes only affect display, and
        /// the setter remains public.
        /// </summary>
        [Category("CIP Object"), TypeConverter(typeof(HexTypeConverter)), ReadOnly(true)]
        public ushort ClassCode { get; set; }

        [Category("CIP Object"), TypeConverter(typeof(HexTypeConverter)), ReadOnly(true)]
        public virtual ushort Instance { get; set; }

        [TypeConverter(typeof(HexTypeConverter)), Category("CIP Object"), ReadOnly(true)]
        public byte MajorVer { get; set; }

        [TypeConverter(typeof(HexTypeConverter)), ReadOnly(true), Category("CIP Object")]
        public byte MinorVer { get; set; }
        #endregion

        #region Member Interface Actions
        /// <summary>
        /// Pairs each registered action GUID with the name SuperTDB returns for it; keys come
        /// straight from ActionDictionary, so ToDictionary sees no duplicate keys.
        /// </summary>
        public virtual Dictionary<Guid, string> GetActionList()
        {
            Dictionary<Guid, string> dictionary = new Dictionary<Guid, string>();
            IEnumerable<KeyValuePair<Guid, string>> result = ActionDictionary.Select(entry => new KeyValuePair<Guid, string>(entry.Key, SuperTDB.Instance.GetActionNameFromGuid(entry.Key)));

            return result.ToDictionary(vp => vp.Key, vp => vp.Value);
        }

        public virtual IConfigAction CreateAction(Guid verb, CCWProxy proxy)
        {
            return new ConfigAction(verb, proxy, this);
        }

        /// <summary>
        /// Indexing throws KeyNotFoundException for a verb with no registered handler; the null
        /// check only covers a key registered with a null delegate.
        /// </summary>
        public void PerformAction(IConfigAction action)
        {
            var aaction = ActionDictionary[action.Verb];
            if(aaction != null)
            {
                aaction(action);
            }
        }

        public delegate void _PerformAction(IConfigAction action);


        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on the concrete type,
        /// which CIPObject's own protected constructor does not provide; without one this throws
        /// MissingMethodException.
        /// </summary>
        public object PerformGet(IConfigAction action)
            {
            Type objectType = this.GetType();
            object newObject = Activator.CreateInstance(objectType);
            ICIPConfigObject cipConfigObjectCopy = newObject as ICIPConfigObject;
            // The fresh copy, not this object, receives the values read from the device, so the
            // original keeps its prior state for the optional comparison below.
            CIPConnectionWrapper.ExecuteAction(action.Verb, cipConfigObjectCopy);

            if (action.CCWProxy.Compare)
            {
                // Uses the overridden Equals, so "equal" means matching version, class and
                // instance (plus major version for files), not matching attribute data.
                bool objectsEqual = cipConfigObjectCopy.Equals(this);
                logger_.InfoFormat("Get compare: Objects are {0}.", (objectsEqual ? "equal" : "different"));
            }

            return newObject;
        }

        /// <summary>
        /// Writes this object's values, then applies them in a second call only when the proxy asks
        /// for auto-apply; otherwise the caller must issue Apply separately.
        /// </summary>
        public void PerformSet(IConfigAction action)
        {

            CIPConnectionWrapper.ExecuteAction(action.Verb, this);
            if (action.CCWProxy.AutoApply)
            {
                CIPConnectionWrapper.ExecuteAction(SuperTDBConstants.GUID_Apply, this);
            }
        }
        #endregion

        #region CIP XML Conversion Member Interface
        public ICIPServiceCommand GetAttributeSingle(
            ushort instance,
            ushort attribute,
            ResponseCallback responseCallback)
        {
            // Builds a request carrying the object's class code and the given instance and
            // attribute; no payload is sent, and the reply goes to responseCallback.
            return new CIPServiceRequestWithReply(
                "GetAttributeSingle",
                (byte)eCommonCIPServices.GetAttributeSingle,
                this.ClassCode,
                instance,
                attribute,
                null,
                responseCallback);
        }

        public ICIPServiceCommand GetAttributesAll(ushort instance, ResponseCallback responseCallback)
        {
            // Attribute 65535 is passed as the attribute slot for the all-attributes service, the
            // same value Apply and the file services use.
            return new CIPServiceRequestWithReply(
                "GetAttributesAll",
                (byte)eCommonCIPServices.GetAttributes_All,
                this.ClassCode,
                instance,
                65535,
                null,
                responseCallback);
        }

        /// <summary>
        /// Set requests expect no reply, so no callback is attached.
        /// </summary>
        public ICIPServiceCommand SetAttributeSingle(ushort instance, ushort attribute, byte[] data)
        {
            CIPServiceRequestNoReply cipSetAttributeSingleCommand = new CIPServiceRequestNoReply(
                "SetAttributeSingle",
                (byte)eCommonCIPServices.SetAttributeSingle,
                this.ClassCode,
                instance,
                attribute,
                data);
            return cipSetAttributeSingleCommand;
        }

        public ICIPServiceCommand Apply(ushort instance)
        {
            CIPServiceRequestNoReply cipApplyCMD = new CIPServiceRequestNoReply(
                "Apply",
                (byte)eCommonCIPServices.ApplyAttributes,
                this.ClassCode,
                instance,
                65535,
                null);

            return cipApplyCMD;
        }

        /// <summary>
        /// Request type with no reply callback; the base receives null for it.
        /// </summary>
        public class CIPServiceRequestNoReply : CIPServiceCommandBase
        {
            public CIPServiceRequestNoReply(
                string serviceName,
                byte serviceCode,
                ushort classCode,
                ushort instance,
                ushort attribute,
                byte[] dataToSend)
                : base(serviceName, serviceCode, classCode, instance, attribute, dataToSend, null)
            {
            }
        }

        /// <summary>
        /// Request type that can carry a reply callback; whether a reply is awaited depends on that
        /// callback being non-null.
        /// </summary>
        public class CIPServiceRequestWithReply : CIPServiceCommandBase
        {

            public CIPServiceRequestWithReply(
                string serviceName,
                byte serviceCode,
                ushort classCode,
                ushort instance,
                ushort attribute,
                byte[] dataToSend,
                ResponseCallback responseCallback)
                :
                base(serviceName, serviceCode, classCode, instance, attribute, dataToSend, responseCallback)
            {
            }

            /// <summary>
            /// A null callback means no response is processed, even though the type is the
            /// reply-capable one.
            /// </summary>
            public override bool IsResponseNeeded()
            {
                return responseCallback_ != null;
            }
        }

        #region Get Configuration

        /// <summary>
        /// Should be overridden in the derived class to perform custom packet parsing; an object that
        /// reads no packet throws.
        /// </summary>
        /// <param name="cmd">ScanResponse command</param>
        /// <param name="data">Packet data</param>
        public virtual void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Reached for any Get or UploadTransfer reply on a type that does not override it.
            throw new NotSupportedException(GetType().Name + " reads no packet.");
        }
        #endregion

        #region Set Configuration

        /// <summary>
        /// Should be overridden in the derived class to create a packet construct; an object that is
        /// only read, or written attribute by attribute, builds no packet and throws.
        /// </summary>
        /// <param name="cmd">ServiceCommand used to determine the packet construct</param>
        /// <returns>Packet data</returns>
        public virtual byte[] ToPacket(ICIPServiceCommand cmd)
        {
            // No shown service in this file calls ToPacket; derived types that write whole packets
            // override it.
            throw new NotSupportedException(GetType().Name + " builds no packet.");
        }
        #endregion
        #endregion

        #region Object Copy Methods

        /// <summary>
        /// Method to check the values of the two objects CIP version
        /// </summary>
        /// <param name="obj">Comparison Object</param>
        /// <returns>Returns the results of comparison of two objects</returns>
        public override bool Equals(object obj)
        {
            // Same-reference shortcut avoids the field comparisons.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            bool eq = false;

            if (obj != null)
            {
                // Any CIPObject subclass qualifies, so objects of different concrete types compare
                // equal when version, class and instance all match.
                CIPObject co = obj as CIPObject;
                if (co != null)
                {
                    eq = (co.CIPVersion() == this.CIPVersion());
                    eq &= (co.CIPClass() == this.CIPClass());
                    eq &= (co.CIPInstance() == this.CIPInstance());
                }
            }

            return eq;
        }

        /// <summary>
        /// Return the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Object Copy Methods End

        #region Parser helper methods
        /// <summary>
        /// Checks the field fits before calling the parser. For example, a 10-byte buffer with
        /// offset 8 and length 4 gives 12 &gt; 10, so it logs the object, sizes and field name,
        /// then throws IndexOutOfRangeException.
        /// </summary>
        protected static T ParseItem<T>(byte[] data, int offset, int length, Func<byte[], int, int, T> parser, ICIPObject obj, string fieldName)
        {
            if (offset + length > data.Length)
            {
                logger_.InfoFormat("{0} packet parse error - packet length: {1:d}, field offset, length: {2:d}, {3:d}, field name: {4}.", obj.ToString(), data.Length, offset, length, fieldName);
                throw new IndexOutOfRangeException();
            }
            return parser(data, offset, length);
        }
        /// <summary>
        /// Reads a length-prefixed UTF-16 string. The 2-byte prefix counts characters, so the
        /// contents span length*2 bytes: a prefix of 3 reads 6 bytes starting at offset+2.
        /// </summary>
        protected static string ParseString2(byte[] data, int offset, ICIPObject obj, string fieldName)
        {
            string retVal;
            // BitConverter reads in the platform's byte order, little-endian on x86/x64.
            ushort length = ParseItem(data, offset, 2, (array, index, size) => BitConverter.ToUInt16(array, index), obj, String.Format("{0}.Length", fieldName));
            retVal = ParseItem(data, offset + 2, length*2, (array, index, count) => Encoding.Unicode.GetString(array, index, count), obj, String.Format("{0}.Contents", fieldName));
           return retVal;
        }
        #endregion
    }

    /// <summary>
    /// A CIP object that lives in the File class and adds upload and download on top of the base
    /// Get/Set/Apply verbs.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public abstract class CIPFile : CIPObject
    {
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructors
        /// <summary>
        /// The class code is fixed to the File class; the instance passed in selects which file.
        /// InstanceFormat defaults to the integer format.
        /// </summary>
        public CIPFile(ushort fileInstance, uint fileSize) :
        base((ushort)eCIPClass.File, fileInstance)
        {
            ActionDictionary.Add(SuperTDBConstants.GUID_Upload, this.PerformUpload);
            ActionDictionary.Add(SuperTDBConstants.GUID_Download, this.PerformDownload);
            FileSize = fileSize;
            InstanceFormat = (UInt16)(eFileInstanceFormat.Integer);

        }
        #endregion

        #region Public properties
        [TypeConverter(typeof(HexTypeConverter)), Category("CIP Object"), ReadOnly(true)]
        public uint FileSize { get; set; }

        [TypeConverter(typeof(HexTypeConverter)), Category("CIP Object"), ReadOnly(true)]
        public ushort InstanceFormat { get; set; }
        #endregion

        #region Action performers

        /// <summary>
        /// Works on action.CIPObject rather than this. A fresh instance of that type receives the
        /// uploaded data through UploadTransfer's FromPacket callback and is stored in DeviceInfo.
        /// Objects whose IsCIPFile returns false are ignored.
        /// </summary>
        private void PerformUpload(IConfigAction action)
        {
            CCWProxy proxy = action.CCWProxy;
            ICIPConfigObject cipConfigObject = action.CIPObject as ICIPConfigObject;

            if (cipConfigObject.IsCIPFile())
            {
                Type objectType = cipConfigObject.GetType();
                object newObject = Activator.CreateInstance(objectType);
                ICIPConfigObject cipConfigObjectCopy = newObject as ICIPConfigObject;
                CIPConnectionWrapper.ExecuteAction(action.Verb, cipConfigObjectCopy);

                if (proxy.Compare)
                {
                    bool objectsEqual = cipConfigObjectCopy.Equals(cipConfigObject);

                    logger_.InfoFormat("Upload compare: Objects are {0}.", (objectsEqual ? "equal" : "different"));
                }

                DeviceInfo.Instance.SetObject(cipConfigObjectCopy);

            }
        }

        /// <summary>
        /// Sends the action's object itself, so the packet built by InitiateDownload reflects its
        /// current FileSize, InstanceFormat and version.
        /// </summary>
        private void PerformDownload(IConfigAction action)
        {
            CCWProxy proxy = action.CCWProxy;
            ICIPConfigObject cipConfigObject = action.CIPObject as ICIPConfigObject;


            if ( cipConfigObject.IsCIPFile() )
	        {
                CIPConnectionWrapper.ExecuteAction(action.Verb, cipConfigObject);
	        }
        }
        #endregion

        #region CIPObject overrides

        public override bool IsCIPFile()
        {
            return true;
        }

        public override uint CIPFileSize()
        {
            return this.FileSize;
        }

        /// <summary>
        /// Convert actions to services
        /// </summary>
        /// <param name="action">Action to be converted to service</param>
        /// <returns>List of services which are required to complete the action.</returns>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            // Upload and Download each expand to an initiate request followed by a transfer
            // request, in that order; every other verb falls back to the base mapping for Get and
            // Apply.
            List<ICIPServiceCommand> serviceCmdList = new List<ICIPServiceCommand>();

            if (action == SuperTDBConstants.GUID_Upload)
            {
                serviceCmdList.Add(InitiateUpload());
                serviceCmdList.Add(UploadTransfer());
            }
            else if (action == SuperTDBConstants.GUID_Download)
            {
                serviceCmdList.Add(InitiateDownload());
                serviceCmdList.Add(DownloadTransfer());
            }
            else
            {
                return base.ActionToServiceConversion(action);
            }
            return serviceCmdList;
        }

        #endregion

        #region Member Interface Methods

        /// <summary>
        /// Carries the fixed one-byte payload from CIPInitiateUploadCommand and expects no reply.
        /// </summary>
        public ICIPServiceCommand InitiateUpload()
        {
            CIPServiceRequestNoReply cipInitiateUploadCmd = new CIPServiceRequestNoReply(
                "InitiateUpload",
                (byte)eCIPServices.InitiateUpload,
                this.ClassCode,
                this.Instance,
                65535,
                CIPInitiateUploadCommand());

            return cipInitiateUploadCmd;
        }

        public ICIPServiceCommand InitiateDownload()
        {
            CIPServiceRequestNoReply cipInitiateDownloadCmd = new CIPServiceRequestNoReply(
                "InitiateDownload",
                (byte)eCIPServices.InitiateDownload,
                this.ClassCode,
                this.Instance,
                65535,
                CIPInitiateDownloadCommand(this.FileSize, this.InstanceFormat, this.MajorVer, this.MinorVer));

            return cipInitiateDownloadCmd;
        }

        /// <summary>
        /// The only file request that expects a reply; it routes the data to this object's
        /// FromPacket.
        /// </summary>
        public ICIPServiceCommand UploadTransfer()
        {
            CIPServiceRequestWithReply cipUploadTransferCmd = new CIPServiceRequestWithReply(
                "UploadTransfer",
                (byte)eCIPServices.UploadTransfer,
                this.ClassCode,
                this.Instance,
                65535,
                CIPUploadTransferCommand(),
                new ResponseCallback(FromPacket));

            return cipUploadTransferCmd;
        }

        /// <summary>
        /// Sends no payload.
        /// </summary>
        public ICIPServiceCommand DownloadTransfer()
        {
            CIPServiceRequestNoReply cipDownloadTransferCmd = new CIPServiceRequestNoReply(
                "DownloadTransfer",
                (byte)eCIPServices.DownloadTransfer,
                this.ClassCode,
                this.Instance,
                65535,
                null);

            return cipDownloadTransferCmd;
        }

        private static byte[] CIPInitiateUploadCommand()
        {
             byte[] cipPacket = 
             {
                0x80, 
             };

             return cipPacket;
        }

        private static byte[] CIPUploadTransferCommand()
        {
            byte[] cipPacket =
            {
               0x00,
            };

            return cipPacket;
        }

        /// <summary>
        /// Builds a 10-byte payload: file size (4 bytes), instance format (2 bytes), major and
        /// minor version, the Locked value, and a trailing zero. BitConverter uses the platform
        /// byte order, so on little-endian hosts a fileSize of 0x1234 gives 34 12 00 00.
        /// </summary>
        private static byte[] CIPInitiateDownloadCommand(uint fileSize, UInt16 instanceFormat, byte MajorVer, byte MinorVer)
        {
            byte[] fileSizeBytes = BitConverter.GetBytes(fileSize);
            byte[] instanceFormatBytes = BitConverter.GetBytes( instanceFormat );


            byte[] cipPacket = 
            {
              fileSizeBytes[0],
              fileSizeBytes[1],
              fileSizeBytes[2],
              fileSizeBytes[3],
              instanceFormatBytes[0],
              instanceFormatBytes[1],
              MajorVer,
              MinorVer,
              (byte)eFileLock.Locked,
              0x00
            };

            return cipPacket;
        }

        /// <summary>
        /// Method to check the values of the two objects CIP version
        /// </summary>
        /// <param name="obj">Comparison Object</param>
        /// <returns>Returns the results of comparison of two objects</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            bool eq = false;
            // Files must first pass the base version, class and instance comparison; the object
            // must then also be a CIPFile with the same major version.
            if (base.Equals(obj))
            {
                CIPFile cf = obj as CIPFile;
                if (cf != null)
                {
                    eq = (cf.MajorVer == this.MajorVer);
                }
            }
            return eq;
        }

        /// <summary>
        /// Return the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

    }
}



#pragma warning restore 1591
