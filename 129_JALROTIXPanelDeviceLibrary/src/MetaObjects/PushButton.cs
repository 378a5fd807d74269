/*
 * Base meta object for button-like panel elements. It holds a States collection with a current
 * index, border and shape settings, a function-key assignment, and focus and touch options. Every
 * setter except Name passes the new value through SetValue with the property's name and throws a
 * SetValueError exception when SetValue returns false; range and color checks run before that.
 * Name and CurrentDisplayedState read or write through the States object, so States must be
 * assigned before either is used. ShowEditor lets the user replace States through a dialog.
 */
using System;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.Drawing.Design;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class PushButton : MetaObject
  {
    #region Private Members

    private Boolean m_BorderIsBackground = false;
    private UInt32 m_BorderColor;
    /// <summary>
    /// Starts at zero, which lies outside the 1 to 100 range the BorderWidth setter checks. The
    /// same holds for m_TouchHighlightWidth below against its 1 to 8 range.
    /// </summary>
    private UInt16 m_BorderWidth;
    private EnumBorderStyle m_BorderStyle;
    private EnumShape m_Shape;
    private Int16 m_CornerRadius = 0;
    /// <summary>
    /// Has no initializer, so it starts as null. Because the getter compares only against
    /// string.Empty, it returns null rather than the None text until the first write.
    /// </summary>
    private String m_KeyAssignment;
    private Boolean m_AcceptFocus = false;
    private Boolean m_TouchEnable = false;
    private Boolean m_TouchIndicationEnabled = false;
    private UInt32 m_TouchHighlightColor;
    private UInt32 m_TouchHighlightWidth;

    #endregion Private Members

    #region Public Properties

    #region Appearance Properties

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name")]
    [RuntimeProperty(Name = "Name")]
    [MergableProperty(false)]
    public override String Name
    {
      get
      {
        return base.Name;
      }
      set
      {
        // base.Name is read back after it is assigned, so States.DeviceName receives whatever the
        // base setter actually stored. If States is still null, this line throws a
        // NullReferenceException.
        base.Name = value;
        States.DeviceName = base.Name;
      }
    }

    /// <summary>
    /// An auto-property with no initializer, so it is null until something assigns it, as
    /// MOEnableSecurity.InitMyStates and ShowEditor do.
    /// </summary>
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "States")]
    [PropertyOrder(100)]
    public States States
    {
      get;
      set;
    }

    [MergableProperty(false)]
    [RuntimeProperty(Name = "StateDisplay.CurStateIndex")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CurrentDisplayedState")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [TypeConverter(typeof(CurrentDisplayedStateConverter))]
    [PropertyOrder(101)]
    public UInt32 CurrentDisplayedState
    {
      get
      {
        return States.CurrentItemIndex;
      }
      set
      {
        // SetValue works on a local copy of the current index, not on States.
        // States.CurrentItemIndex is written only after SetValue succeeds. For example, with a
        // current index of 1 and a new value of 3, temp starts at 1 and is passed with 3; only if
        // SetValue returns true does the index become 3.
        UInt32 temp = States.CurrentItemIndex;
        if (!SetValue( ref temp, value, "CurrentDisplayedState" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }

        States.CurrentItemIndex = value;
      }
    }
    

    #endregion Appearance Properties

    #region Border Color Properties

    [RuntimeProperty(Name = "BorderIsBackground")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [TypeConverter(typeof(BooleanStringConverter))]
    [PropertyOrder(200)]
    public bool BorderIsBackground
    {
      get
      {
        return m_BorderIsBackground;
      }
      set
      {
        if (!SetValue( ref m_BorderIsBackground, value, "BorderIsBackground" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
    [RuntimeProperty(Name="BorderColor")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [TypeConverter(typeof(ColorConverter))]
    [PropertyOrder(201)]
    public uint BorderColor
    {
      get
      {
        return m_BorderColor;
      }
      set
      {
        // Validate the RGB value
        ValidateColor( value );

        if (!SetValue( ref m_BorderColor, value, "BorderColor" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [RuntimeProperty(Name="BorderWidth")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [PropertyOrder(202)]
    public ushort BorderWidth
    {
      get
      {
        return m_BorderWidth;
      }
      set
      {
        // Validate the range
        ValidateWholeNumber( 1, 100, value );

        if (!SetValue( ref m_BorderWidth, value, "BorderWidth" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [RuntimeProperty(Name="BorderStyle")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [PropertyOrder(203)]
    public EnumBorderStyle BorderStyle
    {
      get
      {
        return m_BorderStyle;
      }
      set
      {
        if (!SetValue( ref m_BorderStyle, value, "BorderStyle" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [RuntimeProperty(Name="Shape")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Shape")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [PropertyOrder(204)]
    public EnumShape Shape
    {
      get
      {
        return m_Shape;
      }
      set
      {
        if (!SetValue( ref m_Shape, value, "Shape" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    /// <summary>
    /// The 0 to 9999 range fits inside the 32767 maximum of Int16. Negative radii fall outside the
    /// checked range.
    /// </summary>
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
    [RuntimeProperty(Name="CornerRadius")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [PropertyOrder(205)]
    public Int16 CornerRadius
    {
      get
      {
        return m_CornerRadius;
      }
      set
      {
        // Validate the radius range
        ValidateWholeNumber( 0, 9999, value );

        if (!SetValue( ref m_CornerRadius, value, "CornerRadius" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Border Color Properties

    #region Behavior Properties

    /// <summary>
    /// MergableProperty(false) keeps this property, like Name and CurrentDisplayedState, out of the
    /// property grid when several objects are selected together.
    /// </summary>
    [PropertyOrder(301)]
    [RuntimeProperty(Name="KeyAssignment")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey")]
    [TypeConverter(typeof(KeyAssignmentConverter))]
    [MergableProperty(false)]
    public String KeyAssignment
    {
      get
      {
        // The stored empty string stands for "no key" and is shown as the localized None text.
        if (m_KeyAssignment == string.Empty)
        {
          return PVcPanelDeviceLibStrRes.None;
        }
        else
        {
          return m_KeyAssignment;
        }
      }
      set
      {
        String str = value;
        // Picking the None text stores an empty string, so the two accessors round-trip as None
        // in, empty stored, None out. A null value is not mapped and passes through as null.
        if (str == PVcPanelDeviceLibStrRes.None)
        {
          str = string.Empty;
        }

        if (!SetValue( ref m_KeyAssignment, str, "KeyAssignment" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
        // This is reached only after SetValue succeeds, because a failed write throws first. The
        // shared function key list is refreshed through m_DevDataSvc after every stored
        // assignment.
        m_DevDataSvc.RefreshFunctionKeyList();
      }
    }

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [RuntimeProperty(Name="AcceptFocus")]
    [TypeConverter(typeof(BooleanStringConverter))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus")]
    [PropertyOrder(302)]
    public bool AcceptFocus
    {
      get
      {
        return m_AcceptFocus;
      }
      set
      {
        if (!SetValue( ref m_AcceptFocus, value, "AcceptFocus" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch")]
    [RuntimeProperty(Name = "TouchEnable")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [TypeConverter(typeof(BooleanStringConverter))]
    [PropertyOrder(303)]
    public bool TouchEnable
    {
      get
      {
        return m_TouchEnable;
      }
      set
      {
        if (!SetValue( ref m_TouchEnable, value, "TouchEnable" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouchIndication")]
    [RuntimeProperty(Name = "TouchIndicationEnabled")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [TypeConverter(typeof(BooleanStringConverter))]
    [PropertyOrder(304)]
    public bool TouchIndicationEnabled
    {
      get
      {
        return m_TouchIndicationEnabled;
      }
      set
      {
        if (!SetValue( ref m_TouchIndicationEnabled, value, "TouchIndicationEnabled" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationColor")]
    [RuntimeProperty(Name = "TouchHighlightColor")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [TypeConverter(typeof(ColorConverter))]
    [PropertyOrder(305)]
    public uint TouchHighlightColor
    {
      get
      {
        return m_TouchHighlightColor;
      }
      set
      {
        // Validate the RGB value
        ValidateColor( value );

        if (!SetValue( ref m_TouchHighlightColor, value, "TouchHighlightColor" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationWidth")]
    [RuntimeProperty(Name = "TouchHighlightWidth")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
    [PropertyOrder(306)]
    public uint TouchHighlightWidth
    {
      get
      {
        return m_TouchHighlightWidth;
      }
      set
      {
        // Validate the range
        ValidateWholeNumber( 1u, 8u, value );

        if (!SetValue( ref m_TouchHighlightWidth, value, "TouchHighlightWidth" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

   

    #endregion Behavior Properties

    #endregion Public Properties

    #region Constructor

    public PushButton(UserControl device)
      : base( device )
    {
    }

    #endregion Constructor
    #region Behaviors

    public override void ShowEditor()
    {
      // The dialog is seeded with the current States object. On OK, States is replaced by the
      // dialog's m_DeviceStates, and Name and CurrentDisplayedState then work on that new object.
      // Any other result leaves States as it was.
      StatesEditorDialog dlg = new StatesEditorDialog( States );
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        this.States = dlg.m_DeviceStates;
      }
    }

    #endregion Behaviors
  }
}
