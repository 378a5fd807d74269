using System;
using System.Collections;
using System.Text;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;
using log4net;
using System.Collections.Generic;
using System.Data.OleDb;


namespace ZalveLia.OPC.DA
{
	//--------------------------------------------------------------------------------------------------
	/// <summary> 
	/// Set of functions to load the config files of ZalveLia driver. It loads all the 
	/// info needed to create the ZalveLia projects address space.
	/// </summary>
	//--------------------------------------------------------------------------------------------------
	class Isa5Loader
	{
		//********************************************************************* Constants definition
		//--------------------------------------------------------------------------------------------------
		// int16		posOrg			           // BGN
		// int8			cntDRV			        // NB
		// __SYSVA_PHY_
		public const string PhysicalVar            = "__PHY_";	// byte - virtual address in __SYS is coded in 16 bits (0 to 65535), for iomode : Internal ==> __SYSVA(int16) Input ==> posOrg = __VA_PHY(int16), output == plus 0x8000
		/// <summary>
		/// Prefix of driver variable names. Such variables are filed under the DRV branch instead
		/// of under the resource, and RenameDRV swaps this prefix for '%'.
		/// </summary>
		public const string LowerDRVVar            = "_io_";		// 1 dword -> 1dword
		public const string LowerMonitoringVar     = "__MO_";	// PortnoDesc (of type __MO_DESC); not gentranslatable
		/// <summary>
		/// Any TYPE line that contains this text is skipped completely by LoadTypeSection.
		/// </summary>
		public const string LowerMonitoringArray = "__MO_BPARAM";

		// int16		posDim0			         // POSSTART + BGN * 2
		// int16		[posDimN]		
		// int8			nbDim			            // NBDIM
		// TYPVAR1
		public const string SfcStepVar             = "_STEP_TYPE";		//  not gentranslatable
        /// <summary>
        /// SfcStepVar and SfcTransitionVar are matched against type names with a case-sensitive
        /// Contains. These lower-case forms are not used by the shown matching.
        /// </summary>
        public const string SfcStepVar_LOWER       = "_step_type";		//  not gentranslatable
        // int16		posOrg			           // BGN
		// int8			cntDRV			        // NB
		// __SYSVA_PHY_
		// int16		posDim0			         // POSSTART + BGN * 2
		// int16		[posDimN]		
		// int8			nbDim			         // NBDIM
		// TYPVAR1
		public const string SfcTransitionVar       = "_TRANSITION_TYPE";		//  not gentranslatable
        public const string SfcTransitionVar_LOWER = "_transition_type";		//  not gentranslatable

        //********************************************************************* Constants definition
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'Network configuration' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_NWCONF = "NetworkConf.xtc";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'C target Network configuration' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_NWCONF_C = "NetworkConf.xcc";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'SIMULATOR Network configuration' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_NWCONFSIM = "NetworkConf.xws";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'Symbol table' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_SYBTABLE = "_SymbolsDebug.xtc";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'SIMULATOR Symbol table' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_SYBTABLESIM = "_SymbolsDebug.xws";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'C target Symbol table' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_SYBTABLE_C = "_SymbolsDebug.xcc";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'Symbol Complement table' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_COMPSYBTABLE = "_SymbolsComplement.ttc";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Path to the 'SIMULATOR ComplementSymbol table' file
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string PTH_COMPSYBTABLESIM = "_SymbolsComplement.tws";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Header definition of the section "MAIN" in the symbol table
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string TX_SECTION_MAIN = "[MAIN]";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Header definition of the section "POU" in the symbol table
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string TX_SECTION_POU = "[POU]";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Header definition of the section "TYPE" in the symbol table
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string TX_SECTION_TYPE = "[TYPE]";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Header definition of the section "VARIABLE" in the symbol table
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const string TX_SECTION_VAR = "[VARIABLE]";
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Definition of the POUType Macro
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private const uint POU_LANGUAGE_C = 2;


        //********************************************************************* Members definition

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Factory object to create initialized DaAddressSpaceElement
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private MyCreator                   TheCreator;			// variable
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// DaAddressSpaceElement object to store resource management branch
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private ZalveLiaDaAddressSpaceElement daResourceManagement;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// DaAddressSpaceElement object to store DRV Var branch
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private ZalveLiaDaAddressSpaceElement daDRVariable;
        //--------------------------------------------------------------------------------------------------

        ///--------------------------------------------------------------------------------------------------
        /// <summary>
        /// boolean to know if management variable are set
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private bool				managementVariable;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// flag to know if single member is locked
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private int					lockSingleMember;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Hash table to know config already loaded, used to avoid loading two config with same name
        /// Access key=IP address, data=project name
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private Hashtable			configListLoaded;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Hash table to know secondary IP address already loaded, 
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private Hashtable			secondaryIpAddressListLoaded;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Hash table to avoid loading the same resource twice, i.e. sorts the symbol table files : 
        /// only one table is loaded for the same resource.
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private Hashtable			resourceListLoaded;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// CRC of the resource read in the MAIN section of the symbol table
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				resourceCRC;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements added in the OPC Tree
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				addedBranchCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements updated in the OPC Tree
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				updatedBranchCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements added in the OPC Tree
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				addedLeafCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements updated in the OPC Tree
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				updatedLeafCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements added in the OPC Tree, last scan
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				lastAddedBranchCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements updated in the OPC Tree, last scan
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				lastUpdatedBranchCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements added in the OPC Tree, last scan
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				lastAddedLeafCount;
        //--------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Counter of elements updated in the OPC Tree, last scan
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        private uint				lastUpdatedLeafCount;
        //--------------------------------------------------------------------------------------------------

		/// <summary>
		/// Internal object to lock
		/// </summary>
		private object lockThis = new System.Object();

		/// <summary>
		/// Every resource whose address space was built. ReloadSymbolTableOfResource searches this
		/// list, so a resource missing from it cannot be reloaded.
		/// </summary>
		private ArrayList			loadedResourceList = new ArrayList();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// refresh rate for each thread send polling without any request
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private int					threadRefreshRate = 100;

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Port number used to connect to the ZalveLia targets
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private int						portNumber = 1131;

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// To avoid analyzing the same type twice. If the last type has already been analyzed set this variable 
		/// to -1.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private int				lastTypeAdded = -1;

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store the rdcc header of each resource symbol table, the access key is the
		/// network address and the resource number separated by a comma
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public static Hashtable	resourceRdccTable = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store/restore all isaProType calculated. Each isaProType (object of class IsaProType) represent
		/// a ZalveLia type, with 2 keys: the access key is the global value of index in the table and the data is the
		/// the name of the type identified by the index in the table
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProTypeTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store/restore all IsaPOU found. Each isaPOU (object of class IsaPOU) represent
		/// a ZalveLia Function Block Instance, with 2 keys: the access key = index of POU and the data is the
		/// the name of the POU identified by the index
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProPOUTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store/restore all IsaPOU found which are on the targets. Each IsaPOU (object of class IsaPOU) 
		/// represent a ZalveLia Function Block Instance, with 2 keys: the access key = index of POU and the data is the
		/// the name of the POU identified by the index
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProPOUTableListForTarget = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store the names of the system POU read from the project database
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProSysPOUTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store the function block instances. The access key is the resource number and the VA
		/// separated by a comma, the data is the item id of the instance.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProFBinstanceTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store the SFC step and transition variables. The access key is the item id of the
		/// variable, the data is its VA.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProSfcRelatedTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store/restore all IO variable found. Each LibVar (object of class ZalveLiaDaAddressSpaceElement) 
		/// represent a ZalveLia variable, with 1 key: the access key is the full path name of the variable.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaProIOVariableTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Stores the parameter on RSI network. The access key is the driver name.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				isaRSIParameterTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Hashtable to store/restore when the last fb instance debug is read
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private Hashtable				fbInstanceBreakVaTableList = new Hashtable();

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Arraylist to store/restore rsi config
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private ArrayList				rsiConfigList = new ArrayList();

        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// To store/restore the names of the user functions
        /// </summary>
        //--------------------------------------------------------------------------------------------------
        protected ArrayList isaProUserFuncTableList = new ArrayList();


		//************************************************************************************* Methods

