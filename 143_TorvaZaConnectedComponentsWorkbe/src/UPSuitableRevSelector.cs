namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using System.Linq;
	using System.Collections.Generic;
	using System.Xml.Linq;
	using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;

	/// <summary>
	/// To find the suitable module based on the Revision comparison.
	/// </summary>
	internal class UPSuitableRevSelector : IUPRevSelector
	{
		/// <summary>
		/// To get the suitable UPModule for IObject, if not found return null.
		/// </summary>
		/// <param name="venderId">venderId</param>
		/// <param name="physicalId">physicalId</param>
		/// <returns>Meta data model for IO module</returns>
		public IUPModule GetSuitableUPModuleForAdd(ushort venderId, ushort physicalId)
		{
			// Chooses the highest revision the firmware accepts among the catalogue entries for
			// this vendor and physical id.
			IEnumerable<XElement> elements = this.GetUpElementsFromTdb(venderId, physicalId);
			ushort suitableModuleRevision = 0;
			if (elements != null)
			{
				ushort elVenderId = 0;
				ushort elPhysicalId = 0;
				ushort elRevision = 0;
				foreach (XElement el in elements)
				{
					// The id arguments are overwritten on every pass, so the ids used afterwards
					// come from the last element, not from the one holding the best revision.
					this.GetSuitableModuleInfo(ref elVenderId, el, ref elPhysicalId, ref elRevision, ref suitableModuleRevision);
				}

				// A zero result means either no valid entry or only revision 0, and both give
				// null.
				if (suitableModuleRevision != 0)
				{
					return this.GetUpModuleFromTdb(elVenderId, elPhysicalId, suitableModuleRevision);
				}
			}

			return null;
		}

		private void GetSuitableModuleInfo(ref ushort elVenderId, XElement el, ref ushort elPhysicalId, ref ushort elRevision, ref ushort maxRevision)
		{
			elVenderId = (ushort)el.GetAttributeValue(MetaDataXMLConstants.VendorID, "0");
			elPhysicalId = (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0");
			elRevision = (ushort)el.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0");

			if (this.IsValidUpModuleForFwos(elVenderId, elPhysicalId, elRevision))
			{
				if (maxRevision < elRevision)
				{
					maxRevision = elRevision;
				}
			}
		}

		/// <summary>
		/// To get the UPModule based on the params from TDB.
		/// </summary>
		/// <param name="elVenderId">venderId</param>
		/// <param name="elPhysicalId">physicalId</param>
		/// <param name="elRevision">Revision</param>
		/// <returns>IUPModule</returns>
		protected virtual IUPModule GetUpModuleFromTdb(ushort elVenderId, ushort elPhysicalId, ushort elRevision)
		{
			return SuperTDB.Instance.GetUPModule(elVenderId, elPhysicalId, elRevision);
		}

		/// <summary>
		/// To verify the UpModule is for FWOS
		/// </summary>
		/// <param name="elVenderId">venderId</param>
		/// <param name="elPhysicalId">physicalId</param>
		/// <param name="elRevision">Revision</param>
		/// <returns>True, to indicate the upModule is suitable from the rev otherwise false.</returns>
		protected virtual bool IsValidUpModuleForFwos(ushort elVenderId, ushort elPhysicalId, ushort elRevision)
		{
			return SuperTDB.Instance.IsValidUPModuleForFWOS(elVenderId, elPhysicalId, elRevision);
		}

		/// <summary>
		/// To get the UPElements from TDB, based on vendor and physicalId.
		/// </summary>
		/// <param name="venderId">vendorId</param>
		/// <param name="physicalId">physicalId</param>
		/// <returns>Enumerator of Element(upmodule)</returns>
		protected virtual IEnumerable<XElement> GetUpElementsFromTdb(ushort venderId, ushort physicalId)
		{
			return SuperTDB.Instance.GetUPElements(venderId, physicalId);
		}

		/// <summary>
		/// To get the suitable module for Discover.
		/// </summary>
		/// <param name="upModule">IUPModule</param>
		/// <returns>found the suitable module based on the rev comparision otherwise returns the same upModule.</returns>
		public IUPModule GetSituableUPModuleForDiscover(IUPModule upModule)
		{
			// Goes through the catalogue revisions from high to low and takes the first that is
			// valid for the firmware and whose major does not exceed the discovered module's
			// major. If none qualifies, the discovered module is returned unchanged.
			IEnumerable<XElement> elements = this.GetUPElementsFromTDB(upModule);
			IList<ushort> revsions = this.GetRevisions(elements);
			IEnumerable<ushort> sortedRevisions = this.SortedRevisionsDesc(revsions);
			IUPModule element = this.GetRightModuleFromTDB(upModule, sortedRevisions);
			if (element != null)
			{
				return element;
			}

			return upModule;
		}

		private IEnumerable<XElement> GetUPElementsFromTDB(IUPModule upModule)
		{
			return this.GetUpElementsFromTdb((ushort)upModule.VendorID, (ushort)upModule.PhysicalID);
		}

		private IList<ushort> GetRevisions(IEnumerable<XElement> elements)
		{
			IList<ushort> riverions = new List<ushort>();
			ushort revison = 0;
			foreach (XElement element in elements)
			{
				revison = (ushort)element.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0");
				riverions.Add(revison);
			}

			return riverions;
		}

		private IOrderedEnumerable<ushort> SortedRevisionsDesc(IList<ushort> revsions)
		{
			return revsions.OrderByDescending(revsion => revsion);
		}

		private IUPModule GetRightModuleFromTDB(IUPModule upModule, IEnumerable<ushort> sortedRevisions)
		{
			ushort currentMajor = 0;
			ushort elementMajor = 0;
			foreach (ushort element in sortedRevisions)
			{
				currentMajor = this.GetMajorRevision((ushort)upModule.ModuleRev);
				elementMajor = this.GetMajorRevision(element);

				// Minor revisions are ignored here, so with a discovered 0x0203, both 0x0205 and
				// 0x01FF pass and 0x0205 is tried first.
				if (currentMajor >= elementMajor)
				{
					if (this.IsValidUpModuleForFwos((ushort)upModule.VendorID, (ushort)upModule.PhysicalID, element))
					{
						return this.GetUPModuleFromTdb(upModule, element);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The major revision is the high byte; for example 0x0305 gives 3.
		/// </summary>
		private ushort GetMajorRevision(ushort revision)
		{
			return (ushort)(revision >> 8);
		}

		private IUPModule GetUPModuleFromTdb(IUPModule upModule, ushort revision)
		{
			return this.GetUpModuleFromTdb((ushort)upModule.VendorID, (ushort)upModule.PhysicalID, revision);
		}
	}
}
