// Stand-in for the ZalveLia workbench framework's device-management side (namespaces ZalveLia.Acf,
// .Core.DistributedComponents, .Core.Library, .Control.Network, .DeviceManagement, .Fieldbus.Debug, .Fieldbus.Monitor,
// .ProjectType.Authoring): the document managers that bind project files, device libraries with their devices,
// networks and connections, and the import/export envelopes that carry devices. Only the members the drive device
// manager (159) calls. The real framework is a host that can't be had.
namespace ZalveLia.Acf
{
    using System.ComponentModel;

    /// <summary>An element id that the project file keeps.</summary>
    public interface IAcfPersistId
    {
    }

    /// <summary>An element with a name that notifies its property and list changes; derived classes keep the name.</summary>
    public abstract class AcfSymbolicElement : IAcfElement, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event ListChangedEventHandler ListChanged;

        public string Name
        {
            get { return GetNameCore(); }
            set
            {
                SetNameCore(value);
                NotifyPropertyChanged("Name");
            }
        }

        protected abstract string GetNameCore();

        protected abstract void SetNameCore(string newName);

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyListChanged(ListChangedType changeType, int index)
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(changeType, index));
        }
    }
}

namespace ZalveLia.Acf.Core.DistributedComponents
{
    using System;
    using System.IO;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>A service of a package, created with the host that offers the other services.</summary>
    public abstract class AcfService
    {
        protected AcfService(IServiceProvider host)
        {
            Host = host;
        }

        public IServiceProvider Host { get; private set; }
    }

    /// <summary>Binds the project files of one kind to their documents.</summary>
    public interface IAcfDocumentManager
    {
        IAcfDocument Bind(FileInfo file);

        IAcfDocument Bind(string moniker);

        bool Synchronize(IAcfDocument document);
    }

    /// <summary>What carries devices from one project to another (clipboard, file).</summary>
    public interface IAcfEnvelope
    {
    }

    public interface IAcfEnvelopeConverter
    {
    }

    public interface IAcfDistributionChannel
    {
    }

    /// <summary>Puts the exported elements into its envelope.</summary>
    public interface IAcfExportSession
    {
        IAcfEnvelope Envelope { get; }
    }

    /// <summary>Takes the elements out of its envelope.</summary>
    public interface IAcfImportSession
    {
        IAcfEnvelope Envelope { get; }
    }
}

namespace ZalveLia.Acf.Core.Authoring
{
    using System;

    public class AcfDocumentSavingEventArgs : EventArgs
    {
        public AcfDocumentSavingEventArgs(string moniker)
        {
            Moniker = moniker;
        }

        /// <summary>The file the document is saved to.</summary>
        public string Moniker { get; private set; }
    }

    public class AcfDocumentSavedEventArgs : EventArgs
    {
    }
}

namespace ZalveLia.Acf.Core.Library
{
    /// <summary>Which file of a library a binding asks for: its project file or its compiled binary.</summary>
    public enum AcfFileSystemBindingKind
    {
        Project,
        Binary
    }
}

namespace ZalveLia.Acf.Control.Network
{
    /// <summary>A network that connects devices.</summary>
    public interface IAcfNetwork
    {
    }

    public interface IAcfNetworkInfo
    {
    }

    /// <summary>A device's connection to a network.</summary>
    public interface IAcfConnection
    {
    }

    public interface IAcfConnectionInfo
    {
    }

    public class AcfNetwork : IAcfNetwork
    {
    }

    public class AcfConnection : IAcfConnection
    {
    }

    public interface IAcfNetworkCollectionProvider
    {
        IAcfCollection<IAcfNetwork> Networks { get; }

        IAcfNetwork CreateNetwork();
    }

    public interface IAcfNetworkInfoCollectionProvider
    {
        IAcfCollection<IAcfNetworkInfo> NetworksInfos { get; }
    }

