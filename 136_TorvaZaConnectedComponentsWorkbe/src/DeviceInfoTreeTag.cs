/*
 * Tags attached to device-info tree nodes, each identifying a node by a category Guid and a help
 * topic, with subclasses adding per-node identity such as an instance number, or a slot, vendor,
 * physical ID, revision and page. Each subclass Equals calls the base check first and then
 * compares its own fields, so two tags are equal only when category, help topic and the subclass
 * fields all match. Every subclass hash returns the base hash, which is built from Category and
 * HelpTopic alone. Equal tags therefore hash alike, while tags that differ only in subclass fields
 * share a hash.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class DeviceInfoTreeTag
    {
        public DeviceInfoTreeTag(string helpTopic, Guid categoryID)
        {
            HelpTopic = helpTopic;
            Category = categoryID;
        }

        /// <summary>
        /// Factory that takes the category first and passes the arguments to the constructor in its
        /// help-then-category order.
        /// </summary>
        public static DeviceInfoTreeTag Create(Guid categoryID, string help)
        {
            return new DeviceInfoTreeTag(help, categoryID);
        }

        public string HelpTopic { get; set; }
        public Guid Category { get; private set; }

        /// <summary>
        /// Equality on category and help topic; help topics compare with string ==, which is
        /// ordinal and treats two null topics as equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            // No == operator is declared on these classes, so this is reference equality, a
            // shortcut for comparing an instance with itself.
            if (this == obj)
                return true;

            // check derived types as well as this type
            var tag = obj as DeviceInfoTreeTag;
            if (tag == null)
                return false;

            if (Category != tag.Category)
                return false;

            if (HelpTopic != tag.HelpTopic)
                return false;

            return true;
        }

        /// <summary>
        /// XORs the Guid hash with the help topic's hash, or with 0 when HelpTopic is null, so a
        /// tag with a null topic hashes to its Category hash alone.
        /// </summary>
        public override int GetHashCode()
        {
            // Hash uses the same fields as Equals, so tags that compare equal hash the same.
            return Category.GetHashCode() ^ (HelpTopic == null ? 0 : HelpTopic.GetHashCode());
        }
    }

    public class DeviceInfoTreeTagComms : DeviceInfoTreeTag
    {
        /// <summary>
        /// The int is narrowed to ushort; in an unchecked context 65536 becomes 0 and -1 becomes
        /// 65535.
        /// </summary>
        public DeviceInfoTreeTagComms(int instance, string helpTopic, Guid categoryID) : base(helpTopic, categoryID)
        {
            Instance = (ushort)instance;
        }

        public ushort Instance { get; private set; }
        
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            // The base check runs first, so a tag whose category or help topic differs is rejected
            // before the type test and the Instance comparison.
            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagComms;
            if (tag == null)
                return false;

            if (Instance != tag.Instance)
                return false;

            return true;
        }

        /// <summary>
        /// Only base fields feed the hash; comms tags that compare equal already share category and
        /// help topic, so they hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class DeviceInfoTreeTagEthernet : DeviceInfoTreeTag
    {
        public DeviceInfoTreeTagEthernet(int instance, string helpTopic, Guid categoryID) :
            base(helpTopic, categoryID)
        {
            Instance = (ushort)instance;
        }

        public ushort Instance { get; private set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (!base.Equals(obj))
                return false;

            // check derived types
            var tag = obj as DeviceInfoTreeTagEthernet;
            if (tag == null)
                return false;

            if (Instance != tag.Instance)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class DeviceInfoTreeTagUP : DeviceInfoTreeTag
    {
        /// <summary>
        /// Constructor for a module root node: PageID is left as Guid.Empty (new Guid()) and
        /// IsModuleRootTag is set to true.
        /// </summary>
        public DeviceInfoTreeTagUP(int slot, ushort venderID, ushort physicalID, ushort revision, string helpTopic, Guid categoryID)
            : base(helpTopic, categoryID)
        {
            VenderID = venderID;
            PhysicalID = physicalID;
            Revision = revision;
            Slot = slot;

            PageID = new Guid(); // nodes with no page id are module root nodes
            IsModuleRootTag = true;
        }

        /// <summary>
        /// Constructor for a page node: it runs the root constructor first, then overwrites PageID
        /// and clears IsModuleRootTag, so the flag reflects which constructor built the tag.
        /// </summary>
        public DeviceInfoTreeTagUP(int slot, ushort venderID, ushort physicalID, ushort revision, string helpTopic,
                                   Guid categoryID, Guid pageID)
            : this(slot, venderID, physicalID, revision, helpTopic, categoryID)
        {
            PageID = pageID;
            IsModuleRootTag = false;
        }

        public string Name { get; set; }
        public int Slot { get; private set; }
        public ushort VenderID { get; set; }
        public ushort PhysicalID { get; set; }
        public ushort Revision { get; set; }
        public Guid PageID { get; private set; }
        public bool IsModuleRootTag { get; set; }
        /// <summary>
        /// After the base check, vendor, physical ID, revision, slot, page and root flag must all
        /// match; Name is not compared, so two tags that name the same module differently are still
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
            var tag = obj as DeviceInfoTreeTagUP;
            if (tag == null)
                return false;

            if (VenderID != tag.VenderID)
                return false;

            if (PhysicalID != tag.PhysicalID)
                return false;

            if (Revision != tag.Revision)
                return false;

            if (Slot != tag.Slot)
                return false;

            if (PageID != tag.PageID)
                return false;

            if (IsModuleRootTag != tag.IsModuleRootTag)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
