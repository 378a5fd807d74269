using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Output message source Error
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Predefined key word for error meessages
        /// </summary>
        Error,

        /// <summary>
        /// Predefined key word for warnings
        /// </summary>
        Warning,

        /// <summary>
        /// Predefined key word for information
        /// </summary>
        Information,

        /// <summary>
        /// Predefined key word for Simple text
        /// </summary>
        Text, Verbose, ZALVELIAMessage,

        /// <summary>
        /// The name the module register (124) reads for information
        /// </summary>
        Info = Information,

        // Named by the controller change (106); no value given: the next free values.
        WarningMessage = Warning,
        Note = 6,
        FeatureLessCompatibilityError = 7,
        FeatureLessCompatibilityInfo = 8,
        Downgraded = 9
    }

    /// <summary>
    /// This interface defines APIs to set errors, warning etc
    /// </summary>
    public interface IMessageReporter
    {

        /// <summary>
        /// This method is used to Report all types of messages like error, warning and information
        /// The implementing class should decide how to show the error
        ///  for ex CCW will show in a seperate MessageLog window each source has tab containing error,
        /// warning and information links
        /// </summary>
        /// <param name="title">Output Window Title or Identification Name</param>
        /// <param name="msgs"> All messages collected</param>

        void Report(string title, IEnumerable<OutputMessage> msgs);


        /// <summary>
        /// This method is used to  Report all types of messages like error, warning and information
        /// The implementing class should decide how to show the error
        /// for ex CCW will show in a seperate MessageLog window each source has tab containing error,
        /// warning and information links
        /// </summary>
        /// <param name="titile">Output Window Title or Identification Name</param>
        /// <param name="msg"> The message </param>
        /// <param name="type">Type of the Message</param> 
        void Report(string titile, string msg, MessageType type);


        /// <summary>
        /// Clears all the messages shown in different tabs
        /// </summary>
        /// <param name="title">Output Window Title or Identification Name</param>
        void ClearWindow(string title);

    }
}
