/*
 * Turns a function block type id and an SMF fault code into readable fault text. A static
 * constructor fills a dictionary once, mapping each type id to a list of localized messages
 * indexed by bit position. The public method looks up the list, and the private overload builds
 * the text from the bits set in the code. Unknown type ids are logged at debug level and raise an
 * exception, and the logger is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using TORLELIX.Logger;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Provides fault message conversion for safety Mat/Relay and fault code.
    /// </summary>
    public static class SMFFaultMatrix
    {
        #region Fields

        /// <summary>
        /// Loop bound for the message builder: bits 0 to 3 are checked, so higher bits of a fault
        /// code are ignored.
        /// </summary>
        public static readonly byte SMFFaultBitsMaxCount = 4; // SMF fault code has 4 bits currently.
        private static BELMEMEXLogger logger_;

        // The key is the device type Id which defined in FunctionBlockType enumeration.
        // The message list has up to 4 elements:
        // The first element is the message of the faultCode: bit0 is 1.
        // The second element is the message of the faultCode: bit0 is 0, and bit1 is 1.
        // The third element is the message of the faultCode: bits0/1 are 0, and bit2 is 1.
        // The forth element is the message of the faultCode: bits0/1/2 are 0, and bit3 is 1.
        private static Dictionary<byte, List<string>> smfFaultsMatrix_;

        #endregion

        #region Constructor

        static SMFFaultMatrix()
        {
            smfFaultsMatrix_ = new Dictionary<byte, List<string>>();
            // Runs once before first use of the class; since Dictionary.Add throws on a repeated
            // key, any overlap between the type ids added below would make the class fail to
            // initialize.
            InitializeSMFFaultsMatrix();
        }

        #endregion

        #region Propertity

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static BELMEMEXLogger Logger
        {
            get
            {
                // Created lazily on first access and cached in logger_, named after this class via
                // reflection.
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        private static Dictionary<byte, List<string>> SmfFaultsMatrix => smfFaultsMatrix_;

        #endregion

        #region Public methods

        public static string GetSMFFaultMessage(byte fbTypeId, byte faultCode, string msgPrefix)
        {
            var ret = string.Empty;
            // An id with no entry throws rather than returning empty text, so callers must pass
            // only ids registered below; a registered id whose code has no matching set bits
            // returns an empty string.
            if (SmfFaultsMatrix.ContainsKey(fbTypeId))
            {
                var faultList = SmfFaultsMatrix[fbTypeId];
                ret = GetSMFFaultMessage(faultList, faultCode, msgPrefix);
            }
            else
            {
                var error = string.Format(CultureInfo.CurrentCulture, "There isn't SMF fault defined for type '{0}'", fbTypeId);
                Logger.Debug(error);
                throw new Exception(error);
            }

            return ret;
        }

        #endregion

        #region Private methods

        private static void InitializeSMFFaultsMatrix()
        {
            // Safety Mat
            var faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF1ChannelFaultBit0FaultMsg);
            SmfFaultsMatrix.Add(FbType.Mat, faultList);

            // Safety Relay
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChannelsFaultBit0FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChannelsFaultBit1FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChannelsFaultBit2FaultMsg);
            SmfFaultsMatrix.Add(FbType.Relay, faultList);
            // Relay and SLERelayOutput share one list instance, so they always report the same
            // messages.
            SmfFaultsMatrix.Add(FbType.SLERelayOutput, faultList);

            // Two hand control
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChannelsFaultBit0FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChannelsFaultBit1FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.TwoHandFaultBit3FaultMsg);
            SmfFaultsMatrix.Add(FbType.TwoHand, faultList);

            // Safety Test Source
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF3ChannelsFaultBit0FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMF3ChannelsFaultBit1FaultMsg);
            SmfFaultsMatrix.Add(FbType.TestSources, faultList);

            // Auto Restart
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMFResetFaultBit0FaultMsg);
            SmfFaultsMatrix.Add(FbType.PauseList, faultList);

            // Single Channel Override
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF1ChanOverrideFaultBit0FaultMsg);
            // The empty entry keeps the override message at index 2, matching bit 2; a set bit 1
            // appends only the prefix for these types.
            faultList.Add(string.Empty);
            faultList.Add(SafetyLogicEditorVMRes.SMFOverrideFaultBit2FaultMsg);
            SmfFaultsMatrix.Add(FbType.SingleChanOverride, faultList);

            // Dual Channel Override
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMF2ChansOverrideFaultBit0FaultMsg);
            faultList.Add(string.Empty);
            faultList.Add(SafetyLogicEditorVMRes.SMFOverrideFaultBit2FaultMsg);
            SmfFaultsMatrix.Add(FbType.DualChanOverride, faultList);

            //Restart FB
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMFRestartFaultBit0FaultMsg);
            SmfFaultsMatrix.Add(FbType.Restart, faultList);

            // Muting
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteFaultBit0FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteFaultBit1FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteFaultBit2FaultMsg);
            // Every byte value from Simultaneous through TableBasedMuting, inclusive, is
            // registered with the same muting list.
            for (byte i = FbType.Simultaneous; i <= FbType.TableBasedMuting; i++)
            {
                SmfFaultsMatrix.Add(i, faultList);
            }

            // Inverse Muting
            for (byte i = FbType.Simultaneous_NC; i <= FbType.TableBasedMuting_NC; i++)
            {
                // The _NC range reuses the muting list built above rather than a new one.
                SmfFaultsMatrix.Add(i, faultList);
            }

            // L-Type Muting
            faultList = new List<string>();
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteLTypeFaultBit0FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteFaultBit1FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteFaultBit2FaultMsg);
            faultList.Add(SafetyLogicEditorVMRes.SMFMuteLTypeFaultBit3FaultMsg);
            // Lightcurtain is the only type here with four entries, so it is the only one whose
            // bit 3 produces text.
            SmfFaultsMatrix.Add(FbType.Lightcurtain, faultList);
        }

        private static string GetSMFFaultMessage(List<string> faultList, byte faultCode, string msgPrefix)
        {
            var msg = new StringBuilder();
            // Mask for the bit at each index: 0x01, 0x02, 0x04, 0x08 in turn.
            byte checkBit = 0x01;
            for (int index = 0; index < SMFFaultBitsMaxCount; index++)
            {
                bool isFaultTypeBitSet = (faultCode & checkBit) != 0;
                // Each set bit is reported on its own, not only the lowest; a set bit beyond the
                // list's length is skipped. E.g. Relay with code 0x05 gives prefix plus the bit 0
                // message, a blank line, then prefix plus the bit 2 message, while 0x08 gives
                // empty text.
                if (isFaultTypeBitSet && faultList.Count > index)
                {
                    var faultMsg = faultList[index];
                    // A blank line separates messages only after something was appended, so the
                    // text never starts with line breaks.
                    if (index > 0 && msg.Length != 0)
                    {
                        msg.AppendLine();
                        msg.AppendLine();
                    }

                    msg.Append(msgPrefix + faultMsg);
                }

                checkBit = (byte)(checkBit << 1);
            }

            return msg.ToString();
        }

        #endregion
    }
}
