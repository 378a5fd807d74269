using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using System;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The available combinations of duty precents.
  /// </summary>
  public enum DutyMode : byte
  {
    /// <summary>
    /// The four values fit in two bits, 0 to 3.
    /// </summary>
    NormalDuty = 0x0,
    HeavyDuty = 0x1,
    LightDuty = 0x2,
    Reserved = 0x3
  }

  /// <summary>
  /// Bit Mask values for the RatingOptions.
  /// </summary>
  [Flags]
  public enum RatingOptionBitMask : byte
  {
    /// <summary>
    /// None means no option bit is set. Bit 0 is VoltageMode and bit 1 is DutyMode. The duty select
    /// field spans bits 2 to 5, so NewDutySelectMask = 0x04 | 0x08 | 0x10 | 0x20 = 0x3C. To get the
    /// field, mask and shift right by 2. For example, options 0x09 gives (0x09 &amp; 0x3C) &gt;&gt;
    /// 2 = 0x08 &gt;&gt; 2 = 2, and VoltageMode is set in the same byte. Bits 6 and 7 are not
    /// named.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// Specifies Input or Output voltage for the drive
    ///  When 0 the displayed Input (460)or Output voltage is 380N
    ///  When 1 the displayed Input (514)or Output voltage is 410N
    /// </summary>
    VoltageMode = 0x01,

    /// <summary>
    /// See <see cref="DutyMode"/>
    /// </summary>
    DutyMode = 0x02,

    /// <summary>
    /// Two bit mask (0000 1100)specifies Normal, Heavy and Light duty selection.
    /// When set to 00 indicates Heavy duty (80%)
    /// When set to 01 indicates Normal duty (110%)
    /// IF 2HP, indicates Light duty (150%)
    /// When set to 11 indicates Normal duty (125%)
    /// IF 15 HP, 480V, indicates Normal duty(150%)
    /// </summary>
    DutySelect0 = 0x04,

    /// <summary>
    /// See <see cref="DutySelect0"/>.
    /// </summary>
    DutySelect1 = 0x08,

    /// <summary>
    /// Future
    /// </summary>
    DutySelect2 = 0x10,

    /// <summary>
    /// Future
    /// </summary>
    DutySelect3 = 0x20,

    /// <summary>
    /// See <see cref="DutySelect0"/>.
    /// </summary>
    NewDutySelectMask = DutySelect0 | DutySelect1 | DutySelect2 | DutySelect3
  }

  /// <summary>
  /// The interface to the Active Rating Options value in the DPI RatingTable class.
  /// </summary>
  public interface IDpiActiveRatingOptions : IReadableValue<Byte>, IChangingValue<Byte>, IWritableValue<Byte>, IConfigValue
  {
    /// <summary>
    /// Access to the owning attribute...
    /// </summary>
    IDpiRatingTable Owner { get; }
  }
}