    public interface IAcfConnectionInfoCollectionProvider
    {
        IAcfCollection<IAcfConnectionInfo> ConnectionInfos { get; }
    }
}

namespace ZalveLia.Acf.DeviceManagement
{
    using ZalveLia.Acf.Control.Network;

    /// <summary>A device shown in the project tree; it describes itself.</summary>
    public interface IAcfDeviceNode : IAcfDeviceInfo
    {
    }

    public interface IAcfDeviceInfo
    {
    }

    /// <summary>A project that holds devices (a device library).</summary>
    public interface IAcfDeviceManagementLibrary : ZalveLia.Acf.Core.Authoring.IAcfDocument
    {
    }

    public interface IAcfConnectionCollectionProvider
    {
        IAcfCollection<IAcfConnection> Connections { get; }

        IAcfConnection CreateConnection(IAcfDeviceNode deviceNode);
    }

    public interface IAcfDeviceInfoCollectionProvider
    {
        IAcfCollection<IAcfDeviceInfo> DeviceInfos { get; }
    }

    public interface IAcfDeviceNodeCollectionProvider
    {
        IAcfCollection<IAcfDeviceNode> DevicesNodes { get; }
    }
}

namespace ZalveLia.Acf.Fieldbus.Monitor
{
    /// <summary>The online sessions of a project (download, monitoring).</summary>
    public interface IAcfOnlineSessionManager
    {
        bool IsDownloading { get; }
    }
}

namespace ZalveLia.Acf.DeviceManagement
{
    using ZalveLia.Acf.Core.Authoring;
    using ZalveLia.Acf.Fieldbus.Debug;

    public class AcfBreakpointManager : IAcfBreakpointManager
    {
        public AcfBreakpointManager(IAcfCamProject project)
        {
            Project = project;
        }

        public IAcfCamProject Project { get; private set; }
    }
}

namespace ZalveLia.Acf.Fieldbus.Debug
{
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>The breakpoints set in a project.</summary>
    public interface IAcfBreakpointManager
    {
        IAcfCamProject Project { get; }
    }

}

namespace ZalveLia.Acf.ProjectType.Authoring
{
    using System;

    /// <summary>Registers a package's document manager, with its priority among the managers that bind a file.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AcfDocumentManagerAttribute : Attribute
    {
        public AcfDocumentManagerAttribute(Type documentManager, int priority)
        {
            DocumentManager = documentManager;
            Priority = priority;
        }

        public Type DocumentManager { get; private set; }

        public int Priority { get; private set; }
    }
}

namespace ZalveLia.Acf.Core.Authoring
{
    using System.Collections.Generic;

    /// <summary>What one package keeps with a project: named values per element.</summary>
    public interface IAcfProjectExtension
    {
        IAcfElementExtension GetExtension(object element);
    }

    /// <summary>A package's named values kept with one element; IsDirty asks for the project to be saved.</summary>
    public interface IAcfElementExtension
    {
        bool ContainsKey(string key);

        object this[string key] { get; set; }

        bool IsDirty { get; set; }
    }

    public class AcfProjectExtension : IAcfProjectExtension
    {
        private readonly Dictionary<object, AcfElementExtension> elements = new Dictionary<object, AcfElementExtension>();

        public IAcfElementExtension GetExtension(object element)
        {
            AcfElementExtension extension;
            if (!elements.TryGetValue(element, out extension))
            {
                elements[element] = extension = new AcfElementExtension();
            }
            return extension;
        }
    }

    public class AcfElementExtension : Dictionary<string, object>, IAcfElementExtension
    {
        public bool IsDirty { get; set; }
    }
}

namespace ZalveLia.Acf.Core.Rights
{
    using System;

    /// <summary>The id of a feature (or of a project kind) in the feature matrix.</summary>
    public class FeatureId : IAcfId
    {
        public FeatureId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; private set; }

        public string Name
        {
            get { return string.Empty; }
        }
    }
}
