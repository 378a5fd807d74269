// Stand-in for the ZalveLia IEC 61131 project model (namespaces ZalveLia.Acf.Control, .Control.Iec61131,
// ZalveLia.ZalveLia5.Control, .Control.Iec61131): configurations, resources, POUs, variables and data types
// kept in memory. The real engine is a host framework that can't be had.
namespace ZalveLia.Acf.Control
{
    using System.Collections.Generic;
    using System.Linq;
    using ZalveLia.Acf;

    public enum AcfStandardDataType
    {
        Bool, Sint, Int, Dint, Lint, Usint, Uint, Udint, Ulint, Real, Lreal, Byte, Word, Dword, Lword, String,
        Time, Date, Array, Structure, UserDefined,
        BOOL = Bool, SINT = Sint, INT = Int, DINT = Dint, LINT = Lint, USINT = Usint, UINT = Uint, UDINT = Udint,
        ULINT = Ulint, REAL = Real, LREAL = Lreal, BYTE = Byte, WORD = Word, DWORD = Dword, LWORD = Lword,
        TIME = Time, DATE = Date,
        Undefined, AsSubroutine,
        SInt = Sint, DInt = Dint, LInt = Lint, USInt = Usint, UInt = Uint, UDInt = Udint, ULint = Ulint,
        LReal = Lreal, DWord = Dword, LWord = Lword, ArrayType = Array, ACFVD_ARRAY = Array, ACFVD_UNKNOWN = Undefined,
        AcfStandardDataTypeBool = Bool, AcfStandardDataTypeSint = Sint, AcfStandardDataTypeInt = Int,
        AcfStandardDataTypeDint = Dint, AcfStandardDataTypeLint = Lint, AcfStandardDataTypeUsint = Usint,
        AcfStandardDataTypeUint = Uint, AcfStandardDataTypeUdint = Udint, AcfStandardDataTypeUlint = Ulint,
        AcfStandardDataTypeReal = Real, AcfStandardDataTypeLreal = Lreal, AcfStandardDataTypeByte = Byte,
        AcfStandardDataTypeWord = Word, AcfStandardDataTypeDword = Dword, AcfStandardDataTypeLword = Lword,
        AcfStandardDataTypeArray = Array, AcfStandardDataTypeUserDefined = UserDefined
    }

    public enum AcfVariableKind
    {
        Internal, Input, Output, System, Global, Variable,
        AcfVariableKindInternal = Internal,
        // Run-mode download reads this kind; no value given: the next free one.
        DataModelFunctionBlock = 6
    }

    public enum AcfReadWriteAccess
    {
        ReadOnly = 1, WriteOnly = 2, ReadWrite = ReadOnly | WriteOnly
    }

    public enum AcfElementStatus
    {
        Ok, MissingReferenceError, Deleted, Invalid, Unknown,
        Default = Ok, AcfElementStatusDeleted = Deleted, ACFST_ERROR = Invalid,
        // The operator-panel nodes (120) read these; no value given: the next free ones.
        Uptodate = 5, ShowError, Exists, WriteAccess, ReadAccess, Activable, Edited, Runnable, Normal, Compilable
    }

    public interface IAcfDataType : IAcfElement
    {
        AcfStandardDataType StandardDataType { get; }

        bool IsComplexType { get; }

        int MemoryLength { get; }
    }

    public interface IAcfField : IAcfElement
    {
        int Index { get; }

        IAcfDataType DataType { get; }
    }

    public interface IAcfFieldCollectionProvider
    {
        IAcfCollection<IAcfField> Fields { get; }
    }

    public interface IAcfDataTypeCollectionProvider
    {
        IAcfCollection<IAcfDataType> DataTypes { get; }
    }

    public interface IAcfVariable : IAcfElement
    {
        new string Name { get; set; }

        IAcfDataType DataType { get; set; }

        object Parent { get; }

        string FullName { get; }

        string Comment { get; set; }

        AcfVariableKind Kind { get; set; }

        AcfReadWriteAccess AccessRights { get; set; }

        AcfElementStatus Status { get; }

        IAcfValue InitialValue { get; }

        IAcfDirectVariable Channel { get; }

        IAcfValidator Validator { get; }

        /// <summary>The element whose variables hold this one (a resource for a global variable, a POU for a local one).</summary>
        IAcfElement Document { get; }
    }

    public interface IAcfVariableCollectionProvider
    {
        IAcfCollection<IAcfVariable> Variables { get; }

        IAcfVariable CreateVariable();
    }

    public interface IAcfPou : IAcfElement, IAcfVariableCollectionProvider, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>The bodies of the POU.</summary>
        IAcfCollection<IAcfLanguageContainer> LangageContainers { get; }

