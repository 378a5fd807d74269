/*
 * Backs a languages settings page. It obtains the locale service from the global service provider
 * and keeps the terminal languages, the startup language and two comparison languages. It also
 * keeps a bindable list of text records whose Text1 and Text2 columns show the same records in
 * those two languages. The service has a single current language filter shared by all reads; the
 * reading methods switch it to the Text1 language when they need that column and finish with it on
 * the Text2 language, and records from two reads are matched by list position. ManageLanguage
 * applies additions and removals through the service, then moves any setting whose language was
 * removed to the first remaining language by display name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcSettingsPackage.Languages.VM
{
    public class LanguagesVM : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Service handle for the locale service. Used to obtain and update language information.
        /// </summary>
        private IPVcLocaleManager           m_LocaleSvc;

        /// <summary>
        /// Startup language for the application.
        /// </summary>
        private VMLanguage                  m_StartupAppLang;

        /// <summary>
        /// List of all available languages
        /// </summary>
        private List<VMLanguage>            m_LanguageList;

        /// <summary>
        /// List of supported terminal languages
        /// </summary>
        private List<VMLanguage>            m_TerminalLanguageList;

        /// <summary>
        /// Language identifier of the first language column.
        /// </summary>
        private EnumLanguage                m_Text1Lang;

        /// <summary>
        /// Language identifier of the second language column.
        /// </summary>
        private EnumLanguage                m_Text2Lang;

        /// <summary>
        /// List of text records.
        /// </summary>
        private BindingList<VMTextRecord>   m_TextList;
       #endregion

        #region Properties
        public VMLanguage StartupAppLang 
        {
            get
            {
                return m_StartupAppLang;
            }
            set
            {
                VMLanguage tempVal = value;
                // Stores the new value only when it is non-null, a different instance (reference
                // comparison, since VMLanguage does not override equality) and accepted by the
                // service; a rejected value is dropped silently, and no PropertyChanged is raised
                // in either case.
                if ((value != null) && 
                    (tempVal != m_StartupAppLang) && 
                    (m_LocaleSvc != null) &&
                    (m_LocaleSvc.SetStartupLanguage(tempVal.LangId)))
                {
                    m_StartupAppLang = tempVal;
                }
            }
        }

        /// <summary>
        /// Get the language list.
        /// </summary>
        public List<VMLanguage> LanguageList
        {
            get
            {
                // Built once on first read, with one entry per EnumLanguage value independent of
                // the service, then cached.
                if (m_LanguageList == null)
                {
                    m_LanguageList = new List<VMLanguage>();
                    foreach (EnumLanguage enumLang in Enum.GetValues(typeof(EnumLanguage)))
                    {
                        m_LanguageList.Add(new VMLanguage(enumLang));
                    }
                }
                return m_LanguageList;
            }
        }

        /// <summary>
        /// Returns the live list that ManageLanguage edits in place, not a copy.
        /// </summary>
        public List<VMLanguage> TerminalLanguageList
        {
            get
            {
                return m_TerminalLanguageList;
            }
        }

        /// <summary>
        /// Text1 Language is used to populate the first language column in the grid.
        /// </summary>
        public EnumLanguage Text1Lang
        {
            get
            {
                return m_Text1Lang;
            }
            set
            {
                // The column is reloaded before the notification, so listeners see the new text
                // when they react.
                if (m_Text1Lang != value)
                {
                    m_Text1Lang = value;
                    UpdateTextRecordText1();
                    NotifyPropertyChanged("Text1Lang");
                }
            }
        }

        /// <summary>
        /// The language of the text2 field.
        /// </summary>
        public EnumLanguage Text2Lang
        {
            get
            {
                return m_Text2Lang;
            }
            set
            {
                if (m_Text2Lang != value)
                {
                    m_Text2Lang = value;
                    UpdateTextRecordText2();
                    NotifyPropertyChanged("Text2Lang");
                }
            }
        }

        private void GetTextRecordIds(out List<int> ids)
        {
            ids = new List<int>();
            // Ids come out in m_TextList order; the update methods match the returned records back
            // to the list by that position.
            foreach (VMTextRecord vmText in m_TextList)
            {
                ids.Add(vmText.Id);
            }
        }

        private void UpdateTextRecordText1()
        {
            // When both columns use one language no query is made: Text1 takes each record's
            // current Text2, and the filter, already on that language, is left alone.
            if (m_Text1Lang == m_Text2Lang)
            {
                foreach (VMTextRecord vmText in m_TextList)
                {
                    vmText.Text1 = vmText.Text2;
                }
                return;
            }

            // Switch to the Text1 language for this read only; the filter is set back to the Text2
            // language at the end, even when the read fails.
            m_LocaleSvc.SetLanguageFilter(m_Text1Lang);

            List<int> ids;
            GetTextRecordIds(out ids);

            List<TextRecord> textRecordList;
            if (m_LocaleSvc.GetTextRecords(ids, out textRecordList))
            {
                for (int ii = 0; ii < m_TextList.Count; ii++)
                {
                    m_TextList[ii].Text1 = textRecordList[ii].Text;
                }
            }

            m_LocaleSvc.SetLanguageFilter(m_Text2Lang);
        }

        private void UpdateTextRecordText2()
        {
            // Set before the equality check so the filter follows the new Text2 language on both
            // paths.
            m_LocaleSvc.SetLanguageFilter(m_Text2Lang);

            if (m_Text2Lang == m_Text1Lang)
            {
                // Ignore local records if selecting to compare the same language.
                foreach (VMTextRecord vmText in m_TextList)
                {
                    vmText.SetText2(vmText.Text1);
                }
                return;
            }

            List<int> ids;
            GetTextRecordIds(out ids);

            List<TextRecord> textRecordList;
            // The filter is now the Text2 language, so these records fill the second column by
            // position.
            if (m_LocaleSvc.GetTextRecords(ids, out textRecordList))
            {
                for (int ii = 0; ii < m_TextList.Count; ii++)
                {
                    m_TextList[ii].SetText2(textRecordList[ii].Text);
                }
            }
        }

        /// <summary>
        /// Get the list of text records.
        /// </summary>
        public BindingList<VMTextRecord> TextList
        {
            get
            {
                return m_TextList;
            }
        }
        #endregion

        /// <summary>
        /// Order matters: the terminal list decides the startup and comparison languages, and both
        /// comparison languages must be set before RefreshTextList reads with them.
        /// </summary>
        public LanguagesVM()
        {
            // When the service is unavailable or of another type this is null; the terminal list
            // then stays empty and no text records are loaded.
            m_LocaleSvc = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcLocaleManager;
            bool bEnUsFound = false;

            m_TerminalLanguageList = new List<VMLanguage>();
            if (m_LocaleSvc != null)
            {
                List<EnumLanguage> languages;
                // Initialize the terminal language list
                if (m_LocaleSvc.GetLocalePreferences(out languages))
                {
                    foreach (EnumLanguage lang in languages)
                    {
                        m_TerminalLanguageList.Add(new VMLanguage(lang));
                        if (lang == EnumLanguage.en_US)
                        {
                            bEnUsFound = true;
                        }
                    }
                }

                // Get the selected language for starting the application.
                EnumLanguage startupLang = new EnumLanguage();
                // The return value is ignored; if the startup language is not a terminal language
                // the first one is used, when there is one.
                m_LocaleSvc.GetStartupLanguage(out startupLang);
                {
                    var terminalLangList = from item in m_TerminalLanguageList
                                           where item.LangId == startupLang
                                           select item;
                    if ((terminalLangList != null) && (terminalLangList.Count() > 0))
                    {
                        m_StartupAppLang = terminalLangList.First();
                    }
                    else if (m_TerminalLanguageList.Count > 0)
                    {
                        m_StartupAppLang = m_TerminalLanguageList[0];
                    }
                }
            }

            // Text1 prefers en_US when it is a terminal language, else the first terminal
            // language: [X, en_US] gives en_US and [X, Y] gives X; with none it keeps its default.
            // Text2 starts equal, so both columns first show one language.
            if (bEnUsFound)
            {
                m_Text1Lang = EnumLanguage.en_US;
            }
            else if (m_TerminalLanguageList.Count > 0)
            {
                m_Text1Lang = m_TerminalLanguageList[0].LangId;
            }
            m_Text2Lang = m_Text1Lang;

            m_TextList = new BindingList<VMTextRecord>();
            if (m_LocaleSvc != null)
            {
                RefreshTextList();
                m_LocaleSvc.SetLanguageFilter(m_Text2Lang);
            }
        }

        /// <summary>
        /// Manage language identifiers service by the terminal.
        /// </summary>
        public void ManageLanguage()
        {
            if (m_LocaleSvc == null)
            {
                return;
            }

            // The dialog is handed this view model. After OK, its TerminalLangList is compared
            // with the current list in both directions: current {A, B} and chosen {B, C} give add
            // {C} and remove {A}.
            ManageLanguageDialog dlg = new ManageLanguageDialog(this);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                List<EnumLanguage> add = new List<EnumLanguage>();
                List<EnumLanguage> remove = new List<EnumLanguage>();
                foreach (EnumLanguage lang in dlg.TerminalLangList)
                {
                    var langList = from item in m_TerminalLanguageList
                                   where item.LangId == lang
                                   select item;
                    if ((langList == null) || (langList.Count() <= 0))
                    {
                        add.Add(lang);
                    }
                }
                foreach (VMLanguage lang in m_TerminalLanguageList)
                {
                    var langList = from item in dlg.TerminalLangList
                                   where item == lang.LangId
                                   select item;
                    if ((langList == null) || (langList.Count() <= 0))
                    {
                        remove.Add(lang.LangId);
                    }
                }

                // Confirmation is asked only when something would be removed; Cancel also skips
                // the additions, but the fallback checks below still run.
                bool bDoRemove = true;
                if (remove.Count > 0)
                {
                    bDoRemove = (MessageBox.Show(PVcSettingsPkgStrRes.ConfirmRemoveLanguages,
                                                 PVcSettingsPkgStrRes.Confirm,
                                                 MessageBoxButtons.OKCancel,
                                                 MessageBoxIcon.Question,
                                                 MessageBoxDefaultButton.Button2) == DialogResult.OK);
                }

                // Captured before the edits so the check below can see whether the startup
                // language survived them.
                VMLanguage originalStartupAppLang = m_StartupAppLang;
                
                if (bDoRemove)
                {
                    if (add.Count > 0)
                    {
                        List<bool> added = new List<bool>();
                        m_LocaleSvc.AddLocalePreferences(add, out added);
                        // Result flags are matched to the requested languages by position and
                        // applied only when the counts agree; a language the service did not add
                        // stays out of the local list.
                        if (add.Count == added.Count)
                        {
                            for (int iAdd = 0; iAdd < add.Count; iAdd++)
                            {
                                if (added[iAdd])
                                {
                                    m_TerminalLanguageList.Add(new VMLanguage(add[iAdd]));
                                }
                            }
                        }
                    }

                    if (remove.Count > 0)
                    {
                        List<bool> removed = new List<bool>();
                        m_LocaleSvc.RemoveLocalePreferences(remove, out removed);
                        if (remove.Count == removed.Count)
                        {
                            for (int iRemove = 0; iRemove < remove.Count; iRemove++)
                            {
                                if (removed[iRemove])
                                {
                                    // Removes the first local entry with that id.
                                    for (int iTermRec = 0; iTermRec < m_TerminalLanguageList.Count; iTermRec++)
                                    {
                                        if (m_TerminalLanguageList[iTermRec].LangId == remove[iRemove])
                                        {
                                            m_TerminalLanguageList.RemoveAt(iTermRec);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // With no terminal language left there is none to fall back to below.
                if (m_TerminalLanguageList.Count == 0)
                {
                    dlg.Dispose();
                    return;
                }

                // Deferred query, evaluated against the list after edits.
                var terminalLangList = m_TerminalLanguageList.OrderBy(item => item.DisplayName);
                var terminalLang2 = from item in m_TerminalLanguageList
                                    where originalStartupAppLang != null && item.LangId == originalStartupAppLang.LangId
                                    select item;
                // The original startup language is gone, or there was none, so the setter offers
                // the first remaining language by display name to the service.
                if ((terminalLang2 == null) ||
                    (terminalLang2.Count() == 0))
                {
                    StartupAppLang = terminalLangList.First();
                }

                EnumLanguage appLang = new EnumLanguage();
                // The application language is moved the same way, but only when the service
                // reports it; a failed read leaves it untouched.
                if (m_LocaleSvc.GetApplicationLanguage(out appLang))
                {
                    var terminalLang3 = from item in m_TerminalLanguageList
                                        where item.LangId == appLang
                                        select item;
                    if ((terminalLang3 == null) ||
                        (terminalLang3.Count() == 0))
                    {
                        m_LocaleSvc.SetApplicationLanguage(terminalLangList.First().LangId);
                    }
                }

                var terminalLang4 = from item in m_TerminalLanguageList
                                    where item.LangId == m_Text1Lang
                                    select item;
                // Set through the property so the column is reloaded and PropertyChanged is
                // raised; Text1 is fixed before Text2, so if Text2 then takes the same language it
                // copies the freshly loaded Text1.
                if ((terminalLang4 == null) ||
                    (terminalLang4.Count() == 0))
                {
                    Text1Lang = terminalLangList.First().LangId;
                }

                var terminalLang5 = from item in m_TerminalLanguageList
                                    where item.LangId == m_Text2Lang
                                    select item;
                if ((terminalLang5 == null) ||
                    (terminalLang5.Count() == 0))
                {
                    Text2Lang = terminalLangList.First().LangId;
                }
            }

            // Disposed on this path whatever the dialog result; the empty-list return above
            // disposes it too.
            dlg.Dispose();
        }

        /// <summary>
        /// Configuration of locale preferences for a terminal.
        /// </summary>
        public void SetupTerminalLanguage()
        {
            if (m_LocaleSvc == null)
            {
                return;
            }

            // The dialog works on the same service instance and saves through it directly; nothing
            // in this view model is reloaded after the dialog closes.
            TerminalLanguageSetupDialog dlg = new TerminalLanguageSetupDialog(m_LocaleSvc);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        /// <summary>
        /// Expects m_LocaleSvc to be set; the constructor calls it only in that case.
        /// </summary>
        public void RefreshTextList()
        {
            m_TextList.Clear();

            // Each record read under the Text1 language seeds both columns. A second read under
            // the Text2 language then overwrites Text2 by position, but only when both reads
            // return the same number of records; otherwise Text2 keeps the Text1 text.
            m_LocaleSvc.SetLanguageFilter(m_Text1Lang);

            List<TextRecord> records;
            m_LocaleSvc.GetTextRecords(null, out records);

            foreach (TextRecord record in records)
            {
                VMTextRecord vmTextRecord = new VMTextRecord(m_LocaleSvc, this);
                vmTextRecord.Id = record.Id;
                vmTextRecord.TextLocType = record.TextLocType;
                vmTextRecord.Text1 = record.Text;
                vmTextRecord.SetText2(record.Text);

                m_TextList.Add(vmTextRecord);
            }

            m_LocaleSvc.SetLanguageFilter(m_Text2Lang);

            m_LocaleSvc.GetTextRecords(null, out records);
            // Check if we have the same
            if (records.Count == m_TextList.Count)
            {
                for (int ii = 0; ii < records.Count; ii++)
                {
                    m_TextList[ii].SetText2(records[ii].Text);
                }
            }
        }

        /// <summary>
        /// Raised only by the Text1Lang and Text2Lang setters.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
