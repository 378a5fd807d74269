using System.IO;
using System.Linq;
using SELDALOR.BridgedObjects;
using SELDALOR.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The user interrupt page (136) over the interrupts and programs that the bridge manager (141) hands out.
    public class UserInterruptViewModelTests
    {
        [Fact]
        public void Removing_programs_deletes_the_interrupt_of_each()
        {
            ShellProject.Open(new Micro800CamLibrary("Controller", Path.Combine(Micro850.NewFolder(), "Controller.ccwsln")));
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Pous, null);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.UserInterrupts, Programs("Prog1", "Prog2", "Prog3"));
            var page = new UserInterruptViewModel();

            // Prog2 and Prog3 are deleted from the project: the program list changes.
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.UserInterrupts, Programs("Prog1"));
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Pous, null);
            page.CleanUp();

            Assert.Equal(new[] { "Prog1" }, page.ConfigObj.InterruptList.Select(entry => entry.AssignedPou).ToArray());
        }

        // The programs numbered from 1, each with an interrupt (instances 1, 2, ...) assigned to it.
        private static BridgedInterruptData Programs(params string[] names)
        {
            var data = new BridgedInterruptData();
            for (int i = 0; i < names.Length; i++)
            {
                data.PouList.Add(new BridgedInterruptData.PouEntry { Name = names[i], PouNumber = i + 1 });
                data.InterruptList.Add(new BridgedInterruptData.InterruptEntry { InterruptInstance = i + 1, PouNumber = i + 1, AssignedPou = names[i] });
            }
            return data;
        }
    }
}
