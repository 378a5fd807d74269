/*
 * Keeps a controller's embedded input filter and input latch configuration, and writes and reads
 * it as part of a packet. Two group counts drive the data. Setting either count through its
 * property calls ResetInputGroups, which rebuilds the filter list or creates or drops the single
 * latch element, so the collections follow the counts. The constructor sizes both from
 * DeviceInfo.Instance.Controller when one is known. FromPacket reads the counts before the
 * elements, because the count setters resize the collections that its loops then fill.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using System;
	using System.ComponentModel;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;

	[Serializable]
	public class EmbeddedIODataElement830 : EmbeddedIODataElementBase
	{
		/// <summary>
		/// Backing store for the filter group count; the setter changes it only after
		/// ResetInputGroups accepts the new size.
		/// </summary>
		private byte m_NumberOfInputFilterConfigurationGroups;
		/// <summary>
		/// Backing store for the latch group count; the setter stores it before resetting the
		/// latch, and the constructor writes it directly when no controller is known.
		/// </summary>
		private byte m_NumberOfInputLatchConfigurationGroups;

		/// <summary>
		/// One filter element per filter group, replaced as a whole by ResetInputGroups.
		/// </summary>
		protected InputFilterCollection inputFilters_;
		/// <summary>
		/// Holds at most one latch element, whatever the latch count is; it is null when the count
		/// is 0.
		/// </summary>
		public InputLatchConfigurationElement inputLatch_;

		public EmbeddedIODataElement830( IOObjectEmbedded embedded ) : base( embedded )
		{
			// init inputLatch_
			this.inputLatch_ = null;
			// Starts empty so the filter count setter below can grow it from zero.
			this.inputFilters_ = new InputFilterCollection();

			if ( DeviceInfo.Instance.Controller != null )
			{
				// Both counts start at 0, so a controller value of 0 leaves the setter with
				// nothing to do and the latch stays null; any other value creates the latch
				// element.
				this.NumberOfInputLatchConfigurationGroups = (byte)DeviceInfo.Instance.Controller.NumberOfLatchGroups;
				this.NumberOfInputFilterConfigurationGroups = (byte)DeviceInfo.Instance.Controller.NumberOfFilterGroups;
			}
			else
			{
				// Written to the field rather than the property, because the property would call
				// ResetInputGroups, which reads the controller's group limits, and there is no
				// controller here.
				this.m_NumberOfInputLatchConfigurationGroups = 1;
				this.inputLatch_ = new InputLatchConfigurationElement( 0, 0 );
				// This equals the default 0, so the setter does nothing and the filter list stays
				// empty.
				this.NumberOfInputFilterConfigurationGroups = 0;
			}
		}

		#region Public Methods

		public override void Initialize()
		{
		}

		/// <summary>
		/// Resizes one kind of group to newSize and returns whether the size was accepted; unknown
		/// ids and out-of-range filter sizes return false and change nothing.
		/// </summary>
		public override bool ResetInputGroups( int configGroupsID, int newSize )
		{
			switch( configGroupsID )
			{
				case (int)eEmbeddedGroupsID.eFilter:
					// Filter sizes from 0 up to the controller's filter group count are accepted.
					if( newSize >= 0 && newSize <= DeviceInfo.Instance.Controller.NumberOfFilterGroups )
					{
						InputFilterCollection newFilters = new InputFilterCollection();
						// Existing filter settings are kept by index. For example, going from 2 to
						// 4 groups copies entries 0 and 1 and adds two default filters, and going
						// from 4 to 2 keeps the first two.
						var oldSize = inputFilters_ == null ? 0 : inputFilters_.Count;
						for( int i = 0; i < newSize; ++i )
						{
							if( i < oldSize )
							{
								newFilters.Add( new InputFilterConfigurationElement( inputFilters_[i].InputFilter ) );
							}
							else
							{
								newFilters.Add( new InputFilterConfigurationElement( InputFilterConfigurationElement.eInputFilter.def ) );
							}
						}

						// The old collection is replaced, not edited, so any reference taken
						// earlier through InputFilters still points at the old list.
						this.inputFilters_ = newFilters;

						return true;
					}
					break;
				case (int)eEmbeddedGroupsID.eLatch:
					if( newSize == 0 )
					{
						inputLatch_ = null;
						return true;
					}
					else if( newSize <= DeviceInfo.Instance.Controller.NumberOfLatchGroups )
					{
						// Any accepted non-zero size gives one fresh latch element built with (0,
						// 0), and the settings of the previous element are lost.
						inputLatch_ = new InputLatchConfigurationElement( 0, 0 );
						return true;
					}

					break;
			}

			return false;
		}

		/// <summary>
		/// Returns the stored count for the group kind, or 0 for an unknown id.
		/// </summary>
		public override ushort GetInputGroupsCount( int configGroupsID )
		{
			switch( configGroupsID )
			{
				case (int)eEmbeddedGroupsID.eFilter:
					return this.NumberOfInputFilterConfigurationGroups;
				case (int)eEmbeddedGroupsID.eLatch:
					return this.NumberOfInputLatchConfigurationGroups;
				default:
					break;
			}

			return 0;
		}

		#endregion

		#region System.Object Overrides

		public override int GetHashCode()
		{
			// Both counts, every filter and the latch (if there is one) are combined by XOR, so
			// the same filters in another order give the same hash.
			var code = NumberOfInputFilterConfigurationGroups ^ NumberOfInputLatchConfigurationGroups;

			foreach( var element in this.inputFilters_ )
			{
				code ^= element.GetHashCode();
			}

			if( inputLatch_ != null )
			{
				code ^= inputLatch_.GetHashCode();
			}

			return code;
		}

		public override bool Equals( object obj )
		{
			if( object.ReferenceEquals( this, obj ) )
			{
				return true;
			}

			var other = obj as EmbeddedIODataElement830;
			if( other == null )
			{
				return false;
			}

			if( !( this.NumberOfInputFilterConfigurationGroups.Equals( other.NumberOfInputFilterConfigurationGroups ) )
				|| !( this.NumberOfInputLatchConfigurationGroups.Equals( other.NumberOfInputLatchConfigurationGroups ) ) )
			{
				return false;
			}

			// The latch elements are compared only when both sides have one; if either is null,
			// this check is skipped.
			if( this.inputLatch_ != null && other.inputLatch_ != null && !this.inputLatch_.Equals( other.inputLatch_ ) )
			{
				return false;
			}

			// Filters must match in number and then, position by position, in value.
			if( inputFilters_.Count != other.inputFilters_.Count )
			{
				return false;
			}

			for( int i = 0; i < inputFilters_.Count; i++ )
			{
				if( !inputFilters_[i].Equals( other.inputFilters_[i] ) )
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region Micro830.Micro850.System.Object Overrides

		public override void FromPacket( OptimusReader reader )
		{
			// The element's configured address offset is doubled to give the stream position, so
			// the offset counts two-byte units.
			reader.BaseStream.Seek( m_Embedded.GetConfigElement().AddressOffset * 2, System.IO.SeekOrigin.Begin );

			// reading embedded input groups count
			this.NumberOfInputLatchConfigurationGroups = reader.ReadByte();
			// Assigning each count through its property resizes the collections before the loops
			// below read their contents. A filter count above the controller's limit is not
			// applied, and the existing filters are read instead.
			this.NumberOfInputFilterConfigurationGroups = reader.ReadByte();

			// then reading embedded input filter
			for( int i = 0; i < inputFilters_.Count; i++ )
			{
				inputFilters_[i].FromPacket( reader );
			}

			// read embedded input latch
			if( inputLatch_ != null )
			{
				inputLatch_.FromPacket( reader );
			}
		}

		public override void ToPacket( OptimusWriter writer )
		{
			// Micro810 and Micro820 controllers do not use this layout, so the call throws for
			// them.
			if( DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820() )
			{
				throw new System.ApplicationException( "EmbeddedIODataElement830 is expected, but EmbeddedIODataElement810 used" );
			}

			// For example, counts of 0 and 0 give false: the fixup entry records 0 and nothing is
			// written.
			var hasStuff = ( this.NumberOfInputFilterConfigurationGroups + this.NumberOfInputLatchConfigurationGroups ) > 0;

			// Records where this block starts in the writer, so the position must be taken before
			// anything below is added.
			fixup_.PickupBreadcrumb( FixupTable.eSubElement.ConfigObj, hasStuff ? (ushort)writer.Count : (ushort)0 );

			if( hasStuff )
			{
				// The order is latch count, filter count, the filters, then the latch, matching
				// what FromPacket reads.
				writer.Add( this.NumberOfInputLatchConfigurationGroups );
				writer.Add( this.NumberOfInputFilterConfigurationGroups );

				foreach( var element in this.inputFilters_ )
				{
					element.ToPacket( writer );
				}

				if( inputLatch_ != null )
				{
					inputLatch_.ToPacket( writer );
				}
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// A new value is stored first and the latch is then rebuilt, so the count stays changed
		/// even when ResetInputGroups rejects the size.
		/// </summary>
		public byte NumberOfInputLatchConfigurationGroups
		{
			get
			{
				return m_NumberOfInputLatchConfigurationGroups;
			}
			set
			{
				if( m_NumberOfInputLatchConfigurationGroups != value )
				{
					m_NumberOfInputLatchConfigurationGroups = value;
					this.ResetInputGroups( (int)eEmbeddedGroupsID.eLatch, value );
				}
			}
		}

		/// <summary>
		/// A new value is committed only when ResetInputGroups accepts it, so a rejected size
		/// leaves both the count and the list unchanged.
		/// </summary>
		public byte NumberOfInputFilterConfigurationGroups
		{
			get
			{
				return m_NumberOfInputFilterConfigurationGroups;
			}
			set
			{
				if( m_NumberOfInputFilterConfigurationGroups != value )
				{
					if( this.ResetInputGroups( (int)eEmbeddedGroupsID.eFilter, value ) )
					{
						m_NumberOfInputFilterConfigurationGroups = value;
					}
				}
			}
		}

		/// <summary>
		/// The setter replaces the list without touching the filter count, so the list's length has
		/// to be kept equal to NumberOfInputFilterConfigurationGroups for Equals and the written
		/// packet to agree.
		/// </summary>
		[TypeConverter( typeof( InputCollectionConvert<InputFilterCollection, InputFilterConfigurationElement> ) )]
		public InputFilterCollection InputFilters
		{
			get { return inputFilters_; }
			set { inputFilters_ = value; }
		}

		/// <summary>
		/// The setter replaces the latch element without changing the latch count.
		/// </summary>
		public InputLatchConfigurationElement InputLatch
		{
			get { return inputLatch_; }
			set { inputLatch_ = value; }
		}
		#endregion
	}
}
