/*
 * Reads selection choices from a device over DPI and declares the selection data-store types,
 * which hold no data of their own. Each public read builds a DpiMessage, sends it through
 * base.SendSynchronous at UserInitiatedIO priority, and decodes the reply. A reply is either a
 * 2-byte count or an 18-byte choice made of 16 text bytes and a 2-byte value. The plain and the
 * international reads come in matching pairs that differ only in class number, 0x1a against 0x2b.
 * In both, attribute 1 holds the count and choice i sits at attribute i + 2. DpiSelections reaches
 * the translator through its Translator property, and its initialization reads nothing.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Selections
{
    #region Translator

    /// <summary>
    /// Responsible for translating data to/from a device.
    /// </summary>
    internal class DpiSelectionsDpiTranslator : DpiCommTranslator, IDpiSelectionsTranslator
    {
        #region Methods.CIP reads

        /// <summary>
        /// The request is sent and its response decoded in one call; the token passed to the
        /// decoder is null.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberOfChoices(byte portNumber, bool virtualPort, UInt32 instance)
        {
            OnlineResponseMessage response = base.SendSynchronous(MessageReadNumberOfChoices(portNumber,
                                                                                             virtualPort,
                                                                                             instance,
                                                                                             MessagePriority.
                                                                                                 UserInitiatedIO));
            return InterpretReadNumberOfChoices(response, null);
        }

        private ResponseMessage<UInt16> InterpretReadNumberOfChoices(OnlineResponseMessage response, object userToken)
        {
            int responseIndex = 0;
            // InterpretBaseDpi is told to expect 2 data bytes and hands back through responseIndex
            // the offset where they start. On failure its result is returned as is, and
            // ResponseData is not assigned here.
            ResponseMessage<UInt16> ret = InterpretBaseDpi<UInt16>(response, null, 2, ref responseIndex);
            if (ret.ResultInfo.IsSuccess)
            {
                // BitConverter uses the host's byte order: on a little-endian machine, bytes 0x05
                // 0x00 give 5.
                ret.ResponseData = BitConverter.ToUInt16(response.ResponseData, responseIndex);
            }
            return ret;
        }

        private DpiMessage MessageReadNumberOfChoices(byte portNumber, bool virtualPort, UInt32 instance,
                                                      MessagePriority priority)
        {
            DpiMessage request = new DpiMessage();
            request.ServiceType = DpiService.Custom;

            request.Path = DpiCommTranslator.MessagePath(portNumber, virtualPort);
            request.ClassNumber = 0x1a;
            // The UInt32 instance is narrowed to its low 16 bits, so
            // DdbSelectionInstances.AccessLevelSelectionInstance, 0x010001, goes out as 0x0001.
            request.InstanceNumber = (UInt16) instance;
            // Attribute 1 holds the count, and choices start at attribute 2, as MessageReadChoice
            // sets.
            request.AttributeNumber = 0x01;

            request.Priority = priority;

            return request;
        }

        public ResponseMessage<SelectionChoice> ReadChoice(byte portNumber, bool virtualPort, UInt32 instance, byte index)
        {
            OnlineResponseMessage response = base.SendSynchronous(MessageReadChoice(portNumber,
                                                                                    virtualPort,
                                                                                    instance,
                                                                                    index,
                                                                                    MessagePriority.
                                                                                        UserInitiatedIO));
            return InterpretReadChoice(response, null);
        }

        private ResponseMessage<SelectionChoice> InterpretReadChoice(OnlineResponseMessage response, object userToken)
        {
            int responseIndex = 0;
            // 18 bytes are expected: 16 bytes of text at responseIndex, then a 2-byte value at
            // responseIndex + 16.
            ResponseMessage<SelectionChoice> ret = InterpretBaseDpi<SelectionChoice>(response,
                                                                                     null,
                                                                                     18 /*16 text + 2 value*/,
                                                                                     ref responseIndex);
            if (ret.ResultInfo.IsSuccess)
            {
                ret.ResponseData = new SelectionChoice();

                // All 16 bytes are decoded and nothing is trimmed, so ChoiceText is whatever those
                // bytes decode to.
                ret.ResponseData.ChoiceText = OtherEncoding.WestEurope.GetString(response.ResponseData, responseIndex,
                                                                                 16);
                // The value follows the text field and is read in host byte order, as in
                // InterpretReadNumberOfChoices.
                ret.ResponseData.ChoiceValue = BitConverter.ToUInt16(response.ResponseData, responseIndex + 16);
            }
            return ret;
        }

        private DpiMessage MessageReadChoice(byte portNumber, bool virtualPort, UInt32 instance, byte index,
                                             MessagePriority priority)
        {
            DpiMessage request = new DpiMessage();
            request.ServiceType = DpiService.Custom;

            request.Path = DpiCommTranslator.MessagePath(portNumber, virtualPort);
            request.ClassNumber = 0x1a;
            request.InstanceNumber = (UInt16) instance;
            // Choice index i maps to attribute i + 2, so index 0 reads attribute 2 and index 3
            // reads attribute 5. The byte cast wraps: index 254 gives attribute 0 and index 255
            // gives attribute 1.
            request.AttributeNumber = (byte) (index + 0x02);

            request.Priority = priority;

            return request;
        }

        /// <summary>
        /// Reads the international choices.
        /// </summary>
        /// <param name="portNumber">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        public ResponseMessage<UInt16> ReadInternationalNumberOfChoices(byte portNumber, bool virtualPort, UInt32 instance)
        {
            // This takes the same request and decode path as ReadNumberOfChoices, but against
            // class 0x2b instead of 0x1a.
            OnlineResponseMessage response = base.SendSynchronous(MessageReadInternationalNumberOfChoices(portNumber,
                                                                                             virtualPort,
                                                                                             instance,
                                                                                             MessagePriority.
                                                                                                 UserInitiatedIO));
            return InterpretReadInternationalNumberOfChoices(response, null);
        }

        private ResponseMessage<UInt16> InterpretReadInternationalNumberOfChoices(OnlineResponseMessage response, object userToken)
        {
            int responseIndex = 0;
            ResponseMessage<UInt16> ret = InterpretBaseDpi<UInt16>(response, null, 2, ref responseIndex);
            if (ret.ResultInfo.IsSuccess)
            {
                ret.ResponseData = BitConverter.ToUInt16(response.ResponseData, responseIndex);
            }
            return ret;
        }

        private DpiMessage MessageReadInternationalNumberOfChoices(byte portNumber, bool virtualPort, UInt32 instance,
                                                      MessagePriority priority)
        {
            DpiMessage request = new DpiMessage();
            request.ServiceType = DpiService.Custom;

            request.Path = DpiCommTranslator.MessagePath(portNumber, virtualPort);
            // Only the class number differs from MessageReadNumberOfChoices; attribute 1 again
            // holds the count.
            request.ClassNumber = 0x2b;
            request.InstanceNumber = (UInt16) instance;
            request.AttributeNumber = 0x01;

            request.Priority = priority;

            return request;
        }

        /// <summary>
        /// Reads the international choice.
        /// </summary>
        /// <param name="portNumber">The port.</param>
        /// <param name="virtualPort">if set to <c>true</c> [virtual port].</param>
        /// <param name="instance">The instance.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public ResponseMessage<SelectionChoice> ReadInternationalChoice(byte portNumber, bool virtualPort, UInt32 instance, byte index)
        {
            OnlineResponseMessage response = base.SendSynchronous(MessageReadInternationalChoice(portNumber,
                                                                                    virtualPort,
                                                                                    instance,
                                                                                    index,
                                                                                    MessagePriority.
                                                                                        UserInitiatedIO));
            return InterpretReadInternationalChoice(response, null);
        }

        private ResponseMessage<SelectionChoice> InterpretReadInternationalChoice(OnlineResponseMessage response, object userToken)
        {
            int responseIndex = 0;
            ResponseMessage<SelectionChoice> ret = InterpretBaseDpi<SelectionChoice>(response,
                                                                                     null,
                                                                                     18 /*16 text + 2 value*/,
                                                                                     ref responseIndex);
            if (ret.ResultInfo.IsSuccess)
            {
                ret.ResponseData = new SelectionChoice();

                // As in ReadChoice, the 16 text bytes are decoded as characters.
                ret.ResponseData.ChoiceText = OtherEncoding.WestEurope.GetString(response.ResponseData, responseIndex,
                                                                                 16);
                // The value starts right after the 16 text bytes and is read in host byte order.
                ret.ResponseData.ChoiceValue = BitConverter.ToUInt16(response.ResponseData, responseIndex + 16);
            }
            return ret;
        }

        private DpiMessage MessageReadInternationalChoice(byte portNumber, bool virtualPort, UInt32 instance, byte index,
                                             MessagePriority priority)
        {
            DpiMessage request = new DpiMessage();
            request.ServiceType = DpiService.Custom;

            request.Path = DpiCommTranslator.MessagePath(portNumber, virtualPort);
            request.ClassNumber = 0x2b;
            request.InstanceNumber = (UInt16) instance;
            // The same index + 2 mapping and byte wrap as MessageReadChoice apply here.
            request.AttributeNumber = (byte) (index + 0x02);

            request.Priority = priority;

            return request;
        }

        #endregion

        /// <summary>
        /// The translator declares no fields, so a new instance is all a clone without data needs.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiSelectionsDpiTranslator();
        }
    }

    #endregion

    #region CacheableObject Implementation

    /// <summary>
    /// Responsible for handling selections for a given device.
    /// </summary>
    internal class DpiSelections : DpiModuleData, IDpiSelections
    {
        #region Constructor

        /// <summary>
        /// This is parsed by new Guid in the constructor, so it must stay in a valid Guid format or
        /// construction throws FormatException.
        /// </summary>
        internal const string IDpiSelectionsGuid = "151C3E84-6E2A-4725-BD9A-CDAA3AA6BECE";

        /// <summary>
        /// Every DpiSelections hands this one fixed identifier to DpiModuleData.
        /// </summary>
        public DpiSelections() : base(new Guid(IDpiSelectionsGuid))
        {
        }

        #endregion

        #region Methods.CacheableObject Implementation

        protected override CacheableObject CloneWithoutData()
        {
            return new DpiSelections();
        }


        #endregion

        #region Methods.specific

        internal IDpiSelectionsTranslator Translator
        {
            // The 'as' cast yields null when the base translator does not implement
            // IDpiSelectionsTranslator, so callers must check the result before use.
            get { return base.Translator as IDpiSelectionsTranslator; }
        }

        #endregion

        /// <summary>
        /// Nothing is read from the device or the load node: the method reports FromNow, marks the
        /// progress task complete and returns success.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, System.Xml.XmlNode loadNode,
                                    ProgressTask progressTask, InitializeFrom canInitializeFrom,
                                    out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.FromNow;
            try
            {

            }
            finally
            {
                // Placed in finally so completion is reported even if the try block throws;
                // progressTask must be non-null.
                progressTask.UpdateCompletion(1.0, "");
            }
            return ResultInfo.GetSuccessResult();
        }
    }

    #endregion

    #region Configuration Implementation

    /// <summary>
    /// Configuration loaded/saved offline.
    /// </summary>
    [Serializable]
    internal class DpiSelectionsConfigData
    {
        #region Constructor

        public DpiSelectionsConfigData()
        {
        }


        #endregion
    }

    /// <summary>
    /// Definition file.  Seldom changed.
    /// </summary>
    internal class DpiSelectionsDefinitionData : ModuleDataStoreFile
    {
        // The selections definition holds no data of its own: nothing to write or read.
        protected override void SaveData(System.Xml.XmlWriter writer)
        {
        }

        protected override void LoadData(XmlReaderEx reader)
        {
        }
    }

    #endregion
}
