/*
 * Shows a modal editor for the per-language locale preferences of the terminal languages that an
 * IPVcLocaleManager reports. The constructor fills the list box and seeds two dictionaries keyed
 * by the same languages. One holds a lazily loaded VMLocalePreference, null until first viewed,
 * and the other holds a dirty flag. Selecting a language shows its preference in the property
 * grid, and each edit marks that language dirty and enables Apply. Apply writes every dirty
 * preference back through the service, reloads it, and refreshes the grid and the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcSettingsPackage.Languages.VM;

namespace JALROTIX.PVcSettingsPackage.Languages
{
    public partial class TerminalLanguageSetupDialog : Form
    {
        private IPVcLocaleManager m_LocaleSvc;
        /// <summary>
        /// Dirty flag per language; the Apply button is enabled while any value here is true.
        /// </summary>
        private Dictionary<EnumLanguage, bool> m_LocalePreferenceDirty;
        /// <summary>
        /// Null until the language is first shown, then the view model bound to the grid and
        /// subscribed to LocalePreference_PropertyChanged.
        /// </summary>
        private Dictionary<EnumLanguage, VMLocalePreference> m_LocalePreference;

        public TerminalLanguageSetupDialog(IPVcLocaleManager svc)
        {
            InitializeComponent();

            m_LocaleSvc = svc;
            m_LocalePreference = new Dictionary<EnumLanguage,VMLocalePreference>();
            m_LocalePreferenceDirty = new Dictionary<EnumLanguage,bool>();

            List<EnumLanguage> tmpList;
            if ((m_LocaleSvc != null) && 
                (m_LocaleSvc.GetLocalePreferences(out tmpList)))
            {
                foreach (EnumLanguage lang in tmpList)
                {
                    VMLanguage vmLang = new VMLanguage(lang);
                    m_TerminalLanguageList.Items.Add(vmLang);
                    // Both dictionaries get every listed language as a key here, so later indexer
                    // reads find it; a language listed twice by the service would make Add throw
                    // ArgumentException.
                    m_LocalePreference.Add(vmLang.LangId, null);
                    m_LocalePreferenceDirty.Add(vmLang.LangId, false);
                }
            }
            m_TerminalLanguageList.Sorted = true;
            m_TerminalLanguageList.DisplayMember = "DisplayName";
            m_TerminalLanguageList.ValueMember = "LangId";
            if (m_TerminalLanguageList.Items.Count > 0)
            {
                // Selecting index 0 raises SelectedIndexChanged, which loads and shows the first
                // language's preference; with no languages nothing is selected and the grid stays
                // empty.
                m_TerminalLanguageList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Close the dialog.
        /// </summary>
        private void m_CloseButton_Click(object sender, EventArgs e)
        {
            // Detaches the handler from every loaded view model so none keeps a reference back to
            // this form after it closes.
            foreach (VMLocalePreference locPref in m_LocalePreference.Values)
            {
                if (locPref != null)
                {
                    locPref.PropertyChanged -= LocalePreference_PropertyChanged;
                }
            }
            Close();
        }

        /// <summary>
        /// Update the PropGrid to show the properties of the selected locale.
        /// </summary>
        private void m_TerminalLanguageList_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePropGrid();
        }

        /// <summary>
        /// Get the locale preferences for the specified language and update member properties.
        /// </summary>
        private void GetLocalePreferenceDetails(EnumLanguage lang)
        {
            // Unsubscribe the view model being replaced so its later changes no longer mark the
            // language dirty.
            if (m_LocalePreference[lang] != null)
            {
                m_LocalePreference[lang].PropertyChanged -= LocalePreference_PropertyChanged;
            }

            LocalePreference localePref = new LocalePreference();
            // On failure the entry keeps its previous value, now without the handler if it had
            // one.
            if ((m_LocaleSvc != null) && (m_LocaleSvc.GetLocalePreference(lang, ref localePref)))
            {
                VMLocalePreference vmLocPref = new VMLocalePreference(localePref);
                m_LocalePreference[lang] = vmLocPref;
                vmLocPref.PropertyChanged += LocalePreference_PropertyChanged;
            }
        }

        /// <summary>
        /// Locale preference value has changed and needs to be services.
        /// </summary>
        private void LocalePreference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VMLocalePreference vmLocPref = sender as VMLocalePreference;
            if (vmLocPref != null)
            {
                // Keyed by the view model's LCID; the indexer assignment adds the key rather than
                // throwing if that value was never seeded.
                m_LocalePreferenceDirty[vmLocPref.LCID] = true;
            }
            UpdateApplyButtonUI();
        }

        /// <summary>
        /// Update the locale property grid.
        /// </summary>
        private void UpdatePropGrid()
        {
            VMLanguage vmLang = m_TerminalLanguageList.SelectedItem as VMLanguage;
            if (vmLang == null)
            {
                return;
            }

            if (m_LocalePreference[vmLang.LangId] == null)
            {
                GetLocalePreferenceDetails(vmLang.LangId);
            }

            m_PropGrid.SelectedObject = m_LocalePreference[vmLang.LangId];
        }

        /// <summary>
        /// Update the UI elements responsible for saving locale preference changes.
        /// </summary>
        private void UpdateApplyButtonUI()
        {
            bool isModified = false;
            foreach (bool value in m_LocalePreferenceDirty.Values)
            {
                if (value)
                {
                    isModified = true;
                    break;
                }
            }

            m_ApplyButton.Enabled = isModified;
        }

        /// <summary>
        /// Service modified locale preferences.
        /// </summary>
        private void m_ApplyButton_Click(object sender, EventArgs e)
        {
            // Keys are copied first because writing a value while enumerating the dictionary's
            // Keys collection makes the enumerator throw.
            List<EnumLanguage> langList = m_LocalePreferenceDirty.Keys.ToList();
            foreach (EnumLanguage lang in langList)
            {
                if (m_LocalePreferenceDirty[lang])
                {
                    LocalePreference localPrefs = m_LocalePreference[lang].GetLocalePreference();
                    if ((m_LocaleSvc != null) && (m_LocaleSvc.SetLocalePreference(lang, localPrefs)))
                    {
                        // Only a successful write clears the flag and reloads the preference,
                        // which replaces the view model; a failed write stays dirty, so Apply
                        // remains enabled.
                        m_LocalePreferenceDirty[lang] = false;
                        GetLocalePreferenceDetails(lang);
                    }
                }
            }

            // Rebind the grid, because the selected language's view model may have just been
            // replaced.
            UpdatePropGrid();
            UpdateApplyButtonUI();
        }
    }
}
