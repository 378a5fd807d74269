using System.Drawing;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// RichTextBox that appends text in a given font and appends links.
    /// </summary>
    public class ExRichTextBox : RichTextBox
    {
        /// <summary>
        /// Top margin, in hundredths of an inch, taken off a printed page.
        /// </summary>
        public int PrintingPageReducedTopMargin { get; set; }

        /// <summary>
        /// Appends the text at the end in the given font; later text goes back to the box's font.
        /// </summary>
        public void AppendTextAsRtf(string text, Font font)
        {
            Select(TextLength, 0);
            SelectionFont = font;
            AppendText(text);
            Select(TextLength, 0);
            SelectionFont = Font;
        }

        /// <summary>
        /// Appends the text underlined in the link colour; clicking it raises LinkClicked with the text.
        /// </summary>
        public void AppendLink(string text)
        {
            int start = TextLength;
            AppendText(text);
            Select(start, text.Length);
            SelectionColor = Color.Blue;
            SelectionFont = new Font(Font, FontStyle.Underline);
            m_links.Add(new System.Tuple<int, string>(start, text));
            Select(TextLength, 0);
            SelectionColor = ForeColor;
            SelectionFont = Font;
        }

        private readonly System.Collections.Generic.List<System.Tuple<int, string>> m_links = new System.Collections.Generic.List<System.Tuple<int, string>>();

        protected override void OnTextChanged(System.EventArgs e)
        {
            // Text replaced as a whole drops the links.
            if (TextLength == 0)
                m_links.Clear();
            base.OnTextChanged(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = GetCharIndexFromPosition(e.Location);
            foreach (var link in m_links)
            {
                if (index >= link.Item1 && index < link.Item1 + link.Item2.Length)
                {
                    OnLinkClicked(new LinkClickedEventArgs(link.Item2));
                    return;
                }
            }
        }
    }
}
