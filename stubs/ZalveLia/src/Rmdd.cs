// Stand-in for the ZalveLia workbench's run-mode-change operations service (namespace
// ZalveLia.CCW.ClientBase.Rmdd), the engine's POU and user-system-variable contracts and the shell's global
// services helper (ZalveLia.VisualStudio.Util): the host workbench registers it; the engine and controller behind it are a
// host that can't be had, so only the contract the callers use is here.
namespace ZalveLia.CCW.ClientBase.Rmdd
{
    using System;
    using ZalveLia.Acf.Control;

    /// <summary>The workbench's run-mode-change steps on a resource.</summary>
    public interface ICcwRmddOperations
    {
        void EnterRunModeChange();

        void ExitRunModeChange(bool stopDebugging);

        void TestLogicChanges(IAcfResource resource);

        void AcceptLogicChanges(IAcfResource resource);

        void RevertLogicChanges(IAcfResource resource);
    }

    /// <summary>Service identity under which the workbench registers <see cref="ICcwRmddOperations"/>.</summary>
    public interface SCcwRmddOperations
    {
    }

    /// <summary>Failures of the run-mode-change steps (build, memory, test, download, debug, backup, accept, revert).</summary>
    public class CcwRmddException : Exception
    {
        public CcwRmddException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddBuildFailedException : CcwRmddException
    {
        public CcwRmddBuildFailedException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddMemoryException : CcwRmddException
    {
        public CcwRmddMemoryException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddTestFailedException : CcwRmddException
    {
        public CcwRmddTestFailedException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddDownloadFailedException : CcwRmddException
    {
        public CcwRmddDownloadFailedException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddDebugFailedException : CcwRmddException
    {
        public CcwRmddDebugFailedException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddBackupProjectException : CcwRmddException
    {
        public CcwRmddBackupProjectException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddAcceptFailedException : CcwRmddException
    {
        public CcwRmddAcceptFailedException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddMissingBackupException : CcwRmddException
    {
        public CcwRmddMissingBackupException(string message)
            : base(message)
        {
        }
    }

    public class CcwRmddRevertFailedException : CcwRmddException
    {
        public CcwRmddRevertFailedException(string message)
            : base(message)
        {
        }
    }
}

namespace ZalveLia.ZalveLia5.Control.Iec61131
{
    using ZalveLia.Acf.Control;

    /// <summary>An engine POU; interrupt POUs run outside the cyclic tasks.</summary>
    public interface IIsa5Pou : IAcfPou
    {
        bool IsInterrupt { get; }
    }
}

namespace ZalveLia.ZalveLia5.Internal.Control
{
    /// <summary>A resource's user system variable, the engine object behind a data-model function block variable.</summary>
    public interface IIsa5ResourceUserSystemVariable
    {
        string Name { get; }
    }
}

namespace ZalveLia.VisualStudio.Util
{
    using System;

    /// <summary>The shell's global services, as the host hands them in.</summary>
    public static class VsServiceUtils
    {
        public static IServiceProvider GlobalProvider { get; set; }

        public static object GetGlobalService(Type serviceType)
        {
            return GlobalProvider == null ? null : GlobalProvider.GetService(serviceType);
        }
    }
}
