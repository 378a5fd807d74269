/*
 * Adapts a screen-selector panel device for property-grid editing and keeps its screens in a
 * States collection. InitMyStates builds that collection and ShowEditor may replace it. The Name
 * and CurrentDisplayedState setters both write through to States, so States must be assigned
 * before either setter runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOScreenSelector : Selector
    {
        #region Construction and Initialization

        public MOScreenSelector(UserControl device)
            : base(device)
        {
        }

        #endregion Construction and Initialization
        #region Public Properties
        
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [RuntimeProperty(Name = "Name")]
        [MergableProperty(false)]
        public override string Name
        {
            get { return base.Name; }
            // Reads base.Name back after assigning it, so States.DeviceName gets whatever the base
            // setter stored rather than the raw input.
            set 
            { 
                base.Name = value;
                States.DeviceName = base.Name; 
            }
        }
        
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Screens")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public States States { get; set; }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayScreen")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "StateDisplay.CurStateIndex")]
        [MergableProperty(false)]
        [TypeConverter(typeof(PanelDeviceLibrary.Designtime.TypeConverters.CurrentDisplayedStateConverter))]
        public UInt32 CurrentDisplayedState
        {
            get { return States.CurrentItemIndex; }
            set
            {
                // SetValue works on this local copy, so its write never reaches States. The index
                // is therefore stored explicitly below, and only after SetValue returns true. A
                // failed set throws and leaves the displayed index unchanged.
                UInt32 item = States.CurrentItemIndex;
                if (!SetValue<UInt32>(ref item, value, "CurrentDisplayedState"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                States.CurrentItemIndex = value;
            }
        }
        #endregion Public Properties
        #region Public Operations

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOScreenSelector;
        }

        public override void InitMyStates()
        {
            // The base initialization runs first, then a new States is built from the inherited
            // device id, services and device; any earlier States object is dropped.
            base.InitMyStates();
            States = new States(DeviceManager.EnumPanelDeviceType.ScreenSelector,
                m_DeviceId, true, m_DevDataSvc, m_Device, m_GlobalDataSvc);
        }

        public override void ShowEditor()
        {
            PanelDeviceLibrary.Designtime.StatesEditorDialog ItemsEditor = new PanelDeviceLibrary.Designtime.StatesEditorDialog(this.States);
            // Only an OK result swaps in the dialog's collection; any other dialog result keeps
            // the current States reference.
            if (ItemsEditor.ShowDialog() == DialogResult.OK)
            {
                States = ItemsEditor.m_DeviceStates;
            }
        }
        
        #endregion Public Operations
    }
}
