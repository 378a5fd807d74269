/*
 * Exposes each right as a boolean property of a VMUser, so that a bound grid can show and toggle
 * it. Each descriptor is keyed by an internal property name such as R1 and reads the flag from the
 * user's Rights dictionary. On write it rebuilds the comma-separated list of granted right names
 * from UserRightsVM.Rights and sends it to the security service, restoring the old flag when the
 * service refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JALROTIX.PVcSettingsPackage.Security.VM
{
    /// <summary>
    /// Property Desriptor of User Properties
    /// </summary>
    public class UserRightPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Descriptor of the Rights property; it is used here only to report the component type.
        /// </summary>
        private PropertyDescriptor _parentPD;
        /// <summary>
        /// Internal property name, used as the key in VMUser.Rights and as the Value side of a
        /// UserRightsVM.Rights pair.
        /// </summary>
        private string _pdname;

        /// <summary>
        /// The property name is passed to the base with no attributes.
        /// </summary>
        public UserRightPropertyDescriptor(PropertyDescriptor parentPD, string pdname)
            : base(pdname, null)
        {
            _parentPD = parentPD;
            _pdname = pdname;
        }

        //Property is modifiable
        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override void ResetValue(object component)
        {
        }
        /// <summary>
        /// Resetting is not supported, so ResetValue above does nothing.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return _parentPD.ComponentType; }
        }

        public override Type PropertyType
        {
            get { return typeof(bool); }
        }

        public override object GetValue(object component)
        {
            VMUser l_Item = component as VMUser;

            return l_Item.Rights[_pdname];
        }

        public override void SetValue(object component, object value)
        {
            VMUser l_Item = component as VMUser;
            // A value that is not a bool leaves the right unchanged.
            bool? b = value as bool?;

            if (b == null)
                return;

            // The old flag is kept so the change can be undone if the service rejects the new
            // list.
            bool l_OldValue = l_Item.Rights[_pdname];
            l_Item.Rights[_pdname] = b.Value;

            string l_UserRights = string.Empty;
            // Example: with R1 mapped to DESIGN and R2 to PRINT and both true, the loop builds
            // "DESIGN,PRINT," and the trailing comma is cut below. Names follow the dictionary's
            // key order.
            foreach (string internalKey in l_Item.Rights.Keys)
            {
                if (l_Item.Rights[internalKey] == true)
                {
                    // Looks up the visible right name whose property name matches this key.
                    var rightName = (from x in UserRightsVM.Rights
                                     where x.Value == internalKey
                                     select x).First();
                    l_UserRights += rightName.Key + ",";
                }
            }
            
            if (l_UserRights.EndsWith(","))
                l_UserRights = l_UserRights.Remove(l_UserRights.Length - 1);

            bool l_Return = false;
            // Id 0 is the all-users entry created by UserRightsVM.Initialize, so its rights go to
            // the session's DefaultRights; any other user's rights go to that user's
            // GrantedRights.
            if (l_Item.Id == 0)
                l_Return = UserRightsVM.SecuritySvc.SetSecuritySessionProperty("DefaultRights", l_UserRights);
            else
                l_Return = UserRightsVM.SecuritySvc.SetUserProperty(l_Item.Id, "GrantedRights", l_UserRights);

            // Listeners are notified only when the service accepted the list.
            if (l_Return == true)
                OnValueChanged(component, EventArgs.Empty);
            else
                l_Item.Rights[_pdname] = l_OldValue;
        }
    }
}
