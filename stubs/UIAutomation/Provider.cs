// Stand-in for the members of WPF's UIAutomationProvider that the workbench's custom controls
// (CCWUIAutoProvider: data grid, numeric up-down and their cells, rows and headers; the header cells of
// SELDALOR.UI.Framework's data grid) implement or call.
// Mono has no UI Automation and sends no WM_GETOBJECT: the providers are built and never asked.
using System.Windows;

namespace System.Windows.Automation.Provider
{
    [Flags]
    public enum ProviderOptions
    {
        ClientSideProvider = 1,
        ServerSideProvider = 2,
        NonClientAreaProvider = 4,
        OverrideProvider = 8,
        ProviderOwnsSetFocus = 16,
        UseComThreading = 32
    }

    public enum NavigateDirection
    {
        Parent,
        NextSibling,
        PreviousSibling,
        FirstChild,
        LastChild
    }

    /// <summary>
    /// Unlike WPF's provider interfaces, these carry no COM interface identity, so an object
    /// implementing them is not exposed to UI Automation through COM.
    /// </summary>
    public interface IRawElementProviderSimple
    {
        ProviderOptions ProviderOptions { get; }
        IRawElementProviderSimple HostRawElementProvider { get; }
        object GetPatternProvider(int patternId);
        object GetPropertyValue(int propertyId);
    }

    public interface IRawElementProviderFragment : IRawElementProviderSimple
    {
        Rect BoundingRectangle { get; }
        IRawElementProviderFragmentRoot FragmentRoot { get; }
        IRawElementProviderFragment Navigate(NavigateDirection direction);
        int[] GetRuntimeId();
        IRawElementProviderSimple[] GetEmbeddedFragmentRoots();
        void SetFocus();
    }

    public interface IRawElementProviderFragmentRoot : IRawElementProviderFragment
    {
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);
        IRawElementProviderFragment GetFocus();
    }

    public interface IGridProvider
    {
        int RowCount { get; }
        int ColumnCount { get; }
        IRawElementProviderSimple GetItem(int row, int column);
    }

    public interface ITableProvider : IGridProvider
    {
        RowOrColumnMajor RowOrColumnMajor { get; }
        IRawElementProviderSimple[] GetRowHeaders();
        IRawElementProviderSimple[] GetColumnHeaders();
    }

    public interface IGridItemProvider
    {
        int Row { get; }
        int Column { get; }
        int RowSpan { get; }
        int ColumnSpan { get; }
        IRawElementProviderSimple ContainingGrid { get; }
    }

    public interface ITableItemProvider : IGridItemProvider
    {
        IRawElementProviderSimple[] GetRowHeaderItems();
        IRawElementProviderSimple[] GetColumnHeaderItems();
    }

    public interface ISelectionProvider
    {
        bool CanSelectMultiple { get; }
        bool IsSelectionRequired { get; }
        IRawElementProviderSimple[] GetSelection();
    }

    public interface ISelectionItemProvider
    {
        bool IsSelected { get; }
        IRawElementProviderSimple SelectionContainer { get; }
        void Select();
        void AddToSelection();
        void RemoveFromSelection();
    }

    public interface IScrollProvider
    {
        bool HorizontallyScrollable { get; }
        bool VerticallyScrollable { get; }
        double HorizontalScrollPercent { get; }
        double VerticalScrollPercent { get; }
        double HorizontalViewSize { get; }
        double VerticalViewSize { get; }
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        void SetScrollPercent(double horizontalPercent, double verticalPercent);
    }

    public interface IScrollItemProvider
    {
        void ScrollIntoView();
    }

    public interface IValueProvider
    {
        string Value { get; }
        bool IsReadOnly { get; }
        void SetValue(string value);
    }

    public interface IRangeValueProvider
    {
        double Value { get; }
        bool IsReadOnly { get; }
        double Maximum { get; }
        double Minimum { get; }
        double LargeChange { get; }
        double SmallChange { get; }
        void SetValue(double value);
    }

    public static class AutomationInteropProvider
    {
        /// <summary>No UI Automation client here: the window's own element stands for it.</summary>
        public static IRawElementProviderSimple HostProviderFromHandle(IntPtr hwnd)
        {
            // This stub ignores the handle and always gives null, where WPF gives a provider
            // standing for the window with that handle.
            return null;
        }

        /// <summary>No UI Automation client here: nothing is returned to the asking window message.</summary>
        public static IntPtr ReturnRawElementProvider(IntPtr hwnd, IntPtr wParam, IntPtr lParam, IRawElementProviderSimple el)
        {
            // This stub ignores every argument and gives zero, where WPF gives the value the
            // window procedure returns for WM_GETOBJECT to hand the provider to a client.
            return IntPtr.Zero;
        }
    }
}
