/*
 * Visual Studio shell ErrorTask that also implements IErrorTask, adding no members.
 */
using Microsoft.VisualStudio.Shell;
using TORLELIX.ModelInterface;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class SLEErrorTask:ErrorTask, IErrorTask
    {
    }
}
