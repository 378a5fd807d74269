/*
 * Contract for one runnable unit of work; main tasks collect these as their subtasks.
 */
namespace SELDALOR.RunModeDownload
{
    public interface IRmdExecutableTask
    {
        void Execute();
    }
}
