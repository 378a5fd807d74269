/*
 * Collects print tasks, optionally lets the user choose which ones to print in a tree dialog, then
 * prints them through a PrintDialog and PrintDocument. BeginPrintTasks is the entry point. The
 * selection step replaces the task list with the chosen tasks and marks them Checked. PrintPages
 * then resets the page state before printing. On the first PrintPage event the checked tasks are
 * laid out into one chain of PrintPage objects, each task continuing on the last page of the one
 * before; each event draws one page with header, print time and a page-number footer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
    public class PrintManager
    {
        /// <summary>
        /// Tasks to print, filled by AddPrintTask and AddRange and replaced by the user's selection
        /// in BeginPrintTasks.
        /// </summary>
        private List<PrintTask> m_printTasks;
        /// <summary>
        /// Laid-out pages of the current job, cleared before each job and filled on its first page
        /// event.
        /// </summary>
        private List<PrintPage> m_printPages;
        /// <summary>
        /// One-based number of the page being printed; 0 means the job hasn't been laid out yet.
        /// </summary>
        private int currentPage;

        public PrintManager()
        {
            m_printPages = new List<PrintPage>();
            m_printTasks = new List<PrintTask>();
        }

        public PrintManagerOptions Options { get; set; }

        public IWin32Window OwnerWindow { get; set; }

        /// <summary>
        /// Tasks must be added before this call. A canceled or failed selection prints nothing, and
        /// so does an empty task list.
        /// </summary>
        public void BeginPrintTasks()
        {
            if (!EnumHelper.IsBitSetUInt32(Options, PrintManagerOptions.NoSelectionPrompt))
            {
                ResponseMessage<List<PrintTask>> response = this.GetPrintSelection();
                if (response.ResultInfo.IsCanceled || !response.ResultInfo.IsSuccess)
                {
                    return;
                }
                m_printTasks = response.ResponseData;
            }

            if (m_printTasks.Count < 1)
            {
                return;
            }

            this.PrintPages();
        }

        private ResponseMessage<List<PrintTask>> GetPrintSelection()
        {
            List<TreeNode> nodes = new List<TreeNode>();
            TreeNode rootNode;
            // Only visible tasks get a node, and an invisible task's subtasks are skipped with it;
            // the Tag links each node back to its task.
            foreach (PrintTask printTask in m_printTasks)
            {
                if (EnumHelper.IsBitSetUInt32(printTask.Options, PrintOptions.Visible))
                {
                    rootNode = new TreeNode(printTask.SelectionText);
                    rootNode.Tag = printTask;
                    rootNode.Checked = EnumHelper.IsBitSetUInt32(printTask.Options, PrintOptions.Checked);
                    nodes.Add(rootNode);
                    AddSubNodes(rootNode, printTask);
                }
            }

            PrintSelectionForm form = new PrintSelectionForm(nodes);
            form.HelpRequested += new HelpEventHandler(form_HelpRequested);

            // Shown modally without an owner, so the call blocks until the form closes.
            DialogResult selectionResult = form.ShowDialog();

            List<PrintTask> selectedNodes = new List<PrintTask>();
            PrintTask task;
            if (selectionResult == DialogResult.OK)
            {
                
                List<TreeNode> results = form.GetPrintSelection();
                
                foreach (TreeNode node in results)
                {
                    // GetSubTasks updates the task tree in place; its result is only used to
                    // collect the top-level tasks.
                    task = GetSubTasks(node);
                    if (ReferenceEquals(task, null) == false)
                    {
                        selectedNodes.Add(task);
                    }
                }
            }

            if (selectionResult == DialogResult.OK)
            {
                return new ResponseMessage<List<PrintTask>>()
                {
                    ResultInfo = ResultInfo.GetSuccessResult(),
                    ResponseData = selectedNodes
                };
            }
            else
            {
                return new ResponseMessage<List<PrintTask>>(ResultInfo.GetCanceledResult());
            }
            
        }

        void form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Copied to a local first, so a handler removed after the null check can't turn the
            // call into a call on null.
            var handler = HelpRequested;

            if (handler.IsNotNull())
            {

                handler(this, hlpevent);
            }
        }

        public event HelpEventHandler HelpRequested;

        /// <summary>
        /// Applies the user's ticks to the task tree. A checked node sets Checked on its task and
        /// on its hidden subtasks, which had no node to tick, then recurses into its child nodes.
        /// An unchecked node's task is detached from its parent, so layout won't reach it. Children
        /// are walked through node.Nodes after the SubTasks loop has finished, so a child detaching
        /// itself doesn't disturb that enumeration. The task is returned whether checked or not;
        /// the result is null only for a node without a task.
        /// </summary>
        private PrintTask GetSubTasks(TreeNode node)
        {
            PrintTask task = (PrintTask)node.Tag;
            if (task == null)
            {
                return null;
            }

            if (node.Checked)
            {
                task.Options |= PrintOptions.Checked;
                foreach (PrintTask subTask in task.SubTasks)
                {
                    if (!EnumHelper.IsBitSetUInt32(subTask.Options, PrintOptions.Visible))
                    {
                        subTask.Options |= PrintOptions.Checked;
                    }
                }
                foreach (TreeNode childNode in node.Nodes)
                {
                    GetSubTasks(childNode);
                }
            }
            else
            {
                if (task.Parent != null)
                {
                    task.Parent.RemoveSubTask(task);
                }
            }
            return task;
        }

        /// <summary>
        /// Mirrors the visible part of the task tree as nodes, depth first, and takes each tick
        /// from its task's Checked flag.
        /// </summary>
        private void AddSubNodes(TreeNode parentNode, PrintTask task)
        {
            TreeNode node;
            foreach (PrintTask subTask in task.SubTasks)
            {
                if (EnumHelper.IsBitSetUInt32(subTask.Options, PrintOptions.Visible))
                {
                    node = new
                        TreeNode(subTask.SelectionText);
                    node.Tag = subTask;
                    node.Checked = EnumHelper.IsBitSetUInt32(subTask.Options, PrintOptions.Checked);
                    parentNode.Nodes.Add(node);
                    AddSubNodes(node, subTask);
                }
            }
        }

        /// <summary>
        /// Lays out every checked top-level task onto one chain of pages, starting from a page at
        /// the top margin stamped with the current time. For example, if the first task yields [p1,
        /// p2], then p2 is the start for the next task. If that task yields [p2, p3], the list
        /// becomes [p1, p2], and p3 is appended after the loop, giving three pages.
        /// </summary>
        private void CalculateTotalPages(PrintPageEventArgs e)
        {
            PrintPage printPage = new PrintPage();
            printPage.MarginBounds = e.MarginBounds;
            printPage.Y = e.MarginBounds.Y;
            printPage.PrintTime = DateTime.Now.ToString();
            printPage.PrintFont = new Font(FontFamily.GenericSansSerif, 10);


            foreach(PrintTask task in m_printTasks)
            {
                if (EnumHelper.IsBitSetUInt32(task.Options, PrintOptions.Checked))
                {
                    m_printPages.AddRange(CalculateSubPages(task, printPage));
                    //Remove the final page so it can be used for the next print task
                    printPage = m_printPages[m_printPages.Count - 1];
                    m_printPages.RemoveAt(m_printPages.Count - 1);
                }
            }
            // Puts back the page left open by the last task; with no checked task this is the
            // single starting page.
            m_printPages.Add(printPage);
            m_printPages[0].Header = m_printPages[0].SuggestedHeader;
        }

        /// <summary>
        /// Recursively lays out a task and then each of its subtasks, each one continuing on the
        /// last page so far. An unchecked task returns just the page it was given, so it passes
        /// through unchanged. The parameter shadows the currentPage field. When the task has
        /// subtasks, GetPrintPages must return at least one page, or indexing at Count - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private List<PrintPage> CalculateSubPages(PrintTask printTask, PrintPage currentPage)
        {
            List<PrintPage> printPages = new List<PrintPage>();
            printPages.Add(currentPage);
            if (EnumHelper.IsBitSetUInt32(printTask.Options, PrintOptions.Checked))
            {
                printPages = printTask.GetPrintPages(currentPage);
                foreach (PrintTask subTask in printTask.SubTasks)
                {
                    currentPage = printPages[printPages.Count - 1];
                    printPages.RemoveAt(printPages.Count - 1);
                    printPages.AddRange(CalculateSubPages(subTask, currentPage));
                }
            }
            return printPages;
        }

        /// <summary>
        /// Shows the printer dialog, owned by OwnerWindow when set, and on OK prints through a new
        /// PrintDocument.
        /// </summary>
        private void PrintPages()
        {
            PrintDialog printDialog = new PrintDialog();

            DialogResult result;
            if (OwnerWindow.IsNotNull())
            {
                result = printDialog.ShowDialog(this.OwnerWindow);
            }
            else
            {
                result = printDialog.ShowDialog();
            }

            if (result == DialogResult.OK)
            {
                try
                {
                    PrintDocument printDocument = new PrintDocument();
                    printDocument.PrinterSettings = printDialog.PrinterSettings;
                    printDocument.PrintPage += new PrintPageEventHandler(document_PrintPage);
                    // Resetting the counter and clearing the list makes the first PrintPage event
                    // lay the job out afresh; without the clear, a previous job's pages would stay
                    // ahead of the new ones.
                    currentPage = 0;
                    m_printPages.Clear();
                    printDocument.Print();
                 
                }
                catch (Win32Exception)
                {
                }
            }
        }

        /// <summary>
        /// Handles one page per event. Once currentPage passes the page count nothing is drawn, and
        /// HasMorePages keeps its default of false, ending the job.
        /// </summary>
        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (currentPage == 0 && m_printTasks.Count > 0)
            {
                this.CalculateTotalPages(e);
            }
            currentPage++;
            if (currentPage <= m_printPages.Count)
            {
                PrintPage printPage = m_printPages[currentPage - 1];

                // The header sits its own measured height plus 13 above the top margin: with Top
                // 100 and a header 16 high, headerY is 71.
                float headerY = e.MarginBounds.Top -
                    e.Graphics.MeasureString(printPage.Header, printPage.PrintFont, e.MarginBounds.Width).Height - 13;

                e.Graphics.DrawString(printPage.Header, printPage.PrintFont, Brushes.Black, e.MarginBounds.Left, headerY);
                // Right-aligns the time on the right margin: with Left 100, Width 650 and a time
                // 120 wide, timeX is 630, so the text ends at 750.
                float timeX = e.MarginBounds.Width - e.Graphics.MeasureString(printPage.PrintTime,
                    printPage.PrintFont, e.MarginBounds.Width).Width + e.MarginBounds.Left;
                e.Graphics.DrawString(printPage.PrintTime, printPage.PrintFont, Brushes.Black, timeX, headerY);

                printPage.Print(e.Graphics);

                // The footer resource gets the page number as argument 0 and the page count as
                // argument 1, then is centred between the margins 31 below the bottom margin.
                String footerText = String.Format(Properties.Resources.PrintFooter, currentPage, m_printPages.Count);
                float footerX = (e.MarginBounds.Width - e.Graphics.MeasureString(footerText,
                    new Font(FontFamily.GenericSansSerif, 10), e.MarginBounds.Width).Width) / 2 + e.MarginBounds.Left;
                float footerY = e.MarginBounds.Top + e.MarginBounds.Height + 31;
                e.Graphics.DrawString(footerText, new Font(FontFamily.GenericSansSerif, 10), Brushes.Black, footerX, footerY);


                if (currentPage < m_printPages.Count)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    e.HasMorePages = false;
                }
            }
        }

        /// <summary>
        /// After a prompted BeginPrintTasks the list holds only the selected tasks, so later
        /// additions join those.
        /// </summary>
        public void AddPrintTask(PrintTask task)
        {
            m_printTasks.Add(task);
        }
        public void AddRange(IList<PrintTask> tasks)
        {
            m_printTasks.AddRange(tasks);
        }

    }
}
