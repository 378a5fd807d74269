/*
 * Reads the per-port sections of a DDB file held in an MFC compound storage and turns them into
 * DPI data structures. Each loader opens a named stream, and for process display data a nested
 * storage, with exclusive read access. It wraps the stream in a Unicode BinaryReader and parses
 * the semicolon-delimited BSTR records in a fixed order. Most loaders check the storage version
 * that LoadStorageVersionData reads and return empty defaults for older files; an open or parse
 * failure is logged and returns null. Enumerated parameters read their enum text from the same
 * reader right after each parameter record, and the extended loader fills in data that the base
 * parameter loader has already produced. CreateNode parses the top port, chooses the DSI or DPI
 * translator by ID type, creates the node and uploads its configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI.Node;
using log4net;
using ElnoVan;
using FileInfo = BRIROTO.StdDrive.DPI.SFileInfo;
using GroupInfo = BRIROTO.StdDrive.DPI.SGroupInfo;
using BRIROTO.DataModel.UseComm;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.StdDriveConnections
{
	/// <summary>
	/// DDB File
	/// </summary>
	public partial class DdbFileConnection : FileConnection, IDdbFileConnection, IStdDrvConnection
	{
		#region Private Methods

        /// <summary>
        /// Load Process Data from stream
        /// MUST be STA Thread
        /// </summary>
        /// <param name="portStorage">ElnoVan.MfcStorage</param>
        /// <param name="nStorageVersion">int</param>
        /// <returns>Stream_ProcessDisplayData</returns>
        BRIROTO.StdDrive.DPI.Stream_ProcessDisplayData LoadProcessDisplayData(ElnoVan.MfcStorage portStorage, int nStorageVersion)
        {
            // The fields are zeroed first so that files older than version 7 get an empty result
            // with no instance dictionary.
            BRIROTO.StdDrive.DPI.Stream_ProcessDisplayData processDisplayData = new BRIROTO.StdDrive.DPI.Stream_ProcessDisplayData();
            processDisplayData.nNumberOfInstances = 0;
            processDisplayData.nScaleLimit = 0;
            processDisplayData.processDisplayInstances = null;

            const string kZeroName = "ProcessDisplayData";

            // not in a version below 7
            if (nStorageVersion < 7)
            {
                return processDisplayData;
            }

            try
            {
                // Process display data sits one level deeper than the other sections: a
                // sub-storage and a stream inside it that share the same name.
                using (var myStorage = portStorage.OpenStorage(
                    kZeroName,
                    MfcStorageFlags.STGM_READ |
                    MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
                {
                    if (null == myStorage)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Storage for: {1}", kZeroName, this.ConnectionPath));
                        }
                        // A missing sub-storage returns the zeroed default, while a missing stream
                        // inside it returns null, so callers see these two cases differently.
                        return processDisplayData;
                    }

                    using (var myStream = myStorage.OpenStream(
                        kZeroName,
                        MfcStorageFlags.STGM_READ |
                        MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
                    {
                        if (null == myStream)
                        {
                            if (logger.IsErrorEnabled)
                            {
                                logger.Error(string.Format("Could not open {0} Stream for: {1}", kZeroName, this.ConnectionPath));
                            }
                            return null;
                        }

                        // Every loader reads the same way: each record is a BSTR, which is why the
                        // reader uses Unicode.
                        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);

                        //
                        // dump the header info
                        //
                        MfcSerializeHelpers.ReadBstr(myReader);     //There was a string here previously. Note in dump
                        // The three header strings are read only to move the reader forward,
                        // because the scale limit and the instance count follow them.
                        MfcSerializeHelpers.ReadBstr(myReader);     //2;PD;^
                        MfcSerializeHelpers.ReadBstr(myReader);     //Time stamp

                        // int.Parse throws on text that is not a number; the catch below turns
                        // that into a logged null.
                        processDisplayData.nScaleLimit = int.Parse(MfcSerializeHelpers.ReadBstr(myReader));
                        processDisplayData.nNumberOfInstances = int.Parse(MfcSerializeHelpers.ReadBstr(myReader));

                        // load instanes
                        Dictionary<int, SProcessDisplayInstance> m_instances = new Dictionary<int, SProcessDisplayInstance>();
                        // Instances are keyed from 1 to the count, in stream order; a count of
                        // zero or less leaves the dictionary empty but not null.
                        for (int i = 1; i <= processDisplayData.nNumberOfInstances; i++)
                        {
                            m_instances.Add(i, new SProcessDisplayInstance(MfcSerializeHelpers.ReadBstr(myReader)));
                        }

                        processDisplayData.processDisplayInstances = m_instances;
                    }
                }
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
                }
                return null;
            }
            return processDisplayData;
        }

        /// <summary>
        /// Load DeviceLogix Data from stream
        /// MUST be STA Thread
        /// </summary>
        private BRIROTO.StdDrive.DPI.SDlxData LoadDlxData(ElnoVan.MfcStorage portStorage, int nStorageVersion)
		{
			// Only the capabilities fields are ever filled here; the help size and help data keep
			// the 0 and null set below for every storage version.
			BRIROTO.StdDrive.DPI.SDlxData dlxData = new BRIROTO.StdDrive.DPI.SDlxData();
			dlxData.nDlxCapabilitiesSize = 0;
			dlxData.nDlxHlpSize = 0;
			dlxData.dlxCapabilities = null;
			dlxData.dlxHlpData = null;

			const string kZeroName = "DeviceLogixCapabilites";

			// not in a version below 8
			if (nStorageVersion < 8)
			{
				// Files older than storage version 8 have no DeviceLogix stream, so the zeroed
				// struct is returned rather than null.
				return dlxData;
			}

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        if (null == myStream)
			        {
			            if (logger.IsErrorEnabled)
			            {
			                logger.Error(string.Format("Could not open {0} Stream for: {1}", kZeroName, this.ConnectionPath));
			            }
			            return null;
			        }

			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);

			        //
			        // read the stuff in
			        //

			        dlxData.nDlxCapabilitiesSize = int.Parse(MfcSerializeHelpers.ReadBstr(myReader));
			        // The size is stored as it was read and is not compared with the length of the
			        // byte array that follows.
			        dlxData.dlxCapabilities = MfcSerializeHelpers.ReadBstrAsByteArray(myReader);
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
				}
				return null;
			}
			return dlxData;
		}

		/// <summary>
		/// Load Port Manufacturing Data from stream
        /// MUST be STA Thread
        /// </summary>
		private BRIROTO.StdDrive.DPI.Stream_MfgData LoadPortMfgData(ElnoVan.MfcStorage portStorage, int nStorageVersion)
		{
			// Manufacturing data only exists from storage version 3; older files get serial number
			// and date both set to 0.
			BRIROTO.StdDrive.DPI.Stream_MfgData streamMfgData = new BRIROTO.StdDrive.DPI.Stream_MfgData();

			// not in a version below 3
			if (nStorageVersion < 3)
			{
				streamMfgData.lDateOfManufacture = 0;
				streamMfgData.lSerialNumber = 0;
				return streamMfgData;
			}

			const string kZeroName = "MfgData";

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        if (null == myStream)
			        {
			            if (logger.IsErrorEnabled)
			            {
			                logger.Error(string.Format("Could not open {0} Stream for: {1}", kZeroName, this.ConnectionPath));
			            }
			            return null;
			        }

			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);
			        // The serial number comes before the date in the stream, so swapping these two
			        // reads would swap the values.
			        streamMfgData.lSerialNumber = int.Parse(MfcSerializeHelpers.ReadBstr(myReader));
			        streamMfgData.lDateOfManufacture = int.Parse(MfcSerializeHelpers.ReadBstr(myReader));
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
				}
				return null;
			}
			return streamMfgData;
		}

		/// <summary>
		/// Load Port Data Table Statistics from stream
        /// MUST be STA Thread
        /// </summary>
		public BRIROTO.StdDrive.DPI.Stream_DataTableStatistics LoadPortDataTableStatistics(ElnoVan.MfcStorage portStorage, PortType portType, int nStorageVersion)
		{
			BRIROTO.StdDrive.DPI.Stream_DataTableStatistics streamDataTableStatistics = null;

			// The stream name depends on the port type: Virtual and Diagnostic ports have their
			// own streams, and every other type uses the default name.
			string kZeroName = "DataTableStatistics";
			if (portType == PortType.Virtual)
			{
				kZeroName = "VirtualDataTableStatistics";
			}
			if (portType == PortType.Diagnostic)
			{
				// not in a version below 2
				if (nStorageVersion < 2)
				{
					// Diagnostic statistics only exist from storage version 2, so older files get
					// a statistics object built from six zero fields instead of a read.
					return new BRIROTO.StdDrive.DPI.Stream_DataTableStatistics("0;0;0;0;0;0");
				}

				kZeroName = "DiagnosticTableStatistics";
			}

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        if (null == myStream)
			        {
			            if (logger.IsErrorEnabled)
			            {
			                logger.Error(string.Format("Could not open {0} Stream for: {1}", kZeroName, this.ConnectionPath));
			            }
			            return null;
			        }

			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);
			        // The first 28 characters of the record are skipped and only the rest is
			        // parsed; a shorter record makes Substring throw, and the catch returns null.
			        string s = MfcSerializeHelpers.ReadBstr(myReader).Substring(28);
			        streamDataTableStatistics = new BRIROTO.StdDrive.DPI.Stream_DataTableStatistics(s);
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
				}
				return null;
			}
			return streamDataTableStatistics;
		}

		/// <summary>
		/// Load Port Base Parameter Data from stream
        /// MUST be STA Thread
        /// </summary>
		public BRIROTO.StdDrive.DPI.Stream_BaseParameterData LoadPortBaseParameterData(ElnoVan.MfcStorage portStorage, int nParameters, PortType portType, int nStorageVersion)
		{
			BRIROTO.StdDrive.DPI.Stream_BaseParameterData baseParameterData = null;

			// Stream names are chosen the same way as in LoadPortDataTableStatistics, except that
			// diagnostic items are read from their own item stream.
			string kZeroName = "BaseParameterData";
			if (portType == PortType.Virtual)
			{
				kZeroName = "VirtualBaseParameterData";
			}
			if (portType == PortType.Diagnostic)
			{
				// not in a version below 2
				if (nStorageVersion < 2)
				{
					// Old diagnostic files return an empty sorted dictionary rather than null, so
					// callers can still iterate it.
					var myData = new BRIROTO.StdDrive.DPI.Stream_BaseParameterData();
					myData.ParameterData = new SortedDictionary<int, SParameter>();
					return myData;
				}

				kZeroName = "DiagnosticItemData";
			}

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        if (null == myStream)
			        {
			            if (logger.IsErrorEnabled)
			            {
			                logger.Error(string.Format("Could not open {0} Stream for: {1}", kZeroName, this.ConnectionPath));
			            }
			            return null;
			        }

			        // A SortedDictionary keeps parameters ordered by number whatever their order
			        // in the stream; a repeated number makes Add throw, which ends in a logged
			        // null.
			        SortedDictionary<int, SParameter> parameterData = new SortedDictionary<int, SParameter>();
			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);

			        string parameterString;
			        SParameter sParameter;
			        // Exactly nParameters records are read. For an enumerated parameter the enum
			        // string comes straight after its record, so the enum read has to happen
			        // inside this loop, before the next parameter is read.
			        for (int i = 1; i <= nParameters; i++)
			        {
			            parameterString = MfcSerializeHelpers.ReadBstr(myReader);
			            sParameter = new SParameter(parameterString);

			            //
			            // Get Enum data
			            //
			            if (sParameter.IsEnumerated)
			            {
			                sParameter.EnumData = this.LoadParameterEnumData(myReader, sParameter);
			                if (null == sParameter.EnumData)
			                {
			                    if (logger.IsErrorEnabled)
			                    {
			                        logger.Error(string.Format("Could not Get enum data for {0}, number {2} for: {1}", kZeroName, this.ConnectionPath, i));
			                    }
			                    // If one enum fails to parse, the whole parameter load fails and
			                    // nothing partial is returned.
			                    return null;
			                }
			            }

			            // The key is the number parsed from the record, not the loop counter i,
			            // which is used only in the log message.
			            parameterData.Add(sParameter.nParameterNumber, sParameter);
			        }

			        baseParameterData = new BRIROTO.StdDrive.DPI.Stream_BaseParameterData();
			        baseParameterData.ParameterData = parameterData;
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
				}
				return null;
			}
			return baseParameterData;
		}

		/// <summary>
		/// Load Port Extended Parameter Data from stream
        /// MUST be STA Thread
        /// </summary>
		private BRIROTO.StdDrive.DPI.Stream_BaseParameterData LoadExtendedParameterData(ElnoVan.MfcStorage portStorage, int nParameters, PortType portType, BRIROTO.StdDrive.DPI.Stream_BaseParameterData baseParameterData)
		{
			// The extended stream is picked by port type in the same way, but diagnostic ports
			// have no storage-version check here.
			string kZeroName = "ExtendedBaseParamData";
			if (portType == PortType.Virtual)
			{
				kZeroName = "ExtendedBaseVirtualParamData";
			}
			if (portType == PortType.Diagnostic)
			{
				kZeroName = "ExtendedBaseItemData";
			}

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        // A missing extended stream is not an error; the base data comes back
			        // unchanged.
			        if (null == myStream)
			        {
			            // Don't care if there is no Extended Data Stream
			            return baseParameterData;
			        }

			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);

			        // Extended records are matched to base parameters by SetExtendedParameterData,
			        // one record per base parameter, so the base data must already hold
			        // nParameters entries. A null baseParameterData throws here and the catch
			        // returns null.
			        for (int i = 1; i <= nParameters; i++)
			        {
			            if (!baseParameterData.SetExtendedParameterData(MfcSerializeHelpers.ReadBstr(myReader)))
			            {
			                if (logger.IsErrorEnabled)
			                {
			                    logger.Error(string.Format("Could not get Extended Parameter data for {0}, number {2} for: {1}", kZeroName, this.ConnectionPath, i));
			                }
			                // Returning null here throws away the base data the caller passed in,
			                // not just the extended part.
			                return null;
			            }
			        }
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading {0} Stream for: {1}", kZeroName, this.ConnectionPath), ex);
				}
				return null;
			}
			return baseParameterData;
		}

		/// <summary>
		/// Load Port File Data from stream
        /// MUST be STA Thread
        /// </summary>
		public BRIROTO.StdDrive.DPI.Stream_FileGroupElementData LoadPortFileGroupElementData(ElnoVan.MfcStorage portStorage, int nPortStorageVersion, PortType portType)
		{
			BRIROTO.StdDrive.DPI.Stream_FileGroupElementData streamFileGroupElementData = null;

			// Only Virtual ports use a different stream name; all other port types, Diagnostic
			// included, read the default one.
			string kZeroName = "FileGroupElementData";
			if (portType == PortType.Virtual)
			{
				kZeroName = "VirtualFileGroupElementData";
			}

			try
			{
			    using (var myStream = portStorage.OpenStream(kZeroName, MfcStorageFlags.STGM_READ |
			                                                            MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
			    {
			        if (null == myStream)
			        {
			            if (logger.IsErrorEnabled)
			            {
			                logger.Error(string.Format("Could not open FileGroupElementData Stream for: {0}", this.ConnectionPath));
			            }
			            return null;
			        }

			        BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);

			        //
			        // we only need the number of Files
			        //

			        string s = MfcSerializeHelpers.ReadBstr(myReader).Substring(25);
			        // If the count after the skipped prefix does not parse, TryParse leaves 0, so
			        // no files are read and an empty result is returned instead of null.
			        int nNumberOfFiles = 0;
			        int.TryParse(s, out nNumberOfFiles);

			        // load files
			        Dictionary<int, FileInfo> m_Files = new Dictionary<int, FileInfo>();
			        // The stream layout is nested: one file record, then for each of that file's
			        // groups a group record followed by its parameter-list record, then the next
			        // file.
			        for (int i = 0; i < nNumberOfFiles; i++)
			        {
			            string groupString = MfcSerializeHelpers.ReadBstr(myReader);
			            FileInfo fileInfo = new FileInfo(groupString);

			            //
			            // Load the Group Info
			            //
			            var myDicVal = new Dictionary<int, GroupInfo>();
			            for (int j = 0; j < fileInfo.nNumberOfGroups; j++)
			            {
			                string parameterString;
			                groupString = MfcSerializeHelpers.ReadBstr(myReader);

			                GroupInfo groupInfo = new GroupInfo(groupString);

			                parameterString = MfcSerializeHelpers.ReadBstr(myReader);
			                groupInfo.SetParameterList(parameterString);

			                // Groups are keyed by group number and files by file number; a
			                // duplicate key throws and the whole load returns null.
			                myDicVal.Add(groupInfo.nGroupNumber, groupInfo);
			            }

			            fileInfo.GroupData = myDicVal;

			            m_Files.Add(fileInfo.nFileNumber, fileInfo);
			        }

			        streamFileGroupElementData = new BRIROTO.StdDrive.DPI.Stream_FileGroupElementData();
			        // The stored count is the parsed count, which matches FileData.Count only when
			        // every file number is unique.
			        streamFileGroupElementData.nNumberOfFiles = nNumberOfFiles;
			        streamFileGroupElementData.FileData = m_Files;
			    }
			}
			catch (Exception ex)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(string.Format("Error loading FileGroupElementData Stream for: {0}", this.ConnectionPath), ex);
				}
				return null;
			}
			return streamFileGroupElementData;
		}

		/// <summary>
		/// Load a parameter's enumeriation into a list, caller must clean-up
		/// </summary>
		/// <param name="myReader">BinaryReader</param>
		/// <param name="sParameter">SParameter</param>
		/// <returns>List KVP Byte, String</returns>
		public List<KeyValuePair<byte, string>> LoadParameterEnumData(BinaryReader myReader, SParameter sParameter)
		{
			// bitdata1 and bitdata2 are the first and last value the loop below expects,
			// inclusive, and together they set how many entries are read.
			int bitdata1 = 0;
			int bitdata2 = 0;

			if (sParameter.IsBitEnumerated)
			{
				// A bit-enumerated parameter gets one entry per bit: BINARY gives 0 to 7 (8
				// entries), TIME gives 0 to 31, and UINT1 or any other type gives 0 to 15.
				switch (sParameter.nDataType)
				{
					case DtlsDataType.DTYPE_BINARY:
						bitdata2 = 7;
						break;
					case DtlsDataType.DTYPE_UINT1:
					default:
						bitdata2 = 15;
						break;
					case DtlsDataType.DTYPE_TIME:
						bitdata2 = 31;
						break;
				}
			}
			else
			{
				// A value-enumerated parameter reads one entry for each value from its minimum to
				// its maximum, for example 2 to 4 gives three entries.
				bitdata1 = (int)sParameter.dwMinValue;
				bitdata2 = (int)sParameter.dwMaxValue;
			}

            /*
             * String Format
             * 
             * "Parm Number;0;Value1;0;Value2;1;Value3;
             * 
             * Parm Number = sParameter.nParamterNumber
             * 
             * Minimum Value = nFirstElement
             * 
             * Maximum Value = nLastElement
             */
			string parameterEnumString = MfcSerializeHelpers.ReadBstr(myReader);
			//
			// Try to correct problem string
			//
			if (parameterEnumString.Contains(";;"))
			{
				// After this swap an empty field becomes the marker "^", and the blank check below
				// turns that marker into a default label.
				string cstrCorrect = ";^;";            // default value
				// Work around for DDB Enum issue, replace ";;" with ";^;", which is what every action associated
				// with a DDB assumes.  If you don't do this it will seg fault in the following search functions.
				parameterEnumString = parameterEnumString.Replace(";;", cstrCorrect);
			}

			//
			// we have the full string, Only build the useful part into an enum
			//
			string[] dataString1 = parameterEnumString.Split(new char[] { ';' },StringSplitOptions.RemoveEmptyEntries);
            // An empty string, or one made only of separators, leaves no tokens, so there is no
            // enum.
            if (dataString1.Length <= 0)
			{
				return null;
			}

			//
			// make sure that the number is the same as the parameter we have
			//
			int iIndex = 0;
			// Token 0 must match the parameter number. If it does not parse, iIndex stays 0, so
			// the check fails unless the parameter number is 0.
			int.TryParse(dataString1[0], out iIndex);
			if (iIndex != sParameter.nParameterNumber)
			{
				return null;
			}

			List<KeyValuePair<byte, string>> parameterEnum = new List<KeyValuePair<byte, string>>();
			int iValue = 0;
			byte bValue = 0x00;
			string sValue = "";
             
            // iStringIndex is how far the token cursor has moved past the expected value/text
            // pairs. It grows by 2 for each entry and by 1 for each extra text token joined into a
            // label.
            int iStringIndex = 0;
            for (int i = bitdata1; i <= bitdata2; ++i)
            {
                // The value for entry i is read from the stream and not taken from i. A token that
                // does not parse gives 0, and a list shorter than the range throws
                // IndexOutOfRangeException for the caller's catch.
                int.TryParse(dataString1[1+iStringIndex], out iValue);
                sValue = dataString1[2+iStringIndex]; // need the whole thing

                bool bSearching = true;
                int value;
                // If no series, then exit
                while(bSearching)
                {
                // This look-ahead handles labels that contain ';'. A following token that is not a
                // number, or is an in-range value already used as a key, is treated as more label
                // text. Example: "12;0;A;B;1;C" with range 0 to 1 gives (0,"A;B") and (1,"C").
                bSearching = false;
                    if( 3+iStringIndex < dataString1.Length)
                    {
						bool bSuccess = int.TryParse(dataString1[3 + iStringIndex], out value);
						if (!bSuccess)
						{
							bSearching = true;
						}

						if (bSuccess && ( value >= bitdata1 && value <= bitdata2 ))
						{
							foreach (KeyValuePair<byte, string> kvp in parameterEnum)
							{
								// Only entries already added are checked, so the current entry's
								// own value does not count as a duplicate.
								if( kvp.Key == value )
								{
									// This value has already been added to this device, abort
									bSearching = true;
								}
							}                            
						}
						// bSearching is set when the next entry is not a number or an already added value
						if (bSearching)
						{
							sValue += ";";
							sValue += dataString1[3 + iStringIndex];
							iStringIndex++;
						}
                    }
                }

                // Check to see if field is blank
                if(sValue == "^")
                {
                    // Blank labels get a readable default: a bit parameter with value 3 becomes
                    // "Bit 3", and a value parameter becomes "Value 3".
                    if (sParameter.IsBitEnumerated)
                    {
                        sValue = "Bit " + iValue.ToString(CultureInfo.InvariantCulture);
                    } 
                    else
                    {
                        sValue = "Value " + iValue.ToString(CultureInfo.InvariantCulture);
                    }
                }

                // The cast keeps only the low 8 bits, so a value of 300 is stored as key 44.
                bValue = (byte)iValue;
                KeyValuePair<byte, string> enumValue = new KeyValuePair<byte, string>(bValue, sValue);

                parameterEnum.Add(enumValue);
                // This skips past the value and text just used, so the next entry starts at the
                // following pair.
                iStringIndex += 2;
            }

			return parameterEnum;
		}

		#endregion

		#region IDdbFileConnection Members


		/// <summary>
        /// Corresponding File Extension For This type of Connection
        /// Will be used to create a save file dialog
        /// </summary>
        public override string FileExtension
        {
            get
            {
                return ".ddb";
            }
        }

        /// <summary>
        /// Corresponding File Extension Description For This type of Connection
        /// Will be used to create a save file dialog
        /// </summary>
        public override string FileExtensionDescription
        {
            get
            {
                return My.Resources.Resources.DriveToolsDDBFilesddb;
            }
        }

		/// <summary>
        /// Creates the singular topmost node of the connection
        /// </summary>
        /// <param name="createNodeOnThisConnection">Func, function that given a node provider, creates a node</param>
        /// <param name="progressTask">Provides Progress Information, can be null</param>
        /// <returns>ResponseMessage, with Data containing the Node, message contains any errors that occurred</returns>
        public override ResponseMessage<INode> CreateNode(Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, ForceReloadOptions forceRecreate)
		{
			// Port 255 is the number that GetPortStorage and CreatePortStorage map to the "PortN"
			// storage instead of a numbered "Port" storage.
			byte port = 0x00;
			if(NeedsToCorrectPort)
			{
				port = 255;
			}
			
			ResponseMessage<BRIROTO.StdDrive.DPI.IDdbPortInfo> devMsg = ParseDdbPort(port);

			if (!devMsg.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<INode>(devMsg);
			}

			// DSI IDs are tested before DPI IDs. The two branches do the same steps with different
			// translators: get the module ID for the port, create the node through the caller's
			// function, then upload its configuration.
			DsiId dsiId = devMsg.ResponseData.ID as DsiId;
			if (dsiId != null)
			{
				DsiNodeDdbTranslator ddbTranslator = new DsiNodeDdbTranslator();
				ddbTranslator.Initialize(this, null, null);
				var strID = ddbTranslator.GetID(port);
				if (!strID.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<INode>(strID);
				}
				var rModuleMessage = createNodeOnThisConnection(strID.ResponseData);
				if (!rModuleMessage.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<INode>(rModuleMessage);
				}
				IDsiNode nodeDSilink = (IDsiNode)rModuleMessage.ResponseData;
				// The node is returned even when the upload fails; the upload's ResultInfo becomes
				// the message result, so callers must check it before trusting the node's data.
				return new ResponseMessage<INode>(null,
                                                  nodeDSilink.UploadConfigData(
				                                  	new LongTaskData(progressTask), forceRecreate).ResultInfo,
				                                  (INode)nodeDSilink as Node, DateTime.UtcNow);
			}
			DpiId dpiId = devMsg.ResponseData.ID as DpiId;
			if (dpiId != null)
			{
				DpiNodeDdbTranslator ddbTranslator = new DpiNodeDdbTranslator();
				ddbTranslator.Initialize(this, null, null);
				var strID = ddbTranslator.GetId(port, false);
				if (!strID.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<INode>(strID);
				}
				var rModuleMessage = createNodeOnThisConnection(strID.ResponseData);
				if (!rModuleMessage.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<INode>(rModuleMessage);
				}
				IDpiNode nodeDPilink = (IDpiNode)rModuleMessage.ResponseData;
				return new ResponseMessage<INode>(null,
                                                  nodeDPilink.UploadConfigData(
				                                  	new LongTaskData(progressTask), forceRecreate).ResultInfo,
				                                  (INode)nodeDPilink as Node, DateTime.UtcNow);
			}
			// An ID that is neither DSI nor DPI throws here instead of returning an error message.
			throw new ArgumentException("Unsupported Device Class");
		}

		#endregion

		#region IStdDrvConnectionFile Members
        /// <summary>
        /// Loads all data from storageVersion file into storageVersionData struct
        /// </summary>  
        protected StorageVersionInfo LoadStorageVersionData(ElnoVan.MfcStorage portStorage)
        {
            // Unlike the port loaders, a missing StorageVersion stream throws, because the other
            // loaders need this version to decide what to read.
            using (var myStream = portStorage.OpenStream("StorageVersion", MfcStorageFlags.STGM_READ | MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
            {
                if (null == myStream)
                {
                    throw new ArgumentException("No storage version info");
                }
                BinaryReader myReader = new BinaryReader(myStream, Encoding.Unicode);
                // "version;storageVersion;stamp date;stamp time" for example "1;2;10/27/2004;1:02:54 PM;"
                string savetime = MfcSerializeHelpers.ReadBstr(myReader);
                // Empty entries are dropped, so an empty date or time field moves the later fields
                // down, and fewer than four fields throws IndexOutOfRangeException, which is not
                // caught here.
                string[] saveTimeArray = savetime.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                StorageVersionInfo stors = new StorageVersionInfo();
                stors.FileVersion = saveTimeArray[0];
                // This number is what the loaders compare against 2, 3, 7 and 8; text that is not
                // a number throws FormatException.
                stors.StorageVersion = int.Parse(saveTimeArray[1]);
                stors.Date = saveTimeArray[2];
                stors.Time = saveTimeArray[3];

                return stors;
            }
        }

        protected void SaveStorageVersionData(ElnoVan.MfcStorage storage, StorageVersionInfo storageVersionInfo)
        {
            using (var myStream = storage.CreateStream("StorageVersion", MfcStorageFlags.STGM_READWRITE | MfcStorageFlags.STGM_SHARE_EXCLUSIVE))
            {
                if (null == myStream)
                {
                    throw new ArgumentException("Can't create StorageVersion stream");
                }
                StringBuilder st1 = new StringBuilder();
                // Each field ends with ';', matching the format LoadStorageVersionData splits; the
                // trailing separator leaves an empty entry that the reader drops.
                st1.Append(storageVersionInfo.FileVersion + ";");
                // The invariant culture keeps the number free of culture-specific formatting, so
                // int.Parse reads it back unchanged.
                st1.Append(storageVersionInfo.StorageVersion.ToString(CultureInfo.InvariantCulture) + ";");
                st1.Append(storageVersionInfo.Date + ";");
                st1.Append(storageVersionInfo.Time + ";");

                BinaryWriter myWriter = new BinaryWriter(myStream, Encoding.Unicode);
                MfcSerializeHelpers.WriteBstr(myWriter, st1.ToString());
                // Flushing before the using block disposes the stream makes sure the buffered BSTR
                // is written to the storage stream.
                myWriter.Flush();
            }
        }

		/// <summary>
		/// Returns the storage for the existing port
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		public ElnoVan.MfcStorage GetPortStorage(int port)
		{
			// 255 selects the un-numbered "PortN" storage; any other value selects "Port" plus the
			// decimal number, for example 2 gives "Port2".
			if (port == 255)
			{
				return this.m_StorageDBMgr.OpenStorage(
					"PortN", MfcStorageFlags.STGM_READ | MfcStorageFlags.STGM_SHARE_EXCLUSIVE);
			}
			// The storage is opened read-only from the connection's storage manager, while
			// CreatePortStorage creates it read-write under the storage the caller passes in.
			return this.m_StorageDBMgr.OpenStorage(
				"Port" + port.ToString(CultureInfo.InvariantCulture), MfcStorageFlags.STGM_READ | MfcStorageFlags.STGM_SHARE_EXCLUSIVE);
		}
		/// <summary>
		/// Returns the storage for the new port
		/// </summary>
		/// <param name="port"></param>
		/// <param name="baseStorage"></param>
		/// <returns></returns>
		public ElnoVan.MfcStorage CreatePortStorage(int port, MfcStorage baseStorage)
		{
			if (port == 255)
			{
				// The naming rule matches GetPortStorage, so a port written here can be found by
				// that method later.
				return baseStorage.CreateStorage("PortN", MfcStorageFlags.STGM_READWRITE | MfcStorageFlags.STGM_SHARE_EXCLUSIVE);
			}
			return baseStorage.CreateStorage("Port" + port.ToString(CultureInfo.InvariantCulture), MfcStorageFlags.STGM_READWRITE | MfcStorageFlags.STGM_SHARE_EXCLUSIVE);
		}

		public StdDrvConnectionOptions Options
		{
			// This connection reports the any option with no conditions.
			get { return StdDrvConnectionOptions.any; }
		}

        private ResponseMessage<List<DpiPort>> GetDualPortsForId(DpiSiId siId, DpiId dpiId, INode node)
        {
            // Only DPI nodes can take dual ports; any other node gets an error message instead of
            // an exception.
            if (!(node is IDpiNode))
            {
                return new ResponseMessage<List<DpiPort>>(new ResultInfo(new ResultInfoErrorText(string.Empty, "Not a DPI node")));
            }

            IDpiNode dpiNode = (IDpiNode) node;

            var convertedModuleIds = new List<ValuePair<DpiId, DpiSiId>>();

            // Both IDs are looked up, but when both are non-null the list found for dpiId replaces
            // the one found for siId.
            if (siId.IsNotNull())
            {
                IDatabaseSearcher configLevel;
                if (DpiId.TryGetConfigLevelForId(node.DatabaseSearcher, siId, out configLevel))
                {
                    convertedModuleIds = DpiId.GetAllDatabasesInConfig(configLevel, siId.HostId, siId, false, DpiIdType.Any);
                }
            }

            if (dpiId.IsNotNull())
            {
                IDatabaseSearcher configLevel;
                if (DpiId.TryGetConfigLevelForId(node.DatabaseSearcher, dpiId, out configLevel))
                {             
                    convertedModuleIds = DpiId.GetAllDatabasesInConfig(configLevel, null, dpiId, false, DpiIdType.Any);
                }
            }

            if (convertedModuleIds.Count == 0)
            {
                return new ResponseMessage<List<DpiPort>>(new ResultInfo(new ResultInfoErrorText(string.Empty, "No Dual Ports Found")));
            }

            List<DpiPort> dualPorts = new List<DpiPort>();
            ResponseMessage<Module> tempMessage;
            Module dualPortModule0 = null, dualPortModule1 = null;
            // Each ID pair becomes two modules and one user port. That port replaces whatever is
            // at the primary module's port, and the port is then read again so the list holds the
            // port after the swap.
            foreach (var moduleIds in convertedModuleIds)
            {   
                tempMessage = Module.Create(moduleIds.Value1, null);
                if (!tempMessage.ResultInfo.IsSuccess)
                {
                    // The first failure stops the loop, and the replacements already applied for
                    // earlier pairs stay in place.
                    return new ResponseMessage<List<DpiPort>>(tempMessage.ResultInfo);
                }
                dualPortModule0 = tempMessage.ResponseData;

                tempMessage = Module.Create(moduleIds.Value2, null);
                if (!tempMessage.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<DpiPort>>(tempMessage.ResultInfo);
                }
                dualPortModule1 = tempMessage.ResponseData;

                DpiPort port = DpiPort.CreateUserPort(dualPortModule0, dualPortModule1);
                
                bool sideMismatch;
                ResponseMessage<IDpiPortDisplace> displaceMessage;

                // The side-mismatch flag is filled by GetPort but never read; only the port number
                // is used as the target of the forced replacement.
                displaceMessage = dpiNode.PortManagement.ForceModuleReplacement(dpiNode.GetPort(node.PrimaryModule, out sideMismatch).Number, port);
                if (!displaceMessage.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<DpiPort>>(displaceMessage.ResultInfo);
                }

                ResultInfo displaceResult = dpiNode.PortManagement.DoDisplace(displaceMessage.ResponseData);

                if (!displaceResult.IsSuccess)
                {
                    return new ResponseMessage<List<DpiPort>>(displaceResult);
                }
                dualPorts.Add(dpiNode.GetPort(node.PrimaryModule, out sideMismatch));
            }

            return new ResponseMessage<List<DpiPort>>(dualPorts, DateTime.UtcNow);

        }

		public ResultInfo ExportToDdbFile(string basePath, INode node)
		{
			// This overload exports using English as the language.
			return ExportToDdbFile(basePath, node, StdDrvLanguage.English);
		}
        #endregion
    }
}
