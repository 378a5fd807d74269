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

    public interface IRmdVariableMarking
    {
        bool IsMarkedVariable(IAcfVariable variable);

        void MarkVariable(IAcfVariable variable);

        void UnmarkVariable(IAcfVariable variable);
    }
}
