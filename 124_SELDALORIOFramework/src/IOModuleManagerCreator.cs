/*
 * Creates a module manager for the given keeper and returns it wrapped in the exception decorator;
 * the instance getter returns the decorator's static Instance rather than building anything.
 */
using SELDALOR.MSP.Utilities;

namespace SELDALOR.IOFramework
{
    public class IOModuleManagerCreator
    {
        public static IIOModuleManager CreateIOModuleManager(IModuleKeeper keeper)
        {
            IIOModuleManager iom = IOModuleManager.CreateIOModuleManager(keeper);

            // wrap mm with exception decorator.
            return IOModuleManagerExceptionDecorator.AttachModuleManager(iom);
        }

        public static IIOModuleManager GetIOModuleManagerInstance()
        {
            return IOModuleManagerExceptionDecorator.Instance;
        }
    }
}
