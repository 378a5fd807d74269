/*
 * Extends HeaderSelector with designer-editable appearance settings: font name, size and bold,
 * italic and underline flags, text color, alignment, and background fill style and color. Each
 * property keeps its value in a private field and writes it only through the inherited SetValue,
 * passing the property's own name. When SetValue returns false, the setter throws an exception
 * carrying the SetValueError text. The size and color setters run their range or color check
 * before SetValue is reached. Each property carries a Recipe-prefixed runtime property name next
 * to its localized category and display name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class MODataSetSelector : HeaderSelector
  {
    #region Private Members

    /// <summary>
    /// Starts empty, so no font is named until one is assigned.
    /// </summary>
    private String m_FontName = string.Empty;
    /// <summary>
    /// The default of 14 lies inside the 8 to 440 range that the FontSize setter checks.
    /// </summary>
    private UInt32 m_FontSize = 14;
    private bool m_FontBold;
    private bool m_FontItalic;
    private bool m_FontUnderline;
    /// <summary>
    /// Colors are held as packed UInt32 values and start at zero. Values that arrive through the
    /// TextColor and BackFillColor setters go through ValidateColor first.
    /// </summary>
    private UInt32 m_TextColor;
    /// <summary>
    /// Starts at CenterCenter rather than at the enum's default value, unlike the other enum field
    /// below.
    /// </summary>
    private EnumAlignment m_Alignment = EnumAlignment.CenterCenter;
    private EnumPatternStyle m_BackFillStyle;          //background fill style
    private UInt32 m_BackFillColor;                //background fill color

    #endregion Private Members

    #region Constructor

    public MODataSetSelector(UserControl device)
      : base( device )
    {
    }

    #endregion Constructor

    #region Public Properties

    #region Font Properties

    /// <summary>
    /// The setter passes any string straight to SetValue. FontNameConverter only shapes how the
    /// value is edited; the setter checks neither the length nor whether the font exists.
    /// </summary>
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipeFontName")]
    [TypeConverter(typeof(FontNameConverter))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName")]
    public string FontName
    {
      get
      {
        return m_FontName;
      }
      set
      {
        // A false result from SetValue becomes an exception, so a failed write surfaces to the
        // caller instead of being silently ignored. Every setter in this class follows the same
        // pattern.
        if (!SetValue( ref m_FontName, value, "FontName" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
    [RuntimeProperty(Name = "RecipeFontSize")]
    public UInt32 FontSize
    {
      get
      {
        return m_FontSize;
      }
      set
      {
        // Validate the range
        ValidateWholeNumber( 8u, 440u, value );

        if (!SetValue( ref m_FontSize, value, "FontSize" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    /// <summary>
    /// The bold, italic and underline flags are independent, so any combination of the three may be
    /// stored. Each one is shown through BooleanStringConverter.
    /// </summary>
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipeFontBold")]
    [TypeConverter(typeof(BooleanStringConverter))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold")]
    public bool FontBold
    {
      get
      {
        return m_FontBold;
      }
      set
      {
        if (!SetValue( ref m_FontBold, value, "FontBold" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipeFontItalic")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic")]
    [TypeConverter(typeof(BooleanStringConverter))]
    public bool FontItalic
    {
      get
      {
        return m_FontItalic;
      }
      set
      {
        if (!SetValue( ref m_FontItalic, value, "FontItalic" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipeFontUnderline")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline")]
    [TypeConverter(typeof(BooleanStringConverter))]
    public bool FontUnderline
    {
      get
      {
        return m_FontUnderline;
      }
      set
      {
        if (!SetValue( ref m_FontUnderline, value, "FontUnderline" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #region Text and Text Outline Color Properties

    /// <summary>
    /// Published under the runtime name RecipeForeColor, although the designer shows it as
    /// TextColor.
    /// </summary>
    [RuntimeProperty(Name="RecipeForeColor")]
    [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [TypeConverter(typeof(ColorConverter))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor")]
    public UInt32 TextColor
    {
      get
      {
        return m_TextColor;
      }
      set
      {
        // Validate the RGB value
        ValidateColor( value );

        if (!SetValue( ref m_TextColor, value, "TextColor" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Text and Text Outline Color Properties


    #endregion Font Properties

    #region Alignment Properties

    /// <summary>
    /// No explicit check runs here. Any EnumAlignment value, including an undefined number cast to
    /// the enum, reaches SetValue unchanged.
    /// </summary>
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipeAlignment")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Alignment")]
    public EnumAlignment Alignment
    {
      get
      {
        return m_Alignment;
      }
      set
      {
        if (!SetValue( ref m_Alignment, value, "Alignment" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Alignment Properties

    #region Fill Style Properties

    /// <summary>
    /// The field has no initializer, so the style starts at the enum's zero value until it is
    /// assigned.
    /// </summary>
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [RuntimeProperty(Name = "RecipePatternStyle")]
    public EnumPatternStyle BackFillStyle
    {
      get
      {
        return m_BackFillStyle;
      }
      set
      {
        if (!SetValue( ref m_BackFillStyle, value, "BackFillStyle" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    /// <summary>
    /// Published as RecipePatternColor, which pairs with the RecipePatternStyle name used by
    /// BackFillStyle above.
    /// </summary>
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(ColorConverter))]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
    [RuntimeProperty(Name="RecipePatternColor")]
    public UInt32 BackFillColor
    {
      get
      {
        return m_BackFillColor;
      }
      set
      {
        // Validate the RGB value
        ValidateColor( value );

        if (!SetValue( ref m_BackFillColor, value, "BackFillColor" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Fill Style Properties

    #endregion Public Properties

    #region Overrides

    public override string GetComponentName()
    {
      return PVcPanelDeviceLibStrRes.MODataSetSelector;
    }

    #endregion Overrides
  }
}
