using System;

namespace BRIROTO.Comm{
    /// <summary>
    /// Takes a native window handle, not a .NET window object.
    /// </summary>
    public interface IConfigure{
        //hwnd is a native | weird @ moment, but must interop w cls lib not .Net assy
        void LaunchConfig(IntPtr hwnd);
    }
}
