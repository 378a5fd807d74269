/*
 * Identifies a module as a list of catalog parts: a type part with header 'T' first, followed by
 * the parts a subclass supplies, along with a version. Equality requires the same runtime type,
 * version and subclass parts, and the hash is built from the same parts, so equal ids hash alike.
 * The static helpers walk a tree of IDatabaseSearcher levels to find levels that hold a database.
 * UnknownId rebuilds an id from a complete part list such as AllIdParts, and NativeTypeId has no
 * parts beyond its type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
	[DebuggerDisplay ("{BaseIdType}, {Version}")]
	[Serializable]
	public abstract class ModuleId : IEquatable<ModuleId>
	{
		public const char ModuleIdTypeChar = 'T';
		public const char MajorRevChar = 'M';
		public const char MinorRevChar = 'm';
		public const char BuildChar = 'b';
		public const char RevisionChar = 'r';
		private ModuleIdType m_type;
		private Version m_version;
		/// <summary>
		/// Not serialized; after deserialization it is null, so AllIdParts rebuilds it.
		/// </summary>
		[NonSerialized] private List<ModuleCatalogIdPart> m_idParts;
		/// <summary>
		/// Zero means the hash has not been computed yet; a hash that really is 0 is recomputed on
		/// every call.
		/// </summary>
		private int m_hash;

		protected abstract List<ModuleCatalogIdPart> GetAllIdParts();

		/// <summary>
		/// Visits every level below and including parentLevel, depth-first with an explicit stack.
		/// With primaryDatabase set, a level is added if it has a primary database, or otherwise if
		/// it has any database; without it, only HasDatabase counts.
		/// </summary>
		protected static List<IDatabaseSearcher> GetAllDatabases( IDatabaseSearcher parentLevel, bool primaryDatabase )
		{
			List<IDatabaseSearcher> returnList = new List<IDatabaseSearcher>();
			Stack<IDatabaseSearcher> subLevels = new Stack<IDatabaseSearcher>();
			subLevels.Push( parentLevel );
			while( subLevels.Count > 0 )
			{
				IDatabaseSearcher theLevel = subLevels.Pop();
				if( primaryDatabase && theLevel.HasPrimaryDatabase )
					returnList.Add( theLevel );
				else if( theLevel.HasDatabase )
					returnList.Add( theLevel );
				foreach( IDatabaseSearcher dbSearch in theLevel.SubLevels.Values )
					subLevels.Push( dbSearch );
			}
			return returnList;
		}//GetAllDatabases

		/// <summary>
		/// Follows subLevels one level at a time: after step k, list1 holds the levels reached
		/// through children whose header chars match the first k entries. Example: ['M','m'] keeps
		/// children headed 'M', then their children headed 'm'. An empty list checks only
		/// parentLevel.
		/// </summary>
		protected static List<IDatabaseSearcher> GetAllDatabases( IDatabaseSearcher parentLevel, bool primaryDatabase, IList<char> subLevels )
		{
			List<IDatabaseSearcher> returnList = new List<IDatabaseSearcher>();
			List<IDatabaseSearcher> list1 = new List<IDatabaseSearcher>();
			List<IDatabaseSearcher> list2 = new List<IDatabaseSearcher>();
			list1.Add( parentLevel );
			foreach( char level in subLevels )
			{
				// The two lists swap roles each step, so the last step's matches end up in list1
				// without copying.
				var swap = list2;
				list2 = list1;
				list1 = swap;
				list1.Clear();
				foreach( IDatabaseSearcher dbSearch in list2 )
				{
					foreach( IDatabaseSearcher subLevel in dbSearch.SubLevels.Values )
					{
						if( subLevel.CurrentLevel.HeaderChar == level )
							list1.Add( subLevel );
					}
				}
			}
			foreach( IDatabaseSearcher dbSearch in list1 )
			{
				if( primaryDatabase && dbSearch.HasPrimaryDatabase )
					returnList.Add( dbSearch );
				else if( dbSearch.HasDatabase )
					returnList.Add( dbSearch );
			}

			return returnList;
		}//GetAllDatabases

		protected static IDatabaseSearcher GetFirstDatabase( IDatabaseSearcher parentLevel, IList<char> subLevels )
		{
			return GetFirstDbRecursive( parentLevel, subLevels, 0 );
		}

		protected static IDatabaseSearcher GetLastDatabase( IDatabaseSearcher parentLevel, IList<char> subLevels )
		{
			return GetLastDbRecursive( parentLevel, subLevels, 0 );
		}

		/// <summary>
		/// Searches depth-first for the last level along the header path that holds a database,
		/// trying children from the end backwards. A branch that yields nothing falls through to
		/// the previous matching child.
		/// </summary>
		private static IDatabaseSearcher GetLastDbRecursive( IDatabaseSearcher parentLevel, IList<char> subLevels, int thisLevel )
		{
			if( thisLevel >= subLevels.Count )
			{
				if( parentLevel.HasDatabase )
					return parentLevel;
				else
					return null;
			}
			else if( parentLevel.SubLevels.Count > 0 )
			{
				for( int ii = parentLevel.SubLevels.Count - 1; ii >= 0; ii-- )
				{
					IDatabaseSearcher childLevel = parentLevel.SubLevels.Values[ii];
					if( childLevel.CurrentLevel.HeaderChar == subLevels[thisLevel] )
					{
						IDatabaseSearcher ret = GetLastDbRecursive( childLevel, subLevels, thisLevel + 1 );
						if( ret.IsNotNull() )
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetLastDbRecursive that tries children in forward order, so it returns the
		/// first matching level with a database.
		/// </summary>
		private static IDatabaseSearcher GetFirstDbRecursive( IDatabaseSearcher parentLevel, IList<char> subLevels, int thisLevel )
		{
			if( thisLevel >= subLevels.Count )
			{
				if( parentLevel.HasDatabase )
					return parentLevel;
				else
					return null;
			}
			if( parentLevel.SubLevels.Count > 0 )
			{
				foreach( IDatabaseSearcher childLevel in parentLevel.SubLevels.Values )
				{
					if( childLevel.CurrentLevel.HeaderChar == subLevels[thisLevel] )
					{
						IDatabaseSearcher ret = GetFirstDbRecursive( childLevel, subLevels, thisLevel + 1 );
						if( ret.IsNotNull() )
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same references, including both null, compare equal. A null left side is never equal to
		/// a non-null right side, and a right side that is not a ModuleId compares unequal because
		/// the cast yields null.
		/// </summary>
		public static bool operator ==( ModuleId baseID1, object baseID2 )
		{
			if( ReferenceEquals( baseID1, baseID2 ) )
				return true;
			if( (object)baseID1 == null )
				return false;
			return baseID1.Equals( baseID2 as ModuleId );
		}

		public static bool operator !=( ModuleId baseID1, object baseID2 )
		{
			return !( baseID1 == baseID2 );
		}

		public static bool operator ==( ModuleId baseID1, ModuleId baseID2 )
		{
			if( ReferenceEquals( baseID1, baseID2 ) )
				return true;
			if( (object)baseID1 == null )
				return false;
			return baseID1.Equals( baseID2 );
		}

		public static bool operator !=( ModuleId baseID1, ModuleId baseID2 )
		{
			return !( baseID1 == baseID2 );
		}

		public ModuleIdType BaseIdType
		{
			get { return this.m_type; }
		}

		public Version Version
		{
			get { return m_version; }
		}

		/// <summary>
		/// Built once and cached: the 'T' part carrying the numeric id type comes first, followed
		/// by the subclass parts. Callers receive the cached list itself.
		/// </summary>
		public List<ModuleCatalogIdPart> AllIdParts
		{
			get
			{
				if( this.m_idParts == null )
				{
					this.m_idParts = new List<ModuleCatalogIdPart>();
					m_idParts.Add( new ModuleCatalogIdPart( 'T', (ulong)m_type ) );
					m_idParts.AddRange( GetAllIdParts() );
				}
				return this.m_idParts;
			}
		}

		/// <summary>
		/// Stops at the first undefined (negative) component, so Version(1, 2) yields M1 and m2
		/// only; negatives are never cast to ulong.
		/// </summary>
		protected List<ModuleCatalogIdPart> VersionParts
		{
			get
			{
				List<ModuleCatalogIdPart> retList = new List<ModuleCatalogIdPart>();
				if( this.m_version.Major < 0 )
					return retList;
				retList.Add( new ModuleCatalogIdPart( 'M', (ulong)this.m_version.Major ) );
				if( this.m_version.Minor < 0 )
					return retList;
				retList.Add( new ModuleCatalogIdPart( 'm', (ulong)this.m_version.Minor ) );
				if( this.m_version.Build < 0 )
					return retList;
				retList.Add( new ModuleCatalogIdPart( 'b', (ulong)this.m_version.Build ) );
				if( this.m_version.Revision < 0 )
					return retList;
				retList.Add( new ModuleCatalogIdPart( 'r', (ulong)this.m_version.Revision ) );
				return retList;
			}
		}

		protected ModuleId( ModuleIdType type, Version version )
		{
			m_type = type;
			this.m_version = version;
		}

		public sealed override bool Equals( object obj )
		{
			return this.Equals( obj as ModuleId );
		}

		/// <summary>
		/// Ids are equal only with the same runtime type, an equal version and the same subclass
		/// parts in the same order.
		/// </summary>
		public bool Equals( ModuleId other )
		{
			bool basicEqual = other != null
				&& other.GetType() == GetType()
				&& other.m_version == this.m_version;
			if( !basicEqual )
				return false;

			List<ModuleCatalogIdPart> thisParts = GetAllIdParts();
			List<ModuleCatalogIdPart> otherParts = other.GetAllIdParts();
			if( thisParts.Count != otherParts.Count )
				return false;
			for( int ii = 0; ii < thisParts.Count; ii++ )
			{
				if( !thisParts[ii].Equals( otherParts[ii] ) )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Chains the hash over the subclass parts in order and caches it; version and runtime type
		/// are left out, which still keeps equal ids hashing alike.
		/// </summary>
		public sealed override int GetHashCode()
		{
			if( m_hash == 0 )
			{
				int hash = 0;
				foreach( ModuleCatalogIdPart id in GetAllIdParts() )
					hash = IntHashAlgorithm.GetHashCode( new object[] { id }, hash );
				m_hash = hash;
			}
			return m_hash;
		}
	}//class BaseID

	[System.Diagnostics.DebuggerDisplay ("{ToString}")]
	public sealed class UnknownId : ModuleId
	{
		private List<ModuleCatalogIdPart> m_parts;

		/// <summary>
		/// Expects a full part list starting with the type part. Example: [T5, M1, m2] gives type 5
		/// and stored parts [M1, m2]. The version is always Version0.
		/// </summary>
		public UnknownId( IEnumerable<ModuleCatalogIdPart> parts )
			: base( GetIdType( parts ), Math2.Version0 )
		{
			this.m_parts = new List<ModuleCatalogIdPart>( parts );
			this.m_parts.RemoveAt( 0 );
		}

		protected override List<ModuleCatalogIdPart> GetAllIdParts()
		{
			// A copy is returned, so callers cannot change the stored parts.
			return new List<ModuleCatalogIdPart>( this.m_parts );
		}

		/// <summary>
		/// Each part is written as its header char, the hex text of its number and a trailing
		/// underscore, so the result ends in '_' unless it is empty.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach( var p in m_parts )
			{
				sb.Append( p.HeaderChar );
				sb.Append( Math2.ToHexString( p.Number ) );
				sb.Append( '_' );
			}
			return sb.ToString();
		}

		private static ModuleIdType GetIdType( IEnumerable<ModuleCatalogIdPart> parts )
		{
			//Must have valid parts.
			ModuleCatalogIdPart firstPart = parts.FirstOrDefault();
			// An empty list, or one not led by a 'T' part, throws before the constructor body can
			// remove the first part.
			if( firstPart == null || firstPart.HeaderChar != ModuleId.ModuleIdTypeChar )
				throw new Exception( "Invalid ID parts" );
			return (ModuleIdType)firstPart.Number;
		}//GetIdType

		/// <summary>
		/// Compares full part lists, type part included, by header and number only. Unlike Equals
		/// it ignores runtime type and version, so it can match ids of other subclasses.
		/// </summary>
		public bool EquivanentTo( ModuleId id )
		{
			if( id.IsNull() )
				return false;
			var idList = id.AllIdParts;
			var meList = this.AllIdParts;
			if( idList.Count != meList.Count )
				return false;
			for( int ii = 0; ii < meList.Count; ii++ )
			{
				if( idList[ii].HeaderChar != meList[ii].HeaderChar ||
					idList[ii].Number != meList[ii].Number )
					return false;
			}
			return true;
		}
	}

	public class NativeTypeId : ModuleId
	{
		/// <summary>
		/// Has no parts beyond the type part, so AllIdParts holds just the 'T' part for Undefined,
		/// and its version is 0.0.
		/// </summary>
		public NativeTypeId() : base( ModuleIdType.Undefined, new Version() ) { }

		protected override List<ModuleCatalogIdPart> GetAllIdParts()
		{
			return new List<ModuleCatalogIdPart>();
		}
	}
}
