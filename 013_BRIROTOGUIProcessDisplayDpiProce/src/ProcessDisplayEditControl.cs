using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.GUI;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.ProcessDisplay;
using CustomParameterPair = System.Collections.Generic.KeyValuePair<BRIROTO.BasicObjects.KindredData<BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData>, string>;
using ScaleTriplet = System.Collections.Generic.KeyValuePair<double, System.Collections.Generic.KeyValuePair<double, double>>;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// The edit pop-up menu of a process display item
    /// </summary>
    public partial class ProcessDisplayEditControl : UserControl, IFilterDropDownOwner
    {
        #region local variables

        /// <summary>
        /// Min Scale Value
        /// </summary>
        private short m_scaleMin;

        /// <summary>
        /// Max Scale Value
        /// </summary>
        private short m_scaleMax;

        /// <summary>
        /// Reference to the process display object
        /// </summary>
        private IDpiProcessDisplayInstance m_processDisplay;

        /// <summary>
        /// The parameter instances
        /// </summary>
        private IDpiParameterClass m_parameters;

        /// <summary>
        /// Equality and hash use only Number, so entries built for the same parameter number match
        /// whatever their text, which lets the initial selection compare equal to the matching list
        /// entry.
        /// </summary>
        private class ParamValue : IChoiceValue
        {
            #region private members

            /// <summary>
            /// The text
            /// </summary>
            private string text = string.Empty;

            /// <summary>
            /// Text for writing
            /// </summary>
            private string writeText = string.Empty;

            #endregion

            #region constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="ParamValue"/> class.
            /// </summary>
            /// <param name="item">The item.</param>
            public ParamValue(IDpiParameterInstance item)
            {
                this.Item = item;
                this.Number = item.Number;
                this.writeText = item.Number.ToString();
                // Uses the offline name value, so the text does not depend on a live read of the
                // parameter.
                this.text = string.Format("{0} - {1}", item.Number, item.Name.OfflineValue.Value_Data.Trim());
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ParamValue"/> class.
            /// </summary>
            /// <param name="parameters">The parameters.</param>
            /// <param name="number">The number.</param>
            public ParamValue(IDpiParameterClass parameters, int number)
            {
                this.text = string.Empty;
                this.writeText = string.Empty;
                IDpiParameterInstance item = null;

                // The range check keeps the ushort cast from wrapping a negative or oversized
                // number onto a different parameter key.
                if (number >= 0 && number <= ushort.MaxValue)
                {
                    parameters.Parameters.TryGetValue((ushort)number, out item);
                }

                this.Item = item;
                this.Number = number;
                this.writeText = number.ToString();

                if (!ReferenceEquals(item, null))
                {
                    this.text = string.Format("{0} - {1}", number, item.Name.OfflineValue.Value_Data.Trim());
                }
                else
                {
                    // A number with no loaded parameter, such as 0 for an unassigned display, is
                    // shown as the bare number.
                    this.text = number.ToString();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ParamValue"/> class.
            /// </summary>
            /// <param name="number">The number.</param>
            public ParamValue(int number)
            {
                this.Number = number;
                this.writeText = number.ToString();
                this.text = number.ToString();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ParamValue"/> class.
            /// </summary>
            /// <param name="text">The text.</param>
            public ParamValue(string text)
            {
                // Text-only entries get Number -1, so they all compare equal to each other and
                // never to a real parameter.
                this.Number = -1;
                this.writeText = text;
                this.text = text;
            }

            #endregion

            #region IChoiceValue Members

            /// <summary>
            /// Gets the parameter instance.
            /// </summary>
            /// <value>The instance.</value>
            public IDpiParameterInstance Item
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the parameter number.
            /// </summary>
            /// <value>The pair.</value>
            public int Number
            {
                get;
                private set;
            }

            #endregion

            #region public properties

            /// <summary>
            /// Gets the full text.
            /// </summary>
            /// <value>The full text.</value>
            public string FullText
            {
                get 
                {
                    return text;
                }
            }

            /// <summary>
            /// Gets the text edit display.
            /// </summary>
            /// <value>The text edit display.</value>
            public string TextEditDisplay
            {
                get
                {
                    return writeText;
                }
            }

            #endregion

            #region object override methods

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
            public override string ToString()
            {
                return text;
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
            public override int GetHashCode()
            {
                return Number;
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            /// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                return ((obj is ParamValue) && ((obj as ParamValue).Number == Number));
            }
            #endregion
        }

        #endregion

        #region constructor and on load

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDisplayEditControl"/> class.
        /// </summary>
        /// <param name="processDisplayInfo">The process display info.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="scaleMin">The scale min.</param>
        /// <param name="scaleMax">The scale max.</param>
        public ProcessDisplayEditControl(IDpiProcessDisplayInstance processDisplayInfo, IDpiParameterClass parameters, short scaleMin, short scaleMax)
        {
            InitializeComponent();
            this.m_processDisplay = processDisplayInfo;
            this.m_parameters = parameters;
            // The drive limits are in hundredths while the spinner shows whole units: a limit of
            // 1000 becomes 10. The division happens in short integers, so a remainder below 100 is
            // dropped.
            this.m_scaleMin = (short)(scaleMin / 100);
            this.m_scaleMax = (short)(scaleMax / 100);
            this.editControlToolTips.SetToolTip(scaleLabel, string.Format(Resources.ScaleToolTip, m_scaleMin, m_scaleMax));
            this.editControlToolTips.SetToolTip(NumericUpDownScale, string.Format(Resources.ScaleToolTip, m_scaleMin, m_scaleMax));
            // These limits replace the designer range of ±327.67.
            this.NumericUpDownScale.Minimum = (decimal)scaleMin / 100;
            this.NumericUpDownScale.Maximum = (decimal)scaleMax / 100;
            parameterFilterBox.ShowFullText = true;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.UserControl.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            List<IChoiceValue> list = new List<IChoiceValue>();
            foreach (IDpiParameterInstance item in this.m_parameters.Parameters.Values)
            {
                list.Add(new ParamValue(this.m_parameters, item.Number));
            }

            parameterFilterBox.Initialize(
                this, 
                list, 
                new ParamValue(this.m_parameters, m_processDisplay.FullAllInfo.LastRead.Value_Data.ParameterNumber));

            // Converts the stored hundredths to the spinner's units, e.g. 150 shows as 1.50;
            // GetSelection multiplies by 100 again.
            this.NumericUpDownScale.Value = (decimal)m_processDisplay.FullAllInfo.LastRead.Value_Data.ScalingFactorValue / 100;
            this.customTextTextBox.Text = m_processDisplay.FullAllInfo.LastRead.Value_Data.CustomTextString;

            // The dialog still opens when the drive refuses writes, but OK is disabled so no
            // changes can be committed.
            if (!m_processDisplay.Owner.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                ButtonOK.Enabled = false;
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Gets the selections.
        /// </summary>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="customText">The custom text.</param>
        /// <param name="scale">The scale.</param>
        public void GetSelection(out ushort parameterNumber, out string customText, out short scale)
        {
            // The cast assumes the filter box value is a ParamValue; a -1 from a text entry would
            // wrap to 65535 when cast to ushort.
            parameterNumber = (ushort)((ParamValue)parameterFilterBox.Value).Number;
            customText = customTextTextBox.Text;
            // The spinner allows two decimals, so multiplying by 100 gives a whole number of
            // hundredths, e.g. 1.25 becomes 125.
            scale = (short)(this.NumericUpDownScale.Value * 100);
        }

        #endregion

        #region IFilterDropDownOwner Members

        public bool ForceClose
        {
            get { return this.IsDisposed; }
        }

        public void ProcessKeyDown(Keys keys)
        {
            if (keys == Keys.Tab)
            {
                Keys newKeys = Keys.Tab;
                bool shiftPressed = true;
                // The shift state is read through WPF because the filter box is a WPF control
                // hosted in an ElementHost.
                if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
                {
                    newKeys |= Keys.Shift;
                    shiftPressed = false;
                }

                // SelectNextControl's forward argument receives shiftPressed, which is true when
                // Shift is up, so plain Tab moves forward and Shift+Tab moves back.
                this.TopLevelControl.SelectNextControl(this, shiftPressed, true, true, true);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
