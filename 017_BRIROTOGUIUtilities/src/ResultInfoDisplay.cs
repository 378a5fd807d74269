/*
 * Renders a result's error text as a flow document, and any change to ResultInfo or Question
 * rebuilds flowDocument1 from scratch. The parts are added in order: an underlined bold header,
 * the message, an optional save-log link, the Cause and Solution lists, and the question. URLs
 * inside the message and list items become hyperlinks that open through the shell. The save-log
 * link zips the files in the result's log directory to a path the user picks. The icon image is
 * visible only while one is set.
 */
using System;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using BRIROTO.GUI.Utilities.Properties;
using System.Text.RegularExpressions;
using Microsoft.Deployment.Compression.Zip;
using System.Windows.Input;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;
using Cursors = System.Windows.Input.Cursors;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>
	/// Interaction logic for ResultInfoDisplay.xaml
	/// </summary>
	public partial class ResultInfoDisplay : UserControl
	{
		public ResultInfoDisplay()
		{
			this.InitializeComponent();
		}

		public ImageSource IconImage
		{
			get { return (ImageSource)GetValue(IconImageProperty); }
			set { SetValue(IconImageProperty, value); }
		}
		public static readonly DependencyProperty IconImageProperty =
			 DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(ResultInfoDisplay), new UIPropertyMetadata(OnIconImageChanged));
		private static void OnIconImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ResultInfoDisplay control = (ResultInfoDisplay)d;
			control.OnIconImageChanged((ImageSource)e.OldValue, (ImageSource)e.NewValue);
		}
		/// <summary>
		/// Collapsed rather than Hidden, so a missing icon takes up no layout space.
		/// </summary>
		protected virtual void OnIconImageChanged(ImageSource oldValue, ImageSource newValue)
		{
			if (newValue == null)
				image1.Visibility = Visibility.Collapsed;
			else
				image1.Visibility = Visibility.Visible;
		}


		public ResultInfo ResultInfo
		{
			get { return (ResultInfo)GetValue(ResultInfoProperty); }
			set { SetValue(ResultInfoProperty, value); }
		}
		public static readonly DependencyProperty ResultInfoProperty =
			 DependencyProperty.Register("ResultInfo", typeof(ResultInfo), typeof(ResultInfoDisplay), new UIPropertyMetadata(OnResultInfoChanged));
		private static void OnResultInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ResultInfoDisplay control = (ResultInfoDisplay)d;
			control.OnResultInfoChanged((ResultInfo)e.OldValue, (ResultInfo)e.NewValue);
		}
		protected virtual void OnResultInfoChanged(ResultInfo oldValue, ResultInfo newValue)
		{
			UpdateText();
		}

		public string Question
		{
			get { return (string)GetValue(QuestionProperty); }
			set { SetValue(QuestionProperty, value); }
		}
		public static readonly DependencyProperty QuestionProperty =
			 DependencyProperty.Register("Question", typeof(string), typeof(ResultInfoDisplay), new UIPropertyMetadata(OnQuestionChanged));
		private static void OnQuestionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ResultInfoDisplay control = (ResultInfoDisplay)d;
			control.OnQuestionChanged((string)e.OldValue, (string)e.NewValue);
		}
		protected virtual void OnQuestionChanged(string oldValue, string newValue)
		{
			UpdateText();
		}


		/// <summary>
		/// Clearing first means that when ResultInfo.IsNull() reports true, the document ends up
		/// empty rather than keeping the previous result's text.
		/// </summary>
		private void UpdateText()
		{
			flowDocument1.Blocks.Clear();

			ResultInfo result = ResultInfo;
			if (result.IsNull())
				return;

			ResultInfoErrorText text = result.ErrorMessage;
			if (!string.IsNullOrEmpty(text.Header))
			{
				Paragraph headerParagraph = new Paragraph(new Underline(new Run(text.Header)));
				headerParagraph.FontSize = flowDocument1.FontSize * 2;
				headerParagraph.FontWeight = FontWeights.Bold;
				headerParagraph.Margin = new Thickness(0);

				flowDocument1.Blocks.Add(headerParagraph);
			}
			if (!string.IsNullOrEmpty(text.Message))
			{
				Paragraph messageParagraph = new Paragraph(GetInlineWithHyperlinks(text.Message));

				flowDocument1.Blocks.Add(messageParagraph);
			}
			// The save link is offered only when the error text asks for it and the log directory
			// is set, contains no invalid path characters, and exists. The character check runs
			// before Directory.Exists.
			if (text.ShowSaveLog && ResultInfo.LogDirectory.IsNotNull() && ResultInfo.LogDirectory.IndexOfAny(Path.GetInvalidPathChars()) == -1 && Directory.Exists(ResultInfo.LogDirectory))
			{
				Paragraph messageParagraph = new Paragraph();
				messageParagraph.Inlines.Add(new Run(Properties.Resources.ExceptionMsg_LogDir));
				messageParagraph.Inlines.Add(new LineBreak());
				Hyperlink saveLinkMessage = new Hyperlink(new Run(Properties.Resources.SaveLog));
				saveLinkMessage.Cursor = Cursors.Hand;
				saveLinkMessage.MouseDown += new MouseButtonEventHandler(SaveLog_MouseDown);
				messageParagraph.Inlines.Add(saveLinkMessage);

				flowDocument1.Blocks.Add(messageParagraph);
			}

			AddListOfItems(Properties.Resources.Cause, text.Causes);
			AddListOfItems(Properties.Resources.Solution, text.Solutions);

			if (!string.IsNullOrEmpty(Question))
			{
				flowDocument1.Blocks.Add(new Paragraph(new Run(Question)));
			}
		}
		private Inline GetInlineWithHyperlinks(string text)
		{
			Regex r = new System.Text.RegularExpressions.Regex(@"(https?|ftp|):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?");

			Span s = new Span();

			MatchCollection matches = r.Matches(text);
			int currentIndex = 0;
			foreach (Match m in matches)
			{
				if (m.Index != currentIndex)
				{
					Run run = new Run(text.Substring(currentIndex, m.Index - currentIndex));
					s.Inlines.Add(run);
				}
				string uri = text.Substring(m.Index, m.Length);
				Run urlRun = new Run(uri);
				Hyperlink l = new Hyperlink(urlRun);
				l.Cursor = Cursors.Hand;
				// TargetName carries the matched URL so Link_MouseDown can read it back from the
				// sender.
				l.TargetName = uri;
				l.MouseDown += new MouseButtonEventHandler(Link_MouseDown);

				currentIndex = m.Index + m.Length;
				s.Inlines.Add(l);
			}
			if (currentIndex < text.Length)
			{
				Run run = new Run(text.Substring(currentIndex));
				s.Inlines.Add(run);
			}

			return s;
		}
		/// <summary>
		/// An empty list adds nothing, not even its header.
		/// </summary>
		private void AddListOfItems(string header, ICollection<string> list)
		{
			if (list.Count == 0)
				return;

			Paragraph listParagraph = new Paragraph(new Run(header));
			listParagraph.FontSize = flowDocument1.FontSize * 1.3;
			listParagraph.FontWeight = FontWeights.Bold;
			// The header's bottom margin and the list's top margin are both zeroed, so the heading
			// sits directly on top of its items.
			listParagraph.Margin = new Thickness(listParagraph.Margin.Left, listParagraph.Margin.Top, listParagraph.Margin.Right, 0);
			flowDocument1.Blocks.Add(listParagraph);

			List list1 = new List();
			list1.Margin = new Thickness(list1.Margin.Left, 0, list1.Margin.Right, list1.Margin.Bottom);
			foreach (string item in list)
			{
				list1.ListItems.Add(new ListItem(new Paragraph(GetInlineWithHyperlinks(item))));
			}

			flowDocument1.Blocks.Add(list1);
		}
		/// <summary>
		/// Any failure from the dialog through packing, including an unreadable log directory, ends
		/// in one error message box. A cancelled dialog returns silently.
		/// </summary>
		private void SaveLog_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				string safeFileName;
				using (SaveFileDialog sfd = new SaveFileDialog())
				{
					sfd.DefaultExt = "zip";
					sfd.Title = Properties.Resources.SaveLogTitle;
					// The suggested file is on the desktop; if the chosen path's folder does not
					// exist, it is created below.
					sfd.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + Properties.Resources.LogFileName + ".zip";
					sfd.Filter = Properties.Resources.LogFileFilter + @"|*.zip";
					if (sfd.ShowDialog(Win32WindowWrapper.CurrentProcessWindow) != DialogResult.OK)
						return;
					safeFileName = sfd.FileName;
				}
				FileInfo fileInfo = new FileInfo(safeFileName);
				DirectoryInfo directoryInfo = fileInfo.Directory;
				if (!directoryInfo.Exists)
					directoryInfo.Create();

				List<string> files = new List<string>();
				// Only the directory's top-level files are gathered. A file whose read-open throws
				// is left out of the archive instead of failing the whole save.
				foreach (FileInfo file in new DirectoryInfo(ResultInfo.LogDirectory).GetFiles())
				{
					try
					{
						using (file.OpenRead()) // Make sure the file isn't being written to
						{
							files.Add(file.FullName);
						}
					}
					catch { }
				}
				ZipInfo zi = new ZipInfo(safeFileName);
				zi.PackFiles(null, files, null);
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show(Win32WindowWrapper.CurrentProcessWindow, Properties.Resources.ErrorSavingLog, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Process.Start hands the URL to the shell to open; marking the event handled stops
		/// further mouse-down processing.
		/// </summary>
		private void Link_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Hyperlink h = (Hyperlink)sender;
			Process.Start(h.TargetName);
			e.Handled = true;
		}
	}
}
