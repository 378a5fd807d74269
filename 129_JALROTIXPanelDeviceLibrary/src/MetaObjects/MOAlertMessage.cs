/*
 * Defines a text-box meta object that takes all its text storage, editing and display behavior
 * from TextBox and changes only the component name it reports.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class MOAlertMessage : TextBox
  {
    #region Constructor

    public MOAlertMessage(UserControl device)
      : base( device )
    {
    }

    #endregion Constructor

    #region Overrides

    public override String GetComponentName()
    {
      // The name comes from the localized string resources, so the label follows that resource
      // entry.
      return PVcPanelDeviceLibStrRes.MOAlertMessage;
    }

    #endregion Overrides
  }
}
