/*
 * Implements a drive node whose modules are grouped into numbered ports. Each port is a module set
 * holding a real module at index 0 and a virtual module at index 1. Configuration enters through
 * three paths: uploading from the connected device (UploadConfigData), loading a saved store or a
 * single id (LoadConfigurationData), and rearranging ports (Rearrange). Each path rebuilds the
 * element tree, calls UpdatePorts so the m_ports cache (exposed read-only as Ports) matches the
 * tree, and raises PortsChanged. The parsed node definition in m_dpiNodeXml decides which ids are
 * primary, family-level or config-level; this drives compatibility checks, port comparison and the
 * new or related device lists, which are built in throwaway offline clones. Initialize must run
 * first, because it creates the Ports view, the value objects, the XML definition and the port
 * management object that the other members use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Drawing;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using log4net;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using BRIROTO.Cip.Basic;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.RatingTable;
using BRIROTO.StdDrive.DPI.RelatedObject;
using BRIROTO.StdDrive.DPI.Properties;
using System.Globalization;
using BRIROTO.StdDrive.DPI.Router;
using System.Windows.Forms;

namespace BRIROTO.StdDrive.DPI.Node
{
    #region Internal IDpiNode Class

    /// <summary>
    /// This class allows the Business layer to implement IDpiNode, but then only allows the
    /// object created to be passed to classes in the Interface layer.  This lets us keep 
    /// both layers cleanly separated.  This basically is the implementation of the IDpiNode
    /// public interface.
    /// </summary>
    internal class DpiNode : BRIROTO.DataModel.Node, IDpiNode
    {
        #region Private Data Members

        #region EventHandlers

        /// <summary>
        /// WeakEvent for the <see cref="PortsChanged"/> event.
        /// </summary>
        private WeakEvent<DpiPortsChanged> m_portsChanged = new WeakEvent<DpiPortsChanged>();

        #endregion

        /// <summary>
        /// The primary uploading system
        /// </summary>
        private DpiUploadNode m_uploadNode;
        /// <summary>
        /// The primary downloading system
        /// </summary>
        private DpiDownloadNode m_downloadNode;
        /// <summary>
        /// The CIP Status Feedback assembly
        /// </summary>
        private DpiStatusFeedbackValue m_statusFeedback;
        /// <summary>
        /// The CIP Command Reference assembly
        /// </summary>
        private DpiCommandReferenceValue m_commandReference;

        /// <summary>
        /// Created in Initialize and disposed in Dispose(true); it is the only member that this
        /// class disposes itself.
        /// </summary>
        private DpiControl m_control;

        /// <summary>
        /// The CIP Write Enabled value
        /// </summary>
        private DpiWriteEnabledValue m_writeEnabled;

        /// <summary>
        /// The ports of this node, by port number
        /// </summary>
        private SortedList<byte, DpiPort> m_ports = new SortedList<byte, DpiPort>();

        #region Constant
        /// <summary>
        /// Version reported in the InitResult that Initialize returns.
        /// </summary>
        protected static readonly System.Version Version1 = new System.Version( 1, 0 );
        #endregion

        /// <summary>
        /// Shared log4net logger for every DpiNode instance; most calls check IsErrorEnabled or
        /// IsWarnEnabled first.
        /// </summary>
        internal static ILog logger = LogManager.GetLogger( typeof( DpiNode ) );

        /// <summary>
        /// When true, loads, uploads and Rearrange attach modules without calling
        /// InitializeChildren or InitAllModules. Each module's DataInitResult is still checked
        /// afterwards, so it must already be in a usable state.
        /// </summary>
        internal bool m_dynamicInitOnly;

        /// <summary>
        /// Parsed node definition, built in Initialize from the XML node. Its range sets classify
        /// ids as primary, family-level or config-level, and its Brand is the brand every loaded
        /// primary id must carry.
        /// </summary>
        private DpiNodeXml m_dpiNodeXml;

        #endregion

        #region Translator

        /// <summary>
        /// Gets the typed Translator property.
        /// </summary>
        protected internal new IDpiNodeTranslator Translator
        {
            get
            {
                // Returns null when the base translator does not implement IDpiNodeTranslator.
                // SendGeneric, UploadConfigData and Test700SDriveLogix call through this property
                // without a null check, so the node must be set up with a DPI translator.
                return base.Translator as IDpiNodeTranslator;
            }
        }

        #endregion

        #region Public methods

        #region ConnectedPortNumber

        /// <summary>
        /// Gets the connected port number for this node.
        /// </summary>
        public int ConnectedPortNumber { get; private set; }

        #endregion

        #region BaseCache

        /// <summary>
        /// Gets the typed BaseCache property.
        /// </summary>
        /// <value>The new property value.</value>
        /// <remarks> The base BaseCache property is dependent on this implementation</remarks>
        public new IDpiNode BaseCache
        {
            [DebuggerStepThrough]
            get
            {
                // Typed view of the base cache. It is null when there is no base cache or when
                // that cache is not an IDpiNode, and ResetCompatibleModuleDataFromBaseCache
                // refuses to run in that case.
                return base.BaseCache as IDpiNode;
            }
        }

        #endregion

        #region ChildCache

        /// <summary>
        /// Gets the typed ChildCache property.
        /// </summary>
        /// <value>The new property value.</value>
        /// <remarks> The base ChildCache property is dependent on this implementation</remarks>
        public new IDpiNode ChildCache
        {
            [DebuggerStepThrough]
            get
            {
                // Typed view of the child cache; null when there is none or when it is not an
                // IDpiNode.
                return base.ChildCache as IDpiNode;
            }
        }

        #endregion

        #region PortManagement

        /// <summary>
        /// Port management interface
        /// </summary>
        public IDpiPortManagement PortManagement
        {
            // Assigned once in Initialize as a DpiPortManagement bound to this node and
            // m_dpiNodeXml. UploadConfigData casts it back to DpiPortManagement to reach
            // DoDisplaceInternal.
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Gets the _Upload node.
        /// </summary>
        /// <value>The _Upload node.</value>
        [SuppressMessage( "Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
        Justification = "Should be implemented soon and compilier disagrees" )]
        public IDpiUploadNode UploadNode
        {
            [DebuggerStepThrough]
            get
            {
                // Created in Initialize and null before then. UploadModuleData runs the
                // synchronous read through this object.
                return m_uploadNode;
            }
        }

        /// <summary>
        /// Gets the _Download node.
        /// </summary>
        /// <value>The _Download node.</value>
        [SuppressMessage( "Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
        Justification = "Should be implemented soon and compilier disagrees" )]
        public IDpiDownloadNode DownloadNode
        {
            [DebuggerStepThrough]
            get
            {
                // Created in Initialize and null before then.
                return m_downloadNode;
            }
        }

        /// <summary>
        /// Gets the CIP Write Enabled Value.
        /// </summary>
        /// <value>The Write Enabled value.</value>
        public IDpiWriteEnabledValue WriteEnabled
        {
            [DebuggerStepThrough]
            get
            {
                // CanWrite reads this value's last read result. OnPortsChanged clears its
                // PeriphPort after every port change.
                return m_writeEnabled;
            }
        }

        #region Ports

        /// <summary>
        /// Gets the ports.
        /// </summary>
        /// <value>The ports.</value>
        public ReadOnlySortedList<byte, DpiPort> Ports
        {
            // Assigned in Initialize as a read-only wrapper over m_ports. It stays the same object
            // for the node's life, while its contents follow UpdatePorts.
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Occurs when [value list changed].
        /// </summary>
        public event EventHandler<DpiPortsChanged> PortsChanged
        {
            add
            {
                m_portsChanged.Add( value );
            }
            remove
            {
                m_portsChanged.Remove( value );
            }
        }

        /// <summary>
        /// Called when [ports changed].
        /// </summary>
        /// <param name="change">The change.</param>
        private void OnPortsChanged( DpiPortsChanged change )
        {
            // Subscribers run before PeriphPort is cleared, so a handler still sees the PeriphPort
            // value from before the change.
            m_portsChanged.Invoke( this, change );
            // Cleared after every port change raised through this method: from a load from a
            // store, from an upload and from Rearrange.
            m_writeEnabled.PeriphPort = null;
        }

        #region GetImage

        /// <summary>
        /// Gets an Image of the preferred size.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>An unmanaged Image object.</returns>
        public Image GetImage( DpiId id )
        {
            try
            {
                // Looks up the drive level of the database searcher to find the folder that holds
                // the image files. When there is no level, the method returns null without
                // touching the file system.
                var stdDriveLevel = RaStdDriveId.GetStdDriveLevel( DatabaseSearcher );

                if( stdDriveLevel == null )
                {
                    return null;
                }

                // For first implementation, we will use all gif images stored in XmlPath + "Images\\".
                string xmlImagePath = stdDriveLevel.XmlPath + "Images\\";

                // A missing Images folder gives null instead of an exception.
                if( Directory.Exists( xmlImagePath ) == false )
                {
                    return null;
                }

                // Tries the most specific name first: brand, family, custom and config codes as
                // upper-case hex, with widths 2, 2, 4 and 2. For brand 1, family 0x20, custom 3
                // and config 5 this gives 0120000305.gif. The later fallbacks drop config, then
                // custom, then family: 01200003.gif, 0120.gif and 01.gif.
                var file = string.Format( "{0:X2}{1:X2}{2:X4}{3:X2}.gif", 
                    (byte)id.BrandCode,
                    (byte)id.FamilyCode, 
                    (ushort)id.CustomCode,
                    (byte)id.ConfigCode );

                FileInfo fi = new FileInfo( xmlImagePath + file );
                
                if( fi.Exists )
                {
                    // Image.FromFile keeps the file open until the image is disposed, so the
                    // caller owns the returned image and must dispose it.
                    return Image.FromFile( fi.FullName );
                }

                file = string.Format( "{0:X2}{1:X2}{2:X4}.gif", 
                    (byte)id.BrandCode, 
                    (byte)id.FamilyCode,
                    (ushort)id.CustomCode );

                fi = new FileInfo( xmlImagePath + file );

                if( fi.Exists )
                {
                    return Image.FromFile( fi.FullName );
                }

                file = string.Format( "{0:X2}{1:X2}.gif",
                    (byte)id.BrandCode,
                    (byte)id.FamilyCode );

                fi = new FileInfo( xmlImagePath + file );

                if( fi.Exists )
                {
                    return Image.FromFile( fi.FullName );
                }

                file = string.Format( "{0:X2}.gif", (byte)id.BrandCode );

                fi = new FileInfo( xmlImagePath + file ); 

                if( fi.Exists )
                {
                    return Image.FromFile( fi.FullName );
                }

                // No candidate name existed at any level.
                return null;
            }
            catch( Exception x )
            {
                // Any exception, including an unreadable image file, is logged and turned into a
                // null result.
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: GetImage", x );
                }
                return null;
            }

        }

        #endregion

        #region Help

        /// <summary>
        /// Gets the Device Help for this ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>the CHM path</returns>
        public string GetDeviceHelpLocation( DpiId id )
        {
            try
            {
                // Help files are searched in one fixed Help folder under the common program files
                // directory.
                var basePath = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "\\Fenlevio\\Help\\";

                // The config code stays 0 for family-level ids (see IdHasMultipleConfigCodes), so
                // every config of one family shares a help file name. Other ids put their own
                // config code into the name.
                byte configCode = 0;

                if( !IdHasMultipleConfigCodes( id ) )
                {
                    configCode = (byte)id.ConfigCode;
                }

                // First candidate: UI culture LCID as 4 hex digits, then brand, family, config and
                // custom, then the family and config codes of the module on port 0. Example: LCID
                // 0x0407, brand 1, family 0x20, config 0, custom 3, with port 0 at family 0x20 and
                // config 5, gives 040701200000032005.chm. Port 0 must exist; otherwise the
                // dereference throws and the catch returns null.
                string file = string.Format( "{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}{5:X2}{6:X2}.chm", Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode, (byte)GetPort( 0 ).DpiId.FamilyCode, (byte)GetPort( 0 ).DpiId.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                // The second try swaps in the LCID of the neutral culture from CultureHelper and
                // keeps the rest of the name.
                file = string.Format( "{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}{5:X2}{6:X2}.chm", CultureHelper.GetNeutralCulture( Thread.CurrentThread.CurrentUICulture ).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode, (byte)GetPort( 0 ).DpiId.FamilyCode, (byte)GetPort( 0 ).DpiId.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                // Next, the fixed LCID prefixes 0409 and then 0009 are tried, whatever the current
                // culture is.
                file = string.Format( "0409{0:X2}{1:X2}{2:X2}{3:X4}{4:X2}{5:X2}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode, (byte)GetPort( 0 ).DpiId.FamilyCode, (byte)GetPort( 0 ).DpiId.ConfigCode ); ;

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "0009{0:X2}{1:X2}{2:X2}{3:X4}{4:X2}{5:X2}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode, (byte)GetPort( 0 ).DpiId.FamilyCode, (byte)GetPort( 0 ).DpiId.ConfigCode ); ;

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                // When none of the four names with the port 0 suffix exists, the same four culture
                // steps repeat without that suffix, giving eight candidates in all.
                file = string.Format( "{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}.chm", Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}.chm", CultureHelper.GetNeutralCulture( Thread.CurrentThread.CurrentUICulture ).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "0409{0:X2}{1:X2}{2:X2}{3:X4}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode ); ;

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "0009{0:X2}{1:X2}{2:X2}{3:X4}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configCode, (ushort)id.CustomCode ); ;

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                // Null means that no help file was found.
                return null;
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: GetDeviceHelpLocation", x );
                }
                return null;
            }
        }


        /// <summary>
        /// Gets the Device Manual User Guide for this ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>the PDF path</returns>
        public string GetUserManualLocation( DpiId id )
        {
            try
            {
                // Manuals are searched in the same Help folder as the help files.
                var basePath = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles ) + "\\Fenlevio\\Help\\";
                // Prefix placed before every manual file name. Its text comes from
                // ModuleCatalogIdPart's string formatting.
                var prefix = new ModuleCatalogIdPart( 'T', 3ul );

                // Manual names put the custom code before the config code, unlike help names.
                // Twelve names are tried: culture LCID, neutral LCID, 0409 and 0009, first with
                // custom and config, then with custom only, then with just brand and family.
                string file = string.Format( "{0}{1:X4}{2:X2}{3:X2}{4:X4}{5:X2}.pdf", prefix, Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}{1:X4}{2:X2}{3:X2}{4:X4}{5:X2}.pdf", prefix, CultureHelper.GetNeutralCulture( Thread.CurrentThread.CurrentUICulture ).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0409{1:X2}{2:X2}{3:X4}{4:X2}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0009{1:X2}{2:X2}{3:X4}{4:X2}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}{1:X4}{2:X2}{3:X2}{4:X4}.pdf", prefix, Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}{1:X4}{2:X2}{3:X2}{4:X4}.pdf", prefix, CultureHelper.GetNeutralCulture( Thread.CurrentThread.CurrentUICulture ).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0409{1:X2}{2:X2}{3:X4}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0009{1:X2}{2:X2}{3:X4}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}{1:X4}{2:X2}{3:X2}.pdf", prefix, Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}{1:X4}{2:X2}{3:X2}.pdf", prefix, CultureHelper.GetNeutralCulture( Thread.CurrentThread.CurrentUICulture ).LCID, (byte)id.BrandCode, (byte)id.FamilyCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0409{1:X2}{2:X2}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                file = string.Format( "{0}0009{1:X2}{2:X2}.pdf", prefix, (byte)id.BrandCode, (byte)id.FamilyCode ); 

                if( File.Exists( basePath + file ) )
                {
                    return basePath + file;
                }

                // None of the twelve candidate names exists.
                return null;
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: GetUserManualLocation", x );
                }
                return null;
            }
        }

        #endregion

        #region GetPort

        /// <summary>
        /// Gets the port associated with the passed in module.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="isReal">if set to <c>true</c> [is real].</param>
        /// <returns>A DpiPort object.  This may be a new DpiPort instance if the node is offline.
        /// Null if the module isn't part of this node.</returns>
        public DpiPort GetPort( Module port, out bool isReal )
        {
            // Rejects a null module, a module that belongs to another node, and a module with no
            // owning module set.
            if( port.IsNull() || !( port.Node.RefEquals( this ) ) || port.Owner.IsNull() )
            {
                isReal = false;
                return null;
            }

            // The module's index in its module set tells whether it is real (0) or virtual (1).
            // Any other index is not a port module.
            int portNum = port.Index;
            if( portNum != 0 && portNum != 1 )
            {
                isReal = false;
                return null;
            }

            isReal = ( portNum == 0 );

            // The owning module set's own index is the port number, which is then looked up in the
            // cache.
            DpiPort retVal = GetPort( port.Owner.Index );
            if( retVal.IsNull() )
            {
                // When the cache has no port for that number, a detached DpiPort is built around
                // this module alone. It is not added to m_ports, so each call builds a new one.
                if( isReal )
                {
                    retVal = new DpiPort { DpiId = (DpiId)port.ModuleID, Node = this, Number = (byte)port.Owner.Index, Real = port };
                }
                else
                {
                    retVal = new DpiPort { DpiId = (DpiId)port.ModuleID, Node = this, Number = (byte)port.Owner.Index, Virtual = port };
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the primary module that is on a port number.
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <returns>The primary module or null if none is found.</returns>
        public DpiPort GetPort( int port )
        {
            DpiPort retVal;

            // The range check keeps the byte cast from wrapping. Without it, port 256 would become
            // 0 and return port 0.
            if( port < 0 || port > 255 || !Ports.TryGetValue( (byte)port, out retVal ) )
            {
                return null;
            }

            return retVal;
        }

        #endregion

        #region SendGeneric

        public OnlineResponseMessage SendGeneric( DpiMessage message )
        {
            IDpiDeviceInfoClass devInfo;
            // Without device info on the primary module nothing is sent; the error response still
            // carries the original message.
            if( !PrimaryModule.Data_TryGetValue( out devInfo ) )
            {
                return new OnlineResponseMessage
                {
                    OriginalMessage = message,
                    ResultInfo = new ResultInfo( new ResultInfoErrorText( Resources.UnableToSend_Header, Resources.SendGeneric_NoModule ) )
                };
            }

            CanWorkResult canUseTypeResult;
            // SetAttribute needs write permission; every other service type needs only read
            // permission.
            if( message.ServiceType == DpiService.SetAttribute )
            {
                canUseTypeResult = CanWrite();
            }
            else
            {
                canUseTypeResult = CanRead();
            }

            if( !canUseTypeResult.IsSuccess )
            {
                return new OnlineResponseMessage
                {
                    OriginalMessage = message,
                    ResultInfo = canUseTypeResult
                };
            }
            // Even a successful check must report Online. Results that allow offline work are
            // refused, because the message has to reach the device.
            if( canUseTypeResult.CanWork != CanWork.Online )
            {
                return new OnlineResponseMessage
                {
                    OriginalMessage = message,
                    ResultInfo = new ResultInfo( new ResultInfoErrorText( Resources.NeedOnline_Header, Resources.NeedOnline ) )
                };
            }

            // Both sending and the response are handled entirely by the translator.
            return Translator.SendGeneric( message );
        }

        #endregion

        #region StatusFeedback

        /// <summary>
        /// Gets the CIP StatusFeedback assembly.
        /// </summary>
        public IDpiStatusFeedbackValue StatusFeedback
        {
            [DebuggerStepThrough]
            get
            {
                return m_statusFeedback;
            }
        }

        #endregion

        #region CommandReference

        /// <summary>
        /// Gets the CIP CommandReference assembly.
        /// </summary>
        public IDpiCommandReferenceValue CommandReference
        {
            [DebuggerStepThrough]
            get
            {
                return m_commandReference;
            }
        }

        #endregion

        #region Control

        [SuppressMessage( "Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly" )]
        public IDpiControl Control
        {
            [DebuggerStepThrough]
            get
            {
                return m_control;
            }
        }

        #endregion

        #region SetConnectedModule

        /// <summary>
        /// Sets the connected module.
        /// </summary>
        /// <param name="port">The port.</param>
        public void SetConnectedModule( int port )
        {
            // The connected module can only be chosen while offline.
            if( Connection.IsOnline )
            {
                throw new InvalidOperationException( "Cannot set connected module when online" );
            }

            // The virtual module wins when a port has both. The port number must exist: GetPort
            // returns null for an unknown port, and the property access would then throw.
            if( !GetPort( port ).Virtual.RefEquals( null ) )
            {
                ConnectedModule = GetPort( port ).Virtual;
            }
            else if( !GetPort( port ).Real.RefEquals( null ) )
            {
                ConnectedModule = GetPort( port ).Real;
            }
            else
            {
                // Reached when the port exists but holds neither a virtual nor a real module.
                logger.Warn( "Tried to SetConnectedModule(port= " + port + ") and that port doesn't exist." );
            }
        }

        #endregion



        #endregion

        #region Internal Methods

        public bool IdHasMultipleConfigCodes( ModuleId id )
        {
            // Ids that are not DpiIds never count as having multiple config codes.
            var dpiId = id as DpiId;

            if( ReferenceEquals( dpiId, null ) )
            {
                return false;
            }

            // Ids in the family range stand for every config code of a family.
            // GetDeviceHelpLocation uses this to put 0 in place of the config code.
            if( m_dpiNodeXml.ModulesByFamily.IsIdInRange( dpiId ) )
            {
                return true;
            }

            return false;
        }

        public bool SupportedId( ModuleId id )
        {
            // An id is supported when it lies in the primary module set of the node definition.
            var dpiId = id as DpiId;

            // Null ids and ids that are not DpiIds are never supported.
            return !ReferenceEquals( dpiId, null ) && m_dpiNodeXml.PrimaryModules.IsIdInRange( dpiId );
        }

        public override ModuleId GetProperId( ModuleId id )
        {
            // Rebuilds the id from its raw parts. It yields the DpiSiId subtype when
            // DpiSiId.IsSiId recognises the parts, and a plain DpiId otherwise.
            var idParts = id.AllIdParts;

            if( DpiSiId.IsSiId( idParts ) )
            {
                return DpiSiId.CreateId( idParts );
            }

            return DpiId.CreateId( idParts );
        }

        #region CanWrite and IsOffline Checks

        public override CanWorkResult CanWrite()
        {
            // Uses the last value read, not a fresh read, so the answer is only as current as the
            // last update of WriteEnabled.
            var writeResult = m_writeEnabled.LastRead.Value_Data.WriteResult;

            // An OnlyClearFaultsResult is returned as it is, so callers keep its specific type.
            if( writeResult is OnlyClearFaultsResult )
            {
                return (OnlyClearFaultsResult)writeResult;
            }

            // Any other failure becomes a CanWorkResult that keeps the error message. Only a
            // success falls through to the base class checks.
            if( !writeResult.IsSuccess )
            {
                return new CanWorkResult( writeResult.ErrorMessage );
            }
            return base.CanWrite();
        }

        #endregion

        protected override ReconnectType GetCompatibility( INode other )
        {
            // The cast throws for any node that is not a DpiNode, so only DPI nodes may be
            // compared.
            var otherNode = (DpiNode)other;
            DpiPort otherPort;
            var myInfo = PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>();

            // When the serial number is supported, the other node's serial is read fresh with an
            // opening read and compared with this node's last read value. A failed read or any
            // difference means a different unit of the same type.
            if( myInfo.SerialNumber.IsSupported )
            {
                var itemInfo = otherNode.PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>();

                var result = UpdateValue.OpeningRead( itemInfo.SerialNumber, MessagePriority.Priority2 ).ResultInfo;

                if( !result.IsSuccess || myInfo.SerialNumber.LastRead.Value_Data != itemInfo.SerialNumber.LastRead.Value_Data )
                {
                    return ReconnectType.NewSameType;
                }
            }

            // The port layouts must then match both ways. Every port of this node must exist in
            // the other node with the same DpiId and the same presence of real and virtual
            // modules.
            foreach( var port in Ports )
            {
                if( !otherNode.Ports.TryGetValue( port.Key, out otherPort ) )
                {
                    return ReconnectType.DifferentType;
                }

                if(otherPort.DpiId != port.Value.DpiId)
                {
                    return ReconnectType.DifferentType;
                }

                if( ReferenceEquals( otherPort.Real, null ) != ReferenceEquals( port.Value.Real, null ) )
                {
                    return ReconnectType.DifferentType;
                }

                if( ReferenceEquals( otherPort.Virtual, null ) != ReferenceEquals( port.Value.Virtual, null ) )
                {
                    return ReconnectType.DifferentType;
                }
            }

            // The reverse pass catches ports that exist only in the other node. Here otherPort
            // holds this node's port, despite its name.
            foreach( var port in otherNode.Ports )
            {
                if( !Ports.TryGetValue( port.Key, out otherPort ) )
                {
                    return ReconnectType.DifferentType;
                }

                if(otherPort.DpiId != port.Value.DpiId)
                {
                    return ReconnectType.DifferentType;
                }

                if( ReferenceEquals( otherPort.Real, null ) != ReferenceEquals( port.Value.Real, null ) )
                {
                    return ReconnectType.DifferentType;
                }

                if( ReferenceEquals( otherPort.Virtual, null ) != ReferenceEquals( port.Value.Virtual, null ) )
                {
                    return ReconnectType.DifferentType;
                }
            }

            // Serial numbers agree (or are unsupported) and the port layouts are the same.
            return ReconnectType.Identical;
        }

        protected override CacheableObject CloneWithoutData()
        {
            // Returns a new DpiNode without data for the base class to fill.
            return new DpiNode();
        }



        public override string Name
        {
            get
            {
                // With no primary module the name is empty; a primary module without device info
                // gives the unknown-device text. Description and LargeImage follow the same
                // pattern.
                if( ReferenceEquals( PrimaryModule, null ) )
                {
                    return string.Empty;
                }

                IDpiDeviceInfoClass drive;

                if( !PrimaryModule.Data_TryGetValue( out drive ) )
                {
                    return Resources.UnkDevice;
                }

                return drive.FamilyText;
            }
        }

        public override string Description
        {
            get
            {
                if( ReferenceEquals( PrimaryModule, null ) )
                {
                    return string.Empty;
                }

                IDpiDeviceInfoClass drive;

                if( !PrimaryModule.Data_TryGetValue( out drive ) )
                {
                    return Resources.UnkDevice;
                }

                return drive.DeviceDescription;
            }
        }

        public override Image LargeImage
        {
            get
            {
                if( ReferenceEquals( PrimaryModule, null ) )
                {
                    return null;
                }

                IDpiDeviceInfoClass drive;

                if( !PrimaryModule.Data_TryGetValue( out drive ) )
                {
                    return Resources.UnknownDevice;
                }

                return drive.Image;
            }
        }

        public override ModuleInfo GetModuleInfo( Module module )
        {
            // Applies the same fallbacks as Name, Description and LargeImage, but to any module
            // passed in.
            var retVal = new ModuleInfo();

            IDpiDeviceInfoClass drive;
            if( module.Data_TryGetValue( out drive ) )
            {
                retVal.Name = drive.FamilyText;
                retVal.Description = drive.DeviceDescription;
                retVal.LargeImage = drive.Image;
            }
            else
            {
                retVal.Name = Resources.UnkDevice;
                retVal.Description = Resources.UnkDevice;
                retVal.LargeImage = Resources.UnknownDevice;
            }
            return retVal;
        }

        #endregion

        #region Protected Methods

        protected override InitResult Initialize( XmlNode xmlNode )
        {
            #region read settings from first available DPI lib xml

            // The read-only Ports view wraps the m_ports list itself, so it stays valid while
            // UpdatePorts clears and refills that list.
            Ports = new ReadOnlySortedList<byte, DpiPort>( m_ports );
            // The value objects and the upload and download helpers all take this node. They are
            // created here, before anything can read them through the properties.
            m_writeEnabled = new DpiWriteEnabledValue( this );
            m_uploadNode = new DpiUploadNode( this );
            m_downloadNode = new DpiDownloadNode( this );
            m_statusFeedback = new DpiStatusFeedbackValue( this );
            m_commandReference = new DpiCommandReferenceValue( this );
            m_control = new DpiControl( this );

            // The command reference and the control are the only objects here that need an
            // explicit Initialize call.
            m_commandReference.Initialize();
            m_control.Initialize();
            // The XML definition is parsed before PortManagement is created, because
            // PortManagement is given it.
            m_dpiNodeXml = new DpiNodeXml( xmlNode );
            PortManagement = new DpiPortManagement( this, m_dpiNodeXml );


            #endregion

            // Reports version 1.0 and that initialization came from XML.
            return new InitResult( Version1, InitializeFrom.Xml );
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Disposes the control only when called from Dispose; the base class handles
                // everything else.
                m_control.Dispose();
            }

            base.Dispose( disposing );
        }

        #endregion

        #region UploadModuleData

        public override ResponseMessage UploadModuleData( LongTaskData taskData )
        {
            var uploadOptions = DpiUploadOptions.None;
            var stdDrvConnection = Connection as IStdDrvConnection;

            // Piecemeal uploading is used only when the connection is a standard drive connection
            // whose options have the Piecemeal bit set.
            if( !ReferenceEquals( stdDrvConnection, null ) && stdDrvConnection.Options.IsBitSetUInt32( StdDrvConnectionOptions.Piecemeal ) )
            {
                uploadOptions = DpiUploadOptions.Piecemeal;
            }

            // The module data upload runs synchronously at message priority 2.
            return UploadNode.SynchronousRead( taskData, uploadOptions, MessagePriority.Priority2 );
        }

        #endregion

        #region CanUploadFull

        public override bool CanUploadFull
        {
            get
            {
                // The base class rules come first. After that, only a primary module reporting
                // boot mode blocks a full upload; a primary module without device info does not.
                var result = base.CanUploadFull;

                if( !result ) { return false; }

                IDpiDeviceInfoClass drive;

                if( PrimaryModule.Data_TryGetValue( out drive ) &&
                    DpiInterpreter.IsInBootMode( drive.SupportBits.LastRead.Value_Data ) )
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region AreIdsCompatible

        /// <summary>
        /// Ares the ids compatible for config.
        /// </summary>
        /// <param name="id1">The id1.</param>
        /// <param name="id2">The id2.</param>
        /// <param name="compatibleFamilyCodes">The compatible family codes.</param>
        /// <returns></returns>
        public bool AreIdsCompatibleForConfig( DpiId id1, DpiId id2, IList<byte> compatibleFamilyCodes )
        {
            // With no options, host config codes are also compared.
            return AreIdsCompatibleForConfig( id1, id2, compatibleFamilyCodes, CompatabilityOptions.None );
        }

        /// <summary>
        /// Ares the ids compatible for config.
        /// </summary>
        /// <param name="id1">The id1.</param>
        /// <param name="id2">The id2.</param>
        /// <param name="compatibleFamilyCodes">The compatible family codes.</param>
        /// <param name="options">the compatibility options</param>
        /// <returns></returns>
        public bool AreIdsCompatibleForConfig( DpiId id1, DpiId id2, IList<byte> compatibleFamilyCodes, CompatabilityOptions options )
        {
            // A null on either side is never compatible.
            if( ReferenceEquals( id1, null ) || ReferenceEquals( id2, null ) )
            {
                return false;
            }

            var sid1 = id1 as DpiSiId;
            var sid2 = id2 as DpiSiId;

            // A virtual id (DpiSiId) is never compatible with a plain id.
            if( ReferenceEquals( sid1, null ) != ReferenceEquals( sid2, null ) )
            {
                return false;
            }

            if( !ReferenceEquals( sid1, null ) )
            {
                // Two virtual ids also need hosts with equal brand and family codes. Their host
                // config codes must match too when id1 is config-level, unless IgnoreHostConfig is
                // set.
                if( sid1.HostId.BrandCode != sid2.HostId.BrandCode || sid1.HostId.FamilyCode != sid2.HostId.FamilyCode )
                {
                    return false;
                }

                if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( id1 ) && ( ( sid1.HostId.ConfigCode != sid2.HostId.ConfigCode ) && !options.IsBitSetUInt16( CompatabilityOptions.IgnoreHostConfig ) ) )
                {
                    return false;
                }
            }

            // For family-level ids, equal families are compatible whatever their config codes. A
            // different family is accepted only when compatibleFamilyCodes lists it. Example: id1
            // family 0x20, id2 family 0x21 and the list [0x21] give true; a null list gives false.
            if( m_dpiNodeXml.ModulesByFamily.IsIdInRange( id1 ) )
            {
                if( id1.FamilyCode != id2.FamilyCode )
                {
                    if( compatibleFamilyCodes != null )
                    {
                        // The range test keeps the byte cast from wrapping, so family 0x121 is not
                        // mistaken for 0x21.
                        if( id2.FamilyCode < 0 || id2.FamilyCode > byte.MaxValue || !compatibleFamilyCodes.Contains( (byte)id2.FamilyCode ) )
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( id1 ) )
            {
                // Config-level ids need equal family codes and equal config codes.
                if( id1.FamilyCode != id2.FamilyCode || id1.ConfigCode != id2.ConfigCode )
                {
                    return false;
                }
            }
            else
            {
                // Ids in neither range are never compatible.
                return false;
            }

            // Custom codes and versions play no part in this check.
            return true;
        }

        #endregion

        #region ComparePorts

        /// <summary>
        /// Classifies how two ports differ, as DpiPortDifference flags. Missing, Type, UnknownDpi,
        /// BootMode and HostType are returned on their own; Rating, Revision, Series and
        /// HostRevision add up. Example: family-level ids with the same family, different configs
        /// and different normal versions give Rating | Revision, plus Series when the product
        /// series numbers differ.
        /// </summary>
        private DpiPortDifference ComparePorts( DpiPort first, DpiPort second )
        {
            var retVal = DpiPortDifference.None;

            if( ReferenceEquals( first, null ) || ReferenceEquals( second, null ) )
            {
                return DpiPortDifference.Missing;
            }

            // The layouts differ when one port is dual and the other is not, or when one is purely
            // real and the other is not.
            if( first.IsDual != second.IsDual || first.IsPureReal != second.IsPureReal )
            {
                return DpiPortDifference.Type;
            }

            IDpiDeviceInfoClass firstDeviceInfo;
            // The results of these lookups are not checked. The device info is dereferenced
            // further down, so both default modules must carry it whenever their rating tables are
            // present.
            first.DefaultModule.Data_TryGetValue( out firstDeviceInfo );

            IDpiDeviceInfoClass secondDeviceInfo;
            second.DefaultModule.Data_TryGetValue( out secondDeviceInfo );

            IDpiRatingTable firstRating;
            first.DefaultModule.Data_TryGetValue( out firstRating );
            IDpiRatingTable secondRating;
            second.DefaultModule.Data_TryGetValue( out secondRating );

            // A missing rating table on either side stops the comparison as UnknownDpi.
            if( firstRating.IsNull()
                || secondRating.IsNull() )
            {
                if( logger.IsWarnEnabled )
                {
                    logger.Warn( "Comparing Ports where one of them is an unknown type" );
                }
                return DpiPortDifference.UnknownDpi;
            }

            // BasicId is the id used for all the type, rating and revision tests that follow.
            var firstDpiId = first.BasicId;
            var secondDpiId = second.BasicId;

            // For family-level ids, a different family is a Type change unless firstDeviceInfo
            // lists it as compatible. A config difference only adds Rating.
            if( m_dpiNodeXml.ModulesByFamily.IsIdInRange( firstDpiId ) )
            {
                if( firstDpiId.FamilyCode != secondDpiId.FamilyCode )
                {
                    if( secondDpiId.FamilyCode < 0 || secondDpiId.FamilyCode > byte.MaxValue || !firstDeviceInfo.CompatibleFamilyCodes.Contains( (byte)secondDpiId.FamilyCode ) )
                    {
                        return DpiPortDifference.Type;
                    }
                }
                if( firstDpiId.ConfigCode != secondDpiId.ConfigCode )
                {
                    retVal |= DpiPortDifference.Rating;
                }
            }
            else if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( firstDpiId ) )
            {
                // For config-level ids, any difference in family or config is a Type change.
                if( firstDpiId.FamilyCode != secondDpiId.FamilyCode || firstDpiId.ConfigCode != secondDpiId.ConfigCode )
                {
                    return DpiPortDifference.Type;
                }
            }
            else
            {
                if( logger.IsWarnEnabled )
                {
                    logger.Warn( "Comparing Ports where it is unknown if they are family or config common (drive/peripheral/etc)" );
                }
                return DpiPortDifference.Type;
            }

            // Boot mode on either side is reported only after the type checks have passed.
            if( DpiInterpreter.IsInBootMode( firstDeviceInfo.SupportBits.LastRead.Value_Data ) ||
                DpiInterpreter.IsInBootMode( secondDeviceInfo.SupportBits.LastRead.Value_Data ) )
            {
                return DpiPortDifference.BootMode;
            }

            // A difference in normal or custom version adds Revision, and adds Series as well when
            // the product series numbers differ.
            if( firstDpiId.NormalVersion != secondDpiId.NormalVersion ||
                firstDpiId.CustomVersion != secondDpiId.CustomVersion )
            {
                retVal |= DpiPortDifference.Revision;
                if( firstDeviceInfo.ProductSeriesNumber != secondDeviceInfo.ProductSeriesNumber )
                {
                    retVal |= DpiPortDifference.Series;
                }
            }

            // A different custom code is treated as a rating difference.
            if( firstDpiId.CustomCode != secondDpiId.CustomCode )
            {
                retVal |= DpiPortDifference.Rating;
            }

            // Host ids are examined only when they differ. A host version change adds
            // HostRevision. A different host brand, family or custom code, or a different config
            // on a config-level host, returns HostType on its own.
            if(first.HostId != second.HostId)
            {
                if( first.HostId.Version != second.HostId.Version )
                {
                    retVal |= DpiPortDifference.HostRevision;
                }

                if( first.HostId.BrandCode != second.HostId.BrandCode ||
                    first.HostId.FamilyCode != second.HostId.FamilyCode ||
                    first.HostId.CustomCode != second.HostId.CustomCode )
                {
                    return DpiPortDifference.HostType;
                }

                if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( first.HostId ) &&
                    first.HostId.ConfigCode != second.HostId.ConfigCode )
                {
                    return DpiPortDifference.HostType;
                }
            }

            // When the first port supports the rating table, the last read rating codes and active
            // rating options must match; otherwise Rating is added.
            if( firstRating.Supported )
            {
                if( firstRating.RatingCode.LastRead.Value_Data != secondRating.RatingCode.LastRead.Value_Data || firstRating.ActiveRatingOptions.LastRead.Value_Data != secondRating.ActiveRatingOptions.LastRead.Value_Data )
                {
                    retVal |= DpiPortDifference.Rating;
                }
            }

            return retVal;
        }


        #endregion

        #region AreModulesCompatible

        /// <summary>
        /// Determines whether two modules are compatible with each other
        /// </summary>
        /// <param name="module1">The module1.</param>
        /// <param name="module2">The module2.</param>
        /// <returns>
        /// 	<c>true</c> if [is compatible with] [the specified module1]; otherwise, <c>false</c>.
        /// </returns>
        public bool AreModulesCompatible( Module module1, Module module2, CompatabilityOptions options )
        {
            // The same reference, including two nulls, is compatible.
            if( ReferenceEquals( module1, module2 ) )
            {
                return true;
            }

            // Exactly one null is not compatible.
            if( ReferenceEquals( module1, null ) != ReferenceEquals( module2, null ) )
            {
                return false;
            }

            DpiId id1, id2;

            id1 = module1.ModuleID as DpiId;
            id2 = module2.ModuleID as DpiId;

            if( ReferenceEquals( id1, null ) || ReferenceEquals( id2, null ) )
            {
                // This should never happen, modules are always DpiIds
                return false;
            }

            IDpiDeviceInfoClass info1;

            // Without device info on module1 there is no list of compatible families, so the
            // modules count as incompatible.
            if( !module1.Data_TryGetValue( out info1 ) )
            {
                // 'Data_GetValue' should never fail at this point.
                // The DpiDeviceInfo class is attached at beginning
                return false;
            }

            // The compatible families come from module1's device info, so swapping the arguments
            // can change the answer.
            return AreIdsCompatibleForConfig( id1, id2, info1.CompatibleFamilyCodes, options );
        }

        public override bool AreModulesCompatible( Module module1, Module module2 )
        {
            return AreModulesCompatible( module1, module2, CompatabilityOptions.None );
        }

        #endregion

        #region GetNewNodes

        /// <summary>
        /// Gets a list of DpiNewDrive objects that represent the Drives available to swap into
        /// this instance.
        /// </summary>
        /// <returns>A List holding DpiNewDrive objects</returns>
        public override IList<INewDeviceData> GetNewNodes()
        {
            var retVal = new List<INewDeviceData>();

            // Each candidate drive is built in a scratch offline clone, so this node's own tree is
            // never touched. The clone is disposed once all candidates have been read.
            DpiNode nodeBuf = (DpiNode)CloneAndInitOffline();

            // Keys of families, or of family and config pairs, that have already been offered, so
            // that each appears only once.
            var alreadyAdded = new HashSet<uint>();
            // Every family/custom database entry for the node's brand is a candidate.
            List<ValuePair<DpiId, IDatabaseSearcher>> detailedList = DpiId.GetAllFamilyCustom( DatabaseSearcher, m_dpiNodeXml.Brand );
            ValuePair<DpiId, DpiSiId> newDrive;
            INewDeviceData added;
            
            foreach( ValuePair<DpiId, IDatabaseSearcher> pair in detailedList )
            {
                // Only families that the node definition allows as primary modules are offered.
                if( m_dpiNodeXml.CanBePrimaryModule( pair.Value1.FamilyCode ) )
                {
                    // Config-level families give one entry for each config code allowed as
                    // primary. Other families give a single entry, taken from the first database
                    // found at custom level.
                    if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( pair.Value1 ) )
                    {
                        foreach( ValuePair<DpiId, IDatabaseSearcher> configPair in DpiId.GetAllConfigs( pair.Value2, pair.Value1 ) )
                        {
                            if( m_dpiNodeXml.CanBePrimaryModule( configPair.Value1.FamilyCode, configPair.Value1.ConfigCode ) )
                            {
                                if( DpiId.TryGetFirstDatabaseInConfig( configPair.Value2, null, configPair.Value1, true, DpiIdType.None, out newDrive ) )
                                {
                                    added = GetNewNodeData( newDrive, nodeBuf, true, alreadyAdded );
                                    if( added != null )
                                    {
                                        retVal.Add( added );
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if( DpiId.TryGetFirstDatabaseInCustom( pair.Value2, null, pair.Value1, true, DpiIdType.None, out newDrive ) )
                        {
                            added = GetNewNodeData( newDrive, nodeBuf, false, alreadyAdded );
                            if( added != null )
                            {
                                retVal.Add( added );
                            }
                        }
                    }
                }
            }

            nodeBuf.Dispose();
            // Sorted by Name with the invariant NaturalStringComparer.
            retVal.Sort( (a, b) => { return NaturalStringComparer.InvariantInstance.Compare( a.Name, b.Name ); } );
            return retVal;
        }

        /// <summary>
        /// Builds the INewDeviceData.
        /// </summary>
        /// <param name="foundDb">The ids.</param>
        /// <param name="nodeBuf">The node buffer.</param>
        /// <param name="isConfigLevelDrive">wether this is a config leve drive</param>
        /// <param name="alreadyAdded">the family (and config) codes already added</param>
        /// <returns></returns>
        private INewDeviceData GetNewNodeData( ValuePair<DpiId, DpiSiId> foundDb, DpiNode nodeBuf, bool isConfigLevelDrive, HashSet<uint> alreadyAdded )
        {
            // Module.Create attaches the module to the scratch node; a null module drops the
            // candidate.
            Module buildMod = Module.Create( foundDb.Value1, nodeBuf ).ResponseData;
            if( buildMod.IsNull() ) { return null; }
            ModuleSet buildSet = new ModuleSet();
            // Puts the candidate at port 0 of the scratch node, replacing the previous candidate,
            // and rebuilds the clone's port cache before the module's data is read.
            Element_SetAt( nodeBuf, 0, buildSet );
            Element_SetAt( buildSet, 0, buildMod );
            nodeBuf.UpdatePorts();

            if( isConfigLevelDrive )
            {
                // The config-level key packs the config code above the family code: family 0x20
                // with config 3 gives 0x20 + 0x300 = 0x320. A key that is already present drops
                // the candidate.
                if( !alreadyAdded.Add( foundDb.Value1.FamilyCode + ( foundDb.Value1.ConfigCode << 8 ) ) )
                {
                    return null;
                }
            }
            else
            {
                // Drives that are not config-level use the family code alone as their key.
                if( !alreadyAdded.Add( foundDb.Value1.FamilyCode ) )
                {
                    return null;
                }
            }
            


            IDpiDeviceInfoClass info;
            // Built before the checks; a candidate that fails them is simply discarded.
            DpiNewDrive retVal = new DpiNewDrive( nodeBuf, foundDb.Value1, foundDb.Value2, isConfigLevelDrive );
            if( !buildMod.Data_TryGetValue( out info ) )
            {
                return null;
            }
            // The device info must be fully initialized before it can supply the name and the
            // image.
            if( info.InitResult.InitAmount != InitializedAmount.FinalInitialized )
            {
                return null;
            }
            retVal.Image = info.Image;
            // Custom code 0 takes the family text; other custom codes take the customization text.
            if( foundDb.Value1.CustomCode == 0 )
            {
                retVal.Name = info.FamilyText;
            }
            else
            {
                retVal.Name = info.CustomizationText;
            }
            // Once a family-level drive is offered, its compatible families are marked as added
            // too, so later families in the list that are compatible with it are skipped. Which
            // one of them appears therefore depends on the order of the list.
            if( !isConfigLevelDrive )
            {
                foreach( byte b in info.CompatibleFamilyCodes )
                {
                    alreadyAdded.Add( b );
                }
            }



            return retVal;
        }

        #endregion

        #region GetNewConfigObj

        public override MelvizaNodeStore GetNewConfigObj()
        {
            // Empty store that SaveConfigData fills and LoadConfigurationData reads.
            return new DpiNodeConfigData();
        }

        #endregion



        #region SaveConfigData

        /// <summary>
        /// Saves the current node configuration, but leaves out all of the module data
        /// so it can be saved safely.
        /// </summary>
        /// <param name="saveObject">The configuration object.</param>
        /// <param name="modules">The modules.</param>
        protected override void SaveConfigData( out MelvizaNodeStore saveObject, out List<Module> modules )
        {
            // modules receives every module in port order, and the store records only indexes into
            // this list.
            modules = new List<Module>();
            bool isReal, connectedIsReal;
            // The primary and connected modules are recorded by port number, or -1 when they are
            // not on this node. A null ConnectedModule gives -1 with ConnectedPortIsReal false.
            var primaryPort = GetPort( PrimaryModule, out isReal );
            var connectedPort = GetPort( ConnectedModule, out connectedIsReal );

            int primary = -1;
            int connected = -1;

            if( !ReferenceEquals( primaryPort, null ) )
            {
                primary = primaryPort.Number;
            }
            if( !ReferenceEquals( connectedPort, null ) )
            {
                connected = connectedPort.Number;
            }

            var bootModePorts = new HashSet<int>();
            DpiNodeConfigData retVal = new DpiNodeConfigData { Ports = new Dictionary<int, ValuePair<int, int>>(), PrimaryPort = primary, ConnectedPort = connected, ConnectedPortIsReal = connectedIsReal };

            #region Boot mode ports
            // The device info is looked up by its interface GUID without triggering
            // initialization.
            var virguid = typeof( IDpiDeviceInfoClass ).GUID;
            ModuleData data;
            // Keys are sorted so that the modules list and its indexes come out in ascending port
            // order.
            var keys = SubElements.Keys.ToList();
            keys.Sort();
            foreach( var key in keys )
            {
                var pair = (ModuleSet)SubElements[key];
                SubElement curSe;
                var primIndex = -1;
                var virtIndex = -1;
                // Example: port 0 with a real module and port 2 with both modules give modules [p0
                // real, p2 real, p2 virtual] and Ports {0: (0, -1), 2: (1, 2)}.
                if( pair.SubElements.TryGetValue( 0, out curSe ) )
                {
                    primIndex = modules.Count;
                    modules.Add( (Module)curSe );
                    // A port counts as being in boot mode when fully initialized device info on
                    // either of its modules reports it. Device info that is not yet initialized is
                    // ignored.
                    if( ( (Module)curSe ).Data.TryGetValue_NoInitialize( virguid, out data ) && data.InitResult.InitAmount == InitializedAmount.FinalInitialized
                        && DpiInterpreter.IsInBootMode( ( (IDpiDeviceInfoClass)data ).SupportBits.LastRead.Value_Data ) )
                    {
                        bootModePorts.Add( pair.Index );
                    }
                }
                if( pair.SubElements.TryGetValue( 1, out curSe ) )
                {
                    virtIndex = modules.Count;
                    modules.Add( (Module)curSe );
                    if( ( (Module)curSe ).Data.TryGetValue_NoInitialize( virguid, out data ) && data.InitResult.InitAmount == InitializedAmount.FinalInitialized
                        && DpiInterpreter.IsInBootMode( ( (IDpiDeviceInfoClass)data ).SupportBits.LastRead.Value_Data ) )
                    {
                        bootModePorts.Add( pair.Index );
                    }
                }
                // Empty module sets are not saved.
                if( primIndex != -1 || virtIndex != -1 )
                {
                    retVal.Ports.Add( pair.Index, new ValuePair<int, int>( primIndex, virtIndex ) );
                }
            }
            retVal.BootModePorts = bootModePorts;
            #endregion

            saveObject = retVal;
        }

        #endregion

        #region GetTotalLoadRatio

        /// <summary>
        /// Gets the total load ratio.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        protected override uint GetConfigLoadRatio( Module module )
        {
            // Port 0 weighs 100, and every other port weighs 20, as does a module that is not on
            // this node. UploadConfigData uses the same weights for its progress subtasks.
            var retVal = 20u;

            bool isReal;
            var port = GetPort( module, out isReal );

            if( port.RefEquals( null ) )
            {
                return 20u;
            }

            if( port.Number == 0 )
            {
                return 100u;
            }

            return retVal;
        }

        protected override uint GetDefinitionLoadRatio( Module module )
        {
            // Uses the same weights as GetConfigLoadRatio.
            var retVal = 20u;

            bool isReal;
            var port = GetPort( module, out isReal );

            if( port.RefEquals( null ) )
            {
                return 20u;
            }

            if( port.Number == 0 )
            {
                return 100u;
            }

            return retVal;
        }

        #endregion

        #region LoadConfigData

        protected override ResultInfo LoadConfigurationData( MelvizaNodeStore loadObject, List<Module> modules, LoadConfigOptions options )
        {
            // The cast throws for a store that was not created by GetNewConfigObj.
            var config = (DpiNodeConfigData)loadObject;

            // Stores saved without boot-mode data load as having no boot-mode ports.
            if( config.BootModePorts.IsNull() )
            {
                config.BootModePorts = new HashSet<int>();
            }

            Module primaryMod;
            // Before anything changes, the saved primary module must carry the node's brand;
            // otherwise ArgumentException is thrown outside the try block. A PrimaryPort with no
            // saved module skips the check.
            if( config.Ports.ContainsKey( config.PrimaryPort )  )
            {
                var mods = config.Ports[config.PrimaryPort];
                if( mods.Value1 >= 0 )
                { 
                    primaryMod = modules[config.Ports[config.PrimaryPort].Value1];

                    if( ( primaryMod.ModuleID as DpiId ).BrandCode != m_dpiNodeXml.Brand )
                    {
                        throw new ArgumentException( @"ID of PrimaryModule must have proper brand code: " + m_dpiNodeXml.Brand, "loadObject" );
                    }
                }
            }

            #region Init
            try
            {
                var portInfo = new DpiPortInfo();
                portInfo.ID = new ValuePair<DpiId, DpiSiId>();
                // Collects the change texts for each port in strings, along with the changed ports
                // that are raised at the end.
                var adjuster = new DpiAdjustPeripherals( this );
                var strings = new List<string>();
                // Snapshot of the current modules for each port number. Entries replaced by the
                // load are set to null below, so whatever remains afterwards is removed.
                var portBuf = new Dictionary<byte, DpiPort>();

                ConnectedPortNumber = config.ConnectedPort;

                foreach( var port in Ports.Values )
                {
                    portBuf.Add( port.Number, new DpiPort { Real = port.Real, Virtual = port.Virtual } );
                }

                // Maps each current module, by reference, to the port it sits on now, before the
                // tree changes.
                var moduleDefaultDb = new Dictionary<Module, int>( RefEqualityComparer<Module>.Instance );
                foreach( var port in Ports.Values )
                {
                    moduleDefaultDb.Add( port.DefaultModule, port.Number );
                    // A virtual module beside a real one is found by its port as well, for a
                    // loaded port that keeps only the virtual module.
                    if( port.Real != null && port.Virtual != null )
                    {
                        moduleDefaultDb.Add( port.Virtual, port.Number );
                    }
                }

                foreach( var pair in config.Ports )
                {
                    var mustReload = true;
                    // Non-zero ports that were saved in boot mode are not restored while wholly
                    // offline; port 0 is always restored.
                    if( pair.Key != 0 && config.BootModePorts.Contains( pair.Key ) && Connection.IsWhollyOffline() ) { continue; }
                    

                    ModuleSet mods;
                    // Reuses the existing module set for this port number, or adds a new empty
                    // one.
                    if( SubElements.ContainsKey( pair.Key ) )
                    {
                        mods = (ModuleSet)SubElements[pair.Key];
                    }
                    else
                    {
                        mods = new ModuleSet();
                        Element_Add( this, pair.Key, mods );
                    }

                    var port = new DpiPort { Node = this, Number = (byte)pair.Key };
                    portInfo.Port = -1;
                    if( pair.Value.Value1 >= 0 )
                    {
                        var mod = modules[pair.Value.Value1];
                        // A module that is not yet attached to a node needs no reload, so no
                        // original port is looked up for it.
                        if( mod.Node.IsNull() )
                        {
                            mustReload = false;
                        }
                        port.Real = mod;
                        port.DpiId = (DpiId)mod.ModuleID;
                        Element_SetAt( mods, 0, mod );
                        portInfo.Port = pair.Key;
                        portInfo.OriginalPort = -1;
                        portInfo.ID.Value1 = (DpiId)mod.ModuleID;

                        // PrimaryModule is taken only from the real module of the saved primary
                        // port. ConnectedModule is taken from the real or the virtual module, as
                        // ConnectedPortIsReal says.
                        if( pair.Key == config.PrimaryPort )
                        {
                            PrimaryModule = mod;
                        }

                        if( pair.Key == config.ConnectedPort && config.ConnectedPortIsReal )
                        {
                            ConnectedModule = mod;
                        }

                        // The old real module at this port number has been replaced, so it is
                        // taken off the removal list.
                        if( portBuf.ContainsKey( (byte)pair.Key ) )
                        {
                            portBuf[(byte)pair.Key].Real = null;
                        }
                    }
                    else
                    {
                        portInfo.ID.Value1 = null;
                    }
                    if( pair.Value.Value2 >= 0 )
                    {
                        var mod = modules[pair.Value.Value2];
                        if( mod.Node.IsNull() )
                        {
                            mustReload = false;
                        }
                        port.Virtual = mod;
                        // Set after the real module's id, so when both modules are present this
                        // local port keeps the virtual module's main id.
                        port.DpiId = ( (DpiSiId)mod.ModuleID ).GetMainId();
                        Element_SetAt( mods, 1, mod );
                        portInfo.Port = pair.Key;
                        portInfo.OriginalPort = -1;
                        portInfo.ID.Value2 = (DpiSiId)mod.ModuleID;

                        if( pair.Key == config.ConnectedPort && !config.ConnectedPortIsReal )
                        {
                            ConnectedModule = mod;
                        }

                        if( portBuf.ContainsKey( (byte)pair.Key ) )
                        {
                            portBuf[(byte)pair.Key].Virtual = null;
                        }
                    }
                    else
                    {
                        portInfo.ID.Value2 = null;
                    }
                    // Only ports that received at least one module report a change.
                    if( portInfo.Port >= 0 )
                    {
                        if( mustReload )
                        {
                            // This lookup uses the port layout from before the load, because
                            // UpdatePorts has not run yet. Its result is the port the loaded
                            // module came from.
                            portInfo.OriginalPort = moduleDefaultDb[port.DefaultModule];
                        }
                        adjuster.GetStringText( portInfo, this, strings );
                    }
                }

                // Old modules that the load did not replace are removed. Port -1 together with
                // OriginalPort set describes a removal to the adjuster.
                foreach( var pair in portBuf )
                {
                    var primary = !pair.Value.Real.RefEquals( null );
                    var virtual1 = !pair.Value.Virtual.RefEquals( null );
                    if( primary || virtual1 )
                    {
                        var mods = (ModuleSet)Element_GetAt( this, pair.Key );
                        portInfo.Port = -1;
                        portInfo.OriginalPort = pair.Key;

                        if( primary )
                        {
                            portInfo.ID.Value1 = (DpiId)pair.Value.Real.ModuleID;
                            Element_Remove( mods, 0 );
                        }
                        else
                        {
                            portInfo.ID.Value1 = null;
                        }

                        if( virtual1 )
                        {
                            // The removed virtual module's id is rebuilt with the current primary
                            // module's id as host, so PrimaryModule must be set at this point.
                            portInfo.ID.Value2 = new DpiSiId( (DpiId)pair.Value.Virtual.ModuleID, (DpiId)PrimaryModule.ModuleID );
                            Element_Remove( mods, 1 );
                        }
                        else
                        {
                            portInfo.ID.Value2 = null;
                        }

                        // A module set left empty is removed from the node.
                        if( mods.SubElements.Count == 0 )
                        {
                            Element_Remove( this, pair.Key );
                        }
                        adjuster.GetStringText( portInfo, this, strings );

                        if( primary )
                        {
                            if( virtual1 && SubElements.ContainsKey( pair.Key ) )
                            {
                                Element_Remove( this, pair.Key );
                            }
                        }
                    }
                }
                // The ports are rebuilt only after every element change has been made.
                UpdatePorts();

                if( !m_dynamicInitOnly )
                {
                    InitAllModules( new ProgressTask( null, null ) );
                }
                // Listeners receive the changed ports that the adjuster collected.
                OnPortsChanged( new DpiPortsChanged( adjuster.ChangedPorts ) );

            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: LoadConfigData2", x );
                }
                // Any failure after validation is returned as an ExceptionResult. Element changes
                // made up to that point are not undone.
                return new ExceptionResult( x );
            }
            #endregion

            // Returns the combined initialization result of the node.
            return TotalInitResult;
        }

        protected override ResultInfo LoadConfigurationData( ModuleId id )
        {

            #region Test given ID
            // Invalid ids throw ArgumentException before the node is changed in any way.
            var dpiId = id as DpiId;

            if( ReferenceEquals( dpiId, null ) )
            {
                throw new ArgumentException( "ID must be a DPI ID", "id" );
            }

            if( dpiId.BrandCode != m_dpiNodeXml.Brand )
            {
                throw new ArgumentException( "ID must have proper brand code: " + m_dpiNodeXml.Brand, "id" );
            }

            #endregion

            #region Init
            try
            {
                // The module is created before the node is cleared, so a failed create leaves the
                // existing tree as it was.
                var result = Module.Create( id, this );

                if( !result.ResultInfo.IsSuccess )
                {
                    return result.ResultInfo;
                }

                var module = result.ResponseData;

                // The whole tree is replaced by a single port 0 that holds the new module as its
                // real module.
                Element_Clear( this );

                var mods = new ModuleSet();
                Element_SetAt( this, 0, mods );
                Element_SetAt( mods, 0, module );

                UpdatePorts();
                if( !m_dynamicInitOnly )
                {
                    module.InitializeChildren();
                }
                // An initialization failure returns before PrimaryModule is set.
                if( !module.DataInitResult.IsSuccess )
                {
                    return module.DataInitResult;
                }
                PrimaryModule = module;
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: LoadConfigData1", x );
                }
                return new ExceptionResult( x );
            }

            // No connected port is known for a node built from an id.
            ConnectedPortNumber = -1;

            #endregion

            // Ports that port management reports as required get a default peripheral. Errors in
            // that step are only logged, and the load still returns success.
            var requiredPorts = PortManagement.GetRequiredPorts();
            if( requiredPorts.ResultInfo.IsSuccess && requiredPorts.ResponseData.Count > 0 )
            {
                CreateFixedPeripherals( requiredPorts.ResponseData );
            }

            return ResultInfo.GetSuccessResult();
        }


        /// <summary>
        /// For each required port, takes the first peripheral option list and tries its adds aimed
        /// at that port until one DoDisplace succeeds. Failures are logged, and the next candidate
        /// or the next port is tried.
        /// </summary>
        private void CreateFixedPeripherals( List<byte> portList )
        {
            foreach( var port in portList )
            {
                var allOptions = PortManagement.GetNewPeripherals( port );

                if( !allOptions.ResultInfo.IsSuccess )
                {
                    logger.Error( string.Format( "PortManagement.GetNewPeripherals returned error for port {0}", port ) );
                    continue;
                }

                if( allOptions.ResponseData.Count == 0 )
                {
                    logger.Error( string.Format( "Port management returned no peripherals for required port: {0}", port ) );
                    continue;
                }

                foreach( var item in allOptions.ResponseData[0].ValidAdds )
                {
                    if( item.NewPortNumber == port )
                    {
                        var result = PortManagement.DoDisplace( item );
                        if( result.IsSuccess )
                        {
                            break;
                        }
                        logger.Error( string.Format( "DoDisplace returned an error for port {0}", port ) );
                    }
                }
            }
        }

        #region UpdatePorts

        /// <summary>
        /// Rebuilds m_ports from the element tree. Each module set becomes a DpiPort keyed by its
        /// index, with the real module from index 0 and the virtual module from index 1. The real
        /// module's id is read last, so it takes precedence over the virtual main id when both
        /// exist.
        /// </summary>
        private void UpdatePorts()
        {
            m_ports.Clear();
            DpiId dpiId = null;
            foreach( var pair in SubElements )
            {
                var mods = pair.Value as ModuleSet;
                Module primary = null;
                Module virtual1 = null;
                SubElement curSe;

                if( mods.SubElements.TryGetValue( 1, out curSe ) )
                {
                    virtual1 = (Module)curSe;
                    dpiId = ( (DpiSiId)virtual1.ModuleID ).GetMainId();
                }
                if( mods.SubElements.TryGetValue( 0, out curSe ) )
                {
                    primary = (Module)curSe;
                    dpiId = (DpiId)primary.ModuleID;
                }

                var port = new DpiPort { Real = primary, Virtual = virtual1, DpiId = dpiId, Number = (byte)pair.Key, Node = this };
                m_ports[port.Number] = port;
            }
        }

        #endregion

        #region UploadConfigData

        /// <summary>
        /// Uploads the Node's configuration from the device.
        /// </summary>
        /// <param name="taskData">Task to subdivide... there is no simple way to provide this functionality</param>
        /// <returns></returns>
        protected override ResponseMessage UploadConfigData( LongTaskData taskData )
        {
            // Stays a success unless the port check in Test700SDriveLogix or the serial number
            // read replaces it; it is returned at the end.
            ResultInfo retVal = ResultInfo.GetSuccessResult();

            taskData.ProgressTask.UpdateCompletion( Resources.UploadingNodeData );
            // A node whose read check reports that it must go online cannot upload.
            var canUse = CanRead();

            if( !canUse.IsSuccess )
            {
                return new ResponseMessage( null, canUse, DateTime.UtcNow );
            }
            if( canUse.CanWork == CanWork.NeedOnline )
            {
                return new ResponseMessage( null, new ResultInfo( CommonStrings.OfflineUploadError() ), DateTime.UtcNow );
            }

            DpiPortsChanged ports = new DpiPortsChanged();
            bool hasVirtualsData = false;

            // Every current port is recorded as removed before the tree is cleared. Added ports
            // are recorded as the upload finds them.
            foreach( var item in Ports.Values )
            {
                ports.ChangedPorts.Add( new DpiPortChange( item.Number, -1 ) );
            }

            // From here on the node is empty; early returns after this point leave it empty or
            // partly built.
            m_ports.Clear();
            Element_Clear( this );

            try
            {
                if( taskData.ProgressTask.Cancel )
                {
                    return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                }

                #region Get Connected Port

                ResponseMessage<Module> moduleResult;
                // Connected port number from the device. A negative value means there is none,
                // which also ends the retry loop below.
                var connectedResponse = Translator.GetConnectedPort();
                if( !connectedResponse.ResultInfo.IsSuccess )
                {
                    return connectedResponse;
                }
                if( taskData.ProgressTask.Cancel )
                {
                    return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                }

                ConnectedPortNumber = connectedResponse.ResponseData;

                #endregion

                #region Get support bits

                var supportResponse = Translator.GetSupportBits( 0, false );

                if( !supportResponse.ResultInfo.IsSuccess )
                {
                    return supportResponse;
                }
                if( taskData.ProgressTask.Cancel )
                {
                    return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                }

                // The extended support bits are read only when the basic bits announce them.
                var hasExtendedSupport = supportResponse.ResponseData.IsBitSetUInt64( DpiProductSupportOptions.ExtendedProductOptions );

                if( hasExtendedSupport )
                {
                    var extSupportResponse = Translator.GetExtendedSupportBits( 0, false );

                    if( !extSupportResponse.ResultInfo.IsSuccess )
                    {
                        return extSupportResponse;
                    }
                    if( taskData.ProgressTask.Cancel )
                    {
                        return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                    }

                    // Virtual ports are read when either VirtualAccess_Router or VirtualObjects is
                    // set. hasVirtualsData, which makes the host lookup run, is true only for
                    // VirtualObjects without VirtualAccess_Router.
                    hasExtendedSupport = extSupportResponse.ResponseData.IsBitSetUInt64( DpiProductExtendedSupportOptions.VirtualAccess_Router );
                    if( !hasExtendedSupport )
                    {
                        hasExtendedSupport = extSupportResponse.ResponseData.IsBitSetUInt64( DpiProductExtendedSupportOptions.VirtualObjects );
                        hasVirtualsData = hasExtendedSupport;
                    }
                }

                #endregion

                ResponseMessage<List<byte>> realPowerPortsResponse;
                ResponseMessage<List<byte>> virtualPowerPortsResponse;
                var counter = 0;

                #region Get List Of Power Ports
                // Reads the real and virtual port lists until the connected port appears in one of
                // them. There are at most ten reads, each one after the first preceded by a 500 ms
                // sleep. If the tenth read still misses the port, one more sleep comes before the
                // failure, about 5 s of sleeping in all.
                do
                {
                    if( counter != 0 )
                    {
                        Thread.Sleep( 500 );
                    }
                    counter++;
                    if( counter > 10 )
                    {
                        // We didn't get consecutive / safe results
                        return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.CantGetPorts, String.Empty ) ), DateTime.UtcNow );
                    }

                    #region Set response values

                    #region Get power ports (real and virtual)
                    // In boot mode only port 0 is used, with no virtual ports, and the loop ends
                    // after a single pass.
                    if( supportResponse.ResponseData.IsBitSetUInt64( DpiProductSupportOptions.DeviceInBootMode ) )
                    {
                        realPowerPortsResponse = new ResponseMessage<List<byte>>( new List<byte>( new byte[] { 0 } ), DateTime.UtcNow );
                        virtualPowerPortsResponse = new ResponseMessage<List<byte>>( new List<byte>(), DateTime.UtcNow );
                    }
                    else
                    {
                        realPowerPortsResponse = Translator.GetRealPorts();
                        if( !realPowerPortsResponse.ResultInfo.IsSuccess ) { return realPowerPortsResponse; }

                        // May rewrite both the connected port and the real port list in place; see
                        // Test700SDriveLogix.
                        retVal = Test700SDriveLogix( connectedResponse, realPowerPortsResponse );
                        if( !retVal.IsSuccess ) { return new ResponseMessage( taskData.UserToken, retVal, DateTime.UtcNow ); }

                        if( taskData.ProgressTask.Cancel )
                        {
                            return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                        }

                        if( hasExtendedSupport )
                        {
                            virtualPowerPortsResponse = Translator.GetActiveVirtualPorts( 0, false, MessagePriority.Priority2 );
                        }
                        else
                        {
                            // Without extended support there are no virtual ports.
                            virtualPowerPortsResponse = new ResponseMessage<List<byte>>( new List<byte>(), DateTime.MinValue );
                        }

                        if( !virtualPowerPortsResponse.ResultInfo.IsSuccess ) { return virtualPowerPortsResponse; }
                    }

                    // A successful read can still carry a message, and the user is then asked
                    // whether to continue without those ports. When both lists carry messages,
                    // their causes are merged into one sorted report, without duplicates.
                    if( realPowerPortsResponse.ResultInfo.ErrorMessage.Message != String.Empty )
                    {
                        // We can proceed as long as virtualPowerPortsResponse contains the connected port
                        if( virtualPowerPortsResponse.ResultInfo.ErrorMessage.Message != String.Empty )
                        {
                            var newRet = ResultInfo.GetSuccessResult();
                            newRet.ErrorMessage = realPowerPortsResponse.ResultInfo.ErrorMessage;
                            foreach( var item in newRet.ErrorMessage.Causes )
                            {
                                if( virtualPowerPortsResponse.ResultInfo.ErrorMessage.Causes.Contains( item ) )
                                {
                                    virtualPowerPortsResponse.ResultInfo.ErrorMessage.Causes.Remove( item );
                                }
                            }
                            newRet.ErrorMessage.Causes.AddRange( virtualPowerPortsResponse.ResultInfo.ErrorMessage.Causes );
                            newRet.ErrorMessage.Causes.Sort();

                            ResultInfoForm report = new ResultInfoForm( newRet, Resources.ContinueWithoutPorts_Question, ResultMessageBoxButtons.AbortIgnore );

                            DialogResult respose = report.ShowDialog();

                            // Answering No cancels the upload; any other answer goes on.
                            if( respose == DialogResult.No )
                            {
                                return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                            }
                        }
                        else
                        {
                            ResultInfoForm report = new ResultInfoForm( realPowerPortsResponse.ResultInfo, Resources.ContinueWithoutPorts_Question, ResultMessageBoxButtons.AbortIgnore );

                            DialogResult respose = report.ShowDialog();

                            if( respose == DialogResult.No )
                            {
                                return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                            }
                        }
                        // We can proceed as long as virtualPowerPortsResponse contains the connected port
                    }
                    else
                    {
                        if( virtualPowerPortsResponse.ResultInfo.ErrorMessage.Message != String.Empty )
                        {
                            ResultInfoForm report = new ResultInfoForm( virtualPowerPortsResponse.ResultInfo, Resources.ContinueWithoutPorts_Question, ResultMessageBoxButtons.AbortIgnore );

                            DialogResult respose = report.ShowDialog();

                            if( respose == DialogResult.No )
                            {
                                return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                            }
                        }
                    }


                    #endregion

                    #endregion

                    if( taskData.ProgressTask.Cancel )
                    {
                        return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow );
                    }

                } while( connectedResponse.ResponseData >= 0
                        && ( !( realPowerPortsResponse.ResponseData.Contains( (byte)connectedResponse.ResponseData )
                                || virtualPowerPortsResponse.ResponseData.Contains( (byte)connectedResponse.ResponseData ) )
                                && ( !supportResponse.ResponseData.IsBitSetUInt64( DpiProductSupportOptions.DeviceInBootMode ) ) ) );

                #endregion

                // One progress weight per module to create, in the order of creation: real ports
                // first (100 for port 0, 20 for the others), then virtual ports except port 0.
                // Example: real [0, 2] and virtual [2, 5] give [100, 20, 20, 20], and taskIndex
                // walks this list.
                var subTaskRatios = new List<uint>();

                foreach( var item in realPowerPortsResponse.ResponseData )
                {
                    if( item == 0 )
                    {
                        subTaskRatios.Add( 100 );
                    }
                    else
                    {
                        subTaskRatios.Add( 20 );
                    }
                }

                foreach( var item in virtualPowerPortsResponse.ResponseData )
                {
                    if( item != 0 )
                    {
                        subTaskRatios.Add( 20 );
                    }
                }

                taskData.ProgressTask.UpdateCompletion( null );

                var subTasks = taskData.ProgressTask.CreateSubTasks( subTaskRatios );


                ResponseMessage<DpiId> idMessage;
                DpiId primaryId = null;

                int taskIndex = 0;
                DpiPort newPort;
                ModuleSet modSet;
                PcccResultInfo comResult;

                // For each real port: read its id, create the module with the next subtask,
                // register the port in m_ports and in the tree, then initialize the module.
                foreach( var curPowerPort in realPowerPortsResponse.ResponseData )
                {
                    idMessage = Translator.GetId( curPowerPort, false );
                    if( !idMessage.ResultInfo.IsSuccess )
                    {
                        comResult = idMessage.ResultInfo as PcccResultInfo;
                        // A PCCC status of 0x10 adds a solution text that names the connected
                        // port.
                        if( comResult.IsNotNull() && comResult.Status == 0x10 )
                        {
                            idMessage.ResultInfo.ErrorMessage.Solutions.Add( string.Format( Resources.LostVirtual_Sol1, connectedResponse.ResponseData ) );
                        }
                        Element_Clear( this );
                        return idMessage;
                    }

                    if( taskData.ProgressTask.Cancel ) { Element_Clear( this ); return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow ); }

                    moduleResult = Module.Create( idMessage.ResponseData, this, subTasks[taskIndex] );

                    if( !moduleResult.ResultInfo.IsSuccess )
                    {
                        return new ResponseMessage( null, moduleResult.ResultInfo, DateTime.UtcNow );
                    }

                    newPort = new DpiPort { Node = this, Number = curPowerPort, DpiId = idMessage.ResponseData, Real = moduleResult.ResponseData };

                    modSet = new ModuleSet();

                    ports.ChangedPorts.Add( new DpiPortChange( -1, curPowerPort ) );
                    m_ports.Add( curPowerPort, newPort );
                    Element_Add( this, curPowerPort, modSet );
                    Element_Add( modSet, 0, newPort.Real );

                    if( !m_dynamicInitOnly )
                    {
                        newPort.Real.InitializeChildren();
                    }

                    taskIndex++;

                    if( taskData.ProgressTask.Cancel ) { Element_Clear( this ); return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow ); }

                    if( !newPort.Real.DataInitResult.IsSuccess )
                    {
                        return new ResponseMessage( null, newPort.Real.DataInitResult, DateTime.UtcNow );
                    }

                    // A matching connected port number makes the real module the ConnectedModule.
                    if( curPowerPort == connectedResponse.ResponseData )
                    {
                        ConnectedModule = newPort.Real;
                    }
                    // Port 0 supplies the primary module, and its id is the default host id for
                    // virtual modules.
                    if( curPowerPort == 0 )
                    {
                        primaryId = idMessage.ResponseData;
                        PrimaryModule = newPort.Real;

                        var devInfo = newPort.Real.Data_GetValue<IDpiDeviceInfoClass>();
                        // The serial number is read now unless the device is in boot mode;
                        // GetCompatibility compares this last read value later.
                        if( devInfo.SerialNumber.IsSupported &&
                            !devInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64( DpiProductSupportOptions.DeviceInBootMode ) )
                        {
                            retVal = UpdateValue.OpeningRead( devInfo.SerialNumber, MessagePriority.Priority2 ).ResultInfo;
                            if( !retVal.IsSuccess )
                            {
                                Element_Clear( this );
                                return new ResponseMessage( null, retVal, DateTime.UtcNow );
                            }
                        }
                    }
                }

                #region Find host for virtual ports

                // With virtual objects, the host id comes from the CSF translator or from the
                // connection path instead of from port 0.
                if( hasVirtualsData )
                {
                    if( Translator.GetType() == typeof( DpiNodeCsfTranslator ) )
                    {
                        var hostResponse = ( Translator as DpiNodeCsfTranslator ).GetHostID();
                        if( !hostResponse.ResultInfo.IsSuccess )
                        {
                            Element_Clear( this );
                            return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.IllegalConfiguration_Header, Resources.NoHost_Message ) ), DateTime.UtcNow );
                        }
                        primaryId = hostResponse.ResponseData;
                    }
                    else
                    {
                        // The path must hold 20 characters starting at the last H_: 4 hex digits
                        // of family, 4 hex of custom, 3 decimal of major, 3 decimal of minor and 4
                        // hex of config. Example: H_000A0003002001000B gives family 10, custom 3,
                        // version 2.1 and config 11. Non-numeric parts throw and end in the
                        // ExceptionResult below.
                        var hostIndex = Connection.ConnectionPath.LastIndexOf( "H_" );
                        if( hostIndex < 0 || Connection.ConnectionPath.Length < hostIndex + 20 )
                        {
                            Element_Clear( this );
                            return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.IllegalConfiguration_Header, Resources.NoHost_Message ) ), DateTime.UtcNow );
                        }

                        var hostFamily = ushort.Parse( Connection.ConnectionPath.Substring( hostIndex + 2, 4 ), NumberStyles.HexNumber );
                        var hostCustom = ushort.Parse( Connection.ConnectionPath.Substring( hostIndex + 6, 4 ), NumberStyles.HexNumber );
                        var hostMajor = ushort.Parse( Connection.ConnectionPath.Substring( hostIndex + 10, 3 ) );
                        var hostMinor = ushort.Parse( Connection.ConnectionPath.Substring( hostIndex + 13, 3 ) );
                        var hostConfig = ushort.Parse( Connection.ConnectionPath.Substring( hostIndex + 16, 4 ), NumberStyles.HexNumber );
                        var hostVersion = new System.Version( hostMajor, hostMinor );
                        var zeroVersion = new System.Version( 0, 0 );

                        // Only the brand code is taken from the id read at port 0.
                        var hostIdResponse = Translator.GetId( 0, false );
                        if( !hostIdResponse.ResultInfo.IsSuccess )
                        {
                            Element_Clear( this );
                            return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.IllegalConfiguration_Header, Resources.NoHost_Message ) ), DateTime.UtcNow );
                        }

                        primaryId = new DpiId( hostVersion, hostIdResponse.ResponseData.BrandCode, hostFamily, hostConfig, hostCustom, zeroVersion );
                    }
                }
                else
                {
                    // Without virtual objects, a primary module from port 0 that carries the
                    // node's brand is required.
                    if( PrimaryModule.IsNull() )
                    {
                        Element_Clear( this );
                        return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.IllegalConfiguration_Header, Resources.NoHost_Message ) ), DateTime.UtcNow );
                    }

                    if( ( PrimaryModule.ModuleID as DpiId ).BrandCode != m_dpiNodeXml.Brand )
                    {
                        Element_Clear( this );
                        return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.InvalidID_Header, Resources.InvalidId_Message ) ), DateTime.UtcNow );
                    }
                }

                #endregion

                // Virtual ports are added after all the real ones. Their ids are read in virtual
                // mode and paired with primaryId as host; port 0 is skipped.
                foreach( var portNumber in virtualPowerPortsResponse.ResponseData )
                {
                    if( portNumber != 0 )
                    {
                        idMessage = Translator.GetId( portNumber, true );
                        if( !idMessage.ResultInfo.IsSuccess )
                        {
                            comResult = idMessage.ResultInfo as PcccResultInfo;
                            if( comResult.IsNotNull() )
                            {
                                if( comResult.Status == 0x10 )
                                {
                                    comResult.ErrorMessage.Solutions.Add( string.Format( Resources.LostVirtual_Sol1, connectedResponse.ResponseData ) );
                                }
                            }
                            Element_Clear( this );
                            return idMessage;
                        }
                        if( taskData.ProgressTask.Cancel ) { Element_Clear( this ); return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow ); }

                        // A port that already has a real module gets the virtual module at index 1
                        // of its existing set. Otherwise a new port is created and recorded as
                        // added.
                        if( m_ports.ContainsKey( portNumber ) )
                        {
                            newPort = m_ports[portNumber];
                            modSet = (ModuleSet)Element_GetAt( this, portNumber );
                        }
                        else
                        {
                            newPort = new DpiPort { Node = this, Number = portNumber, DpiId = idMessage.ResponseData };
                            modSet = new ModuleSet();
                            m_ports.Add( portNumber, newPort );
                            Element_Add( this, portNumber, modSet );
                            ports.ChangedPorts.Add( new DpiPortChange( -1, portNumber ) );
                        }
                        moduleResult = Module.Create( new DpiSiId( idMessage.ResponseData, primaryId ), this, subTasks[taskIndex] );
                        newPort.Virtual = moduleResult.ResponseData;
                        Element_Add( modSet, 1, newPort.Virtual );
                        if( !m_dynamicInitOnly )
                        {
                            newPort.Virtual.InitializeChildren();
                        }
                        taskIndex++;

                        // When the connected port also has a real module, that module stays the
                        // ConnectedModule.
                        if( ConnectedModule.IsNull() && portNumber == connectedResponse.ResponseData )
                        {
                            ConnectedModule = newPort.Virtual;
                        }

                        if( taskData.ProgressTask.Cancel ) { Element_Clear( this ); return new ResponseMessage( null, ResultInfo.GetCanceledResult(), DateTime.UtcNow ); }

                        if( !newPort.Virtual.DataInitResult.IsSuccess )
                        {
                            return new ResponseMessage( null, newPort.Virtual.DataInitResult, DateTime.UtcNow );
                        }
                    }
                }

                // With virtual objects, the primary brand check happens here, after all the
                // modules exist.
                if( hasVirtualsData )
                {
                    if( PrimaryModule.IsNull() )
                    {
                        Element_Clear( this );
                        return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.IllegalConfiguration_Header, Resources.NoHost_Message ) ), DateTime.UtcNow );
                    }

                    if( ( PrimaryModule.ModuleID as DpiId ).BrandCode != m_dpiNodeXml.Brand )
                    {
                        Element_Clear( this );
                        return new ResponseMessage( null, new ResultInfo( new ResultInfoErrorText( Resources.InvalidID_Header, Resources.InvalidId_Message ) ), DateTime.UtcNow );
                    }
                }

                #region Fix portInfo for gray hosts

                // Offline uploads through translators other than DpiNodeDnoTranslator and
                // DpiNodeCsfTranslator get the corrections from PortManagement applied.
                if( !Connection.IsOnline && Translator.GetType() != typeof(DpiNodeDnoTranslator) && Translator.GetType() != typeof(DpiNodeCsfTranslator) )
                {
                    var allMoves = PortManagement.GetModuleCorrection();
                    if( !allMoves.ResultInfo.IsSuccess )
                    {
                        return allMoves;
                    }
                    var result = ( PortManagement as DpiPortManagement ).DoDisplaceInternal( allMoves.ResponseData ) ;
                    if( !result.IsSuccess )
                    {
                        Element_Clear( this );
                        return new ResponseMessage( null, result, DateTime.UtcNow );
                    }
                }
                #endregion
                // Raised only on success, with the removals listed first and the additions after
                // them.
                OnPortsChanged( ports );
                return new ResponseMessage( null, retVal, DateTime.UtcNow );
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: UploadConfigData", x );
                }
                // Exceptions are logged and returned, and the node may be left partly built.
                return new ResponseMessage( null, new ExceptionResult( x ), DateTime.UtcNow );
            }
        }

        #endregion

        #region Test700SDriveLogix
        /// <summary>
        /// There is a bug in the 231169.006.007 which calls Port 7 a real power port even though there is
        /// no real power port.
        /// </summary>
        /// <param name="connectedResponse"></param>
        /// <param name="realPorts"></param>
        /// <returns></returns>
        private ResultInfo Test700SDriveLogix( ResponseMessage<int> connectedResponse, ResponseMessage<List<byte>> realPorts )
        {
            // Applies only online, when the connected port is 7 and port 7 is not in the real port
            // list.
            if( connectedResponse.ResponseData != 7 || realPorts.ResponseData.Contains( 7 ) || !Connection.IsOnline )
            {
                return ResultInfo.GetSuccessResult();
            }

            var typeRdr = Translator.GetProductType();
            if( !typeRdr.ResultInfo.IsSuccess ) { return typeRdr.ResultInfo; }
            // For product type 125 both responses are rewritten in place, to connected port 0 and
            // real ports [0]. The caller's retry loop and its later ConnectedModule match see
            // these changed values.
            if( typeRdr.ResponseData == 125 )
            {
                connectedResponse.ResponseData = 0;
                realPorts.ResponseData = new List<byte>( new byte[] { 0 } );
            }
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #endregion

        #region Module Readback
        public ResponseMessage<IEnumerable<byte>> ResetCompatibleModuleDataFromBaseCache()
        {
            var retVal = new List<byte>();
            
            // A base cache is required.
            if( BaseCache == null )
            {
                throw new InvalidOperationException( "No Base Cache" );
            }
            foreach( var port in Ports.Values )
            {
                // A port is reset only when each module it has carries a compatible base cache. A
                // port with one incompatible module is left as it is and not reported.
                if( port.Real.IsNull() || !port.Real.CompatibleBaseCache.IsNull() )
                {
                    if( port.Virtual.IsNull() || !port.Virtual.CompatibleBaseCache.IsNull() )
                    {
                        if( !port.Real.RefEquals( null ) )
                        {
                            port.Real.ResetConfigDataFromBaseCache(LoadConfigOptions.None);
                        }
                        if( !port.Virtual.RefEquals( null ) )
                        {
                            port.Virtual.ResetConfigDataFromBaseCache(LoadConfigOptions.None);
                        }
                        retVal.Add( port.Number );
                    }
                }
            }
            // Returns the numbers of the reset ports, in Ports order.
            return new ResponseMessage<IEnumerable<byte>>( retVal, DateTime.UtcNow );
        }

        #endregion

        #region ComparePort(s)
        
        /// <summary>
        /// Compares the ports to the other node's ports
        /// </summary>
        /// <param name="otherNode">The other node.</param>
        /// <returns></returns>
        public List<byte> GetCompatiblePorts( IDpiNode otherNode )
        {
            var compatiblePorts = new List<byte>();
            DpiPort otherPort;
            foreach( var item in Ports.Values )
            {
                // Only ports with the same number in both nodes count, and both their real and
                // their virtual modules must be compatible. Two missing modules count as
                // compatible; one missing module does not.
                if( otherNode.Ports.TryGetValue( item.Number, out otherPort ) )
                {
                    if( AreModulesCompatible( item.Real, otherPort.Real ) &&
                        AreModulesCompatible( item.Virtual, otherPort.Virtual ) )
                    {
                        compatiblePorts.Add( item.Number );
                    }
                }
            }

            return compatiblePorts;
        }

        public List<byte> GetCompatiblePorts( byte portNumber, IDpiNode otherNode )
        {
            var retVal = new List<byte>();
            DpiPort port;

            if( !Ports.TryGetValue( portNumber, out port ) )
            {
                return retVal;
            }

            // Unlike the overload above, every port of the other node is a candidate, whatever its
            // number.
            foreach( var portTwo in otherNode.Ports.Values )
            {
                if( AreModulesCompatible( port.Real, portTwo.Real ) &&
                    AreModulesCompatible( port.Virtual, portTwo.Virtual ) )
                {
                    retVal.Add( portTwo.Number );
                }
            }

            return retVal;
        }

        public SortedList<byte, DpiPortDifference> ComparePorts( IDpiNode otherNode )
        {
            var retVal = new SortedList<byte, DpiPortDifference>();

            // Ports of the other node that are not matched by number are reported as Missing at
            // the end.
            var unaccountedPorts = new List<byte>( otherNode.Ports.Keys );

            foreach( var port in Ports.Values )
            {
                // A missing port in the other node yields Missing through the private
                // ComparePorts.
                var otherPort = otherNode.GetPort( port.Number ); 
                retVal.Add( port.Number, ComparePorts( port, otherPort ) );


                // take other port out of all of the available ports
                if( otherPort.IsNotNull() )
                {
                    unaccountedPorts.Remove( otherPort.Number );
                }
            }

            // Extra ports are reported only when the other node is a DpiNode, because the private
            // comparison runs on it. Example: this node {0, 2} and the other {0, 3} give 0:
            // compared, 2: Missing, 3: Missing.
            if( ( otherNode as DpiNode ).IsNotNull() )
            {
                foreach( var u in unaccountedPorts )
                {
                    retVal.Add( u, ((DpiNode)otherNode).ComparePorts( otherNode.GetPort( u ), null ) );
                }
            }

            return retVal;
        }

        public DpiPortDifference ComparePort( byte portNumber, IDpiNode otherNode )
        {
            // An absent port on either side gives Missing.
            return ComparePorts( GetPort( portNumber ), otherNode.GetPort( portNumber ) );
        }

        #endregion

        #region Special Methods for the StdDrive

        #region GetDriverNameImage

        /// <summary>
        /// This is a hack, similar to Dialing two DirectLogix Drivers, but this time
        /// we can just pass a list of IDs
        /// </summary>
        internal void GetDriverNameImage( List<DeviceImageInfo> ids )
        {
            // Each id is built as port 0 of a single scratch offline clone, and its description,
            // image, driver code and preferred default port are copied into the item. Ids that
            // yield no fully initialized device info are cleared; ids that Module.Create rejects
            // are left unchanged.
            var nodeBuf = (DpiNode)CloneAndInitOffline();

            foreach( var item in ids )
            {
                // The real id is used when present, otherwise the virtual id.
                var mod = Module.Create( item.ID.Value1 ?? item.ID.Value2, nodeBuf );

                if( mod.ResultInfo.IsSuccess )
                {
                    var module = mod.ResponseData;
                    ModuleSet buildSet = new ModuleSet();
                    Element_SetAt( nodeBuf, 0, buildSet );
                    Element_SetAt( buildSet, 0, module );
                    nodeBuf.UpdatePorts();

                    IDpiDeviceInfoClass options;
                    if( !module.Data_TryGetValue( out options ) )
                    {
                        if( logger.IsErrorEnabled )
                        {
                            logger.Error( "unknown device for ID: " + item.ID );
                        }
                        item.ID.Value1 = null;
                        item.ID.Value2 = null;
                    }
                    else
                    {
                        if( options.InitResult.InitAmount != InitializedAmount.FinalInitialized )
                        {

                            if( logger.IsErrorEnabled )
                            {
                                logger.Error( "could not make IDpiDeviceInfoClass from ID: " + item.ID );
                            }

                            item.ID.Value1 = null;
                            item.ID.Value2 = null;
                        }
                        else
                        {
                            item.Description = options.DeviceDescription;
                            item.Image = options.Image;
                            item.DriverCode = options.SiDriverCode;
                            item.PreferredDefaultPort = options.PreferredDefaultPort;
                        }
                    }
                }
            }
        }

        #endregion

        #region GetUninitializedNewPort

        internal ResponseMessage<DpiPort> GetUninitializedNewPort( DpiNode node, DpiId dpiId, DpiSiId dpiSiId )
        {
            // Everything is built in a clone of the given node, not of this one, and the returned
            // port belongs to that clone.
            var nodeBuf = (DpiNode)node.CloneAndInitOffline();

            Module primary = null;
            Module virtual1 = null;

            var msResult = new ModuleSet();
            // Both modules go into the same set at port 0: the real one at index 0 and the virtual
            // one at index 1.
            Element_SetAt( nodeBuf, 0, msResult );

            ResponseMessage<Module> response;
            if( dpiId != null )
            {
                response = Module.Create( dpiId, nodeBuf );

                if( !response.ResultInfo.IsSuccess )
                {
                    return new ResponseMessage<DpiPort>( response.ResultInfo );
                }

                primary = response.ResponseData;

                Element_SetAt( msResult, 0, primary );
            }
            if( dpiSiId != null )
            {
                response = Module.Create( dpiSiId, nodeBuf );

                if( !response.ResultInfo.IsSuccess )
                {
                    return new ResponseMessage<DpiPort>( response.ResultInfo );
                }

                virtual1 = response.ResponseData;

                Element_SetAt( msResult, 1, virtual1 );

            }


            nodeBuf.UpdatePorts();

            return new ResponseMessage<DpiPort>( nodeBuf.GetPort( 0 ), DateTime.UtcNow );
        }

        #endregion

        #region Rearrange

        internal ResultInfo Rearrange( IDpiToRearrange toAdjust )
        {
            // The node is marked dirty before anything can fail.
            IsDirty = true;
            ModuleSet mods;
            Module module;

            // Remembers the primary module's port number so the primary can be found again after
            // the layout changes. PrimaryModule must be on this node, or the Number access throws.
            var oldPrimaryPort = GetPort( PrimaryModule, out var isReal ).Number;
            var response = toAdjust.GetToChange();

            if( !response.ResultInfo.IsSuccess )
            {
                return response.ResultInfo;
            }

            // Applies the new module sets from toAdjust, keyed by port number.
            Element_Rearrange( this, response.ResponseData );
            UpdatePorts();

            var retVal = ResultInfo.GetSuccessResult();
            foreach( var pair in response.ResponseData.Values )
            {
                mods = pair as ModuleSet;
                if( mods is not null)
                {
                    // Only modules in the changed sets are initialized. break leaves only the
                    // current set, so a failing module in a later set replaces an earlier failure.
                    foreach( SubElement x in mods.SubElements.Values )
                    {
                        module = x as Module;

                        if( module is not null)
                        {
                            if( !m_dynamicInitOnly )
                            {
                                module.InitializeChildren();
                            }
                            if( !module.DataInitResult.IsSuccess )
                            {
                                retVal = module.DataInitResult;
                                break;
                            }
                        }
                    }
                }
            }
            // The primary module becomes whatever real module now sits at the old primary port
            // number, so that port must still exist and hold a real module. The ports are rebuilt
            // again after this change.
            PrimaryModule = GetPort( oldPrimaryPort ).Real;
            UpdatePorts();
            // Listeners receive the changed ports that toAdjust reports.
            OnPortsChanged( new DpiPortsChanged( toAdjust.ChangedPorts ) );
            return retVal;
        }
        #endregion



        #region FindSubElementForDpiPort

        /// <summary>
        /// Returns the module set at port.Number only if its index 0 and 1 entries are exactly
        /// port.Real and port.Virtual by reference, where an absent entry matches null. Any
        /// mismatch, or an element that is not a module set, returns null.
        /// </summary>
        internal SubElement FindSubElementForDpiPort( DpiPort port )
        {
            SubElement u = null, v = null, w=null;

            if( !SubElements.TryGetValue( port.Number, out u ) ) { return null; }

            var primaryFound = false;
            var virtualFound = false;
            var mods = u as ModuleSet;

            if( !mods.IsNull() )
            {
                if( mods.SubElements.TryGetValue( 0, out v ) )
                {
                    if( !(v as Module).RefEquals( port.Real ) ) { return null; }
                    else { primaryFound = true; }
                }
                else
                {
                    if( port.Real.IsNotNull() ) { return null; }
                    else { primaryFound = true; }
                }
                if( mods.SubElements.TryGetValue( 1, out w ) )
                {
                    if( !(w as Module).RefEquals( port.Virtual ) ) { return null; }
                    else { virtualFound = true; }
                }
                else
                {
                    if( port.Virtual.IsNotNull() ) { return null; }
                    else { virtualFound = true; }
                }

                if( primaryFound )
                {
                    if( virtualFound )
                    {
                        return u;
                    }
                }
            }
            return null;
        }

        #endregion

        #region CreateModuleSetForNewPort

        /// <summary>
        /// Builds a module set of fresh modules created from the port's ids. They are attached to
        /// no node and added without initialization. The first failing Module.Create result is
        /// returned instead.
        /// </summary>
        internal static ResponseMessage<ModuleSet> CreateModuleSetForNewPort( DpiPort port )
        {
            var retVal = new ModuleSet();

            if( port.Real.IsNotNull() )
            {
                var response = Module.Create( port.Real.ModuleID, null );

                if( !response.ResultInfo.IsSuccess )
                {
                    return new ResponseMessage<ModuleSet>( response.ResultInfo );
                }

                var result = response.ResponseData;

                retVal.AddSubElement_NoInit( 0, result );
            }
            if( port.Virtual.IsNotNull() )
            {
                var response = Module.Create( port.Virtual.ModuleID, null );

                if( !response.ResultInfo.IsSuccess )
                {
                    return new ResponseMessage<ModuleSet>( response.ResultInfo );
                }

                var result = response.ResponseData;

                retVal.AddSubElement_NoInit( 1, result );
            }

            return new ResponseMessage<ModuleSet>( retVal, DateTime.UtcNow );
        }

        #endregion

        #region GetRelatedIDs

        internal List<DpiExactDevice> GetRelatedIDs( ValuePair<DpiId, DpiSiId> idPair, IList<byte> compatibleFamilies, DpiId hostId )
        {
            var prodInfoList = new List<ValuePair<DpiId, DpiSiId>>();
            var retVal = new List<DpiExactDevice>();

            // The real id is preferred when both ids are given.
            var idOfInterest = idPair.Value1 == null ? idPair.Value2 : idPair.Value1;

            var isPrimary = m_dpiNodeXml.PrimaryModules.IsIdInRange( idOfInterest );
            var hasRelatedFamilies = false;

            var requestType = DpiIdType.None;

            // The request type tells the database search which ids to return: both, primary only
            // or virtual only.
            if( !idPair.Value1.RefEquals( null ) && !idPair.Value2.RefEquals( null ) )
            {
                requestType = DpiIdType.Both;
            }
            else if( !idPair.Value1.RefEquals( null ) )
            {
                requestType = DpiIdType.Primary;
            }
            else if( !idPair.Value2.RefEquals( null ) )
            {
                requestType = DpiIdType.Virtual;
            }

            #region Find all Databases
            IDatabaseSearcher customSearch;

            // Family-level ids search each compatible family at custom level, using config 0 and
            // the custom code of the id of interest; virtual ids are wrapped with hostId. With no
            // compatible families, the id itself is searched.
            if( m_dpiNodeXml.ModulesByFamily.IsIdInRange( idOfInterest ) )
            {
                hasRelatedFamilies = true;
                if( compatibleFamilies.IsNotNull() && compatibleFamilies.Count > 0 )
                {
                    foreach( var family in compatibleFamilies )
                    {
                        DpiId compatId;
                        if( idOfInterest is DpiSiId )
                        {
                            compatId = new DpiSiId( new DpiId( Math2.Version0, idOfInterest.BrandCode, family, 0, idOfInterest.CustomCode, Math2.Version0 ), hostId );
                        }
                        else
                        {
                            compatId = new DpiId( Math2.Version0, idOfInterest.BrandCode, family, 0, idOfInterest.CustomCode, Math2.Version0 );
                        }

                        if( DpiId.TryGetCustomLevelForId( DatabaseSearcher, compatId, out customSearch ) )
                        {
                            // Results for all the compatible families are appended to one list.
                            prodInfoList.AddRange( DpiId.GetAllDatabasesInCustom( customSearch, hostId, compatId, isPrimary, requestType ) );
                        }
                    }
                }
                else
                {
                    if( DpiId.TryGetCustomLevelForId( DatabaseSearcher, idOfInterest, out customSearch ) )
                    {
                        prodInfoList = DpiId.GetAllDatabasesInCustom( customSearch, hostId, idOfInterest, isPrimary, requestType );
                    }
                }

            }
            else if( m_dpiNodeXml.ModulesByConfig.IsIdInRange( idOfInterest ) )
            {
                IDatabaseSearcher configSearch;
                // Config-level ids search only their own config level.
                if( DpiId.TryGetConfigLevelForId( DatabaseSearcher, idOfInterest, out configSearch ) )
                {
                    prodInfoList = DpiId.GetAllDatabasesInConfig( configSearch, hostId, idOfInterest, isPrimary, requestType );
                }
            }
            else
            {
                // Ids in neither range have no related ids.
                return retVal;
            }
            #endregion

            #region Add Sorting based on firmware version if still something to sort.

            // When both ids are requested and at least one result has a virtual id with a nonzero
            // version, the results whose virtual version is 0.0 are dropped. When none has such a
            // version, the list is kept whole.
            if( requestType == DpiIdType.Both && prodInfoList.Count > 0 )
            {
                var atleastOneHasFirmware = false;
                var newList = new List<ValuePair<DpiId, DpiSiId>>();

                var firmwareVersionOfZero = new System.Version( 0, 0 );
                foreach( var item in prodInfoList )
                {
                    if( item.Value2.Version != firmwareVersionOfZero )
                    {
                        atleastOneHasFirmware = true;
                        newList.Add( item );
                    }
                }

                if( atleastOneHasFirmware )
                {
                    prodInfoList = newList;
                }
            }

            #endregion

            try
            {

                #region Convert the Databases to Something Useful

                ValuePair<DpiId, DpiSiId> foundDb;
                DpiExactDevice newDevice;
                Module foundModule;
                ModuleSet nodeMod;
                // Names and images are read from modules built at port 0 of a scratch offline
                // clone.
                var nodeBuf = (DpiNode)CloneAndInitOffline();
                nodeMod = new ModuleSet();
                Element_SetAt( nodeBuf, 0, nodeMod );

                var foundFamilies = new Dictionary<ulong, ValuePair<string, Image>>();

                string possibleName = null;

                foreach( var dataBase in prodInfoList )
                {
                    idOfInterest = dataBase.Value1 == null ? dataBase.Value2 : dataBase.Value1;
                    if( idOfInterest.RefEquals( null ) ) { continue; }

                    var family = idOfInterest.FamilyCode;
                    var code = idOfInterest.ConfigCode;
                    // The key packs the family above the config: family 0x20 and config 3 give
                    // 0x0000002000000003.
                    var uniqueId = code + ( (ulong)family << 32 );

                    // Family-level results reuse the cached entry for a family and config already
                    // built, so each pair creates a module only once.
                    if( hasRelatedFamilies && foundFamilies.TryGetValue( uniqueId, out var bufValue ) )
                    {
                        newDevice = new DpiExactDevice( this, dataBase.Value1, dataBase.Value2, m_dpiNodeXml );
                        newDevice.Image = bufValue.Value2;
                        newDevice.Name = bufValue.Value1;

                        retVal.Add( newDevice );
                    }
                    else if( !hasRelatedFamilies && possibleName is not null)
                    {
                        retVal.Add( new DpiExactDevice( this, dataBase.Value1, dataBase.Value2, m_dpiNodeXml ) { Name = possibleName } );
                    }
                    else
                    {
                        foundModule = Module.Create( idOfInterest, nodeBuf ).ResponseData;

                        if( !foundModule.IsNull() )
                        {
                            Element_SetAt( nodeMod, 0, foundModule );
                            nodeBuf.UpdatePorts();

                            IDpiDeviceInfoClass drive;

                            if( foundModule.Data_TryGetValue( out drive ) )
                            {
                                newDevice = new DpiExactDevice( this, dataBase.Value1, dataBase.Value2, m_dpiNodeXml );
                                newDevice.Image = drive.Image;

                                if( hasRelatedFamilies )
                                {
                                    // Related Families

                                    newDevice.Name = drive.ConfigText;

                                    // Stores the config text under the key for later results of
                                    // the same family and config.
                                    foundFamilies[uniqueId] = new ValuePair<string, Image>( newDevice.Name, null );
                                }
                                else
                                {
                                    // Exact Drive/Peripheral Match
                                    newDevice.Name = drive.DeviceDescription;

                                    possibleName = drive.DeviceDescription;
                                }

                                retVal.Add( newDevice );
                            }
                        }
                    }
                }
                #endregion
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: GetRelatedIDs", x );
                }
                // Any exception discards all the results found so far.
                retVal.Clear();
            }
            return retVal;
        }

        #endregion

        #region GetRelatedFamilies

        internal List<DpiExactDevice> GetRelatedFamilies( DpiPort dpiPort )
        {
            var prodInfoList = new List<ValuePair<DpiId, DpiSiId>>();
            var retVal = new List<DpiExactDevice>();
            Module mod;
            IDpiDeviceInfoClass drive;

            // Uses the real module, or the virtual module when the port has no real one.
            if( dpiPort.Real.IsNotNull() )
            {
                mod = dpiPort.Real;
            }
            else
            {
                mod = dpiPort.Virtual;
            }

            if( !mod.Data_TryGetValue( out drive ) )
            {
                return retVal;
            }
            // A module with no compatible families has no related families.
            if( drive.CompatibleFamilyCodes.Count == 0 ) { return retVal; }
            var all = DpiId.GetAllFamilyCustom( DatabaseSearcher, ( mod.ModuleID as DpiId ).BrandCode );

            ValuePair<DpiId, DpiSiId> temp;
            foreach( var item in all )
            {
                // Keeps the family/custom entries whose family is listed as compatible, lies in
                // the family range and differs from the module's own family.
                if( drive.CompatibleFamilyCodes.Contains( (byte)item.Value1.FamilyCode ) &&
                    m_dpiNodeXml.ModulesByFamily.IsIdInRange( item.Value1 ) &&
                    ( mod.ModuleID as DpiId ).FamilyCode != item.Value1.FamilyCode )
                {
                    // Only the first database found for each custom entry is used.
                    if( DpiId.TryGetFirstDatabaseInCustom( item.Value2, null, item.Value1, true, DpiIdType.None, out temp ) )
                    {
                        prodInfoList.Add( temp );
                    }
                }
            }

            #region Make a DpiExactDevice out of each Id found

            try
            {
                DpiExactDevice device;
                var nodeBuf = (DpiNode)CloneAndInitOffline();
                Module internalMod;
                foreach( var item in prodInfoList )
                {
                    var id = item.Value1 == null ? item.Value2 : item.Value1;
                    if( id.RefEquals( null ) ) { continue; }

                    internalMod = Module.Create( id, nodeBuf ).ResponseData;

                    if( !internalMod.IsNull() )
                    {
                        var adjustable = new ModuleSet();
                        Element_SetAt( nodeBuf, 0, adjustable );
                        Element_SetAt( adjustable, 0, internalMod );
                        nodeBuf.UpdatePorts();
                        if( internalMod.Data_TryGetValue( out drive ) )
                        {
                            // Each device gets its own fresh offline clone of this node, separate
                            // from the scratch clone used to read its texts.
                            device = new DpiExactDevice( (DpiNode)CloneAndInitOffline(), item.Value1, item.Value2, m_dpiNodeXml );
                            device.Image = drive.Image;
                            // Custom code 0 gives the family text plus any extra family text;
                            // other custom codes give the customization text.
                            if( id.CustomCode == 0 )
                            {
                                device.Name = drive.FamilyText;
                                if( !String.IsNullOrEmpty( drive.ExtraFamilyText ) )
                                {
                                    device.Name += " " + drive.ExtraFamilyText;
                                }
                            }
                            else
                            {
                                device.Name = drive.CustomizationText;
                            }

                            retVal.Add( device );
                        }
                    }
                }
            }
            catch( Exception x )
            {
                if( logger.IsErrorEnabled )
                {
                    logger.Error( "Unexpected exception: GetRelatedFamilies", x );
                }
                retVal.Clear();
            }

            #endregion

            return retVal;
        }

        #endregion

        #endregion

        #region IVerifyable Members

        public List<NodeAddress> GetNodeAddresses()
        {
            List<NodeAddress> retVal = new List<NodeAddress>();
            IDpiRouter router;
            DpiIPv4Address dpiIp;
            IPv4Address cmnIp;
            foreach( var item in Ports.Values )
            {
                // Only ports whose default module carries router data are read. ForceUpdate is
                // called on the router before its network type and address are read.
                if( item.DefaultModule.Data_TryGetValue( out router ) )
                {
                    router.ForceUpdate();
                    switch( router.Network )
                    {
                        case NetworkType.EthernetIP:
                            // EtherNet/IP addresses are copied byte by byte into the common
                            // address type; a null address skips the port.
                            dpiIp = (DpiIPv4Address)router.NetworkNodeAddress.LastRead.Value_Data;
                            if( dpiIp == null )
                            {
                                continue;
                            }
                            cmnIp = new IPv4Address
                            {
                                IPAddressByte0 = dpiIp.IPAddressByte0,
                                IPAddressByte1 = dpiIp.IPAddressByte1,
                                IPAddressByte2 = dpiIp.IPAddressByte2,
                                IPAddressByte3 = dpiIp.IPAddressByte3
                            };
                            retVal.Add( new NodeAddress( NodeAddress.EthernetIPNodeTypeGuid, cmnIp ) );
                            break;
                        case NetworkType.ControlNet:
                            // ControlNet and DeviceNet addresses are single bytes. Other network
                            // types add nothing to the list.
                            var cnBuf = ( (SingleByteAddress)router.NetworkNodeAddress.LastRead.Value_Data ).Value;
                            retVal.Add( new NodeAddress( NodeAddress.ControlNetNodeTypeGuid, cnBuf ) );
                            break;
                        case NetworkType.DeviceNet:
                            var dnBuf = ( (SingleByteAddress)router.NetworkNodeAddress.LastRead.Value_Data ).Value;
                            retVal.Add( new NodeAddress( NodeAddress.DeviceNetNodeTypeGuid, dnBuf ) );
                            break;
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region CreateLanguageDbs

        /// <summary>
        /// Creates the database on the drive for the configuation selected
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="langs">drive languages to create</param>
        /// <param name="forceRecreate">if set to <c>true</c> [force recreate].</param>
        /// <param name="recreateCurrentLang">if set to <c>true</c> [recreate current language].</param>
        /// <returns></returns>
        public override ResultInfo CreateLanguageDbs( LongTaskData taskData, DbLanguagesToCreate langs, bool forceRecreate, bool recreateCurrentLang )
        {
            // There is nothing to do when no languages are requested and the current language need
            // not be recreated.
            if(langs == 0 && !recreateCurrentLang )
            {
                return ResultInfo.GetSuccessResult();
            }

            if( !Connection.IsOnline )
            {
                return new ResultInfo( new ResultInfoErrorText( Resources.CannotCreateDatabases, Resources.MustBeOnline ) );
            }

            // Recreating the current language builds a fresh node over the same connection with
            // ForceDatabaseRecreate. The request is then repeated on that node with the recreate
            // flag off.
            if( recreateCurrentLang )
            {
                var creator = new CommNodeCreator();
                var nodeResult = creator.CreateNode( taskData, null, (CommConnection)Connection, Guid.Empty, ForceReloadOptions.ForceDatabaseRecreate );

                if( !nodeResult.ResultInfo.IsSuccess )
                {
                    return nodeResult.ResultInfo;
                }
                return nodeResult.ResponseData.CreateLanguageDbs( taskData, langs, forceRecreate, false );
            }


            IDpiDeviceLanguageClass drvLanguages;

            if( !( PrimaryModule.Data_TryGetValue( out drvLanguages ) ) )
            {
                return new ResultInfo( new ResultInfoErrorText( Resources.CannotCreateDatabases, Resources.FailedToAccessLanguageData ) );                
            }

            var curLanguage = drvLanguages.Language.LastRead.Value_Data;

            var langsToCreate = new List<StdDrvLanguage>();

            StdDrvLanguage language;
            // All means every supported language except the current one. Normal means English when
            // it is supported and not current, plus the language mapped from the UI culture's LCID
            // when that one is supported, not current and not already added.
            if( langs == DbLanguagesToCreate.All )
            {
                langsToCreate = new List<StdDrvLanguage>( drvLanguages.SupportedLanguages.LastRead.Value_Data );
                if(langsToCreate.Contains(curLanguage) )
                {
                    langsToCreate.Remove( curLanguage );
                }
            }
            else if( langs == DbLanguagesToCreate.Normal )
            {
                if( curLanguage != StdDrvLanguage.English && drvLanguages.SupportedLanguages.LastRead.Value_Data.Contains( StdDrvLanguage.English ) )
                {
                    langsToCreate.Add( StdDrvLanguage.English );
                }
                if( DisplayLanguage.DpiDisplayLanguage.TryGetLanguageForLcid( CultureInfo.CurrentUICulture.LCID, out language ) && 
                    !langsToCreate.Contains( language ) && language != curLanguage && 
                    drvLanguages.SupportedLanguages.LastRead.Value_Data.Contains( language ) )
                {
                    langsToCreate.Add( language );
                }
            }

            IDpiDisplayLanguage dispLanguages;
            List<StdDrvLanguage> curList;

            // Unless creation is forced, languages that the display language object already has
            // are dropped.
            if( !forceRecreate )
            {
                if( !( PrimaryModule.Data_TryGetValue( out dispLanguages ) ) )
                {
                    return new ResultInfo( new ResultInfoErrorText( Resources.CannotCreateDatabases, Resources.FailedToAccessLanguageData ) );   
                }


                curList = new List<StdDrvLanguage>( langsToCreate );
                foreach( var item in curList )
                {
                    if( dispLanguages.AvailableLanguages.Contains( item ) )
                    {
                        langsToCreate.Remove( item );
                    }
                }
            
            }
            

            if( langsToCreate.Count == 0 )
            {
                return ResultInfo.GetSuccessResult();
            }

            var ratios = new List<uint>();

            // Each language gets an equal progress weight.
            for( int i = 0; i < langsToCreate.Count; ++i )
            {
                ratios.Add( 100 );
            }

            var sTasks = taskData.ProgressTask.CreateSubTasks( ratios );

            ResponseMessage<KindredData<StdDrvLanguage>> currentLangResult;

            var j = 0;

            var creator1 = new CommNodeCreator();

            ResultInfo result0 = ResultInfo.GetSuccessResult();
            try
            {

                // For each language: switch the device language, read it back to confirm the
                // switch, then recreate the node with ForceDatabaseReload under its own subtask.
                // The first failure stops the loop and is returned.
                foreach( var item in langsToCreate )
                {
                    if( item != curLanguage )
                    {
                        result0 = drvLanguages.Language.SynchronousWrite( item, MessagePriority.Priority2 ).ResultInfo;
                        if( !result0.IsSuccess ) { break; }
                        currentLangResult = drvLanguages.Language.SynchronousRead( MessagePriority.Priority2 );
                        if( !currentLangResult.ResultInfo.IsSuccess ) { result0 = currentLangResult.ResultInfo; break; }
                        // A read-back mismatch returns an error at once; the finally block still
                        // restores the original language.
                        if( currentLangResult.ResponseData.Value_Data != item )
                        {
                            return new ResultInfo( new ResultInfoErrorText( Resources.CannotCreateDatabases, Resources.FailedToChangeLanguage ) );
                        }
                        taskData.ProgressTask.UpdateCompletion( String.Format( Resources.CreatingLanguageDatabase, item.ToLocalString() ) );
                        // j advances only for languages actually processed, so it stays in step
                        // with the subtasks.
                        result0 = creator1.CreateNode( new LongTaskData( sTasks[j], taskData ), null, (CommConnection)Connection, Guid.Empty, ForceReloadOptions.ForceDatabaseReload ).ResultInfo;
                        j++;
                        if( !result0.IsSuccess ) { break; }
                    }
                }
            }
            finally
            {
                //  Put back to current language
                drvLanguages.Language.SynchronousWrite( curLanguage, MessagePriority.Priority2 );
            }


            return result0;
        }

        #endregion

        #region DPI Catalog Numbers

        public bool Try_GetCatalogClassification( DpiId id, out String[] classificationList )
        {
            // Delegates to the node definition, where the first matching catalog set wins.
            return m_dpiNodeXml.Try_GetCatalogClassification( id, out classificationList );
        }

        #endregion
    }

    #endregion
}
