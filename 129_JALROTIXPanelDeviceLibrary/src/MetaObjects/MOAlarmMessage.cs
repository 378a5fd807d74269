/*
 * Defines a text-box meta object that takes all its text storage, editing and display behavior
 * from TextBox and changes only the component name it reports.
 */
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime;
using System.Drawing.Design;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class MOAlarmMessage : TextBox
  {
    #region Constructor

    public MOAlarmMessage(UserControl device)
      : base( device )
    {
    }

    #endregion Constructor

    #region Overrides

    public override string GetComponentName()
    {
      // The name comes from the localized string resources, so the label follows that resource
      // entry.
      return PVcPanelDeviceLibStrRes.MOAlarmMessage;
    }

    #endregion Overrides
  }
}
