/*
 * Wraps one security user for data binding: id, name, password flag and a dictionary of right
 * flags keyed by generated property names. The Name and PasswordModifiable setters write to the
 * security service first and change the local field only when it reports success. UserRightsVM and
 * UserRightPropertyDescriptor edit Rights directly. The attribute routes type-descriptor queries
 * to VMUserTypeDescriptionProvider.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using System.Collections.Generic;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;

namespace JALROTIX.PVcSettingsPackage.Security.VM
{
    [TypeDescriptionProvider(typeof(VMUserTypeDescriptionProvider))]
    public class VMUser
    {
        #region Fields
        /// <summary>
        /// Null when the global service has another type; the setters then ignore every change.
        /// </summary>
        IPVcSecurityManager m_SecuritySvc;
        int m_Id;
        bool m_PasswordModifiable;
        string m_Name = string.Empty;
        /// <summary>
        /// Keys are property names such as R1, filled by UserRightsVM.
        /// </summary>
        Dictionary<string, bool> m_Rights = new Dictionary<string, bool>();
        #endregion

        #region Constructor
        /// <summary>
        /// UserRightsVM uses this constructor for the all-users entry with id 0.
        /// </summary>
        public VMUser(int id, string name, bool passwordModifiable)
        {
            m_SecuritySvc = (Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager);
            m_Id = id;
            m_Name = name;
            m_PasswordModifiable = passwordModifiable;
        }

        public VMUser(User user)
        {
            m_SecuritySvc = (Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager);
            m_Id = user.Id;
            m_Name = user.Name;
            m_PasswordModifiable = user.PasswordModifiable;
        }

        #endregion

        #region Public Properties
        public int Id { get { return m_Id; } }
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (value != null)
                {
                    // Names are stored upper-cased and trimmed; a null value is ignored.
                    var l_Conv = value.ToUpper().Trim();
                    if (m_SecuritySvc != null && m_SecuritySvc.SetUserProperty(m_Id, "Name", l_Conv))
                        m_Name = l_Conv;
                }
            }
        }

        public bool PasswordModifiable
        {
            get { return m_PasswordModifiable; }
            set
            {
                if (m_SecuritySvc != null && m_SecuritySvc.SetUserProperty(m_Id, "PasswordModifiable", value))
                    m_PasswordModifiable = value;
            }
        }
        /// <summary>
        /// The dictionary itself is returned, so callers change flags in place.
        /// </summary>
        public Dictionary<string, bool> Rights { get { return m_Rights; } }
        #endregion

    }
}
