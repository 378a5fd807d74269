/*
 * Loads and saves the XML description of a module's diagnostics in two stores: one for definition
 * data (descriptor, extended descriptor, minimum, maximum, default and scale) and one for language
 * data (name, units and optional enumeration text). Each store's LoadData finds the Diagnostics
 * element and reads its DiagX children, keyed by a hex Num attribute. The DiagType attribute picks
 * the instance class, and the store hands that instance a reader limited to the DiagX subtree.
 * SaveData writes the same structure back. The instance classes route each attribute and child
 * element through virtual HandleAttrRead and HandleChildRead, so a subclass can add names. Numbers
 * are read and written as hex through Math2.
 */
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
  /// <summary>
  /// Definition data for one diagnostic. It is filled from the attributes and child elements of one
  /// DiagX element, and written back as attributes and a child element.
  /// </summary>
  internal class DpiDiagnosticInstanceDefinitionData
  {
    public DpiDiagnosticDescriptor  Descriptor;
    public DpiDiagnosticExtendedDescriptor ExtendedDescriptor;
    public uint                     Minimum;
    public uint                     Maximum;
    public uint                     Default;
    /// <summary>
    /// The four scale fields come only from the Scale child element, in the order Base, Multiplier,
    /// Divisor, Offset. They default to 1, 1, 1, 0 when that element is absent.
    /// </summary>
    public ushort                   Multiplier;
    public ushort                   Divisor;
    public ushort                   Base;
    public short                    Offset;

    /// <summary>
    /// XML names for this class. Desc, ExtDesc and MinMaxDflt are attributes of DiagX, and Scale is
    /// a child element.
    /// </summary>
    private const string XmlDescriptor          = "Desc";
    private const string XmlExtendedDescriptor  = "ExtDesc";
    private const string XmlMinMaxDflt          = "MinMaxDflt";
    private const string XmlScale               = "Scale";

    /// <summary>
    /// Null means SaveData writes no DiagType attribute, so ReadDiagnostic falls back to "Normal"
    /// and recreates this base class on reload.
    /// </summary>
    public virtual string ItemType
    {
      get { return null; }
    }

    protected internal virtual void LoadData(ElnoVan.XmlReaderEx reader, System.Version version)
    {
      // Every field is reset before reading, so any value missing from the XML gets a fixed
      // default. Zero is used for descriptors and limits, and 1/1/1/0 for the scale, which is the
      // same identity scale that SaveChildData leaves out.
      this.Descriptor = 0;
      this.ExtendedDescriptor = 0;
      this.Minimum = this.Maximum = this.Default = 0;
      this.Multiplier = this.Divisor = this.Base = 1;
      this.Offset = 0;
      // The handled flag is ignored here, so unknown attributes and children are skipped without
      // error.
      bool handled;
      // The handler is given reader.Name, the name at the reader's current position, and not the
      // loop variable.
      foreach (string attrName in reader.Attributes)
      {
        this.HandleAttrRead(reader, reader.Name, out handled);
      }
      foreach (string item in reader.ChildNodes)
      {
        this.HandleChildRead(reader, reader.Name, out handled);
      }
    }

    /// <summary>
    /// Returns handled = false for names it does not know, so an override can call the base first
    /// and then try its own names.
    /// </summary>
    protected virtual void HandleAttrRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
    {
      handled = true;
      switch (name)
      {
        case DpiDiagnosticInstanceDefinitionData.XmlDescriptor:
          ReadDescriptor(reader);
          break;
        case DpiDiagnosticInstanceDefinitionData.XmlExtendedDescriptor:
          ReadExtendedDescriptor(reader);
          break;
        case DpiDiagnosticInstanceDefinitionData.XmlMinMaxDflt:
          ReadMinMaxDflt(reader);
          break;
        default:
          handled = false;
          break;
      }
    }

    protected virtual void HandleChildRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
    {
      handled = true;
      switch (name)
      {
        case DpiDiagnosticInstanceDefinitionData.XmlScale:
          this.ReadScale(reader);
          break;
        default:
          handled = false;
          break;
      }
    }

    /// <summary>
    /// The element text must parse as a hex list of exactly four numbers. Otherwise an exception
    /// ends the whole load. The order must match the list that SaveChildData writes.
    /// </summary>
    private void ReadScale(ElnoVan.XmlReaderEx reader)
    {
      string scaleStr = reader.ReadElementContentAsString();
      System.Collections.Generic.List<int> scaleParts;
      if (!ElnoVan.Math2.TryParseHexList(scaleStr, out scaleParts))
        throw new System.Exception("Unable to parse scales in DB: " + scaleStr);
      if (scaleParts.Count != 4)
        throw new System.Exception("Incorrect # of scale numbers in DB: " + scaleParts.Count);
      this.Base = (ushort)scaleParts[0];
      this.Multiplier = (ushort)scaleParts[1];
      this.Divisor = (ushort)scaleParts[2];
      this.Offset = (short)scaleParts[3];
    }

    /// <summary>
    /// The attribute must hold exactly three hex values, in the order minimum, maximum, default.
    /// For example, three values a, b, c give Minimum = a, Maximum = b, Default = c, and two or
    /// four values throw.
    /// </summary>
    private void ReadMinMaxDflt(ElnoVan.XmlReaderEx reader)
    {
      System.Collections.Generic.List<uint> mmd;
      if (!ElnoVan.Math2.TryParseHexList(reader.Value, out mmd))
        throw new System.Exception("Unable to parse Diagnostic Min/Max/Dflt from DB: " + reader.Value);
      if (mmd.Count != 3)
        throw new System.Exception("Incorrect # of Diagnostic Min/Max/Default in DB: " + mmd.Count);
      this.Minimum = mmd[0];
      this.Maximum = mmd[1];
      this.Default = mmd[2];
    }

    /// <summary>
    /// The parsed uint is cast straight to the enum type, so it is not checked against the enum's
    /// defined members.
    /// </summary>
    private void ReadDescriptor(ElnoVan.XmlReaderEx reader)
    {
      uint descVal;
      if (!ElnoVan.Math2.TryParseHex(reader.Value, out descVal))
        throw new System.Exception("Unable to parse Diagnostic descriptor as uint: " + reader.Value);
      this.Descriptor = (DpiDiagnosticDescriptor)descVal;
    }

    /// <summary>
    /// Works the same way as ReadDescriptor, but for the ExtDesc attribute.
    /// </summary>
    private void ReadExtendedDescriptor(ElnoVan.XmlReaderEx reader)
    {
      uint descVal;
      if (!ElnoVan.Math2.TryParseHex(reader.Value, out descVal))
        throw new System.Exception("Unable to parse Diagnostic extended descriptor as uint: " + reader.Value);
      this.ExtendedDescriptor = (DpiDiagnosticExtendedDescriptor)descVal;
    }

    /// <summary>
    /// Desc and MinMaxDflt are always written. ExtDesc is written only when nonzero, which
    /// round-trips because LoadData resets it to 0 when the attribute is missing.
    /// </summary>
    protected internal virtual void SaveAttrData(System.Xml.XmlWriter writer)
    {
      writer.WriteAttributeString(DpiDiagnosticInstanceDefinitionData.XmlDescriptor, ElnoVan.Math2.ToHexString((uint)this.Descriptor));

      if (this.ExtendedDescriptor != 0)
        writer.WriteAttributeString(DpiDiagnosticInstanceDefinitionData.XmlExtendedDescriptor, ElnoVan.Math2.ToHexString((uint)this.ExtendedDescriptor));
 
      writer.WriteAttributeString(DpiDiagnosticInstanceDefinitionData.XmlMinMaxDflt, ElnoVan.Math2.ToHexList(new uint[] { this.Minimum, this.Maximum, this.Default }));
    }

    /// <summary>
    /// Runs after SaveAttrData, because XmlWriter cannot write attributes once a child element has
    /// been started.
    /// </summary>
    protected internal virtual void SaveChildData(System.Xml.XmlWriter writer)
    {
      // Scale is written only when the scale differs from 1/1/1/0. Leaving it out reloads to
      // exactly those values.
      if (this.Base != 1 || this.Multiplier != 1 || this.Divisor != 1 || this.Offset != 0)
        writer.WriteElementString(DpiDiagnosticInstanceDefinitionData.XmlScale,
                                  ElnoVan.Math2.ToHexList(new System.Collections.Generic.List<int> {this.Base, 
                                                                                                         this.Multiplier, 
                                                                                                         this.Divisor, 
                                                                                                         this.Offset }));
    }
  }

  /// <summary>
  /// Differs from its base only by ItemType. SaveData writes "Bit" as DiagType, which makes
  /// ReadDiagnostic create this class again on load.
  /// </summary>
  internal class DpiDiagnosticInstanceBitDefinitionData : DpiDiagnosticInstanceDefinitionData
  {
    public const string XmlBitType = "Bit";

    public override string ItemType
    {
      get { return XmlBitType; }
    }
  }

  /// <summary>
  /// Language text for one diagnostic: a Name and optional Units attribute. Subclasses can add
  /// child elements.
  /// </summary>
  internal class DpiDiagnosticInstanceLanguageData
  {
    public const string XmlName  = "Name";
    public const string XmlUnits = "Units";
    public string Name;
    public string Units;

    /// <summary>
    /// Null means no DiagType attribute is written, so the diagnostic reloads as "Normal".
    /// </summary>
    public virtual string ItemType
    {
      get { return null; }
    }

    /// <summary>
    /// Name is always written. Units is written only when non-empty, and that round-trips because
    /// LoadData resets Units to an empty string.
    /// </summary>
    protected internal virtual void SaveAttrData(System.Xml.XmlWriter writer)
    {
      writer.WriteAttributeString(DpiDiagnosticInstanceLanguageData.XmlName, this.Name);

      if (!string.IsNullOrEmpty(this.Units))
        writer.WriteAttributeString(DpiDiagnosticInstanceLanguageData.XmlUnits, this.Units);
    }

    /// <summary>
    /// The base class writes no child elements. Overrides call it first and then add their own.
    /// </summary>
    protected internal virtual void SaveChildData(System.Xml.XmlWriter writer)
    {
    }

    /// <summary>
    /// Both strings are reset to empty first, so a missing attribute reloads as empty.
    /// </summary>
    protected internal virtual void LoadData(ElnoVan.XmlReaderEx reader, System.Version version)
    {
      this.Name = string.Empty;
      this.Units = string.Empty;
      bool handled;
      foreach (string attrName in reader.Attributes)
      {
        this.HandleAttrRead(reader, reader.Name, out handled);
      }
      foreach (string childName in reader.ChildNodes)
      {
        this.HandleChildRead(reader, reader.Name, out handled);
      }
    }

    /// <summary>
    /// Always reports the child as not handled, so an override's own switch decides.
    /// </summary>
    protected internal virtual void HandleChildRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
    {
     handled = false;
    }

    /// <summary>
    /// Matches the Name and Units attribute names and stores reader.Value. Any other name returns
    /// handled = false.
    /// </summary>
    protected internal virtual void HandleAttrRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
    {
      handled = true;
      switch (name)
      {
        case DpiDiagnosticInstanceLanguageData.XmlName:
          this.Name = reader.Value;
          break;
        case DpiDiagnosticInstanceLanguageData.XmlUnits:
          this.Units = reader.Value;
          break;
        default:
          handled = false;
          break;
      }
    }
  }

  /// <summary>
  /// Language data for an enumerated diagnostic. It adds a byte-to-text map stored under an
  /// Enumerations child element. The value "Enum" is used both as the DiagType value and as the
  /// element name for each entry.
  /// </summary>
  internal class DpiDiagnosticInstanceEnumLanguageData : DpiDiagnosticInstanceLanguageData
  {
    public const string XmlEnumType       = "Enum";
    public const string XmlEnumerations   = "Enumerations";
    public const string XmlEnum           = "Enum";
    public const string XmlVal            = "Val";
    public const string XmlText           = "Text";
    public System.Collections.Generic.Dictionary<byte, string> Enumerations;

    public override string ItemType
    {
      get { return XmlEnumType; }
    }

    protected internal override void LoadData(ElnoVan.XmlReaderEx reader, System.Version version)
    {
      // The dictionary must exist before base.LoadData runs, because that call reaches
      // HandleChildRead and ReadEnumerations, which add to it.
      this.Enumerations = new System.Collections.Generic.Dictionary<byte, string>();
      base.LoadData(reader, version);
    }

    protected internal override void SaveChildData(System.Xml.XmlWriter writer)
    {
      base.SaveChildData(writer);
      // The Enumerations element is written even when the map is empty. Each pair becomes an Enum
      // element with a hex Val and a Text attribute.
      writer.WriteStartElement(DpiDiagnosticInstanceEnumLanguageData.XmlEnumerations);
      foreach (System.Collections.Generic.KeyValuePair<byte, string> enumPair in this.Enumerations)
      {
        writer.WriteStartElement(DpiDiagnosticInstanceEnumLanguageData.XmlEnum);
        writer.WriteAttributeString(DpiDiagnosticInstanceEnumLanguageData.XmlVal, ElnoVan.Math2.ToHexString(enumPair.Key));
        writer.WriteAttributeString(DpiDiagnosticInstanceEnumLanguageData.XmlText, enumPair.Value);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// The base never handles a child, so control always reaches the switch below.
    /// </summary>
    protected internal override void HandleChildRead(ElnoVan.XmlReaderEx reader, string name, out bool handled)
    {
      base.HandleChildRead(reader, name, out handled);
      if (handled)
        return;

      switch (name)
      {
        case DpiDiagnosticInstanceEnumLanguageData.XmlEnumerations:
          ReadEnumerations(reader);
          handled = true;
          break;
        default:
          handled = false;
          break;
      }
    }

    /// <summary>
    /// Only Enum children are read, and any other child is ignored. A missing Val or Text, or a Val
    /// that is not a hex byte, throws and ends the load.
    /// </summary>
    private void ReadEnumerations(ElnoVan.XmlReaderEx reader)
    {
      foreach (string enumChildName in reader.ChildNodes)
      {
        if (reader.Name == XmlEnum)
        {
          // Get the number, but make sure we got it...
          if (!reader.MoveToAttribute(XmlVal))
            throw new System.Exception("No Value for Enumeration");
          byte val;
          if (!ElnoVan.Math2.TryParseHex(reader.Value, out val))
            throw new System.Exception("Enumeration Key in DB isn't a byte: " + reader.Value);

          // Get the name, but make sure we got it...
          if (!reader.MoveToAttribute(XmlText))
            throw new System.Exception("No Text for Enumeration");
          string text = reader.Value;

          // The indexer is used, so a repeated Val replaces the earlier text instead of throwing.
          this.Enumerations[val] = text;              
        }
      }
    }
  }

  /// <summary>
  /// Store for the definition data of all diagnostics, keyed by diagnostic number.
  /// </summary>
  internal class DpiDiagnosticsDefinitionData : BRIROTO.DataModel.Storage.MelvizaModuleDataStore
  {
    public System.Collections.Generic.Dictionary<ushort, DpiDiagnosticInstanceDefinitionData> Diagnostics;

    private const string XmlDiagnostics     = "Diagnostics";
    private const string XmlDiagX           = "DiagX";
    private const string XmlNum             = "Num";
    private const string XmlDiagType        = "DiagType";
  
    /// <summary>
    /// A new dictionary is made on each load, so entries from an earlier load are dropped. Children
    /// other than Diagnostics are ignored.
    /// </summary>
    public override void LoadData(ElnoVan.XmlReaderEx reader)
    {
      this.Diagnostics = new System.Collections.Generic.Dictionary<ushort, DpiDiagnosticInstanceDefinitionData>();

      // We'll look at the sub-nodes.  We want the list of "x's".
      foreach (string subNodeName in reader.ChildNodes)
      {
        switch (reader.Name)
        {
          case XmlDiagnostics:
            ReadDiagnostics(reader);
            break;
        }
      }
    }

    /// <summary>
    /// Only DiagX children are read, and any other child is skipped.
    /// </summary>
    private void ReadDiagnostics(ElnoVan.XmlReaderEx reader)
    {
      // We'll look at the sub-nodes.  We want the list of "x's".
      foreach (string subNodeName in reader.ChildNodes)
      {
        if (reader.Name == XmlDiagX)
          ReadDiagnostic(reader);  
      }      
    }

    /// <summary>
    /// Num is required and must parse as a hex ushort. DiagType is optional and defaults to
    /// "Normal".
    /// </summary>
    private void ReadDiagnostic(ElnoVan.XmlReaderEx reader)
    {
      ushort diagNum;
      string  diagType = "Normal"; 

      // Get the number, but make sure we got it...
      if (!reader.MoveToAttribute(XmlNum))
        throw new System.Exception("No Number defined for parameter in DB file");
      if (!ElnoVan.Math2.TryParseHex(reader.Value, out diagNum))
        throw new System.Exception("Parameter number in DB file isn't a ushort: " + reader.Value);

      // Now, see if we can get the data type...
      if (reader.MoveToAttribute(XmlDiagType))
        diagType = reader.Value;

      // After MoveToAttribute the reader sits on an attribute. It has to return to the element,
      // because XmlReader.ReadSubtree works only on an element node.
      reader.MoveToElement();
      ElnoVan.XmlReaderEx diagReader = new ElnoVan.XmlReaderEx(reader.ReadSubtree());
      DpiDiagnosticInstanceDefinitionData diagData;
      // An unknown type is logged and then loaded as a plain definition instead of being rejected.
      switch (diagType)
      {
        case "Normal":
          diagData = new DpiDiagnosticInstanceDefinitionData();
          break;
        case DpiDiagnosticInstanceBitDefinitionData.XmlBitType:
          diagData = new DpiDiagnosticInstanceBitDefinitionData();
          break;
        default:
          Parameters.DpiParameterClass.logger.Error("Found Diag of unknown type, treating as normal value.  #:" + diagNum);
          diagData = new DpiDiagnosticInstanceDefinitionData();
          break;
      }
      // SavedVersion is passed on, but the instance classes here do not read it.
      diagData.LoadData(diagReader, this.SavedVersion);
      // A repeated Num replaces the earlier entry.
      this.Diagnostics[diagNum] = diagData;
    }

    /// <summary>
    /// Nothing is written when there are no diagnostics, not even the Diagnostics element.
    /// </summary>
    public override void SaveData(System.Xml.XmlWriter writer)
    {
      if (this.Diagnostics.Count > 0)
      {
        writer.WriteStartElement(DpiDiagnosticsDefinitionData.XmlDiagnostics);
        foreach (System.Collections.Generic.KeyValuePair<ushort, DpiDiagnosticInstanceDefinitionData> diagPair in this.Diagnostics)
        {
          writer.WriteStartElement(DpiDiagnosticsDefinitionData.XmlDiagX);
          writer.WriteAttributeString(DpiDiagnosticsDefinitionData.XmlNum, ElnoVan.Math2.ToHexString(diagPair.Key));
          // DiagType is written only for subclasses with a non-null ItemType. Plain entries rely
          // on the "Normal" default when loaded.
          if (diagPair.Value.ItemType.IsNotNull())
            writer.WriteAttributeString(DpiDiagnosticsDefinitionData.XmlDiagType, diagPair.Value.ItemType);
          // Attributes go before child data, because XmlWriter does not allow attributes after a
          // child element.
          diagPair.Value.SaveAttrData(writer);
          diagPair.Value.SaveChildData(writer);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }
  }

  /// <summary>
  /// Store for the language data of all diagnostics. It reads and writes the same DiagX layout as
  /// the definition store, but "Enum" selects the enumerated class.
  /// </summary>
  internal class DpiDiagnosticsLanguageData : BRIROTO.DataModel.Storage.MelvizaModuleDataStore
  {
    public System.Collections.Generic.Dictionary<ushort, DpiDiagnosticInstanceLanguageData> Diagnostics;

    private const string XmlDiagnostics     = "Diagnostics";
    private const string XmlDiagX           = "DiagX";
    private const string XmlNum             = "Num";
    private const string XmlDiagType        = "DiagType";
  
    /// <summary>
    /// A new dictionary is made on each load, and only the Diagnostics child is read.
    /// </summary>
    public override void LoadData(ElnoVan.XmlReaderEx reader)
    {
      this.Diagnostics = new System.Collections.Generic.Dictionary<ushort, DpiDiagnosticInstanceLanguageData>();

      // We'll look at the sub-nodes.  We want the list of "x's".
      foreach (string subNodeName in reader.ChildNodes)
      {
        switch (reader.Name)
        {
          case XmlDiagnostics:
            ReadDiagnostics(reader);
            break;
        }
      }
    }

    private void ReadDiagnostics(ElnoVan.XmlReaderEx reader)
    {
      // We'll look at the sub-nodes.  We want the list of "x's".
      foreach (string subNodeName in reader.ChildNodes)
      {
        if (reader.Name == XmlDiagX)
          ReadDiagnostic(reader);  
      }      
    }

    /// <summary>
    /// Num is required as a hex ushort, and DiagType defaults to "Normal" when missing.
    /// </summary>
    private void ReadDiagnostic(ElnoVan.XmlReaderEx reader)
    {
      ushort diagNum;
      string  diagType = "Normal"; 

      // Get the number, but make sure we got it...
      if (!reader.MoveToAttribute(XmlNum))
        throw new System.Exception("No Number defined for parameter in DB file");
      if (!ElnoVan.Math2.TryParseHex(reader.Value, out diagNum))
        throw new System.Exception("Parameter number in DB file isn't a ushort: " + reader.Value);

      // Now, see if we can get the data type...
      if (reader.MoveToAttribute(XmlDiagType))
        diagType = reader.Value;

      // Moves back to the element so that ReadSubtree is called on an element node.
      reader.MoveToElement();
      ElnoVan.XmlReaderEx diagReader = new ElnoVan.XmlReaderEx(reader.ReadSubtree());
      DpiDiagnosticInstanceLanguageData diagData;
      switch (diagType)
      {
        case "Normal":
          diagData = new DpiDiagnosticInstanceLanguageData();
          break;
        case DpiDiagnosticInstanceEnumLanguageData.XmlEnumType:
          diagData = new DpiDiagnosticInstanceEnumLanguageData();
          break;
        // An unknown type is logged and loaded as plain name and units data.
        default:
          Parameters.DpiParameterClass.logger.Error("Found Diag of unknown type, treating as normal value.  #:" + diagNum);
          diagData = new DpiDiagnosticInstanceLanguageData();
          break;
      }
      diagData.LoadData(diagReader, this.SavedVersion);
      // A repeated Num replaces the earlier entry.
      this.Diagnostics[diagNum] = diagData;
    }

    /// <summary>
    /// Nothing is written when the dictionary is empty.
    /// </summary>
    public override void SaveData(System.Xml.XmlWriter writer)
    {
      if (this.Diagnostics.Count > 0)
      {
        writer.WriteStartElement(DpiDiagnosticsLanguageData.XmlDiagnostics);
        foreach (System.Collections.Generic.KeyValuePair<ushort, DpiDiagnosticInstanceLanguageData> diagPair in this.Diagnostics)
        {
          writer.WriteStartElement(DpiDiagnosticsLanguageData.XmlDiagX);
          writer.WriteAttributeString(DpiDiagnosticsLanguageData.XmlNum, ElnoVan.Math2.ToHexString(diagPair.Key));
          if (diagPair.Value.ItemType.IsNotNull())
            writer.WriteAttributeString(DpiDiagnosticsLanguageData.XmlDiagType, diagPair.Value.ItemType);
          // Attributes are written before any child elements, such as the Enumerations element of
          // the enumerated class.
          diagPair.Value.SaveAttrData(writer);
          diagPair.Value.SaveChildData(writer);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }
  }
}
