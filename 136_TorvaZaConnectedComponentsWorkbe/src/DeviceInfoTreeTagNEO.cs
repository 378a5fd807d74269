/*
 * Tags for NEO tree nodes. One marks a module entry identified by an index and a catalog ID. The
 * other marks a page within it and also carries a page Guid and a default-page flag. Both chain
 * equality to the base category and help topic check, and both hash on those base fields only.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class DeviceInfoTreeTagNEO : DeviceInfoTreeTag
    {
        public DeviceInfoTreeTagNEO(int index, string helpTopic, Guid categoryID) :
            base(helpTopic, categoryID)
        {
            Index = index;
        }

        public int Index { get; private set; }
        public string CatalogID { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagNEO;
            if (tag == null)
                return false;

            if (Index != tag.Index)
                return false;

            if (CatalogID != tag.CatalogID)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class DeviceInfoTreeTagNEOPage : DeviceInfoTreeTag
    {
        /// <summary>
        /// The isDefalutPage argument sets IsDefaultPage; IsModuleRootNode always starts false and
        /// becomes true only through a later set.
        /// </summary>
        public DeviceInfoTreeTagNEOPage(int index, string helpTopic, Guid categoryID, Guid pageID, bool isDefalutPage) :
            base(helpTopic, categoryID)
        {
            Index = index;
            PageID = pageID;
            IsDefaultPage = isDefalutPage;
            IsModuleRootNode = false;
        }

        public int Index { get; private set; }
        public string CatalogID { get; set; }
        public Guid PageID { get; private set; }
        public bool IsDefaultPage { get; private set; }
        public bool IsModuleRootNode { get; set; }

        /// <summary>
        /// After the base check, index, catalog ID, page ID and default flag must match.
        /// IsModuleRootNode is not compared, so two page tags that differ only in that flag are
        /// equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagNEOPage;
            if (tag == null)
                return false;

            if (Index != tag.Index)
                return false;

            if (CatalogID != tag.CatalogID)
                return false;

            if (PageID != tag.PageID)
                return false;

            if (IsDefaultPage != tag.IsDefaultPage)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
