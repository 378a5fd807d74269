/*
 * Meta object for an analog gauge control that owns a Needles collection and a visibility tag.
 * InitMyStates creates the needles, the Name setter passes the stored name on to them, ShowEditor
 * replaces them with the dialog's result, and GetTooltipInfo adds a section listing each needle's
 * read tag. Name and the tooltip both dereference Needles, so they need InitMyStates to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using System.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable]
    public class MOAnalogGauge : Box
    {
        public Needles Needles { get; set; }
        private string m_VisibilityTag = string.Empty;

        public MOAnalogGauge(UserControl device) : base(device) 
        {
        }

        /// <summary>
        /// MergableProperty(false) keeps Name out of the property grid when several objects are
        /// selected at once.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [MergableProperty(false)]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Name")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                // Reads back base.Name rather than value, so the needles carry exactly what the
                // base class stored.
                this.Needles.DeviceName = base.Name;
            }
        }

        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Visible..snk")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOAnalogGauge;
        }

        public override void InitMyStates()
        {
            base.InitMyStates();
            // Base initialization runs first, then the needles are built from the inherited device
            // id, data service and control fields.
            Needles = new Needles(DeviceManager.EnumPanelDeviceType.AnalogGauge, m_DeviceId, m_DevDataSvc, m_Device);
        }

        public override void ShowEditor()
        {
            NeedlesEditorDialog f = new NeedlesEditorDialog(Needles);
            if (f.ShowDialog() == DialogResult.OK)
            {
                // Only an OK result replaces Needles; any other result keeps the current
                // collection.
                Needles = f.m_NeedlesOrignal;
            }
        }

        public override CommonLibrary.Designtime.ToolTipInfo GetTooltipInfo()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            CommonLibrary.Designtime.ToolTipInfo ttipInfo = base.GetTooltipInfo();
            string tagDesc = string.Empty;

            // Labels are numbered from 1. Only a ReadTag that is exactly empty shows the
            // Unassigned text; anything else is used as it is.
            for (int i = 0; i < Needles.Count; i++)
            {
                if (Needles.Items[i].ReadTag == string.Empty)
                    dict.Add(PVcPanelDeviceLibStrRes.Needle + " " + (i + 1).ToString(), PVcPanelDeviceLibStrRes.Unassigned);
                else
                    dict.Add(PVcPanelDeviceLibStrRes.Needle + " " + (i + 1).ToString(), Needles.Items[i].ReadTag);
            }

            // Joins the entries as "label: tag" lines with no trailing newline. For example,
            // needles tagged T1 and empty give Needle 1: T1, a newline, then Needle 2: Unassigned.
            for (int i = 0; i < dict.Count; i++)
            {
                tagDesc += string.Format("{0}{1}{2}", dict.ElementAt(i).Key, ": ", dict.ElementAt(i).Value);
                if (i < dict.Count - 1) tagDesc += Environment.NewLine;
            }

            // Fills slot 1 and sets Sections to 2, leaving slot 0 as the base returned it. With no
            // needles the text is empty, but the section is still counted.
            ttipInfo.Caption[1] = GetTooltipTitle();
            ttipInfo.Text[1] = tagDesc;
            ttipInfo.Image[1] = GetTooltipImage();
            ttipInfo.Sections = 2;

            return ttipInfo;
        }

        public string GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Needles;
        }

        public System.Drawing.Image GetTooltipImage()
        {
            return JALROTIX.PanelDeviceLibrary.Properties.Resources.tooltip_needles;
        }
    }
}
