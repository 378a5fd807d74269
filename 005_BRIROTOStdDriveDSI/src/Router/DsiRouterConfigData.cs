/*
 * Holds a router's stored address settings and writes them to and reads them from XML elements.
 * SaveData writes one element per setting. LoadData first resets every setting to zero, then fills
 * each setting whose element it finds, so any setting with a missing element stays zero. The three
 * 4-byte address arrays are created once by the constructor and ReadList fills them in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.Router
{
  public class DsiRouterConfigData : MelvizaModuleDataStore
  {
    private const string XmlSingleByteAddress = "SingleByteAddress";
    private const string XmlActualByteAddress = "ActualByteAddress";
    private const string XmlIpAddress = "IpAddress";
    private const string XmlSubnetAddress = "SubnetAddress";
    private const string XmlGatewayAddress = "GatewayAddress";
    private const string XmlBootP = "BootP";
    private const string XmlDHCP = "DHCP";

    public byte SingleByteAddress { get; set; }
    public byte ActualByteAddress { get; set; }
    public bool BootP { get; set; }
    public int DHCP { get; set; }
    /// <summary>
    /// The setter is private and the array is allocated once, so loading overwrites its four bytes,
    /// and callers holding the array see the new values.
    /// </summary>
    public byte[] IpAddress { get; private set; }
    public byte[] SubnetAddress { get; private set; }
    public byte[] GatewayAddress { get; private set; }

    public DsiRouterConfigData()
    {
      IpAddress = new byte[4];
      SubnetAddress = new byte[4];
      GatewayAddress = new byte[4];
    }

    public override void SaveData(XmlWriter writer)
    {
      // Read back with byte.TryParse, which accepts only 0 to 255, so stored text such as 300
      // makes LoadData throw.
      writer.WriteElementString(XmlSingleByteAddress, Math2.ToDecString(SingleByteAddress));
      writer.WriteElementString(XmlActualByteAddress, Math2.ToDecString(ActualByteAddress));
      // bool.ToString writes True or False, which bool.TryParse accepts when loading.
      writer.WriteElementString(XmlBootP, this.BootP.ToString());
      writer.WriteElementString(XmlDHCP, this.DHCP.ToString());
      // Each array is written through Math2.ToHexList and parsed back by ReadList through
      // Math2.TryParseHexList.
      writer.WriteElementString(XmlIpAddress, Math2.ToHexList(IpAddress));
      writer.WriteElementString(XmlSubnetAddress, Math2.ToHexList(SubnetAddress));
      writer.WriteElementString(XmlGatewayAddress, Math2.ToHexList(GatewayAddress));
    }

    public override void LoadData(XmlReaderEx reader)
    {
      // Reset first, so a setting whose element is missing ends at zero instead of keeping an
      // earlier value.
      SingleByteAddress = 0;
      ActualByteAddress = 0;
      BootP = false;
      DHCP = 0;

      for (int i = 0; i < 4; i++)
      {
        IpAddress[i] = 0;
        SubnetAddress[i] = 0;
        GatewayAddress[i] = 0;
      }

      foreach (string dstring in reader.ChildNodes)
      {
        string s;
        byte b = 0;
        bool bootP = false;
        int dhcp = 0;

        // Elements with unlisted names match no case and are skipped without error.
        switch (reader.Name)
        {
          case XmlSingleByteAddress:
            s = reader.ReadElementContentAsString();
            // A parse failure throws with the raw text in the message and ends the load; settings
            // read before the failure keep their new values.
            if (!byte.TryParse(s, out b)) { throw new Exception("Unable to parse single byte address from DB: " + s); }
            this.SingleByteAddress = b;
            break;
          case XmlActualByteAddress:
            s = reader.ReadElementContentAsString();
            if (!byte.TryParse(s, out b)) { throw new Exception("Unable to parse actual byte address from DB: " + s); }
            this.ActualByteAddress = b;
            break;
          case XmlBootP:
            s = reader.ReadElementContentAsString();
            if (!bool.TryParse(s, out bootP)) { throw new Exception("Unable to parse BootP from DB: " + s); }
            this.BootP = bootP;
            break;
          case XmlDHCP:
            s = reader.ReadElementContentAsString();
            if (!int.TryParse(s, out dhcp)) { throw new Exception("Unable to parse DHCP from DB: " + s); }
            this.DHCP = dhcp;
            break;
          case XmlIpAddress:
            ReadList(this.IpAddress, reader);
            break;
          case XmlSubnetAddress:
            ReadList(this.SubnetAddress, reader);
            break;
          case XmlGatewayAddress:
            ReadList(this.GatewayAddress, reader);
            break;
        }
      }
    }

    /// <summary>
    /// Copies exactly four parsed values into the given array. Values past the fourth are ignored.
    /// </summary>
    private void ReadList(byte[] datalinkList, XmlReaderEx reader)
    {
      List<byte> bytes;
      // A list that fails to parse throws before the array is touched.
      if (!Math2.TryParseHexList(reader.ReadElementContentAsString(), out bytes))
      {
        throw new Exception("Unable to parse values from XML");
      }
      // With fewer than four parsed values the List indexer throws ArgumentOutOfRangeException,
      // after the earlier bytes have already been copied.
      for (int i = 0; i < 4; i++)
        datalinkList[i] = bytes[i];
    }
  }
}
