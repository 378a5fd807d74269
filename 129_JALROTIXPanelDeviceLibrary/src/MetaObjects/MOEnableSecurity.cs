/*
 * Turns a push button into a security-enable element: it adds a tag-bound VisibilityTag string
 * and, when its states are initialized, swaps the inherited States for one built for the
 * EnableSecurity device type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class MOEnableSecurity : PushButton
  {
    #region Private Members

    private String m_VisibilityTag = string.Empty;

    #endregion

    #region Constructor

    public MOEnableSecurity(UserControl device)
      : base( device )
    {
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Listed under Connections and published with the runtime name "Visible..snk". The value
    /// starts as an empty string and is chosen through TagConverter.
    /// </summary>
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
    [RuntimeProperty(Name = "Visible..snk")]
    [TypeConverter(typeof(TagConverter))]
    public String VisibilityTag
    {
      get
      {
        return m_VisibilityTag;
      }
      set
      {
        if (!SetValue( ref m_VisibilityTag, value, "VisibilityTag" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Public Properties

    #region Overrides

    public override string GetComponentName()
    {
      return PVcPanelDeviceLibStrRes.MOEnableSecurity;
    }

    public override void InitMyStates()
    {
      base.InitMyStates();
      // This runs after base.InitMyStates, so the EnableSecurity States object replaces whatever
      // the base call assigned. It is built from this element's Id together with its own
      // m_DevDataSvc, m_Device and m_GlobalDataSvc.
      this.States = new States( DeviceManager.EnumPanelDeviceType.EnableSecurity, Id, false, m_DevDataSvc, m_Device, m_GlobalDataSvc );
    }

    #endregion Overrides
  }
}
