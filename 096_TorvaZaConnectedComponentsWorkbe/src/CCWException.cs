using System;
using System.Runtime.Serialization;
using System.Text;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// This Exception will have message for user as well as message to log
    /// and if required level fo the exception debug/release version
    /// of CCW
    /// </summary>
    [Serializable]
    public class CCWException : System.Exception
    {
        #region Public

        /// <summary>
        /// Represents the type of this exception
        /// </summary>
        public MessageType Type { get; private set; }
        
        /// <summary>
        /// Represents the level of the exception to be shown whether to Release
        /// user or to Debug User.
        /// CCW will decide whether to show the Exception or not based on its level
        /// and current configuration of the product
        /// </summary>
        public ConfigLevel Level { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Every convenience constructor defaults to a Warning shown at Release level, so an
        /// exception built without a type still reaches release users.
        /// </summary>
        public CCWException()
            : this(string.Empty, null, MessageType.Warning, ConfigLevel.Release) { }

        public CCWException(string msg)
            : this(msg, null, MessageType.Warning, ConfigLevel.Release) { }

        public CCWException(string msg, System.Exception inner)
            : this(msg, inner, MessageType.Warning, ConfigLevel.Release) { }

        /// <summary>
        /// This deserialization path sets neither Type nor Level, so both come back as the first
        /// enum member: Error and Release.
        /// </summary>
        protected CCWException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public CCWException(string msg, System.Exception inner, MessageType type, ConfigLevel level)
            : base(msg, inner) { Type = type; Level = level; }
        #endregion

        #region Message

        /// <summary>
        /// Always appends a trailing newline to the base message, e.g. "Failed" becomes "Failed"
        /// plus Environment.NewLine, so callers concatenating messages get one per line.
        /// </summary>
        public override string Message
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(base.Message);
                sb.Append(Environment.NewLine);

                return sb.ToString();
            }
        }
        #endregion

        #region Enum ConfigLevel
        /// <summary>
        /// Release is the first member and therefore the default for an unset Level.
        /// </summary>
        public enum ConfigLevel
        {
            Release,
            Debug
        }
        #endregion
    }

}
