/*
 * Builds user-facing text from the localized resource strings. It returns plain formatted
 * messages, ResultInfoErrorText values that pair a header with a message, and direct header and
 * title lookups.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    public static class CommonStrings
    {
        /// <summary>
        /// The update value's name is inserted as the first format argument of the resource
        /// pattern.
        /// </summary>
        public static string UnableToRead(string updateValue)
        {
            return string.Format(My.Resources.Resources.UnableToRead, updateValue);
        }
        public static string UnableToWrite(string updateValue)
        {
            return string.Format(My.Resources.Resources.UnableToWrite, updateValue);
        }
        /// <summary>
        /// Two format arguments, in order: the update value's name, then the data.
        /// </summary>
        public static string IdenticalValue(string updateValue, string data)
        {
            return string.Format(My.Resources.Resources.IdenticalValue, updateValue, data);
        }
        public static string WriteLocked(string updateValue)
        {
            return string.Format(My.Resources.Resources.WriteSecurityLocked, updateValue);
        }
        public static string BrokenConnection()
        {
            return My.Resources.Resources.DisconnectedOnline;
        }
        /// <summary>
        /// Unlike the other error builders, this one also supplies two listed causes from
        /// resources, with null for the final argument.
        /// </summary>
        public static ResultInfoErrorText BrokenConnectionError()
        {
            return new ResultInfoErrorText(
                My.Resources.Resources.Header_CommError,
                My.Resources.Resources.DisconnectedOnline,

                new[]
                    {
                        My.Resources.Resources.Disconnected_Cause1,
                        My.Resources.Resources.Disconnected_Cause2
                    }, null);
        }
        public static ResultInfoErrorText OfflineUploadError()
        {
            return new ResultInfoErrorText(
                 My.Resources.Resources.OfflineUpload_Header,
                 My.Resources.Resources.OfflineUpload_Message);
        }
        public static ResultInfoErrorText OfflineDownloadError()
        {
            return new ResultInfoErrorText(
                My.Resources.Resources.OfflineDownload_Header,
                My.Resources.Resources.OfflineDownload_Message);
        }
        /// <summary>
        /// The rejected input text goes into the message, and the header comes from the
        /// invalid-number resource.
        /// </summary>
        public static ResultInfoErrorText NotANumberError(string data)
        {
            return new ResultInfoErrorText(
                My.Resources.Resources.InvalidNumber_Header,
                string.Format(My.Resources.Resources.InvalidNumber_Message, data));
        }
        /// <summary>
        /// Marked obsolete with error set to true, so any use fails to compile; OutOfRangeError is
        /// the replacement.
        /// </summary>
        [Obsolete("", true)]
        public static string OutOfRange(string data)
        {
            return string.Format(My.Resources.Resources.OutOfRange_Message, data);
        }
        /// <summary>
        /// Fills the range message with three arguments in this order: the rejected data, the
        /// minimum, then the maximum.
        /// </summary>
        public static ResultInfoErrorText OutOfRangeError(string data, string min, string max)
        {
            return new ResultInfoErrorText(
                My.Resources.Resources.OutOfRange_Header,
                string.Format(My.Resources.Resources.OutOfRange_Message, data, min, max));
        }
        /// <summary>
        /// Returns the same header text that OutOfRangeError uses.
        /// </summary>
        public static string Header_OutofRange()
        {
            return My.Resources.Resources.OutOfRange_Header;
        }
        public static string Solution_Reconnect()
        {
            return My.Resources.Resources.Solution_Reconnect;
        }
        public static string Header_CommError()
        {
            return My.Resources.Resources.Header_CommError;
        }
        public static string Header_InvalidValue()
        {
            return My.Resources.Resources.Header_InvalidValue;
        }

        /// <summary>
        /// Each access reads the resource again; nothing is cached in this class.
        /// </summary>
        public static string ConnectingTitle
        {
            [DebuggerStepThrough]
            get { return My.Resources.Resources.ConnectingTitle; }
        }
        public static string DownloadingTitle
        {
            [DebuggerStepThrough]
            get { return My.Resources.Resources.DownloadingTitle; }
        }
        public static string UploadingTitle
        {
            [DebuggerStepThrough]
            get { return My.Resources.Resources.UploadingTitle; }
        }
        public static string CreatingDatabaseTitle
        {
            [DebuggerStepThrough]
            get { return My.Resources.Resources.CreatingDatabaseTitle; }
        }
    }
}
