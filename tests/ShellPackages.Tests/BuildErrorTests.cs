using System;
using EnvDTE;
using Moq;
using VsShellHost;
using SELDALOR.ZalveLiaBuildErrorManager;
using ZalveLia.Acf.VsxBase.Utility;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// Build-error navigation (006): the shell's error list hands a clicked error to the manager; the
    /// memory-usage provider that MEF composes from the assembly matches it and, on ErrorNavigate, asks
    /// the shell for its DTE and executes the open-project-properties command at the memory page.
    /// The shell is the VsShellHost stand-in, answering with a fake DTE that records what it executes.
    /// </summary>
    [Collection("Shell")]
    public class BuildErrorTests
    {
        private const string StandardCommandSet2K = "{39D28AF3-E975-4B34-BBE0-7F6FB0E9149A}";
        private const int OpenProjectNodeProperties = 0x1227;

        /// <summary>The shell's DTE: its open-project-properties command, and the commands it executes.</summary>
        private static Mock<DTE> ShellDte()
        {
            Mock<Command> command = new Mock<Command>();
            command.Setup(c => c.Name).Returns("Project.Properties");
            Mock<Commands> commands = new Mock<Commands>();
            commands.Setup(c => c.Item(StandardCommandSet2K, OpenProjectNodeProperties)).Returns(command.Object);
            Mock<DTE> dte = new Mock<DTE>();
            dte.Setup(d => d.Commands).Returns(commands.Object);
            ShellHost.Instance.Add(typeof(DTE), dte.Object);
            return dte;
        }

        [Fact]
        public void MemoryUsageErrorsOpenTheMemoryPropertyPage()
        {
            Mock<DTE> dte = ShellDte();
            ZalveLiaBuildErrorManager manager = new ZalveLiaBuildErrorManager();
            manager.Navigate(new LogErrorTask("0001", "0046"));
            manager.Navigate(new LogErrorTask("0001", "0009"));
            dte.Verify(d => d.ExecuteCommand("Project.Properties", "Memory"), Times.Exactly(2));
        }

        [Fact]
        public void ErrorsOfOtherCodesOrSubcategoriesAreNotNavigated()
        {
            Mock<DTE> dte = ShellDte();
            ZalveLiaBuildErrorManager manager = new ZalveLiaBuildErrorManager();
            manager.Navigate(new LogErrorTask("0001", "0047"));
            manager.Navigate(new LogErrorTask("0002", "0009"));
            manager.Navigate(null);
            dte.Verify(d => d.ExecuteCommand(It.IsAny<string>(), It.IsAny<string>()), Times.Never());

            Assert.True(new ZalveLiaBuildError("000a", "0009").IsMatched(new LogErrorTask("000A", "0009")));
            Assert.False(new ZalveLiaBuildError(null, "0009").IsMatched(new LogErrorTask(null, "0009")));
        }
    }
}
