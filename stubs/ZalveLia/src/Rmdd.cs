// Stand-in for the ZalveLia workbench's run-mode-change operations service (namespace
// ZalveLia.CCW.ClientBase.Rmdd): the host workbench registers it; the engine and controller behind it are a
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

    /// <summary>Thrown when the build of the changed logic fails.</summary>
    public class CcwRmddBuildFailedException : Exception
    {
        public CcwRmddBuildFailedException(string message)
            : base(message)
        {
        }
    }
}

namespace ZalveLia.CCW.ClientBase.Dts
{
}

namespace ZalveLia.VisualStudio.Util
{
}
