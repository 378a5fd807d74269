/*
 * Converts between FeatureState values and AcfFeaturePermissionAccess rights in both directions
 * with two static switch methods. The mapping does not always round-trip: VIP becomes Enabled,
 * which converts back to WriteEnabled, and Unknown becomes NoAccess, which converts back to
 * Hidden.
 */
using System.ComponentModel;

using ZalveLia.Acf.Core;
using ZalveLia.Acf.Core.Rights;

namespace SELDALOR.FeatureMatrix
{
    // 
    // Map between Feature Matrix ICcwFeature states and the Ccw Authorization  
    //  Permission Access states: Enabled=> Writeenable; Disabled=>Readonly; Hidden=>NoAccess
    public class StateAccessConverter
    {
        public static AcfFeaturePermissionAccess StateToAccessRight(FeatureState state)
        {
            switch (state)
            {
                case FeatureState.Enabled:
                    return AcfFeaturePermissionAccess.WriteEnabled;
                case FeatureState.Disabled:
                    return AcfFeaturePermissionAccess.ReadOnly;
                case FeatureState.Hidden:
                // Unknown and any value not named above fall through here and get NoAccess, the
                // same as Hidden.
                default:
                    return AcfFeaturePermissionAccess.NoAccess;
            }
        }

        public static FeatureState AccessRightToState(AcfFeaturePermissionAccess access)
        {
            switch (access)
            {
                case AcfFeaturePermissionAccess.ReadOnly:
                    return FeatureState.Disabled;
                case AcfFeaturePermissionAccess.WriteEnabled:
                case AcfFeaturePermissionAccess.VIP:
                    return FeatureState.Enabled;
                case AcfFeaturePermissionAccess.NoAccess:
                // NoAccess and any value not named above become Hidden.
                default:
                    return FeatureState.Hidden;
            }
        }
    }
}
