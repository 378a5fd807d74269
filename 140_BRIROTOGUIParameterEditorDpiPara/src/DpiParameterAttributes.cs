/*
 * Shows a drive parameter's attribute flags, access level and value type as check boxes and
 * labels. The constructor builds the controls and gives them localized captions. Assigning
 * ParameterItem stores the item and calls SetAttributes, which copies Descriptor bits into eight
 * boxes. When the Extended bit is set, it also copies ExtendedDescriptor bits into eight more
 * boxes. It then fills both labels. The shown code only pushes flags into the boxes and never
 * reads their Checked state back.
 */
using System.ComponentModel;
using System.Windows.Forms;

using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    // ReSharper disable once InconsistentNaming
    public class DpiParameterAttributes : UserControl
    {
        /// <summary>
        /// Backing field for ParameterItem; null until the first assignment, and SetAttributes does
        /// nothing while it is null.
        /// </summary>
        IDpiBasicParameterItem m_parameterItem;

        /// <summary>
        /// Nothing in this class assigns this container, so the null check in Dispose skips it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// These eight boxes, through checkBoxFormulaLinks, always mirror bits of Descriptor.
        /// </summary>
        private CheckBox checkBoxNotLinkSource;
        private CheckBox checkBoxNotLinkSink;
        private CheckBox checkBoxNotNVSRecallable;
        private CheckBox checkBoxENUMText;
        private CheckBox checkBoxWritable;
        private CheckBox checkBoxNotWritableRunMode;
        private CheckBox checkBoxOfflineEdit;
        private CheckBox checkBoxFormulaLinks;
        /// <summary>
        /// These eight boxes mirror ExtendedDescriptor bits and are shown only for parameters whose
        /// Descriptor has the Extended bit.
        /// </summary>
        private CheckBox checkBoxAllowsDisableSelection;
        private CheckBox checkBoxWritableReferencedParameters;
        private CheckBox checkBoxParameterReferences;
        private CheckBox checkBoxDigitalIndirectSelector;
        private CheckBox checkBoxDatalinkIn;
        private CheckBox checkBoxDatalinkOut;
        private CheckBox checkBoxUsesRatingTableObject;
        private CheckBox checkBoxNotWritableIOActive;
        /// <summary>
        /// Filled from the parameter type in SetAttributes; its designer text stays until a
        /// parameter is assigned.
        /// </summary>
        private Label labelValueType;
        private Label labelAccessLevel;
        /// <summary>
        /// Row 0 holds the two labels; column 0 holds the basic flags and column 1 the extended
        /// flags, in rows 1 to 8.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;

        public string HelpContext { get; private set; }

        /// <summary>
        /// Every assignment refreshes the display, even re-assigning the same item. Assigning null
        /// stores null but leaves the previous parameter's flags on screen.
        /// </summary>
        public IDpiBasicParameterItem ParameterItem
        {
            get { return m_parameterItem; }
            set
            {
                m_parameterItem = value;
                SetAttributes();
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because InitializeText sets Text on the check boxes
        /// it creates and would throw on null fields otherwise.
        /// </summary>
        public DpiParameterAttributes()
        {
            InitializeComponent();
            InitializeText();
        }

        /// <summary>
        /// Overwrites the captions applied from the form resources with strings from the project
        /// resources; the two labels are not set here but in SetAttributes.
        /// </summary>
        private void InitializeText()
        {
            checkBoxNotLinkSource.Text = Properties.Resources.NotLinkSource;
            checkBoxNotLinkSink.Text = Properties.Resources.NotLinkSink;
            checkBoxNotNVSRecallable.Text = Properties.Resources.NotRecallable;
            checkBoxENUMText.Text = Properties.Resources.EnumText;
            checkBoxWritable.Text = Properties.Resources.Writable;
            checkBoxNotWritableRunMode.Text = Properties.Resources.NotWritableRunMode;
            checkBoxOfflineEdit.Text = Properties.Resources.OfflineEdit;
            checkBoxFormulaLinks.Text =Properties.Resources.FormulaLinks;
            checkBoxAllowsDisableSelection.Text =Properties.Resources.AllowsDisableSelection;
            checkBoxWritableReferencedParameters.Text = Properties.Resources.WritableReferencedParameters;
            checkBoxParameterReferences.Text = Properties.Resources.ParameterReferences;
            checkBoxDigitalIndirectSelector.Text = Properties.Resources.DigitalIndirectSelector;
            checkBoxDatalinkIn.Text = Properties.Resources.DatalinkIn;
            checkBoxDatalinkOut.Text = Properties.Resources.DatalinkOut;
            checkBoxUsesRatingTableObject.Text = Properties.Resources.UsesRatingTableObject;
            checkBoxNotWritableIOActive.Text = Properties.Resources.NotWritableIOActive;
        }

        /// <summary>
        /// Each box's Checked state is the result of IsBitSetUInt32 for one flag constant. The
        /// access-level label and the value-type label are rebuilt from the same descriptor.
        /// </summary>
        private void SetAttributes()
        {
            // With no item, every control keeps whatever the previous item left.
            if ((null == ParameterItem)) return;
            checkBoxNotLinkSource.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotSource);
            checkBoxNotLinkSink.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotSink);
            checkBoxNotNVSRecallable.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotNVSRecallable);
            checkBoxENUMText.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.EnumText);
            checkBoxWritable.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);
            checkBoxNotWritableRunMode.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotWritableRunMode);
            checkBoxOfflineEdit.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.OfflineEdit);
            checkBoxFormulaLinks.Checked = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotFormulaSource);


            // ExtendedDescriptor is read only inside this branch, so its bits are never consulted
            // for non-extended parameters.
            if (m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Extended))
            {
                checkBoxNotWritableIOActive.Visible = true;
                checkBoxUsesRatingTableObject.Visible = true;
                checkBoxDatalinkOut.Visible = true;
                checkBoxDatalinkIn.Visible = true;
                checkBoxDigitalIndirectSelector.Visible = true;
                checkBoxParameterReferences.Visible = true;
                checkBoxWritableReferencedParameters.Visible = true;
                checkBoxAllowsDisableSelection.Visible = true;
                checkBoxNotWritableIOActive.Checked = m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotWritableIOActive);
                checkBoxUsesRatingTableObject.Checked =
                    m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotUsesRatingTableObject);
                checkBoxDatalinkOut.Checked = m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotDatalinkOut);
                checkBoxDatalinkIn.Checked = m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotDatalinkIn);
                checkBoxDigitalIndirectSelector.Checked =
                    m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DigitalIndirectSelector);
                checkBoxParameterReferences.Checked =
                    m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotParameterReferences);
                checkBoxWritableReferencedParameters.Checked =
                    m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.WritableReferencedParameter);
                // Negated, so this box is checked when the NotMaskParameter bit is clear and
                // unchecked when it is set.
                checkBoxAllowsDisableSelection.Checked =
                    !m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotMaskParameter);
            }
            else
            {
                // This branch only hides the boxes. It leaves their Checked state; the branch above
                // makes them visible again when a later parameter has the Extended bit set.
                checkBoxNotWritableIOActive.Visible = false;
                checkBoxUsesRatingTableObject.Visible = false;
                checkBoxDatalinkOut.Visible = false;
                checkBoxDatalinkIn.Visible = false;
                checkBoxDigitalIndirectSelector.Visible = false;
                checkBoxParameterReferences.Visible = false;
                checkBoxWritableReferencedParameters.Visible = false;
                checkBoxAllowsDisableSelection.Visible = false;
            }
            // The AccessLevel resource is used as a composite format string, so its first
            // placeholder receives the result of GetAccessLevel.
            labelAccessLevel.Text =string.Format(Properties.Resources.AccessLevel,
                m_parameterItem.Descriptor.GetAccessLevel());

            // Read once here so the bit-field and integer cases below can choose between the
            // enumerated and the plain wording.
            var enumText =
                m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.EnumText);
            var signedInteger =
                m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.UnSigned);

            // Picks the label wording from the type and the two flags. For example, BitField16
            // with EnumText set formats BitEnumerated with 16, and Unsigned8 without EnumText
            // formats SignedInteger or UnsignedInteger with 8, depending on the UnSigned bit. A
            // type not listed here leaves the label text from the previous parameter.
            switch (m_parameterItem.Descriptor.ParameterType())
            {
                case DpiParameterType.BitField8:
                    labelValueType.Text = enumText ? string.Format(Properties.Resources.BitEnumerated, 8) : string.Format(Properties.Resources.BitField, 8);
                    break;
                case DpiParameterType.BitField16:
                    labelValueType.Text = enumText ? string.Format(Properties.Resources.BitEnumerated, 16) : string.Format(Properties.Resources.BitField, 16);
                    break;
                case DpiParameterType.BitField32:
                    labelValueType.Text = enumText ? string.Format(Properties.Resources.BitEnumerated, 32) : string.Format(Properties.Resources.BitField, 32);
                    break;
                case DpiParameterType.Unsigned16:
                    if (enumText)
                        labelValueType.Text = string.Format(Properties.Resources.ValueEnumerated, 16);
                    else
                        labelValueType.Text = signedInteger
                            ? string.Format(Properties.Resources.SignedInteger, 16)
                            : string.Format(Properties.Resources.UnsignedInteger, 16);
                    break;
                case DpiParameterType.Unsigned32:
                    if (enumText)
                        labelValueType.Text = string.Format(Properties.Resources.ValueEnumerated, 32);
                    else
                        labelValueType.Text = signedInteger
                            ? string.Format(Properties.Resources.SignedInteger, 32)
                            : string.Format(Properties.Resources.UnsignedInteger, 32);
                    break;
                // Always reported as 32 bits, and EnumText is not consulted for this type.
                case DpiParameterType.FloatingPoint:
                    labelValueType.Text = string.Format(Properties.Resources.RealValue, 32);
                    break;
                case DpiParameterType.Unsigned8:
                    if (enumText)
                        labelValueType.Text = string.Format(Properties.Resources.ValueEnumerated, 8);
                    else
                        labelValueType.Text = signedInteger
                            ? string.Format(Properties.Resources.SignedInteger, 8)
                            : string.Format(Properties.Resources.UnsignedInteger, 8);
                    break;
                // These two cases use fixed literals rather than resource strings, so they are not
                // localized.
                case DpiParameterType.Char8:
                    labelValueType.Text = "Char";
                    break;
                case DpiParameterType.Invalid:
                    labelValueType.Text = "Invalid";
                    break;
            }
        }

        /// <summary>
        /// Shows the raw enum name of the parameter type, or clears the label when no item is set.
        /// </summary>
        private void SetParameterType()
        {
            if (object.ReferenceEquals(m_parameterItem , null))
            {
                labelValueType.Text = string.Empty;
                return;
            }
            var temp = m_parameterItem.Descriptor.ParameterType();
            labelValueType.Text = temp.ToString();
        }

        /// <summary>
        /// Standard control disposal: components are released only on an explicit dispose, then the
        /// base releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls and applies size, position and designer text from the form's
        /// resource file, keyed by each control's name. The controls are then placed into table
        /// cells as column and row. The SuspendLayout and ResumeLayout pairs defer layout until
        /// every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DpiParameterAttributes));
            this.checkBoxNotLinkSource = new CheckBox();
            this.checkBoxNotLinkSink = new CheckBox();
            this.checkBoxNotNVSRecallable = new CheckBox();
            this.checkBoxENUMText = new CheckBox();
            this.checkBoxWritable = new CheckBox();
            this.checkBoxNotWritableRunMode = new CheckBox();
            this.checkBoxOfflineEdit = new CheckBox();
            this.checkBoxFormulaLinks = new CheckBox();
            this.checkBoxAllowsDisableSelection = new CheckBox();
            this.checkBoxWritableReferencedParameters = new CheckBox();
            this.checkBoxParameterReferences = new CheckBox();
            this.checkBoxDigitalIndirectSelector = new CheckBox();
            this.checkBoxDatalinkIn = new CheckBox();
            this.checkBoxDatalinkOut = new CheckBox();
            this.checkBoxUsesRatingTableObject = new CheckBox();
            this.checkBoxNotWritableIOActive = new CheckBox();
            this.labelValueType = new Label();
            this.labelAccessLevel = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxNotLinkSource
            // 
            resources.ApplyResources(this.checkBoxNotLinkSource, "checkBoxNotLinkSource");
            this.checkBoxNotLinkSource.Name = "checkBoxNotLinkSource";
            this.checkBoxNotLinkSource.UseVisualStyleBackColor = true;
            // 
            // checkBoxNotLinkSink
            // 
            resources.ApplyResources(this.checkBoxNotLinkSink, "checkBoxNotLinkSink");
            this.checkBoxNotLinkSink.Name = "checkBoxNotLinkSink";
            this.checkBoxNotLinkSink.UseVisualStyleBackColor = true;
            // 
            // checkBoxNotNVSRecallable
            // 
            resources.ApplyResources(this.checkBoxNotNVSRecallable, "checkBoxNotNVSRecallable");
            this.checkBoxNotNVSRecallable.Name = "checkBoxNotNVSRecallable";
            this.checkBoxNotNVSRecallable.UseVisualStyleBackColor = true;
            // 
            // checkBoxENUMText
            // 
            resources.ApplyResources(this.checkBoxENUMText, "checkBoxENUMText");
            this.checkBoxENUMText.Name = "checkBoxENUMText";
            this.checkBoxENUMText.UseVisualStyleBackColor = true;
            // 
            // checkBoxWritable
            // 
            resources.ApplyResources(this.checkBoxWritable, "checkBoxWritable");
            this.checkBoxWritable.Name = "checkBoxWritable";
            this.checkBoxWritable.UseVisualStyleBackColor = true;
            // 
            // checkBoxNotWritableRunMode
            // 
            resources.ApplyResources(this.checkBoxNotWritableRunMode, "checkBoxNotWritableRunMode");
            this.checkBoxNotWritableRunMode.Name = "checkBoxNotWritableRunMode";
            this.checkBoxNotWritableRunMode.UseVisualStyleBackColor = true;
            // 
            // checkBoxOfflineEdit
            // 
            resources.ApplyResources(this.checkBoxOfflineEdit, "checkBoxOfflineEdit");
            this.checkBoxOfflineEdit.Name = "checkBoxOfflineEdit";
            this.checkBoxOfflineEdit.UseVisualStyleBackColor = true;
            // 
            // checkBoxFormulaLinks
            // 
            resources.ApplyResources(this.checkBoxFormulaLinks, "checkBoxFormulaLinks");
            this.checkBoxFormulaLinks.Name = "checkBoxFormulaLinks";
            this.checkBoxFormulaLinks.UseVisualStyleBackColor = true;
            // 
            // checkBoxAllowsDisableSelection
            // 
            resources.ApplyResources(this.checkBoxAllowsDisableSelection, "checkBoxAllowsDisableSelection");
            this.checkBoxAllowsDisableSelection.Name = "checkBoxAllowsDisableSelection";
            this.checkBoxAllowsDisableSelection.UseVisualStyleBackColor = true;
            // 
            // checkBoxWritableReferencedParameters
            // 
            resources.ApplyResources(this.checkBoxWritableReferencedParameters, "checkBoxWritableReferencedParameters");
            this.checkBoxWritableReferencedParameters.Name = "checkBoxWritableReferencedParameters";
            this.checkBoxWritableReferencedParameters.UseVisualStyleBackColor = true;
            // 
            // checkBoxParameterReferences
            // 
            resources.ApplyResources(this.checkBoxParameterReferences, "checkBoxParameterReferences");
            this.checkBoxParameterReferences.Name = "checkBoxParameterReferences";
            this.checkBoxParameterReferences.UseVisualStyleBackColor = true;
            // 
            // checkBoxDigitalIndirectSelector
            // 
            resources.ApplyResources(this.checkBoxDigitalIndirectSelector, "checkBoxDigitalIndirectSelector");
            this.checkBoxDigitalIndirectSelector.Name = "checkBoxDigitalIndirectSelector";
            this.checkBoxDigitalIndirectSelector.UseVisualStyleBackColor = true;
            // 
            // checkBoxDatalinkIn
            // 
            resources.ApplyResources(this.checkBoxDatalinkIn, "checkBoxDatalinkIn");
            this.checkBoxDatalinkIn.Name = "checkBoxDatalinkIn";
            this.checkBoxDatalinkIn.UseVisualStyleBackColor = true;
            // 
            // checkBoxDatalinkOut
            // 
            resources.ApplyResources(this.checkBoxDatalinkOut, "checkBoxDatalinkOut");
            this.checkBoxDatalinkOut.Name = "checkBoxDatalinkOut";
            this.checkBoxDatalinkOut.UseVisualStyleBackColor = true;
            // 
            // checkBoxUsesRatingTableObject
            // 
            resources.ApplyResources(this.checkBoxUsesRatingTableObject, "checkBoxUsesRatingTableObject");
            this.checkBoxUsesRatingTableObject.Name = "checkBoxUsesRatingTableObject";
            this.checkBoxUsesRatingTableObject.UseVisualStyleBackColor = true;
            // 
            // checkBoxNotWritableIOActive
            // 
            resources.ApplyResources(this.checkBoxNotWritableIOActive, "checkBoxNotWritableIOActive");
            this.checkBoxNotWritableIOActive.Name = "checkBoxNotWritableIOActive";
            this.checkBoxNotWritableIOActive.UseVisualStyleBackColor = true;
            // 
            // labelValueType
            // 
            resources.ApplyResources(this.labelValueType, "labelValueType");
            this.labelValueType.Name = "labelValueType";
            // 
            // labelAccessLevel
            // 
            resources.ApplyResources(this.labelAccessLevel, "labelAccessLevel");
            this.labelAccessLevel.Name = "labelAccessLevel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.checkBoxNotLinkSource, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelAccessLevel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxNotLinkSink, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelValueType, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxNotNVSRecallable, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxAllowsDisableSelection, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxENUMText, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxWritableReferencedParameters, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxWritable, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxParameterReferences, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxNotWritableRunMode, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxDigitalIndirectSelector, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxOfflineEdit, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxDatalinkIn, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxFormulaLinks, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxDatalinkOut, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxNotWritableIOActive, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxUsesRatingTableObject, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // DpiParameterAttributes
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DpiParameterAttributes";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
