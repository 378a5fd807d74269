using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// Edits a parameter that refers to another parameter (port, parameter and bit): hosts the
    /// ParRefValueEdit control and hands its packed number on as the parameter's value.
    /// </summary>
    public class DpiParameterEditParRef : UserControl, IDpiParamEdit
    {
        private IDpiBasicParameterItem m_item;
        private DpiParameterData m_value;
        private bool m_updating;
        // Held as object so that loading this control (the form names it for indirect parameters)
        // needs WPF only when the WPF editor is made.
        private object m_parRefEditObject;
        /// <summary>
        /// Read this only after checking that m_parRefEditObject is not null. It stays null until
        /// Item is set.
        /// </summary>
        private ParRefValueEdit m_parRefEdit { get { return (ParRefValueEdit)m_parRefEditObject; } set { m_parRefEditObject = value; } }

        public DpiParameterEditParRef()
        {
            ErrorForCurrentValue = ResultInfo.GetSuccessResult();
            Height = 30;
        }

        public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

        public string HelpContext
        {
            get { return "EditValueParameter"; }
        }

        public ResultInfo ErrorForCurrentValue { get; private set; }

        public bool IsReadOnly
        {
            // With no editor, reading gives false and a set is dropped; it is not applied to the
            // editor made later.
            get { return m_parRefEditObject != null && m_parRefEdit.IsReadOnly; }
            set
            {
                if (m_parRefEditObject != null)
                {
                    m_parRefEdit.IsReadOnly = value;
                }
            }
        }

        public IDpiBasicParameterItem Item
        {
            get { return m_item; }
            set
            {
                m_item = value;
                // Each Item set replaces the hosted editor. The item must be an
                // IDpiParameterInstance, or the cast throws.
                m_parRefEdit = new ParRefValueEdit();
                m_parRefEdit.Initialize((IDpiParameterInstance)value);
                // Subscribing after Initialize means any change raised during initialization is
                // not reported.
                m_parRefEdit.ValueChanged += parRefEdit_ValueChanged;
                ElementHost host = new ElementHost { Dock = DockStyle.Fill, Child = m_parRefEdit };
                Controls.Clear();
                Controls.Add(host);
            }
        }

        public DpiParameterData Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                if (value != null && m_parRefEditObject != null)
                {
                    // Marks the programmatic set so that parRefEdit_ValueChanged does not report
                    // it as a user change.
                    m_updating = true;
                    m_parRefEdit.ValueUint = value.GetUIntToWrite();
                    m_updating = false;
                }
                ErrorForCurrentValue = ResultInfo.GetSuccessResult();
            }
        }

        private void parRefEdit_ValueChanged(object sender, EventArgs e)
        {
            if (m_updating)
            {
                return;
            }
            // The event fires even when validation fails, carrying the error. Both m_value and
            // ErrorForCurrentValue take the validation's result.
            ValidateResponse<DpiParameterData> message =
                m_item.ScaledValue.Validate(DpiParameterData.Create(m_parRefEdit.ValueUint, m_item.Descriptor));
            m_value = message.ResponseData;
            ErrorForCurrentValue = message.ResultInfo;
            ThreadInvoker.InvokeEvent(UserChangedValue, this, message);
        }
    }
}