        /// <summary>The POU's number in the project (the interrupt entries name their program by it).</summary>
        AcfElementId Id { get; }

        /// <summary>Program, function block or function.</summary>
        AcfPouKind Kind { get; }
    }

    public enum AcfPouKind
    {
        Program,
        FunctionBlock,
        Function
    }

    public interface IAcfPouCollectionProvider
    {
        IEnumerable<IAcfPou> Pous { get; }
    }

    public interface IAcfResource : IAcfElement
    {
        string FullName { get; }
    }

    /// <summary>A data type; a structure or array holds its members as fields.</summary>
    public class AcfDataType : AcfElement, IAcfDataType, IAcfFieldCollectionProvider
    {
        public AcfDataType(string name, AcfStandardDataType standardDataType, int memoryLength = 0) : base(name)
        {
            StandardDataType = standardDataType;
            MemoryLength = memoryLength;
        }

        public AcfStandardDataType StandardDataType { get; private set; }

        public int MemoryLength { get; private set; }

        public bool IsComplexType
        {
            get { return StandardDataType == AcfStandardDataType.Array || StandardDataType == AcfStandardDataType.Structure || StandardDataType == AcfStandardDataType.UserDefined; }
        }

        public IAcfCollection<IAcfField> Fields
        {
            get { return new AcfCollection<IAcfField>(this); }
        }
    }

    public class AcfField : AcfElement, IAcfField
    {
        public AcfField(string name, IAcfDataType dataType = null) : base(name)
        {
            DataType = dataType;
        }

        public IAcfDataType DataType { get; private set; }

        /// <summary>The position of the field in its data type.</summary>
        public int Index
        {
            get
            {
                var owner = Parent as IAcfElement;
                return owner == null ? 0 : owner.GetCollectionsItems<IAcfField>().ToList().IndexOf(this);
            }
        }
    }

    /// <summary>A POU with its local variables.</summary>
    public class AcfPou : AcfElement, IAcfPou, IAcfVariableCollectionProvider, IAcfNamedPart
    {
        public AcfPou(string name, AcfPouKind kind = AcfPouKind.Function) : base(name)
        {
            Kind = kind;
        }

        public AcfPouKind Kind { get; private set; }

        public IAcfCollection<IAcfVariable> Variables
        {
            get { return new AcfCollection<IAcfVariable>(this); }
        }

        public IAcfVariable CreateVariable()
        {
            return new ZalveLia.ZalveLia5.Control.Isa5VariableProxy(null, null, AcfVariableKind.Variable);
        }

        public IAcfCollection<IAcfLanguageContainer> LangageContainers
        {
            get { return new AcfCollection<IAcfLanguageContainer>(this); }
        }

        private static long lastId;

        public AcfElementId Id { get; } = new AcfElementId(System.Threading.Interlocked.Increment(ref lastId));

        /// <summary>Raised by the workbench when the POU is renamed.</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string FullName
        {
            get { return this.QualifiedName(); }
        }
    }
}

namespace ZalveLia.Acf.Control.Iec61131
{
    using ZalveLia.Acf;

    /// <summary>A program POU (not a function or function block).</summary>
    public interface IAcfProgram : IAcfPou
    {
    }

    public class AcfProgram : AcfPou, IAcfProgram
    {
        public AcfProgram(string name) : base(name, AcfPouKind.Program)
        {
        }
    }

    public interface IAcfConfiguration : IAcfElement
    {
        IAcfElement Parent { get; }

        ZalveLia.Acf.Core.Authoring.IAcfDocument Document { get; }
    }

    public interface IAcfConfigurationCollectionProvider
    {
        IAcfCollection<IAcfConfiguration> Configurations { get; }
    }

    public class AcfConfiguration : AcfElement, IAcfConfiguration
    {
        public AcfConfiguration(string name) : base(name)
        {
        }

        /// <summary>The project document that holds the configuration (the nearest parent that is a document).</summary>
        public ZalveLia.Acf.Core.Authoring.IAcfDocument Document
        {
            get
            {
                object parent = Parent;
                while (parent is AcfElement && !(parent is ZalveLia.Acf.Core.Authoring.IAcfDocument))
                {
                    parent = ((AcfElement)parent).Parent;
                }
                return parent as ZalveLia.Acf.Core.Authoring.IAcfDocument;
            }
        }

        IAcfElement IAcfConfiguration.Parent
        {
            get { return Parent as IAcfElement; }
        }
    }
}

namespace ZalveLia.ZalveLia5.Control
{
    using System.Collections.Generic;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>A variable of a resource, a POU or (as a member) of another variable.</summary>
    public class Isa5VariableProxy : AcfElement, IIsa5Variable, IAcfAttributes
    {
        private readonly HashSet<int> userAddressFlags = new HashSet<int>();
        private IAcfDataType dataType;
        private IAcfValue initialValue;

