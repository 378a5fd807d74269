/*
 * Finds the neutral culture for a specific culture by walking CultureInfo.Parent, and records an
 * LCID in an attribute.
 */
namespace ElnoVan
{
	#region using Directives...

	using System;
	using System.Globalization;

	#endregion

	public static class CultureHelper
	{
		public static CultureInfo GetNeutralCulture(this CultureInfo culture)
		{
			#region Input Validation

			if (culture == null) throw new ArgumentNullException("culture");

			if (culture.IsNeutralCulture || culture == CultureInfo.InvariantCulture)
			{
				// already neutral
				return culture;
			}

			#endregion

			// retreive neutral culture. If we go too far, then return invariant culture.
			// maximum search should be 20 levels deep

			var neutralCulture = culture;

			int counter = 0;
			// Stops at a neutral culture, the invariant culture, a null parent or after 20 steps;
			// de-DE, for example, stops at its parent de.
			while (!neutralCulture.IsNeutralCulture && neutralCulture != CultureInfo.InvariantCulture && neutralCulture.Parent != null && counter < 20)
			{
				neutralCulture = neutralCulture.Parent;
				counter++;
			}

			return neutralCulture;
		}

		public static int GetNeutralLcid(int lcid)
		{
			// The lcid is turned into a CultureInfo, reduced with GetNeutralCulture, and that
			// culture's LCID is returned.
			var culture = new CultureInfo(lcid);

			return culture.GetNeutralCulture().LCID;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public class NeutralCultureAttribute : Attribute
	{
		public int LCID { get; private set; }

		public NeutralCultureAttribute(int lcid)
		{
			LCID = lcid;
		}
	}
}
