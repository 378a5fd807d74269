using System;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcBridgePackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage.Languages.VM
{
    /// <summary>
    /// One row of the text table. Text1 is the left-hand column and Text2 the right-hand column.
    /// Changes to Text2 are written to the locale service, which must be non-null.
    /// </summary>
    public class VMTextRecord : INotifyPropertyChanged
    {
        #region constructors
        public VMTextRecord(IPVcLocaleManager svc, LanguagesVM langVM)
        {
            this.m_LocaleSvc = svc;
            this.m_LangVM = langVM;
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns a string that is all whitespace as empty, so it is stored as no text. Any other
        /// string, including one with spaces at either end, comes back unchanged. For example, "  "
        /// becomes "" but " a " stays " a ".
        /// </summary>
        protected String TrimIfAllWhiteSpace(String value)
        {
            // Null is passed through unchanged. Both callers deal with null themselves before
            // calling this.
            if (value == null) return value;

            String toTrim = value;
            int nWhite = 0;
            int i;
            for (i = 0; i < toTrim.Length; i++)
            {
                if (Char.IsWhiteSpace(toTrim, i))
                {
                    nWhite++;
                }
            }

            // This is also true for an empty string, and trimming an empty string returns it
            // unchanged.
            if(toTrim.Length == nWhite)
            {
                toTrim = toTrim.Trim();
            }

            return toTrim;
        }

        protected void NotifyPropertyChanged(String info)
        {
            if(PropertyChanged!=null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region properties
        private IPVcLocaleManager m_LocaleSvc;

        private LanguagesVM m_LangVM;

        private int m_Id;
        public int Id
        {
            get { return m_Id; }
            set
            {
                m_Id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private EnumTextLocationType m_TextLocType;
        public EnumTextLocationType TextLocType
        {
            get { return m_TextLocType; }
            set
            {
                m_TextLocType = value;
                NotifyPropertyChanged("TextLocType");
            }
        }
        
        private string m_Text1 = string.Empty;

        /// <summary>
        /// A read only column showing Left side original text value. Bind this to a non
        /// editable textbox.
        /// </summary>
        [ReadOnly(true)]
        public string Text1
        {
            get { return m_Text1; }
            set
            {
                m_Text1 = value;
                NotifyPropertyChanged("Text1");
            }
        }

        private string m_Text2 = string.Empty;


        /// <summary>
        /// This column shows Right side text. 
        /// May be editable (text resource) or non editable (original short help).
        /// 
        /// Bind this to a text box. 
        /// 
        /// If it is an editable text resource then the textbox must have LostFocus=True in XAML.
        /// </summary>
        public string Text2
        {
            get { return m_Text2; }
            set
            {
                // Null is stored as an empty string, so m_Text2 is never null.
                String v = String.Empty;

                if (value != null)
                {
                    v = TrimIfAllWhiteSpace(value);
                }

                // An unchanged value does not call the service. This avoids a write each time the
                // textbox loses focus without an edit.
                if (String.Compare(m_Text2, v) != 0)
                {
                    // The field and the notification change only when the service accepts the
                    // string. If it refuses, the textbox keeps the typed text but the model keeps
                    // the old value.
                    if (m_LocaleSvc.SetTextString(this.m_Id, v))
                    {
                        this.m_Text2 = v;
                        NotifyPropertyChanged("Text2");
                    }

                    // force update of Original text appearing on left hand sede if both Lang1 and Lang2 are the same.
                    if (this.m_LangVM != null && this.m_LangVM.Text1Lang == this.m_LangVM.Text2Lang)
                    {
                        // This runs even when the service refused the new string. In that case the
                        // left column is set to the old Text2 value.
                        this.m_Text1 = this.m_Text2;
                        NotifyPropertyChanged("Text1");
                    }
                }
            }
        }

        /// <summary>
        /// Special method to set value of Text2 without notfiying validation locale manager
        /// that it needs to update the resource. This is used for updating automatic system to
        /// display original default text when auto translate is selected.
        /// </summary>
        public void SetText2(string value)
        {
            // Sets the field and notifies without calling the locale service, so the stored
            // resource does not change. Null becomes empty, matching the Text2 setter.
            if (value == null)
            {
                this.m_Text2 = String.Empty;
            }
            else
            {
                this.m_Text2 = TrimIfAllWhiteSpace(value);
            }
            NotifyPropertyChanged("Text2");
        }
        #endregion
        
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
}
}
