/*
 * A WPF DataGrid that always allows the begin-edit command: after the base class evaluates it, a
 * false CanExecute is forced to true, so editing can start in cases where the stock grid would
 * refuse it.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VsShell = Microsoft.VisualStudio.Shell;

namespace JALROTIX.PVcRecipePackage
{
    public class RecipeDataGrid : System.Windows.Controls.DataGrid
    {
        protected override void OnCanExecuteBeginEdit(System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            base.OnCanExecuteBeginEdit(e);

            if (!e.CanExecute)
            {
                e.CanExecute = true;
            }
        }
    }
}
