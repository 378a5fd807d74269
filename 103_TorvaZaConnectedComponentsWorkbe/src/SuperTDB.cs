/*
 * Answers questions about the selected controller and its plug-in modules from one XML database
 * that is embedded as a resource string and parsed once into static caches. The single instance,
 * made by the static constructor, holds the current controller's catalog ID and unique key.
 * Initialize sets them, and most properties then read attributes of that controller's entry
 * through GetTDBValue or TDBFlag, falling back to defaults when no controller is set. Plug-in
 * queries filter UPModule and IOModule elements by vendor, module ID or product type and code, and
 * compare revisions only when a module has several entries. Motion and feedback-motion data are
 * chosen on first use and kept until Initialize(null) resets them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using CIPProductID = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.CIPProductID;
using MajorMinorRevision = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.MajorMinorRevision;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
	/// <summary>
	/// Singleton: the private constructor and the static constructor make Instance the only object,
	/// so instance state such as CatalogID and UniqueKey is shared by every caller.
	/// </summary>
	public class SuperTDB
	{
		/// <summary>
		/// Set once by the static constructor before any other member can be reached.
		/// </summary>
		public static SuperTDB Instance { get; private set; }

		#region Constants
		public const string Micro800CatalogID = "LC00";				// Catalog ID for any Micro800 controller
		public const string Micro810CatalogID = "LC10";
		public const string Micro820CatalogID = "LC20";
		public const string Micro830CatalogID = "LC30";
		public const string Micro850CatalogID = "LC50";

		private const int Micro810_12AWAProdCode = 112;
		/// <summary>
		/// Fallback for GetMaxUnitNumber; equals ushort.MaxValue.
		/// </summary>
		private const int MaxUPModuleInstance = 65535;
		#endregion

		#region Private Fields(Static)
		private static List<CIPProductID> controllerProductIDs;
		/// <summary>
		/// Parsed root of the embedded database; the controller, plug-in and motion caches are all
		/// derived from it.
		/// </summary>
		private static XElement superTDBElement;
		/// <summary>
		/// Controller entries looked up by unique key, built on first use.
		/// </summary>
		private static ControllerTDBEntryList controllerTDBEntries;
		/// <summary>
		/// Holds a deferred LINQ query, not a list, so each enumeration walks the UPModules subtree
		/// again.
		/// </summary>
		private static IEnumerable<XElement> pluginElements;
		/// <summary>
		/// Actions element taken from the separate ConfigObjects resource, not from the main
		/// database.
		/// </summary>
		private static XElement actionsElement;
		private static CCWLogger logger;
		#endregion

		#region Private Fields
		/// <summary>
		/// Plug-in names, built on the first read of Plugins and never refreshed.
		/// </summary>
		private IList<string> plugins;
		private IEnumerable<XElement> _tdbPluginElements;
		/// <summary>
		/// Copies the static PluginElements reference on first use, under a lock on this object;
		/// while the database has no UPModules element it stays null and each read tries again.
		/// </summary>
		private IEnumerable<XElement> TdbPluginElements
		{
			get
			{
				lock (this)
				{
					if (_tdbPluginElements == null)
						_tdbPluginElements = PluginElements;
				}
				return _tdbPluginElements;
			}
		}
		#endregion

		#region UPModule
		/// <summary>
		/// Returns catalog names, not module objects, for entries that are valid for the slot and
		/// allowed by the current firmware; an element without a ModuleID is read with the "0"
		/// default.
		/// </summary>
		public List<String> GetCompatibleUPModules(int slot)
		{
			var query = ((from el in TdbPluginElements
						  where ((PPICDConstants.CheckValidUPModule((ushort)slot, (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0"))) && IsValidUPModuleForFWOS(el)) 
						  select (string) el.Attribute(MetaDataXMLConstants.ModuleName))).ToList();
			return query;
		}

		/// <summary>
		/// Analog modules are picked by ProductType, and FormatUPModuleObjList then turns each
		/// element into a module object, dropping elements for which none can be built.
		/// </summary>
		public List<IUPModule> GetAnalogUPModules(int slot)
		{
			var query = ((from el in PluginElements
						  where ((PPICDConstants.CheckValidUPModule((ushort)slot, (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0"))) &&
						          IsValidUPModuleForFWOS(el) && PPICDConstants.IsUPAnalogIO((ushort)el.GetAttributeValue(MetaDataXMLConstants.ProductType, "0"))) 
						  select el));

			return FormatUPModuleObjList(query);
		}

		/// <summary>
		/// Same filter as GetAnalogUPModules, but the ProductType test looks for digital I/O.
		/// </summary>
		public List<IUPModule> GetDigitalUPModules(int slot)
		{
			var query = ((from el in PluginElements
						  where ((PPICDConstants.CheckValidUPModule((ushort)slot, (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0"))) &&
						          IsValidUPModuleForFWOS(el) && PPICDConstants.IsUPDigitalIO((ushort)el.GetAttributeValue(MetaDataXMLConstants.ProductType, "0"))) 
						  select el));
			return FormatUPModuleObjList(query);
		}

		/// <summary>
		/// Comms modules are chosen by passing the ModuleID value, not the ProductType, to
		/// IsUPComms.
		/// </summary>
		public List<IUPModule> GetCommsUPModules(int slot)
		{
			var query = ((from el in PluginElements
						  where ((PPICDConstants.CheckValidUPModule((ushort)slot, (ushort)el.GetAttributeValue( MetaDataXMLConstants.ModuleID, "0"))) &&
						          IsValidUPModuleForFWOS(el) && PPICDConstants.IsUPComms((ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0")))
						  select el));
			

			return FormatUPModuleObjList(query);
		}

		/// <summary>
		/// Specialty modules are whatever remains after the comms, digital and analog tests, so a
		/// module that passes none of them lands here; changing any of those tests moves modules in
		/// or out of this list.
		/// </summary>
		public List<IUPModule> GetSpecialtyUPModules(int slot)
		{
			var query = ((from el in PluginElements
						  where ((PPICDConstants.CheckValidUPModule((ushort)slot, (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0"))) &&
						          IsValidUPModuleForFWOS(el) && !PPICDConstants.IsUPComms((ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0")) 
									&& !PPICDConstants.IsUPDigitalIO((ushort)el.GetAttributeValue(MetaDataXMLConstants.ProductType, "0")) 
									&& !PPICDConstants.IsUPAnalogIO((ushort)el.GetAttributeValue(MetaDataXMLConstants.ProductType, "0")))
						  select el));

			return FormatUPModuleObjList(query);
		}


		/// <summary>
		/// Null input yields an empty list rather than null. Vendor, module ID and revision are
		/// read from each element with "0" defaults and passed to GetUPModule, which finds the
		/// database data for that triple again.
		/// </summary>
		private List<IUPModule> FormatUPModuleObjList(IEnumerable<XElement> upModuleXElementList)
		{
			List<IUPModule> moduleObjList = new List<IUPModule>();
			if (upModuleXElementList != null)
			{
				foreach (XElement el in upModuleXElementList)
				{
					ushort venID = (ushort)el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0");
					ushort physID = (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0");
					ushort modRev = (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0");
					IUPModule moduleObject = GetUPModule(venID, physID, modRev);
					if (moduleObject != null)
						moduleObjList.Add(moduleObject);
				}
			}

			return moduleObjList;
		}

		/// <summary>
		/// An element without ControlOSMin takes the "0.0" default and so passes on any firmware,
		/// while an empty value fails. Example: firmware 7.1 against ControlOSMin "8.0" compares
		/// 7.1 &lt; 8.0 and gives false. Version(string) needs at least major and minor parts, so a
		/// value such as "8" throws.
		/// </summary>
		private bool IsValidUPModuleForFWOS(XElement elem)
		{
			if (elem == null)
				return false;

			string controlOSMin = elem.AttributeOrDefault(MetaDataXMLConstants.ControlOSMin, "0.0");
			if (string.IsNullOrEmpty(controlOSMin))
				return false;

			// Only major and minor take part here, so a ControlOSMin with more parts ranks higher.
			// Example: "7.1.2" is above 7.1, and firmware 7.1 is rejected.
			Version fwosVersion = new Version(FWOSRevision.MajorRev, FWOSRevision.MinorRev);
			Version osMin = new Version(controlOSMin);
			return (fwosVersion.CompareTo(osMin) >= 0);
		}

		/// <summary>
		/// Looks up the element with the same revision rule as GetUPElement; an unknown module
		/// gives false.
		/// </summary>
		public bool IsValidUPModuleForFWOS(ushort venderID, ushort physicalID, ushort revision)
		{
			XElement supportedUPMElem = GetUPElement(venderID, physicalID, revision);
			return IsValidUPModuleForFWOS(supportedUPMElem);
		}

		/// <summary>
		/// The checks run in a fixed order: present in the database, allowed on some controller,
		/// allowed by the firmware, then allowed in the slot. The first failure sets errMsg and
		/// returns. The first three checks share one message; only the slot message is formatted,
		/// with slot + 1, so slot 0 appears as 1.
		/// </summary>
		public bool IsValidUPModule(ushort venderID, ushort physicalID, ushort revision, ushort slot, out String errMsg)
		{
			errMsg = String.Empty;
			XElement supportedUPMElem = GetUPElement(venderID, physicalID, revision);
			if (supportedUPMElem == null)
			{
				errMsg = DataAndMetadataRes.SuperTDBControlNotSupportMessage;
				return false;
			}

			if (!PPICDConstants.IsValidUPModuleForController(physicalID)) // check if the catalogue number is supported by any controller
			{
				errMsg = DataAndMetadataRes.SuperTDBControlNotSupportMessage;
				return false;
			}

			if (!IsValidUPModuleForFWOS(supportedUPMElem))
			{
				errMsg = DataAndMetadataRes.SuperTDBControlNotSupportMessage;
				return false;
			}

			if (!PPICDConstants.IsValidUPModuleForSlot(slot, physicalID))
			{
				errMsg = String.Format(DataAndMetadataRes.SuperTDBSlotNotSupportMessage, slot + 1);
				return false;
			}

			return true;
		}

		#region Private
		/// <summary>
		/// Looks only at IOModule elements and matches vendor, product type and product code. It
		/// then applies the revision rule keyed on those same three values.
		/// </summary>
		public XElement GetIOUPElement(ushort vendorID, ushort productType, ushort productCode, ushort seriesRev)
		{
			var IOUPElements = TdbPluginElements.Where(el => el.Name.LocalName == MetaDataXMLConstants.IOModule);
			XElement xElem = IOUPElements.FirstOrDefault(el => 
				el.AttributeEquals(MetaDataXMLConstants.VendorID, vendorID) &&
				el.AttributeEquals(MetaDataXMLConstants.ProductType, productType) &&
				el.AttributeEquals(MetaDataXMLConstants.ProductCode, productCode) &&
				MatchModuleRev(vendorID, productType, productCode, seriesRev, el));
			return xElem;
		}

		private bool IsSameRevision(ushort revision1, ushort revision2)
		{
			return (revision1 == revision2);
		}

		/// <summary>
		/// Maps the physical ID to a module type, creates it through its parameterless constructor
		/// and lets InitializeFromTDB fill it. Returns null when no type is mapped or the object is
		/// not an IUPModule.
		/// </summary>
		public IUPModule GetUPModule(ushort venderID, ushort physicalID, ushort revision)
		{
			IUPModule module = null;
			Type moudleType = UPModuleExtensions.GetUPModuleType(physicalID);
			if (moudleType != null)
			{
				object supportedUPMObj = Activator.CreateInstance(moudleType);
				UPModuleExtensions.InitializeFromTDB(venderID, physicalID, revision, supportedUPMObj);
				module = supportedUPMObj as IUPModule;
			}

			return module;
		}

		/// <summary>
		/// An unknown catalog name gets physical ID 0 from GetUPPhysicalID, and that 0 is passed on
		/// unchanged.
		/// </summary>
		public IUPModule GetUPModule(ushort venderID, string catalogName, ushort revision)
		{
			ushort physID = GetUPPhysicalID(venderID, catalogName, revision);

			return GetUPModule(venderID, physID, revision);
		}

		/// <summary>
		/// Matches the ModuleName attribute against catalogID; a null or empty catalogID returns
		/// null without searching.
		/// </summary>
		public XElement GetUPElement(ushort venderID, string catalogID, ushort revision)
		{
			XElement xElem = null;
			if (!String.IsNullOrEmpty(catalogID))
			{
				xElem = TdbPluginElements.FirstOrDefault(el => 
																	el.AttributeEquals(MetaDataXMLConstants.VendorID, venderID) &&
																	el.AttributeEquals(MetaDataXMLConstants.ModuleName, catalogID) &&
																	MatchModuleRev(venderID, catalogID, revision, el));
			}
			return xElem;
		}

		public bool IsSupportedUPM(ushort venderID, string catalogID, ushort revision)
		{
			XElement xElem = GetUPElement(venderID, catalogID, revision);
			return !(xElem == null);
		}


		///<Summary>
		/// Checks to see if a given combination of Vendor ID, Module Type, and Revision is supported in the TDB.
		///</Summary>
		public bool IsSupportedUPM(ushort venderID, ushort physicalID, ushort revision)
		{
			XElement xElem = GetUPElement(venderID, physicalID, revision);
			return !(xElem == null);
		}

		///<Summary>
		/// Retrieves an XML element that describes an 850 Universal Plug-In module from the TDB,
		/// or returns null if no matching element exists.
		///</Summary>
		public XElement GetUPElement(ushort venderID, ushort physicalID, ushort revsion)
		{
			XElement xElem = null;
			// Only IDs accepted by IsUPModule are searched; any other ID gives null. The first
			// element in document order that matches wins.
			if (PPICDConstants.IsUPModule(physicalID))
			{
				xElem = TdbPluginElements.FirstOrDefault(el => el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0") == venderID &&
																	el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0") == physicalID &&
																	MatchModuleRev(venderID, physicalID, revsion, el));
			}
			return xElem;
		}

		/// <summary>
		/// Revision rule: when the three keys appear on only one element, that element matches any
		/// requested revision; when they appear on several, ModuleRev must equal the request.
		/// Example: entries at revisions 1 and 2 with a request for 3 give no match, while a lone
		/// entry at revision 1 matches a request for 3.
		/// </summary>
		private bool MatchModuleRev(ushort venderID, ushort productType, ushort productCode, ushort revsion, XElement el)
		{
			// Match the rev from TDB if the vender+ProductType+Prodcode have multiple revisions,
			return (!IsSupportMultipleRev(venderID, productType, productCode)) || 
					IsSameRevision((ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0"), revsion);
		}


		/// <summary>
		/// Same rule keyed on vendor and module ID; every call rescans all plug-in elements through
		/// IsSupportMultipleRev.
		/// </summary>
		private bool MatchModuleRev(ushort venderID, ushort physicalID, ushort revsion, XElement el)
		{
			// Match the rev from TDB if the vender+ModuleType have multiple revisions,
			return (!IsSupportMultipleRev(venderID, physicalID)) || 
					IsSameRevision((ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0"), revsion);
		}

		/// <summary>
		/// Same rule keyed on vendor and catalog, counted by GetUPElements(vendor, catalogID),
		/// which reads the CatalogID attribute.
		/// </summary>
		private bool MatchModuleRev(ushort venderID, string catalogName, ushort revsion, XElement el)
		{
			// Match the rev from TDB if the vender+Catalog have multiple revisions,
			return (!IsSupportMultipleRev(venderID, catalogName)) || 
					IsSameRevision((ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0"), revsion);
		}

		///<Summary>
		/// Checks to see if a specific module in the TDB supports multiple revisions.
		///</Summary>
		public bool IsSupportMultipleRev(ushort venderID, ushort physicalID)
		{
			// Count() runs the deferred query, scanning every plug-in element on each call.
			var xElems = GetUPElements(venderID, physicalID);
			if (xElems == null)
				return false;
			return (xElems.Count() > 1);
		}

		public bool IsSupportMultipleRev(ushort venderID, string catalogID)
		{
			var xElems = GetUPElements(venderID, catalogID);
			if (xElems == null)
				return false;
			return (xElems.Count() > 1);
		}

		public bool IsSupportMultipleRev(ushort venderID, ushort productType,ushort productCode)
		{
			var xElems = GetUPElements(venderID, productType,productCode);
			if (xElems == null)
				return false;
			return (xElems.Count() > 1);
		}

		/// <summary>
		/// Returns a deferred query that is re-run each time it is enumerated; VendorID and
		/// ModuleID attributes missing from an element are read with the "0" default.
		/// </summary>
		public IEnumerable<XElement> GetUPElements(ushort venderID, ushort physicalID)
		{
			var xElems = TdbPluginElements.Where(el => el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0") == venderID &&
																		el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0") == physicalID);
			return xElems;
		}

		/// <summary>
		/// Uses the first element for the vendor and module ID in document order. When none exists,
		/// or it has no ModuleName, the localized unknown-value text is returned.
		/// </summary>
		public string GetUPCatalogID(ushort venderID, ushort physicalID)
		{
			var xElems = GetUPElements(venderID, physicalID);

			if ((xElems.Count() > 0) && (xElems.First() != null))
			{
				XElement xElem = xElems.First();
				return xElem.AttributeOrDefault(MetaDataXMLConstants.ModuleName, PresentationAndUIRes.PresentationAndUIUnknownValue);
			}
			return PresentationAndUIRes.PresentationAndUIUnknownValue;
		}


		/// <summary>
		/// The Select-to-null followed by Where-not-null acts as a plain filter on vendor and on
		/// the CatalogID attribute, which is read as empty when absent.
		/// </summary>
		public IEnumerable<XElement> GetUPElements(ushort venderID, string catalogID)
		{
			var xElems = TdbPluginElements.Select(el => (el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0") == venderID &&
																	el.AttributeOrDefault(MetaDataXMLConstants.CatalogID, string.Empty) == catalogID) ? el : null)
																	.Where(el => el != null);
			return xElems;
		}

		/// <summary>
		/// Three-key filter behind the IOModule revision rule in GetIOUPElement.
		/// </summary>
		public IEnumerable<XElement> GetUPElements(ushort venderID, ushort productType, ushort productCode)
		{
			var xElems = TdbPluginElements.Select(el => 
							(el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0") == venderID &&
							 el.GetAttributeValue(MetaDataXMLConstants.ProductType, "") == productType &&
							 el.GetAttributeValue(MetaDataXMLConstants.ProductCode, "") == productCode)
							? el : null)
							.Where(el => el != null);
			return xElems;
		}

		/// <summary>
		/// Reads MaxUnitNumber from the matching element; when the element is missing, the result
		/// is MaxUPModuleInstance.
		/// </summary>
		public Int32 GetMaxUnitNumber(ushort venderID, ushort physicalID, ushort revision)
		{
			var xElement = GetUPElement(venderID, physicalID, revision);
			if (xElement != null)
			{
				return xElement.GetAttributeValue("MaxUnitNumber", MaxUPModuleInstance.ToString());
			}
			return MaxUPModuleInstance;
		}

		/// <summary>
		/// Returns 0 when no element has the catalog name.
		/// </summary>
		private ushort GetUPPhysicalID(ushort venderID, string catalogName, ushort revision)
		{
			ushort physID = 0;

			XElement xElement = GetUPElement(venderID, catalogName, revision);
			if (xElement != null)
			{
				physID= (ushort)xElement.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0");			
			}

			return physID;
		}


		/// <summary>
		/// ModuleRev packs the major revision in the high byte and the minor in the low byte.
		/// Example: 0x0203 gives major 2, minor 3. Returns null when no module object can be built.
		/// </summary>
		public CIPProductID GetUPProductID(ushort venderID, string catalogName, ushort revision)
		{
			IUPModule module = GetUPModule(venderID, catalogName, revision);
			if (module == null)
				return null;

			return new CIPProductID((ushort)module.VendorID,
													  (ushort)module.ProductType,
													  (ushort)module.ProductCode,
													  new MajorMinorRevision((ushort)((module.ModuleRev >> 8) & 0x00ff), (ushort)(module.ModuleRev & 0x00ff)),
													  module.Name);
		}

		#endregion 
		#endregion UPModule

		#region Static Properties and methods
		/// <summary>
		/// Caches, on first read, the product IDs of every controller entry in document order.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public static IEnumerable<CIPProductID> ControllerProductIDs
		{
			get
			{
				if (controllerProductIDs == null)
				{
					controllerProductIDs = ControllerTDBEntries.Select(entry => entry.ProductID).ToList();
				}
				return controllerProductIDs;
			}
		}

		/// <summary>
		/// The name comparison ignores case and the first matching entry wins; a null or empty
		/// name, or no match, gives null.
		/// </summary>
		public static CIPProductID CIPProductIDFromTargetName(string targetName)
		{
			if (!string.IsNullOrEmpty(targetName))
			{
				var targets = ControllerTDBEntries.Cast<ControllerTDBEntry>().Where(i => string.Compare(i.TargetName, targetName, true) == 0).Select(i => i.ProductID);
				if (targets.Count() > 0)
					return targets.First();
			}

			return null;
		}

		/// <summary>
		/// Not cached: each enumeration re-runs the projection over the entry list.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public static IEnumerable<string> ControllerUniqueKeys
		{
			get { return ControllerTDBEntries.Select(entry => entry.UniqueKey); }
		}

		/// <summary>
		/// Returns an empty string when the key is unknown or its entry has no TemplateFile
		/// attribute. Otherwise it returns the name with ".zip" appended, which is returned
		/// unchecked when validatePath is false. When validation finds nothing at the absolute
		/// path, it returns null. Example: TemplateFile "T1" gives "T1.zip".
		/// </summary>
		public string GetTemplateFile(string uniqueKey, bool validatePath = true)
		{
			string templatePath = string.Empty;

			if (ControllerTDBEntries.ContainsKey(uniqueKey))
			{
				ControllerTDBEntry entry = ControllerTDBEntries[uniqueKey];
				if (entry.Attributes.ContainsKey(MetaDataXMLConstants.TemplateFile))
					templatePath = entry.Attributes[MetaDataXMLConstants.TemplateFile];
			}

			if (!string.IsNullOrEmpty(templatePath))
			{
				templatePath += ".zip";

				if (validatePath)
				{
					// Formulate absolute path from relative path in TDB
					string cce = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName));
					string ccePath = Path.Combine(cce, "Templates\\ProjectTemplatesCache\\TorvaZa");
					string absPath = Path.Combine(ccePath, templatePath);

					// Verify existence of project template
					if (!Directory.Exists(absPath))
					{
						Logger.Error("Missing Project Template " + absPath);
						// Null, unlike the empty string returned for an unknown key, tells callers
						// that validation failed.
						templatePath = null;
					}
				}
			}

			return templatePath;
		}

		/// <summary>
		/// Parsed once on first access; a malformed resource makes XElement.Parse throw here, and
		/// every static cache built on it fails with it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static XElement SuperTDBElement
		{
			get
			{
				if (superTDBElement == null)
				{
					superTDBElement = XElement.Parse(DataAndMetadataRes.SuperTDB);
				}

				return superTDBElement;
			}
		}

		/// <summary>
		/// Built once from each Controller child of the Controllers element; when that element is
		/// absent, the list stays empty.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static ControllerTDBEntryList ControllerTDBEntries
		{
			get
			{
				if ((controllerTDBEntries == null) && (SuperTDBElement != null))
				{
					controllerTDBEntries = new ControllerTDBEntryList();
					var controllers = SuperTDBElement.Element(MetaDataXMLConstants.Controllers);
					if (controllers != null)
					{
						controllerTDBEntries.AddRange(from elem in controllers.Elements(MetaDataXMLConstants.Controller)
													  select new ControllerTDBEntry(elem));
					}
				}
				return controllerTDBEntries;
			}
		}

		/// <summary>
		/// Stays null, and is tried again on each read, while the root has no UPModules element.
		/// Otherwise it holds a query for UPModule and IOModule elements at any depth below it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public static IEnumerable<XElement> PluginElements
		{
			get
			{
				if (pluginElements == null)
				{
					var UPModules = SuperTDBElement.Element(MetaDataXMLConstants.UPModules);
					if (UPModules != null)
					{
                        pluginElements = from el in UPModules.Descendants()
                                         where el.Name == MetaDataXMLConstants.UPModule || el.Name == MetaDataXMLConstants.IOModule
                                          select el;
					}
				}
				return pluginElements;
			}
		}

		#region ConfigObjects

		/// <summary>
		/// The resource root must wrap a ConfigObjects element whose Actions child is cached. If
		/// either level is missing, the property stays null and the resource is parsed again on the
		/// next read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static XElement ActionsElement
		{
			get
			{
				if (actionsElement == null)
				{
					XElement configObjects = XElement.Parse(DataAndMetadataRes.ConfigObjects);
					if (configObjects != null)
					{
						XElement configs = configObjects.Element("ConfigObjects");
						if (configs != null)
						{
							actionsElement = configs.Element("Actions");
						}
					}
				}
				return actionsElement;
			}
		}

		#endregion


		/// <summary>
		/// Created once; the logger is keyed on the type that declares this getter, which is
		/// SuperTDB.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected internal static CCWLogger Logger
		{
			get
			{
				if (logger == null)
				{
					logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
				}
				return logger;
			}
		}

		/// <summary>
		/// Builds the configuration-object GUIDs for the current controller: a fixed base of ten,
		/// then families chosen by catalog ID substrings, then motion and HSC entries from the
		/// database. Example: a catalog containing LC20 adds the seven shared entries, TCPIP and
		/// EthernetLink, and the four LC20-only entries, which gives 23 before the motion and HSC
		/// checks.
		/// </summary>
		private List<Guid> GetConfigurationObjects()
		{
			List<Guid> configObjectList = new List<Guid>();

			//
			// Always present, regardless of controller type
			//
			configObjectList.Add(SuperTDBConstants.GUID_Identify);
			configObjectList.Add(SuperTDBConstants.GUID_WallClockTime);
			configObjectList.Add(SuperTDBConstants.GUID_PHI);
			configObjectList.Add(SuperTDBConstants.GUID_MemoryModule);
			configObjectList.Add(SuperTDBConstants.GUID_UPConfig);
			configObjectList.Add(SuperTDBConstants.GUID_TrimPot);
			configObjectList.Add(SuperTDBConstants.GUID_TechSupportFaultLog);
			configObjectList.Add(SuperTDBConstants.GUID_StatusFile);
			configObjectList.Add(SuperTDBConstants.GUID_IOConfig);
			configObjectList.Add(SuperTDBConstants.GUID_IOAutoConfig);

			// Check for Micro800 controllers against explicit catalog number
			if (Instance.IsMicro810)
			{
				//
				// Present on the Micro810
				//
				configObjectList.Add(SuperTDBConstants.GUID_RTCFile);
				// A catalog ID matching LC10 stops after RTCFile and LCDOBJ; because of the
				// else-if, none of the communication entries below are added for it.
				configObjectList.Add(SuperTDBConstants.GUID_LCDOBJ);
			}
			else if (Instance.IsMicro820 || Instance.IsMicro830 || Instance.IsMicro850)
			{
				//
				// Present on the Micro820/830/850
				//
				configObjectList.Add(SuperTDBConstants.GUID_SerialPort);
				configObjectList.Add(SuperTDBConstants.GUID_ASCII);
				configObjectList.Add(SuperTDBConstants.GUID_DF1);
				configObjectList.Add(SuperTDBConstants.GUID_Modbus);
				configObjectList.Add(SuperTDBConstants.GUID_MODBUSMAP);
				configObjectList.Add(SuperTDBConstants.GUID_EDS);
				configObjectList.Add(SuperTDBConstants.GUID_RTCFile);

				if (Instance.IsMicro830 || Instance.IsMicro850)
				{
					//
					// Present on the Micro830/850
					//
					configObjectList.Add(SuperTDBConstants.GUID_USB);
					// Only the major firmware number is compared, so any minor revision at or
					// above the R7 major qualifies.
					if (FWOSRevision.MajorRev >= PPICDConstants.R7_MAJORVERSION)
					{
						//
						// Present on Micro830/850 after firmware 7.0
						//
						configObjectList.Add(SuperTDBConstants.GUID_DataProtectionConfig);
					}
				}

				if (Instance.IsMicro820 || Instance.IsMicro850)
				{
					//
					// Present on the Micro820/850
					//
					configObjectList.Add(SuperTDBConstants.GUID_TCPIP);
					configObjectList.Add(SuperTDBConstants.GUID_EthernetLink);
				}

				if (Instance.IsMicro850)
				{
					//
					// Present on the Micro850
					//
					configObjectList.Add(SuperTDBConstants.GUID_ExpansionIOConfig);
					configObjectList.Add(SuperTDBConstants.GUID_ExpansionIOAutoConfig);
					configObjectList.Add(SuperTDBConstants.GUID_ExpansionIOInputData);
				}

				if (Instance.IsMicro820)
				{
					//
					// Present on the Micro820
					//
					configObjectList.Add(SuperTDBConstants.GUID_RemoteLCDConfig);
					configObjectList.Add(SuperTDBConstants.GUID_RemoteLCDBootConfig);
					configObjectList.Add(SuperTDBConstants.GUID_DatalogConfig);
					configObjectList.Add(SuperTDBConstants.GUID_RecipeConfig);
				}
			}

			// Reading IsMotionSupported resolves and caches the Motion property as a side effect.
			if (IsMotionSupported)
			{
				configObjectList.Add(SuperTDBConstants.GUID_CIPMotion);
			}

			// Feedback motion is added only inside the HSC page branch and ahead of the HSC
			// application entry, so the list order depends on this nesting.
			if (IsHSCConfigPageSupported)
			{
                if (IsFeedbackMotionSupported)
						configObjectList.Add(SuperTDBConstants.GUID_CIPFBMotion);
				configObjectList.Add(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
			}

			// Decided from the HSCPlugInSupport string of the controller entry, which is empty
			// when no controller is selected.
			if (IsHscInstructionModeSupported)
			{
				configObjectList.Add(SuperTDBConstants.GUID_HSCInstructionCIP);
			}

			return configObjectList;
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Runs once, on first use of the type, so Instance exists before any member is read.
		/// </summary>
		static SuperTDB()
		{
			Instance = new SuperTDB();
		}

		/// <summary>
		/// Private, so Instance is the only object; VersionID is fixed here and never changed
		/// afterwards.
		/// </summary>
		private SuperTDB()
		{
			VersionID = 0x01000000;
		}
		#endregion

		#region Internal Properties
		/// <summary>
		/// Set from the product ID's name by Initialize; the family checks search it for catalog
		/// substrings.
		/// </summary>
		internal string CatalogID
		{
			get;
			set;
		}

		/// <summary>
		/// Key into ControllerTDBEntries; null means no controller is selected, and entry-backed
		/// properties then return their defaults.
		/// </summary>
		public string UniqueKey
		{
			get;
			set;
		}

		/// <summary>
		/// Retrieves an unique identifier that is set each time the TDB gets updated.
		/// </summary>
		public uint VersionID
		{
			get;
			private set;
		}
		#endregion
			#region Internal Methods
        /// <summary>
        /// A non-null product replaces only the catalog ID and key, leaving the motion caches in
        /// place. A null product clears both and resets the motion and feedback-motion data so they
        /// are rebuilt on the next read.
        /// </summary>
        public void Initialize(CIPProductID productID)
		{
			if (productID != null)
			{
				CatalogID = productID.Name;
				UniqueKey = productID.UniqueKey;
			}
			else
			{
				CatalogID = null;
				UniqueKey = null;
				m_MotionTDB = null;
				m_MotionTDBInitialized = false;
                m_FBMotionTDB = null;
                m_FBMotionTDBInitialized = false;
			}
		}
		#endregion

		#region Public/Static Methods
        #region Method -- Validation

		/// <summary>
		/// Null when no key is set or the key has no entry.
		/// </summary>
		public CIPProductID ProductID
		{
			get {
				CIPProductID productID = null;
				if ((UniqueKey != null) && ControllerTDBEntries.ContainsKey(UniqueKey))
				{
					productID = ControllerTDBEntries[UniqueKey].ProductID;
				}
			    return productID;
			}
		}

		/// <summary>
		/// Entry-backed numeric properties from here on return 0 when no controller is selected.
		/// </summary>
		public int BaseProdType
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.BaseProdType, 0);
			}
		}

		

		public int ProdCode
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.ProdCode, 0);
			}
		}

		public int Series
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.Series, 0);
			}
		}

		public int TDBVersion
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.TDBVersion, 0);
			}
		}

		/// <summary>
		/// Built anew on each read from the FWOSVersion attribute, or from "0.1" when no controller
		/// is selected.
		/// </summary>
		public MajorMinorRevision FWOSRevision
		{
			get
			{
				return new MajorMinorRevision(GetTDBValue(MetaDataXMLConstants.FWOSVersion, "0.1"));
			}

		}

		public string HSCPlugInSupportValue
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.HSCPlugInSupport, string.Empty);
			}
		}

		public int NumEmIn
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEmIn, 0);
			}
		}

		public int NumEmOut
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEmOut, 0);
			}
		}

		public int NumFilGp
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumFilGp, 0);
			}
		}

		public int NumLatGp
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumLatGp, 0);
			}
		}

		public int NumPTO
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumPTO, 0);
			}
		}

		public int NumHSC
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumHSC, 0);
			}
		}

		public int NumEII
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEII, 0);
			}
		}

		public int NumEIICfg
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEIICfg, 0);
			}
		}

		public int NumSTI
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumSTI, 0);
			}
		}

		public int NumEmSer
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEmSer, 0);
			}
		}

		public int NumEmEth
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumEmEth, 0);
			}
		}

		public int NumUPM
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumUPM, 0);
			}
		}

		public int NumNEO
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.NumNEO, 0);
			}
		}

		public int TotalInt
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.TotalInt, 0);
			}
		}

		public int MaxUserMemory
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.MaxUsrMem, 0);
			}
		}

		public int MaxUserDataMemory
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.MaxUserDataMem, 0);
			}
		}

		public int MaxLCDVariable
		{
			get
			{
				return GetTDBValue(MetaDataXMLConstants.MaxLCDVar, 0);
			}
		}

		/// <summary>
		/// Matches on vendor, device type and product code only, so differences in revision and
		/// name are ignored.
		/// </summary>
		public bool IsSupportedControllerType(CIPProductID id)
		{
			var item = ControllerProductIDs.FirstOrDefault(i => i.VendorID == id.VendorID &&
																				i.DeviceType == id.DeviceType &&
																				i.ProductCode == id.ProductCode);
			return (item != null);
		}

		public bool IsMicro810
		{
			get
			{
				return IsMicro810Controller(CatalogID);
			}
		}

		/// <summary>
		/// Catalog tests are substring searches: any catalog ID that contains LC10 anywhere, such
		/// as "X-LC10-Y", counts.
		/// </summary>
		public static bool IsMicro810Controller(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro810CatalogID);
		}

		public bool IsMicro820
		{
			get
			{
				if (CatalogID == null)
				{
					return false;
				}

				return CatalogID.Contains(Micro820CatalogID);
			}
		}

		public static bool IsMicro820Controller(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}

		public bool IsMicro830
		{
			get
			{
				return IsMicro830Controller(CatalogID);
			}
		}

		public static bool IsMicro830Controller(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro830CatalogID);
		}

		public bool IsMicro850
		{
			get
			{
				return IsMicro850Controller(CatalogID);
			}
		}

		public static bool IsMicro850Controller(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro850CatalogID);
		}


		/// <summary>
		/// Each of these static feature checks reduces to the same LC20 substring test.
		/// </summary>
		public static bool ControllerSupportsRemoteLCD(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}
		public static bool ControllerSupportsEmbeddedRTC(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}
		public static bool ControllerSupportsSDCard(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}
		public static bool ControllerSupportsDatalog(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}
		public static bool ControllerSupportsRecipe(string catalogID)
		{
			if (catalogID == null)
			{
				return false;
			}
			return catalogID.Contains(Micro820CatalogID);
		}

		/// <summary>
		/// These flags read Instance rather than this; with the private constructor, both are the
		/// same object.
		/// </summary>
		public bool IsEmbeddedRTCSupported
		{
			get { return Instance.IsMicro820; }
		}

		public bool IsRemoteLCDSupported
		{
			get { return Instance.IsMicro820; }
		}

		public bool IsSDCardSupported
		{
			get { return Instance.IsMicro820; }
		}
		public bool IsDatalogSupported
		{
			get { return Instance.IsMicro820; }
		}
		public bool IsRecipeSupported
		{
			get { return Instance.IsMicro820; }
		}

		/// <summary>
		/// Ethernet covers LC20 and LC50 catalogs; USB, below, covers LC30 and LC50.
		/// </summary>
		public bool IsEthernetSupported
		{
			get { return IsMicro820 || IsMicro850; }
		}

		public bool IsUSBSupported
		{
			get { return IsMicro830 || IsMicro850; }
		}

		/// <summary>
		/// Retrieves the set of project template strings available for all controllers.
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public List<string> ProjectTemplateStrings
		{
			get
			{
				// Lists the templates in controller-entry order, without the ".zip" suffix that
				// GetTemplateFile adds.
				return ControllerTDBEntries.Select(entry => entry.Attributes[MetaDataXMLConstants.TemplateFile]).ToList();
			}
		}

		/// <summary>
		/// Retrieves the set of unique keys entries available for all controllers.
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public List<string> UniqueKeyStrings
		{
			get
			{
				return ControllerTDBEntries.Select(entry => entry.UniqueKey).ToList();
			}
		}

		/// <summary>
		/// Retrieves the set of Universal Plug-In modules supported in this version of the database.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IList<string> Plugins
		{
			get
			{
				// Names come from the "name" attribute of each plug-in element, with empty values
				// skipped.
				if (plugins == null)
				{
					plugins = (from attr in PluginElements.Attributes("name")
							   where !String.IsNullOrEmpty(attr.Value)
							   select attr.Value).ToList();
				}
				return plugins;
			}
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// Looked up by UniqueKey on every read; null when no key is set.
		/// </summary>
		private ControllerTDBEntry ControllerTDBEntry
		{
			get
			{
				ControllerTDBEntry entry = null;
				if (UniqueKey != null)
				{
					entry = ControllerTDBEntries[UniqueKey];
				}
				return entry;
			}
		}

		#endregion

		/// <summary>
		/// The controller features that the configuration pages (136) ask for: each is the controller's TDB entry
		/// attribute of the same name ("true"), false when the entry does not name it or no controller is set.
		/// </summary>
		private bool TDBFlag(string name)
		{
			return ControllerTDBEntry != null && ControllerTDBEntry.GetAttrValue(name, false);
		}

		public bool IsCommunicationAccessSupported
		{
			get { return TDBFlag("IsCommunicationAccessSupported"); }
		}

		public bool IsEmbeddedProjectRemovalSupported
		{
			get { return TDBFlag("IsEmbeddedProjectRemovalSupported"); }
		}

		public bool IsEnipTcpServerSupported
		{
			get { return TDBFlag("IsEnipTcpServerSupported"); }
		}

		public bool IsEthernetInactivitySupported
		{
			get { return TDBFlag("IsEthernetInactivitySupported"); }
		}

		public bool IsFreeRunningRtcOptionSupported
		{
			get { return TDBFlag("IsFreeRunningRtcOptionSupported"); }
		}

		public bool IsHardFaultOccureSupported
		{
			get { return TDBFlag("IsHardFaultOccureSupported"); }
		}

		public bool IsModbusTcpServerToggleSupported
		{
			get { return TDBFlag("IsModbusTcpServerToggleSupported"); }
		}

		public bool IsRetentiveDataMemorySupported
		{
			get { return TDBFlag("IsRetentiveDataMemorySupported"); }
		}

		public bool IsSdCardPlugInSupported
		{
			get { return TDBFlag("IsSdCardPlugInSupported"); }
		}

		public bool IsSkipCounterSupported
		{
			get { return TDBFlag("IsSkipCounterSupported"); }
		}

		public bool IsSocketProgrammingSupported
		{
			get { return TDBFlag("IsSocketProgrammingSupported"); }
		}

		public bool IsSimulator
		{
			get { return TDBFlag("IsSimulator"); }
		}

		/// <summary>The Micro870 family (catalog numbers with LC70).</summary>
		public bool IsMicro870
		{
			get { return CatalogID != null && CatalogID.Contains(Micro870CatalogID); }
		}

		/// <summary>No file gives the family's catalog prefix; named like the others (Micro850CatalogID).</summary>
		public const string Micro870CatalogID = "LC70";

		/// <summary>Whether the catalog lists a plug-in module of the vendor and physical id.</summary>
		public bool IsUPCatalogIDKnown(ushort venderID, ushort physicalID)
		{
			// Every element returned by GetUPElements is non-null, so this is true whenever any
			// element has the vendor and module ID.
			return GetUPElements(venderID, physicalID).Any(e => e != null);
		}

		public bool IsEmbeddedAnalogSupported
		{
			get
			{
				// Only catalogs matching LC10 or LC20 can report embedded analog, and not when
				// ProdCode equals Micro810_12AWAProdCode. Example: an LC20 catalog with ProdCode 0
				// gives true.
				if ( ( ! IsMicro810) && (! IsMicro820))
				{
					return false;
				}

				return (ProdCode != Micro810_12AWAProdCode);
			}
		}

		#region Protected Methods
		/// <summary>
		/// True only for a non-empty key that is present among the controller entries.
		/// </summary>
		public bool ValidateProductID(string productKey)
		{
			if (ControllerTDBEntries != null && !string.IsNullOrEmpty(productKey))
			{
				if (ControllerTDBEntries.ContainsKey(productKey))
					return true;
			}

			return false;
		}
		#endregion

		#region Configuration Related
		/// <summary>
		/// Returns a fresh list on every call, built from the controller selected at that moment.
		/// </summary>
		public List<Guid> CreateOfflineConfiguration()
		{
			List<Guid> configObjects = GetConfigurationObjects();

			return configObjects;
		}

		public string GetActionNameFromGuid(Guid guid)
		{
			// Compares each Action's guid attribute with Guid.ToString(), which yields lowercase
			// hyphenated digits, and returns the name attribute of the first match.
			string actionName = (string)ActionsElement.Elements("Action").FirstOrDefault(el => el.AttributeEquals("guid", guid.ToString())).Attribute("name");
			return actionName;
		}

		#endregion

		#region Private
		/// <summary>
		/// Returns defaultValue when no controller entry exists; otherwise defers to the entry's
		/// GetAttrValue with the same default.
		/// </summary>
		private T GetTDBValue<T>(string attributeID, T defaultValue)
			 where T : IConvertible
		{
			if (ControllerTDBEntry == null)
				return defaultValue;
			return ControllerTDBEntry.GetAttrValue(attributeID, defaultValue);
		}
		#endregion

		/// <summary>
		/// True when Motion resolves to a configuration; reading it may run the one-time motion
		/// lookup.
		/// </summary>
		public bool IsMotionSupported
		{
			get
			{
				if (Motion == null)
					return false;
				return true;
			}
		}
		
		/// <summary>
		/// The selected motion data and whether the lookup has run; Initialize(null) resets both.
		/// </summary>
		private MotionTDB m_MotionTDB;
		private bool m_MotionTDBInitialized = false;
		public MotionTDB Motion
		{
			get
			{
				// Catalogs matching LC10 or LC20 always get null, and for them this branch runs on
				// every read.
				if (Instance.IsMicro810 || Instance.IsMicro820)
				{
					m_MotionTDB = null;
					m_MotionTDBInitialized = true;
				}
				else if (!m_MotionTDBInitialized && ProductID != null && ProductID.Name != null && MotionTDBConfigs != null)
				{
					// Each entry's RevisionException is a comma list of numbers, possibly empty or
					// missing; ushort.Parse throws on a non-numeric item, which breaks the scan.
					foreach (var motionTDB in MotionTDBConfigs)
					{
						var revException = motionTDB.RevisionException;
						string[] tempExceptions = (revException ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						// Example: RevisionException "3,5" gives [3, 5], so a controller at major
						// revision 5 skips this entry and the scan moves on.
						List<ushort> exceptions = (from n in tempExceptions select ushort.Parse(n)).ToList();

						// Target must equal the product name exactly, including case; the first
						// qualifying entry wins.
						if (motionTDB.Target == ProductID.Name && (!exceptions.Contains(ProductID.Revision.MajorRev)))
						{
							m_MotionTDB = motionTDB;
							break;
						}
					}

					// Set even when nothing matched, so a missing match is not searched again, and
					// Motion stays null until Initialize(null).
					m_MotionTDBInitialized = true;

					// Once me->MotionTDBInitialized is TRUE, then use that as a cached value for the rest of this TDB session
				}

				return m_MotionTDB;
			}
		}

		private FBMotionTDB m_FBMotionTDB;
		private bool m_FBMotionTDBInitialized = false;

		public FBMotionTDB FBMotion
		{
			get
			{
				// Independent of the selected controller: the first Motion element anywhere in the
				// database whose Target is "FBMotion" is deserialized once.
				if (!m_FBMotionTDBInitialized)
				{
					if (SuperTDBElement != null)
					{
						XElement FBMotionElem = SuperTDBElement.Descendants().FirstOrDefault(elem =>
														elem.Name == "Motion" &&
														elem.Attribute("Target").Value.ToString() == "FBMotion"
														);
						if (FBMotionElem != null)
						{
							m_FBMotionTDB = ObjectXMLSerializer<FBMotionTDB>.LoadFromXElement(FBMotionElem);
						}
					}
					// Marked done even when no element is found, so its absence is cached as well.
					m_FBMotionTDBInitialized = true;
				}
			return m_FBMotionTDB;
			}
		}
		/// <summary>
		/// Deserialized once per instance and never cleared by Initialize, unlike the selected
		/// motion data.
		/// </summary>
		private List<MotionTDB> m_motionTDBConfigs;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal IEnumerable<MotionTDB> MotionTDBConfigs
		{
			get
			{
                if (m_motionTDBConfigs == null && SuperTDBElement != null)
				{
					// Motion elements without a Target are left out, as is the feedback-motion
					// element that FBMotion reads.
					var motionElems = SuperTDBElement.Descendants().Where(
										elem => elem.Name == "Motion"
										&& elem.Attribute("Target") != null
										&& elem.Attribute("Target").Value.ToString() != "FBMotion");
					m_motionTDBConfigs = new List<MotionTDB>();
					foreach (var motionElem in motionElems)
					{
						MotionTDB motionObj = ObjectXMLSerializer<MotionTDB>.LoadFromXElement(motionElem);
						m_motionTDBConfigs.Add(motionObj);
					}
				}
				return m_motionTDBConfigs;
			}
		}

		public bool IsCCWRevisionSupportedHSC
		{
			get
			{
				//Not supporting the HSC Application in previous CCW 7.0 releases.
				//Motion Firmware is supported for 7.0. HSC Application supported from 8.0.
				return FWOSRevision.MajorRev >= 8;
			}
		}

		public bool IsHscInstructionModeSupported
		{
			get
			{
				// A new parser is built on each read from HSCPlugInSupportValue, which is empty
				// when no controller is set.
				return new HSCSupportedModeParser(HSCPlugInSupportValue).IsInstructionModeSupported();
			}
		}

		public bool IsFeedbackMotionSupported
		{
			get
			{
				HSCSupportedModeParser HSCDataParser = new HSCSupportedModeParser(HSCPlugInSupportValue);
				return HSCDataParser.IsFeedbackModeSupported();
			}
		}

		//Based on Firmware release - either Motion is supported or Feedback Motion is supported as both of them cannot
		//exist in a controller at the same time.
		public eControllerSupportHSCMode CurrentControllerSupportHSCMode
		{
			get
			{
				// Parsed afresh on each read, like the two properties above.
				HSCSupportedModeParser HSCDataParser = new HSCSupportedModeParser(HSCPlugInSupportValue);
				return HSCDataParser.GetCurrentControllerSupportHSCMode();
			}
		}

		/// <summary>
		/// Returns true if HSC Config page needs to be displayed on display/Normal State 
		/// </summary>
		public bool IsHSCConfigPageSupported
		{
			get
			{
				// True for an LC20 catalog on firmware major 8 or later; any other controller
				// depends on the feedback mode in the HSC plug-in string.
				if (IsMicro820 && IsCCWRevisionSupportedHSC)
				{
					return true;
				}
				else
				{
					return IsFeedbackMotionSupported; 
				}
			}
		}

		/// <summary>
		/// Plugin Supports Axis monitor tag generation.  
		/// </summary>
		public bool IsAxisMonitorSupported
		{
			get
			{
				// Either the selected motion data or the feedback mode enables axis monitor tags;
				// the first test may trigger the motion lookup.
				return IsMotionSupported || IsFeedbackMotionSupported;
			}
		}
		#endregion

	}
}
