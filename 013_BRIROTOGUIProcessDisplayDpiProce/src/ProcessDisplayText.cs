/*
 * Shows a process parameter as text: callers push a name, the scaled minimum and maximum, the
 * current value and custom text through write-only setters, and each setter writes into one label.
 * Numbers are shown with two decimals in the current culture, so 3.14159 shows as 3.14. The value
 * and custom-text labels are re-centred horizontally each time they are set, while the other
 * labels keep their designed positions.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    /// <summary>
    /// Every member is write-only, so callers must keep their own copy of anything they set.
    /// </summary>
    internal interface IProcessDisplay
    {
        float MinValue { set; }
        float MaxValue { set; }
        float Value { set; }
        string CustomText { set; }
        string ParameterName { set; }
    }

    public enum ParameterValueType
    {
        Reserved        = 0,
        Integer         = 1,
        Real            = 2,
        Enumeration     = 3,
        BitEnumeration  = 4,
        BitField        = 5,
        Char            = 6,
        Unknown         = 7,
        // Other names the process display uses: enumerated values with integer or real modifiers.
        EnumeratedInteger = Enumeration,
        EnumeratedReal  = 8
    }

    public partial class ProcessDisplayText : UserControl, IProcessDisplay
    {
        public ProcessDisplayText()
        {
            InitializeComponent();
        }

        #region IProcessDisplay Members

        public float MinValue
        {
            set
            {
                scaledMinValueLabel.Text = value.ToString("F2");
            }
        }

        public float MaxValue
        {
            set
            {
                scaledMaxValueLabel.Text = value.ToString("F2");
            }
        }

        public float Value
        {
            set
            {
                valueLabel.Text = value.ToString("F2");
                Point newLocation = valueLabel.Location;
                // Integer division centres the label and keeps its Y position: a 200-wide control
                // and a 51-wide label give X = 74.
                newLocation.X = (this.Size.Width - valueLabel.Size.Width)/2;
                valueLabel.Location = newLocation;
            }
        }

        public string CustomText
        {
            set
            {
                customTextValueLabel.Text = value;
                Point newLocation = customTextValueLabel.Location;
                newLocation.X = (this.Size.Width - customTextValueLabel.Size.Width) / 2;
                customTextValueLabel.Location = newLocation;
            }
        }

        public string ParameterName
        {
            set
            {
                parameterNameLabel.Text = value;
            }
        }

        #endregion
    }
}
