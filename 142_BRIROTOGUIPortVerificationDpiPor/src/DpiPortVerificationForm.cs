/*
 * Shows a dialog that lists the peripheral ports flagged as conflicting on a DPI node and lets the
 * user accept the current devices on all ports. On load it fits the header to the connection path
 * and reads the node's conflict bits. It then starts one asynchronous device-info read per
 * conflicting port. Each reply is moved back to the form's thread, where it adds message rows to
 * the table and may disable the accept button. Accept sends one command with every port bit set,
 * and its result sets DialogResult. DpiNode must be set before the form loads, because the load
 * handler dereferences it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.PortVerification.DpiPortVerification.Properties;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.PortVerification;
using ElnoVan;

namespace BRIROTO.GUI.PortVerification.DpiPortVerification
{
    public partial class DpiPortVerificationForm : Form
    {
        /// <summary>
        /// Captured in the constructor, so it refers to the thread that created the form; read
        /// replies use it to get back onto that thread.
        /// </summary>
        private ThreadInvoker m_mainInvoker;
        private IDpiPortVerification m_portVerification;

        public DpiPortVerificationForm()
        {
            InitializeComponent();
            // InitializeComponent never assigns components, so this is where the container gets
            // created.
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            m_mainInvoker = ThreadInvoker.Current;
        }

        public IDpiNode DpiNode
        {
            get;
            set;
        }

        public ConflictBits DeviceConflicts
        {
            get;
            set;
        }

        private void DpiPortVerification_Load(object sender, EventArgs e)
        {
            TextBoxTableHeader.Font = new Font(TextBoxTableHeader.Font, FontStyle.Bold);
            TextBoxTableHeader.Text = DpiNode.Connection.ConnectionPath;
            // The Y position of the last character, divided by the font height, counts the wrapped
            // lines. For example, with font height 13 and the last character at Y=26, that gives 3
            // lines; with box height 20 the spacing is 7, so the new height is 3*13+7=46.
            Point p = (TextBoxTableHeader.GetPositionFromCharIndex(TextBoxTableHeader.Text.Count() - 1));
            int headerRowCount = 1 + (p.Y / TextBoxTableHeader.Font.Height);
            int headerHeightSpacing = (TextBoxTableHeader.Height - TextBoxTableHeader.Font.Height);
            TextBoxTableHeader.Height = headerRowCount * TextBoxTableHeader.Font.Height + headerHeightSpacing;

            // The header may have grown, so the form height is recomputed before any message rows
            // exist.
            ResizeToFit();

            m_portVerification = DpiNode.PrimaryModule.Data_GetValue<IDpiPortVerification>();
            // The response data is used right away, so the load handler waits for this read before
            // it looks at any port.
            DeviceConflicts = m_portVerification.DeviceConflictBits.OpeningRead(MessagePriority.Normal).ResponseData.Value_Data;
            foreach (PortBitFlags portBit in Enum.GetValues(typeof(PortBitFlags)))
            {
                // Value None never passes this test, so only real port flags lead to reads.
                if ((DeviceConflicts.Conflicts & portBit) != PortBitFlags.None)
                {
                    // This port has a conflict
                    byte portNumber = (byte)Math2.MostSignificantBitSet((uint)portBit);
                    m_portVerification.Instances[portNumber - 1].BeginRead(MessagePriority.Normal, portNumber, PortVerificationInfoCallback);
                }
            }
            image_PortLocked1.DeviceRootNode = DpiNode;
            // If the device is write-locked, the accept button is disabled before any reply
            // arrives.
            if (image_PortLocked1.IsWriteLocked)
            {
                ButtonAcceptAll.Enabled = false;
            }
            ButtonCancel.Select();
        }

        /// <summary>
        /// Replies can arrive on a thread other than the form's, so this only forwards to the
        /// captured invoker, waiting up to 5 seconds.
        /// </summary>
        void PortVerificationInfoCallback(ResponseMessage<KindredData<DpiPortVerifDeviceInfo>> response)
        {
            ThreadInvoker threadInvoker = m_mainInvoker;
            threadInvoker.TryThreadInvoke(TimeSpan.FromSeconds(5), PortVerificationInfoCallback2, new object[]
            {
                response
            });
        }

        /// <summary>
        /// Runs on the form's thread. It formats one header line from the port number, the device
        /// the node's port dictionary holds for that port (or a not-found text), and the device
        /// reported by the read.
        /// </summary>
        void PortVerificationInfoCallback2(ResponseMessage<KindredData<DpiPortVerifDeviceInfo>> response)
        {
            byte portNumber = (byte)response.UserToken;
            string text;
            if (DpiNode.Ports.ContainsKey(portNumber))
            {
                // good.  We have one from the dictionary
                IDpiDeviceInfoClass info = DpiNode.Ports[portNumber].DefaultModule.Data_GetValue<IDpiDeviceInfoClass>();
                text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.PortVerificationDevice, new object[]
                {
                    portNumber.ToString(System.Globalization.CultureInfo.CurrentCulture),
                    info.FamilyText.Trim() + ' ' + info.ConfigText.Trim(),
                    response.ResponseData.Value_Data.FamilyText.Trim() + ' ' + response.ResponseData.Value_Data.ConfigText.Trim()
                });
            }
            else
            {
                text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.PortVerificationDevice, new object[]
                {
                    portNumber.ToString(System.Globalization.CultureInfo.CurrentCulture),
                    Resources.PortVerificationDeviceNotFound,
                    response.ResponseData.Value_Data.FamilyText.Trim() + ' ' + response.ResponseData.Value_Data.ConfigText.Trim()
                });
            }

            // Each category is a separate mask tested with 1 << portNumber (port 3 gives mask 8).
            // A port can set several categories and gets one message per category. Broken,
            // Duplicate and Incompatible disable accept; Changed and NvsCorrupt only add a
            // warning.
            if ((DeviceConflicts.Broken & (PortBitFlags)(1 << portNumber)) != 0)
            {
                AddNewMessage(Resources.ErrorSmall, text, Resources.DeviceIsNotOperatingNormally);
                ButtonAcceptAll.Enabled = false;
            }
            if ((DeviceConflicts.Changed & (PortBitFlags)(1 << portNumber)) != 0)
            {
                AddNewMessage(Resources.WarningSmall, text, Resources.DeviceIsNotTheSame);
            }
            if ((DeviceConflicts.Duplicate & (PortBitFlags)(1 << portNumber)) != 0)
            {
                AddNewMessage(Resources.ErrorSmall, text, Resources.DeviceIsAnInvalidDuplicate);
                ButtonAcceptAll.Enabled = false;
            }
            if ((DeviceConflicts.Incompatible & (PortBitFlags)(1 << portNumber)) != 0)
            {
                AddNewMessage(Resources.ErrorSmall, text, Resources.DeviceIsNotCompatible);
                ButtonAcceptAll.Enabled = false;
            }
            if ((DeviceConflicts.NvsCorrupt & (PortBitFlags)(1 << portNumber)) != 0)
            {
                AddNewMessage(Resources.WarningSmall, text, Resources.DeviceConfigurationChecksumIsInvalid);
            }

            // Replies come one at a time, so the height is refreshed after each message is added.
            ResizeToFit();
        }

        /// <summary>
        /// Appends two auto-sized rows at the current end of the table. The first row has the icon
        /// in column 0 and the bold header spanning columns 1–2; the second has the body spanning
        /// columns 1–2. Both boxes get the same line-count height fit as the form header.
        /// </summary>
        private void AddNewMessage(Image image, string header, string body)
        {
            int rowTop = tableLayoutPanel1.RowCount;
            tableLayoutPanel1.RowCount += 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            tableLayoutPanel1.Controls.Add(GetPictureBox(image), 0, rowTop);

            var messageHeader = GetTextBoxHeader(header);
            tableLayoutPanel1.Controls.Add(messageHeader, 1, rowTop);
            tableLayoutPanel1.SetColumnSpan(messageHeader, 2);
            Point p = messageHeader.GetPositionFromCharIndex(messageHeader.Text.Count() - 1);
            int headerRowCount = 1 + (p.Y / messageHeader.Font.Height);
            int headerHeightSpacing = (messageHeader.Height - messageHeader.Font.Height);
            messageHeader.Height = headerRowCount * messageHeader.Font.Height + headerHeightSpacing;

            var messageBody = GetTextBoxBody(body);
            tableLayoutPanel1.Controls.Add(messageBody, 1, rowTop + 1);
            tableLayoutPanel1.SetColumnSpan(messageBody, 2);
            p = messageBody.GetPositionFromCharIndex(messageBody.Text.Count() - 1);
            int bodyRowCount = 1 + (p.Y / messageBody.Font.Height);
            int bodyHeightSpacing = (messageBody.Height - messageBody.Font.Height);
            messageBody.Height = bodyRowCount * messageBody.Font.Height + bodyHeightSpacing;
        }

        /// <summary>
        /// Ownership of the box passes to the caller. ret is nulled only after every setter
        /// succeeded, so the finally block disposes it only when a setter threw.
        /// </summary>
        static TextBox GetTextBoxBody(string body)
        {
            TextBox ret = null;
            TextBox retCopy = null;
            try
            {
                ret = new TextBox();
                ret.BorderStyle = BorderStyle.None;
                ret.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                // The 12-pixel bottom margin separates one message from the next.
                ret.Margin = new Padding(0, 0, 0, 12);
                ret.Multiline = true;
                ret.ReadOnly = true;
                ret.Text = body;
                retCopy = ret;
                ret = null;
            }
            finally
            {
                if (ret != null)
                {
                    ret.Dispose();
                }
            }
            return retCopy;
        }

        static TextBox GetTextBoxHeader(string header)
        {
            TextBox ret = null;
            TextBox retCopy = null;
            try
            {
                ret = new TextBox();
                ret.BorderStyle = BorderStyle.None;
                ret.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                // The header font is bold on top of whatever style the default font has.
                ret.Font = new Font(ret.Font, ret.Font.Style | FontStyle.Bold);
                ret.Margin = new Padding(0, 0, 0, 0);
                ret.Multiline = true;
                ret.ReadOnly = true;
                ret.Text = header;
                retCopy = ret;
                ret = null;
            }
            finally
            {
                if (ret != null)
                {
                    ret.Dispose();
                }
            }
            return retCopy;
        }

        static PictureBox GetPictureBox(Image image)
        {
            PictureBox ret = null;
            PictureBox retCopy = null;
            try
            {
                ret = new PictureBox();
                // The icon is 16x16, with a 9-pixel gap before the header text.
                ret.Size = new Size(16, 16);
                ret.Margin = new Padding(0, 0, 9, 0);
                ret.Image = image;
                retCopy = ret;
                ret = null;
            }
            finally
            {
                if (ret != null)
                {
                    ret.Dispose();
                }
            }
            return retCopy;
        }

        private void ResizeToFit()
        {
            // Height is the table's bottom edge plus its margin, the cancel button's height and
            // margins, and the form's bottom padding. The width is left unchanged.
            int formClientSizeDesired = tableLayoutPanel1.Bottom + tableLayoutPanel1.Margin.Bottom + 
                ButtonCancel.Margin.Top + ButtonCancel.Height + ButtonCancel.Margin.Bottom + Padding.Bottom;
            ClientSize = new Size(ClientSize.Width,
                                  formClientSizeDesired);
        }

        private void ButtonAcceptAll_Click(object sender, EventArgs e)
        {
            // All 16 bits are set, so every port is accepted in one write. The reply goes to
            // PortAcceptCommandCallback.
            m_portVerification.PortAcceptCommand.BeginWrite((PortBitFlags)ushort.MaxValue, MessagePriority.Normal, null, PortAcceptCommandCallback);
        }

        void PortAcceptCommandCallback(ResponseMessage<KindredData<PortBitFlags>> response)
        {
            // The reply may arrive off the form's thread, so the method re-posts itself with
            // BeginInvoke and returns.
            if (InvokeRequired)
            {
                BeginInvoke(PortAcceptCommandCallback, response);
                return;
            }
            // Setting DialogResult closes the modal dialog. A failed write gives Cancel, which the
            // caller treats as failing verification.
            if (response.ResultInfo.IsSuccess)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

    }
}
