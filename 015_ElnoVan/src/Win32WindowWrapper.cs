using System;

namespace ElnoVan
{
    using System.Diagnostics;
    using System.Windows;
    using ommCurr = System.Windows.Forms.IWin32Window;
    using ompCurr = System.Windows.Interop.IWin32Window;

    /// <summary>
    /// Generic wrapper to expose any Win32 window handle
    /// as a Win32 window.
    /// </summary>
    public class Win32WindowWrapper : ommCurr
    {
        /// <summary>
        /// Constructs a new <see cref="Win32WindowWrapper"/>.
        /// </summary>
        /// <param name="handle">A Win32 window handle</param>
        public Win32WindowWrapper(IntPtr handle)
        {
            // A zero handle is rejected, so every wrapper holds a non-zero handle. The setter of
            // Handle does not recheck this.
            if (handle == IntPtr.Zero)
            {
                throw new ArgumentException("handle must be a valid window handle", "handle");
            }
            Handle = handle;
        }

        /// <summary>Gets or sets the Win32 window handle</summary>
        public IntPtr Handle { get; set; }

        public static ommCurr CurrentProcessWindow
        {
            get
            {
                // A process with no main window reports a zero handle, which makes the constructor
                // throw.
                IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                // Mono reports no main window of a process (always zero): its first open form stands for it.
                if (handle == IntPtr.Zero && Type.GetType("Mono.Runtime") != null && System.Windows.Forms.Application.OpenForms.Count > 0)
                {
                    handle = System.Windows.Forms.Application.OpenForms[0].Handle;
                }
                return new Win32WindowWrapper(handle);
            }
        }

        /// <summary>
        /// Unlike the constructor, this method returns null for a zero handle instead of throwing.
        /// </summary>
        public static ommCurr GetWindow(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            return new Win32WindowWrapper(handle);
        }

        /// <summary>
        /// The conversion keeps the same handle, so the handle can be passed to either toolkit.
        /// </summary>
        public static implicit operator Win32WindowWrapperWpf(Win32WindowWrapper wrapper)
        {
            return new Win32WindowWrapperWpf(wrapper.Handle);
        }
    }

    /// <summary>
    /// Generic wrapper to expose any Win32 window handle
    /// as a Win32 window.
    /// </summary>
    public class Win32WindowWrapperWpf : ompCurr
    {
        /// <summary>
        /// Constructs a new <see cref="Win32WindowWrapperWpf"/>.
        /// </summary>
        /// <param name="handle">A Win32 window handle</param>
        public Win32WindowWrapperWpf(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                throw new ArgumentException("handle must be a valid window handle", "handle");
            }
            Handle = handle;
        }

        /// <summary>Gets or sets the Win32 window handle</summary>
        public IntPtr Handle { get; set; }

        public static ompCurr CurrentProcessWindow
        {
            get
            {
                return new Win32WindowWrapperWpf(Process.GetCurrentProcess().MainWindowHandle);
            }
        }

        /// <summary>
        /// This method returns the Windows Forms wrapper, not the WPF one.
        /// </summary>
        public static ommCurr GetWindow(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            return new Win32WindowWrapper(handle);
        }

        public static implicit operator Win32WindowWrapper(Win32WindowWrapperWpf wrapper)
        {
            return new Win32WindowWrapper(wrapper.Handle);
        }
    }
}
