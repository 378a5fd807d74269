/*
 * Shows a string that may contain one anchor tag as read-only rich text with a clickable
 * hyperlink. On Loaded, RenderText parses Text into a paragraph. That paragraph is wrapped in a
 * RichTextBox that copies this control's border and font size, and the box becomes the content.
 * Clicks go to hyperl_RequestNavigate.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;


namespace SELDALOR.QuickStart
{
	public class HyperlinkLabel : ContentControl
		{
			public HyperlinkLabel()
			{
				this.Loaded += new RoutedEventHandler(HyperlinkTextBlock_Loaded);
			}

			private void HyperlinkTextBlock_Loaded(object sender, RoutedEventArgs e)
			{
				FlowDocument doc = new FlowDocument();
				System.Windows.Documents.Paragraph para = RenderText(Text);
				doc.Blocks.Add(para);
				RichTextBox rtb = new RichTextBox();
				rtb.BorderThickness = this.BorderThickness;
				rtb.FontSize = this.FontSize;
				rtb.Focusable = false;
				rtb.ContextMenu = null;
				rtb.IsReadOnly = true;
				// Lets the embedded hyperlink respond to clicks even though the box is read-only.
				rtb.IsDocumentEnabled = true;
				rtb.Document = doc;
				Content = rtb;
			}

			private Paragraph RenderText(string text)
			{
				Paragraph p = new Paragraph();

				// Greedy groups, e.g. "Read <a href=topic>help</a>." gives group 1 "Read ", group
				// 2 "topic", group 3 "help" and group 4 ".".
				string pattern = @"(.*)<a href=(.+)>(.+)</a>(.*)";
				MatchCollection matches = Regex.Matches(text, pattern);
				foreach (Match m in matches)
				{
					p.Inlines.Add(new Run(m.Groups[1].Value));
					Hyperlink hyperl = new Hyperlink(new Run(m.Groups[3].Value));
					// RelativeOrAbsolute accepts a bare topic name, which the navigate handler
					// later passes to the help display.
					hyperl.NavigateUri = new Uri(m.Groups[2].Value, UriKind.RelativeOrAbsolute);
					hyperl.RequestNavigate += new RequestNavigateEventHandler(hyperl_RequestNavigate);
					p.Inlines.Add(hyperl);
					p.Inlines.Add(new Run(m.Groups[4].Value));
				}
				// Text without an anchor is shown unchanged as a single run.
				if (matches.Count == 0)
				{
					p.Inlines.Add(new Run(text));
				}
				return p;
			}

			/// <summary>
			/// Well-formed absolute URIs go to the default handler; anything else is treated as a raw help
			/// topic name.
			/// </summary>
			void hyperl_RequestNavigate(object sender, RequestNavigateEventArgs e)
			{
				var uri = e.Uri.OriginalString;
				if (Uri.IsWellFormedUriString(uri, UriKind.Absolute))
				{
					System.Diagnostics.Process.Start(e.Uri.ToString());
				}
				else
				{
					TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.DisplayHelpFromRawTopic(e.Uri.OriginalString);
				}
				e.Handled = true;
			}

		
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(HyperlinkLabel), new FrameworkPropertyMetadata(string.Empty));

	}
}
