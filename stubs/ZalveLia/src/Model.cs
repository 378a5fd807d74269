// Stand-in for the ZalveLia IEC 61131 project model's collections, values and ZalveLia5 variable extensions
// (namespaces ZalveLia.Acf, ZalveLia.Acf.Control, ZalveLia.ZalveLia5.Control, .Control.Iec61131): element
// collections that add to and remove from their owner, initial values built from a data type's fields, and
// resource/variable properties kept in memory. The real engine is a host framework that can't be had.
namespace ZalveLia.Acf
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public interface IAcfCollection<T> : IList<T>
    {
    }

    /// <summary>The children of one type of an element; adding or removing changes the element.</summary>
    public class AcfCollection<T> : Collection<T>, IAcfCollection<T>
    {
        private readonly AcfElement owner;

        /// <summary>A plain collection that belongs to no element.</summary>
        public AcfCollection()
        {
        }

        public AcfCollection(AcfElement owner)
        {
            this.owner = owner;
            foreach (T item in owner.Items<T>())
            {
                Items.Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (owner != null)
            {
                owner.Add((IAcfElement)item);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (owner != null)
            {
                owner.Remove((IAcfElement)this[index]);
            }
            base.RemoveItem(index);
        }
    }
}

namespace ZalveLia.Acf.Control
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    public enum AcfDirectVariableLocation
    {
        Input, Output, Memory
    }

    /// <summary>An I/O channel or memory location a variable is wired to.</summary>
    public interface IAcfDirectVariable : IAcfElement
    {
        AcfDirectVariableLocation Location { get; }
    }

    public interface IAcfAttributes
    {
        int Attributes { get; set; }
    }

    /// <summary>An element with a name that parts of it (variables of a POU) report as their owner.</summary>
    public interface IAcfNamedPart : IAcfElement
    {
        /// <summary>The name qualified by the names of the parts that hold it.</summary>
        string FullName { get; }
    }

    /// <summary>An element known by symbol to the compiler (a resource).</summary>
    public interface IAcfSymbolicElement : IAcfElement
    {
    }

    public interface IAcfArrayDimension
    {
        int Lower { get; }

        int Upper { get; }
    }

    public interface IAcfArrayDimensionCollectonProvider
    {
        IAcfCollection<IAcfArrayDimension> ArrayDimensions { get; }
    }

    public interface IAcfValidationResult
    {
        string Message { get; }
    }

    public interface IAcfValidator
    {
        ICollection<IAcfValidationResult> Validate(IAcfElement element, IAcfElement context);
    }

    /// <summary>A variable is valid with a data type and an IEC identifier as name that no other variable of the context has.</summary>
    public class AcfVariableValidator : IAcfValidator
    {
        public static readonly AcfVariableValidator Instance = new AcfVariableValidator();

        private static readonly Regex Identifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        public ICollection<IAcfValidationResult> Validate(IAcfElement element, IAcfElement context)
        {
            var results = new List<IAcfValidationResult>();
            var variable = element as IAcfVariable;
            string name = element.Name ?? string.Empty;
            if (!Identifier.IsMatch(name) || name.Contains("__"))
            {
                results.Add(new Result(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", name)));
            }
            else if (context.GetCollectionsItems<IAcfVariable>().Any(v => v != element && string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                results.Add(new Result(string.Format(CultureInfo.InvariantCulture, "A variable named '{0}' already exists.", name)));
            }
            if (variable != null && variable.DataType == null)
            {
                results.Add(new Result(string.Format(CultureInfo.InvariantCulture, "'{0}' has no data type.", name)));
            }
            return results;
        }

        private class Result : IAcfValidationResult
        {
            public Result(string message)
            {
                Message = message;
            }

            public string Message { get; private set; }
        }
    }

    public interface IAcfElementaryValue : IAcfValue
    {
        string StringValue { get; set; }

        uint UIntValue { get; }
    }

    public interface IAcfComplexValue : IAcfValue
    {
    }

    public interface IAcfValueCollectionProvider
    {
        IList<IAcfValue> Values { get; }
    }

    /// <summary>Values of variables: one elementary value, or one value per field of a complex type.</summary>
    public static class AcfValue
    {
        public static IAcfValue For(IAcfDataType dataType)
        {
            var fields = dataType as IAcfFieldCollectionProvider;
            if (fields != null && fields.Fields.Count > 0)
            {
                return new ComplexValue(fields.Fields.Select(f => For(f.DataType)).ToList());
            }
            return new ElementaryValue();
        }

        private class ElementaryValue : IAcfElementaryValue
        {
            public string StringValue { get; set; }

            public uint UIntValue
            {
                get { return uint.Parse(StringValue ?? "0", CultureInfo.InvariantCulture); }
            }
        }

        private class ComplexValue : IAcfComplexValue, IAcfValueCollectionProvider
        {
            public ComplexValue(IList<IAcfValue> values)
            {
                Values = values;
            }

            public IList<IAcfValue> Values { get; private set; }
        }
    }
}

namespace ZalveLia.ZalveLia5.Control
{
    using System.Collections.Generic;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>An array type: its element type and dimensions.</summary>
    public interface IIsa5ArrayType : IAcfDataType, IAcfFieldCollectionProvider, IAcfArrayDimensionCollectonProvider
    {
        IAcfDataType ElementDataType { get; }
    }

    public class Isa5ArrayType : AcfDataType, IIsa5ArrayType
    {
        public Isa5ArrayType(string name, IAcfDataType elementDataType, params int[] lowerUpper)
            : base(name, AcfStandardDataType.Array)
        {
            ElementDataType = elementDataType;
            ArrayDimensions = new DimensionCollection();
            for (int i = 0; i + 1 < lowerUpper.Length; i += 2)
            {
                ArrayDimensions.Add(new Dimension { Lower = lowerUpper[i], Upper = lowerUpper[i + 1] });
            }
        }

        public IAcfDataType ElementDataType { get; private set; }

        public IAcfCollection<IAcfArrayDimension> ArrayDimensions { get; private set; }

        private class DimensionCollection : List<IAcfArrayDimension>, IAcfCollection<IAcfArrayDimension>
        {
        }

        private class Dimension : IAcfArrayDimension
        {
            public int Lower { get; set; }

            public int Upper { get; set; }
        }
    }

    public interface IIsa5IODevice : IAcfElement
    {
    }

    /// <summary>An I/O channel of an I/O device (e.g. digitIn_Base.3).</summary>
    public interface IIsa5IOSymbol : IAcfDirectVariable
    {
        IIsa5IODevice IODevice { get; }
    }

    public class Isa5IODevice : AcfElement, IIsa5IODevice
    {
        public Isa5IODevice(string name) : base(name)
        {
        }
    }

    public class Isa5IOSymbol : AcfElement, IIsa5IOSymbol
    {
        public Isa5IOSymbol(string name, AcfDirectVariableLocation location, IIsa5IODevice device) : base(name)
        {
            Location = location;
            IODevice = device;
        }

        public AcfDirectVariableLocation Location { get; private set; }

        public IIsa5IODevice IODevice { get; private set; }
    }

    public interface IIsa5Variable : IAcfVariable
    {
        string Alias { get; set; }

        string UserAddress { get; set; }

        bool GetUserAddressFlag(int flag);

        void SetUserAddressFlag(int flag, bool value);
    }

    /// <summary>The flags of a variable's user address.</summary>
    public static class UserAddressFlag
    {
        public const int ShowInLCDAlarms = 0;
        public const int ShowInLCDCommsStatus = 1;
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    using ZalveLia.Acf.Control;

    public interface IIsa5Resource : IAcfResource, IAcfVariableCollectionProvider
    {
        bool IsCompilationUpToDate();

        bool CodeOptimizationEnabled { get; set; }

        bool TargetSupportsOptimizedTicCode { get; set; }
    }
}

namespace ZalveLia.ZalveLia5.DeviceManagement
{
    using ZalveLia.Acf.Control;

    /// <summary>The target (controller model) of a configuration, with the data types it supports.</summary>
    public interface IIsa5Target : IAcfDataTypeCollectionProvider
    {
        /// <summary>The target description's custom fields (limits of the controller model), by name.</summary>
        System.Collections.Generic.IDictionary<string, string> CustomFields { get; }
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    using ZalveLia.Acf.Control.Iec61131;

    /// <summary>A controller configuration; Info is its target.</summary>
    public interface IIsa5Configuration : IAcfConfiguration
    {
        object Info { get; }
    }
}

namespace ZalveLia.Acf
{
    using System.Collections.Generic;

    public static class AcfThreadExtensions
    {
        /// <summary>The elements of type T on the way from the element up to the root of its tree.</summary>
        public static IEnumerable<T> GetThreadElements<T>(this IAcfElement element)
        {
            var result = new List<T>();
            object current = element is AcfElement ? ((AcfElement)element).Parent : null;
            while (current != null)
            {
                if (current is T)
                {
                    result.Add((T)current);
                }
                current = current is AcfElement ? ((AcfElement)current).Parent : null;
            }
            return result;
        }
    }
}
