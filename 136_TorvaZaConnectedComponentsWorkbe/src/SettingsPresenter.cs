using System.Windows.Forms;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Single shared presenter that supplies colours and the gradient for styling grids across the
    /// tool.
    /// </summary>
    public class SettingsPresenter : PresenterBase
    {
        #region Define Properties

        /////// LAW 0 - All properties listed here must show data from exactly one information source -
        /////// that is exactly one Engine object or one method on another object.

        private PropDescriptor<Color> defCellBgColorProp;

        public PropDescriptor<CCWGradient> GradientProp { get; private set; }
        public PropDescriptor<Color> AltRowValueProp { get; private set; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PropDescriptor<Color> DefCellBgColorProp
        {
            // Created lazily so that the constructor's use and any earlier access share one
            // instance.
            get
            {
                if (this.defCellBgColorProp == null)
                {
                    this.defCellBgColorProp = new PropDescriptor<Color>(this)
                    {
                        Text = "Default Cell Background Color",
                        RawDefaultValue = Color.White
                    };
                }
                return this.defCellBgColorProp;
            }
        }
        public PropDescriptor<Color> AltRowColor1Prop { get; private set; }
        public PropDescriptor<Color> AltRowColor2Prop { get; private set; }

        public PropDescriptor<Color> ColumnHeaderColorProp { get; private set; }
        public PropDescriptor<Color> RowHeaderColorProp { get; private set; }
        public PropDescriptor<Color> TopLeftColorProp { get; private set; }

        public PropDescriptor<Color> RowDisabledColorProp { get; private set; }

        #endregion

        #region singleton instance

        private static SettingsPresenter instance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static SettingsPresenter Instance
        {
            [DebuggerStepThrough]
            get
            {
                // Lazy creation is not synchronised, so it assumes access from the UI thread only.
                if (instance == null)
                {
                    instance = new SettingsPresenter();
                }
                return instance;
            }
        }

        /// <summary>
        /// An explicit static constructor stops the type being marked beforefieldinit, so static
        /// initialisation happens on first use of the type.
        /// </summary>
        static SettingsPresenter()
        {
        }

        #endregion

        private SettingsPresenter()
        {
            this.GradientProp = new PropDescriptor<CCWGradient>(this)
            {
                Text = "Gradient",
                IsReadOnly = true
            };

            this.SupportedProperties.Add(GradientProp);

            this.AltRowValueProp = new PropDescriptor<Color>(this)
            {
                Text = "Alternate Row Value",
            };

            this.SupportedProperties.Add(AltRowValueProp);

            this.SupportedProperties.Add(DefCellBgColorProp);

            this.AltRowColor1Prop = new PropDescriptor<Color>(this)
            {
                Text = "Alternate Row Color 1"
            };

            this.SupportedProperties.Add(AltRowColor1Prop);

            this.AltRowColor2Prop = new PropDescriptor<Color>(this)
            {
                Text = "Alternate Row Color 2"
            };

            this.SupportedProperties.Add(AltRowColor2Prop);

            this.ColumnHeaderColorProp = new PropDescriptor<Color>(this)
            {
                Text = "Column Header Color"
            };

            this.SupportedProperties.Add(ColumnHeaderColorProp);

            this.RowHeaderColorProp = new PropDescriptor<Color>(this)
            {
                Text = "Row Header Color"
            };

            this.SupportedProperties.Add(RowHeaderColorProp);

            this.TopLeftColorProp = new PropDescriptor<Color>(this)
            {
                Text = "Top Left Color"
            };

            this.SupportedProperties.Add(TopLeftColorProp);

            this.RowDisabledColorProp = new PropDescriptor<Color>(this)
            {
                Text = "Row Disabled Color"
            };

            this.SupportedProperties.Add(RowDisabledColorProp);

            // Subscribes after GradientProp exists, because the handler reads it.
            this.InitializeModelObjects();
        }

        private void InitializeModelObjects()
        {
            // The subscription is on a static event and is never removed, so the singleton stays
            // referenced for the life of the process.
            CCWGradient.Updated += (sender, e) => this.ChangeValue<CCWGradient>(this.GradientProp, sender as CCWGradient, this);
        }

        /////// LAW 1 - When an IPropDescriptor is passed to GetRawValue, the code must test
        /////// whether it is one of this presenter's IPropDescriptor member variables.

        /////// LAW 2 - When an IPropDescriptor is passed to GetRawValue that IPropDescriptor's Initiator must be checked.
        /////// If its Initiator is this presenter, GetRawValue shouldn't do anything - GetCurrValue should already be reflecting
        /////// the correct value because the user just entered it.

        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object retVal = null;

            if (propDesc == this.GradientProp)
            {
                retVal = CCWGradient.Instance;
            }
            else if (propDesc == this.AltRowValueProp)
            {
                retVal = 1;
            }
            else if (propDesc == this.DefCellBgColorProp)
            {
            }
            else if (propDesc == this.AltRowColor1Prop)
            {
                retVal = Color.FromArgb(196, 214, 233);
            }
            else if (propDesc == this.AltRowColor2Prop)
            {
                retVal = Color.FromArgb(184, 220, 233); ; ;
            }
            else if (propDesc == this.ColumnHeaderColorProp)
            {
                retVal = Color.FromArgb(0, 128, 192);
            }
            else if (propDesc == this.RowHeaderColorProp)
            {
                retVal = Color.FromArgb(0, 128, 192);
            }
            else if (propDesc == this.TopLeftColorProp)
            {
                retVal = Color.FromArgb(0, 128, 192);
            }
            else if (propDesc == this.RowDisabledColorProp)
            {
                retVal = Color.Silver;
            }

            // Null here means either an unknown descriptor or DefCellBgColorProp, and both fall
            // through to the base.
            if (retVal == null)
            {
                retVal = base.GetRawValue(propDesc);
            }

            return retVal;
        }

        /////// LAW 4 - When an IdentifiedValue is passed to ChangeValue, the code must test
        /////// whether the IdentifiedValue's PropertyDescriptor is one of this presenter's IPropDescriptor member variables.

        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            Utility.VerifyParamNotNull(value, "value");

            base.ChangeValue(value, initiator);
        }

        /////// LAW 6 - For every IPropDescriptor that the displayer might pass to GetData and ChangeValue,
        /////// OkToUpdateGui must return false when CCW is in a state that does not allow displaying
        /////// and changing the value of the IPropDescriptor. When it returns false, the object providing GUI
        /////// ignores the values returned by the GetData method. And the returns from the GetData method are
        /////// typically meaningless. CCW enables and disables most controls by itself, but this presenter
        /////// must override OkToUpdateGui and add a second condition if the values that it is providing are
        /////// unavailable due to some other condition other than the normal state of CCW. Currently there are two
        /////// states where presenters should not expect that they can provide useful values - during a
        /////// synchronizing and if there is no device object.
        public void SetAllGridStyles(DataGridView dgv)
        {
            // When dgv is null the method returns without changing any style.
            if (dgv == null) return;

            // Default cell style
            dgv.DefaultCellStyle.BackColor = DefCellBgColorProp.GetCurrValue();

            // Alternate style
            dgv.AlternatingRowsDefaultCellStyle.BackColor = AltRowColor1Prop.GetCurrValue();

            // Header style
            dgv.ColumnHeadersDefaultCellStyle.BackColor = ColumnHeaderColorProp.GetCurrValue();
            dgv.RowHeadersDefaultCellStyle.BackColor = RowHeaderColorProp.GetCurrValue();

            // Corner header style
            if (dgv.TopLeftHeaderCell.HasStyle)
            {
                dgv.TopLeftHeaderCell.Style.BackColor = TopLeftColorProp.GetCurrValue();
            }
            else
            {
                dgv.TopLeftHeaderCell.Style = new DataGridViewCellStyle()
                {
                    BackColor = TopLeftColorProp.GetCurrValue()
                };
            }
        }

        public void SetToRowHeaderStyle(DataGridViewColumn column)
        {
            // Throws NullReferenceException when column is null, because there is no guard here.
            column.DefaultCellStyle.BackColor = RowHeaderColorProp.GetCurrValue();
        }

        /// <summary>
        /// Reports the grid values as usable only once the device information state data is ready.
        /// </summary>
        protected override bool OkToUpdateGui()
        {
            return (TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.IsDevInfoStateDataReady);
        }
    }
}
