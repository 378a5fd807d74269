/*
 * Represents one part of a module identifier as a header character plus an unsigned number,
 * written as the character followed by the number in uppercase hex. ToString and TryParse
 * therefore round-trip: 'M' with 10 gives "MA", and "MA" parses back to 'M' and 10. Equality,
 * hashing and ordering all use both fields.
 */
using System.Diagnostics;
using System;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
#region ModuleId
	[DebuggerDisplay ("{ToString()}")]
	public sealed class ModuleCatalogIdPart : IComparable<ModuleCatalogIdPart>
	{
		public char HeaderChar { get; set; }
		public ulong Number { get; set; }
		public ModuleCatalogIdPart() { }
		public ModuleCatalogIdPart( char headerChar, ulong number )
		{
			HeaderChar = headerChar;
			Number = number;
		}
		public static bool TryParse( string text, out ModuleCatalogIdPart part )
		{
			part = null;
			// At least one character after the header is needed for the hex number, so a
			// one-character string fails and part stays null.
			if( text.Length < 2 )
				return false;
			char c = text[0];
			ulong u;
			if( UInt64.TryParse( text.Substring( 1 ), System.Globalization.NumberStyles.AllowHexSpecifier, null, out u ) == false )
				return false;
			part = new ModuleCatalogIdPart( c, u );
			return true;
		}
		public override string ToString()
		{
			return string.Format( "{0}{1}", HeaderChar, Number.ToString( "X" ) );
		}
		public override bool Equals( object obj )
		{
			ModuleCatalogIdPart other = obj as ModuleCatalogIdPart;
			if( other == null ) return false;
			return HeaderChar == other.HeaderChar && Number == other.Number;
		}
		public override int GetHashCode()
		{
			return IntHashAlgorithm.GetHashCode( HeaderChar, Number );
		}
		#region IComparable<ModuleCatalogIdPart> Members

		/// <summary>
		/// Orders by header character first, then by number; a null other returns 1, so null sorts
		/// before any part.
		/// </summary>
		int IComparable<ModuleCatalogIdPart>.CompareTo( ModuleCatalogIdPart other )
		{
			if( other.IsNull() )
				return 1;
			int diff = HeaderChar.CompareTo( other.HeaderChar );
			if( diff != 0 )
				return diff;
			return Number.CompareTo( other.Number );
		}

		#endregion
	}
#endregion ModuleId
}
