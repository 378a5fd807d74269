using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RADrvWizardControls
{
    /// <summary>
    /// A wizard whose pages are listed in a tree on the left; Back/Next walk the pages in order, Finish applies
    /// every page and closes the wizard.
    /// </summary>
    public class TreeWizardForm : Form
    {
        readonly List<WizardPage> pages = new List<WizardPage>();
        readonly TreeView pageTree = new TreeView { Dock = DockStyle.Left, Width = 180, HideSelection = false };
        readonly Panel pagePanel = new Panel { Dock = DockStyle.Fill };
        readonly Button backButton = new Button { Text = "< Back" };
        readonly Button nextButton = new Button { Text = "Next >" };
        readonly Button finishButton = new Button { Text = "Finish" };
        readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public TreeWizardForm()
        {
            Text = "Wizard";
            ClientSize = new System.Drawing.Size(860, 600);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Right-to-left flow puts Cancel rightmost, so left to right the row reads Back, Next,
            // Finish, Cancel.
            buttons.Controls.AddRange(new Control[] { cancelButton, finishButton, nextButton, backButton });
            // Docking handles the last added control first, so the button row spans the full
            // width, the tree takes the left of the rest and the panel fills what remains.
            Controls.Add(pagePanel);
            Controls.Add(pageTree);
            Controls.Add(buttons);
            CancelButton = cancelButton;
            backButton.Click += (s, e) => Step(-1);
            nextButton.Click += (s, e) => Step(1);
            finishButton.Click += (s, e) => Finish();
            // ShowPage sets SelectedNode, which raises AfterSelect again; the same-page guard in
            // ShowPage stops that loop.
            pageTree.AfterSelect += (s, e) => ShowPage(e.Node.Tag as WizardPage);
        }

        WizardPage CurrentPage { get; set; }

        public void AddPage(string title, WizardPage page)
        {
            page.Owner = this;
            page.Visible = false;
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            pages.Add(page);
            pagePanel.Controls.Add(page);
            pageTree.Nodes.Add(new TreeNode(title) { Tag = page });
        }

        /// <summary>Hides the current page and shows the given one (its controls load on first show).</summary>
        void ShowPage(WizardPage page)
        {
            // Returning on the current page also breaks the AfterSelect loop started by
            // SelectedNode.
            if (page == null || page == CurrentPage) return;
            // The old page is told it is leaving before it is hidden.
            CurrentPage?.OnPageUnshow();
            if (CurrentPage != null) CurrentPage.Visible = false;
            CurrentPage = page;
            page.Visible = true;
            int index = pages.IndexOf(page);
            // Node and page indices match because AddPage always adds both together.
            pageTree.SelectedNode = pageTree.Nodes[index];
            backButton.Enabled = index > 0;
            nextButton.Enabled = index < pages.Count - 1;
            // Called last, once the page is visible and the buttons fit its position.
            page.OnPageShow();
        }

        void Step(int delta)
        {
            int index = pages.IndexOf(CurrentPage) + delta;
            if (index >= 0 && index < pages.Count) ShowPage(pages[index]);
        }

        /// <summary>Applies every page; closes the wizard when all were applied.</summary>
        public bool Finish()
        {
            bool applied = true;
            foreach (var page in pages)
                applied &= page.ApplyChanges();
            if (applied)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            return applied;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The page showing at close still gets its unshow call.
            CurrentPage?.OnPageUnshow();
            base.OnFormClosed(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Shows the first page unless one was already chosen before the form loaded.
            if (CurrentPage == null && pages.Count > 0) ShowPage(pages[0]);
        }
    }
}
