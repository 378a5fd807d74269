/*
 * Plain holder for a module's display name, description and large image.
 */
using System.Drawing;

namespace BRIROTO.DataModel
{
    public class ModuleInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Image LargeImage { get; set; }
    }
}
