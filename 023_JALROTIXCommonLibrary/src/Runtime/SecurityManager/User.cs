/*
 * Holds one user's name, password-modifiable flag and granted rights. The rights live in one list,
 * reachable as a comma-joined string through GrantedRights and directly through GrantedRightList.
 */
using System;
using System.Collections.Generic;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.SecurityManager
{
    public class User
    {
        #region Public Properties

        public int Id { get; set; }

        [RuntimeProperty(Name="Name")]
        public string Name { get; set; }

        [RuntimeProperty(Name = "PasswordModifiable")]
        public bool PasswordModifiable { get; set; }

        [RuntimeProperty(Name = "GrantedRights")]
        public String GrantedRights
        {
            get
            {
                // Starts from the first entry and appends "," plus each later one, so
                // ["Admin","Ops"] becomes "Admin,Ops". An empty list gives an empty string.
                String sRights = String.Empty;

                if (m_grantedRightList.Count > 0)
                {
                    sRights = m_grantedRightList[0];
                    for (int i = 1; i < m_grantedRightList.Count; i++)
                    {
                        sRights += "," + m_grantedRightList[i];
                    }
                }
                return sRights;
            }

            set
            {
                // Clearing comes first, so a null value throws at the Length check after the old
                // rights are already gone. Entries are neither trimmed nor deduplicated.
                m_grantedRightList.Clear();
                String sRights = value;
                if (sRights.Length > 0)
                {
                    m_grantedRightList.AddRange(sRights.Split(new Char[] { ',' }));
                }
            }
        }
        #endregion // Public Properties

        #region Private Member Variables
        private List<String> m_grantedRightList = new List<String>();
        #endregion // Private Member Variables

        #region Runtime Interface used Properties

        /// <summary>
        /// Hands out the backing list itself, so edits made through it show up in GrantedRights,
        /// and setting GrantedRights refills this same list.
        /// </summary>
        public List<String> GrantedRightList
        {
            get
            {
                return m_grantedRightList;
            }
        }

        #endregion // Runtime Interface used Properties
    }
}
