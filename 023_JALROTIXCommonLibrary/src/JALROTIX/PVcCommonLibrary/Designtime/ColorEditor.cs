using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace JALROTIX.PVcCommonLibrary.Designtime
{
    /// <summary>
    /// Property grid editor of a colour (a Color or a 0x00BBGGRR value): paints the swatch and
    /// opens ColorPickerDialog.
    /// </summary>
    public class ColorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A uint goes through ColorPalette.TranslateColor, and any other type opens the dialog
            // on black.
            Color current = (value is uint) ? ColorPalette.TranslateColor((uint)value) : (value is Color ? (Color)value : Color.Black);
            using (ColorPickerDialog dlg = new ColorPickerDialog(current))
            {
                // Cancel returns the value unchanged.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return value;
                // The result keeps the incoming type: a uint comes back as a uint, and anything
                // else comes back as a Color.
                if (value is uint)
                    return ColorPalette.TranslateColor(dlg.SelectedValue);
                return dlg.SelectedValue;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // A value of any other type paints Color.Empty.
            Color color = (e.Value is uint) ? ColorPalette.TranslateColor((uint)e.Value) : (e.Value is Color ? (Color)e.Value : Color.Empty);
            using (SolidBrush brush = new SolidBrush(color))
                e.Graphics.FillRectangle(brush, e.Bounds);
        }
    }
}