		/// <summary>
		/// Constructor to initialize the Loader class.
		/// </summary>
		/// <param name="aCreator">Factory to create DaAddressspaceelement objects</param>
		/// <param name="refreshRate">refresh rate for polling</param>
		public Isa5Loader(MyCreator aCreator, int refreshRate)
		{
			// The three "already loaded" tables are created here and never cleared. Network
			// addresses and resource keys from earlier calls to CreateZalveLiaProjectsTree stay
			// reserved, so a second project that reuses them is reported as a duplicate.
			this.TheCreator  = aCreator;
			this.threadRefreshRate = refreshRate;
			configListLoaded = new Hashtable();
			resourceListLoaded = new Hashtable();
			secondaryIpAddressListLoaded = new Hashtable();
		}///Isa5Loader

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the object used to lock the loader
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public object AcquireLock()
		{
			// Callers lock on this object to serialize their work with the loader. The loader does
			// not take the lock itself anywhere in this class.
			return lockThis;
		}///AcquireLock

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Creates the address space of a project and the communication threads of its targets
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public void CreateZalveLiaProjectsTree(string projectPath, ZalveLia.OPC.Globalization.ParamContainer theParams)
		{
			// RSI configs collected by an earlier project must not get a second read manager
			// thread, so the list is emptied before every project.
			rsiConfigList.Clear();

			OpcForm.OPCLog.Info("CreateZalveLiaProjectsTree");

			// Get the handle of the root object
			DaAddressSpaceRoot daRoot = Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot;

			// Stored as 0/1. Array and structure block creation tests for 0 further down.
			if (theParams.LockingSingleMember)
			{
				lockSingleMember = 1;
			}
			else
			{
				lockSingleMember = 0;
			}

			portNumber = theParams.TargetTcpPort;
			managementVariable = theParams.ManagementVariable;

			// Normalizes the path to end with a separator, so the file names below can be appended
			// directly. An empty projectPath throws here.
			if (projectPath[projectPath.Length-1] !='\\' && projectPath[projectPath.Length-1] !='/') 
			{
				projectPath += "\\";
			}
			// Drops the trailing separator and keeps only the last folder name as the project
			// name. For example "C:\prj\Line1\" gives "Line1". Only '\' is searched, so a path
			// that uses '/' keeps its whole text.
			string	strProject = projectPath.Substring(0, projectPath.Length - 1);
			int		nIndex = 0;
					
			// We want only the file name of a full path
			while ((nIndex = strProject.IndexOf("\\")) != -1)
			{
				strProject = strProject.Substring(nIndex + 1, strProject.Length - (nIndex + 1));
			}

			// The project element is always created, but it is added to the tree only in
			// multiple-project mode. In single-project mode configs go straight under the root,
			// and this element serves only as a name holder.
			ZalveLiaDaAddressSpaceElement isaProject = TheCreator.CreateMyDaAddressSpaceElement();

			if (theParams.MultipleProject)
			{
				isaProject.Name = strProject.ToLowerInvariant();
				isaProject.IoMode = EnumIoMode.NONE;
				isaProject.HasChildren = true;
				isaProject.IsaProjectElement = EnumIsaProjectElement.PROJECT;

				// Add the object to Kernel
				daRoot.AddChild(isaProject);
			}

			// Read project 'config file' and create final corresponding ZalveLia DA Address space 
			OpcForm.OPCLog.Info("Project's path:" + projectPath);
			// TargetType picks the file variant: 0 = simulator (.xws), 2 = C target (.xcc), and
			// any other value = .xtc. The same rule picks the symbol table files further down.
			string configFile = projectPath + PTH_NWCONF;
			if (theParams.TargetType == 0)
			{
				configFile = projectPath + PTH_NWCONFSIM;
			}
			else if (theParams.TargetType == 2)
			{
				configFile = projectPath + PTH_NWCONF_C;
			}
			OpcForm.OPCLog.Info("    Open:" + configFile);
			if (File.Exists(configFile))
			{
				// A broken config file is logged and dumped instead of rethrown, so the server
				// still starts. Any RSI configs collected before the exception still get their
				// threads below.
				try
				{
					LoadNetworkConfigFile(configFile, daRoot, isaProject, projectPath, theParams);
				}
				catch (Exception ex)
				{
					OpcForm.OPCLog.Error("Exception in LoadNetworkConfigFile:" + configFile, ex);
					OpcCrashDump.CreateMiniDump(this.ToString() + "1");
				}
			}///if File.Exists
			else
			{
				OpcForm.OPCLog.Error("Unable to find file:" + configFile + ", this project won't be loaded.");
			}

			// Create the read manager thread of each RSI config
			foreach (RsiConfig aconfig in rsiConfigList)
			{
				// RSI read manager threads are created only now. Their ResourceList, endianness
				// and memory model are filled in while each resource is added, and a thread built
				// earlier would get incomplete lists.
				IsaRsiReadManagerThread aThread = new IsaRsiReadManagerThread(TheCreator, aconfig.TargetName, aconfig.ConfigName, aconfig.MyRsiReadManagerQueue,
							aconfig.MyRsiOtherRequestQueue, threadRefreshRate, aconfig.ResourceList, aconfig.ConfigPassword,
							aconfig.RsiParameter, aconfig.TargetIsBigEndian, aconfig.TargetIsMemoryLarge, theParams, this);
				// The queue needs a back reference to its thread, and the thread receives the
				// queue in its constructor, so this link can only be made after construction.
				aconfig.MyRsiReadManagerQueue.SetCommThread(aThread);
				TheCreator.AddRSIResourceManagerThread(aconfig.MyRsiReadManagerQueue, aThread);
			}

		}///CreateZalveLiaProjectsTree

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to re-read the symbol table of a specific resource.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public bool ReloadSymbolTableOfResource(string theResNetwork, ushort theResNumber)
		{
			ResourceDescriptor		aResourceDescriptor = null;

			// The last match wins if the list holds the same network and number twice. ResCommId
			// is empty for drivers other than ETCP and ISARSI, so those resources match on an
			// empty network string.
			foreach (ResourceDescriptor resDescriptor in loadedResourceList)
			{
				if ((string.Compare(resDescriptor.ResCommId, theResNetwork) == 0) && (resDescriptor.ResNumber == theResNumber))
				{
					aResourceDescriptor = resDescriptor;
				}
			}

			// is this a valid resource ?
			if (aResourceDescriptor == null)
			{
				// No such resource detected, operation cannot proceed
				return false;
			}

			// Disable all tag under this resource
			int		nestedLevel = 0;
			// Leaves are only flagged, not removed. Variables that still exist in the new table
			// are re-enabled or updated by AddOrChangeChild, and the others stay in the tree
			// unreadable.
			DisableReadOnChildren(aResourceDescriptor.ResourceBranch, nestedLevel);

			// reload the symbol complement
			Hashtable		complementSymbolsList = new Hashtable();
			// A missing complement file leaves the table empty, and the reload goes on without
			// substitutions.
			LoadSymbolComplementFile(aResourceDescriptor.ComplementSymbolPath, complementSymbolsList);

			// Reload all variables from this resource
			ReadSymbolTableOfResource(aResourceDescriptor, complementSymbolsList);

			// Returns true once the resource is found, even if reading the symbol table failed.
			// ReadSymbolTableOfResource logs its own errors and does not rethrow.
			return true;	// scan is always successfull
		}///ReloadSymbolTableOfResource

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to explore whole branch and disable the read capability
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public void DisableReadOnChildren(ZalveLiaDaAddressSpaceElement theTreeBranch, int nestedLevel)
		{
			//Find the name in the children of the ZalveLia projects
			nestedLevel++;
			// nestedLevel is only incremented and passed down, and it does not limit the
			// recursion. Branches are recognized by HasChildren alone.
			ArrayList aIsaChildren = theTreeBranch.GetChildren();
			foreach (ZalveLiaDaAddressSpaceElement aNode in aIsaChildren)
			{
				if (aNode.HasChildren)
				{
					DisableReadOnChildren(aNode, nestedLevel);
				} 
				else 
				{
					aNode.ReadDisable = true;
				}
			}
		}///DisableReadOnChildren

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Conversion function to read the memory address area from the SFC variable name.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public uint GetVaOfSfcVariable(string theSfcVariableName)
		{
			uint		result = 0;
			// 0 means "not an SFC variable". Callers cannot tell that apart from a stored VA of 0.
			if (isaProSfcRelatedTableList.ContainsKey(theSfcVariableName))
			{
				result = (uint) isaProSfcRelatedTableList[theSfcVariableName];
			}
            return result;
		}///GetVaOfSfcVariable

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to add a variable to the management tree
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public ZalveLiaDaAddressSpaceElement AddManagementVariable(string name, string typeOfVariable, ZalveLiaDaAddressSpaceElement daParent, 
												EnumAccessRights varAccessRights, bool varPolled, bool commElement)
		{
			ZalveLiaDaAddressSpaceElement daManagement = new ZalveLiaDaAddressSpaceElement();
			
			//--- Name Field ---//
			daManagement.Name = name.ToLowerInvariant();
			daManagement.IsaProjectElement = EnumIsaProjectElement.RESOURCE_MANAGEMENT;  
			daManagement.IsaTargetResNb = daParent.IsaTargetResNb;
			daManagement.CommElement = commElement;
			daManagement.IsaNetwork = daParent.IsaNetwork;
			// Only the connection data that matches the network prefix is copied. Other drivers
			// carry neither an IP address nor RSI parameters.
			if (daManagement.IsaNetwork.StartsWith("ETCP"))
			{ 
				daManagement.IsaTargetIp = daParent.IsaTargetIp;
			}
			else if (daManagement.IsaNetwork.StartsWith("ISARSI")) 
			{
				daManagement.IsaRSIParameter = daParent.IsaRSIParameter;
			}

			// Sets rights, the IO mode and the .NET type from the type string before the element
			// goes into the tree. An unknown type string leaves Datatype unset.
			InitFieldManagementVariable(daManagement, varAccessRights, varPolled, typeOfVariable);

			daParent.AddChild(daManagement);

			return daManagement;
		} ///AddManagementVariable


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to read the VA of the function block instance break variable of a resource.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public uint GetVaOfFbInstanceBreakVariable(ushort theResourceNumber)
		{
			uint		result = 0;
			// The key is a ushort. Entries are added with parent.IsaTargetResNb, so the lookup
			// hits only if that property is also a ushort, because boxed keys of different types
			// never compare equal.
			if (fbInstanceBreakVaTableList.ContainsKey(theResourceNumber))
			{
				result = (uint) fbInstanceBreakVaTableList[theResourceNumber];
			}
			return result;
		}///GetVaOfFbInstanceBreakVariable


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to get the name of the Function Block from its internal RAM VA.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		public string GetFbInstanceBreakVariableNameFromVA(ushort theResourceNumber, int theFbInstanceVA)
		{
			string		result = "Bad Food";
			// The same "resource,VA" key format that CreateStructureVariable uses when it records
			// FB instances. Example: resource 2, VA 1536 gives "2,1536".
			string		keyInNumeric = theResourceNumber.ToString()+","+theFbInstanceVA.ToString();
			if (isaProFBinstanceTableList.ContainsKey(keyInNumeric))
			{
				result = (string) isaProFBinstanceTableList[keyInNumeric];
			}
			else
			{
				result = "No Function Block found with VA = "+theFbInstanceVA.ToString();
			}
			return result;
		}///GetFbInstanceBreakVariableNameFromVA


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to extract information about POU language type from the POU line in the symbol table.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private uint GetPouLanguageCode(string pouLine)
		{
			uint	pouLanguage = 0;

			// The language code is the third-from-last comma field. Example: "P1=a,b,2,4,9" gives
			// 2. Lines with fewer than three commas return 0, and 0 is treated as "no target POU".
			int positionOfComma = pouLine.LastIndexOf(",");
			if (positionOfComma > 0)
			{
				string		beforeLastField = pouLine.Substring(0, positionOfComma);
				positionOfComma = beforeLastField.LastIndexOf(",");
				if (positionOfComma > 0)
				{
					string		beforeLastTwoFields = pouLine.Substring(0, positionOfComma);

					int			index = beforeLastTwoFields.LastIndexOf(",") + 1;
					if (index > 0)
					{
						string		languageField = beforeLastTwoFields.Substring(index);
						pouLanguage = System.Convert.ToUInt32(languageField);
					}
				}
			}

			return pouLanguage;
		}///GetPouLanguageCode


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to extract information about the POU index from the POU line in the symbol table.
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private uint GetPouIndexCode(string pouLine)
		{
			uint	pouIndex = 0;

			// The POU index is the second-from-last comma field. Example: "P1=a,b,2,4,9" gives 4.
			// A non-numeric field throws FormatException.
			int positionOfComma = pouLine.LastIndexOf(",");
			if (positionOfComma > 0)
			{
				string		beforeLastField = pouLine.Substring(0, positionOfComma);

				int			index = beforeLastField.LastIndexOf(",") + 1;
				if (index > 0)
				{
					string		indexField = beforeLastField.Substring(index);
					pouIndex = System.Convert.ToUInt32(indexField);
				}
			}

			return pouIndex;
		}///GetPouIndexCode


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to read the config file and load all the information in the config address space
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void LoadNetworkConfigFile(string confPath, DaAddressSpaceRoot daRoot, ZalveLiaDaAddressSpaceElement isa5ProjectElement, 
										string projectPath, ZalveLia.OPC.Globalization.ParamContainer theParams)
		{
			ArrayList resourceDescriptors = new ArrayList();

			// The header is read with BinaryReader, so the values are taken in host byte order.
			// The network config file is never byte-swapped, unlike the symbol table.
			BinaryReader pLibFile = new BinaryReader(File.Open(confPath,FileMode.Open));

			// Load the rdcc header
			Str_rdcc	rdccHead = new Str_rdcc (16);

			rdccHead.tgtname = pLibFile.ReadChars(16); 
			rdccHead.rdcc = pLibFile.ReadUInt32();
			rdccHead.crc_rdcc = pLibFile.ReadUInt32();
			rdccHead.crc_module = pLibFile.ReadUInt32();
			rdccHead.id = pLibFile.ReadUInt32();
			rdccHead.size = pLibFile.ReadUInt32();
			rdccHead.datasize = pLibFile.ReadUInt32();
			rdccHead.offset_to_res_name = pLibFile.ReadUInt32();
			rdccHead.offset_to_mod_name = pLibFile.ReadUInt32();
			rdccHead.offset_to_data = pLibFile.ReadUInt32();
			rdccHead.date = pLibFile.ReadUInt32();
			rdccHead.vers = pLibFile.ReadUInt32();

			// The file is reopened as a plain stream below. The header is only needed for its
			// offsets and the target name.
			pLibFile.Close();	// close file oepn as a binary
			
			// Load the structure which holds the info about the LIB database file
			FileStream	myStream = File.OpenRead(confPath);

			// Every section is reached by an absolute seek followed by a read-back check. A short
			// file or a bad offset skips the rest of the parse quietly and builds no resources.
			if (myStream.Seek(rdccHead.offset_to_data, SeekOrigin.Begin) == rdccHead.offset_to_data)
			{
				// Clear the hashtable which holds the RSI parameter.
				isaRSIParameterTableList.Clear();

				Str_nwmain nwMain = new Str_nwmain();
				{ 
					// Read the NetWorkHeader
					int		nwHeaderBufferSize = Marshal.SizeOf(nwMain);
					byte[] NetWorkHeaderBuffer = new byte[nwHeaderBufferSize];

					// Get the postion of Net Work header in config file
					int NetWorkHeaderPosition = System.Convert.ToInt32(rdccHead.offset_to_data);

					// Read this position in file and fill in the Net Work header structure
					if (myStream.Read(NetWorkHeaderBuffer, 0, NetWorkHeaderBuffer.Length) == nwHeaderBufferSize)
					{
						// The buffer is pinned so that PtrToStructure can copy the raw bytes into
						// the struct. The layout must match the file byte for byte, including
						// packing.
						GCHandle BufferPinner = GCHandle.Alloc(NetWorkHeaderBuffer, GCHandleType.Pinned);
						nwMain = (Str_nwmain)Marshal.PtrToStructure(BufferPinner.AddrOfPinnedObject(), typeof(Str_nwmain));
						BufferPinner.Free();

						bool bSeek = false;
						// Seek configuration section
						if (myStream.Seek(nwMain.info, SeekOrigin.Begin) == nwMain.info)
						{
							// Get the configuration structure
							Str_nwconfinfo nwConfInfo = new Str_nwconfinfo();
							{
								// Read the configuration structure
								int			nwConfInfoBufferSize = Marshal.SizeOf(nwConfInfo);
								byte[]		nwConfInfoBuffer = new byte[nwConfInfoBufferSize];

								if (myStream.Read(nwConfInfoBuffer, 0, nwConfInfoBuffer.Length) == nwConfInfoBufferSize)
								{
									GCHandle ConfInfoPinner = GCHandle.Alloc(nwConfInfoBuffer, GCHandleType.Pinned);
									nwConfInfo = (Str_nwconfinfo)Marshal.PtrToStructure(ConfInfoPinner.AddrOfPinnedObject(), typeof(Str_nwconfinfo));
									ConfInfoPinner.Free();
				
									// Seek drivers configuration
									if (myStream.Seek(nwMain.info + nwConfInfo.offset, SeekOrigin.Begin) == nwMain.info + nwConfInfo.offset)
									{
										// Read all drivers in the file
										long		currentPosInFile;
										string		driverName;
										netParamRSI	rsiParam;
										byte[]		buffer;

										// Names are read by seeking elsewhere, so the position
										// after each record is saved and restored before the next
										// record is read.
										currentPosInFile = 0;

										if (nwConfInfo.nb > 0)
										{
											// nb is a copy inside the local struct, so counting it
											// down does not change the file.
											while(nwConfInfo.nb-- > 0)
											{
												// Read the structure with the 4 variables
												Str_nwdriver nwDriver = new Str_nwdriver();
												{
													// Read the configuration structure
													int nwDriverBufferSize = Marshal.SizeOf(nwDriver);
													byte[] nwDriverBuffer = new byte[nwDriverBufferSize];

													if (myStream.Read(nwDriverBuffer, 0, nwDriverBuffer.Length) == nwDriverBufferSize)
													{
														GCHandle DriverPinner = GCHandle.Alloc(nwDriverBuffer, GCHandleType.Pinned);
														nwDriver = (Str_nwdriver)Marshal.PtrToStructure(DriverPinner.AddrOfPinnedObject(), typeof(Str_nwdriver));
														DriverPinner.Free();

														// Save position in file
														currentPosInFile = myStream.Seek(0, SeekOrigin.Current);

														// Read the driver name first
														driverName = ReadTextInXtcFile(myStream, nwMain.info + nwDriver.drvname);
														if (driverName.StartsWith("ISARSI"))
														{
															// store the parameter found in a hash table for the RSI network
															// Create the RSI parameter structure
															// Add if not exist already in the hashtable
															rsiParam = new netParamRSI(16);

															// Read the parameter and fill the structure
															buffer = new byte[16];
															myStream.Seek(nwMain.info + nwDriver.oemnetwork, SeekOrigin.Begin);
															if (myStream.Read(buffer, 0, 16) == 16)
															{
																// The 16-byte port field is NUL-padded. Example:
																// "COM1" followed by 12 zero bytes becomes "COM1".
																rsiParam.portName = System.Text.ASCIIEncoding.ASCII.GetString(buffer).ToCharArray();
																string s = new string(rsiParam.portName);
																if (s.Contains("\0"))
																{
																	s = s.Replace("\0", "");
																}
																rsiParam.port = s;
															}

															// The remaining serial fields follow the port name
															// in this order: baud rate (4 bytes), parity (1 byte
															// plus 1 padding byte), stop bits (2 bytes) and flow
															// control (1 byte). Each read moves the stream, so
															// this order has to match the file.
															if (myStream.Read(buffer, 0, 4) == 4)
																rsiParam.baudrate = System.BitConverter.ToUInt32 (buffer, 0);

															// read the parity in the first byte
															if (myStream.Read(buffer, 0, 1) == 1)
															{
																rsiParam.parity = Convert.ToChar(System.Text.ASCIIEncoding.ASCII.GetString(buffer, 0, 1));
																// Skips the padding byte after the parity.
																myStream.Read(buffer, 0, 1);
															}
															if (myStream.Read(buffer, 0, 2) == 2)
															{
																// put 0 in 3rd byte for convert a 2 byte variable into 3byte
																buffer[2] = 0;
																rsiParam.stopbit = System.BitConverter.ToUInt16(buffer, 0);
															}
															if (myStream.Read(buffer, 0, 1) == 1)
																rsiParam.flowcontrol = System.BitConverter.ToBoolean(buffer, 0);

															// The first driver with a given name wins. Resources
															// that route to that name all get its parameters.
															if (!isaRSIParameterTableList.Contains(driverName))
															{
																// Add the parameter in the hasthable 
																isaRSIParameterTableList.Add(driverName, rsiParam);
															}
															else
															{
																OpcForm.OPCLog.Error("Two RSI network with the same name (" + driverName + ") appears in the project, all OPC resource was linked to the first one.");
															}
														}

														// Restore position in file
														myStream.Seek(currentPosInFile, SeekOrigin.Begin);
													}
												}
											}
										}
										else
										{
											OpcForm.OPCLog.Error("No configuration in project");
										}
									}///if Seek configuration	
								}
							}
							// The routing section is read only after the configuration section was
							// reachable. Resources that use RSI need the parameters collected
							// above.
							bSeek = true;
						}
						// Seek routing section
						if (bSeek && myStream.Seek(nwMain.routing, SeekOrigin.Begin) == nwMain.routing)
						{
							// Get the routing structure
							Str_nwrouting nwRouting = new Str_nwrouting();
							{
								// Read the configuration structure
								int nwRoutingBufferSize = Marshal.SizeOf(nwRouting);
								byte[] nwRoutingBuffer = new byte[nwRoutingBufferSize];

								if (myStream.Read(nwRoutingBuffer, 0, nwRoutingBuffer.Length) == nwRoutingBufferSize)
								{
									GCHandle RoutingPinner = GCHandle.Alloc(nwRoutingBuffer, GCHandleType.Pinned);
									nwRouting = (Str_nwrouting)Marshal.PtrToStructure(RoutingPinner.AddrOfPinnedObject(), typeof(Str_nwrouting));
									RoutingPinner.Free();

									// Seek routing configuration	
									if (myStream.Seek(nwMain.routing + nwRouting.offset, SeekOrigin.Begin) == nwMain.routing + nwRouting.offset)
									{
										// Read all ressouces in the file
										long currentPosInFile = 0;

										Hashtable resourceWithNetwork = null;

										if (nwRouting.nb > 0)
										{
											resourceWithNetwork = new Hashtable();
											while(nwRouting.nb-- > 0)
											{
												// Read the structure with the 5 variables
												Str_nwresid nwResId = new Str_nwresid();
												{
													// Read the configuration structure
													int nwResIdBufferSize = Marshal.SizeOf(nwResId);
													byte[] nwResIdBuffer = new byte[nwResIdBufferSize];

													// Records with a short read are skipped one by one,
													// but the loop goes on reading from wherever the
													// stream is now.
													if (myStream.Read(nwResIdBuffer, 0, nwResIdBuffer.Length) == nwResIdBufferSize)
													{
														GCHandle ResIdPinner = GCHandle.Alloc(nwResIdBuffer, GCHandleType.Pinned);
														nwResId = (Str_nwresid)Marshal.PtrToStructure(ResIdPinner.AddrOfPinnedObject(), typeof(Str_nwresid));
														ResIdPinner.Free();

														// Resource number 0 marks an unused routing slot,
														// and it is skipped.
														if (nwResId.resnum != 0)
														{
															ResourceDescriptor resDescriptor = new ResourceDescriptor();
															resDescriptor.ResNumber = nwResId.resnum;

															// Save position in file
															currentPosInFile = myStream.Seek(0, SeekOrigin.Current);

															// Read resource driver
															resDescriptor.DriverName = ReadTextInXtcFile(myStream, nwMain.routing + nwResId.drvname);

															// Read resource config
															resDescriptor.ConfigName = ReadTextInXtcFile(myStream, nwMain.routing + nwResId.confname);

															// Read resource name
															resDescriptor.ResName = ReadTextInXtcFile(myStream, nwMain.routing + nwResId.resname);

															// Every resource starts as "NONET". The driver
															// branches below overwrite this, and the names still
															// marked at the end are reported as having no
															// network.
															if (!resourceWithNetwork.Contains(resDescriptor.ResName))
																resourceWithNetwork.Add(resDescriptor.ResName, "NONET");


															if (resDescriptor.DriverName.StartsWith("ETCP", StringComparison.OrdinalIgnoreCase))
															{
																// Read IP address
																resDescriptor.IpAddress = ReadTextInXtcFile(myStream, nwMain.routing + nwResId.oems);
																// A 32-byte OEM block holds two 16-byte IP strings:
																// the primary address at offset 0 and the secondary
																// at offset 16. A smaller block carries only the
																// primary address.
																if (nwResId.oemsize >= 32)
																{
																	resDescriptor.IpSecondary = ReadTextInXtcFile(myStream, nwMain.routing + nwResId.oems + 16);
																}
																else
																{
																	resDescriptor.IpSecondary = "";
																} //end if


																resourceDescriptors.Add(resDescriptor);

																resourceWithNetwork[resDescriptor.ResName] = resDescriptor.DriverName;
															}
															else if (resDescriptor.DriverName.StartsWith("ISARSI", StringComparison.OrdinalIgnoreCase))
															{
																// A driver name missing from the table gives null
																// here, and the cast to netParamRSI fails if that is
																// a value type.
																resDescriptor.RsiParameter = (netParamRSI)isaRSIParameterTableList[resDescriptor.DriverName];

																// Add RSI resource only if the baudrate is ok
																if (resDescriptor.RsiParameter.baudrate >= 300)
																{
																	resourceDescriptors.Add(resDescriptor);
																}
																else
																{
																	OpcForm.OPCLog.Info("An ISARSI connection exist in the compiled file but the parameter of the connection is corrupted. " +
																				"Baudrate = " + resDescriptor.RsiParameter.baudrate);
																	// When the target is simulator, still loads the resource.
																	if (theParams.TargetType == 0) // Simulator
																	{
																		resourceDescriptors.Add(resDescriptor);
																	}
																}

																resourceWithNetwork[resDescriptor.ResName] = resDescriptor.DriverName;

															}
															else if (resDescriptor.DriverName.StartsWith(IDeviceConnect.GetDriverName, StringComparison.OrdinalIgnoreCase))
															{
																resourceDescriptors.Add(resDescriptor);
																resourceWithNetwork[resDescriptor.ResName] = IDeviceConnect.GetDriverName;
															}
															else
															{
																// When the target is simulator, still loads the resource.
																if (theParams.TargetType == 0) // Simulator
																{
																	resourceDescriptors.Add(resDescriptor);
																	resourceWithNetwork[resDescriptor.ResName] = resDescriptor.DriverName;
																}
															}

															// Restore position in file
															myStream.Seek(currentPosInFile, SeekOrigin.Begin);
														}
													}
												}
											}
											ICollection keys = resourceWithNetwork.Keys;
											foreach (string resourceName in keys)
											{
												if ((string)resourceWithNetwork[resourceName] == "NONET")
												{
													OpcForm.OPCLog.Error("Resource : " + resourceName + " has no network");

												}
											}

										}
										else 
										{
											OpcForm.OPCLog.Error("No resource in project");
										}
								
										// Sorting relies on ResourceDescriptor implementing
										// IComparable, and it decides the order in which configs
										// and threads are created.
										resourceDescriptors.Sort();

										// Now create the address space of each resource
										foreach (ResourceDescriptor resource in resourceDescriptors)
										{
											string driverId = resource.DriverName;

											///in Simulator mode, always load items in tree no matter what kind of driver used.
											if (
									(driverId.StartsWith("ETCP", StringComparison.OrdinalIgnoreCase) ||
									(driverId.StartsWith("ISARSI", StringComparison.OrdinalIgnoreCase)) ||
										driverId.StartsWith(IDeviceConnect.GetDriverName)) ||
													theParams.TargetType == 0)
											{

												//--------------------------------------------------
												// retrieve Target name from config file
												//--------------------------------------------------
												string	theTargetName = new string(rdccHead.tgtname);
												// The target name comes from the fixed 16-char
												// header field, with its NUL padding removed.
												theTargetName = theTargetName.Replace("\0","");

												// Try to find the variables in the symbols table (generated by debug compilation)
												string sybPath = projectPath + "\\" + resource.ConfigName + "\\" + resource.ResName + "\\" + resource.ResName;
												string pathIfSimu = sybPath + PTH_SYBTABLESIM;
												string pathIfC = sybPath + PTH_SYBTABLE_C;
												string path;
												path = sybPath + PTH_SYBTABLE;
												if (theParams.TargetType == 0)
												{
													path = pathIfSimu;
												}
												else if (theParams.TargetType == 2)
												{
													path = pathIfC;
												}
												// A missing symbol table only produces a warning
												// here. The resource branch and its threads are
												// still created, and AddResourceAndConfig skips the
												// symbol read.
												if (File.Exists(path) == false)
												{
													OpcForm.OPCLog.Warn("No symbol table found for resource : " + resource.ResName + ", this resource will not be considered, symbol table file : " + sybPath);
												}

												//--------------------------------------------------
												/// Add to address space
												//--------------------------------------------------
												AddResourceAndConfig(resource, daRoot, isa5ProjectElement, theParams, 1,
															  currentPosInFile, projectPath, theTargetName, resourceDescriptors);
												// add this resource to the list already loaded, for SDCS
												loadedResourceList.Add(resource);
											}
										}
									}///if Seek Routing	
								}
							}
						}
					}
				}
			}

			myStream.Close(); // close file as a stream
			OpcForm.OPCLog.Debug("CreateZalveLiaProjectsTree Done, all OPC item created in OPC Tree");
		}///LoadNetworkConfigFile


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to read the file
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private bool LoadSymbolComplementFile(string filePath, System.Collections.Hashtable theSymbols)
		{
			System.IO.StreamReader symbolTableFile;
			string line="BadFood";
			string varName="BadFood";
			string varPath="BadFood";
			string varTypeName="BadFood";

			//--------------------------------------------------
			// check the existence of the file
			//--------------------------------------------------
			if (System.IO.File.Exists(filePath) == false)
			{
                OpcForm.OPCLog.Info("LoadSymbolComplementFile : File not found : " + filePath);
				return false;
			}

			//--------------------------------------------------
			// the file exists, try to open it
			//--------------------------------------------------
			try
			{
            
				// open the file
				symbolTableFile = System.IO.File.OpenText(filePath);
				line = symbolTableFile.ReadLine();

				//--------------------------------------------------
				// parse each line of the file and store the symbols found
				//--------------------------------------------------
				while (line != null)
				{
					// Lines without '=' are skipped. Each symbol line has the form
					// "key=name,hexVA,typeName".
					if (line.Contains("=") == false)
					{
						line = symbolTableFile.ReadLine();
					}
					else
					{
						varName = line; 
						// Takes the text between '=' and the first comma as the name. A line with
						// '=' but no comma throws, and the catch discards the whole table.
						varName = varName.Remove(0, varName.IndexOf("=") + 1);
						varName = varName.Remove(varName.IndexOf(","));

						varPath = line; 
						varPath = varPath.Remove(0, varPath.IndexOf(",") + 1);
						varPath = varPath.Remove(varPath.IndexOf(","));

						varTypeName = line; 
						varTypeName = varTypeName.Remove(0, varTypeName.IndexOf(",") + 1);
						varTypeName = varTypeName.Remove(0, varTypeName.IndexOf(",") + 1);

						ZalveLiaDaAddressSpaceElement aElement = new ZalveLiaDaAddressSpaceElement();
			
						// Store name	
						aElement.Name = varName.ToLowerInvariant();

						// The VA is hexadecimal. 0xFFFFFFFF marks an indirect variable in
						// SubstituteSymbolData.
						aElement.IsaVarVa = System.Convert.ToUInt32(varPath, 16);

						// All variables in this list are internal references normally
						aElement.IsaVarMemory = EnumIsaVarMemory.INTERNAL;
			
						aElement.IsaVarObjectType = new IsaProType();
						aElement.IsaVarObjectType.Name = varTypeName;

						// A duplicate name throws ArgumentException. The catch then clears the
						// table, so one duplicate line disables every substitution for this
						// resource.
						theSymbols.Add(aElement.Name, aElement);
                                       
						line = symbolTableFile.ReadLine();
					}
				}  

				//--------------------------------------------------
				// Close the file
				//--------------------------------------------------
				symbolTableFile.Close();
                  
				// return true
				return true;
			}
			catch (Exception)
			{
                OpcForm.OPCLog.Error("LoadSymbolComplementFile : Exception : " + filePath);
				// A partly filled table is emptied, so substitution never uses half-parsed data.
				theSymbols.Clear();			
                OpcCrashDump.CreateMiniDump(this.ToString() + "2");
				return false;
			}
		}///LoadSymbolComplementFile


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to create a branch in OPC tree using contents in symbol table
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		internal void AddResourceAndConfig(ResourceDescriptor aConfigResource, DaAddressSpaceRoot daRoot, ZalveLiaDaAddressSpaceElement isa5ProjectElement, 
											ZalveLia.OPC.Globalization.ParamContainer theParams,
											int maxDuplicateInRequestList, long currentPosInFile, string projectPath, string theTargetName, ArrayList allResourcesInProject)
		{

			IsaComCmgThread aCmgQueueSyncAndThread = null; 
			IsaComCipCmgThread cipCmgQueueSyncAndThread = null;

			if (theParams.TargetType == 0)	// Simulator
			{
				// On the simulator every resource is reached over ETCP at localhost, whatever
				// driver the config names.
				aConfigResource.IpAddress = "127.0.0.1"; // Always LOCALHOST.
				aConfigResource.DriverName = "ETCP";	// Always ETCP
			}
			//--------------------------------------------------
			// Display IP addresses
			//--------------------------------------------------
			if (aConfigResource.DriverName.StartsWith("ETCP"))
			{
				OpcForm.OPCLog.Info("    Primary IP address:" + aConfigResource.IpAddress);
				if (aConfigResource.IpSecondary.Length > 0)
				{
					OpcForm.OPCLog.Info("    Secondary IP address:" + aConfigResource.IpSecondary);
				}
				else
				{
					OpcForm.OPCLog.Info("    No Secondary IP address");
				}
			}
			else if (aConfigResource.DriverName.StartsWith(IDeviceConnect.GetDriverName))
			{
				OpcForm.OPCLog.Info("    Connection Path:" + IDeviceConnect.GetDriverName );
			}
			else
			{
				OpcForm.OPCLog.Info("    RSI port:" + aConfigResource.RsiParameter.port);
			}

			// Search for existing branch in OPC Tree
			bool bTargetIpAlreadyExist = false;
			ZalveLiaDaAddressSpaceElement existingElement = null;
			ZalveLiaDaAddressSpaceElement daConfigManagement = null;
			// The config branch is searched by name in the project element or in the root,
			// depending on the mode. The config name is case-insensitive, and the first match
			// wins.
			ArrayList subList = isa5ProjectElement.GetChildren();
			// Do not add the project if specified in the params
			if (theParams.MultipleProject)
			{
				subList = isa5ProjectElement.GetChildren();
			}
			else
			{
				subList = daRoot.GetChildren();
			}
			foreach (ZalveLiaDaAddressSpaceElement daElement in subList)
			{
				if (String.Equals(daElement.Name, aConfigResource.ConfigName, StringComparison.OrdinalIgnoreCase))
				{
					bTargetIpAlreadyExist = true;
					existingElement = daElement;
					break;
				}
			}///foreach

			// These three database lookups run once per resource, not once per config, so a
			// project with many resources opens the database many times.
			string password = GetConfigPassword(aConfigResource.ConfigName, projectPath);
			bool isTargetBigEndian = GetTargetEndian(aConfigResource.ConfigName, projectPath, theTargetName);
			bool isTargetMemoryLarge = GetTargetMemoryModel(aConfigResource.ConfigName, projectPath, theTargetName);			

			// Create a hash table to store all POU found in the System File. SDCS
			isaProSysPOUTableList = GetListOfSystemPOU(aConfigResource.ConfigName, projectPath);

			// Create the server 
			if (!bTargetIpAlreadyExist)
			{
                // Loop through the programs to detect a duplicate network address
                string netAddress = string.Empty;
                if (aConfigResource.DriverName.StartsWith("ETCP"))
                {
                    netAddress = aConfigResource.IpAddress;
                }
                else if (aConfigResource.DriverName.StartsWith("ISARSI"))
                {
                    netAddress = aConfigResource.RsiParameter.port;
                }
                bool bDuplicateIp_Delete = false;
				// The same network address in another project keeps the config in the tree but
				// suppresses its communication threads, so two threads never talk to one target.
				if (configListLoaded.Contains(netAddress) && !string.Equals((string)configListLoaded[netAddress], theParams.MultipleProject ? isa5ProjectElement.Name : "Root", StringComparison.OrdinalIgnoreCase))
				{
                    bDuplicateIp_Delete = true;
					OpcForm.OPCLog.Error("    Config with same network already exists in project=" + configListLoaded[netAddress] + ", " + 
						"this config will be loaded: name=" + aConfigResource.ConfigName + ", project=" + isa5ProjectElement.Name + 
									 " but communication problems can occurs.");
				}
				// The other overlaps below are only logged. Loading and thread creation go on as
				// usual for them.
				if (secondaryIpAddressListLoaded.Contains(netAddress))
				{
					OpcForm.OPCLog.Error("    Config IP address already used as secondary address=" + configListLoaded[netAddress] + ", " + 
						"this config will be loaded: name=" + aConfigResource.ConfigName + ", project=" + isa5ProjectElement.Name + 
						" but communication problems can occurs.");
				}
				if ((aConfigResource.IpSecondary.Length > 0) && (configListLoaded.Contains(aConfigResource.IpSecondary)))
				{
					OpcForm.OPCLog.Error("    Secondary IP address already used as network address=" + configListLoaded[netAddress] + ", " + 
						"this config will be loaded: name=" + aConfigResource.ConfigName + ", project=" + isa5ProjectElement.Name + 
						" but communication problems can occurs.");
				}
				if ((aConfigResource.IpSecondary.Length > 0) && (string.Equals(aConfigResource.IpSecondary, aConfigResource.IpAddress, StringComparison.OrdinalIgnoreCase)))
				{
					OpcForm.OPCLog.Warn("    Secondary IP address same as primary address=" + configListLoaded[netAddress] + ", " + 
						"this config will be loaded: name=" + aConfigResource.ConfigName + ", project=" + isa5ProjectElement.Name + 
						" but communication problems can occurs.");
				}

                // The new config element is not yet in the tree when the duplicate checks run, so
                // the configListLoaded lookups see only earlier configs.
                existingElement = TheCreator.CreateMyDaAddressSpaceElement();

			    existingElement.Name = aConfigResource.ConfigName.ToLowerInvariant(); 

				// Separate the branch in folders
				existingElement.IoMode = EnumIoMode.NONE;
				existingElement.IsaProjectElement = EnumIsaProjectElement.CONFIG; 
				existingElement.HasChildren = true;

				// Add network config
				existingElement.IsaNetwork = aConfigResource.DriverName;
				if (aConfigResource.DriverName.StartsWith("ETCP"))
				{
					existingElement.IsaTargetIp = aConfigResource.IpAddress;
				}
				else if (aConfigResource.DriverName.StartsWith("ISARSI"))
				{
					existingElement.IsaRSIParameter = aConfigResource.RsiParameter;
				}

				// Do not add the project if specified in the params
				if (theParams.MultipleProject)
				{
					isa5ProjectElement.AddChild(existingElement);
					// The first project to claim an address owns it. Later claims leave the entry
					// unchanged, so later duplicates are detected against the owner.
					if (!configListLoaded.Contains(netAddress))
					{
						configListLoaded.Add(netAddress, (isa5ProjectElement.Name));
					}
					if ((aConfigResource.IpSecondary.Length > 0) && (!secondaryIpAddressListLoaded.Contains(aConfigResource.IpSecondary)))
					{
						secondaryIpAddressListLoaded.Add(aConfigResource.IpSecondary, (isa5ProjectElement.Name));
					}
				}
				else
				{
					daRoot.AddChild(existingElement);
                    string project = "Root";
					if (!configListLoaded.Contains(netAddress))
					{
                        configListLoaded.Add(netAddress, project);
					}
					if ((aConfigResource.IpSecondary.Length > 0) && (!secondaryIpAddressListLoaded.Contains(aConfigResource.IpSecondary)))
					{
						secondaryIpAddressListLoaded.Add(aConfigResource.IpSecondary, project);
					}
				}

                // Create the communication objects of the target
                if (!bDuplicateIp_Delete)
                {

                    if (aConfigResource.DriverName.StartsWith("ETCP"))
                    {
                        // Slot 0 holds the primary address and slot 1 the secondary one, used for
                        // redundancy switching. The secondary may be an empty string.
                        string[] networkAdress = new string[2];
                        networkAdress[0] = aConfigResource.IpAddress;
                        networkAdress[1] = aConfigResource.IpSecondary;

                        ArrayList resourceList = GetResourcesInProject(aConfigResource, allResourcesInProject);

                        // Resource numbers 4095 and 4094 tag the target-level queues: the CMG
                        // command queue and the one-shot queue of the IXD watchdog. Real resources
                        // use their own numbers on their own queues.
                        IsaComList aReadmanagerQueue = new IsaComList(aConfigResource.IpAddress, 4095u, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        aCmgQueueSyncAndThread = new IsaComCmgThread(theTargetName, aConfigResource.ConfigName, networkAdress, aReadmanagerQueue, password, portNumber, theParams.TargetType, theParams.CultureCode, resourceList, this);
                        aReadmanagerQueue.SetCommThread(aCmgQueueSyncAndThread);

                        IsaComList aOnlyOnceQueue = new IsaComList(aConfigResource.IpAddress, 4094u, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        // The watchdog thread is given the CMG thread, so the CMG thread has to
                        // exist first.
                        IsaComIxdThread watchdogNoLogin = new IsaComIxdThread(aOnlyOnceQueue, aCmgQueueSyncAndThread);
                        aOnlyOnceQueue.SetCommThread(watchdogNoLogin);
                        TheCreator.AddETCPCmgIxdQueueSyncAndThread(aReadmanagerQueue, aCmgQueueSyncAndThread, aOnlyOnceQueue, watchdogNoLogin);

                    }
                    else if (aConfigResource.DriverName.StartsWith("ISARSI"))
                    {
                        // Only the config is recorded here. Its read manager thread is created in
                        // CreateZalveLiaProjectsTree once every resource of the port has been
                        // added.
                        RsiConfig thisConfig = new RsiConfig(theTargetName, aConfigResource.ConfigName, password, isTargetBigEndian);

                        thisConfig.MyRsiReadManagerQueue = new IsaComList(aConfigResource.RsiParameter.port, 0, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        thisConfig.MyRsiOtherRequestQueue = new IsaComList(aConfigResource.RsiParameter.port, 0, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        thisConfig.RsiParameter = aConfigResource.RsiParameter;
                        rsiConfigList.Add(thisConfig);
                    }
                    else if (aConfigResource.DriverName.StartsWith(IDeviceConnect.GetDriverName))
                    {
                        string[] networkAdress = new string[1];
                        networkAdress[0] = "";

                        ArrayList resourceList = GetResourcesInProject(aConfigResource, allResourcesInProject);

                        IsaComList custReadQueue = new IsaComList("", 4095u, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        cipCmgQueueSyncAndThread = new IsaComCipCmgThread(theTargetName, aConfigResource.ConfigName, networkAdress, custReadQueue, password, portNumber, theParams.TargetType, theParams.CultureCode, resourceList, this);
                        custReadQueue.SetCommThread(cipCmgQueueSyncAndThread);

                            IsaComList custOnlyOnceQueue = new IsaComList(aConfigResource.IpAddress, 4094u, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                            IsaComCipIxdThread watchdogNoLoginCiptcp = new IsaComCipIxdThread (custOnlyOnceQueue, cipCmgQueueSyncAndThread);
                            custOnlyOnceQueue.SetCommThread(watchdogNoLoginCiptcp);
                            TheCreator.AddCIPCmgIxdQueueAndThread(custReadQueue, cipCmgQueueSyncAndThread, custOnlyOnceQueue, watchdogNoLoginCiptcp);
                    
                    }

                } //END IF do create "target" comm
				// The config management branch is added here, but its children are added only
				// after the first resource. AddConfigManagementChildren runs at the end of this
				// method, guarded by bTargetIpAlreadyExist.
				if (existingElement != null)
				{
					// This will add data gateway RTC IF NEEDED on the target node
					AddConfigManagementBranch(existingElement, ref daConfigManagement);
				}
			}///if Ip

			//--------------------------------------------------
			// Create the resource
			//--------------------------------------------------
			bool bTargetResAlreadyExist = false;
			ZalveLiaDaAddressSpaceElement existingResource = null;
			// existingElement is always set at this point: it is either found by name or created
			// above.
			subList = existingElement.GetChildren();
			foreach (ZalveLiaDaAddressSpaceElement daElement in subList)
			{
				if (String.Compare(daElement.Name, aConfigResource.ResName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					bTargetResAlreadyExist = true;
					existingResource = daElement;
					break;
				}
			}///foreach

			//--------------------------------------------------
			// Create resource if the resource doesn't exist
			//--------------------------------------------------
			if (bTargetResAlreadyExist == false)
			{
				// Create the id for check if already exist
				string resourceID = "";
				if (aConfigResource.DriverName.StartsWith("ETCP"))
				{
					resourceID = aConfigResource.IpAddress;
				}
				else if (aConfigResource.DriverName.StartsWith("ISARSI"))
				{
					resourceID = aConfigResource.RsiParameter.port;
				}

				string resourceKey = resourceID + "," + aConfigResource.ResNumber;

				// Create the resource ID after check
				string resId;
				{
					// Builds a readable path for log messages only. Example:
					// "Root->Config1->Resource1".
					if (theParams.MultipleProject)
					{
						resId = isa5ProjectElement.Name;
					}
					else
					{
						resId = "Root";
					}
					resId += "->";
					resId += aConfigResource.ConfigName;
					resId += "->";
					resId += aConfigResource.ResName;
				}

				if (!(resourceListLoaded.Contains(resourceKey)))
				{
					resourceListLoaded.Add(resourceKey, resId);

					string pathIfSimu = projectPath + "\\" + aConfigResource.ConfigName + "\\" + aConfigResource.ResName + "\\" + aConfigResource.ResName;
					string theSymbolTablePath = pathIfSimu + PTH_SYBTABLESIM;
					string symbolTableForCCPath = pathIfSimu + PTH_SYBTABLE_C;
					string theComplementSymbolTablePath = pathIfSimu + PTH_COMPSYBTABLE;
					string theComplementSymbolTablePathIfSimu = pathIfSimu + PTH_COMPSYBTABLESIM;
					string symbolTablePath = pathIfSimu + PTH_SYBTABLE;

					if (theParams.TargetType == 0)
					{
						symbolTablePath = theSymbolTablePath;
						theComplementSymbolTablePath = theComplementSymbolTablePathIfSimu;
					}
					else if (theParams.TargetType == 2)
					{
						symbolTablePath = symbolTableForCCPath;
					}
					//---- Create a branch inside the config branch for Resource ----//
					AddResourceBranch(aConfigResource, existingElement, ref existingResource);
					if (existingResource != null)
					{
						// Add the DRV Variable branch
						AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.DRV, existingResource, ref daDRVariable);
					}

					if (existingResource != null)
					{
						// Add the resource management branch
						AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.ResourceManagement, existingResource, ref daResourceManagement);
					}

					// Store and send the creation command
					aConfigResource.ResourceBranch = existingResource;

					aConfigResource.ProjectPath = projectPath;
					aConfigResource.SymbolTablePath = symbolTablePath;
					aConfigResource.ComplementSymbolPath = theComplementSymbolTablePath;
					aConfigResource.ResCommId = resourceID;
					// store the ptr to the branches for full download
					aConfigResource.ResourceBranch = existingResource;
					aConfigResource.ResourceManagementBranch = daResourceManagement;
					aConfigResource.ResourceDRVBranch = daDRVariable;

					Hashtable	complementSymbolsList = new Hashtable();
					LoadSymbolComplementFile(theComplementSymbolTablePath, complementSymbolsList);
					if (File.Exists(symbolTablePath))
					{
						// Find the symbol table of the target and read it
						try
						{
							// A failure leaves a partly filled tree. Threads and management
							// variables are still created below.
							ReadSymbolTableOfResource(aConfigResource, complementSymbolsList);
						}
						catch (Exception ex)
						{
							OpcForm.OPCLog.Error("Exception in ReadSymbolTableOfResource, SymbolTable=" + symbolTablePath + ", resource=" + existingResource.Name + "Exception=", ex);
                            OpcCrashDump.CreateMiniDump(this.ToString() + "3");
						}
					}///if File.Exists

					// Add management variable
					AddResourceManagementChildren(daResourceManagement);

					//Add pou management
					if (managementVariable)
					{
						// Target POU indices are expected to be 1..Count without gaps. A missing
						// index gives a null name, and AddResourceManagementSubBranch then creates
						// a branch with a null name.
						for (uint i = 1; i <= (uint)isaProPOUTableListForTarget.Count; i++)
						{
							string pouName = (string)isaProPOUTableListForTarget[i];
							ZalveLiaDaAddressSpaceElement daBranch = null, daPouMgtBranch=null, daPouInfos;

							AddResourceManagementSubBranch(pouName, existingResource, ref daBranch);
							AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.PouManagement, daBranch, ref daPouMgtBranch);

							// add pouInfos
							daPouInfos = AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.PouInfo, 
								"STRING", daPouMgtBranch, EnumAccessRights.READWRITEABLE, true, true);
							daPouInfos.IsaResPouNb = i;
						}
					}//END managementVariable

					//--------------------------------------------------
					// Create the ZalveLia handler
					//--------------------------------------------------
					if (aConfigResource.DriverName.StartsWith("ETCP"))
					{
						string[] networkAdress = new string[2];
						networkAdress[0] = aConfigResource.IpAddress;
						networkAdress[1] = aConfigResource.IpSecondary;

						// --- Loads the request retry from config Prj ---//
						IsaComList readManagerQueue = new IsaComList(aConfigResource.IpAddress, aConfigResource.ResNumber, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
						IsaComList readOnceQueue = new IsaComList(aConfigResource.IpAddress, aConfigResource.ResNumber, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);

						// Get the queue of the CMG thread of the target
						IsaComCmgThread targetCmgThread = TheCreator.GetETCPCmgThreadFromIPaddress(aConfigResource.IpAddress);

						IsaEtcpReadManagerThread aReadManagerThread = new IsaEtcpReadManagerThread(TheCreator, aConfigResource.ResName, aConfigResource.ResNumber, readOnceQueue, readManagerQueue, 
							threadRefreshRate, this.resourceCRC, isTargetBigEndian, isTargetMemoryLarge, targetCmgThread, theParams, this);
						readOnceQueue.SetCommThread(aReadManagerThread);
						TheCreator.AddETCPResourceManagerThread(aReadManagerThread, readOnceQueue);

					}
					else if (aConfigResource.DriverName.StartsWith("ISARSI"))
					{
						ResourceDescriptor descriptor = new ResourceDescriptor();
						descriptor.ResName = aConfigResource.ResName;
						descriptor.ResNumber = aConfigResource.ResNumber;
						descriptor.ResCRC = this.resourceCRC;

						// The resource joins the RSI config whose port matches. The flag name
						// aside, it tells whether such a config was found, and none is found when
						// the config's threads were suppressed as a duplicate.
						bool commaAdded = false;
						foreach (RsiConfig theConfig in rsiConfigList)
						{
							if (theConfig.RsiParameter.port == existingResource.IsaRSIParameter.port)
							{
								theConfig.ResourceList.Add(descriptor);
								// Endianness and memory model are overwritten by each resource, so
								// the last resource on a port decides them for the shared RSI
								// thread.
								theConfig.TargetIsBigEndian = isTargetBigEndian;
								theConfig.TargetIsMemoryLarge = isTargetMemoryLarge;
								commaAdded = true;
								break;
							}
						}
						if (!commaAdded)
						{
							OpcForm.OPCLog.Error("Unable to find resource. Resource Number=" + aConfigResource.ResNumber);
						}
                    }
                    else if (aConfigResource.DriverName.StartsWith(IDeviceConnect.GetDriverName))
                    {
                        string[] networkAdress = new string[1];
                        networkAdress[0] = "";

                        // The custom driver has no address, so its queues use an empty string, and
                        // the CMG thread is looked up by that same empty key.
                        IsaComList readManagerQueue = new IsaComList("", aConfigResource.ResNumber, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);
                        IsaComList readOnceQueue = new IsaComList("", aConfigResource.ResNumber, maxDuplicateInRequestList, theParams.IxlTimeoutMultiFactor);

                        // Get the queue of the CMG thread of the target
                        IsaComCipCmgThread targetCmgThread = TheCreator.GetCIPCmgThreadFromCustomDriver(networkAdress[0]);
                        IsaCipReadManagerThread aReadManagerThread = new IsaCipReadManagerThread(TheCreator, aConfigResource.ResName, aConfigResource.ResNumber, readOnceQueue, readManagerQueue, threadRefreshRate, this.resourceCRC, isTargetBigEndian, isTargetMemoryLarge, targetCmgThread, theParams, this);

                        readOnceQueue.SetCommThread(aReadManagerThread);
                        TheCreator.AddCIPResourceManagerThread(aReadManagerThread, readOnceQueue);
                    }
                    else
                    {
                        // This branch is reached only for drivers that match none of the known
                        // prefixes. The message names the resource that holds the key, which is
                        // this resource itself.
                        OpcForm.OPCLog.Error("Resource: " + resId + " not loaded. Another resource have the same connection: " + resourceListLoaded[resourceKey]);
                    }

				}///if resourceListLoaded
				else 
				{
					if (aConfigResource.DriverName.StartsWith("ETCP"))
					{
						OpcForm.OPCLog.Error("    Resource already exist:" + aConfigResource.ResName + ", IP:" + aConfigResource.IpAddress + ", ResNumber" + aConfigResource.ResNumber); 
					}
					else if (aConfigResource.DriverName.StartsWith("ISARSI"))
					{
						OpcForm.OPCLog.Error("    Resource already exist:" + aConfigResource.ResName + ", PORT:" + aConfigResource.RsiParameter.port + ", ResNumber" + aConfigResource.ResNumber); 
					}
					else if (aConfigResource.DriverName.StartsWith(IDeviceConnect.GetDriverName))
					{
                        OpcForm.OPCLog.Error("    Resource already exist:" + aConfigResource.ResName + ", CustomDriver Connection Param, ResNumber" + aConfigResource.ResNumber); 
					}
				}

				// Add global target management elements if the config has just been created
				if (!bTargetIpAlreadyExist && daConfigManagement != null)
				{
					AddConfigManagementChildren(daConfigManagement);
				}
            } ///if (!bTargetResAlreadyExist)
		}///AddResourceAndConfig


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to read all resources in project and return a list of resource whith the same config name
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private ArrayList GetResourcesInProject(ResourceDescriptor aConfigResource, ArrayList allResourcesInProject)
		{
			string configName = aConfigResource.ConfigName;
			ArrayList resList = new ArrayList();

			foreach (ResourceDescriptor res in allResourcesInProject)
			{
				// The match is an ordinal, case-sensitive comparison. The copies carry only the
				// number and the name, enough for the CMG thread's resource list.
				if (res.ConfigName == configName)
				{
					ResourceDescriptor descriptor = new ResourceDescriptor();
					descriptor.ResNumber = res.ResNumber;
					descriptor.ResName = res.ResName;
					resList.Add(descriptor);
				}
			}

			return resList;
		}///GetResourcesInProject


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to read an ASCII text in the compiled config file structure 
		/// The file is handled by the picture and must be opened first
		/// using other call like a structure, then position the index is relative to the current position
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private string ReadTextInXtcFile(FileStream xtcFileStream, long positionInFile)
		{
			string result = "";

			if (xtcFileStream.Seek(positionInFile, SeekOrigin.Begin) == positionInFile)
			{
				// Find the end of string in file
				byte[] tmpBufferName = new byte[256];
				int i = 0;
				bool endFound = false;
				// Reads at most 255 bytes, so a missing terminator gives a 255-character string.
				// At end of file ReadByte returns -1, which is stored as byte 255 and keeps the
				// loop going.
				while (i < 255 && !endFound)
				{
					tmpBufferName[i] = (byte) xtcFileStream.ReadByte();
					endFound = (tmpBufferName[i] == 0);
					if (!endFound)
					{
						i++;
					}
				}///while
				// Decoded as ASCII, so bytes above 127 turn into '?'.
				result = System.Text.ASCIIEncoding.ASCII.GetString(tmpBufferName, 0, i);
			}///if Seek

			return result;
		}///ReadTextInXtcFile

		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to create a branch for the resource
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void AddResourceBranch(ResourceDescriptor aConfigResource, ZalveLiaDaAddressSpaceElement parentBranch, ref ZalveLiaDaAddressSpaceElement daZalveLiaResource)
		{
			daZalveLiaResource = TheCreator.CreateMyDaAddressSpaceElement();

			//--- Name Field ---//
			daZalveLiaResource.Name = aConfigResource.ResName.ToLowerInvariant();

			daZalveLiaResource.IoMode = EnumIoMode.NONE;
			daZalveLiaResource.HasChildren = true;

			//--- Ismi Additional Data ---//
			daZalveLiaResource.IsaProjectElement = EnumIsaProjectElement.RESOURCE;  // It's an resource of an ZalveLia project
			daZalveLiaResource.IsaTargetResNb = aConfigResource.ResNumber;
			daZalveLiaResource.IsaNetwork = aConfigResource.DriverName; // Just a reminder
			if (daZalveLiaResource.IsaNetwork.StartsWith("ETCP"))
			{
				daZalveLiaResource.IsaTargetIp = aConfigResource.IpAddress;
			}
			else if (daZalveLiaResource.IsaNetwork.StartsWith("ISARSI"))
			{
				daZalveLiaResource.IsaRSIParameter = aConfigResource.RsiParameter;
			}

			parentBranch.AddChild(daZalveLiaResource);
		}///AddResourceBranch


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to create a management branch in config address space
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void AddConfigManagementBranch(ZalveLiaDaAddressSpaceElement theConfigElement, ref ZalveLiaDaAddressSpaceElement daConfigManagement)
		{
			daConfigManagement = TheCreator.CreateMyDaAddressSpaceElement();

			daConfigManagement.Name = ZalveLia.OPC.Globalization.ManagementVar.ConfigManagement;
			daConfigManagement.IoMode = EnumIoMode.NONE;
			daConfigManagement.HasChildren = true;

			//--- Ismi Additional Data ---//
			daConfigManagement.IsaProjectElement = EnumIsaProjectElement.RESOURCE_MANAGEMENT;	// It's an resource of an ZalveLia project
			daConfigManagement.IsaNetwork = theConfigElement.IsaNetwork; // Just a reminder
			if (daConfigManagement.IsaNetwork.StartsWith("ETCP"))
			{
				daConfigManagement.IsaTargetIp = theConfigElement.IsaTargetIp;
			}
			else if (daConfigManagement.IsaNetwork.StartsWith("ISARSI"))
			{
				daConfigManagement.IsaRSIParameter = theConfigElement.IsaRSIParameter;
			}
			theConfigElement.AddChild(daConfigManagement);
		}///AddConfigManagementBranch


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to add management channels in config management branch
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void AddConfigManagementChildren(ZalveLiaDaAddressSpaceElement daConfigManagement)
		{
			// These service items exist only with management variables enabled. The two redundancy
			// items below are added in every case.
			if(managementVariable)
			{
				// Generic service
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.LoadSymbols, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,false);
				// Alive Target
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.TargetAlive, 
					"BOOL", daConfigManagement, EnumAccessRights.READWRITEABLE, true,true);
				// List of Active Resources
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetActiveResList, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, true,true);
				// List of Resources Stored in Target
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetStoredResList, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, true,true);
				//List of Last System Events
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetSystemEvents, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				// Resource creation
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CreateResource, 
					"UINT", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				//Resource termination
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.KillResource, 
					"UINT", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				//Clear Storage
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CleanStorage, 
					"BOOL", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				// Download User Files
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadUserFiles, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				// Download Routing Table Files
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadRoutingTable, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);

				//--- CIP Management Variable
				// Password Entry
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.EnterPassword, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				// Password Change 
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.ChangePassword, 
					"STRING", daConfigManagement, EnumAccessRights.READWRITEABLE, false,true);
				//--- CIP Management Variable

