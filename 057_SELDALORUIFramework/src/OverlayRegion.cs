using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Structure denoting the dimensions of a rectangle such that it is always 
    /// proportionately sized in relation to the height of another element and 
    /// offset relative to some other element. OverlayRegions are typically specified
    /// in XML files as having a location and size relative to an image or the
    /// control it is displayed in.
    /// </summary>
    [Serializable]
    public class OverlayRegion : IEquatable<OverlayRegion>
    {
        /// <summary>
        /// Default constructor for OverlayRegion.
        /// </summary>
        public OverlayRegion()
        {
        }

        /// <summary>
        /// All four ratios are relative to an element height, and ToPixels scales them by the
        /// height it is given.
        /// </summary>
        public OverlayRegion(
            double relativeHeight, 
            double aspectRatio,
            double relativeVerticalOffset,
            double offsetRectAspectRatio) : this()
        {
            this.RelativeHeight = relativeHeight;
            this.AspectRatio = aspectRatio;
            this.RelativeVerticalOffset = relativeVerticalOffset;
            this.OffsetRectAspectRatio = offsetRectAspectRatio;
        }

        /// <summary>
        /// Constructs an OverlayRegion from the specified XML element.
        /// </summary>
        public OverlayRegion(XElement overlayElement)
        {
            // Null or an element of any other name is rejected here, unlike ToOverlayRegion, which
            // returns an empty region instead.
            if (overlayElement == null || overlayElement.Name != "OverlayRegion")
            {
                throw new ArgumentException("The specified element is not an OverlayRegion.");
            }
            XAttribute attr;
            attr = overlayElement.Attribute("Category");
            if (attr != null)
            {
                Category = attr.Value;
            }
            attr = overlayElement.Attribute("Subcategory");
            if (attr != null)
            {
                Subcategory = attr.Value;
            }
            attr = overlayElement.Attribute("Index");
            if (attr != null)
            {
                // Index is parsed with Utility.IntParse, unlike the TryParse in ToOverlayRegion,
                // so a bad Index value may behave differently on the two paths.
                Index = Utility.IntParse(attr.Value);
            }
            // Doubles use the invariant culture so "0.5" reads the same on every machine; an
            // unparsable value leaves the property at 0.
            double d;
            attr = overlayElement.Attribute("RelativeHeight");
            if (attr != null && Double.TryParse(attr.Value, 
                NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                this.RelativeHeight = d;
            }
            attr = overlayElement.Attribute("AspectRatio");
            if (attr != null && Double.TryParse(attr.Value, 
                NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                this.AspectRatio = d;
            }
            attr = overlayElement.Attribute("RelativeVerticalOffset");
            if (attr != null && Double.TryParse(attr.Value, 
                NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                this.RelativeVerticalOffset = d;
            }
            attr = overlayElement.Attribute("OffsetRectAspectRatio");
            if (attr != null && Double.TryParse(attr.Value, 
                NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                this.OffsetRectAspectRatio = d;
            }
        }

        /// <summary>
        /// How tall this overlay should be as a fraction of the height of the image
        /// used by the manager the overlays are associated with.
        /// </summary>
        [DefaultValue(0.0)]
        public Double RelativeHeight { get; set; }

        /// <summary>
        /// The ratio of width to height for this overlay's rectangle.
        /// </summary>
        [DefaultValue(0.0)]
        public Double AspectRatio { get; set; }

        /// <summary>
        /// How far from the top this overlay's offsetting element should be displaced as a
        /// a fraction of the height of the image associated with the manager this
        /// overlay is associated with.
        /// </summary>
        [DefaultValue(0.0)]
        public Double RelativeVerticalOffset { get; set; }
        
        /// <summary>
        /// The ratio of the width to height of this overlay's rectangle.
        /// </summary>
        [DefaultValue(0.0)]
        public Double OffsetRectAspectRatio { get; set; }

        /// <summary>
        /// Category, Subcategory, Index and Name are labels for lookup and are not part of equality
        /// or the hash.
        /// </summary>
        [DefaultValue(null)]
        public String Category { get; set; }

        [DefaultValue(null)]
        public String Subcategory { get; set; }

        [DefaultValue(0)]
        public int Index { get; set; }

        [DefaultValue(null)]
        public String Name { get; set; }

        /// <summary>
        /// A function for doing additional context-menu configuration specific
        /// to a particular OverlayRegion. Typically you use this to create items
        /// and bind them appropriately to the popped-up context menu.
        /// </summary>
        /// <remarks>
        /// The <see cref="OverlayRegion"/> passed to this is the one that was hit-tested.
        /// </remarks>
        public Action<OverlayRegion, ContextMenuStrip> PopulateContextMenu { get; set; }

        /// <summary>
        /// Runs a conversion scheme whereby the parameters are used to define a
        /// rectangle in a pixel-grid context.
        /// </summary>
        /// <remarks>
        /// The produced position and size are a function of the height of the
        /// enclosing element.
        /// </remarks>
        public Rectangle ToPixels(double uiElementHeight)
        {
            // How tall should this overlay be in terms of pixels?
            double overlayHeight = uiElementHeight * RelativeHeight;

            // spatially inset corresponds to how much this overlay should be displaced
            // (downwards) from the top of the enclosing element.
            double spatialInset = uiElementHeight * RelativeVerticalOffset;

            // Produce an offsetting rectangle based on the height and aspect ratios pertinent to this
            // class and based on this objects RelativeVerticalOffset. Note that the OffsetRectAspectRatio
            // should be thought of as a specification of the width to height ratio of the offsetting rect
            // we're basing this overlay's position and size off of.
            Rectangle offsetRect = new Rectangle((int)Math.Round(spatialInset * OffsetRectAspectRatio),
                (int)Math.Round(spatialInset), (int)Math.Round(overlayHeight * AspectRatio),
                (int)Math.Round(overlayHeight));

            // Example: height 200, RelativeHeight 0.25, AspectRatio 2, RelativeVerticalOffset 0.1
            // and OffsetRectAspectRatio 3 give X 60, Y 20, width 100 and height 50.
            return offsetRect;
        }

        #region IEquatable<OverlayRegion> Members

        /// <summary>
        /// Implements equality over RelativeHeight, AspectRatio,
        /// RelativeVerticalOffset, and OffsetRectAspectRatio.
        /// </summary>
        /// <param name="other">A separate instance of <see cref="OverlayRegion"/>.</param>
        /// <returns>True if the above referenced properties are equivalent; false
        /// otherwise.</returns>
        public bool Equals(OverlayRegion other)
        {
            // Only the four ratios are compared, so regions that differ only in Category, Index or
            // Name are equal.
            return other != null && 
                RelativeHeight == other.RelativeHeight &&
                AspectRatio == other.AspectRatio &&
                RelativeVerticalOffset == other.RelativeVerticalOffset &&
                OffsetRectAspectRatio == other.OffsetRectAspectRatio;
        }

        public override bool Equals(object obj)
        {
            return (obj is OverlayRegion) ? Equals((OverlayRegion)obj) : false;
        }

        public override int GetHashCode()
        {
            // Each double hash is widened to long so the shifts below keep their upper bits before
            // the fold.
            long a = this.RelativeHeight.GetHashCode();
            long b = this.AspectRatio.GetHashCode();
            long e = this.RelativeVerticalOffset.GetHashCode();
            long m = this.OffsetRectAspectRatio.GetHashCode();

            // Pack the hashes into the buckets.
            long result = a ^ (b << 8) ^ (e << 16) ^ (m << 24);

            // Fold the upper half of the packed hashes into the lower half.
            return (int)(result ^ (result >> 32));
        }

        /// <summary>
        /// Prints the four ratios in the order used by the four-argument constructor.
        /// </summary>
        public override string ToString()
        {
            return String.Format("({0}; {1}; {2}; {3})", 
                RelativeHeight,
                AspectRatio,
                RelativeVerticalOffset,
                OffsetRectAspectRatio);
        }

        #endregion
    }

    /// <summary>
    /// Extension methods on <see cref="OverlayRegion"/> and friends.
    /// </summary>
    public static class OverlayRegionExtensions
    {
        /// <summary>
        /// Attempts to convert the specified <paramref name="element"/> into an
        /// <see cref="OverlayRegion"/>.
        /// </summary>
        /// <remarks>
        /// If the specified <paramref name="element"/> is null or is not of proper type,
        /// a new <see cref="OverlayRegion"/> is returned.
        /// </remarks>
        /// <param name="element">The XML element to convert. Can be null.</param>
        /// <returns>An <see cref="OverlayRegion"/> object corresponding to the specified
        /// <paramref name="element"/>; or a new <see cref="OverlayRegion"/> if
        /// <paramref name="element"/> is null or is not of proper type.</returns>
        public static OverlayRegion ToOverlayRegion(this XElement element)
        {
            // Never returns null: a null, wrongly named or attribute-less element yields an
            // all-default region.
            var result = new OverlayRegion();

            if (element == null || element.Name != "OverlayRegion")
            {
                // We can do nothing with this element.
                return result;
            }

            if (!element.HasAttributes)
            {
                // No attributes means we're done.
                return result;
            }

            // Populate overlay properties from XML attributes.
            var attr = element.Attribute("RelativeHeight");
            double d;
            if (attr != null && Double.TryParse(
                s: attr.Value,
                style: NumberStyles.Float,
                provider: CultureInfo.InvariantCulture,
                result: out d))
            {
                result.RelativeHeight = d;
            }

            attr = element.Attribute("AspectRatio");
            if (attr != null && Double.TryParse(
                s: attr.Value,
                style: NumberStyles.Float,
                provider: CultureInfo.InvariantCulture,
                result: out d))
            {
                result.AspectRatio = d;
            }

            attr = element.Attribute("RelativeVerticalOffset");
            if (attr != null && Double.TryParse(
                s: attr.Value,
                style: NumberStyles.Float,
                provider: CultureInfo.InvariantCulture,
                result: out d))
            {
                result.RelativeVerticalOffset = d;
            }

            attr = element.Attribute("OffsetRectAspectRatio");
            if (attr != null && Double.TryParse(
                s: attr.Value,
                style: NumberStyles.Float,
                provider: CultureInfo.InvariantCulture,
                result: out d))
            {
                result.OffsetRectAspectRatio = d;
            }

            // This path reads Name and Subcategory, while the XElement constructor reads
            // Subcategory but not Name.
            attr = element.Attribute("Name");
            if (attr != null)
            {
                result.Name = attr.Value;
            }

            attr = element.Attribute("Category");
            if (attr != null)
            {
                result.Category = attr.Value;
            }

            attr = element.Attribute("Subcategory");
            if (attr != null)
            {
                result.Subcategory = attr.Value;
            }

            attr = element.Attribute("Index");
            int n;
            // int.TryParse uses the current culture; a value that fails to parse leaves Index at
            // 0.
            if (attr != null && int.TryParse(attr.Value, out n))
            {
                result.Index = n;
            }

            return result;
        }

        /// <summary>
        /// Queries a collection of <see cref="OverlayRegion"/> objects for those
        /// in the specified category.
        /// </summary>
        /// <param name="overlayRegions">A collection of overlay regions.</param>
        /// <param name="category">The category.</param>
        /// <returns>A list of <see cref="OverlayRegion"/> objects in the specified
        /// <paramref name="category"/>, or null if there are none.</returns>
        public static IList<OverlayRegion> OfCategory
            (this IEnumerable<OverlayRegion> overlayRegions, string category)
        {
            // A null source collection returns null without checking category.
            IList<OverlayRegion> ret = null;
            if (overlayRegions != null)
            {
                Utility.VerifyParamNotNull(category, "category");
                ret = overlayRegions.Where(overlay => overlay.Category == category).ToList();
                // An empty result is turned into null, so callers must test for null and never get
                // an empty list.
                if (ret.Count == 0)
                {
                    ret = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Queries a collection of <see cref="OverlayRegion"/> objects for those in the
        /// specified category and subcategory.
        /// </summary>
        /// <param name="overlayRegions">A collection of overlay regions.</param>
        /// <param name="category">The category.</param>
        /// <param name="subcategory">The subcategory.</param>
        /// <returns>A list of <see cref="OverlayRegion"/> objects in the specified
        /// <paramref name="category"/> and <paramref name="subcategory"/>, or null if
        /// there are none.</returns>
        public static IList<OverlayRegion> OfCategory
            (this IEnumerable<OverlayRegion> overlayRegions, string category, string subcategory)
        {
            IList<OverlayRegion> ret = null;
            if (overlayRegions != null)
            {
                Utility.VerifyParamNotNull(category, "category");
                Utility.VerifyParamNotNull(subcategory, "subcategory");
                ret = overlayRegions.Where(overlay => overlay.Category == category &&
                    overlay.Subcategory == subcategory).ToList();
                if (ret.Count == 0)
                {
                    ret = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first <see cref="OverlayRegion"/> found that is in the specified category.
        /// </summary>
        /// <remarks>
        /// If more than one <see cref="OverlayRegion"/> is in the specified category,
        /// you get the first one in sequence order.
        /// </remarks>
        /// <param name="overlayRegions">A collection of overlay regions.</param>
        /// <param name="category">The category.</param>
        public static OverlayRegion FirstOfCategory
            (this IEnumerable<OverlayRegion> overlayRegions, string category)
        {
            OverlayRegion ret = null;
            if (overlayRegions != null)
            {
                Utility.VerifyParamNotNull(category, "category");
                // Returns the first match in sequence order, or null if none match.
                ret = overlayRegions.FirstOrDefault(overlay => overlay.Category == category);
            }
            return ret;
        }

        /// <summary>
        /// Returns the first <see cref="OverlayRegion"/> found that is in the specified category
        /// and subcategory.
        /// </summary>
        /// <param name="overlayRegions">A collection of overlay regions.</param>
        /// <param name="category">The category.</param>
        /// <param name="subcategory">The subcategory.</param>
        public static OverlayRegion FirstOfCategory
            (this IEnumerable<OverlayRegion> overlayRegions, string category, string subcategory)
        {
            OverlayRegion ret = null;
            if (overlayRegions != null)
            {
                Utility.VerifyParamNotNull(category, "category");
                Utility.VerifyParamNotNull(subcategory, "subcategory");
                ret = overlayRegions.FirstOrDefault(overlay => overlay.Category == category &&
                    overlay.Subcategory == subcategory);
            }
            return ret;
        }
    }
}
