// Stand-in for the members of WPF's PresentationCore (and PresentationFramework's FrameworkElement)
// that the Visual Studio SDK's WindowPane.CreatePaneWindow names: the method hosts WPF content in an
// HwndSource and a WinForms window through a Win32 wrapper, and Mono compiles it only when all the
// types it names are found. Mono has no WPF, so WPF content can't be hosted: the HwndSource refuses;
// a pane that shows a WinForms control never reaches it. ShellHost hands this assembly to the
// runtime when PresentationCore is asked for; on Windows the real one is found first.
namespace System.Windows
{
    public enum SizeToContent
    {
        Manual,
        Width,
        Height,
        WidthAndHeight
    }

    public class PresentationSource
    {
        public Media.Visual RootVisual { get; set; }
    }

    public class FrameworkElement : Media.Visual
    {
    }
}

namespace System.Windows.Media
{
    public class Visual
    {
    }
}

namespace System.Windows.Interop
{
    public class HwndSource : PresentationSource
    {
        public HwndSource(int classStyle, int style, int exStyle, int x, int y, string name, IntPtr parent)
        {
            throw new NotSupportedException("WPF content can't be hosted: no WPF under Mono");
        }

        public SizeToContent SizeToContent { get; set; }
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public event EventHandler Disposed;
    }
}
