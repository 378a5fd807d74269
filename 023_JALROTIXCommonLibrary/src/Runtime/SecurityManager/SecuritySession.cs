/*
 * Holds session-wide security settings and a list of default rights. DefaultRights shows that list
 * as one comma-separated string, and DefaultRightList exposes the list itself, so the two views
 * always show the same data.
 */
using System;
using System.Collections.Generic;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.SecurityManager
{
    public class SecuritySession
    {
        #region Public Properties

        [RuntimeProperty(Name="SessionTimeout")]
        public int SessionTimeout { get; set; }

        [RuntimeProperty(Name = "MaskChar")]
        public bool MaskPasswordEntry { get; set; }

        [RuntimeProperty(Name = "PreferNumeric")]
        public bool PreferNumeric { get; set; }

        /// <summary>
        /// The attribute name "DesignSecuirtyRight" differs from the property name and is kept as
        /// written.
        /// </summary>
        [RuntimeProperty(Name = "DesignSecuirtyRight")]
        public bool DesignEnvironmentSecure { get; set; }

        [RuntimeProperty(Name = "DefaultRights")]
        public String DefaultRights
        {
            get
            {
                // Appends "," plus each later entry after the first, so ["A","B","C"] becomes
                // "A,B,C" and an empty list gives an empty string.
                String sRights = String.Empty;

                if (m_defaultRightList.Count > 0)
                {
                    sRights = m_defaultRightList[0];
                    for (int i = 1; i < m_defaultRightList.Count; i++)
                    {
                        sRights += "," + m_defaultRightList[i];
                    }
                }
                return sRights;
            }

            set
            {
                // The list is cleared first. The length check keeps "" from adding one empty
                // entry, since splitting it would give [""]. Split neither trims nor removes
                // duplicates, so "A, B,,A" gives "A", " B", "" and "A".
                m_defaultRightList.Clear();
                String sRights = value;
                if (sRights.Length > 0)
                {
                    m_defaultRightList.AddRange(sRights.Split(new Char[] { ',' }));
                }
            }
        }

        #endregion // Public Properties

        #region Private Member Variables

        private List<String> m_defaultRightList = new List<String>();

        #endregion // Private Member Variables


        #region Runtime Interface used Properties
        
        /// <summary>
        /// Returns the same list instance, so adding or removing entries here changes what
        /// DefaultRights returns.
        /// </summary>
        public List<String> DefaultRightList
        {
            get
            {
                return m_defaultRightList;
            }
        }

        #endregion // Runtime Interface used Properties
    }
}
