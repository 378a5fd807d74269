// Stand-in for the ZalveLia IEC 61131 project model's POU bodies (language containers, their statements and
// expressions with text and graphic positions) and the POU language (namespaces ZalveLia.Acf.Control,
// .Control.Imperative, ZalveLia.Acf.Core.Graphical, ZalveLia.ZalveLia5). The real editors are a host framework
// that can't be had; a POU here holds its containers in memory.
namespace ZalveLia.Acf.Control
{
    /// <summary>One body of a POU in one language.</summary>
    public interface IAcfLanguageContainer : IAcfElement
    {
    }

    /// <summary>Line and column of an element in the POU's text.</summary>
    public class AcfTextBufferLocation
    {
        public long TextBufferLine { get; set; }

        public long TextBufferColumn { get; set; }
    }
}

namespace ZalveLia.Acf.Control.Imperative
{
    using ZalveLia.Acf.Control;

    public interface IAcfExpression : IAcfElement
    {
        AcfTextBufferLocation TextBufferLocation { get; }

        /// <summary>The data type of the expression's value.</summary>
        IAcfDataType DataType { get; }
    }

    /// <summary>A body of statements (structured text, ladder rungs).</summary>
    public interface IAcfStatementLanguageContainer : IAcfLanguageContainer
    {
        IAcfCollection<IAcfExpression> Statements { get; }
    }

    /// <summary>A body of function block boxes.</summary>
    public interface IAcfExpressionCollectionProvider : IAcfLanguageContainer
    {
        IAcfCollection<IAcfExpression> Statements { get; }
    }
}

namespace ZalveLia.Acf.Core.Graphical
{
    public struct AcfPoint
    {
        public System.Drawing.Point Pt { get; set; }
    }

    /// <summary>A graphic element placed at a point of its body.</summary>
    public interface IAcfPointProvider
    {
        AcfPoint Point { get; }
    }
}

namespace ZalveLia.ZalveLia5
{
    /// <summary>The language a POU is written in.</summary>
    public enum Isa5Language
    {
        Unknown,
        Structured,
        FunctionBlock,
        LadderLogic,
    }

    /// <summary>A function block box with its number in the body.</summary>
    public interface IIsa5BoxNumber
    {
        long BoxNumber { get; }
    }

    /// <summary>The user cancelled the password prompt of a protected POU.</summary>
    public class Isa5PasswordPromptCanceledByUserException : System.Exception
    {
    }
}

namespace ZalveLia.Acf.Control
{
    /// <summary>The number of an element in its project.</summary>
    public struct AcfElementId
    {
        private readonly long value;

        public AcfElementId(long value)
        {
            this.value = value;
        }

        public long ToInt64()
        {
            return value;
        }
    }
}
