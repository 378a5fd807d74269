/*
 * Pairs a message text with its MessageType and renders it for output, putting a localized label
 * before the text for some types. The setters overwrite the same private properties that the
 * constructor fills, so ToString always reflects the latest values.
 */
using System;
using SELDALOR.Core.Globalization;
namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    public class OutputMessage
    {
        #region private properties

        private string Text { get; set; }
        private MessageType Type { get; set; }

        #endregion private properties

        #region public methods
        /// <summary>
        /// Neither argument is checked; a null text is stored as given, and ToString then returns
        /// null for unlabeled types.
        /// </summary>
        public OutputMessage(string text, MessageType type)
        {
            Text = text;
            Type = type;
        }

        public override string ToString()
        {
            // Only Error, Information and Warning get a label; MessageType.Text and any unlisted
            // value give the plain text.
            switch (Type)
            {
                case MessageType.Error:
                    return InfoReporterBaseRes.OutPutMsgErrorType + ": " + Text;
                // MessageType.Info has the same value as Information, so it lands here too.
                case MessageType.Information:
                    return InfoReporterBaseRes.OutPutMsgInformationType + ": " + Text;
                // MessageType.WarningMessage equals Warning and gets this label as well.
                case MessageType.Warning:
                    return InfoReporterBaseRes.OutPutMsgWarningType + ": " + Text;
                default:
                    return Text;
            }
        }

        public string GetMessage()
        {
            return Text;
        }

        public void SetMessage(string Message)
        {
            Text = Message;
        }

        public MessageType GetMessageType()
        {
            return Type;
        }

        public void SetMessageType(MessageType type)
        {
            Type = type;
        }
        #endregion public methods
    }

}
