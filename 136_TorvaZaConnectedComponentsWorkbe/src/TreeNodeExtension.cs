/*
 * Compares two tree nodes structurally by name, text, image index, tag and children, recursing
 * through the whole subtree.
 */
using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public static class TreeNodeExtension
    {
        public static bool IsSameNode(this TreeNode me, TreeNode other)
        {
            var tag = me.Tag as DeviceInfoTreeTag;
            // A node whose own tag, judged on me alone, is in the motion category matches only the
            // same instance, with no structural comparison.
            if (tag != null && tag.Category == Micro800DeviceDetailsMetadata.SuperTDBConstants.CAT_Motion)
                return me == other;
            if (me == other)
                return true;

            // Otherwise name, text and image index must match and the tags must be equal through
            // object.Equals, where two null tags count as equal. Children must then match pairwise
            // in order, so reordered children make the nodes differ.
            if (me.Name == other.Name && me.Text == other.Text && me.ImageIndex == other.ImageIndex)
            {
                if (object.Equals(me.Tag, other.Tag) == false)
                    return false;

                int count = me.Nodes.Count;
                if (count != other.Nodes.Count)
                    return false;

                int count2;
                for (count2 = 0; count2 < count; count2++)
                {
                    TreeNode tn = me.Nodes[count2];
                    TreeNode other2 = other.Nodes[count2];
                    if (!tn.IsSameNode(other2))
                        return false;
                }
                if (count2 == count)
                    return true;
            }
            return false;
        }
    }
}
