/*
 * Collects every DependencyObject below a root in the WPF logical tree, depth first, with each
 * parent listed before its descendants; the root itself is not included.
 */
using System.Collections.Generic;
using System.Windows;

namespace SELDALOR.MSP.XamlConfig
{
    public static class DependencyObjectExtension
    {
        public static IEnumerable<DependencyObject> GetDependencyObjects(this DependencyObject root)
        {
            var tmpList = new List<DependencyObject>();
            System.Collections.IEnumerable children = LogicalTreeHelper.GetChildren(root);
            foreach (object child in children)
            {
                var depChild = child as DependencyObject;
                // Logical children that are not DependencyObjects, such as plain string content,
                // are skipped.
                if (depChild == null)
                {
                    continue;
                }

                tmpList.Add(depChild);
                tmpList.AddRange(GetDependencyObjects(depChild));
            }

            return tmpList;
        }
    }
}
