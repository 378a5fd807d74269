// Stand-in for the ZalveLia workbench feature-rights service (namespaces ZalveLia.Acf.Core.Rights,
// ZalveLia.ZalveLia5.Core.Rights, ZalveLia.Workbench.*): a global matrix of per-component local matrices,
// each holding features whose access the component raises or lowers, kept in memory. The real framework is a
// host that can't be had.
namespace ZalveLia.Acf
{
    using System;

    /// <summary>Identity of a component or of a feature of a component (module guid and name).</summary>
    public interface IAcfId
    {
        Guid Guid { get; }

        string Name { get; }
    }

    public sealed class AcfId : IAcfId
    {
        public AcfId(Guid guid, string name)
        {
            Guid = guid;
            Name = name ?? string.Empty;
        }

        public Guid Guid { get; private set; }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as AcfId;
            return other != null && other.Guid == Guid && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode() ^ Name.GetHashCode();
        }
    }
}

namespace ZalveLia.Acf.Core.Rights
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalveLia.Acf;

    [Flags]
    public enum AcfFeaturePermissionAccess
    {
        NoAccess = 0,
        Visible = 1,
        Disabled = Visible,
        ReadOnly = Visible,
        Enabled = 2,
        WriteEnabled = Visible | Enabled,
        Allow = 4,
        Denied = 8,
        VIP = 16 | WriteEnabled,
        Standard = 32,
        Developer = 64
    }

    public interface IAcfFeaturePermission
    {
        IAcfId Id { get; }

        /// <summary>The access every local matrix holding the feature allows together.</summary>
        AcfFeaturePermissionAccess AllowedPermissionAccess { get; }

        /// <summary>The access the component that asked for the permission grants to this one feature.</summary>
        AcfFeaturePermissionAccess FeaturePermissionAccess { get; set; }
    }

    public interface IAcfIdFactory
    {
        IAcfId New(Guid guid);

        IAcfId New(Guid guid, string name);
    }

    public interface IAcfFeaturePermissionFactory
    {
        IAcfFeaturePermission New(IAcfId id);
    }

    public interface IAcfLocalFeatureMatrix : IAcfIdFactory, IAcfFeaturePermissionFactory
    {
        int Count { get; }

        ICollection<IAcfId> Keys { get; }

        bool ContainsKey(IAcfId id);

        /// <summary>The access this component grants to each of its features.</summary>
        AcfFeaturePermissionAccess FeaturePermissionAccess { get; set; }
    }

    public interface IAcfGlobalFeatureMatrix : IAcfIdFactory, IAcfFeaturePermissionFactory
    {
        IAcfLocalFeatureMatrix GetLocalFeatureMatrix(IAcfId component);

        /// <summary>Raised when a component changes the access it grants (to all its features or to one).</summary>
        event EventHandler<FeaturePermissionAccessEventArgs> FeaturePermissionAccessChanged;
    }

    public class FeaturePermissionAccessEventArgs : EventArgs
    {
        public FeaturePermissionAccessEventArgs(IAcfId id)
        {
            Id = id;
        }

        /// <summary>The feature whose access changed; none when a component's whole access changed.</summary>
        public IAcfId Id { get; private set; }
    }

    public interface IAcfFeatureMatrix
    {
        IAcfGlobalFeatureMatrix GetGlobalFeatureMatrix();
    }

    /// <summary>Service id of the feature matrix.</summary>
    public interface SAcfFeatureMatrix
    {
    }

    public static class AcfFeatureOnlineChangeRestricted
    {
        public static readonly Guid GuidAcfOnlineChangeRestricted = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E01");
    }

    public static class FeatureDefinitionAcfVsx
    {
        public static readonly Guid guidAcfVsxPkg = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E02");
    }

    /// <summary>The feature-rights service: one global matrix.</summary>
    public class AcfFeatureMatrix : IAcfFeatureMatrix, SAcfFeatureMatrix
    {
        private readonly AcfGlobalFeatureMatrix global = new AcfGlobalFeatureMatrix();

        public IAcfGlobalFeatureMatrix GetGlobalFeatureMatrix()
        {
            return global;
        }
    }

    public class AcfGlobalFeatureMatrix : IAcfGlobalFeatureMatrix
    {
        private readonly Dictionary<IAcfId, AcfLocalFeatureMatrix> locals = new Dictionary<IAcfId, AcfLocalFeatureMatrix>();

        public event EventHandler<FeaturePermissionAccessEventArgs> FeaturePermissionAccessChanged;

        internal void OnFeaturePermissionAccessChanged(IAcfId id)
        {
            FeaturePermissionAccessChanged?.Invoke(this, new FeaturePermissionAccessEventArgs(id));
        }

        public IAcfId New(Guid guid)
        {
            return new AcfId(guid, null);
        }

        public IAcfId New(Guid guid, string name)
        {
            return new AcfId(guid, name);
        }

        /// <summary>The component's local matrix, created on first request.</summary>
        public IAcfLocalFeatureMatrix GetLocalFeatureMatrix(IAcfId component)
        {
            AcfLocalFeatureMatrix local;
            if (!locals.TryGetValue(component, out local))
            {
                local = new AcfLocalFeatureMatrix(this);
                locals.Add(component, local);
            }
            return local;
        }

        /// <summary>The permission of a feature as all components that hold it allow it.</summary>
        public IAcfFeaturePermission New(IAcfId id)
        {
            return new AcfFeaturePermission(id, Allowed(id));
        }

        internal AcfFeaturePermissionAccess Allowed(IAcfId id)
        {
            var holders = locals.Values.Where(l => l.ContainsKey(id)).ToList();
            if (holders.Count == 0 || holders.Any(l => (l.AccessOf(id) & AcfFeaturePermissionAccess.Denied) != 0))
            {
                return AcfFeaturePermissionAccess.NoAccess;
            }
            return holders.Aggregate((AcfFeaturePermissionAccess)(-1), (access, l) => access & l.AccessOf(id));
        }
    }

    public class AcfLocalFeatureMatrix : IAcfLocalFeatureMatrix
    {
        private readonly AcfGlobalFeatureMatrix global;
        private readonly List<IAcfId> keys = new List<IAcfId>();
        private readonly Dictionary<IAcfId, AcfFeaturePermissionAccess> featureAccess = new Dictionary<IAcfId, AcfFeaturePermissionAccess>();

        internal AcfLocalFeatureMatrix(AcfGlobalFeatureMatrix global)
        {
            this.global = global;
            FeaturePermissionAccess = AcfFeaturePermissionAccess.WriteEnabled;
        }

        public int Count
        {
            get { return keys.Count; }
        }

        public ICollection<IAcfId> Keys
        {
            get { return keys.AsReadOnly(); }
        }

        private AcfFeaturePermissionAccess featurePermissionAccess;

        public AcfFeaturePermissionAccess FeaturePermissionAccess
        {
            get { return featurePermissionAccess; }
            set
            {
                featurePermissionAccess = value;
                global.OnFeaturePermissionAccessChanged(null);
            }
        }

        public bool ContainsKey(IAcfId id)
        {
            return keys.Contains(id);
        }

        public IAcfId New(Guid guid)
        {
            return new AcfId(guid, null);
        }

        public IAcfId New(Guid guid, string name)
        {
            return new AcfId(guid, name);
        }

        /// <summary>Adds the feature to this component (once) and returns its permission.</summary>
        public IAcfFeaturePermission New(IAcfId id)
        {
            if (!keys.Contains(id))
            {
                keys.Add(id);
            }
            return new AcfFeaturePermission(id, global.Allowed(id), this);
        }

        /// <summary>The access this component grants to the feature: its own setting, else the component's.</summary>
        internal AcfFeaturePermissionAccess AccessOf(IAcfId id)
        {
            AcfFeaturePermissionAccess access;
            return featureAccess.TryGetValue(id, out access) ? access : FeaturePermissionAccess;
        }

        internal void SetAccess(IAcfId id, AcfFeaturePermissionAccess access)
        {
            featureAccess[id] = access;
            global.OnFeaturePermissionAccessChanged(id);
        }
    }

    internal class AcfFeaturePermission : IAcfFeaturePermission
    {
        private readonly AcfLocalFeatureMatrix owner;
        private AcfFeaturePermissionAccess access;

        internal AcfFeaturePermission(IAcfId id, AcfFeaturePermissionAccess allowed, AcfLocalFeatureMatrix owner = null)
        {
            Id = id;
            AllowedPermissionAccess = allowed;
            this.owner = owner;
            access = owner == null ? allowed : owner.AccessOf(id);
        }

        public IAcfId Id { get; private set; }

        public AcfFeaturePermissionAccess AllowedPermissionAccess { get; private set; }

        public AcfFeaturePermissionAccess FeaturePermissionAccess
        {
            get { return access; }
            set
            {
                access = value;
                if (owner != null)
                {
                    owner.SetAccess(Id, value);
                }
            }
        }
    }
}

namespace ZalveLia.ZalveLia5.Core.Rights
{
    using System;

    public static class Isa5VsxFeatureDefinition
    {
        public static readonly Guid GuidIsa5VsxPkg = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E03");

        public static readonly Guid FeatureImportEmbeddedFilesGuid = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E04");
    }
}

namespace ZalveLia.Workbench.Dictionary.GUI.Utilities
{
    using System;

    public static class DictionaryFeatureDefinition
    {
        public static readonly Guid GuidDictionaryModule = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E05");
    }
}

namespace ZalveLia.Workbench.SpyList
{
    using System;

    public static class SpyListFeatureDefinition
    {
        public static readonly Guid GuidSpyListModule = new Guid("5D0A6B31-2C4E-4F0B-9E51-0C7B8A1D2E06");
    }
}
