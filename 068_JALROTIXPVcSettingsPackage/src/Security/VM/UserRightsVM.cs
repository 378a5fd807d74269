/*
 * Holds the shared state of the security settings editor: the security service, a list of right
 * names mapped to generated property names (R1, R2, ...), and a bindable list of users with
 * per-right flags. Initialize must run first. It rebuilds both lists and places a user with id 0,
 * standing for the default rights, at index 0, ahead of the users returned by the service. Right
 * operations change the local list and then push the full name list with SetRightList. Adding a
 * right removes its local entry when that push fails. UpdateUserRights re-sends each user's
 * granted rights as a comma-separated string and drops flags whose property name no longer maps to
 * a right.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using System.Linq;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;

namespace JALROTIX.PVcSettingsPackage.Security.VM
{
    public static class UserRightsVM
    {
        #region Static Fields
        /// <summary>
        /// Null when the global service does not implement IPVcSecurityManager; AddUser, RemoveUser
        /// and ResetUserPassword return early in that case.
        /// </summary>
        private static IPVcSecurityManager m_SecuritySvc;
        /// <summary>
        /// Key is the upper-cased right name shown to users. Value is the property name used as the
        /// key in every VMUser.Rights dictionary.
        /// </summary>
        private static List<KeyValuePair<string, string>> m_Rights;
        /// <summary>
        /// Index 0 is the default-rights entry with id 0. Service users follow in the order they
        /// were returned.
        /// </summary>
        private static BindingList<VMUser> m_Users;

        #endregion

        #region Static Constructor
        // Safe static constructor
        static UserRightsVM()
        {
            m_Rights = new List<KeyValuePair<string, string>>();
            m_Users = new BindingList<VMUser>();

            // The as cast yields null rather than throwing when the service has another type.
            m_SecuritySvc = (Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager);
        }

        #endregion

        #region Public Properties
        public static int USER_NAME_MAXLENGTH { get { return 15; } }
        public static int USER_PASSWORD_MAXLENGTH { get { return 15; } }
        public static int MAX_USERS { get { return 16; } }
        /// <summary>
        /// Bounds property-name generation in AddUserRight.
        /// </summary>
        public static int MAX_RIGHTS { get { return 16; } }

        public static IPVcSecurityManager SecuritySvc { get { return m_SecuritySvc; } }
        public static List<KeyValuePair<string, string>> Rights { get { return m_Rights; } }
        public static BindingList<VMUser> Users { get { return m_Users; } }
        #endregion

        #region Static Methods

        /// <summary>
        /// Initialize User Rights properties and methods
        /// </summary>
        public static void Initialize()
        {
            // Clearing both lists lets Initialize be called again to reload everything.
            m_Rights.Clear();
            m_Users.Clear();
            m_Users.AllowNew = false;

            // This entry stands for all users; its flags map to the session's DefaultRights rather
            // than to any one user.
            VMUser defaultUser = new VMUser(0, PVcSettingsPkgStrRes.AllUsers, false);
            m_Users.Add(defaultUser);

            List<User> l_UserArr;
            // Users are appended in service order, so l_UserArr[i] matches m_Users[i + 1] further
            // down.
            if (m_SecuritySvc.GetUsers(out l_UserArr))
            {
                VMUser vmuser;
                foreach (User pvcUser in l_UserArr)
                {
                    vmuser = new VMUser(pvcUser);
                    m_Users.Add(vmuser);
                }
            }

            string rightPropName;
            string rightName;
            // DESIGN is added first and only locally (toRuntime false), so with empty dictionaries
            // it gets R1. SetRightList never sends it to the runtime.
            rightName = "DESIGN";
            AddUserRight(rightName, false, out rightPropName);

            List<string> rightList = new List<string>();
            // Runtime rights are also added locally only. A name already present is skipped by the
            // existence check inside AddUserRight.
            if (m_SecuritySvc.GetRightList(ref rightList))
            {
                foreach (string right in rightList)
                {
                    AddUserRight(right, false, out rightPropName);
                }
            }

            string propName;
            string name;
            if (l_UserArr != null)
            {
                // The i + 1 offset skips the default entry at index 0.
                for (int i = 0; i < l_UserArr.Count; i++)
                {
                    foreach (string right in l_UserArr[i].GrantedRightList)
                    {
                        // Granted rights that are not in the right list are ignored.
                        if (IsUserRightExist(right) == true)
                        {
                            name = GetUserRightPropName(right);
                            m_Users[i + 1].Rights[name] = true;
                        }
                    }
                }
            }

            // The session's default rights set flags on the index-0 entry.
            SecuritySession session = new SecuritySession();
            if (m_SecuritySvc.GetSecuritySession(ref session) == true)
            {
                foreach (var right in session.DefaultRightList)
                {
                    propName = GetUserRightPropName(right);
                    m_Users[0].Rights[propName] = true;
                }
            }
        }

        // Check if a right is existed in right list or not
        static bool IsUserRightExist(string name)
        {
            // String.Compare here is case-sensitive, so lookups match only because names are
            // stored upper-cased.
            bool l_Exist = false;
            foreach (KeyValuePair<string, string> right in m_Rights)
            {
                if (String.Compare(right.Key, name) == 0)
                {
                    l_Exist = true;
                    break;
                }
            }

            return l_Exist;
        }

        // Get right property name from right list
        static string GetUserRightPropName(string name)
        {
            // Returns an empty string when the name is not in the list.
            string l_PropName = string.Empty;
            foreach (KeyValuePair<string, string> right in m_Rights)
            {
                if (String.Compare(right.Key, name) == 0)
                {
                    l_PropName = right.Value;
                    break;
                }
            }

            return l_PropName;
        }

        // Remove a right name and property name from right list
        // Return right index
        static int RemoveUserRight(string name)
        {
            // Returns -1 when the name is absent. Only the first match is removed, and user
            // dictionaries are not touched.
            int l_rightIndex = -1;

            //remove right from rights collection
            for (int i = 0; i < m_Rights.Count; i++)
            {
                if (String.Compare(m_Rights[i].Key, name) == 0)
                {
                    m_Rights.RemoveAt(i);
                    l_rightIndex = i;
                    break;
                }
            }
            
            return l_rightIndex;
        }

        // Add a right name and generate a new property name that is mapped to the right name
        static bool AddUserRight(string name, bool toRuntime, out string propName)
        {
            bool retValue = false;
            propName = string.Empty;

            // Right names are stored upper-cased and trimmed.
            string l_Name = name.ToUpper().Trim();

            if (!IsUserRightExist(l_Name))
            {
                // Tries R1, R2, ... until a name unused in the default entry's dictionary is
                // found. Example: with R1 and R3 taken, it stops at R2. Candidates run from R1 to
                // R17 (MAX_RIGHTS + 1).
                int i = 1;
                do
                {
                    propName = "R" + i.ToString();
                    i++;
                }
                while(m_Users[0].Rights.ContainsKey(propName) == true && i <= MAX_RIGHTS + 1);

                // If even the last candidate is taken, nothing is added and false is returned.
                if (m_Users[0].Rights.ContainsKey(propName) == true)
                    return false;

                KeyValuePair<string, string> l_RightItem = new KeyValuePair<string, string>(l_Name, propName);
                m_Rights.Add(l_RightItem);

                // With toRuntime, the whole list is pushed to the runtime. On failure the new pair
                // is removed again so the local list matches what the runtime holds.
                if ( toRuntime )
                    if ( SetRightList() == true )  
                        retValue = true;
                    else
                        RemoveUserRight(l_Name);
                else
                    retValue = true;

                if (retValue == true)
                {
                    // Every user, including the default entry, gets the new flag set to false.
                    // This is also what makes the property name count as taken on the next add.
                    foreach (var rightVM in m_Users)
                    {
                        rightVM.Rights.Add(propName, false);
                    }
                }
            }

            return retValue;
        }

        // Get the first default right name that is not in use
        static string GetDefaultRightName()
        {
            // Returns the first unused name among RIGHT1, RIGHT2, ... For example, if RIGHT1 and
            // RIGHT2 exist, the result is RIGHT3.
            string l_RightName = string.Empty;
            int count = 1;
            bool l_Exists;
            do
            {
                l_RightName = "RIGHT" + count.ToString();
                l_Exists = IsUserRightExist(l_RightName);
                count++;
            }
            while (l_Exists);

            return l_RightName;
        }

        // Set right names to Security Runtime
        static bool SetRightList()
        {
            bool retValue = false;

            // Only visible names are sent. DESIGN is kept local and dropped before the call.
            List<string> l_RightNameArr = new List<string>();
            foreach (KeyValuePair<string, string> rightItem in m_Rights)
            {
                l_RightNameArr.Add(rightItem.Key);
            }

            //Remove Design right
            l_RightNameArr.Remove("DESIGN");

            if (m_SecuritySvc.SetRightList(l_RightNameArr) == true)
            {
                retValue = true;
            }

            return retValue;
        }

        /// <summary>
        /// The out name holds the generated name even when adding fails.
        /// </summary>
        public static bool AddRight(out string name, out string propName)
        {
            name = GetDefaultRightName();
            return AddUserRight(name, true, out propName);
        }

        /// <summary>
        /// Both names are normalised, and renaming a name to itself returns false. The source must
        /// exist and the target must not.
        /// </summary>
        public static bool RenameRight(string fromName, string toName)
        {
            bool retValue = false;
            fromName = fromName.ToUpper().Trim();
            toName = toName.ToUpper().Trim();

            if (String.Compare(fromName, toName) == 0)
                return retValue;

            if (IsUserRightExist(fromName) == true && IsUserRightExist(toName) == false)
                if (m_SecuritySvc.RenameRight(fromName, toName) == true)
                {
                    // The property name is kept, so every user's flag follows the renamed right.
                    string propName = GetUserRightPropName(fromName);
                    for (int i = 0; i < m_Rights.Count; i++)
                    {
                        if (String.Compare(m_Rights[i].Key, fromName) == 0)
                        {
                            // KeyValuePair is immutable, so the whole entry is replaced.
                            m_Rights[i] = new KeyValuePair<string, string>(toName, propName);
                            break;
                        }
                    }

                    // Once the list is stored, UpdateUserRights re-sends every user's granted
                    // names under the new name.
                    if (SetRightList() == true)
                    {
                        UpdateUserRights();
                        retValue = true;
                    }
                }

            return retValue;
        }

        public static bool RemoveRight(string name)
        {
            bool retValue = false;

            if (IsUserRightExist(name) == true)
            {
                string propName = GetUserRightPropName(name);

                // The index is kept so the pair can be put back at its old position if the runtime
                // rejects the shorter list.
                int index = RemoveUserRight(name);

                // User flags for this property name are not removed here; UpdateUserRights drops
                // them when it runs.
                if (SetRightList() == true)
                    retValue = true;
                else
                {
                    KeyValuePair<string, string> l_RightItem = new KeyValuePair<string, string>(name, propName);
                    if (index >= 0 && m_Rights.Count > index)
                        m_Rights.Insert(index, l_RightItem);
                }
            }

            return retValue;
        }

        // Update the right information of all users in Security Runtime and drop rights that no longer exist
        public static void UpdateUserRights()
        {
            if (m_Users.Count <= 0)
                return;
            
            for (int i = 0; i < m_Users.Count; i++)
            {
                string l_UserRights = string.Empty;
                List<string> l_RemovedProp = new List<string>();
                // Collects the names of flags that are true. Keys with no matching right are
                // gathered and removed after the loop, because the dictionary cannot change while
                // it is being enumerated.
                foreach (string internalKey in m_Users[i].Rights.Keys)
                {
                    var propName = (from x in Rights
                                    where x.Value == internalKey
                                    select x);

                    if (propName.Count<KeyValuePair<string, string>>() > 0)
                    {
                        bool l_Val = m_Users[i].Rights[internalKey];
                        if (l_Val == true)
                        {
                            var rightName = propName.First();
                            l_UserRights += rightName.Key + ",";
                        }
                    }
                    else
                        l_RemovedProp.Add(internalKey);
                }

                if (l_UserRights.EndsWith(","))
                    l_UserRights = l_UserRights.Remove(l_UserRights.Length - 1);

                // Id 0 (or below) is the default entry, whose rights are stored as the session's
                // DefaultRights.
                if (m_Users[i].Id <= 0)
                    SecuritySvc.SetSecuritySessionProperty("DefaultRights", l_UserRights);
                else
                    SecuritySvc.SetUserProperty(m_Users[i].Id, "GrantedRights", l_UserRights);

                foreach (string p in l_RemovedProp)
                {
                    m_Users[i].Rights.Remove(p);
                }
            }
        }

        public static void AddUser(string name, string password, bool isPasswordModifiable)
        {
            if (m_SecuritySvc == null)
                return;

            int id;
            // The service assigns the id, and the user is then read back from the service to build
            // the view model.
            if (m_SecuritySvc.AddUser(name, password, isPasswordModifiable, out id) == true)
            {
                User l_User = new User();
                if (m_SecuritySvc.GetUser(id, ref l_User) == true)
                {
                    VMUser l_VMUser = new VMUser(l_User);
                    // The new user gets a false flag for every existing right.
                    foreach (KeyValuePair<string, string> right in Rights)
                    {
                        l_VMUser.Rights.Add(right.Value, false);
                    }

                    // When only the default entry exists, this is the first real user. If the
                    // first right is DESIGN, that right is granted both at runtime and locally.
                    if (m_Users.Count == 1)
                    {
                        var right = Rights[0];
                        if (right.Key == "DESIGN")
                        {
                            string prop = Rights[0].Value;
                            if (l_VMUser.Rights.ContainsKey(prop) && SecuritySvc.SetUserProperty(l_VMUser.Id, "GrantedRights", "DESIGN"))
                                l_VMUser.Rights[prop] = true;
                        }
                    }

                    m_Users.Add(l_VMUser);
                }
            }
        }

        public static void RemoveUser(VMUser user)
        {
            // The default entry (id 0) cannot be removed. The local list changes only after the
            // service succeeds.
            if (m_SecuritySvc == null || user == null || user.Id == 0)
                return;

            if (m_SecuritySvc.RemoveUser(user.Id) == true)
                m_Users.Remove(user);
        }

        public static bool ResetUserPassword(int userId, string password)
        {
            bool retValue = false;
            // Ids of 0 or below, including the default entry, get no password.
            if (m_SecuritySvc == null || userId <= 0)
                return retValue;

            retValue = m_SecuritySvc.SetUserPassword(userId, password);

            return retValue;
        }

        #endregion

    }
}
