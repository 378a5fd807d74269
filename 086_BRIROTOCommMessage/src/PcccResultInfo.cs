/*
 * Turns a PCCC status byte and extended status byte into a result object. The base receives
 * success only when the status is zero, and the inherited ErrorMessage always gets a caption plus
 * a text built from both bytes. Text lookup is two-level: status 0xF0 switches on the extended
 * byte, and any pair without an entry is formatted through a grouping resource. HelpTopic and
 * LoggingMessage derive their output from the same two stored bytes on demand.
 */
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message.Properties;
using System.Globalization;

namespace BRIROTO.Comm.Message
{
    public sealed class PcccResultInfo : ResultInfo
    {
        /// <summary>
        /// ExtendedStatus picks its own text and help page only when Status is 0xF0; otherwise it
        /// appears only in the grouping text and the log.
        /// </summary>
        public byte Status { get; private set; }
        public byte ExtendedStatus { get; private set; }

        /// <summary>
        /// There is no success guard here. Status 0x00 yields an empty text, or, if a request is
        /// supplied, a new line followed by the request, because the original-message block below
        /// runs for every status.
        /// </summary>
        private string GetErrorText(PcccMessage originalMessage)
        {
            var errorText = new StringBuilder();

            switch (Status)
            {
                case 0x00: errorText.Append(string.Empty); break;
                case 0x01: errorText.Append(Resources.PcccError_Sts_01); break;
                case 0x02: errorText.Append(Resources.PcccError_Sts_02); break;
                case 0x03: errorText.Append(Resources.PcccError_Sts_03); break;
                case 0x04: errorText.Append(Resources.PcccError_Sts_04); break;
                case 0x05: errorText.Append(Resources.PcccError_Sts_05); break;
                case 0x06: errorText.Append(Resources.PcccError_Sts_06); break;
                case 0x07: errorText.Append(Resources.PcccError_Sts_07); break;
                case 0x08: errorText.Append(Resources.PcccError_Sts_08); break;
                case 0x09: errorText.Append(Resources.PcccError_Sts_09); break;
                case 0x0A: errorText.Append(Resources.PcccError_Sts_0A); break;

                // Statuses with a zero low nibble run from 0x10 to 0xA0 and 0xB0 to 0xD0; gaps
                // such as 0x0B or 0xE0 reach the default grouping text.
                case 0x10: errorText.Append(Resources.PcccError_Sts_10); break;
                case 0x20: errorText.Append(Resources.PcccError_Sts_20); break;
                case 0x30: errorText.Append(Resources.PcccError_Sts_30); break;
                case 0x40: errorText.Append(Resources.PcccError_Sts_40); break;
                case 0x50: errorText.Append(Resources.PcccError_Sts_50); break;
                case 0x60: errorText.Append(Resources.PcccError_Sts_60); break;
                case 0x70: errorText.Append(Resources.PcccError_Sts_70); break;
                case 0x80: errorText.Append(Resources.PcccError_Sts_80); break;
                case 0x90: errorText.Append(Resources.PcccError_Sts_90); break;
                case 0xA0: errorText.Append(Resources.PcccError_Sts_A0); break;

                case 0xA2: errorText.Append(Resources.PcccError_Sts_A2); break;
                case 0xA4: errorText.Append(Resources.PcccError_Sts_A4); break;
                case 0xA5: errorText.Append(Resources.PcccError_Sts_A5); break;
                case 0xA7: errorText.Append(Resources.PcccError_Sts_A7); break;
                case 0xA8: errorText.Append(Resources.PcccError_Sts_A8); break;
                case 0xA9: errorText.Append(Resources.PcccError_Sts_A9); break;

                case 0xB0: errorText.Append(Resources.PcccError_Sts_B0); break;
                case 0xC0: errorText.Append(Resources.PcccError_Sts_C0); break;
                case 0xD0: errorText.Append(Resources.PcccError_Sts_D0); break;

                case 0xF0: // Extended Status
                    // Only extended values 0x01 to 0x1F have their own text; 0x00 and anything
                    // above 0x1F use the grouping text.
                    switch (ExtendedStatus)
                    {
                        case 0x01: errorText.Append(Resources.PcccError_ExtSts0F_01); break;
                        case 0x02: errorText.Append(Resources.PcccError_ExtSts0F_02); break;
                        case 0x03: errorText.Append(Resources.PcccError_ExtSts0F_03); break;
                        case 0x04: errorText.Append(Resources.PcccError_ExtSts0F_04); break;
                        case 0x05: errorText.Append(Resources.PcccError_ExtSts0F_05); break;
                        case 0x06: errorText.Append(Resources.PcccError_ExtSts0F_06); break;
                        case 0x07: errorText.Append(Resources.PcccError_ExtSts0F_07); break;
                        case 0x08: errorText.Append(Resources.PcccError_ExtSts0F_08); break;
                        case 0x09: errorText.Append(Resources.PcccError_ExtSts0F_09); break;
                        case 0x0A: errorText.Append(Resources.PcccError_ExtSts0F_0A); break;

                        case 0x0B: errorText.Append(Resources.PcccError_ExtSts0F_0B); break;
                        case 0x0C: errorText.Append(Resources.PcccError_ExtSts0F_0C); break;
                        case 0x0D: errorText.Append(Resources.PcccError_ExtSts0F_0D); break;
                        case 0x0E: errorText.Append(Resources.PcccError_ExtSts0F_0E); break;
                        case 0x0F: errorText.Append(Resources.PcccError_ExtSts0F_0F); break;

                        case 0x10: errorText.Append(Resources.PcccError_ExtSts0F_10); break;
                        case 0x11: errorText.Append(Resources.PcccError_ExtSts0F_11); break;
                        case 0x12: errorText.Append(Resources.PcccError_ExtSts0F_12); break;
                        case 0x13: errorText.Append(Resources.PcccError_ExtSts0F_13); break;
                        case 0x14: errorText.Append(Resources.PcccError_ExtSts0F_14); break;

                        case 0x15: errorText.Append(Resources.PcccError_ExtSts0F_15); break;
                        case 0x16: errorText.Append(Resources.PcccError_ExtSts0F_16); break;
                        case 0x17: errorText.Append(Resources.PcccError_ExtSts0F_17); break;
                        case 0x18: errorText.Append(Resources.PcccError_ExtSts0F_18); break;
                        case 0x19: errorText.Append(Resources.PcccError_ExtSts0F_19); break;

                        case 0x1A: errorText.Append(Resources.PcccError_ExtSts0F_1A); break;
                        case 0x1B: errorText.Append(Resources.PcccError_ExtSts0F_1B); break;
                        case 0x1C: errorText.Append(Resources.PcccError_ExtSts0F_1C); break;
                        case 0x1D: errorText.Append(Resources.PcccError_ExtSts0F_1D); break;
                        case 0x1E: errorText.Append(Resources.PcccError_ExtSts0F_1E); break;
                        case 0x1F: errorText.Append(Resources.PcccError_ExtSts0F_1F); break;

                        // For example, status 0xF0 with extended status 0x25 is shown through the
                        // grouping text as "0xF0" and "0x25".
                        default: errorText.Append(string.Format(CultureInfo.InvariantCulture, Resources.PcccError_Grouping, "0x" + Status.ToString("X2", CultureInfo.InvariantCulture), "0x" + ExtendedStatus.ToString("X2", CultureInfo.InvariantCulture))); break;
                    }
                    break;

                // Any other status, for example 0x0B with extended 0x00, is shown as "0x0B" and
                // "0x00" through the grouping text.
                default: errorText.Append(string.Format(CultureInfo.InvariantCulture, Resources.PcccError_Grouping, "0x" + Status.ToString("X2", CultureInfo.InvariantCulture), "0x" + ExtendedStatus.ToString("X2", CultureInfo.InvariantCulture))); break;
            }

            // ReferenceEquals tests for null without invoking any == overload on the message type.
            if (!ReferenceEquals(originalMessage, null))
            {
                errorText.AppendLine();
                errorText.AppendFormat(Resources.OriginalMessage, originalMessage);
            }

            return errorText.ToString();
        }

