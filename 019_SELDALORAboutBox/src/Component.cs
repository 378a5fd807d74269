/*
 * Represents one entry of the flattened component list. ComponentLevel drives both the on-screen
 * left margin and the space indent in the copied text.
 */
using System;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.AboutBox
{
    class Component
    {
        /// <summary>
        /// Left-margin units per tree level in the UI.
        /// </summary>
        private const int UIPaddingMultiplier = 10;
        /// <summary>
        /// Spaces per tree level in the copied text.
        /// </summary>
        private const int TextPaddingMultiplier = 4;

        public string Name { get; set; }

        public Uri Url { get; set; }

        public Version FullVersion { get; set; }

        public string Copyright { get; set; }

        public int ComponentLevel { get; set; }
        
        public bool IsUrlExist
        {
            get
            {
                // False when Url is null or its text form is empty.
                return this.Url != null && !string.IsNullOrEmpty(this.Url.ToString());
            }
        }

        public string Indentation
        {
            get
            {
                int treeIndent = this.ComponentLevel * UIPaddingMultiplier;
                // Yields a Thickness string in left, top, right, bottom order; level 2 gives "20 0
                // 0 0".
                return string.Format("{0} 0 0 0", treeIndent);
            }
        }

        public string Version
        {
            get
            {
                // Display text goes through ProductInfo.GetVerString, while ToString writes the
                // raw FullVersion.
                return ProductInfo.GetVerString(this.FullVersion);
            }
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            // Level 3 gives 12 leading spaces on every line of this entry.
            string space = new string(' ', this.ComponentLevel * TextPaddingMultiplier);

            buffer.AppendLine(space + this.Name);
            buffer.AppendLine(space + this.FullVersion.ToString());

            if (IsUrlExist)
            {
                // The URL line is left out when IsUrlExist is false.
                buffer.AppendLine(space + this.Url);
            }

            buffer.AppendLine(space + this.Copyright);

            return buffer.ToString();
        }
    }
}
