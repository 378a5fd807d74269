/*
 * Performs license checkouts through the static Activation helpers and remembers whether the last
 * check granted developer edition. Two checkout records are kept: one for the regular feature and
 * one for the personalized feature. Both are refilled from ActivationRecord before each check.
 * CheckActivation tries checkouts first without and then with the grace-period flag, and its
 * outcome sets isDeveloperEdition. GetProductName reads that flag, so before any check it returns
 * the standard string.
 */
using System;
using System.Windows.Forms;

namespace SELDALOR.ActivationPkg
{
    public class ActivationService : IActivationService, SActivationService
    {
        /// <summary>
        /// Both records live for the service's lifetime; their nSuppressFinder flags are changed in
        /// place on every check and passed by ref to the checkout calls.
        /// </summary>
        private Activation.CheckoutRecord checkoutRecord;
        private Activation.CheckoutRecord checkoutRecordPers;

        private object m_synchroObj;
        private IActivationRecord activationRecord;

        public IActivationRecord ActivationRecord 
        { 
            get { return activationRecord; }
            set { activationRecord = value; }
        }

        public ActivationService(IServiceProvider sp)
        {
            checkoutRecord = new SELDALOR.ActivationPkg.Activation.CheckoutRecord();
            checkoutRecordPers = new SELDALOR.ActivationPkg.Activation.CheckoutRecord();

            m_synchroObj = new object();
            activationRecord = new ActivationRecord();
            isDeveloperEdition = false;
        }

        /// <summary>
        /// Copies feature names and version from ActivationRecord. The personalized record uses
        /// ActivationPerFeatureName with the same version. When ActivationRecord is null, the
        /// records keep their earlier values.
        /// </summary>
        void InitialzieCheckoutRecord()
        {
            if (this.ActivationRecord != null)
            {
                checkoutRecord.FeatureName = this.ActivationRecord.ActivationFeatureName;
                checkoutRecord.FeatureVersion = this.ActivationRecord.ActivationFeatureVersion;

                checkoutRecordPers.FeatureName = this.ActivationRecord.ActivationPerFeatureName;
                checkoutRecordPers.FeatureVersion = this.ActivationRecord.ActivationFeatureVersion;
            }
        }

        public bool IsPersonalized()
        {
            return Activation.IsPersonalizedActivationDLL();
        }

        /// <summary>
        /// Tries up to four checkouts in order, all under the lock because the shared records are
        /// mutated: personalized without grace, regular without grace, personalized with grace,
        /// then regular with grace. Success in either of the first two clears all grace periods and
        /// returns true.
        /// </summary>
        public bool CheckActivation()
        {
            InitialzieCheckoutRecord();
            lock (m_synchroObj)
            {
                // if personalize, first check personalized checkout.
                if (IsPersonalized())
                {
                    // remove SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD
                    checkoutRecordPers.nSuppressFinder = checkoutRecordPers.nSuppressFinder & ~Activation.SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD;

                    // A NotSupportedException from the personalized checkout is swallowed so the
                    // regular checkout still runs.
                    try
                    {
                        if (Activation.CheckoutPersonalizedLicenseSyncd(ref checkoutRecordPers))
                        {
                            Activation.IFlx.Flex_GraceClearAllGracePeriods();
                            isDeveloperEdition = true;
                            return true;
                        }
                    }
                    catch (NotSupportedException)
                    {
                        // special case for non-personalized registries
                    }
                }

                // remove SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD
                checkoutRecord.nSuppressFinder = checkoutRecord.nSuppressFinder & ~Activation.SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD;

                if (Activation.CheckoutLicense(ref checkoutRecord))
                {
                    Activation.IFlx.Flex_GraceClearAllGracePeriods();
                    isDeveloperEdition = true;
                    return true;
                }

                // retry with the grace period enabled
                if (IsPersonalized())
                {
                    // Sets the grace-period bit for the retry, keeping the other bits.
                    checkoutRecordPers.nSuppressFinder = checkoutRecordPers.nSuppressFinder | Activation.SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD; 

                    try
                    {
                        // A failed personalized grace checkout returns false immediately, without
                        // trying the regular one; a NotSupportedException skips ahead to the
                        // regular grace checkout instead.
                        if (!Activation.CheckoutPersonalizedLicenseSyncd(ref checkoutRecordPers))
                        {
                            isDeveloperEdition = false;
                            return false;
                        }
                    }
                    catch (NotSupportedException)
                    {
                        // special case for non-personalized registries
                    }
                }

                // add SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD
                checkoutRecord.nSuppressFinder = checkoutRecord.nSuppressFinder | Activation.SUPPRESS_FINDER.FLEX_ENABLE_GRACE_PERIOD;

                if (!Activation.CheckoutLicense(ref checkoutRecord))
                {
                    isDeveloperEdition = false;
                    return false;
                }

                // Success here comes from a grace-period checkout, and the grace periods are left
                // in place.
                isDeveloperEdition = true;
                return true;
            }
        }

        public Activation.FLEX_ERRS UnloadFTAClient()
        {
            return Activation.IFlx.Unload();
        }

        /// <summary>
        /// Passes straight through to Activation.FTAInit; loader and errMsg are whatever that call
        /// writes.
        /// </summary>
        public bool FTAInit(out object loader, IWin32Window window, out string errMsg)
        {   
            // Now try the FTA App Service initialization
            return Activation.FTAInit(out loader, window, out errMsg);
        }

        bool isDeveloperEdition;

        /// <summary>
        /// Depends on a prior CheckActivation: only a true result from that call makes this return
        /// the developer string.
        /// </summary>
        public string GetProductName()
        {
            // Add prefix new Edition product string.
            if (isDeveloperEdition)
            {
                return CCW_DEVELOPER_EDITION_STRING;
            }
            else
            {
                return CCW_STANDARD_EDITION_STRING;
            }
        }

        const string CCW_DEVELOPER_EDITION_STRING = "Connected Components Workbench Developer Edition";
        const string CCW_STANDARD_EDITION_STRING = "Connected Components Workbench Standard Edition";

    }  // end class
}   // end namespace