        public Isa5VariableProxy(string name, IAcfDataType dataType, AcfVariableKind kind = AcfVariableKind.Internal)
            : base(name)
        {
            DataType = dataType;
            Kind = kind;
            AccessRights = AcfReadWriteAccess.ReadWrite;
        }

        public IAcfDataType DataType
        {
            get { return dataType; }
            set { dataType = value; initialValue = null; }
        }

        public AcfVariableKind Kind { get; set; }

        /// <summary>The engine's object behind the variable (a user system variable of the resource); none without the engine.</summary>
        public object Remote { get; set; }

        public string Comment { get; set; }

        public string Alias { get; set; }

        public string UserAddress { get; set; }

        public AcfReadWriteAccess AccessRights { get; set; }

        public int Attributes { get; set; }

        /// <summary>The I/O channel the variable is wired to, or null.</summary>
        public IAcfDirectVariable Channel { get; set; }

        public IAcfValidator Validator
        {
            get { return AcfVariableValidator.Instance; }
        }

        public IAcfElement Document
        {
            get { return Parent as IAcfElement; }
        }

        /// <summary>A reference is missing while the variable has no data type.</summary>
        public AcfElementStatus Status
        {
            get { return DataType == null ? AcfElementStatus.MissingReferenceError : AcfElementStatus.Ok; }
        }

        /// <summary>The name qualified by its parents, e.g. RES.MAIN.std.</summary>
        public string FullName
        {
            get
            {
                var parent = Parent as IAcfElement;
                return parent == null ? Name : parent.QualifiedName() + "." + Name;
            }
        }

        /// <summary>The initial value: one value per field for a complex type, a single value otherwise.</summary>
        public IAcfValue InitialValue
        {
            get { return initialValue ?? (initialValue = AcfValue.For(DataType)); }
        }

        public bool GetUserAddressFlag(int flag)
        {
            return userAddressFlags.Contains(flag);
        }

        public void SetUserAddressFlag(int flag, bool value)
        {
            if (value) userAddressFlags.Add(flag); else userAddressFlags.Remove(flag);
        }
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    using System.Collections.Generic;
    using System.Linq;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>The controller project: its file and its data types.</summary>
    public interface IIsa5Library : IAcfDataTypeCollectionProvider
    {
        string Moniker { get; }
    }

    /// <summary>A resource of a configuration: its global variables and its POUs.</summary>
    public class Isa5Resource : AcfElement, IIsa5Resource, IAcfPouCollectionProvider, IAcfSymbolicElement
    {
        public Isa5Resource(string name) : base(name)
        {
        }

        public IEnumerable<IAcfPou> Pous
        {
            get { return this.GetCollectionsItems<IAcfPou>(); }
        }

        public IAcfCollection<IAcfVariable> Variables
        {
            get { return new AcfCollection<IAcfVariable>(this); }
        }

        public IAcfVariable CreateVariable()
        {
            return new ZalveLia.ZalveLia5.Control.Isa5VariableProxy(null, null, AcfVariableKind.Global);
        }

        public string FullName
        {
            get { return this.QualifiedName(); }
        }

        /// <summary>
        /// The files an online change needs: the resource's compiled symbol table where its callers read it, in
        /// map folder\configuration\resource\resource_SymbolsDebug.xtc, the map folder being the folder of the
        /// project's document. No compiler runs in the stand-in: the file is there once a build has put it there.
        /// </summary>
        public bool IsOnlineChangeRequiredFilesExist
        {
            get
            {
                var configuration = this.GetThreadElements<ZalveLia.Acf.Control.Iec61131.IAcfConfiguration>().FirstOrDefault();
                var document = this.GetThreadElements<ZalveLia.Acf.Core.Authoring.IAcfDocument>().FirstOrDefault();
                if (configuration == null || document == null || string.IsNullOrEmpty(document.Moniker))
                {
                    return false;
                }
                string folder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(document.Moniker), configuration.Name, Name);
                return System.IO.File.Exists(System.IO.Path.Combine(folder, Name + "_SymbolsDebug.xtc"));
            }
        }

        /// <summary>No compiler runs in the stand-in, so the resource is never compiled and never up to date.</summary>
        public bool IsCompilationUpToDate()
        {
            return false;
        }

        public bool CodeOptimizationEnabled { get; set; }

        public bool TargetSupportsOptimizedTicCode { get; set; }
    }
}

namespace ZalveLia.Acf.Control
{
    /// <summary>A value in the project (a variable's logical value).</summary>
    public interface IAcfValue
    {
    }
}
