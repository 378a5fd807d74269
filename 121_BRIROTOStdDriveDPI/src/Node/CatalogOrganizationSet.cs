/*
 * Holds a tree of catalog groups, each with an optional range set, a parent and child groups. The
 * search checks a node before its children, depth first, and the first node whose range contains
 * the id wins.
 */
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
  internal class CatalogOrganizationSet
  {
    public ModuleIdRangeSet RangeSet { get; set; }
    public CatalogOrganizationSet Owner { get; set; }
    public System.Collections.Generic.List<CatalogOrganizationSet> Children { get; set; }
 
    public CatalogOrganizationSet()
    {
      this.RangeSet = null;
      this.Owner = null;
      this.Children = new System.Collections.Generic.List<CatalogOrganizationSet>();
    }

    internal bool Try_GetCatalogClassification(DpiId id, out string[] classificationList)
    {
      classificationList = null;
      if (this.RangeSet.IsNotNull() && this.RangeSet.IsIdInRange(id))
      {
        // We found one! Create the string list for its owners...
        System.Collections.Generic.List<string> owners = new System.Collections.Generic.List<string>();
        owners.Add(this.RangeSet.GroupName);

        // Names are gathered from the match up to the root, skipping owners without a range set,
        // and then reversed. For example, a match C under B under A yields [A, B, C].
        CatalogOrganizationSet nextOwner = this.Owner;
        while (nextOwner.IsNotNull())
        {
          if (nextOwner.RangeSet.IsNotNull())
            owners.Add(nextOwner.RangeSet.GroupName);
          nextOwner = nextOwner.Owner;
        }

        // Reverse it
        classificationList = owners.ToArray();
        System.Array.Reverse(classificationList);
        return true;
      }
      foreach (CatalogOrganizationSet child in this.Children)
      {
        if (child.Try_GetCatalogClassification(id, out classificationList))
          return true;
      }
      return false;
    }
  }
}
