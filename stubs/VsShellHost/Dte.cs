// Stand-in for the Visual Studio shell's automation object (DTE): as in the shell, its service
// provider side answers what the shell's global provider (ShellHost) answers, so code that wraps
// the DTE in a ServiceProvider reaches the shell's services. Its commands (recorded by name through
// ExecuteCommand) and its solution are the shell's (DteCommands, DteSolution). The automation
// members, which nothing here calls, are not supported.
using System;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VsShellHost
{
    public class Dte : EnvDTE80.DTE2, IOleServiceProvider
    {
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            return ShellHost.Instance.QueryService(ref guidService, ref riid, out ppvObject);
        }

        public string Name { get { throw new NotSupportedException(); } }
        public string FileName { get { throw new NotSupportedException(); } }
        public string Version { get { throw new NotSupportedException(); } }
        public object CommandBars { get { throw new NotSupportedException(); } }
        public EnvDTE.Windows Windows { get { throw new NotSupportedException(); } }
        public EnvDTE.Events Events { get { throw new NotSupportedException(); } }
        public EnvDTE.AddIns AddIns { get { throw new NotSupportedException(); } }
        public EnvDTE.Window MainWindow { get { throw new NotSupportedException(); } }
        public EnvDTE.Window ActiveWindow { get { throw new NotSupportedException(); } }
        public EnvDTE.vsDisplay DisplayMode { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public EnvDTE.Solution Solution { get; } = new DteSolution();
        public EnvDTE.Commands Commands { get; } = new DteCommands();
        public EnvDTE.Properties get_Properties(string Category, string Page) { throw new NotSupportedException(); }
        public EnvDTE.SelectedItems SelectedItems { get { throw new NotSupportedException(); } }
        public string CommandLineArguments { get { throw new NotSupportedException(); } }
        public bool get_IsOpenFile(string ViewKind, string FileName) { throw new NotSupportedException(); }
        /// <summary>
        /// Throws here, while in the shell DTE and Application return the automation object itself.
        /// </summary>
        public EnvDTE.DTE DTE { get { throw new NotSupportedException(); } }
        public int LocaleID { get { throw new NotSupportedException(); } }
        public EnvDTE.WindowConfigurations WindowConfigurations { get { throw new NotSupportedException(); } }
        public EnvDTE.Documents Documents { get { throw new NotSupportedException(); } }
        public EnvDTE.Document ActiveDocument { get { throw new NotSupportedException(); } }
        public EnvDTE.Globals Globals { get { throw new NotSupportedException(); } }
        public EnvDTE.StatusBar StatusBar { get { throw new NotSupportedException(); } }
        public string FullName { get { throw new NotSupportedException(); } }
        public bool UserControl { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public EnvDTE.ObjectExtenders ObjectExtenders { get { throw new NotSupportedException(); } }
        public EnvDTE.Find Find { get { throw new NotSupportedException(); } }
        public EnvDTE.vsIDEMode Mode { get { throw new NotSupportedException(); } }
        public EnvDTE.ItemOperations ItemOperations { get { throw new NotSupportedException(); } }
        public EnvDTE.UndoContext UndoContext { get { throw new NotSupportedException(); } }
        public EnvDTE.Macros Macros { get { throw new NotSupportedException(); } }
        public object ActiveSolutionProjects { get { throw new NotSupportedException(); } }
        public EnvDTE.DTE MacrosIDE { get { throw new NotSupportedException(); } }
        public string RegistryRoot { get { throw new NotSupportedException(); } }
        public EnvDTE.DTE Application { get { throw new NotSupportedException(); } }
        public EnvDTE.ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
        public EnvDTE.SourceControl SourceControl { get { throw new NotSupportedException(); } }
        public bool SuppressUI { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        /// <summary>Always in design mode: nothing is debugged here.</summary>
        public EnvDTE.Debugger Debugger { get; } = new DteDebugger();
        public string Edition { get { throw new NotSupportedException(); } }
        /// <summary>The tool windows: the output window, whose panes keep what is written to them.</summary>
        public EnvDTE80.ToolWindows ToolWindows { get; } = new DteToolWindows();
        public void Quit() { throw new NotSupportedException(); }
        public object GetObject(string Name) { throw new NotSupportedException(); }
        public EnvDTE.Window OpenFile(string ViewKind, string FileName) { throw new NotSupportedException(); }
        /// <summary>
        /// Hands the command to Commands, always a DteCommands, rather than running it as the shell
        /// does.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs) { ((DteCommands)Commands).Execute(CommandName, CommandArgs); }
        public EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotSupportedException(); }
        public string SatelliteDllPath(string Path, string Name) { throw new NotSupportedException(); }
        public System.UInt32 GetThemeColor(EnvDTE80.vsThemeColors Element) { throw new NotSupportedException(); }
    }
}
