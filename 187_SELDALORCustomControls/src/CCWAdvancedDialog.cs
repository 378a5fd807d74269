using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SELDALOR.CustomControls
{
    /// <summary>The icon of an advanced dialog.</summary>
    public enum VistaAdvancedDialogIcon
    {
        None
    }

    /// <summary>The buttons an advanced dialog offers.</summary>
    public enum AdvancedDialogCommonButtons
    {
        CancelOk
    }

    /// <summary>The button that closed an advanced dialog.</summary>
    public enum AdvancedDialogSimpleResult
    {
        Cancel,
        Ok
    }

    /// <summary>A column of a detail table: its caption.</summary>
    public class DataColumn
    {
        public string Name { get; set; }
    }

    /// <summary>A detail table: its columns and its rows, one cell a column.</summary>
    public class DataMatrix
    {
        public List<DataColumn> Columns { get; set; }

        public List<object[]> Rows { get; set; }
    }

    /// <summary>What an advanced dialog shows.</summary>
    public class CCWAdvancedDialogOptions
    {
        public IntPtr OwnerPtr { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string ShowDetailButtonText { get; set; }

        public string HideDetailButtonText { get; set; }

        public VistaAdvancedDialogIcon MainIcon { get; set; }

        public AdvancedDialogCommonButtons CommonButtons { get; set; }

        public bool ExpandedByDefault { get; set; }

        public DataMatrix DetailInfoMatrix { get; set; }
    }

    /// <summary>How an advanced dialog was closed.</summary>
    public class CCWAdvancedDialogResult
    {
        public AdvancedDialogSimpleResult Result { get; set; }
    }

    /// <summary>
    /// A modal message with OK and Cancel and a detail table that a button shows and hides.
    /// </summary>
    public static class CCWAdvancedDialog
    {
        private class OwnerWindow : IWin32Window
        {
            public IntPtr Handle { get; set; }
        }

        public static CCWAdvancedDialogResult Show(CCWAdvancedDialogOptions options)
        {
            using (var form = new Form { Text = options.Title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                                         ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, AutoSize = true,
                                         AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
                panel.Controls.Add(new Label { Text = options.Content, AutoSize = true, MaximumSize = new System.Drawing.Size(500, 0) });
                var details = new DataGridView { ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, Width = 500, Height = 150,
                                                 AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, Visible = options.ExpandedByDefault };
                DataMatrix matrix = options.DetailInfoMatrix;
                if (matrix != null && matrix.Columns != null)
                {
                    foreach (DataColumn column in matrix.Columns)
                        details.Columns.Add(column.Name, column.Name);
                    if (matrix.Rows != null)
                        foreach (object[] row in matrix.Rows)
                            details.Rows.Add(row);
                }
                var toggle = new Button { AutoSize = true, Text = details.Visible ? options.HideDetailButtonText : options.ShowDetailButtonText };
                toggle.Click += (s, e) =>
                {
                    details.Visible = !details.Visible;
                    toggle.Text = details.Visible ? options.HideDetailButtonText : options.ShowDetailButtonText;
                };
                panel.Controls.Add(toggle);
                panel.Controls.Add(details);
                var buttons = new FlowLayoutPanel { AutoSize = true };
                var ok = new Button { Text = "OK", AutoSize = true, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                panel.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.Add(panel);
                IWin32Window owner = options.OwnerPtr == IntPtr.Zero ? null : new OwnerWindow { Handle = options.OwnerPtr };
                DialogResult result = form.ShowDialog(owner);
                return new CCWAdvancedDialogResult { Result = result == DialogResult.OK ? AdvancedDialogSimpleResult.Ok : AdvancedDialogSimpleResult.Cancel };
            }
        }
    }
}
