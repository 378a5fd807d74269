/*
 * Wraps one global connection, known by an integer id, for the editor. Source and destination tag
 * names change only through the bridge tag manager. A setter asks the manager to apply the name to
 * connection _id and updates the local field only if the manager reports success. The system tag
 * and access type are fixed at construction.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System.Ext;
    using System.ComponentModel;

    using JALROTIX.PVcBridgePackage.Interfaces;
    using PVcBridgePackage.Interfaces.PVcTagManager;
    
    using Microsoft.VisualStudio.Shell; 
    

    public class VMGlobalConn : INotifyPropertyChanged
    {
        int _id;
        string _sourceTag;
        string _sysTag;
        string _destTag;
        string _accType;

        /// <summary>
        /// Note the argument order: the target tag comes before the system tag.
        /// </summary>
        public VMGlobalConn(int id, string sourceTag, string targetTag, string sysTag, string accType)
        {
            _id = id;
            _sourceTag = sourceTag;
            _destTag = targetTag;
            _accType = accType;
            _sysTag = sysTag;
        }

        public int GetConnId()
        {
            return _id;
        }

        /// <summary>
        /// Later SourceTag and DestTag changes go to the runtime under this new id.
        /// </summary>
        public void SetConnId(int id)
        {
            _id = id;
        }

        public string SourceTag
        {
            get
            {
                return _sourceTag;
            }
            set
            {
                // An unchanged value makes no runtime call. If the service is missing or rejects
                // the name, the old name is kept and no error is recorded.
                if (this._sourceTag != value)
                {
                    IPVcTagManager tagManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
                    if (tagManager != null)
                    {
                        if (tagManager.SetGlobalConnReadTagName(this._id, value))
                            this._sourceTag = value;
                    }
                }
            }
        }

        public string DestTag
        {
            get
            {
                return _destTag;
            }
            set
            {
                if (this._destTag != value)
                {
                    IPVcTagManager tagManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
                    if (tagManager != null)
                    {
                        if (tagManager.SetGlobalConnWriteTagName(this._id, value))
                            this._destTag = value;
                    }
                }
            }
        }

        public string SystemTag
        {
            get
            {
                return _sysTag;
            }
        }

        public string AccessType
        {
            get
            {
                return _accType;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
