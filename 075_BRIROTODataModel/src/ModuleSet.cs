/*
 * Groups sub-elements by integer slot beneath a node. It initializes trivially, reaching Version0
 * from no source, and does not support cloning or filling configuration data. Checked access to
 * the collection needs both a node and a started initialization, while the NoCheck path allows
 * filling it beforehand. Tree moves and disposal are passed on to the collection.
 */
using System;
using System.Diagnostics;
using ElnoVan;

namespace BRIROTO.DataModel
{
	[DebuggerStepThrough]
	public sealed class ModuleSet : SubElement, IModuleSet
	{
		private ObjectCollection<int,SubElement> m_subElements;

		private ModuleSet BaseCache { get { return null; } }
		private ModuleSet ChildCache { get { return null; } }

		internal ObjectCollection<int,SubElement> SubElements_NoCheck
		{
			[DebuggerStepThrough]
			get { return m_subElements; }
		}
		public Node Node { get { return (Node)base.Node; } }

		public ModuleSet()
		{
			m_subElements = new ObjectCollection<int,SubElement>();
			m_subElements.Owner = this;
		}

		protected internal override CacheableObject CloneWithoutData( )
		{
			throw new NotSupportedException();
		}

		public ObjectCollection<int,SubElement> SubElements
		{
			get
			{
				// Node is checked first, so an unattached set reports that error even when it is
				// also uninitialized.
				if( this.Node == null )
					throw new InvalidOperationException( "Cannot access sub elements until added to a Node" );
				if( this.InitResult.InitAmount == InitializedAmount.Unstarted )
					throw new InvalidOperationException( "Cannot access sub elements before initialization" );
				return m_subElements;
			}
		}//SubElements

		internal override InitResult BaseInitialize()
		{
			return base.BaseInitialize();
		}

		internal override BRIROTO.BasicObjects.ResultInfo FillConfigData( CacheableObject cacheToCopy, LoadConfigOptions options )
		{
			throw new NotSupportedException();
		}

		internal override InitResult InternalInitialize()
		{
			return new InitResult( Math2.Version0, InitializeFrom.None );
		}

		protected internal override void MovedInNodeTree()
		{
			base.MovedInNodeTree();
			m_subElements.MovedInNodeTree();
		}

		/// <summary>
		/// Goes through the unchecked collection, so elements can be added before the set is
		/// attached or initialized, and they are not initialized here.
		/// </summary>
		public void AddSubElement_NoInit( int slot, SubElement element )
		{
			this.SubElements_NoCheck.Add_NoInitialize( slot, element );
		}

		protected override void Dispose( bool disposing )
		{
			// The collection is disposed only on explicit disposal; the base disposal runs in both
			// cases.
			if( disposing )
				m_subElements.Dispose( disposing );
			base.Dispose( disposing );
		}
	}

}
