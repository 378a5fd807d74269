// Stand-in for the members of WPF's UIAutomationTypes that the workbench's custom controls
// (CCWUIAutoProvider; SELDALOR.UI.Framework's grid header cells) read: the identifiers of the patterns,
// properties and control types they answer (with UI Automation's published ids) and the enums and
// exception of the provider interfaces.
namespace System.Windows.Automation
{
    public enum ScrollAmount
    {
        LargeDecrement,
        SmallDecrement,
        NoAmount,
        LargeIncrement,
        SmallIncrement
    }

    public enum RowOrColumnMajor
    {
        RowMajor,
        ColumnMajor,
        Indeterminate
    }

    /// <summary>
    /// Only the numeric id is kept; WPF's identifiers also have a ProgrammaticName and a static
    /// LookupById, which this stub lacks.
    /// </summary>
    public class AutomationIdentifier
    {
        internal AutomationIdentifier(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    public class AutomationPattern : AutomationIdentifier
    {
        internal AutomationPattern(int id) : base(id)
        {
        }
    }

    public class AutomationProperty : AutomationIdentifier
    {
        internal AutomationProperty(int id) : base(id)
        {
        }
    }

    /// <summary>
    /// Unlike WPF's ControlType, this one has no LocalizedControlType, and only the six types below
    /// exist.
    /// </summary>
    public class ControlType : AutomationIdentifier
    {
        internal ControlType(int id) : base(id)
        {
        }

        public static readonly ControlType Spinner = new ControlType(50016);
        public static readonly ControlType Custom = new ControlType(50025);
        public static readonly ControlType DataGrid = new ControlType(50028);
        public static readonly ControlType DataItem = new ControlType(50029);
        public static readonly ControlType Header = new ControlType(50034);
        public static readonly ControlType HeaderItem = new ControlType(50035);
    }

    public static class AutomationElementIdentifiers
    {
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003);
        public static readonly AutomationProperty LocalizedControlTypeProperty = new AutomationProperty(30004);
        public static readonly AutomationProperty NameProperty = new AutomationProperty(30005);
        public static readonly AutomationProperty HasKeyboardFocusProperty = new AutomationProperty(30008);
        public static readonly AutomationProperty IsKeyboardFocusableProperty = new AutomationProperty(30009);
        public static readonly AutomationProperty IsEnabledProperty = new AutomationProperty(30010);
        public static readonly AutomationProperty AutomationIdProperty = new AutomationProperty(30011);
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(30012);
        public static readonly AutomationProperty IsOffscreenProperty = new AutomationProperty(30022);
    }

    public static class SelectionPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10001);
    }

    public static class ValuePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10002);
    }

    public static class RangeValuePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10003);
    }

    public static class ScrollPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10004);
    }

    public static class GridPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10006);
    }

    public static class GridItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10007);
    }

    public static class SelectionItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10010);
    }

    public static class TablePatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10012);
    }

    public static class TableItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10013);
    }

    public static class ScrollItemPatternIdentifiers
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern(10017);
    }

    /// <summary>
    /// Only the parameterless constructor exists here; WPF's class also takes a message and an
    /// inner exception.
    /// </summary>
    public class ElementNotEnabledException : InvalidOperationException
    {
        public ElementNotEnabledException()
        {
        }
    }
}
