// The shell utilities (004) open the project database through this part's safe handles.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SELDALOR.CCWShellUtilities")]
