using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Describes one configuration object and which transfer operations may include it.
    /// </summary>
    public interface IConfigObjectSelection
    {
        Guid ObjectID
        {
            get;
        }

        /// <summary>
        /// Decides whether a given controller supports this object.
        /// </summary>
        Predicate<SuperTDB> FilterByControllerType
        {
            get;
        }

        bool IsByDefault
        {
            get;
        }

        bool CanUpload
        {
            get;
        }

        bool CanDownload
        {
            get;
        }
        bool CanProgramDownload
        {
            get;
        }
    }

    /// <summary>
    /// Class to describe what configuration object is supported in ControllerDownload Command.
    /// </summary>
    public abstract class ConfigObjectSelectionBase : IConfigObjectSelection
    {
        private Guid objectID_;
        private Predicate<SuperTDB> filter_;
        private bool isByDefault_;
        /// <summary>
        /// Base constructor for creating controller object selection
        /// </summary>
        /// <param name="objectID">Guid of the feature</param>
        /// <param name="filter">Function predicate that is used to search for a particular feature facade</param>
        /// <param name="isByDefault">Whether this selection is selected by default in UploadController</param>
        public ConfigObjectSelectionBase(Guid objectID, Predicate<SuperTDB> filter, bool isByDefault)
        {
            this.objectID_ = objectID;
            this.filter_ = filter;
            this.isByDefault_ = isByDefault;
        }

        #region IConfigObjectSelection Members

        public Guid ObjectID
        {
            get
            {
                return this.objectID_;
            }
        }

        /// <summary>
        /// Predicate is used to search to determine if a controller facade supports this specific config object (feature/option)
        /// </summary>
        public Predicate<SuperTDB> FilterByControllerType
        {
            get
            {
                return this.filter_;
            }
        }

        public bool IsByDefault
        {
            get
            {
                return isByDefault_;
            }
        }

        public virtual bool CanUpload
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanDownload
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanProgramDownload
        {
            get
            {
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Upload only. This relies on the base defaults.
    /// </summary>
    public sealed class UploadOnlyConfigObject : ConfigObjectSelectionBase
    {
        public UploadOnlyConfigObject(Guid objectID, Predicate<SuperTDB> filter, bool isDefault)
            : base(objectID, filter, isDefault)
        {            
        }
    }

    /// <summary>
    /// Not sealed, so AnyDownloadConfigObject can add program download on top of ad hoc download.
    /// </summary>
    public class AdHocDownloadConfigObject : ConfigObjectSelectionBase
    {
        public AdHocDownloadConfigObject(Guid objectID, Predicate<SuperTDB> filter, bool isDefault)
            : base(objectID, filter, isDefault)
        {
        }

        public override bool CanDownload
        {
            get
            {
                return true;
            }
        }        
    }

    /// <summary>
    /// Can be uploaded and included in a program download, but not downloaded ad hoc.
    /// </summary>
    public sealed class ProgramOnlyConfigObject : ConfigObjectSelectionBase
    {
        public ProgramOnlyConfigObject(Guid objectID, Predicate<SuperTDB> filter, bool isDefault)
            : base(objectID, filter, isDefault)
        { }

        public override bool CanProgramDownload
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Config object that supports both ad hoc download and program download
    /// </summary>
    public sealed class AnyDownloadConfigObject : AdHocDownloadConfigObject
    {
        public AnyDownloadConfigObject(Guid objectID, Predicate<SuperTDB> filter, bool isDefault)
            : base(objectID, filter, isDefault)
        {
        }

        public override bool CanProgramDownload
        {
            get
            {
                return true;
            }
        }
    }

}
