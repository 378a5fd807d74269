using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_RSQ_RESOURCE_GET_POU_INFO_ANSWER class definition
  /// </summary>
  class RsiResourceGetPouInfo : RsiMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// Optional use, Answerer resource code must be TIC
    /// </summary>
    public const byte ISA_RESCODETYPE_TIC = 1;

    /// <summary>
    /// Answerer resource code must be SCC
    /// </summary>
    public const byte ISA_RESCODETYPE_SCC = 2;

    //============================================
    // ISA_RQ_RODU_INFOGT  |  ISA_RQ_RODU_INFOGT =113
    //================+===+=========================
    // Parameters        |BOX|
    // Rsi SCT changes imposed to have Byte Aligned pvmoi27262 Start
    //------------------+---+------+---+-----------
    // Reserved         |   | BYTE |   |
    //------------------+---+------+---+-----------
    // Reserved         |   | BYTE |   |
    //------------------+---+------+---+-----------
    // Reserved         |   | BYTE |   |
    //------------------+---+------+---+-----------
    // Reserved         |   | BYTE |   |
    // Rsi SCT changes imposed to have Byte Aligned pvmoi27262 End
    //------------------+---+------+---+------------
    // RESOURCE_RDCC    | o | UINT |   |
    //------------------+---+------+---+------------
    // RESOURCE_CRC     | o | UINT |   |
    //------------------+---+------+---+------------
    // MODULE_CRC       | o | UINT |   |
    //------------------+---+------+---+------------
    // MODULE_SIZE      | o | UINT |   |
    //------------------+---+------+---+------------
    // COMPILE_DATE     | o | UINT |   |
    //------------------+---+------+---+------------
    // COMPILE_VERSION  | o | UINT |   |
    //------------------+---+------+---+------------
    // USER_VERSION     | o | UINT |   |
    //------------------+---+------+---+------------
    // IS_MODIFIED      | o | BYTE | x | 
    //------------------+---+------+---+------------
    // CODE_TYPE        |   |      |   | TIC or SCC
    //------------------+---+------+---+------------
    // RESOURCE_MODE    | o | BYTE |   | 
    //------------------+---+------+---+------------
    // RESOURCE_NAME    | o |STRING|   | 
    //------------------+---+------+---+------------
    
    private const byte ISA_RQ_RESPOU_INFOGET =  113;

    /// <summary>
    /// Reserved Question byte
    /// </summary>
    private byte reservedByte;

    /// <summary>
    /// Destination resource number
    /// </summary>
    private UInt16 resourceNumber;
    
    /// <summary>
    /// POU number
    /// </summary>
    private UInt32 pouNumber;

    /// <summary>
    /// Resource Name Length
    /// </summary>
    private byte resNameLength;

    /// <summary>
    /// Resource Rdcc
    /// </summary>
    private UInt32 resourceRdcc;

    /// <summary>
    /// Resource Crc
    /// </summary>
    private UInt32 resourceCrc;

    /// <summary>
    /// Module CRC
    /// </summary>
    private UInt32 moduleCrc;

    /// <summary>
    /// Module Size
    /// </summary>
    private UInt32 moduleSize;

    /// <summary>
    /// Compile Date
    /// </summary>
    private UInt32 compileDate;

    /// <summary>
    /// Compile Version
    /// </summary>
    private UInt32 compileVersion;

    /// <summary>
    /// userVersion Value
    /// </summary>
    private UInt32 userVersion;

    /// <summary>
    /// Is Modified Flag
    /// </summary>
    private bool isModified;

    /// <summary>
    /// Code Type
    /// </summary>
    private byte codeType;

    /// <summary>
    /// Resource Mode
    /// </summary>
    private IsaResourceMode resourceMode;

    /// <summary>
    /// Resource Name
    /// </summary>
    private string  resourceName;

    #endregion Optional Variables Declarations

    #region Properties
    /// <summary>
    /// Resource Number Value Property
    /// </summary>
    public UInt16 ResourceNumber
    {
      get { return resourceNumber; }
    }

    /// <summary>
    /// Resource Rdcc Value Property
    /// </summary>
    public UInt32 ResourceRdcc
    {
      get { return resourceRdcc; }
    }

    /// <summary>
    /// Resource CRC Value Property
    /// </summary>
    public UInt32 ResourceCrc
    {
      get { return resourceCrc; }
    }

    /// <summary>
    /// Module CRC Value Property
    /// </summary>
    public UInt32 ModuleCrc
    {
      get { return moduleCrc; }
    }

    /// <summary>
    /// Module Size Value Property
    /// </summary>
    public UInt32 ModuleSize
    {
      get { return moduleSize; }
    }

    /// <summary>
    /// Compile Date Value Property
    /// </summary>
    public UInt32 CompileDate
    {
      get { return compileDate; }
    }

    /// <summary>
    /// Compile Version Value Property
    /// </summary>
    public UInt32 CompileVersion
    {
      get { return compileVersion; }
    }

    /// <summary>
    /// User Version Value Property
    /// </summary>
    public UInt32 UserVersion
    {
      get { return userVersion; }
    }

    /// <summary>
    /// IsModified Value Property
    /// </summary>
    public bool IsModified
    {
      get { return isModified; }
    }

    /// <summary>
    /// Code Type Value Property
    /// </summary>
    public byte CodeType
    {
      get { return codeType; }
    }

    /// <summary>
    /// Resource Mode Value Property
    /// </summary>
    public IsaResourceMode ResourceMode
    {
      get { return resourceMode; }
    }

    /// <summary>
    /// Resource Name Value Property
    /// </summary>
    public string ResourceName
    {
      get { return resourceName; }
    }
    #endregion Properties
    
    #region Constructors
    /// <summary>
    /// ISA_CMD_RESOURCE_GET_POU_INFO_ANSWER default constructor
    /// </summary>
    public RsiResourceGetPouInfo()
    {
      // Fixed request size for the question: return check byte, 16-bit resource number, 32-bit POU
      // number, plus framing from the base class.
      requestCode = ISA_RQ_RESPOU_INFOGET;
      requestSize = 28;
      reservedByte = 0;
      resourceRdcc = 0;
      resourceCrc = 0;
      moduleCrc = 0;
      moduleSize = 0;
      compileDate = 0;
      compileVersion = 0;
      userVersion = 0;
      isModified = false;
      // TIC is the default because the answer's code type field is optional.
      codeType = ISA_RESCODETYPE_TIC; // Because of optional use, we set it Native
      resourceMode = IsaResourceMode.IsaResModeNoResource;
      resourceName = "";
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    ///  Send the ISA_CMD_RESOURCE_GET_POU_INFO to the CMG32
    ///  This message is tagged with Branch Code #0.
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="destResNumber"></param>
    /// <param name="thePouNumber"></param>
    /// <param name="rsiChannel"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    
    //    SendResourceGetPouInfo

    //    This method sends the ISA_CMD_RESOURCE_GET_POU_INFO message to the application CMG32 
    //    Then it waits for the IsaRsqResourceGetPouInfoAnswer  response.
    //    The method builds the message according to the RSiprotocol Specifications.
    //  
    // Return code : true : success false : error
    // Return code in rsiStatus= datamember inherited from RsiMessageProc
    //---------------------------------------------------------------------------------
    public bool SendResourceGetPouInfo(Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt32 thePouNumber, UInt16 rsiChannel)
    {
      try
      {
        bool rc = true;
        // All answer fields are reset before each send, so values from an earlier answer never
        // remain if the new answer omits them.
        resourceRdcc = 0;
        resourceCrc = 0;
        moduleCrc = 0;
        moduleSize = 0;
        compileDate = 0;
        compileVersion = 0;
        userVersion = 0;
        isModified = false;
        codeType = ISA_RESCODETYPE_TIC;
        resourceMode = IsaResourceMode.IsaResModeNoResource;
        resourceName = "";

        resourceNumber = destResNumber;
        pouNumber = thePouNumber;

        // destResNumber is passed both in the body and to SendMessage for routing.
        rc = SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
	      rsiStatus = RsiError.Rsi_Err_TimeOut;

        OpcForm.OPCLog.Error("SendResourceGetPouInfo : Timeout ", theIoException);
	      throw;
      }
      catch (System.Exception theException)
      {
	      rsiStatus = RsiError.Rsi_Err_SystemException;

        OpcForm.OPCLog.Error("SendResourceGetPouInfo : Exception ", theException);
        throw;
      }
      finally
      {
        // Disposed after every call; the read properties stay readable because they are plain
        // fields.
        Dispose();
      }
    }

    #endregion Public Methods

    #region Public Overrides Methods

    /// <summary>
    /// Body order is retCheck byte, resource number (16 bits), POU number (32 bits); the answer is
    /// parsed by ReadBodyFromNet.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // Write Ret Check value
      bw.Write((byte)retCheck);

      // Write Resource Number
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt16(resourceNumber);
      }
      else
      {
        bw.Write(resourceNumber);
      }

      // Write Pou Number Value
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt32(pouNumber);
      }
      else
      {
        bw.Write(pouNumber);
      }
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
      // Read resourceNumber
      if (BitConverter.IsLittleEndian)
      {
        // Answer fields are read in fixed wire order, and any change here shifts every field after
        // it.
        resourceNumber = br.ReadLittleEndianUInt16();
      }
      else
      {
        resourceNumber = br.ReadUInt16();
      }

      // Four reserved alignment bytes are consumed and discarded; reservedByte ends up holding
      // only the last one.
      reservedByte = br.ReadByte();
      reservedByte = br.ReadByte();
      reservedByte = br.ReadByte();
      reservedByte = br.ReadByte();

      // Read Resource Rdcc value
      if (BitConverter.IsLittleEndian)
      {
        resourceRdcc = br.ReadLittleEndianUInt32();
      }
      else
      {
        resourceRdcc = br.ReadUInt32();
      }

      // Read Resource Crc value
      if (BitConverter.IsLittleEndian)
      {
        resourceCrc = br.ReadLittleEndianUInt32();
      }
      else
      {
        resourceCrc = br.ReadUInt32();
      }

      // Read Module Crc value
      if (BitConverter.IsLittleEndian)
      {
        moduleCrc = br.ReadLittleEndianUInt32();
      }
      else
      {
        moduleCrc = br.ReadUInt32();
      }

      // Read Module Size value
      if (BitConverter.IsLittleEndian)
      {
        moduleSize = br.ReadLittleEndianUInt32();
      }
      else
      {
        moduleSize = br.ReadUInt32();
      }

      // Read Compile Date value
      if (BitConverter.IsLittleEndian)
      {
        compileDate = br.ReadLittleEndianUInt32();
      }
      else
      {
        compileDate = br.ReadUInt32();
      }

      // Read Compile Version value
      if (BitConverter.IsLittleEndian)
      {
        compileVersion = br.ReadLittleEndianUInt32();
      }
      else
      {
        compileVersion = br.ReadUInt32();
      }

      // Read User Version value
      if (BitConverter.IsLittleEndian)
      {
        userVersion = br.ReadLittleEndianUInt32();
      }
      else
      {
        userVersion = br.ReadUInt32();
      }

      // Read Isa Modified Flag
      isModified = br.ReadBoolean();

      // Read Code Type Flag
      codeType = br.ReadByte();

      // Read Resource Mode Value
      resourceMode = (IsaResourceMode)br.ReadSByte();

      // Read Resource Name
      resNameLength = br.ReadByte();
      // The name is length-prefixed by one byte, so it is at most 255 characters; a length of 0
      // gives an empty name.
      char[] tab = new char[resNameLength];
      // Characters are read from brMS, not from br, so this read depends on the base class's
      // reader being positioned after the fields read above.
      tab = brMS.ReadChars(tab.Length);

      // To align the message
      br.ReadByte();

      // The byte after the name is consumed first, so the next message starts aligned.
      string s = new string(tab);
      resourceName = s;
    }
    #endregion Public Overrides Methods
  }
}
