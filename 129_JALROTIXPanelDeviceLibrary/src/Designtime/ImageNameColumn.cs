using System.Windows.Forms;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    /// <summary>
    /// Grid column of image names; a double-click on a cell picks the name in ImageEditorDialog.
    /// </summary>
    public class ImageNameColumn : DataGridViewTextBoxColumn
    {
        public ImageNameColumn()
        {
            CellTemplate = new ImageNameCell();
        }

        public IPVcGlobalDataService GlobalDataService { get; set; }
    }

    /// <summary>Cell of an ImageNameColumn.</summary>
    public class ImageNameCell : DataGridViewTextBoxCell
    {
        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnDoubleClick(e);
            ImageNameColumn column = OwningColumn as ImageNameColumn;
            if (column == null || column.GlobalDataService == null)
                return;
            using (ImageEditorDialog dlg = new ImageEditorDialog(Value as string, column.GlobalDataService))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    Value = dlg.Result;
            }
        }
    }
}
