using System.Collections.Generic;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcSettingsPackage.Languages.VM;

namespace JALROTIX.PVcSettingsPackage.Languages
{
    /// <summary>
    /// Picks the terminal languages of the application: every language is listed, those the
    /// application has are checked; TerminalLangList gives the checked ones after OK.
    /// </summary>
    public class ManageLanguageDialog : Form
    {
        /// <summary>
        /// With CheckOnClick, one click toggles an item. Items are shown by their DisplayName.
        /// </summary>
        private readonly CheckedListBox m_Languages = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "DisplayName" };

        public ManageLanguageDialog(LanguagesVM vm)
        {
            Text = PVcSettingsPkgStrRes.Languages;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 400);
            foreach (VMLanguage language in vm.LanguageList)
            {
                // Languages are matched by LangId, not by reference. An id in the terminal list
                // that is not in LanguageList is not shown, so it is not returned.
                bool used = vm.TerminalLanguageList.Exists(l => l.LangId == language.LangId);
                m_Languages.Items.Add(language, used);
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(m_Languages);
            Controls.Add(buttons);
            // The dialog applies nothing itself. After OK, the caller reads TerminalLangList.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The checked languages.</summary>
        public List<EnumLanguage> TerminalLangList
        {
            get
            {
                var list = new List<EnumLanguage>();
                // The order is the order of the list, not the order in which items were checked.
                foreach (VMLanguage language in m_Languages.CheckedItems)
                {
                    list.Add(language.LangId);
                }
                return list;
            }
        }
    }
}
