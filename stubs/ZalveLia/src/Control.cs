// Stand-in for the ZalveLia IEC 61131 project model (namespaces ZalveLia.Acf.Control, .Control.Iec61131,
// ZalveLia.ZalveLia5.Control, .Control.Iec61131): configurations, resources, POUs, variables and data types
// kept in memory. The real engine is a host framework that can't be had.
namespace ZalveLia.Acf.Control
{
    using System.Collections.Generic;
    using ZalveLia.Acf;

    public enum AcfStandardDataType
    {
        Bool, Sint, Int, Dint, Lint, Usint, Uint, Udint, Ulint, Real, Lreal, Byte, Word, Dword, Lword, String,
        Time, Date, Array, Structure, UserDefined
    }

    public enum AcfVariableKind
    {
        Internal, Input, Output, System
    }

    public interface IAcfDataType : IAcfElement
    {
        AcfStandardDataType StandardDataType { get; }
    }

    public interface IAcfField : IAcfElement
    {
    }

    public interface IAcfFieldCollectionProvider
    {
        IEnumerable<IAcfField> Fields { get; }
    }

    public interface IAcfVariable : IAcfElement
    {
        IAcfDataType DataType { get; }

        object Parent { get; }
    }

    public interface IAcfVariableCollectionProvider
    {
        IEnumerable<IAcfVariable> Variables { get; }
    }

    public interface IAcfPou : IAcfElement
    {
    }

    public interface IAcfPouCollectionProvider
    {
        IEnumerable<IAcfPou> Pous { get; }
    }

    public interface IAcfResource : IAcfElement
    {
    }

    /// <summary>A data type; a structure or array holds its members as fields.</summary>
    public class AcfDataType : AcfElement, IAcfDataType, IAcfFieldCollectionProvider
    {
        public AcfDataType(string name, AcfStandardDataType standardDataType) : base(name)
        {
            StandardDataType = standardDataType;
        }

        public AcfStandardDataType StandardDataType { get; private set; }

        public IEnumerable<IAcfField> Fields
        {
            get { return this.GetCollectionsItems<IAcfField>(); }
        }
    }

    public class AcfField : AcfElement, IAcfField
    {
        public AcfField(string name) : base(name)
        {
        }
    }

    /// <summary>A POU with its local variables.</summary>
    public class AcfPou : AcfElement, IAcfPou, IAcfVariableCollectionProvider
    {
        public AcfPou(string name) : base(name)
        {
        }

        public IEnumerable<IAcfVariable> Variables
        {
            get { return this.GetCollectionsItems<IAcfVariable>(); }
        }
    }
}

namespace ZalveLia.Acf.Control.Iec61131
{
    using ZalveLia.Acf;

    public interface IAcfConfiguration : IAcfElement
    {
    }

    public class AcfConfiguration : AcfElement, IAcfConfiguration
    {
        public AcfConfiguration(string name) : base(name)
        {
        }
    }
}

namespace ZalveLia.ZalveLia5.Control
{
    using System.Collections.Generic;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>A variable of a resource, a POU or (as a member) of another variable.</summary>
    public class Isa5VariableProxy : AcfElement, IAcfVariable
    {
        public Isa5VariableProxy(string name, IAcfDataType dataType, AcfVariableKind kind = AcfVariableKind.Internal)
            : base(name)
        {
            DataType = dataType;
            Kind = kind;
        }

        public IAcfDataType DataType { get; private set; }

        public AcfVariableKind Kind { get; private set; }
    }

    /// <summary>A resource of a configuration: its global variables and its POUs.</summary>
    public class Isa5Resource : AcfElement, IAcfResource, IAcfPouCollectionProvider, IAcfVariableCollectionProvider
    {
        public Isa5Resource(string name) : base(name)
        {
        }

        public IEnumerable<IAcfPou> Pous
        {
            get { return this.GetCollectionsItems<IAcfPou>(); }
        }

        public IEnumerable<IAcfVariable> Variables
        {
            get { return this.GetCollectionsItems<IAcfVariable>(); }
        }
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    public interface IIsa5Library
    {
    }
}

namespace ZalveLia.Acf.Control
{
    /// <summary>A value in the project (a variable's logical value).</summary>
    public interface IAcfValue
    {
    }
}
