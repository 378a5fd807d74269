/*
 * Holds one DLGRCP configuration object and does three jobs with it: it loads and saves it as XML,
 * it builds the binary download file from it, and it reports variable-name changes. Assigning
 * DataConfig moves the collection-change handlers from the old object to the new one. The handlers
 * watch the set list and each set's variable list, and turn their changes into
 * VariableReferenceChanged events. WriteVAFile lays out the configuration as a header, an offset
 * table, set records and variable records, and can append two CRCs and write the bytes to
 * DownloadFile. Subclasses supply the file names and the VA file version bytes, and must set those
 * bytes before calling WriteVAFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.RunModeDownload.VariableMarker;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    public abstract class DLGRCP_Manager : IVariableConsumer, IFeatureConfigFileManager, IDisposable
    {
        #region Constants

        private const string DOWNLOAD_FOLDER_NAME = "To Download";
        /// <summary>
        /// Size of the file header: set count, a spare byte, and the major and minor version bytes.
        /// </summary>
        private const int DATALOG_FILE_HEADER_SIZE = 4;
        /// <summary>
        /// Size of each set record: ID, variable count, separator and a spare byte.
        /// </summary>
        private const int DATALOGSET_HEADER_SIZE = 4;
        /// <summary>
        /// Size of the final offset-table entry, which holds the total length of the data before
        /// the CRCs.
        /// </summary>
        private const int OFFSET_ADDRESS_SIZE = 2;
        /// <summary>
        /// Size of each variable record: data type byte, size byte and a 16-bit virtual address.
        /// </summary>
        private const int DATALOGVARVA_SIZE = 4;
        /// <summary>
        /// The resource CRC is a uint appended after the data that the final offset covers.
        /// </summary>
        private const int RESOURCE_CRC_SIZE = 4;
        /// <summary>
        /// The file CRC is a UInt16 appended last, after the resource CRC.
        /// </summary>
        private const int FILE_CRC_SIZE = 2;

        #endregion

        #region Fields

        private static CCWLogger logger;
        private bool m_Disposed;
        /// <summary>
        /// When true, SaveToXMLFile, and so ExportConfiguration, returns true without writing
        /// anything.
        /// </summary>
        private bool m_SkipSaveToFileDuringExport;
        protected DeviceInfo DeviceInfoInstance;
        protected ICRCModules CRCModulesInstance;
        protected ICCWShellUtilities CCWShellUtilities;
        private DLGRCP_Config _dlgRcp_Config;
        private string m_ProductFamily;
        /// <summary>
        /// WriteVAFile replaces this on each call, so after a call it holds the bytes of the latest
        /// build.
        /// </summary>
        public OptimusWriter writer;
        /// <summary>
        /// While null, DownloadFile derives the path from the project path on every read.
        /// </summary>
        private string m_DownloadPath;
        /// <summary>
        /// While null, XMLConfigFile derives the path from the project path on every read.
        /// </summary>
        private string m_ConfigFilePath;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor used to create product manager
        /// </summary>
        protected DLGRCP_Manager(DLGRCP_Config dataConfig)
            :this(dataConfig,DeviceInfo.Instance,new CRCModules(),null)
        { 
        }

        /// <summary>
        /// Constructor used to create product manager
        /// </summary>
        public DLGRCP_Manager(DLGRCP_Config dataCfg,
                              IDeviceInfo deviceInfo,
                              ICRCModules crcModules,
                              ICCWShellUtilities ccwShellUtils)
        {
            // The cast yields null when deviceInfo is not the concrete DeviceInfo type, and
            // ProductFamily then falls back to its stored value.
            DeviceInfoInstance = deviceInfo as DeviceInfo;
            CRCModulesInstance = crcModules;
            // Assigning through the property also subscribes to the new config's set and variable
            // collections.
            DataConfig = dataCfg;

            // dataCfg must not be null, because this line reads its version fields.
            this.MajorVersion = dataCfg.MajorVersion;
            this.MinorVersion = dataCfg.MinorVersion;

            // Injected shell utilities take priority, and the singleton lookup runs only when none
            // were passed.
            if (ccwShellUtils != null)
            {
                CCWShellUtilities = ccwShellUtils;
                return;
            }
            CCWShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (CCWShellUtilities == null)
            {
                // Construction still completes here, but DownloadFile and XMLConfigFile can then
                // only return paths that were set explicitly.
                Logger.Error("Unable to get ICCWShellUtilities!");
            }
        }
        #endregion
        #region Variable Handling
        public event VarRefChangedEventHandler VariableReferenceChanged;

        /// <summary>
        /// Used for Add and Remove; the event carries only one list, and the original-names slot is
        /// null.
        /// </summary>
        private void OnVarRefChanged(VarRefChangedAction action, IList<string> newVarNames)
        {
            if (VariableReferenceChanged != null)
            {
                VariableReferenceChanged(this, new VarRefChangedEventArgs(action, newVarNames, null));
            }
        }

        /// <summary>
        /// Used for Replace, so subscribers get the new and the original names in a single Update
        /// event.
        /// </summary>
        private void OnVarRefChanged(IList<string> newVarNames, IList<string> oriVarNames)
        {
            if (VariableReferenceChanged != null)
            {
                VariableReferenceChanged(this, new VarRefChangedEventArgs(VarRefChangedAction.Update, newVarNames, oriVarNames));
            }
        }

        /// <summary>
        /// The same handler is attached to the set list and to every variable list, so items may be
        /// sets or variables. Sets that are added get their variable lists watched, and sets that
        /// are removed are released before the names are reported.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.NewItems != null)
            {
                // OfType skips variable items, so changes to a variable list do not change any
                // subscriptions.
                foreach (var addedSet in e.NewItems.OfType<DLGRCP_Set>())
                {
                    SubscribeCollectionChangedEvent(addedSet.DLGRCP_VarVA);
                }
            }
            if (e.OldItems != null)
            {
                foreach (var removedSet in e.OldItems.OfType<DLGRCP_Set>())
                {
                    UnsubscribeCollectionChangedEvent(removedSet.DLGRCP_VarVA);
                }
            }
            IEnumerable<string> newVarNames = null;
            IEnumerable<string> oldVarNames = null;
            VarRefChangedAction action = VarRefChangedAction.Add;
            // Example: removing a set that holds variables A and B takes the Remove branch and
            // raises a Remove event with [A, B].
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    newVarNames = GetVarNames(e.NewItems);
                    action = VarRefChangedAction.Add;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldVarNames = GetVarNames(e.OldItems);
                    action = VarRefChangedAction.Remove;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    newVarNames = GetVarNames(e.NewItems);
                    oldVarNames = GetVarNames(e.OldItems);
                    action = VarRefChangedAction.Update;
                    break;
                // Move and Reset leave both name lists null, so they raise no event.
                default:
                    newVarNames = null;
                    break;
            }

            // A Replace raises a single Update event with both the new and the old names.
            if (newVarNames != null && oldVarNames != null)
            {
                // ToList runs the lazy GetVarNames iterators once, before the lists reach
                // subscribers.
                OnVarRefChanged(newVarNames.ToList(), oldVarNames.ToList());
            }
            else if (newVarNames != null)
            {
                OnVarRefChanged(action, newVarNames.ToList());
            }
            else if (oldVarNames != null)
            {
                OnVarRefChanged(action, oldVarNames.ToList());
            }
        }

        /// <summary>
        /// Lazily yields the names of variable items directly, and the names of every variable
        /// inside set items. Items of other types and a null list yield nothing.
        /// </summary>
        private static IEnumerable<string> GetVarNames(IList newItems)
        {
            if (newItems == null)
            {
                yield break;
            }
            foreach (var item in newItems)
            {
                var varVa = item as DLGRCP_VarVA;
                if (varVa != null)
                {
                    yield return varVa.Name;
                }
                var dlgSet = item as DLGRCP_Set;
                if (dlgSet != null)
                {
                    foreach (var dlgVar in dlgSet.DLGRCP_VarVA)
                    {
                        yield return dlgVar.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the sets present now. A set added later gets its variable list watched
        /// when the set list reports the addition.
        /// </summary>
        public void SubscribeCollectionChangedEvent()
        {
            // Returns without doing anything when there is no config or no set list.
            if (_dlgRcp_Config == null || _dlgRcp_Config.DLGRCP_Set == null)
            {
                return;
            }
            // Watches the set list first and then each set's current variable list, so that
            // changes at both levels reach CollectionChanged.
            SubscribeCollectionChangedEvent(_dlgRcp_Config.DLGRCP_Set);

            foreach (var item in _dlgRcp_Config.DLGRCP_Set)
            {
                SubscribeCollectionChangedEvent(item.DLGRCP_VarVA);
            }
        }

        public void UnsubscribeCollectionChangedEvent()
        {
            if (_dlgRcp_Config == null || _dlgRcp_Config.DLGRCP_Set == null)
            {
                return;
            }
            UnsubscribeCollectionChangedEvent(_dlgRcp_Config.DLGRCP_Set);

            foreach (var item in _dlgRcp_Config.DLGRCP_Set)
            {
                UnsubscribeCollectionChangedEvent(item.DLGRCP_VarVA);
            }
        }

        /// <summary>
        /// Generic so that one handler can attach to both the set list and the variable lists.
        /// </summary>
        protected void SubscribeCollectionChangedEvent<T>(ObservableCollection<T> collection)
        {
            if (collection == null)
            {
                return;
            }
            // Subscribing twice would attach the handler twice and raise duplicate events, which
            // is why the DataConfig setter unsubscribes first.
            collection.CollectionChanged += CollectionChanged;
        }

        protected void UnsubscribeCollectionChangedEvent<T>(ObservableCollection<T> collection)
        {
            if (collection == null)
            {
                return;
            }
            collection.CollectionChanged -= CollectionChanged;
        }

        /// <summary>
        /// The base class reports no names; DLG_Manager overrides this to list its configured
        /// variables.
        /// </summary>
        public virtual IEnumerable<string> GetReferencedVariableName()
        {
            return new List<string>();
        }

        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static CCWLogger Logger
        {
            get
            {
                // Created lazily and stored in a static field, so all subclasses share one logger
                // named after DLGRCP_Manager.
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        #region Dispose/Cleanup

        protected bool IsDisposed
        {
            get
            {
                // Takes the same lock as Dispose, so the flag is read only after any Cleanup that
                // is in progress has finished.
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// General dispose function
        /// </summary>
        public void Dispose()
        {
            // The flag makes Cleanup run at most once through Dispose, and SuppressFinalize stops
            // the finalizer from running it again afterwards.
            lock (this)
            {
                if (!m_Disposed)
                {
                    //perform cleanup
                    Cleanup();

                    //mark object as disposed
                    m_Disposed = true;

                    //notify garbage collector that this object has been cleaned up
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Where clean up to be done
        /// </summary>
        protected virtual void Cleanup()
        {
        }

        /// <summary>
        /// Destructor, used to clean up unmanaged resources
        /// </summary>
        ~DLGRCP_Manager()
        {
            // Runs only when Dispose was never called, because Dispose suppresses finalization.
            Cleanup();
        }
        #endregion

        #region Properties

        public bool SkipSaveToFileDuringExport { get { return m_SkipSaveToFileDuringExport; } set { m_SkipSaveToFileDuringExport = value; } }

        /// <summary>
        ///  Major version for the DLG or RCP file
        /// </summary>
        public uint MajorVersion { get; set; }

        /// <summary>
        ///  Minor version for the DLG or RCP file
        /// </summary>
        public uint MinorVersion { get; set; }

        /// <summary>
        /// Get xml file path from where DLG or RCP structure instance is created.
        /// </summary>
        public string GetXMLConfigFilePath()
        {
            return this.XMLConfigFile;
        }
        /// <summary>
        /// Deserializes a Datalog manager
        /// </summary>
        public bool GetFromXMLFile(string filePath)
        {
            // A null or empty path falls back to XMLConfigFile. Only the runtime type of the
            // current DataConfig is used, to build the serializer. The result replaces DataConfig
            // through its setter, so subscriptions move to the loaded object.
            bool retBool = true;

            //make sure the file exists
            string xmlFile = filePath;
            if (String.IsNullOrEmpty(xmlFile))
            {
                xmlFile = this.XMLConfigFile;
            }
            if (!File.Exists(xmlFile))
            {
                Logger.WarnFormat("File {0} does not exist!", xmlFile);
                return false;
            }
            if (DataConfig == null)
            {
                Logger.Warn("No Config object!");
                return false;
            }
            
            XmlSerializer xmlwriter = new XmlSerializer(DataConfig.GetType());
            // The stream is opened before the try block, so an error while opening propagates to
            // the caller, while reader and deserialization errors are logged and return false.
            FileStream fileStream = new FileStream(xmlFile, FileMode.Open);
            try
            {
                // DTD processing is prohibited for the XML being read.
                XmlReader reader = new XmlTextReader(fileStream) { DtdProcessing = DtdProcessing.Prohibit };
                // On failure DataConfig keeps its previous value.
                DataConfig = (DLGRCP_Config)xmlwriter.Deserialize(reader);
            }
            catch (Exception ex)
            {
                retBool = false;
                Logger.Error(ex);
            }
            finally
            {
                fileStream.Close();
            }

            return retBool;
        }

        /// <summary>
        /// Serializes a Datalog manager
        /// </summary>
        public void ExportConfiguration(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // Unlike SaveToXMLFile, an empty name throws here instead of falling back to
                // XMLConfigFile.
                throw new ArgumentException("Invalid file path name");
            }
            SaveToXMLFile(fileName);
        }

        /// <summary>
        /// Serializes a Datalog manager
        /// </summary>
        public bool SaveToXMLFile(string filePath = null)
        {
            // Returns success without writing, so callers cannot tell that the save was skipped.
            if (this.SkipSaveToFileDuringExport)
            {
                return true;
            }

            bool retBool = true;

            string xmlFile = filePath;
            if (String.IsNullOrEmpty(xmlFile))
            {
                xmlFile = this.XMLConfigFile;
            }

            if (DataConfig == null)
            {
                Logger.Warn("No Config object to write!");
                return false;
            }

            //Serialize the config the xml file
            using (StreamWriter stream = new StreamWriter(xmlFile))
            {
                // The serializer uses the runtime type, so derived config types serialize with
                // their own members. Write errors are not caught and reach the caller.
                XmlSerializer xmlwriter = new XmlSerializer(DataConfig.GetType());
                xmlwriter.Serialize(stream, DataConfig);
            }

            return retBool;
        }

        public virtual void SetBridgeManagerCompileStatus(bool bPassed)
        {
            
        }

        /// <summary>
        /// Check if XML configuration file is up-to-date.
        /// DLG or RCP configuration xml file is considered to be uptodate if
        /// 1) xml file doesn't exist
        /// 2) both files exist and xml file was last updated before downloadable file (VA file) was last updated
        /// </summary>
        public bool IsConfigFileUpToDate()
        {
            // Both paths must resolve, or the method logs an error and returns false. With no XML
            // file it returns true. With an XML file but no download file it returns false. With
            // both files it returns true only when the XML file's write time is strictly earlier,
            // so equal timestamps give false.
            var isUpToDate = false;

            if (!string.IsNullOrEmpty(this.XMLConfigFile) && !string.IsNullOrEmpty(this.DownloadFile))
            {
                if (!File.Exists(this.XMLConfigFile))
                {
                    isUpToDate = true;
                }
                else if (!File.Exists(this.DownloadFile))
                {
                    isUpToDate = false;
                }
                else if (File.GetLastWriteTime(this.XMLConfigFile) < File.GetLastWriteTime(this.DownloadFile))
                {
                    isUpToDate = true;
                }
            }
            else
            {
                Logger.Error("Failed to get xml and download file paths!");
            }
            return isUpToDate;
        }
        /// <summary>
        /// Written as the version bytes of the download-file header; subclasses set these in their
        /// constructors.
        /// </summary>
        protected uint VAFileMajorVersion { get; set; }
        protected uint VAFileMinorVersion { get; set; }
        /// <summary>
        /// The setter first detaches the handlers from the old config, then attaches them to the
        /// new value. Assigning the same object leaves exactly one subscription.
        /// </summary>
        protected DLGRCP_Config DataConfig
        {
            get
            {

                return _dlgRcp_Config;
            }
            set
            {
                UnsubscribeCollectionChangedEvent();
                _dlgRcp_Config = value;
                SubscribeCollectionChangedEvent();
            }
        }
        /// <summary>
        /// An explicitly set value wins. Otherwise the controller's family name is read in upper
        /// case on each call; without a DeviceInfo the result is null.
        /// </summary>
        protected string ProductFamily
        {
            get
            {
                if (m_ProductFamily != null)
                {
                    return m_ProductFamily;
                }
                if (DeviceInfoInstance != null)
                {
                    return DeviceInfoInstance.Controller.ProductFamilyName.ToUpperInvariant();
                }
                return m_ProductFamily;
            }
            set { m_ProductFamily = value; }
        }
        /// <summary>
        /// Name of the download file; subclasses override it.
        /// </summary>
        protected virtual string VA_FILE { get { return "Micro800Cfg"; } }
        public virtual string DATA_XML_FILE { get { return "Cfg.xml"; } }
        /// <summary>
        /// When no path was set, this builds &lt;project path&gt;\&lt;family or "Micro800" if
        /// empty&gt;\To Download\&lt;VA_FILE&gt; and creates the folder if needed. The built path
        /// is not stored, so every read repeats the work.
        /// </summary>
        protected virtual string DownloadFile
        {
            get
            {
                if (m_DownloadPath == null && CCWShellUtilities != null)
                {
                    string basePath = CCWShellUtilities.GetMicro800ProjectPath();
                    string prodFamily = String.IsNullOrEmpty(ProductFamily) ? "Micro800" : ProductFamily;
                    string folderPath = Path.Combine(basePath, prodFamily, DOWNLOAD_FOLDER_NAME);
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    return Path.Combine(folderPath, VA_FILE);
                    
                }
                return m_DownloadPath;
            }
            set { m_DownloadPath = value; }
        }
        /// <summary>
        /// When no path was set, the result is the project path combined with DATA_XML_FILE,
        /// rebuilt on each read.
        /// </summary>
        protected virtual string XMLConfigFile
        {
            get
            {
                if (m_ConfigFilePath == null && CCWShellUtilities != null)
                {
                    string basePath = CCWShellUtilities.GetMicro800ProjectPath();
                    return Path.Combine(basePath, DATA_XML_FILE);
                }
                return m_ConfigFilePath;
            }
            set { m_ConfigFilePath = value; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Creates a header file for use in Logix Designer.
        /// </summary>
        /// <param name="FilePath">the file path to the header file.</param>
        /// <returns>T if successful, else F</returns>
        public bool CreateHeaderFile(string FilePath)
        {
            // Writes one text line per set, ordered by ID. Each line is the set name followed by
            // the separator and the name for each variable, ordered by Index. No config or no sets
            // returns true and creates no file. An exception is logged and returns false.
            bool retBool = true;
            if (DataConfig == null)
            {
                Logger.Warn("No Config object to write!");
                return true;
            }
            if (DataConfig.DLGRCP_Set == null || DataConfig.DLGRCP_Set.Count == 0)
            {
                Logger.Warn("No Data Set to write!");
                return true;
            }

            try
            {
                using (StreamWriter writer = new StreamWriter(FilePath))
                {
                    //iterate through each Set element and print the name followed by any vars
                    foreach (DLGRCP_Set item in DataConfig.DLGRCP_Set.OrderBy(i => i.ID))
                    {
                        writer.Write(item.Name);

                        foreach (DLGRCP_VarVA varVa in item.DLGRCP_VarVA.OrderBy(i => i.Index))
                        {
                            writer.Write(DLGRCP_Helper.GetSeparatorString(item.Separator));
                            // Example: with a comma separator, a variable named x,y is written as
                            // "x,y" in quotes, so it stays one field.
                            writer.Write(DelimitSeparator(item.Separator, varVa.Name));
                        }
                        writer.WriteLine();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                retBool = false;
            }

            return retBool;
        }

        /// <summary>
        /// Writes the VA file to be downloaded to the controller.
        /// </summary>
        public bool WriteVAFile(bool writeFile)
        {
            // No config or no sets returns true with nothing built. The layout is a 4-byte header,
            // one UInt16 offset per set plus a final total-length entry, then each set record
            // followed by its variable records.
            bool retBool = true;


            if (DataConfig == null)
            {
                Logger.Warn("No Config object to write!");
                return true;
            }
            if (DataConfig.DLGRCP_Set == null || DataConfig.DLGRCP_Set.Count == 0)
            {
                Logger.Warn("No Data Set to write!");
                return true;
            }

            // Convert.ToByte throws an OverflowException when there are more than 255 sets.
            int numSets = DataConfig.DLGRCP_Set.Count;
            UInt16 offset = 0;

            // Each call starts a new buffer, so bytes from an earlier build are dropped.
            writer = new OptimusWriter();
            writer.Add(Convert.ToByte(numSets));
            writer.Add(0); //spare
            writer.Add(Convert.ToByte(VAFileMajorVersion));         //file major version
            writer.Add(Convert.ToByte(VAFileMinorVersion));         //file minor version

            int set = 0;
            int var = 0;
            foreach (DLGRCP_Set dlgSet in DataConfig.DLGRCP_Set)
            {
                //write the set offset
                UInt16 setOffset = Convert.ToUInt16(DATALOG_FILE_HEADER_SIZE + 2 * numSets + OFFSET_ADDRESS_SIZE + DATALOGSET_HEADER_SIZE * set);
                // A set's offset is the header size plus the offset table plus the set records
                // before it, plus 4 bytes for each variable of earlier sets. Example: with sets of
                // 3 and 1 variables, the table is 2*2+2 = 6 bytes. The first set is at 4+6 = 10,
                // and the second at 4+6+4+3*4 = 26.
                if (set > 0)
                {
                    setOffset += Convert.ToUInt16(var * DATALOGVARVA_SIZE);
                }
                else
                {
                    setOffset += Convert.ToUInt16(0);
                }
                writer.Add(setOffset);

                //update the var count
                var += dlgSet.DLGRCP_VarVA.Count;
                // After the loop, var holds the total variable count and set holds the number of
                // sets, which the final offset uses.
                set++;
            }

            //the final offset value should be the total size of the VA download,
            //doesn't inlcude the CRC bytes
            offset = Convert.ToUInt16(DATALOG_FILE_HEADER_SIZE + 2 * numSets + OFFSET_ADDRESS_SIZE + DATALOGSET_HEADER_SIZE * set + var * DATALOGVARVA_SIZE);
            // Continuing the example, the total is 4+6+2*4+4*4 = 34 bytes, the end of the last
            // variable record and the start of the CRCs.
            writer.Add(offset);

            //now iterate through the sets and vars and write them out
            foreach (DLGRCP_Set dlgSet in DataConfig.DLGRCP_Set)
            {
                //each datalog set is 4 bytes
                writer.Add(Convert.ToByte(dlgSet.ID));
                // Each set's count must fit in a byte, or Convert.ToByte throws.
                writer.Add(Convert.ToByte(dlgSet.DLGRCP_VarVA.Count));
                writer.Add(Convert.ToByte(dlgSet.Separator));
                writer.Add(0);    //spare

                //while each datalog var is 4 bytes
                foreach (DLGRCP_VarVA dlgVar in dlgSet.DLGRCP_VarVA.OrderBy(i => i.Index))
                {
                    // Variables are written in Index order; the offsets depend only on the counts,
                    // so this ordering does not change them.
                    writer.Add(Convert.ToByte(dlgVar.VarDataType));
                    // Every variable record states a size of 1.
                    writer.Add(Convert.ToByte(1));      //size
                    // The address must fit in 16 bits, or the conversion throws.
                    writer.Add(Convert.ToUInt16(dlgVar.VirtualAddress));
                }
            }

            {
                //find the resource CRC
                if (CRCModulesInstance != null)
                {
                    // The resource CRC is for the current product family. The file CRC is computed
                    // next over every byte so far, including this resource CRC. Without a CRC
                    // module no CRC bytes are appended.
                    uint resourceCRC = CRCModulesInstance.GetResourceCRC(this.ProductFamily);

                    //write the resource CRC
                    writer.Add(resourceCRC);

                    //get the file CRC
                    UInt16 fileCRC = CRCModulesInstance.GLRunningCrcGenerate(writer.Data, (UInt16)writer.Count);

                    //and write it
                    writer.Add(fileCRC);
                }

                //write the file to disk if requested
                if (writeFile)
                {
                    FileStream fs = null;
                    BinaryWriter bw = null;
                    try
                    {
                        // The buffer size equals the data length, and any existing file is
                        // overwritten. When writeFile is false the bytes stay only in writer and
                        // the method returns true.
                        fs = File.Create(this.DownloadFile, writer.Count, FileOptions.None);
                        bw = new BinaryWriter(fs);
                        bw.Write(writer.Data);
                    }
                    catch (Exception ex)
                    {
                        retBool = false;
                        Logger.Error(ex);
                    }
                    finally
                    {
                        if (bw != null)
                        { 
                            bw.Close();
                        }
                        if (fs != null)
                        {
                            fs.Close();
                        }            
                    }
                }

                return retBool;
            }
        }

        /// <summary>
        /// Deletes the VA file from the project directory.
        /// </summary>
        public void DeleteVAFile()
        {
            //make sure the download file exists
            if (File.Exists(DownloadFile))
            {
                // DownloadFile is evaluated on each access, which can create the download folder
                // even when no file exists.
                File.Delete(DownloadFile);
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Wraps text in double quotes only when the separator is a comma and the text contains
        /// one, so the header line splits correctly; other text is returned unchanged.
        /// </summary>
        private string DelimitSeparator(DLGRCP_SEPARATOR separator, string inputText)
        {
            string value = inputText;
            if (!string.IsNullOrEmpty(inputText) && separator == DLGRCP_SEPARATOR.COMMA && inputText.Contains(','))
            {
                value = "\"" + inputText + "\"";

            }
            return value;
        }
        #endregion

    }
}
