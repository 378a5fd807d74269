using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    /// <summary>Opens StatesEditorDialog; the dialog writes the edits back to the States.</summary>
    public class StatesEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Returns the same instance, since the dialog edits the states in place. Any other value,
        /// including null, is returned without opening a dialog.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            States states = value as States;
            if (states != null)
            {
                using (StatesEditorDialog dlg = new StatesEditorDialog(states))
                    dlg.ShowDialog();
            }
            return value;
        }
    }

    /// <summary>Opens NeedlesEditorDialog; the dialog writes the edits back to the Needles.</summary>
    public class NeedlesEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Returns the same instance, since the dialog edits the needles in place. A non-Needles
        /// value is returned untouched.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Needles needles = value as Needles;
            if (needles != null)
            {
                using (NeedlesEditorDialog dlg = new NeedlesEditorDialog(needles))
                    dlg.ShowDialog();
            }
            return value;
        }
    }

    /// <summary>Opens PensEditorDialog; the dialog writes the edits back to the TrendPens.</summary>
    public class PensEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Returns the same instance, since the dialog edits the pens in place. A non-TrendPens
        /// value is returned untouched.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            TrendPens pens = value as TrendPens;
            if (pens != null)
            {
                using (PensEditorDialog dlg = new PensEditorDialog(pens))
                    dlg.ShowDialog();
            }
            return value;
        }
    }

    /// <summary>Edits a multi-line text property in TextDialog.</summary>
    public class TextEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// A value that is not a string opens the dialog with null. Cancel keeps the original
        /// value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (TextDialog dlg = new TextDialog(value as string))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.Result;
            }
            return value;
        }
    }

    /// <summary>Picks an image name of the application or the system images.</summary>
    public class ImageEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The service is looked up on the edited MetaObject first, then through the designer
            // under SPVcGlobalDataService. If neither yields one, no dialog opens and the value is
            // kept.
            MetaObject metaObject = (context != null) ? context.Instance as MetaObject : null;
            IPVcGlobalDataService svc = (metaObject != null) ? metaObject.GetGlobalDataService() : null;
            if (svc == null && context != null)
                svc = context.GetService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;
            if (svc == null)
                return value;
            using (ImageEditorDialog dlg = new ImageEditorDialog(value as string, svc))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.Result;
            }
            return value;
        }
    }

    /// <summary>
    /// Lists the application's and the system's images with a thumbnail of the selected one;
    /// Result holds the chosen image name.
    /// </summary>
    public class ImageEditorDialog : Form
    {
        private ListBox m_ImageList = new ListBox();
        private PictureBox m_Preview = new PictureBox();
        private Button m_OKButton = new Button();
        private Button m_CancelButton = new Button();
        private IPVcGlobalDataService m_GlobalDataService;

        public ImageEditorDialog(string imageName, IPVcGlobalDataService globalDataService)
        {
            m_GlobalDataService = globalDataService;
            Text = PVcPanelDeviceLibStrRes.ImageName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // Fixed pixel layout. The list spans x 8 to 248 and the preview starts at 256 (8 + 240
            // + 8). The preview and Cancel both end at x 372, leaving an 8-pixel right margin in
            // the 380-wide client area.
            ClientSize = new Size(380, 250);
            m_ImageList.SetBounds(8, 8, 240, 200);
            m_Preview.SetBounds(256, 8, 116, 116);
            m_Preview.SizeMode = PictureBoxSizeMode.Zoom;
            m_Preview.BorderStyle = BorderStyle.FixedSingle;
            m_OKButton.Text = "OK";
            m_OKButton.DialogResult = DialogResult.OK;
            m_OKButton.SetBounds(216, 218, 75, 24);
            m_CancelButton.Text = "Cancel";
            m_CancelButton.DialogResult = DialogResult.Cancel;
            m_CancelButton.SetBounds(297, 218, 75, 24);
            Controls.AddRange(new Control[] { m_ImageList, m_Preview, m_OKButton, m_CancelButton });
            AcceptButton = m_OKButton;
            CancelButton = m_CancelButton;

            // Application images are listed before system images. A null list from either call is
            // skipped. A name present in both lists appears twice.
            List<string> images;
            globalDataService.GetAppImageList(out images);
            if (images != null)
                m_ImageList.Items.AddRange(images.ToArray());
            globalDataService.GetSystemImageList(out images);
            if (images != null)
                m_ImageList.Items.AddRange(images.ToArray());
            // The handler is attached before the initial selection below, so the thumbnail for the
            // current name shows when the dialog opens.
            m_ImageList.SelectedIndexChanged += ImageList_SelectedIndexChanged;
            // Double-clicking accepts like OK, because setting DialogResult closes the modal form.
            m_ImageList.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; };
            // Nothing is selected when the name is empty or is not in the list.
            if (!string.IsNullOrEmpty(imageName))
                m_ImageList.SelectedItem = imageName;
        }

        public string Result
        {
            // Empty string when nothing is selected, so OK without a selection gives an empty
            // image name.
            get { return m_ImageList.SelectedItem as string ?? string.Empty; }
        }

        private void ImageList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string path;
            // Free the previous thumbnail first, so each change of selection does not leave an
            // undisposed image behind.
            if (m_Preview.Image != null)
            {
                m_Preview.Image.Dispose();
                m_Preview.Image = null;
            }
            if (m_GlobalDataService.GetImageThumbnail(Result, out path) && System.IO.File.Exists(path))
            {
                // Image.FromFile keeps the file locked while the image lives. The copy into a new
                // Bitmap lets the file close when the using block ends.
                using (Image image = Image.FromFile(path))
                    m_Preview.Image = new Bitmap(image);
            }
        }
    }
}

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// Keypad type drop-down: an exclusive list whose values each derived converter names.
    /// </summary>
    public abstract class KeypadTypeEnumConverter : EnumConverter
    {
        protected KeypadTypeEnumConverter() : base(typeof(JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumKeypadType)) { }

        /// <summary>
        /// Exclusive, so only the listed keypad types can be chosen; free text is not accepted.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
