/*
 * Collects one or two passwords from a modal prompt form and keeps them as SecureString values for
 * an authentication operation. A caller sets the attempt count with Init and then calls Prompt.
 * Prompt shows the form until valid data has been captured and passes the form to the subclass's
 * CreateSecureData, which copies its entries into the old and new password fields. The three
 * sealed subclasses differ only in which fields they fill: the challenge password, the change
 * password, or both. Readers get copies through the two properties, and Dispose or the next prompt
 * releases the stored strings.
 */
using System;
using System.Windows.Forms;
using System.Security;
using Authentication = SELDALOR.Micro800.AuthenticationProtocol;
using System.Reflection;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The derived type of this object controls how the "Prompt" is done.  It can ask the user for
    /// 0 (Set, Clear), 1 (Access) 2 (Challenge and Change) form fields depending on the Operation 
    /// requested.  It will also know if prior attempts to get data have failed which affects what is 
    /// displayed to the user.
    /// </summary>
    public abstract class SecureDataProvider : IDisposable
    {
        /// <summary>
        /// Make a SecureString object from a string.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="secureObject"></param>
        /// <returns></returns>
        public static bool MakeSecureObject(string password, out SecureString secureObject)
        {
            // A null or empty password yields false and a null output. For example, "ab" appends
            // two characters and returns true.
            bool success = false;

            if (password != null && password.Length > 0)
            {
                secureObject = new SecureString();

                foreach (char ch in password)
                {
                    secureObject.AppendChar(ch);
                }

                success = true;
            }
            else
            {
                secureObject = null;
            }
            return success;
        }


        #region data

        /// <summary>
        /// These are protected fields rather than properties because subclasses fill them directly
        /// as out arguments of MakeSecureObject.
        /// </summary>
        protected SecureString secureOldPassword_;
        protected SecureString secureNewPassword_;

        private bool disposed_;

        #endregion

        /// <summary>
        /// Returns whether every field the subclass needs was captured; Prompt stores the result in
        /// HasValidData.
        /// </summary>
        protected abstract bool CreateSecureData(SecurePasswordForm prompt);

        #region construction, disposal 

        /// <summary>
        /// Being private, this constructor keeps instances from being created without an operation.
        /// </summary>
        private SecureDataProvider() { }
        
        public SecureDataProvider(Authentication.Operation operation)
        {
            this.Operation = operation;
        }

        #endregion

        #region public properties and methods

        public Authentication.Operation Operation { get; private set; }

        public bool HasValidData { get; protected set; }

        /// <summary>
        /// Returns a new copy so that the caller can dispose it without affecting the stored value;
        /// it returns null when nothing has been captured.
        /// </summary>
        public SecureString SecureOldPassword
        {
            get { return (secureOldPassword_ != null ) ? secureOldPassword_.Copy() : null; }
        }

        public SecureString SecureNewPassword
        {
            get { return (secureNewPassword_ != null) ? secureNewPassword_.Copy() : null; }
        }

        /// <summary>
        /// If the number of attempts exceeds 1, then true (for the purposes of showing error prompt).
        /// </summary>
        /// <param name="previousAttempts"></param>
        public void Init(int previousAttempts)
        {
            logger_.DebugFormat("Initializing {0} for {1} with previous attempts={2:D}.", GetType().ToString(),
                                                                                           Operation.ToString(),
                                                                                           previousAttempts);
            // Any count above zero makes Prompt show the warning on the form.
            PreviousAttempts = previousAttempts;
            // Clearing this forces the next Prompt to show the form again, even if earlier data
            // was valid.
            HasValidData = false;

            // Only drops the references; it does not dispose any strings that are still held.
            InitSecureData();
        }

        /// <summary>
        /// True if we get valid form data.  Secure data can be retrieved with SecureData property.
        /// </summary>
        /// <returns></returns>
        public bool Prompt()
        {
            // Once valid data is held, repeated calls return true without showing the form again.
            if (HasValidData)
            {
                return true;
            }

            // Entries from an earlier attempt are disposed first so that a failed attempt's data
            // does not remain alongside the new input.
            DisposeSecureData();

            logger_.DebugFormat("{0} is prompting for {1}.", GetType().ToString(), Operation.ToString());

            using (SecurePasswordForm prompt = SecurePasswordForm.CreateSecurePasswordPromptForm(Operation))
            {
                if (PreviousAttempts > 0)
                {
                    prompt.MakeWarningVisible();
                }

                // Only OK leads to CreateSecureData; any other result leaves HasValidData false.
                DialogResult dlgResult = prompt.ShowDialog(SecurePasswordForm.OwnerWindow);

                if (dlgResult == DialogResult.OK)
                {
                    HasValidData = CreateSecureData(prompt);
                }
            }

            return HasValidData;
        }

        #endregion

        #region properties


        private int PreviousAttempts { get; set; }

        #endregion

        #region private methods

        private void InitSecureData()
        {
            secureOldPassword_ = null;
            secureNewPassword_ = null;
        }

        private void DisposeSecureData()
        {
            DisposeOldPassword(); 
            DisposeNewPassword();
        }

        private void DisposeOldPassword()
        {
            if (secureOldPassword_ != null)
            {
                secureOldPassword_.Dispose();
                secureOldPassword_ = null;
            }
        }

        private void DisposeNewPassword()
        {
            if (secureNewPassword_ != null)
            {
                secureNewPassword_.Dispose();
                secureNewPassword_ = null;
            }
        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// disposed_ is set only when disposing is true, and the public Dispose always passes true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed_)
            {
                if (disposing)
                {
                    DisposeSecureData();
                    disposed_ = true;
                }
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Logger helpers

        /// <summary>
        /// A static initializer runs in the static constructor of SecureDataProvider, so the
        /// subclasses share this logger under the base type's name.
        /// </summary>
        protected static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }

    /// <summary>
    /// Handles "Access" and "Clear" prompts.
    /// </summary>
    public sealed class ChallengeKeySecurePasswordProvider : SecureDataProvider
    {
        public ChallengeKeySecurePasswordProvider(Authentication.Operation operation) : base(operation) { }

        #region dialogPrompter implementation

        protected override bool CreateSecureData(SecurePasswordForm prompt)
        {
            bool success = false;

            // Only the challenge field is filled; secureNewPassword_ stays null.
            if (prompt.HasValidChallengePassword)
            {
                success = MakeSecureObject(prompt.ValidChallengePassword, out secureOldPassword_);
            }

            return success;
        }

        #endregion
    }

    /// <summary>
    /// Handles "Set" and "Change" prompts.
    /// </summary>
    public sealed class ChangeKeySecurePasswordProvider : SecureDataProvider
    {
        public ChangeKeySecurePasswordProvider(Authentication.Operation operation) : base(operation) { }

        #region dialogPrompter implementation

        protected override bool CreateSecureData(SecurePasswordForm prompt)
        {
            bool success = false;

            // Only the new password field is filled; secureOldPassword_ stays null.
            if (prompt.HasValidChangePassword)
            {
                success = MakeSecureObject(prompt.ValidChangePassword, out secureNewPassword_);
            }

            return success;
        }

        #endregion
    }

    /// <summary>
    /// Takes the combined input.
    /// </summary>
    public sealed class ChallengeAndChangeKeySecurePasswordProvider : SecureDataProvider
    {
        public ChallengeAndChangeKeySecurePasswordProvider(Authentication.Operation operation) : base(operation) { }

        #region dialogPrompter implementation

        protected override bool CreateSecureData(SecurePasswordForm prompt)
        {
            bool success1 = false;
            bool success2 = false;

            if (prompt.HasValidChallengePassword)
            {
                // Both fields are attempted independently, so a valid challenge entry is stored
                // even when the change entry is missing.
                success1 = MakeSecureObject(prompt.ValidChallengePassword, out secureOldPassword_);
            }

            if (prompt.HasValidChangePassword)
            {
                success2 = MakeSecureObject(prompt.ValidChangePassword, out secureNewPassword_);
            }

            // True only when both were captured. For example, a valid challenge with no change
            // password gives true and false here, so the result is false.
            return (success1 ? success2 : false);
        }

        #endregion
    }
}