        public override string HelpFileName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Built from the numbers rather than a table, so each failing status gets a page name even
        /// where GetErrorText has no specific text. Status 0x10 gives "STS10.htm", and status 0xF0
        /// with extended 0x1F gives "STSF0EXTSTS1F.htm".
        /// </summary>
        public override string HelpTopic
        {
            get
            {
                if (IsSuccess || IsCanceled) { return string.Empty; }

                if (Status == 0xF0) // Extended status, Status = F0, ExtendedStatus = 1-n
                {
                    return string.Format(CultureInfo.InvariantCulture, "STS{0}EXTSTS{1}.htm", Status.ToString("X2", CultureInfo.InvariantCulture), ExtendedStatus.ToString("X2", CultureInfo.InvariantCulture));
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "STS{0}.htm", Status.ToString("X2", CultureInfo.InvariantCulture));
                }
            }
        }
        /// <summary>
        /// Extended status defaults to zero and, through the next overload, the request to null.
        /// </summary>
        public PcccResultInfo(byte status)
            : this(status, 0x00)
        { }

        public PcccResultInfo(byte status, byte extendedStatus)
            : this(status, extendedStatus, null)
        { }

        /// <summary>
        /// Success depends on the status byte alone; a nonzero extended status with status 0x00
        /// still counts as success.
        /// </summary>
        public PcccResultInfo(byte status, byte extendedStatus, PcccMessage originalMessage)
            : base(status == 0x00)
        {
            // Both bytes must be stored before GetErrorText runs, since it reads them.
            Status = status;
            ExtendedStatus = extendedStatus;

            // Unlike the DPI result, caption and text are set on success as well, and no causes or
            // solutions are added.
            ErrorMessage.Caption = Resources.PcccErrorCaption;
            ErrorMessage.Message = GetErrorText(originalMessage);
        }

        /// <summary>
        /// Failures append both bytes as two-digit hex to the base text, so status 0x10 with
        /// extended 0x00 logs "PCCC Error: 0x10, 0x00".
        /// </summary>
        protected override string LoggingMessage
        {
            get
            {
                if (IsSuccess) { return "PCCC Message Success"; }

                var builder = new StringBuilder(base.LoggingMessage);

                builder.AppendFormat("PCCC Error: 0x{0:X2}, 0x{1:X2}", Status, ExtendedStatus);

                return builder.ToString();
            }
        }
    }
}
