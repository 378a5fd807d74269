// Stand-in for the ZalveLia IEC 61131 engine's image information and the run-mode-change variable marking
// service (namespaces ZalveLia.ZalveLia5.Internal.Control, ZalveLia.CCW.RMD.Vsx). The real engine and
// controller are a host that can't be had.
namespace ZalveLia.ZalveLia5.Internal.Control
{
    using System;
    using ZalveLia.Acf.Control;

    /// <summary>Identity of a compiled resource image: CRC, date and version.</summary>
    public interface IIsa5ResourceImageInfo
    {
        uint Crc { get; }

        DateTime Date { get; }

        string Version { get; }
    }

    public interface IIsa5CompiledImageInfoProvider
    {
        IIsa5ResourceImageInfo GetLocalCompiledImageInfo(IAcfResource resource);

        IIsa5ResourceImageInfo GetPreviousLocalCompiledImageInfo(IAcfResource resource);
    }

    public interface IIsa5RunningImageInfoProvider
    {
        IIsa5ResourceImageInfo GetControllerRunningImageInfo(IAcfResource resource);
    }

    public interface IIsa5StoredImageInfoProvider
    {
        IIsa5ResourceImageInfo GetControllerStoredImageInfo(IAcfResource resource);
    }

    /// <summary>Service ids under which the providers are registered.</summary>
    public interface SIsa5CompiledImageInfoProvider
    {
    }

    public interface SIsa5RunningImageInfoProvider
    {
    }

    public interface SIsa5StoredImageInfoProvider
    {
    }
}

namespace ZalveLia.CCW.RMD.Vsx
{
    using ZalveLia.Acf.Control;

    /// <summary>The workbench's variable marking service (a service of the shell); the GUID names it to the shell's service lookup.</summary>
    [System.Runtime.InteropServices.Guid("5b0f7c1e-2a64-4d8e-9c1f-7e3a9d2b6f40")]
    public interface IRmdVariableMarking
    {
        bool IsMarkedVariable(IAcfVariable variable);

        void MarkVariable(IAcfVariable variable);

        void UnmarkVariable(IAcfVariable variable);
    }
}