				//--- Customer Special Command
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, "STRING", daConfigManagement, 
					EnumAccessRights.READWRITEABLE, false,true);

				// These three items are also added under the Safety branch of each resource. The
				// same names therefore appear at config level and at resource level.
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandServerState, "UINT32", daConfigManagement, 
					EnumAccessRights.READWRITEABLE, true,true);

				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCode, "UINT32", daConfigManagement, 
					EnumAccessRights.READWRITEABLE, true,true);

				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCodeString, "STRING", daConfigManagement, 
					EnumAccessRights.READWRITEABLE, true,true);
				//--- Customer Special Command
			}

			// Data Gateway variable
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.EnableRedundancy, 
				"BOOL", daConfigManagement, EnumAccessRights.READWRITEABLE, true,true);

			// Redundancy support
			// Dynamically JUMP to Secondary IP
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.ConnectToSecondaryIP, 
				"BOOL", daConfigManagement, EnumAccessRights.READWRITEABLE, true,true);
		}///AddConfigManagementChildren


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to add management channels in resource management branch
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void AddResourceManagementSubBranch(string theSubBranchName,
			ZalveLiaDaAddressSpaceElement theResourceManagementBranch, ref ZalveLiaDaAddressSpaceElement daCreatedBranch)
		{
			// A sub-branch inherits the resource number and connection data from its parent.
			// Management items under it are routed to the same target and resource.
			daCreatedBranch =TheCreator.CreateMyDaAddressSpaceElement();
			daCreatedBranch.Name = theSubBranchName;
			daCreatedBranch.IoMode = EnumIoMode.NONE;
			daCreatedBranch.HasChildren = true;

			//--- Ismi Additional Data ---//
			daCreatedBranch.IsaProjectElement = EnumIsaProjectElement.RESOURCE_MANAGEMENT;	// It's an resource of an ZalveLia project
			daCreatedBranch.IsaTargetResNb = theResourceManagementBranch.IsaTargetResNb;
			daCreatedBranch.IsaNetwork = theResourceManagementBranch.IsaNetwork; // Just a reminder
			if (daCreatedBranch.IsaNetwork.StartsWith("ETCP"))
			{
				daCreatedBranch.IsaTargetIp = theResourceManagementBranch.IsaTargetIp;
			}
			else if (daCreatedBranch.IsaNetwork.StartsWith("ISARSI"))
			{
				daCreatedBranch.IsaRSIParameter = theResourceManagementBranch.IsaRSIParameter;
			}

			theResourceManagementBranch.AddChild(daCreatedBranch);
		}///AddResourceManagementSubBranch


		//--------------------------------------------------------------------------------------------------
		/// <summary>
		/// Function to add management channels in resource management branch
		/// </summary>
		//--------------------------------------------------------------------------------------------------
		private void AddResourceManagementChildren(ZalveLiaDaAddressSpaceElement daResourceManagement)
		{
			//--- Create sub-branch called 'Diagnostics' ---//

			ZalveLiaDaAddressSpaceElement daDiag = null;
			AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.Diagnostics, daResourceManagement, ref daDiag);

			// Communication average time
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CommAverageTime,
				"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Communication max time
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CommMaxTime,
				"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Communication min time
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CommMinTime,
				"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Communication number
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CommNumber,
				"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Request number
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RequestNumber,
				"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Request number pending
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RequestNumberPending,
				"DINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

			// Counting OTHER requests pending
			AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.ScheduledOthersRequestsPending,
				"DINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);		

			// The Diagnostics counters above always exist. Everything from here on, including the
			// Safety and Security branches, depends on the management flag.
			if (managementVariable)
			{
				// Info 2
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.Info2, 
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				// resource CRC mismatch
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.ResourceCrcMismatch, 
					"BOOL", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				//Command status
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CommandStatus,
					"SINT", daDiag, EnumAccessRights.READWRITEABLE, true,true);
				// Call Stack
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCallStack,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				// List of Breakpoint
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetBreakpointList,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				// Downloading Resource File Name
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadingResFile,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,false);

				// Percentage of Resource File Download
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadingResPercentage,
					"REAL", daDiag, EnumAccessRights.READWRITEABLE, true,false);

				//Downloading Project File Name
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectFile,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,false);

				// Percentage of Project File Download
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadingProjectPercentage,
					"REAL", daDiag, EnumAccessRights.READWRITEABLE, true,false);

				// Target Resource Capabilities
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetResourceCapabilities,
					"DINT", daDiag, EnumAccessRights.READWRITEABLE, false,true);

				//--- Compile Date/Crc/Version
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CompileDate,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,false);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CompileCrc,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CompileVersion,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,false);

				//--- Running Date/Crc/Version
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RunningDate,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,true);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RunningCrc,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,true);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RunningVersion,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				//--- Stored Date/Crc/Version
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.StoredDate,
					"STRING", daDiag, EnumAccessRights.READWRITEABLE, true,true);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.StoredCrc,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,true);
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.StoredVersion,
					"UDINT", daDiag, EnumAccessRights.READWRITEABLE, true,true);

				//--- Create sub-branch called 'Safety' ---//
				ZalveLiaDaAddressSpaceElement daS = null;
				AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.Safety, daResourceManagement, ref daS);

				// Loading Symbol Table File
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.LoadSymbols,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,false);

				// Running Status
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RunningStatus,
					"SINT", daS, EnumAccessRights.READWRITEABLE, true,true);

				// Offline Download
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OffLineDownload,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Off-line Download and Save
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OffLineDownloadAndSave,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				// On-line Change Configure
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigure,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//On-line Change Configure and Save
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeConfigureAndSave,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//On-line Change Download For Agreement
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeDownloadForAgreement,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//On-line Change Accept
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeAccept,
					"BOOL", daS, EnumAccessRights.READWRITEABLE, false,true);

				//On-line Change AcceptAndSave
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OnLineChangeAcceptAndSave,
					"BOOL", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Save Resource Code
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.SaveResourceCode,
					"UDINT", daS, EnumAccessRights.READWRITEABLE, false,true);

				// Off-line Upload File
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.OffLineUploadFiles,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Hot Restart Freeze
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.HotRestartFreeze,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Hot Restart Restore
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.HotRestartRestore,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Restore
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.Restore,
					"BOOL", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Set Break Point
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.SetBreakPoint,
					"STRING", daS, EnumAccessRights.READWRITEABLE, false,true);

				//Force Transition
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.ForceTransition,
					"BOOL", daS, EnumAccessRights.READWRITEABLE, false,true);

				// Get Cycle Time
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CycleTime,
					"REAL", daS, EnumAccessRights.READWRITEABLE, true,true);
				// Get Focused FB name
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CurrentBreakFBname,
					"STRING", daS, EnumAccessRights.READWRITEABLE, true,false);

				//--- Customer Special Command
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.CustomCommand, "STRING", daS, 
					EnumAccessRights.READWRITEABLE, false,true);

				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandServerState, "UINT32", daS, 
					EnumAccessRights.READWRITEABLE, true,true);

				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCode, "UINT32", daS, 
					EnumAccessRights.READWRITEABLE, true,true);

				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.GetCustomCommandReturnCodeString, "STRING", daS, 
					EnumAccessRights.READWRITEABLE, true,true);
				//--- Customer Special Command

				//--- Create sub-branch called 'Security' ---//
				ZalveLiaDaAddressSpaceElement daSec = null;
				AddResourceManagementSubBranch(ZalveLia.OPC.Globalization.ManagementVar.Security, daResourceManagement, ref daSec);

				//Download Symbol Table
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.DownloadSymbolTable,
					"STRING", daSec, EnumAccessRights.READWRITEABLE, false,true);
				//Remove Breakpoint
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RemoveBreakpoint,
					"STRING", daSec, EnumAccessRights.READWRITEABLE, false,true);
				//Remove All Breakpoints
				AddManagementVariable(ZalveLia.OPC.Globalization.ManagementVar.RemoveAllBreakpoint,
					"BOOL", daSec, EnumAccessRights.READWRITEABLE, false,true);
			}///if Management        
		}///AddResourceManagementChildren


		/// <summary>
		/// handles symbol table information reading
		/// </summary>
		internal void ReadSymbolTableOfResource(ResourceDescriptor theResourceInfo, 
												System.Collections.Hashtable theComplementSymbolTable)
		{
			string line="Bad Food";

			try
			{
                // The type, POU and IO tables are per resource. They are cleared before each read,
                // so indices from one symbol table never resolve against another.
                isaProTypeTableList.Clear();
                isaProPOUTableList.Clear();
                isaProPOUTableListForTarget.Clear();
                isaProIOVariableTableList.Clear();
                isaProUserFuncTableList.Clear();

				lastTypeAdded = -1;
				resourceCRC = 0;

                // Remove the function block instances already stored for this resource
                string		keyStartWith = theResourceInfo.ResNumber.ToString()+","; 
                // The keys to remove are collected first, because a Hashtable cannot be changed
                // while it is being enumerated.
                ICollection keys = isaProFBinstanceTableList.Keys;
                List<string> keyToRemove = new List<string>();
                foreach (string aKey in keys)
                {
                    if (aKey.StartsWith(keyStartWith, StringComparison.Ordinal))
                    {
                        keyToRemove.Add(aKey);
                    }
                }
                foreach (string aKey in keyToRemove)
                {
                    isaProFBinstanceTableList.Remove(aKey);
                }

                // Save previous scan counters
				lastAddedBranchCount = theResourceInfo.AddedBranchCount;
				lastUpdatedBranchCount = theResourceInfo.UpdatedBranchCount;
				lastAddedLeafCount = theResourceInfo.AddedLeafCount;
				lastUpdatedLeafCount = theResourceInfo.UpdatedLeafCount;
				// Reset counters
				addedBranchCount = 0;
				updatedBranchCount = 0;
				addedLeafCount = 0;
				updatedLeafCount = 0;

				daResourceManagement = theResourceInfo.ResourceManagementBranch;
				daDRVariable = theResourceInfo.ResourceDRVBranch;

				// Search for 'RDCC' and 'RESOURCE' and get the offset
                // Read RDCC in header 256 bytes Resource Table
                BinaryReader pLibFile = new BinaryReader(File.Open(theResourceInfo.SymbolTablePath, FileMode.Open));

				// Load the rdcc header
				Str_rdcc rdccHead = new Str_rdcc (16);

				rdccHead.tgtname = pLibFile.ReadChars(16);

				string targetName = new String(rdccHead.tgtname);
				targetName = targetName.Replace("\0","");  

                // The byte order comes from the project database and not from the file, so a
                // missing database entry is read as little-endian.
                bool isTargetBigEndian = GetTargetEndian(theResourceInfo.ConfigName, theResourceInfo.ProjectPath, targetName);

				// Swap the byte order when the target endianness differs from the host one
                if (BitConverter.IsLittleEndian == isTargetBigEndian) // big endian target
                {
                    rdccHead.rdcc = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.crc_rdcc = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.crc_module = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.id = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.size = ReadLittleEndianUInt32 (pLibFile);
				    rdccHead.datasize = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.offset_to_res_name = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.offset_to_mod_name = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.offset_to_data = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.date = ReadLittleEndianUInt32 (pLibFile);
                    rdccHead.vers = ReadLittleEndianUInt32 (pLibFile);
                }
                else
                {
                    rdccHead.rdcc = pLibFile.ReadUInt32();
                    rdccHead.crc_rdcc = pLibFile.ReadUInt32();
                    rdccHead.crc_module = pLibFile.ReadUInt32();
                    rdccHead.id = pLibFile.ReadUInt32();
                    rdccHead.size = pLibFile.ReadUInt32();
					rdccHead.datasize = pLibFile.ReadUInt32();
                    rdccHead.offset_to_res_name = pLibFile.ReadUInt32();
                    rdccHead.offset_to_mod_name = pLibFile.ReadUInt32();
                    rdccHead.offset_to_data = pLibFile.ReadUInt32();
                    rdccHead.date = pLibFile.ReadUInt32();
                    rdccHead.vers = pLibFile.ReadUInt32();
                }

				// Store the position and the structure in the ressource table
				string key = theResourceInfo.IpAddress + ",";
				key += theResourceInfo.ResNumber;
				if (!resourceRdccTable.Contains(key))
				{
					resourceRdccTable.Add(key, rdccHead);
				}
				else
				{
					resourceRdccTable[key] = rdccHead;
				}

				// Go to the name of the resource in the symbol table file
				pLibFile.BaseStream.Seek(rdccHead.offset_to_res_name, SeekOrigin.Begin);

                // The name is collected behind a dummy first character that is stripped
                // afterwards. Characters are decoded as UTF-8, the BinaryReader default.
                char currentChar = 'A';	// dummy char to start : guarantee the test is Non-zero
                string res = new string (currentChar, 1);

                // Read the name of the resource
				do
				{
					currentChar = pLibFile.ReadChar();
					if (currentChar != 0)
					{
						res += currentChar;
					}
				}
				while ((currentChar != 0) || 
						(
							(res.Length > 256) 
						)
						);

				string resourceName = res.Remove(0, 1);	// removed the dummy char

                // Release the Stream
                pLibFile.Close();	// close file oepn as a binary

                OpcForm.OPCLog.Info("        Reading Symbol table of resource : " + resourceName + ", File : " + theResourceInfo.SymbolTablePath);
				OpcForm.OPCLog.Info("        Resource target name : "+ targetName);
				if (isTargetBigEndian)
				{
					OpcForm.OPCLog.Info("        Target is big endian");
				}
				else
				{
					OpcForm.OPCLog.Info("        Target is little endian");
				}

				// The binary header at the start of the file is read again as text. Lines before
				// the first section header fall into section NONE and are ignored.
				SymbolTableSection lastReadSection = SymbolTableSection.NONE;
				SymbolTableSection previousReadSection = SymbolTableSection.NONE;

				System.IO.StreamReader symbolTableFile = System.IO.File.OpenText (theResourceInfo.SymbolTablePath);
				line = symbolTableFile.ReadLine();

				// Read the file after decoding the header part
				while (line != null)
				{
					// On a header line the section changes, so lastReadSection differs from
					// previousReadSection and the header itself is not parsed. A bracket line with
					// an unknown name switches to NONE.
					lastReadSection = IsSymbolTableSectionHeader(line, lastReadSection);

					// Only lines inside a section are loaded, the header line itself is skipped
					if (lastReadSection == previousReadSection)
					{
						// The sections are applied in the order they appear in the file. TYPE and
						// POU must come before VARIABLE, because variables resolve their types and
						// POUs from the tables filled earlier.
						switch (lastReadSection)
						{
							case SymbolTableSection.MAIN:
								LoadMainSection(line);
								break;
							case SymbolTableSection.TYPE:
								LoadTypeSection(line);
								break;
							case SymbolTableSection.POU:
								LoadPOUSection(line);
								break;
							case SymbolTableSection.VARIABLE:
								// The reader is passed along but not used by LoadVarSection.
								// Structure and array lookups open the file again by path in
								// GetMemoryAndPhysicalVa.
								LoadVarSection(line, theResourceInfo.ResourceBranch, symbolTableFile, 
									theResourceInfo.SymbolTablePath, theComplementSymbolTable);
								break;
						}
					}
					previousReadSection = lastReadSection;
					line = symbolTableFile.ReadLine(); // Read next line
				}///while

			    // Close the file symbol table file.
			    symbolTableFile.Close();

                OpcForm.OPCLog.Info("        End reading Symbol table of resource : " + resourceName);

				// Find variables deleted
				var totalLeafCount = lastAddedLeafCount + lastUpdatedLeafCount;
				uint		deletedLeafCount=0;
				if (totalLeafCount > updatedLeafCount)
				{
					deletedLeafCount = totalLeafCount - updatedLeafCount;
				}
                OpcForm.OPCLog.Info("Variable added = " + addedLeafCount + ", Variable disabled = " + deletedLeafCount + ", Variable updated = " + updatedLeafCount + ", FB count = " + isaProFBinstanceTableList.Count + ", Types count = " + isaProTypeTableList.Count + ", POU count = " + isaProPOUTableList.Count);

				// Update scan counters
				theResourceInfo.AddedBranchCount = addedBranchCount;
				theResourceInfo.UpdatedBranchCount = updatedBranchCount;
				theResourceInfo.AddedLeafCount = addedLeafCount;
				theResourceInfo.UpdatedLeafCount = updatedLeafCount;

			}
			catch (Exception ex)
			{
			    // Any parse error ends the read of this resource. Variables read before the bad
			    // line stay in the tree, and the scan counters are not stored.
			    OpcForm.OPCLog.Error("        Error in ReadSymbolTableOfResource, line:" + line + ex.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString() + "4");
			}
		}///ReadSymbolTableOfResource

		/// <summary>
		/// Reads an unsigned 32 bits value and swaps its byte order
		/// </summary>
		/// <returns></returns>
		uint ReadLittleEndianUInt32 (BinaryReader reader)
		{

			// read data
			uint result = reader.ReadUInt32();

			// swap the byte order
			byte[] resultBytes = BitConverter.GetBytes (result);
			// Reverses the 4 bytes of the value as read in host order, so the value comes out in
			// the other byte order.
			byte[] convertedResultBytes = new byte[resultBytes.Length];

			convertedResultBytes[0] = resultBytes [3];
			convertedResultBytes[1] = resultBytes [2];
			convertedResultBytes[2] = resultBytes [1];
			convertedResultBytes[3] = resultBytes [0];

			return BitConverter.ToUInt32 (convertedResultBytes, 0);				
		}

		/// <summary>
		/// Function to find the next section in symbol table for the function ReadSymbolTableOfResource
		/// </summary>
		/// <param name="sLine"></param>
		/// <param name="previousSymbolTableSection"></param>
		/// <returns></returns>
		private SymbolTableSection IsSymbolTableSectionHeader(string sLine, SymbolTableSection previousSymbolTableSection)
		{
			SymbolTableSection eSTS = previousSymbolTableSection;
			// Only lines that begin with '[' can change the section, and the header must match
			// exactly, case included. Example: "[Main]" switches to NONE.
			if (sLine.IndexOf("[", 0) == 0)
			{
				// MainSection
				if (string.Compare(sLine, TX_SECTION_MAIN) == 0)
				{
					OpcForm.OPCLog.Debug("        Beginning Read [MAIN] section");
					eSTS = SymbolTableSection.MAIN;
				}
					// PouSection
				else if (string.Compare(sLine, TX_SECTION_POU) == 0)
				{
					OpcForm.OPCLog.Debug("        Beginning Read [POU] section");
					eSTS = SymbolTableSection.POU;
				}
					// TypeSection
				else if (string.Compare(sLine, TX_SECTION_TYPE) == 0)
				{
					OpcForm.OPCLog.Debug("        Beginning Read [TYPE] section");
					eSTS = SymbolTableSection.TYPE;
				}
					// VariableSection
				else if (string.Compare(sLine, TX_SECTION_VAR) == 0)
				{
					OpcForm.OPCLog.Debug("        Beginning Read [VARIABLE] section");
					eSTS = SymbolTableSection.VARIABLE;
				}
				else
				{
					eSTS = SymbolTableSection.NONE;
				}
			} ///sLine.IndexOf("[", 0) == 0
			return eSTS;
		} ///IsSymbolTableSectionHeader


		/// <summary>
		/// Function to load the main section of the resource symbol table file.
		/// </summary>
		/// <param name="line"></param>
		private void LoadMainSection(string line)
		{
			// Founds the unique idenfication number
			if (line.IndexOf("RESOURCE=") == 0)
			{
				// The CRC is the hexadecimal field after the last comma. Example:
				// "RESOURCE=name,3,1A2B" gives 0x1A2B. A line without a comma leaves the previous
				// CRC unchanged.
				int lastCommaIndex = line.LastIndexOf(",")+1 ;

				if (lastCommaIndex > 0)
				{
					string		s = line.Substring(lastCommaIndex, line.Length - lastCommaIndex);
					// Parse the hexadecimal CRC
					resourceCRC = System.Convert.ToUInt32(s, 16);
				}///if (lastCommaIndex > 0)
			}///if (line.IndexOf("RESOURCE=") == 0)
		}///LoadMainSection


		/// <summary>
		/// Function to load the POU section of a resource symbol table file.
		/// </summary>
		/// <param name="sLine"></param>
		private void LoadPOUSection(string sLine)
		{

			// POU lines have the form "P<number>=name,kind,...". The first character is tested
			// before the '=', and an empty line throws, which ends the whole symbol table read.
			if (sLine.Contains("=") && sLine[0] == 'P')
			{
				uint pouNumber = System.Convert.ToUInt32(sLine.Substring(1, sLine.IndexOf("=") - 1));
				// Number 0 and numbers already present are rejected and logged as duplicates.
				if (pouNumber > 0 && isaProPOUTableList[pouNumber] == null)
				{
					string restLine = sLine.Substring(sLine.IndexOf("=") + 1);
					if (restLine.Contains(","))
					{
						// Get the name of the POU 
						string pouName = restLine.Substring(0, restLine.IndexOf(","));
						if (pouName.Length > 0)
						{
							pouName = pouName.ToLowerInvariant();
							isaProPOUTableList.Add(pouNumber, pouName);
						}

						// Get the type of the POU 
						string rstLine1 = restLine.Substring(restLine.IndexOf(",") + 1);
						if (rstLine1.Length > 0)
						{
							// Kind 'F' marks a user function. The name is recorded even when it is
							// empty.
							if (rstLine1[0] == 'F')
							{
								isaProUserFuncTableList.Add(pouName);
							}
						}

						// Get the language of the POU
						uint languageCodeOfCurrentPOU = GetPouLanguageCode(sLine);
						// Only POUs whose language is neither C (2) nor 0 are treated as running
						// on the target. Only these get a POU management branch.
						if (languageCodeOfCurrentPOU != POU_LANGUAGE_C && languageCodeOfCurrentPOU != 0)
						{
							// Get the index of the POU 
							uint pouIndex = GetPouIndexCode(sLine);
							if (pouIndex > 0)
							{
								isaProPOUTableListForTarget.Add(pouIndex, pouName);
							}
						}
					}
				}
				else
				{
					OpcForm.OPCLog.Error("Error: POU already exist, Index: " + pouNumber);
				}
			}
		}///LoadPOUSection


		/// <summary>
		/// This function analyzes the TYPE section of a symbol table file in order to add the types to a global hash
		/// table : isaProTypeTableList.
		/// </summary>
		/// <param name="sLine"></param>
		protected virtual void LoadTypeSection(string sLine)
		{
			// Type lines are "T<idx>=name,dataType,size,simpleType[,arrayData...]". Field lines
			// "F<idx>=name,typeIdx,vaOffset[,strSize]" attach to the last type read.
			if (sLine.Contains("=") && sLine.Contains(LowerMonitoringArray) == false)
			{
				// When a new type is read in the descriptor file
				if (sLine[0] == 'T')
				{
					int idTypeIndex = System.Convert.ToInt32(sLine.Substring(1, sLine.IndexOf("=") - 1));
					if (idTypeIndex > 0 && isaProTypeTableList[idTypeIndex] == null)
					{
						string sDescriptor = sLine.Substring(sLine.IndexOf("=") + 1);
						if (sDescriptor.Contains(","))
						{
							// Find type's name
							string sRestOfLine = sDescriptor.Substring(sDescriptor.IndexOf(",") + 1);
							sDescriptor = sDescriptor.Substring(0, sDescriptor.IndexOf(","));
							if (sDescriptor.Length > 0)
							{
								IsaProType type = new IsaProType();
								{
									type.Name = sDescriptor;

									// Parse the fields of the type
									Type tempType = Type.GetType("ZalveLia.OPC.DA.IsaProTypeField");
									// Walks the comma fields in IsaProTypeField enum order. The
									// enum values must equal the field positions in the line.
									for (int indice = 0; indice < Enum.GetValues(tempType).Length; indice++)
									{
										switch (indice)
										{
											// IXLTYPE
											case ((int)IsaProTypeField.DataStructureType):
												if (sRestOfLine.Contains(","))
												{
													type.DataType = (DataStructureType)Convert.ToInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
												}
												break;
											// SIZE
											case ((int)IsaProTypeField.IsaSize):
												if (sRestOfLine.Contains(","))
												{
													type.IsaSize = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
												}
												break;
											// TYPVAR1
											case ((int)IsaProTypeField.IsaVariableIXLSimpleType):
												int PlcType = 0;
												if (sRestOfLine.Contains(","))
												{
													PlcType = Convert.ToInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
												}
												else
												{
													PlcType = Convert.ToInt32(sRestOfLine);
												}

												// security first
												Type varIxlType = Type.GetType("ZalveLia.OPC.DA.IsaVariableIXLSimpleType");
												// Simple type codes at or beyond the enum length
												// leave PlcType at its default. The check assumes
												// the enum values run from 0 without gaps.
												if (PlcType < Enum.GetValues(varIxlType).Length)
													type.PlcType = (IsaVariableIXLSimpleType)(byte)PlcType;
												break;
											// ARRAY DATA
											case ((int)IsaProTypeField.IsaArrayData):
												// Array data is element count, element type index,
												// dimension count, then one min,max pair per
												// dimension. Example: "10,5,1,0,9" is 10 elements of
												// type 5 over [0..9].
												if (sRestOfLine.Contains(","))
												{
													type.ArrayNbElements = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
													sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
													if (sRestOfLine.Contains(","))
													{
														type.ArrayIXLType = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
														sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
														if (sRestOfLine.Contains(","))
														{
															type.ArrayNbDimension = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
															sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
															for (uint jj = 0; jj < type.ArrayNbDimension; jj++)
															{
																uint dimMin = 0, dimMinBom = 0;
																if (sRestOfLine.Contains(","))
																{
																	dimMin = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
																	sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
																}
																if (sRestOfLine.Contains(","))
																{
																	dimMinBom = Convert.ToUInt32(sRestOfLine.Substring(0, sRestOfLine.IndexOf(",")));
																	sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
																}
																else
																{
																	// no comma, last value of the line
																	dimMinBom = Convert.ToUInt32(sRestOfLine);
																}
																// A range with max below min is dropped without a
																// message, so GetDimensionList can end up shorter
																// than ArrayNbDimension.
																if (dimMinBom >= dimMin)
																{
																	ArrayRange range = new ArrayRange();
																	range.minimum = dimMin;
																	range.maximum = dimMinBom;
																	type.AddDimension(range);
																}
															}
														}
													}
												}
												break;
										}
										if (sRestOfLine.Contains(","))
										{
											sRestOfLine = sRestOfLine.Substring(sRestOfLine.IndexOf(",") + 1);
											// Non-array types stop after the simple type field.
											// Any trailing text is ignored.
											if (indice == ((int)IsaProTypeField.IsaVariableIXLSimpleType) && type.DataType != DataStructureType.Array)
											{
												// No array
												break;
											}
										}
										else
										{
											break;
										}
									}
								} 
								//add IsaProType here
								isaProTypeTableList.Add(idTypeIndex, type);

								// The type named "BOOL" is published on the address space root.
								// Its shared BooleanType is replaced by each symbol table read.
								if (type.Name == "BOOL")
								{
									// Store type of IXL BOOL
									IsaDaAddressSpaceRoot tempDaRoot = (IsaDaAddressSpaceRoot)Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot;
									tempDaRoot.BooleanType = type;
								}
								// The F lines that follow attach to this type. A rejected T line
								// leaves the previous type as the target of its F lines.
								lastTypeAdded = idTypeIndex;
							}
						}
					}///if
					else
					{
						OpcForm.OPCLog.Error("Error: Type already exist, Index: " + idTypeIndex);
					}
				}///if
				else if (sLine[0] == 'F' && lastTypeAdded >= 0)
				{
					// Stock the position struct in the proisaTypeTableList
					string structString = sLine.Substring(sLine.IndexOf("=") + 1);
					if (structString.Contains(","))
					{
						string restLine = structString.Substring(structString.IndexOf(",") + 1);
						structString = structString.Substring(0, structString.IndexOf(","));
						if (structString.Length > 0)
						{
                            int indexProType = -1;
                            uint vaOffset = 0;
                            uint stringSize = 0;

							// Walks the field line in IsaProFieldOfComplex enum order: type index,
							// VA offset, string size.
							Type tempType = Type.GetType("ZalveLia.OPC.DA.IsaProFieldOfComplex");
							for (int indice = 0; indice < Enum.GetValues(tempType).Length; indice++)
							{
								switch (indice)
								{
									case ((int)IsaProFieldOfComplex.IndexProType):
										if (restLine.Contains(","))
                                        {
                                            indexProType = Convert.ToInt32(restLine.Substring(0, restLine.IndexOf(",")));
                                        }
										break;
									case ((int)IsaProFieldOfComplex.VAOffset):
										if (restLine.Contains(","))
                                        {
                                            vaOffset = Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(",")));
                                        }
                                        else
                                        {
                                            vaOffset = Convert.ToUInt32(restLine);
                                        }
										break;
									case ((int)IsaProFieldOfComplex.FieldStringSize):
										if (restLine.Length > 0)
                                        {
                                            stringSize = Convert.ToUInt32(restLine);
                                        }
										break;
								}
								if (restLine.Contains(","))
								{
									restLine = restLine.Substring(restLine.IndexOf(",") + 1);
								}
								else
								{
									break;
								}
							}
							// Store the descriptor of the member in the structure to which it belongs.
							IsaProType ptrSubfield = (IsaProType)isaProTypeTableList[indexProType];
							IsaProType ptrLastType = (IsaProType)isaProTypeTableList[lastTypeAdded];
							if (ptrSubfield != null && ptrLastType != null)
							{
								IsaProFieldOfComplexType fieldDescriptor = new IsaProFieldOfComplexType(structString, ptrSubfield, vaOffset, stringSize);
								ptrLastType.AddChildField(fieldDescriptor);
							}
						}
					}
				}///else
			}
		}///LoadTypeSection


		/// <summary>
		/// This function analyzes the VAR section of a symbol table file in order to add the variables to the
		/// address space of the resource.
		/// </summary>
		/// <param name="sLine"></param>
		private void LoadVarSection(string sLine, ZalveLiaDaAddressSpaceElement resourceElement, 
			System.IO.StreamReader symbolTableFile, string theSymbolTablePath, System.Collections.Hashtable theComplementSymbolTable)
		{
			// Variable lines are "V<idx>=name,pouIdx,hexVA,typeIdx,region,...". Each field below
			// is taken in IsaProVariableField enum order.
			if (sLine.Contains("=") && sLine[0] == 'V')
			{
				string sDescriptor = sLine.Substring(sLine.IndexOf("=") + 1);
				// Find variable's name
				string pouName = "";
				if (sDescriptor.Contains(","))
				{
					string restLine = sDescriptor.Substring(sDescriptor.IndexOf(",") + 1);
					sDescriptor = sDescriptor.Substring(0, sDescriptor.IndexOf(","));
					bool phyOrInternalVariables = true;

					//----------------------------------------------------------------------------------------
					// Rules to discard useless variables
					//----------------------------------------------------------------------------------------
					if (sDescriptor.Length == 0 )
					{
						phyOrInternalVariables = false;
					}
						// Unused flag ?
					else if (String.Compare(sDescriptor, "FALSE", false) == 0)
					{
						phyOrInternalVariables = false;
					}
						// Unused flag ?
					else if (String.Compare(sDescriptor, "TRUE", false) == 0)
					{
						phyOrInternalVariables = false;
					}
						// local to FB/COLLECT/GROUP in runtime, upper CASE __DEL or __DEL
					else if (sDescriptor.Contains("__DEL__") == true || sDescriptor.Contains("__del__") == true)
					{
						phyOrInternalVariables = false;
					}
						// Fake FB for Inline code, upper or lower case
					else if (sDescriptor.Contains("__FAKECFB_") == true || sDescriptor.Contains("__fakecfb_")== true)
					{
						phyOrInternalVariables = false;
					}
						// Without management variables, everything starting with "_" except "__SYSVA_" (internal) is hidden
					else if(managementVariable == false)
					{
						if (sDescriptor[0] == '_' && !sDescriptor.Contains("__SYSVA_"))
						{
							phyOrInternalVariables = false;
						}
					}
						// This variable if of type PHY (physical) and doesn't have to be exposed to OPC client
					else if (sDescriptor.StartsWith(PhysicalVar, StringComparison.OrdinalIgnoreCase) == true)
					{
						/// we need to read the Physical VA first then update C/M relative variables' PhyVA
						phyOrInternalVariables = false;
					}

					// All rules are passed, variable is of valid type
					if (phyOrInternalVariables)
					{
						// Register variable
						// Name Field  
						ZalveLiaDaAddressSpaceElement aElement = new ZalveLiaDaAddressSpaceElement();
			
						// store the name in lower case
						aElement.Name = sDescriptor.ToLowerInvariant();

						aElement.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
						aElement.IsaTargetResNb = resourceElement.IsaTargetResNb;
						aElement.IsaNetwork = resourceElement.IsaNetwork;
						if (aElement.IsaNetwork.StartsWith("ETCP"))
						{ 
							aElement.IsaTargetIp = resourceElement.IsaTargetIp;
						}
						else if (aElement.IsaNetwork.StartsWith("ISARSI")) 
						{
							aElement.IsaRSIParameter = resourceElement.IsaRSIParameter;
						}

						Type tempType = Type.GetType("ZalveLia.OPC.DA.IsaProVariableField");
						for (int byteNer = 0; byteNer < Enum.GetValues(tempType).Length; byteNer++)
						{
							switch (byteNer) 
							{
								//the POU's index
								case ((int)IsaProVariableField.POUNb):
									if (restLine.Contains(","))
									{
										uint index = Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(",")));
										if (index > 0)
										{
											// Variables of a POU get the name "pou/var". An
											// unknown POU index keeps the bare name.
											pouName = (string)isaProPOUTableList[index];
											if (pouName != null)
											{
												pouName = pouName.ToLowerInvariant();
												aElement.Name = pouName;
												aElement.Name += "/";
												aElement.Name += sDescriptor.ToLowerInvariant();
											}
										}
									}
									break;

								// the data index address address (hexadecimal)
								case ((int)IsaProVariableField.IsaVarVa):
									if (restLine.Contains(","))
									{
										// Is hexadecimal
										aElement.IsaVarVa = System.Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(",")), 16);
									}
									break;
								// 2 , 3 and 4 is use for the Global Size , because in the IsaProVariabelType we are using the same code for the variable but for
								// this case we dont need it because we not using/implementing a complex type. 
								//************** User Type Index
								case ((int)IsaProVariableField.IxlVarType):
									if (restLine.Contains(","))
									{
										int indexUserType = System.Convert.ToInt32(restLine.Substring(0, restLine.IndexOf(",")));

										IsaProType aIsaProType = (IsaProType)isaProTypeTableList[indexUserType];
										if (aIsaProType != null)
										{
											aElement.IsaVarObjectType = aIsaProType;
											// Simple variables are added right away in the type
											// case. The region and string size fields that follow
											// change the element after it is already in the tree.
											if (IsVariableSimpleInitField(aElement, EnumAccessRights.READWRITEABLE, true))
											{
												aElement.IsaBlockVa = 0;
												aElement.IsaBlockSize = 0;
												// Driver variables go under the DRV branch, which
												// must have been set up before this read.
												if (sDescriptor.StartsWith(LowerDRVVar, StringComparison.OrdinalIgnoreCase))
												{
													if (daDRVariable.AddOrChangeChild(aElement))
													{
														TouchAddedItemStatistics(aElement);
													}
													else
													{
														TouchUpdatedItemStatistics(aElement);
													}
												}
												else 
												{
													if (resourceElement.AddOrChangeChild(aElement))
													{
														TouchAddedItemStatistics(aElement);
													}
													else
													{
														TouchUpdatedItemStatistics(aElement);
													}
												}
											}
											else if (aIsaProType.DataType == DataStructureType.Array)	////2 is IXL declared array
											{
												EnumIsaVarMemory memory = EnumIsaVarMemory.UNKNOWN;
												uint physicalVa = 0;

												String arrayName = aElement.Name;
												// The POU prefix is removed, because __PHY_ entries
												// are named without it.
												arrayName = arrayName.Replace(pouName+"/","");
												GetMemoryAndPhysicalVa(ref memory, ref physicalVa, restLine, theSymbolTablePath, arrayName, aElement.IsaVarVa);

												aElement.IsaVarMemory = memory;
												aElement.IsaVarPhysicalVa = physicalVa;
												// Only create block if single members are not locked and the variable is not physical
												if (lockSingleMember == 0 && physicalVa == 0 )
												{
													aElement.IsaBlockVa = aElement.IsaVarVa;
													aElement.IsaBlockSize = aElement.IsaVarObjectType.IsaSize;
												}
												else
												{
													aElement.IsaBlockVa = 0;
													aElement.IsaBlockSize = 0;
												}
												int nested_lvl = 0;
												if (physicalVa == 0)
												{
													CreateArrayVariable(nested_lvl, aElement, resourceElement,
														resourceElement.ItemId, false, theComplementSymbolTable, false);
												}
												else
												{
													CreateArrayVariable(nested_lvl, aElement, resourceElement,
														resourceElement.ItemId, true, theComplementSymbolTable, false);
												}
											} 
											else if (aIsaProType.DataType == DataStructureType.Structure)	// 3 declared structure
											{
												EnumIsaVarMemory memory = EnumIsaVarMemory.UNKNOWN;
												uint physicalVa = 0;


												// Structures whose type name is a user or system POU
												// are function block instances. They are never read
												// as one block.
												bool isLibVar = isaProPOUTableList.ContainsValue(aIsaProType.Name);
												isLibVar |= isaProSysPOUTableList.ContainsValue(aIsaProType.Name);

												String structName = aElement.Name;
												structName = structName.Replace(pouName+"/","");
												GetMemoryAndPhysicalVa(ref memory, ref physicalVa, restLine, theSymbolTablePath, structName, aElement.IsaVarVa);

												aElement.IsaVarMemory = memory;
												aElement.IsaVarPhysicalVa = physicalVa;
												// Only create block if not lock single member or physical, and not a library variable
												if ((lockSingleMember == 0 || physicalVa != 0) && !isLibVar)
												{
													aElement.IsaBlockVa = aElement.IsaVarVa;
													aElement.IsaBlockSize = aElement.IsaVarObjectType.IsaSize;
												}
												else
												{
													aElement.IsaBlockVa = 0;
													aElement.IsaBlockSize = 0;
												}

												int nested_lvl = 0;
												if (physicalVa == 0)
												{
													CreateStructureVariable(nested_lvl, aElement, resourceElement, false, theComplementSymbolTable);
												}
												else
												{
													CreateStructureVariable(nested_lvl, aElement, resourceElement, true, theComplementSymbolTable);
												}
											}
										}
									}///if (restLine.Contains(","))
									break;
								// Memory map region (Input or output or internal)
								case ((int)IsaProVariableField.MemoryRegion):
									if (restLine.Contains(","))
									{
										string regionTag = restLine.Substring(0, restLine.IndexOf(","));

										bool foundIO = false;

										// Note / sLine is an input or output
										if (String.Equals(regionTag, "I", StringComparison.OrdinalIgnoreCase))
										{
											aElement.IsaVarMemory = EnumIsaVarMemory.INPUT;
											foundIO = true;
										}
										else if (String.Equals(regionTag, "O", StringComparison.OrdinalIgnoreCase))
										{
											aElement.IsaVarMemory = EnumIsaVarMemory.OUTPUT;
											foundIO = true;
										}
										else
										{
											aElement.IsaVarMemory = EnumIsaVarMemory.INTERNAL;
										}

										// This deals with the case where the POU is defined in another library 
										// and all physical variable of external POU is not shown in the symbol table file
										// if found the VA from .DRV table, 
										if (foundIO)
										{
											// if found io variable, add it in the hash which store all io variable
											isaProIOVariableTableList.Add(aElement.Name, aElement);
										}
										else 
										{
											// it was internal, the physical Va must be calculated in function of the hexa VA address
											// we must add a "1" in front of the variable
											BitArray aBitArray = new BitArray(BitConverter.GetBytes(aElement.IsaVarVa));
											// Internal variables get bit 31 of the VA set as their
											// physical address. Example: VA 0x1234 gives
											// 0x80001234. The same rule is used for array elements
											// and structure fields.
											aBitArray.Set(aBitArray.Length-1,true);
											byte[]	resultByte = new byte[aBitArray.Length];
											aBitArray.CopyTo(resultByte, 0);
											aElement.IsaVarPhysicalVa = BitConverter.ToUInt32 (resultByte, 0);
										}
									}
									break;
								//.............................
								case ((int)IsaProVariableField.Line):
									break;
								//............................
								case ((int)IsaProVariableField.PageNb):
									break;
								//Data size for a string.
								case ((int)IsaProVariableField.IsaVarSize):
									// Add 3 bytes to the the descriptor address because string have 3 extra bytes that go with 2 pointers
										if (aElement.IsaVarIXLSimpleType == IsaVariableIXLSimpleType.IsaString)
										{
											if (restLine.Contains(","))
											{
												aElement.IsaVarSize = System.Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(","))) + 3;
											}
											else
											{
												aElement.IsaVarSize = System.Convert.ToUInt32(restLine) + 3;
											}
										}
									break;
								default:
									break;
							}///switch
							if (restLine.Contains(","))
							{
								restLine = restLine.Substring(restLine.IndexOf(",") + 1);
							}
							else
							{
								break;
							}
						}///for (int byteNer = 0; byteNer < value.Length - 1; byteNer++)
					} ///iphyOrInternalVariables
					else if (sDescriptor.Length > 0 && sDescriptor.StartsWith(PhysicalVar, StringComparison.OrdinalIgnoreCase))
					{
						// A __PHY_ line supplies the physical VA of an IO variable read earlier.
						// Its name is built as "pou/name" in lower case to match the IO table key.
						sDescriptor = sDescriptor.Replace(PhysicalVar, "");
						sDescriptor = sDescriptor.ToLowerInvariant();

						if (restLine.Contains(","))
						{
							uint index = Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(",")));
							if (index > 0)
							{
								pouName = (string)isaProPOUTableList[index];
								if (pouName != null)
								{
									pouName = pouName.ToLowerInvariant();
									pouName += "/";
									sDescriptor = sDescriptor.Insert(0, pouName);
								}
							}///if index 
						}

						// Fill in the Physical VA field
						ZalveLiaDaAddressSpaceElement aPhysicalDescriptor = (ZalveLiaDaAddressSpaceElement)isaProIOVariableTableList[sDescriptor];
						// Physical entries with no matching IO variable are ignored. The IO
						// variable must come before its __PHY_ line in the file.
						if (aPhysicalDescriptor != null)
						{
							Type tempType = Type.GetType("ZalveLia.OPC.DA.IsaProVariableField");
							for (int byteNer = 0; byteNer < Enum.GetValues(tempType).Length; byteNer++)
							{
								switch (byteNer) 
								{
									// the data index address address (hexadecimal)
									case ((int)IsaProVariableField.IsaVarVa):
										if (restLine.Contains(","))
										{
											// Is hexadecimal
											aPhysicalDescriptor.IsaVarPhysicalVa = System.Convert.ToUInt32(restLine.Substring(0, restLine.IndexOf(",")), 16);
										}
										break;
								}///switch
								if (restLine.Contains(","))
								{
									restLine = restLine.Substring(restLine.IndexOf(",") + 1);
								}
								else
								{
									break;
								}
							}///for (int byteNer = 0; byteNer < value.Length - 1; byteNer++)
						}///if (sAddress != null)
					}///else if (sDescriptor.StartsWith(PhysicalVar, true, null))
				}///if (sDescriptor.Length > 0)
			}///if (sLine.Contains("=") == true && sLine[0] == 'V')
		}

		/// <summary>
		/// Converts a driver variable name into its '%' form
		/// </summary>
		/// <returns></returns>
		private string RenameDRV(string drvName)
		{
            // Example: "_io_1_2" gives "%1.2". Every remaining underscore becomes a dot.
            String renamedDrv = drvName.Replace(LowerDRVVar, "%");
			renamedDrv = renamedDrv.Replace("_", ".");

			return renamedDrv;
		}///RenameDRV


        /// <summary>
        /// Counts an item added in the address space
        /// </summary>
        private void TouchAddedItemStatistics(ZalveLiaDaAddressSpaceElement theItem)
		{
			if (theItem.HasChildren)
			{
				addedBranchCount ++;
			} 
			else 
			{
				addedLeafCount ++;
			}
		}///TouchAddedItemStatistics


		private void TouchUpdatedItemStatistics(ZalveLiaDaAddressSpaceElement theItem)
		{
			if (theItem.HasChildren)
			{
				updatedBranchCount ++;
			} 
			else 
			{
				updatedLeafCount ++;
			}
		}///TouchUpdatedItemStatistics


        /// <summary>
        /// The recursive procedure to create array variable of any dimension from a predetermined data block
        /// int nestedLevel : Only used to create spacing in the debug file
        /// ZalveLiaDaAddressSpaceElement arrayVariable : The description of the variable
        /// ZalveLiaDaAddressSpaceElement parent : The description of the parent in the Address Space
        /// bool ioVariable : Specify that is n input/output variable (%I or %Q) and must be cnaged before being sent to the target.
        /// </summary>
        private void CreateArrayVariable(int nestedLevel, ZalveLiaDaAddressSpaceElement arrayVariable,
            ZalveLiaDaAddressSpaceElement parent, string parentID, bool ioVariable,
            System.Collections.Hashtable complementSymbolsList, bool substitutedParent)
        {
            // Types whose dimension list is empty are not added to the tree at all.
            ArrayList al = arrayVariable.IsaVarObjectType.GetDimensionList();

            // Should always be dimension(s)
            if (al.Count > 0)
            {
                int currentElementsNumber = 0;

                //Create the array in the variable tree
                arrayVariable.IoMode = EnumIoMode.NONE;
                arrayVariable.HasChildren = true;
                arrayVariable.IsaVarSize = arrayVariable.IsaVarObjectType.IsaSize;

                // Add the array size declaration to the string
                string elementNamePrefix = arrayVariable.Name + "[";
                for (int dim = 0; dim < arrayVariable.IsaVarObjectType.ArrayNbDimension; dim++)
                {
                    ArrayRange range = (ArrayRange)arrayVariable.IsaVarObjectType.GetDimensionList()[dim];

                    if (dim == 0)
                    {
                        arrayVariable.Name += "[";
                    }
                    arrayVariable.Name += range.minimum + ".." + range.maximum;
                    if (dim == arrayVariable.IsaVarObjectType.ArrayNbDimension - 1)
                    {
                        arrayVariable.Name += "]";
                    }
                    else
                    {
                        arrayVariable.Name += ",";
                    }

                }///for

                arrayVariable.ItemId = parentID + "." + arrayVariable.Name;

                CreateAVariableDimension(nestedLevel, arrayVariable, elementNamePrefix, 0, currentElementsNumber,
                    parentID, parent, ioVariable, complementSymbolsList, substitutedParent);

            }///if (al.Count > 0)
        }///CreateArrayVariable

        /// <summary>
        /// A recursive function used to create arrays of n dimensions.
        /// </summary>
        private int CreateAVariableDimension(int nestedLevel,
                ZalveLiaDaAddressSpaceElement arrayVariable, string childName, int dimension,
                int currentElementsNumber, string parentID, ZalveLiaDaAddressSpaceElement parent, bool ioVariable,
                System.Collections.Hashtable complementSymbolsList, bool substitutedParent)
        {
            nestedLevel++;

            ArrayRange arrayRange = (ArrayRange)arrayVariable.IsaVarObjectType.GetDimensionList()[dimension];

            String formatString = arrayRange.maximum.ToString();

            // uint loop counter. A maximum of uint.MaxValue would never end the loop.
            for (uint cntElement = arrayRange.minimum; cntElement <= arrayRange.maximum; cntElement++)
            {
                String NameStr = childName;

                // Build the index
                String	indexInString = cntElement.ToString();

                // Add the array element index to the element name
                indexInString = indexInString.PadLeft(formatString.Length);
                NameStr += indexInString;

                // The variable is still NOT of the type "array", check one more dimension
                if (dimension + 1 < arrayVariable.IsaVarObjectType.ArrayNbDimension)
                {
                    // Multi-dimension names list indices with commas. Example: "m[1,2]". Elements
                    // are numbered in row-major order through currentElementsNumber.
                    NameStr += ",";

                    // We add a coll to the function to go n+1 dimension
                    currentElementsNumber = CreateAVariableDimension(nestedLevel, arrayVariable, NameStr,
                        dimension + 1, currentElementsNumber,
                        parentID, parent, ioVariable, complementSymbolsList, substitutedParent);
                } ///if (dimension + 1 < arrayVariable.IsaVarObjectType.ArrayNbDimension)
                // This variable IS of the type array, create it
                else if (dimension + 1 == arrayVariable.IsaVarObjectType.ArrayNbDimension)
                {
                    // The variable will be added in the PLC address space
                    ZalveLiaDaAddressSpaceElement plcVariable = new ZalveLiaDaAddressSpaceElement();

                    plcVariable.Name = NameStr;
                    plcVariable.Name += "]";

                    plcVariable.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
                    plcVariable.IsaTargetResNb = arrayVariable.IsaTargetResNb;
                    plcVariable.IsaNetwork = arrayVariable.IsaNetwork;

                    // Copy the memory variable
                    plcVariable.IsaVarMemory = arrayVariable.IsaVarMemory;
                    plcVariable.IsaBlockVa = arrayVariable.IsaBlockVa;
                    plcVariable.IsaBlockSize = arrayVariable.IsaBlockSize;
                    if (plcVariable.IsaNetwork.StartsWith("ETCP"))
                    {
                        plcVariable.IsaTargetIp = arrayVariable.IsaTargetIp;
                    }
                    else if (plcVariable.IsaNetwork.StartsWith("ISARSI"))
                    {
                        plcVariable.IsaRSIParameter = arrayVariable.IsaRSIParameter;
                    }

                    // Calculate the va
                    uint size_of_var = (uint)(currentElementsNumber *
                        arrayVariable.IsaVarObjectType.IsaSize /
                        arrayVariable.IsaVarObjectType.ArrayNbElements);

                    if (arrayVariable.IsaVarObjectType.ArrayNbElements > 0)
                    {
                        // uint.MaxValue marks an indirect (substituted) variable. It is carried
                        // over unchanged instead of adding an offset to it.
                        if (arrayVariable.IsaVarVa != uint.MaxValue)
                        {
                            plcVariable.IsaVarVa = arrayVariable.IsaVarVa + size_of_var;
                        }
                        else
                        {
                            // use max.
                            plcVariable.IsaVarVa = uint.MaxValue;
                        }
                    }
                    else
                    {
                        plcVariable.IsaVarVa = arrayVariable.IsaVarVa;
                    }

                    // is also substituted array
                    if (arrayVariable.isSubstituted == true)
                    {
                        plcVariable.isSubstituted = true;
                        // Substituted arrays track the element offset on their own, relative to
                        // the indirect base.
                        plcVariable.IsaVarVaOffsetIndirect = arrayVariable.IsaVarVaOffsetIndirect + size_of_var;
						string itemName = (arrayVariable.ItemId + "." + plcVariable.Name);
						OpcForm.OPCLog.Info("Substituted Array Element : "+ itemName);
                    }
                    plcVariable.IsaVarVaIndirect = arrayVariable.IsaVarVaIndirect;

                    if (plcVariable.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                    {
                        BitArray aBitArray = new BitArray(BitConverter.GetBytes(plcVariable.IsaVarVa));
                        aBitArray.Set(aBitArray.Length - 1, true);
                        byte[] resultByte = new byte[aBitArray.Length];
                        aBitArray.CopyTo(resultByte, 0);
                        plcVariable.IsaVarPhysicalVa = BitConverter.ToUInt32(resultByte, 0);
                    }
                        // Physical variable
                    else if (arrayVariable.IsaVarObjectType.ArrayNbElements > 0)
                    {
                        // IO elements take their physical address from the array's physical VA
                        // plus the element offset. Other elements use the bit-31 rule on their own
                        // VA.
                        if (ioVariable)
                        {
                            plcVariable.IsaVarPhysicalVa = arrayVariable.IsaVarPhysicalVa +
                                (uint)(currentElementsNumber * arrayVariable.IsaVarObjectType.IsaSize /
                                arrayVariable.IsaVarObjectType.ArrayNbElements);
                        }
                        else
                        {
                            BitArray aBitArray = new BitArray(BitConverter.GetBytes(plcVariable.IsaVarVa));
                            aBitArray.Set(aBitArray.Length - 1, true);
                            byte[] resultByte = new byte[aBitArray.Length];
                            aBitArray.CopyTo(resultByte, 0);
                            plcVariable.IsaVarPhysicalVa = BitConverter.ToUInt32(resultByte, 0);
                        }
                    }
                    else
                    {
                        plcVariable.IsaVarPhysicalVa = arrayVariable.IsaVarPhysicalVa;
                    }

                    currentElementsNumber++;

                    // Copy the type object to the element
                    plcVariable.IsaVarObjectType = (IsaProType)isaProTypeTableList[(int)arrayVariable.IsaVarObjectType.ArrayIXLType];
					if (plcVariable.IsaVarObjectType == null)
					{
						OpcForm.OPCLog.Error("IsaVarObjectType is null, Type:"+arrayVariable.IsaVarObjectType.ArrayIXLType);
					}
					else if (IsVariableSimpleInitField(plcVariable, EnumAccessRights.READWRITEABLE, true))
                    {
						OpcForm.OPCLog.Debug("CreateAVariableDimension: Item : "+ arrayVariable.ItemId + "." +plcVariable.Name+ " has VA = " + plcVariable.IsaVarVa + " has offset = "+plcVariable.IsaVarVaOffsetIndirect);

						if (plcVariable.IsaVarIXLSimpleType == IsaVariableIXLSimpleType.IsaString && arrayVariable.IsaVarObjectType.ArrayNbElements > 0)
						{
							// A string element's size is its share of the array size. The +3 rule
							// for strings is not applied here.
							plcVariable.IsaVarSize = arrayVariable.IsaVarObjectType.IsaSize / arrayVariable.IsaVarObjectType.ArrayNbElements;
						}

						if (substitutedParent)
						{
               				// Set this array element as read, i.e. not writeable for SMI Offline Change Opeartion
               				plcVariable.AccessRights = EnumAccessRights.READABLE;
					   		plcVariable.isSubstituted = true;
						}

                        if (parent.AddOrChangeChild(plcVariable))
                        {
                            TouchAddedItemStatistics(plcVariable);
                        }

                        else
                        {
                            TouchUpdatedItemStatistics(plcVariable);
                        }
                        // ItemId is set after the element is inserted, so AddOrChangeChild sees
                        // the element without it.
                        plcVariable.ItemId = parentID + "." + plcVariable.Name;
                    }
                    else if (plcVariable.IsaVarObjectType.DataType == DataStructureType.Array)	////2 is IXL declared array
                    {
                        CreateArrayVariable(nestedLevel, plcVariable, parent, parentID, ioVariable, complementSymbolsList, substitutedParent);
                    }
                    else if (plcVariable.IsaVarObjectType.DataType == DataStructureType.Structure)	// 3 declared structure
                    {
						CreateStructureVariable(nestedLevel, plcVariable, parent, ioVariable, complementSymbolsList);
                    }

                } //END else if (dimension + 1 == arrayVariable.IsaVarObjectType.ArrayNbDimension)
            } // END for

            return currentElementsNumber;
        }///CreateAVariableDimension

        /// <summary>
        /// The recursive procedure to create structures of any complexity from a predetermined data block
        /// </summary>
        private void CreateStructureVariable(int nestedLevel, ZalveLiaDaAddressSpaceElement newStrucVariable,
            ZalveLiaDaAddressSpaceElement parent, bool ioVariable, System.Collections.Hashtable complementSymbolsList)
        {
            nestedLevel++;

            newStrucVariable.IoMode = EnumIoMode.NONE;
            newStrucVariable.HasChildren = true;
            newStrucVariable.IsaVarSize = newStrucVariable.IsaVarObjectType.IsaSize;
            // The ItemId is set before the lookup, so the FB and SFC tables store the full path.
            // Example: "root.res.fb1".
            newStrucVariable.ItemId = parent.ItemId+"."+newStrucVariable.Name;

            // Note : Lib Variables are typically function blocks instances.
            bool isLibVar = isaProPOUTableList.ContainsValue(newStrucVariable.IsaVarObjectType.Name);
            isLibVar |= isaProSysPOUTableList.ContainsValue(newStrucVariable.IsaVarObjectType.Name);

			if (isLibVar)
			{
				string key = parent.IsaTargetResNb +","+ newStrucVariable.IsaVarVa;
				// The first instance at a VA wins. A second one at the same resource and VA is
				// only logged.
				if (!isaProFBinstanceTableList.Contains(key))		// Stores it for SFC debug
				{
					isaProFBinstanceTableList.Add(key, newStrucVariable.ItemId);
				}
				else
				{
					OpcForm.OPCLog.Warn("Unusual Function Block construct : "+newStrucVariable.ItemId);
				}
			}

            // Special handling for stepping info type variable, it is stored in the resource management branch
            bool steppingInfoVar = false;
            // The stepping info variable goes under resource management and not under its parent.
            // Its field names "vafbinst" feed fbInstanceBreakVaTableList.
            if (newStrucVariable.Name.Equals("__STEPPINGINFO", StringComparison.OrdinalIgnoreCase))
            {
                steppingInfoVar = true;
                if (daResourceManagement.AddOrChangeChild(newStrucVariable))
                {
                    TouchAddedItemStatistics(newStrucVariable);
                }
                else
                {
                    // When the structure already exists, the tree's element is used from here on,
                    // so its fields are added to the live node and not to the copy.
                    newStrucVariable = daResourceManagement.GetExistingElement(newStrucVariable);
                    TouchUpdatedItemStatistics(newStrucVariable);
                }
            }
            else if (newStrucVariable.Name.StartsWith(LowerDRVVar, StringComparison.OrdinalIgnoreCase))
            {
                if (daDRVariable.AddOrChangeChild(newStrucVariable))
                {
                    TouchAddedItemStatistics(newStrucVariable);
                }
                else
                {
                    newStrucVariable = daDRVariable.GetExistingElement(newStrucVariable);
                    TouchUpdatedItemStatistics(newStrucVariable);
                }
            }
            else if (parent.AddOrChangeChild(newStrucVariable))
            {
                TouchAddedItemStatistics(newStrucVariable);
            }
            else
            {
                newStrucVariable = parent.GetExistingElement(newStrucVariable);
                TouchUpdatedItemStatistics(newStrucVariable);
            }

            // special handling for SFC variable, store them aside
            if (newStrucVariable.IsaVarObjectType.Name.Contains(SfcTransitionVar)
                || newStrucVariable.IsaVarObjectType.Name.Contains(SfcStepVar))
            {
                if (isaProSfcRelatedTableList.Contains(newStrucVariable.ItemId))
                {
                    isaProSfcRelatedTableList[newStrucVariable.ItemId] = newStrucVariable.IsaVarVa;
                }
                else
                {
                    isaProSfcRelatedTableList.Add(newStrucVariable.ItemId, newStrucVariable.IsaVarVa);

                }

            }

            bool withOffset = false;
            // Add children (including Complex!!!!) to this variable
            foreach (IsaProFieldOfComplexType aField in newStrucVariable.IsaVarObjectType.GetChildrenFields())
            {
                withOffset = false;
                ZalveLiaDaAddressSpaceElement plcVariable = new ZalveLiaDaAddressSpaceElement();
                plcVariable.Name = aField.Name.ToLowerInvariant();

                plcVariable.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
                plcVariable.IsaTargetResNb = newStrucVariable.IsaTargetResNb;

                // Copy the memory variable
                plcVariable.IsaVarMemory = newStrucVariable.IsaVarMemory;

                // Calculate its VA by root VA plus the offset
                if (newStrucVariable.IsaVarVa != uint.MaxValue)
                {
                    plcVariable.IsaVarVa = newStrucVariable.IsaVarVa + aField.VAOffset;
                }
                else
                {
                    plcVariable.IsaVarVa = uint.MaxValue;
                }
                plcVariable.IsaVarVaIndirect = newStrucVariable.IsaVarVaIndirect;
                plcVariable.IsaBlockVa = newStrucVariable.IsaBlockVa;
                plcVariable.IsaBlockSize = newStrucVariable.IsaBlockSize;

                // check to store the va of the last FB instance read
                if (steppingInfoVar == true && aField.Name.ToLowerInvariant().Contains("vafbinst"))
                {
                    if (fbInstanceBreakVaTableList.Contains(parent.IsaTargetResNb))
                    {
                        fbInstanceBreakVaTableList[parent.IsaTargetResNb] = plcVariable.IsaVarVa;
                    }
                    else
                    {
                        fbInstanceBreakVaTableList.Add(parent.IsaTargetResNb, plcVariable.IsaVarVa);
                    }
                }

                // Internal variable
                if (plcVariable.IsaVarMemory == EnumIsaVarMemory.INTERNAL)
                {
                    BitArray aBitArray = new BitArray(BitConverter.GetBytes(plcVariable.IsaVarVa));
                    aBitArray.Set(aBitArray.Length - 1, true);
                    byte[] resultByte = new byte[aBitArray.Length];
                    aBitArray.CopyTo(resultByte, 0);
                    plcVariable.IsaVarPhysicalVa = BitConverter.ToUInt32(resultByte, 0);

                }
                    // IO variable
                else if (ioVariable)
                {
                    plcVariable.IsaVarPhysicalVa = newStrucVariable.IsaVarPhysicalVa + aField.VAOffset;
                }
                else
                {
                    BitArray aBitArray = new BitArray(BitConverter.GetBytes(plcVariable.IsaVarVa));
                    aBitArray.Set(aBitArray.Length - 1, true);
                    byte[] resultByte = new byte[aBitArray.Length];
                    aBitArray.CopyTo(resultByte, 0);
                    plcVariable.IsaVarPhysicalVa = BitConverter.ToUInt32(resultByte, 0);
                }
                plcVariable.IsaNetwork = newStrucVariable.IsaNetwork;
                if (plcVariable.IsaNetwork.StartsWith("ETCP"))
                {
                    plcVariable.IsaTargetIp = newStrucVariable.IsaTargetIp;
                }
                else if (plcVariable.IsaNetwork.StartsWith("ISARSI"))
                {
                    plcVariable.IsaRSIParameter = newStrucVariable.IsaRSIParameter;
                }

                // Copy the type object to the element
                plcVariable.IsaVarObjectType = aField.FieldType;

                // Fields of type "__TYPVA" take their address and type from the complement symbol
                // table. They are then forced read-only below.
                if (plcVariable.IsaVarObjectType.Name == "__TYPVA")
                {
                    // This is one of those variable for user structure who's type descriptor
                    // is not given. We need to look up via symbol table data
                    withOffset = true;
                    string	itemName;
                    itemName = newStrucVariable.ItemId + "." + plcVariable.Name;

                    SubstituteSymbolData(itemName, plcVariable, complementSymbolsList);
                }

                // Check to see if this is a substuted variable
                if (newStrucVariable.isSubstituted)
                {
                    withOffset = true;	// substuted variable always have offset no matter if "__TYPVA"
                    plcVariable.isSubstituted = true;
                    plcVariable.IsaVarVaOffsetIndirect = newStrucVariable.IsaVarVaOffsetIndirect + aField.VAOffset;
					
					string		itemName = (newStrucVariable.ItemId + "." + plcVariable.Name);						
					OpcForm.OPCLog.Info("Substituted Structure Element : "+itemName);
                }

                // Simple fields are added directly. Arrays and structures recurse, and withOffset
                // passes the read-only rule down to array elements.
                if (IsVariableSimpleInitField(plcVariable, EnumAccessRights.READWRITEABLE, true))
                {
					OpcForm.OPCLog.Debug("CreateStructureVariable: Item : "+ newStrucVariable.ItemId + "." +plcVariable.Name+ " has VA = " + plcVariable.IsaVarVa + " has offset = "+plcVariable.IsaVarVaOffsetIndirect);
                    if (plcVariable.IsaVarIXLSimpleType == IsaVariableIXLSimpleType.IsaString && aField.FieldStringSize > 0)
                    {
                        // FieldStringSize is the declared length, so the +3 rule applies. Example:
                        // 16 gives 17+2=19? No: 16 + 3 gives 19.
                        plcVariable.IsaVarSize = aField.FieldStringSize + 3;
                    }

                    // Set this variable that has substituted data ID to read only.
                    // This will prevent the OPG Offline Change operation from overwriting the substituted variable space.
                    if (withOffset)
                    {
                        plcVariable.AccessRights = EnumAccessRights.READABLE;
                    }

                    if (newStrucVariable.AddOrChangeChild(plcVariable))
                    {
                        TouchAddedItemStatistics(plcVariable);
                    }
                    else
                    {
                        TouchUpdatedItemStatistics(plcVariable);
                    }
                }///if (IsVariableSimpleInitField(plcVariable)
                
                else if (plcVariable.IsaVarObjectType.DataType == DataStructureType.Array)	////2 is IXL declared array
                {
                    CreateArrayVariable(nestedLevel, plcVariable, newStrucVariable,
                        newStrucVariable.ItemId, ioVariable, complementSymbolsList, withOffset);
                }
                else if (plcVariable.IsaVarObjectType.DataType == DataStructureType.Structure)	// 3 declared structure
                {
                    CreateStructureVariable(nestedLevel, plcVariable, newStrucVariable, ioVariable, complementSymbolsList);
                }
            }///foreach (IsaProFieldProperty aField in newStrucVariable.IsaVarObjectType.GetChildrenFields())
        }///CreateStructureVariable

        /// <summary>
        /// This function check that some variable are simple types (boolean, array of = 24 IB[0..3] or IW[0..3]).
        /// </summary>
        /// <returns></returns>
        private bool IsVariableSimpleInitField(ZalveLiaDaAddressSpaceElement variableToBeAdded, EnumAccessRights variableAccess, bool varPolled)
        {
            // Only Basic types are simple, and only if their PLC type is neither None nor Block.
            // Other types are left for the array or structure handling.
            bool bIsSimple = false;

            // Check if the variable is a simple type
            if (variableToBeAdded.IsaVarObjectType != null &&
                variableToBeAdded.IsaVarObjectType.DataType == DataStructureType.Basic &&
				variableToBeAdded.IsaVarObjectType.PlcType != IsaVariableIXLSimpleType.IsaNone &&
                variableToBeAdded.IsaVarObjectType.PlcType != IsaVariableIXLSimpleType.IsaBlock)
            {
                variableToBeAdded.AccessRights = variableAccess;
                if (varPolled)
                {
                    variableToBeAdded.IoMode = EnumIoMode.POLL;
                }
                else
                {
                    variableToBeAdded.IoMode = EnumIoMode.REPORT;
                }
                // Size and .NET type come from the type descriptor. PLC types missing from this
                // switch keep whatever Datatype was set before.
                variableToBeAdded.IsaVarIXLSimpleType = variableToBeAdded.IsaVarObjectType.PlcType;
                variableToBeAdded.IsaVarSize = variableToBeAdded.IsaVarObjectType.IsaSize;

                

                switch (variableToBeAdded.IsaVarIXLSimpleType)
                {
                    case (IsaVariableIXLSimpleType.IsaBool):
                        variableToBeAdded.Datatype = typeof(bool);
                        break;
                    case (IsaVariableIXLSimpleType.IsaDint):
                        variableToBeAdded.Datatype = typeof(Int32);
                        break;
                    case (IsaVariableIXLSimpleType.IsaSint):
                        variableToBeAdded.Datatype = typeof(SByte);
                        break;
                    case (IsaVariableIXLSimpleType.IsaReal):
                        variableToBeAdded.Datatype = typeof(float);
                        break;
                    case (IsaVariableIXLSimpleType.IsaString):
                        variableToBeAdded.Datatype = typeof(string);
                        break;
                    case (IsaVariableIXLSimpleType.IsaUsint):
                        variableToBeAdded.Datatype = typeof(byte);
                        break;
                    case (IsaVariableIXLSimpleType.IsaInt):
                        variableToBeAdded.Datatype = typeof(Int16);
                        break;
                    case (IsaVariableIXLSimpleType.IsaUint):
                        variableToBeAdded.Datatype = typeof(UInt16);
                        break;
                    case (IsaVariableIXLSimpleType.IsaUdint):
                        variableToBeAdded.Datatype = typeof(UInt32);
                        break;
                    case (IsaVariableIXLSimpleType.IsaLint):
                        variableToBeAdded.Datatype = typeof(Int64);
                        break;
                    case (IsaVariableIXLSimpleType.IsaUlint):
                        variableToBeAdded.Datatype = typeof(UInt64);
                        break;
                    case (IsaVariableIXLSimpleType.IsaLreal):
                        variableToBeAdded.Datatype = typeof(double);
                        break;
                    case (IsaVariableIXLSimpleType.IsaTime):
                        // TIME is exposed as a 32-bit unsigned count.
                        variableToBeAdded.Datatype = typeof(UInt32);   // According to ZalveLia 4.0 manual ITime=DWORD
                        break;
                    case (IsaVariableIXLSimpleType.IsaDate):
                        variableToBeAdded.Datatype = typeof(DateTime);
                        break;
                    case (IsaVariableIXLSimpleType.IsaLword):
                        variableToBeAdded.Datatype = typeof(UInt64);
                        break;
                }

                bIsSimple = true;
            }
            return bIsSimple;
        }///IsVariableSimpleInitField

        private void InitFieldManagementVariable(ZalveLiaDaAddressSpaceElement variableToBeAdded, 
								EnumAccessRights variableAccess, bool varPolled, string Type)
        {
        
            variableToBeAdded.AccessRights = variableAccess;
            if (varPolled)
            {
                variableToBeAdded.IoMode = EnumIoMode.POLL;
            }
            else
            {
                variableToBeAdded.IoMode = EnumIoMode.REPORT;
            }
            // An unknown type string leaves Datatype unset. The "UINT32" used by some management
            // items is not handled by this chain.
            if (Type.Equals("STRING"))
            {
                variableToBeAdded.Datatype = typeof(string);
            }
            else if (Type.Equals("BOOL"))
            {
                variableToBeAdded.Datatype = typeof(bool);
            }
            else if (Type.Equals("UDINT"))
            {
                variableToBeAdded.Datatype = typeof(UInt32);
            }
            else if (Type.Equals("UINT"))
            {
                variableToBeAdded.Datatype = typeof(UInt16);
            }
            else if (Type.Equals("SINT"))
            {
                variableToBeAdded.Datatype = typeof(SByte);
            }
            else if (Type.Equals("REAL"))
            {
                variableToBeAdded.Datatype = typeof(float);
            }
            else if (Type.Equals("DINT"))
            {
                variableToBeAdded.Datatype = typeof(Int32);
            }
        }///InitFieldManagementVariable
        
        #region GetDataFromMDB
        /// <summary>
        /// This function is used to get some information in the database file which are not in the compilated config file.
        /// </summary>
        /// <returns></returns>
        private string GetConfigPassword(string nameConfig, string projectPath)
        {
            string password = "";
            try
            {
                MDB_Password mdb_password = new MDB_Password();
                string mdb_password_string = mdb_password.GetMdbPassword(projectPath);

                // Every lookup opens PrjLibrary.mdb in the project folder with the Jet OLE DB
                // provider, which exists only as a 32-bit component.
                string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                connectionStr += projectPath;
                connectionStr += @"\PrjLibrary.mdb";
                connectionStr += ";Persist Security Info=False;Jet OLEDB:Database Password=";
                connectionStr += mdb_password_string;

                if (Type.GetType("Mono.Runtime") != null) throw new PlatformNotSupportedException("No Jet OLE DB provider on Mono"); // its OleDbConnection throws even when finalized
                OleDbConnection oleDBConnect = new OleDbConnection(connectionStr);
                // The config name is passed as a positional parameter. OLE DB binds '?'
                // placeholders by position, not by the "@name" label.
                string odbCommand = "SELECT Configurations.Password FROM Configurations WHERE Configurations.Name = ?";
                OleDbCommand command = new OleDbCommand(odbCommand, oleDBConnect);
                command.Parameters.AddWithValue("@name", nameConfig);

                try
                {
                    oleDBConnect.Open();
                    OleDbDataReader readData = command.ExecuteReader();
                    // If several rows match, the last non-null password wins. No row gives an
                    // empty password.
                    while (readData.Read())
                    {
                        if (!(readData.IsDBNull(0)))
                        {
                            password = readData.GetString(0);
                        }
                    }

                    readData.Close ();
                }
                catch (System.Data.OleDb.OleDbException Err1)
                {
                    OpcForm.OPCLog.Error("GetConfigPassword of " + nameConfig + ": OleDbException:",Err1);
                }
                catch (System.InvalidCastException Err2)
                {
                    OpcForm.OPCLog.Error("GetConfigPassword of " + nameConfig + ": InvalidCastException:", Err2);
                }
                finally
                {
                    oleDBConnect.Close();
                }
            }
            catch (Exception err)
            {
                OpcForm.OPCLog.Error("GetConfigPassword of " + nameConfig + ": Generic error, make sure Microsoft.Jet.OLEDB is registered", err);
                OpcCrashDump.CreateMiniDump(this.ToString() + "5");
            }

            return password;

        }///GetConfigPassword

        private bool GetTargetEndian(string nameConfig, string projectPath, string nameTarget)
        {
            int targetEndian=0;
            try
            {
                if (nameTarget.Contains("\0"))
                {
                    nameTarget = nameTarget.Replace("\0", "");
                }
                MDB_Password mdb_password = new MDB_Password();
                string mdb_password_string = mdb_password.GetMdbPassword(projectPath);


                string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                connectionStr += projectPath;
                connectionStr += @"\PrjLibrary.mdb";
                connectionStr += ";Persist Security Info=False;Jet OLEDB:Database Password=";
                connectionStr += mdb_password_string;

                if (Type.GetType("Mono.Runtime") != null) throw new PlatformNotSupportedException("No Jet OLE DB provider on Mono"); // its OleDbConnection throws even when finalized
                OleDbConnection oleDBConnect = new OleDbConnection(connectionStr);
                {
                    string odbCommand = "SELECT Target.ByteOrder FROM Target WHERE Target.Name = ?";
                    OleDbCommand command = new OleDbCommand(odbCommand, oleDBConnect);
                    command.Parameters.AddWithValue("@name", nameTarget);

                    try
                    {
                        oleDBConnect.Open();
                        OleDbDataReader readData = command.ExecuteReader();
                        while (readData.Read())
                        {
                            if (!(readData.IsDBNull(0)))
                            {
                                // Any non-zero ByteOrder value counts as big-endian. A missing row
                                // or a lookup error gives little-endian.
                                targetEndian = readData.GetInt32(0);
                            }
                        }

                        readData.Close ();
                    }
                    catch (System.Data.OleDb.OleDbException Err1)
                    {
                        OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": OleDbException:", Err1);
                    }
                    catch (System.InvalidCastException Err2)
                    {
                        OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": InvalidCastException:", Err2);
                    }
                    finally
                    {
                        oleDBConnect.Close();
                    }
                }
            }
            catch (Exception err)
            {
                OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": Generic error, make sure Microsoft.Jet.OLEDB is registered", err);
                OpcCrashDump.CreateMiniDump(this.ToString() + "6");
            }

            return (targetEndian != 0);
        }///GetTargetEndian

        private bool GetTargetMemoryModel(string nameConfig, string projectPath, string nameTarget)
        {
            int imemoryModel=0;
            try
            {
                if (nameTarget.Contains("\0"))
                {
                    nameTarget = nameTarget.Replace("\0", "");
                }
                MDB_Password mdb_password = new MDB_Password();
                string mdb_password_string = mdb_password.GetMdbPassword(projectPath);


                string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                connectionStr += projectPath;
                connectionStr += @"\PrjLibrary.mdb";
                connectionStr += ";Persist Security Info=False;Jet OLEDB:Database Password=";
                connectionStr += mdb_password_string;

                if (Type.GetType("Mono.Runtime") != null) throw new PlatformNotSupportedException("No Jet OLE DB provider on Mono"); // its OleDbConnection throws even when finalized
                OleDbConnection oleDBConnect = new OleDbConnection(connectionStr);
                {
					string odbCommand = "SELECT Target.Model FROM Target WHERE Target.Name = ?";
                    OleDbCommand command = new OleDbCommand(odbCommand, oleDBConnect);
                    command.Parameters.AddWithValue("@name", nameTarget);

                    try
                    {
                        oleDBConnect.Open();
                        OleDbDataReader readData = command.ExecuteReader();
                        while (readData.Read())
                        {
                            if (!(readData.IsDBNull(0)))
                            {
                                // Any non-zero Model value counts as the large memory model. A
                                // missing row or an error gives false.
                                imemoryModel = readData.GetInt32(0);
                            }
                        }
                        readData.Close();
                    }
                    catch (System.Data.OleDb.OleDbException Err1)
                    {
                        OpcForm.OPCLog.Error("GetTargetMemoryModel of " + nameConfig + ": OleDbException:", Err1);
                    }
                    catch (System.InvalidCastException Err2)
                    {
                        OpcForm.OPCLog.Error("GetTargetMemoryModel of " + nameConfig + ": InvalidCastException:", Err2);
                    }
                    catch (Exception err)
                    {
                        OpcForm.OPCLog.Error("GetTargetMemoryModel of " + nameConfig + ": Generic error, make sure Microsoft.Jet.OLEDB is registered", err);
                        OpcCrashDump.CreateMiniDump(this.ToString() + "7");
                    }
                    finally
                    {
                        oleDBConnect.Close();
                    }
                }
            }
            catch (Exception err)
            {
                OpcForm.OPCLog.Error("GetTargetMemoryModel of " + nameConfig + ": Generic error, make sure Microsoft.Jet.OLEDB is registered", err);
                OpcCrashDump.CreateMiniDump(this.ToString() + "8");
            }

            return (imemoryModel != 0);
        }///GetTargetMemoryModel

        private Hashtable GetListOfSystemPOU(string nameConfig, string projectPath)
        {
            Hashtable listOfSystemPOU = new Hashtable();

            try
            {
                MDB_Password mdb_password = new MDB_Password();
                string mdb_password_string = mdb_password.GetMdbPassword(projectPath);

                string connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                connectionStr += projectPath;
                connectionStr += @"\PrjLibrary.mdb";
                connectionStr += ";Persist Security Info=False;Jet OLEDB:Database Password=";
                connectionStr += mdb_password_string;

                if (Type.GetType("Mono.Runtime") != null) throw new PlatformNotSupportedException("No Jet OLE DB provider on Mono"); // its OleDbConnection throws even when finalized
                OleDbConnection oleDBConnect = new OleDbConnection(connectionStr);
                {
					// The numbers 3 and 5 are codes of the project database that select system
					// POUs.
					string odbCommand = "SELECT POUs.Name FROM POUs WHERE POUs.RefPOUtype = 3 AND POUs.RefLocalization = 5"; 
                    OleDbCommand command = new OleDbCommand(odbCommand, oleDBConnect);

                    try
                    {
                        oleDBConnect.Open();
                        OleDbDataReader readData = command.ExecuteReader();
                        string pouName = "BadFood";
                        int i = 0;

                        while (readData.Read())
                        {
                            if (!(readData.IsDBNull(0)))
                            {
                                pouName = readData.GetString(0);
                            }

                            // pouName keeps its previous value when a row is null, so a null row
                            // adds the previous name again under a new key.
                            if (pouName.Length > 0)
                            {
                                // Keys are 0, 1, 2, ... Only the values are searched, through
                                // ContainsValue.
                                listOfSystemPOU.Add(i, pouName);
                                i++;
                            }
                        }

                        readData.Close();
                    }
                    catch (System.Data.OleDb.OleDbException Err1)
                    {
                        OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": OleDbException:", Err1);
                    }
                    catch (System.InvalidCastException Err2)
                    {
                        OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": InvalidCastException:", Err2);
                    }
                    finally
                    {
                        oleDBConnect.Close();
                    }
                }
            }
            catch (Exception err)
            {
                OpcForm.OPCLog.Error("GetTargetEndian of " + nameConfig + ": Generic error, make sure Microsoft.Jet.OLEDB is registered", err);
                OpcCrashDump.CreateMiniDump(this.ToString() + "6");
            }

            return listOfSystemPOU;

        }///GetListOfSystemPOU

        #endregion

        private void GetMemoryAndPhysicalVa(ref EnumIsaVarMemory varMemory, ref uint varPhysicalVa, string memory, string theSymbolTablePath, string variableName, uint varVa)
        {
            // Physical entries are searched as "=__PHY_NAME" in upper case. The name comes from
            // the caller without its POU prefix.
            string nameOfPhysicalVar = "=" + PhysicalVar + variableName;
            nameOfPhysicalVar = nameOfPhysicalVar.ToUpperInvariant();

            bool variableFound = false;

            // Find same variable in upper case (names are ksorted) and find IO
            System.IO.StreamReader symbolTableFile = System.IO.File.OpenText(theSymbolTablePath);
            string	readline = symbolTableFile.ReadLine();

            while (readline != null)
            {
                if (readline.Contains(nameOfPhysicalVar))
                {
                    variableFound = true;
                    if (readline.Contains(","))
                    {
                        // Skips the name field, so the fields that follow line up with
                        // IsaProVariableField.
                        readline = readline.Substring(readline.IndexOf(",") + 1);


                        Type tempType = Type.GetType("ZalveLia.OPC.DA.IsaProVariableField");
                        for (int j = 0; j < Enum.GetValues(tempType).Length; j++)
                        {
                            switch (j)
                            {
                                // the data address (hexadecimal)
                                case ((int)IsaProVariableField.IsaVarVa):
                                    if (readline.Contains(","))
                                    {
                                        varPhysicalVa = System.Convert.ToUInt32(readline.Substring(0, readline.IndexOf(",")), 16);

                                    }
                                    break;
                                // Memory map region (Input or output or internal)
                                case ((int)IsaProVariableField.MemoryRegion):
                                    if (readline.Contains(","))
                                    {
                                        string regionTag = readline.Substring(0, readline.IndexOf(","));

                                        bool foundIO = false;
                                        // Note / sLine is an input or output
                                        if (String.Equals(regionTag, "I", StringComparison.OrdinalIgnoreCase))
                                        {
                                            varMemory = EnumIsaVarMemory.INPUT;
                                            foundIO = true;
                                        }
                                        else if (String.Equals(regionTag, "O", StringComparison.OrdinalIgnoreCase))
                                        {
                                            varMemory = EnumIsaVarMemory.OUTPUT;
                                            foundIO = true;
                                        }
                                        else
                                        {
                                            varMemory = EnumIsaVarMemory.INTERNAL;
                                        }

                                        if (foundIO == false)
                                        {
                                            // it was internal, the physical Va must be calculated in function of the hexa VA address
                                            // we must add a "1" in front of the variable
                                            if (varPhysicalVa == 0)
                                            {
                                                BitArray aBitArray = new BitArray(BitConverter.GetBytes(varVa));
                                                aBitArray.Set(aBitArray.Length - 1, true);
                                                byte[] resultByte = new byte[aBitArray.Length];
                                                aBitArray.CopyTo(resultByte, 0);
                                                varPhysicalVa = BitConverter.ToUInt32(resultByte, 0);
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            if (readline.Contains(","))
                            {
                                readline = readline.Substring(readline.IndexOf(",") + 1);
                            }
                            else
                            {
                                break;
                            }
                        }
                       
                    }
                    break;
                }
                readline = symbolTableFile.ReadLine();
            }

            // A variable with no __PHY_ entry is taken as internal, and its physical VA stays 0.
            if (variableFound == false)
            {
                varMemory = EnumIsaVarMemory.INTERNAL;
            }


            symbolTableFile.Close();

        }///GetMemoryAndPhysicalVa


 
        private int GetCharPosInStreamReader(StreamReader sr)
        {
            // Reads the private buffer fields of StreamReader by reflection. The field names
            // depend on the framework's internal layout.
            int charpos = (int)sr.GetType().InvokeMember("charPos", BindingFlags.DeclaredOnly
                                                           | BindingFlags.Public | BindingFlags.NonPublic
                                                           | BindingFlags.Instance | BindingFlags.GetField, null, sr, null);
            int charlen = (int)sr.GetType().InvokeMember("charLen", BindingFlags.DeclaredOnly
                                                           | BindingFlags.Public | BindingFlags.NonPublic
                                                           | BindingFlags.Instance | BindingFlags.GetField, null, sr, null);
            // Stream position minus the decoded chars still unread gives the offset of the next
            // char. This holds only while one byte maps to one char.
            return (int)sr.BaseStream.Position - charlen + charpos;
        }


        //
        // This member looks for any data from the provided list of symbol table information
        // If an entry is found which has varVa = 2^32-1 (i.e. substituted variable)
        // then this variable is substituted with the correct data from the symbol table
        //
        private void SubstituteSymbolData (string itemName, ZalveLiaDaAddressSpaceElement variableField,
					System.Collections.Hashtable complementSymbolsList)
        {
            ICollection		tableKeys = complementSymbolsList.Keys;

            try
            {
                foreach (string aKey in tableKeys)
                {
                    // Exact, case-sensitive match on the full item id. Complement names are stored
                    // in lower case.
                    if (aKey == itemName)
                    {
						ZalveLiaDaAddressSpaceElement		foundDataField = (ZalveLiaDaAddressSpaceElement)complementSymbolsList[aKey];

						// Indirect variable
                        if (foundDataField.IsaVarVa == uint.MaxValue)
                        {
                            // An indirect complement entry keeps the structure-based VA as the
                            // indirect base and marks the field's own VA with uint.MaxValue.
                            variableField.IsaVarVaIndirect = variableField.IsaVarVa;
                            variableField.IsaVarVa = uint.MaxValue; // for indirect variables
							OpcForm.OPCLog.Info("SubstituteSymbolData : typVA : "+itemName);
                        }
                        else
                        {
                            variableField.IsaVarVa = foundDataField.IsaVarVa;

							OpcForm.OPCLog.Info("SubstituteSymbolData : typSimple : "+itemName);
                        }

                        // Get rest of information
						variableField.IsaVarMemory = foundDataField.IsaVarMemory;
                        // The type is resolved by name against the current resource's types. An
                        // unknown name gives an empty IsaProType, and then the field is neither
                        // simple nor complex.
                        variableField.IsaVarObjectType = GetTypeFromName(foundDataField.IsaVarObjectType.Name);
                        // Must set to read only, otherwise when writing to the Offline Change
                        // write operation will create the VA with the substituted address 2^32-1
                        // We don't want that because the physical data already exist.
                        variableField.AccessRights = foundDataField.AccessRights;
                        variableField.isSubstituted = true;

						break;
                    }
                } ///foreach
            }
            catch (Exception ex)
            {
				OpcForm.OPCLog.Error("SubstituteSymbolData Exception: "+ex.Message);
                // Rethrown, so a bad complement entry ends the read of the whole symbol table.
                throw;
            }
		}///SubstituteSymbolData


        //
        // This function matches the symbol in the locally built table against a similar
        // variable name given in the symbol table. If a match is found that variable is returned as IsaProType
        //
        private IsaProType GetTypeFromName(string typeName)
        {
            ICollection		t = isaProTypeTableList.Values;

            foreach (IsaProType aKey in t)
            {
                // The first type with a matching name wins, in hash table order.
                if (aKey.Name == typeName)
                {
                    return aKey;
                }
            } ///foreach

            // An empty type is returned instead of null, so callers can read its Name and DataType
            // without checking for null.
            return new IsaProType();	// for safety, should not occur
        }///GetTypeFromName
	}//class Isa5Loader
}///ZalveLia.OPC.DA
