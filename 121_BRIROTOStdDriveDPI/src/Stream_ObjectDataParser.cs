/*
 * Holds data parsed from device description streams and decodes a few packed text formats.
 * Semicolon-separated records are split for table statistics and extended parameter data.
 * Fixed-width hexadecimal strings are cut at character offsets for process display instances and
 * the device definition. SDeviceDefinition also adjusts the brand and object class for certain
 * device families, and its getID turns the parsed fields into a DPI or DSI identity or an error
 * result. Most other classes here only carry fields that other code fills.
 */
using System.Collections.Generic;
using System.Globalization;

namespace BRIROTO.StdDrive.DPI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security;
    using System.Security.AccessControl;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using BRIROTO.StdDrive.DPI.Parameters;
    using BRIROTO.BasicObjects;

    /// <summary>
    /// Stores version and date values as plain strings, with no parsing or checking here.
    /// </summary>
    public class StorageVersionInfo
    {
        public int StorageVersion { get; set; }

        public String FileVersion { get; set; }

        public String Date { get; set; }

        public String Time { get; set; }        
    }


	public class Stream_SchemaLevel
	{
        public SDeviceDefinition DeviceDefinition { get; set; }

        public string DeviceText { get; set; }

        public string DeviceConfigText { get; set; }

        public string DeviceCustomizationText { get; set; }

        public List<String> InstanceText { get; set; }

        public DpiProductSupportOptions ProductSupportBits { get; set; }

        public List<byte> PortList { get; set; }

        public DpiProductExtendedSupportOptions ExtendedSupportBits { get; set; }

        public SortedDictionary<int, String> AccessLevels { get; set; }

        public int SI_DriverCode { get; set; }

        public uint AuxSupportBits { get; set; }
	}

	public class Stream_FormulaData
	{
	}

	public class Stream_BaseParameterData
	{
        public SortedDictionary<int, SParameter> ParameterData;

        /// <summary>
        /// Expects "number;zeroText;descriptor;selectionList". For example, "25;@;3;list" gives
        /// parameter 25 empty zero text and descriptor 3. Empty fields are dropped, so "1;;2;3"
        /// leaves three parts and returns false. A non-numeric first field makes int.Parse throw
        /// instead of returning false.
        /// </summary>
        public Boolean SetExtendedParameterData(String extendedData)
        {
            if (String.IsNullOrEmpty(extendedData))
                return false;

            String[] parts = extendedData.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length < 4)
                return false;

            int parmNumber = int.Parse(parts[0]);
            SParameter parm;

            // Only parameters already in ParameterData are updated; an unknown number returns
            // false. ParameterData must be set before this is called.
            if (!ParameterData.TryGetValue(parmNumber, out parm))
                return false;

            // The split removes empty fields, so "@" is the only way to carry empty text in this
            // position.
            parm.strIndirectZeroText = (parts[1] == "@") ? String.Empty : parts[1];
            parm.ParameterExtendedDescriptor = (DpiParameterExtendedDescriptor)UInt32.Parse(parts[2]);
            parm.SetParamSelectionList(parts[3]);

            return true;
        }
	}

	public class Stream_DataTableStatistics
	{
        public String strRawData;     

        public int nBaseParameters;          
        public int nPortAParameters;
        public int nPortBParameters;
        public int nTotalParameters;
        public int nTotalSinks;
        public int nLastParameterNumber;        

        /// <summary>
        /// The first six fields are, in order: base, port A and port B parameter counts, total
        /// parameters, total sinks and the last parameter number.
        /// </summary>
        public Stream_DataTableStatistics(String strDataTableStatistics)
        {
            strRawData = strDataTableStatistics;

            var parts = strDataTableStatistics.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length > 0)
            {
                // Pads the array to six entries with nulls. int.TryParse gives 0 for those, so
                // "10;4;0" sets base 10, port A 4, and every other field 0. An empty string leaves
                // all fields at 0.
                Array.Resize(ref parts, Math.Max(parts.Length, 6));
                int.TryParse(parts[0], out nBaseParameters);
                int.TryParse(parts[1], out nPortAParameters);
                int.TryParse(parts[2], out nPortBParameters);
                int.TryParse(parts[3], out nTotalParameters);
                int.TryParse(parts[4], out nTotalSinks);
                int.TryParse(parts[5], out nLastParameterNumber);
            }
        }
    }

	public class Stream_FileGroupElementData
	{
        public int nNumberOfFiles;        
        public Dictionary<int, SFileInfo> FileData;
	}

	public class Stream_ProductCodeList
	{
        public List<byte> ProductCodeList;
	}

	public class Stream_DefaultLinks
	{
        public Dictionary<int, int> DefaultLinks;
	}

	public class SRatingTableData
	{
        public int nRatingOptionBitMask;
        public byte[] bRatingTableFile;

        // globals used by the Advanced Rating Table
        public int nRatingCode;
        public int nRatingOptions;
	}

	public class Stream_ConfigObjectData
	{
        public int nNumFixedBlocks;        
        public String sFixedConfigBlocks;
        public UInt32 nDescriptor;
        public uint nVirtualofDualDescriptor;
        public byte[] bFixedConfigBlocks;
		/// <summary>
		/// Starts with zero counts and descriptors, an empty block string and no byte array.
		/// </summary>
		public Stream_ConfigObjectData()
		{
		    this.nDescriptor = 0;
		    this.nVirtualofDualDescriptor = 0;
		    this.nNumFixedBlocks = 0;
		    this.sFixedConfigBlocks = string.Empty;
		    this.bFixedConfigBlocks = null;
		}
	}

	public class Stream_CompatibleDriversData
	{
        public RequiredVirtualDevices requiredVirtualDevices;
        public SortedDictionary<int,List<SDriverInfo>> compatibleDrivers;
	}

	public class Stream_TypeSpecificSelectionLists
	{
        public Dictionary<DpiIndirectTypeSpecificInstances, SSelectionList> selectionLists;
	}

	public class Stream_ProcessDisplayData
	{
        public int nScaleLimit;
        public int nNumberOfInstances;
        public Dictionary<int, SProcessDisplayInstance> processDisplayInstances;
	}

    public class SProcessDisplayInstance
    {
        public int nInstanceNumber;
        public int nParameterNumber;
        public int nScaleFactor;
        public String strCustomText;
        public String strRawData;

        /// <summary>
        /// Input shorter than 24 characters gives all zeros and empty strings, and strRawData is
        /// empty too. Otherwise, characters 0–3 are skipped, and three 4-digit hex fields are read
        /// at offsets 4, 8 and 12. For example, "000A" at offset 4 gives instance 10. Eight
        /// characters of text follow at offset 16, and anything after character 24 is kept only in
        /// strRawData.
        /// </summary>
        public SProcessDisplayInstance(String strProcessDispInst)
        {
            if (strProcessDispInst.Length < 24)
            {
                nInstanceNumber = 0;
                nParameterNumber = 0;
                nScaleFactor = 0;
                strCustomText = String.Empty;
                strRawData = String.Empty;
            }
            else
            {
                strRawData = strProcessDispInst;
                nInstanceNumber = Int32.Parse(strProcessDispInst.Substring(4,4), NumberStyles.HexNumber);
                nParameterNumber = Int32.Parse(strProcessDispInst.Substring(8,4), NumberStyles.HexNumber);
                nScaleFactor = Int32.Parse(strProcessDispInst.Substring(12,4), NumberStyles.HexNumber);
                strCustomText = strProcessDispInst.Substring(16,8);
            }
        }
    }

	public class SDeviceDefinition
	{
        /// <summary>
        /// Filled by casting the hex field at offset 4, so a value not listed here is still stored
        /// as that number.
        /// </summary>
        public enum ObjectClasses
        {
            IllegalFormat = -1,
            DPI,
            ScanPort,
            Serial95,
            Stromberg,
            BothDpiScanport,
            DSI,
            MDI,
            Unknown = 100
        }

        public String strDeviceDefinition;
        public UInt16 usStructureVersion;
        public ObjectClasses usObjectClassSupport;
        public UInt16 usDeviceFamilyCode;
        public UInt16 usLanguageSelected;
        public UInt16 usDeviceConfigCode;
        public RaStdDrvBrandCode usBrandCode;
        public UInt16 usCustomizationCode;
        public UInt16 usCustomizationRevision;
        public UInt16 usDeviceCharacterSet;
        public UInt16 usProductSeries;
        public UInt16 usProductFWRevision;
        public char[] cPortAType;
        public char[] cPortBType;
        public UInt16 usSupportedInstances;
        public List<UInt16> usInstanceRevision;
        public List<UInt16> usInstanceSeries;
        public List<UInt16> usFlashInstancePointer;
        public Int32 nActiveRatingCode;
        public Int32 nActiveRatingOptions;

        /// <summary>
        /// This property and the three below compare only usDeviceFamilyCode against a single
        /// family constant.
        /// </summary>
        public Boolean IsSlaveDevice
        {
            get
            {
                if (usDeviceFamilyCode == DpiDriveFamily.PFMXSlave)
                    return true;
                else
                    return false;
            }
        }

        public Boolean IsHIM
        {
            get
            {
                if (usDeviceFamilyCode == DpiDriveFamily.HandHeldInterface)
                    return true;
                else
                    return false;
            }
        }

        public Boolean IsCommModule
        {
            get
            {
                if (usDeviceFamilyCode == DpiDriveFamily.CommModule)
                    return true;
                else
                    return false;
            }
        }

        public Boolean IsRhinoOption
        {
            get
            {
                if (usDeviceFamilyCode == DpiDriveFamily.RhinoOption)
                    return true;
                else
                    return false;
            }
        }

		/// <summary>
		/// The layout is eleven 4-digit hex fields at offsets 0–43, two port type pairs at 44–47,
		/// the instance count at 48, then one revision per instance from offset 52. Any non-hex
		/// field throws, as does a string too short for the parsed layout.
		/// </summary>
		public SDeviceDefinition(String strDeviceDef)
		{
            this.usInstanceRevision = new List<UInt16>();
            this.usInstanceSeries = new List<UInt16>();
            this.usFlashInstancePointer = new List<UInt16>();

            strDeviceDefinition = strDeviceDef;
            usStructureVersion = UInt16.Parse(strDeviceDef.Substring(0,4), NumberStyles.HexNumber);
            usObjectClassSupport = (ObjectClasses)UInt16.Parse(strDeviceDef.Substring(4,4), NumberStyles.HexNumber);
            usDeviceFamilyCode = UInt16.Parse(strDeviceDef.Substring(8,4), NumberStyles.HexNumber);
            usLanguageSelected = UInt16.Parse(strDeviceDef.Substring(12,4), NumberStyles.HexNumber);
            usDeviceConfigCode = UInt16.Parse(strDeviceDef.Substring(16,4), NumberStyles.HexNumber);
            usBrandCode = (RaStdDrvBrandCode)UInt16.Parse(strDeviceDef.Substring(20,4), NumberStyles.HexNumber);
            usCustomizationCode = UInt16.Parse(strDeviceDef.Substring(24,4), NumberStyles.HexNumber);
            usCustomizationRevision = UInt16.Parse(strDeviceDef.Substring(28,4), NumberStyles.HexNumber);
            usDeviceCharacterSet = UInt16.Parse(strDeviceDef.Substring(32,4), NumberStyles.HexNumber);
            usProductSeries = UInt16.Parse(strDeviceDef.Substring(36,4), NumberStyles.HexNumber);
            usProductFWRevision = UInt16.Parse(strDeviceDef.Substring(40,4), NumberStyles.HexNumber);
            this.cPortAType = new char[3];
            this.cPortAType[0] = strDeviceDef[44];
            this.cPortAType[1] = strDeviceDef[45];
            // Each port type is stored as two characters followed by a '\0' terminator.
            this.cPortAType[2] = '\0';
            this.cPortBType = new char[3];
            this.cPortBType[0] = strDeviceDef[46];
            this.cPortBType[1] = strDeviceDef[47];
            this.cPortBType[2] = '\0';
            usSupportedInstances = UInt16.Parse(strDeviceDef.Substring(48,4), NumberStyles.HexNumber);

            // With 2 instances, revisions occupy offsets 52–59 and the index ends at 60.
            int nCharIndex = 52;

            for (int i = 0; i < usSupportedInstances; i++)
            {
                this.usInstanceRevision.Add(UInt16.Parse(strDeviceDef.Substring(nCharIndex, 4), NumberStyles.HexNumber));
                nCharIndex += 4;
            }

            // Hardcode hack for PowerFlex 70 Option and Adaper due to issue where Revision_Type = Dual in EDS
            switch (usDeviceFamilyCode)
            {
                // For these families the brand is forced to Fenlevio and the customization fields
                // are zeroed, whatever the string says. The checks below then see the forced
                // brand.
                case DpiDriveFamily.RhinoOption:
                case DpiDriveFamily.CommModule:
                case DpiDriveFamily.CommModule80Series:
                case DpiDriveFamily.CdedModule:
                    usBrandCode = RaStdDrvBrandCode.Fenlevio;
                    usCustomizationCode = 0;
                    usCustomizationRevision = 0;
                    break;
            }

            // The HIM check runs last, so it can turn back a DSI class to DPI when the config code
            // is below 128.
            if (RaStdDrvBrandCode.Fenlevio == usBrandCode)
            {
                if ((usDeviceFamilyCode == DpiDriveFamily.CentrifugalPump) ||
                    (usDeviceFamilyCode == DpiDriveFamily.CentrifugalFan))
                {
                    usObjectClassSupport = ObjectClasses.DSI;
                }

                if (usDeviceFamilyCode == DpiDriveFamily.CommModule)
                {
                    if ((usDeviceConfigCode == SlaveModuleType.NativeDSI20) ||
                        (usDeviceConfigCode == SlaveModuleType.NativeDSI21) ||
                        (usDeviceConfigCode == SlaveModuleType.NativeDSI22))
                    {
                        usObjectClassSupport = ObjectClasses.DSI;
                    }
                }

                if ((usObjectClassSupport == ObjectClasses.DSI) &&
                    (usDeviceFamilyCode == DpiDriveFamily.HandHeldInterface) &&
                    (usDeviceConfigCode < 128))
                {
                    usObjectClassSupport = ObjectClasses.DPI;
                }
            }

            // Any class other than DPI stops here, leaving the series list empty and both rating
            // fields at 0.
            if (ObjectClasses.DPI != usObjectClassSupport)
                return;

			for (int i = 0; i < usSupportedInstances; i++)
			{
				this.usInstanceSeries.Add(UInt16.Parse(strDeviceDef.Substring(nCharIndex, 4), NumberStyles.HexNumber));
				nCharIndex += 4;
			}

            // Skips another four characters per instance without storing them, so
            // usFlashInstancePointer stays empty. With 2 instances, series occupy 60–67, offsets
            // 68–75 are skipped, and the rating code starts at 76.
            nCharIndex += (4 * usSupportedInstances);

            // Only structure version 2 carries the rating code and options, each as 8 hex digits.
            if (usStructureVersion == 2)
            {
                nActiveRatingCode = Int32.Parse(strDeviceDef.Substring(nCharIndex, 8), NumberStyles.HexNumber);
                nCharIndex += 8;
                nActiveRatingOptions = Int32.Parse(strDeviceDef.Substring(nCharIndex, 8), NumberStyles.HexNumber);
            }
		}

        /// <summary>
        /// Firmware revision 0x0305 becomes Version(5, 3): the low byte is the major number and the
        /// high byte the minor. The DPI branch also splits the customization revision this way.
        /// ScanPort and Serial95 get error results with a suffix, and all other classes get the
        /// plain unknown-device error.
        /// </summary>
        public ResponseMessage<RaStdDriveId> getID()
        {

            if (usObjectClassSupport == ObjectClasses.DSI)
            {
                return new ResponseMessage<RaStdDriveId>(new DsiId(
                    new Version(usProductFWRevision & 0xFF, (usProductFWRevision & 0xFF00) >> 8), 
                    usBrandCode, 
                    usDeviceFamilyCode, 
                    usDeviceConfigCode),
                    DateTime.UtcNow);
            }
            else if (usObjectClassSupport == ObjectClasses.DPI)
            {
                return new ResponseMessage<RaStdDriveId>(new DpiId(
                    new Version(usProductFWRevision & 0xFF, (usProductFWRevision & 0xFF00) >> 8),
                    usBrandCode,
                    usDeviceFamilyCode,
                    usDeviceConfigCode,
                    usCustomizationCode,
                    new Version(usCustomizationRevision & 0xFF, (usCustomizationRevision & 0xFF00) >> 8)),
                    DateTime.UtcNow);
            }
            else if (usObjectClassSupport == ObjectClasses.ScanPort)
            {
                return new ResponseMessage<RaStdDriveId>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnkDevice + " (SCANport)", string.Empty)));
            }
            else if (usObjectClassSupport == ObjectClasses.Serial95)
            {
                return new ResponseMessage<RaStdDriveId>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnkDevice + " (SCANport - Serial95)", string.Empty)));
            }
            else
            {
                return new ResponseMessage<RaStdDriveId>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnkDevice, string.Empty)));    
            }
        }
	}
}
