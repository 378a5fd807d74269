/*
 * Builds the communication-IO description for a drive whose datalinks are switched on in pairs.
 * ParseLoadNode reads XML children into network-enable values, a reference-adjust parameter and a
 * peer-IO object. It registers each enable value's parameter with a DirectUpdate, and
 * m_parToDatalink routes present-value changes back into the matching enable value by parameter
 * number. GetFromControllerTags and GetToControllerTags then lay out the CIP tag list for each
 * direction: a pad, a 16-bit command or status word, a reference or feedback value sized by the
 * host, and one tag per enabled datalink. Both tag methods read the LastRead values of IoConfig
 * and of ToDriveMs or ToNetworkMs, so ParseLoadNode must have run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel.EventArgParams;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiCommIoTorrozaClass : DpiCommIoClass, IDpiCommIoTorrozaClass
    {
        #region Parse From XML
        /// <summary>
        /// Base parsing runs first. Children with unlisted names are ignored. A repeated name
        /// replaces the property, but both enable values stay in the update item list.
        /// </summary>
        protected override void ParseLoadNode(XmlNode loadNode)
        {
            base.ParseLoadNode(loadNode);

            // The update reports present values, which m_update_Update forwards as unsigned
            // integers.
            m_update.CallbackData = CallbackData.PresentValue;
            m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_update_Update);

            //Parse the communication objects.
            foreach (XmlNode childNode in loadNode)
            {
                switch (childNode.Name)
                {
                    case "DpiIOConfig":
                        IoConfig = CreateNetworkEnable(childNode);
                        break;

                    case "DpiIOActual":
                        IoActual = CreateNetworkEnable(childNode);
                        break;

                    case "MSInput":
                        ToDriveMs = CreateNetworkEnable(childNode);
                        break;

                    case "MSOutput":
                        ToNetworkMs = CreateNetworkEnable(childNode);
                        break;

                    case "ReferenceAdjust":
                        ToDriveReferenceAdjust = CreateParInst(childNode);
                        break;

                    case "PeerIo":
                        PeerIo = new DpiTorrozaPeerIo(this, childNode);
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the enable value that owns the changed parameter by its parameter number and
        /// pushes the new raw value and its timestamp into it. Sources that are not
        /// IDpiBasicParameterValue, or whose number is not registered, are ignored.
        /// </summary>
        private void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            IDpiBasicParameterValue parValue = e.Value.DataSource as IDpiBasicParameterValue;
            IUpdatable datalink;
            if (parValue.IsNotNull() && m_parToDatalink.TryGetValue(parValue.Owner.Number, out datalink))
            {
                // The event data is cast to KindredData<DpiParameterData>; GetUIntToWrite supplies
                // the integer form handed to the enable value.
                datalink.UpdateValue(((KindredData<DpiParameterData>)e.Value.Data).Value_Data.GetUIntToWrite(), e.Value.Data.UtcTimeStamp);
            }
        }

        /// <summary>
        /// The element's inner text is parsed by Math2.TryParseInteger as a parameter number and
        /// looked up in the drive's parameter list. Text that cannot be parsed, or a number with no
        /// parameter, throws "Bad # in XML". For example, text parsing to 5 returns parameter 5
        /// only if that parameter exists.
        /// </summary>
        private IDpiParameterInstance CreateParInst(XmlNode item)
        {
            ushort parNum;
            IDpiParameterInstance par;
            if ((Math2.TryParseInteger(item.InnerText, out parNum) == false) ||      //Parse the parameter #
                (Parameters.Parameters.TryGetValue(parNum, out par) == false))       //Connect it to the parameter
            {
                throw new Exception("Bad # in XML");
            }
            return par;
        }

        /// <summary>
        /// The parameter must be an enum instance, or the cast throws. The value is keyed by its
        /// parameter number, so a later element for the same number replaces the earlier entry.
        /// Adding its InternalValue to m_update is what makes changes arrive through
        /// m_update_Update.
        /// </summary>
        private IDpiTorrozaNetworkEnableValue CreateNetworkEnable(XmlNode item)
        {
            DpiTorrozaNetworkEnableValue ret = new DpiTorrozaNetworkEnableValue(this, (IDpiParameterInstanceEnum)CreateParInst(item));
            m_parToDatalink[ret.Parameter.Number] = (IUpdatable)ret;
            m_update.Items.Add(ret.Parameter.InternalValue);
            return ret;
        }
        #endregion

        /// <summary>
        /// Describes the controller-to-drive data in order: pad (UINT), logic command (WORD), speed
        /// reference (UINT for 8-bit reference size, otherwise UDINT), then the enabled to-drive
        /// datalinks.
        /// </summary>
        public override IList<DpiCommIoTag> GetFromControllerTags()
        {
            IDpiHostIoClass host = Host;
            List<DpiCommIoTag> retVal = new List<DpiCommIoTag>();

            //Pad
            retVal.Add(new DpiCommIoTag(Resources.Pad, true, 
                CipDataType.UINT, null
                ));

            //Logic command
            List<string> commandEnum = GetEnumText(host.DriveLogicResult, 16);
            // The command enum names are capped at 16 to match a WORD. The list is null when the
            // host has no DriveLogicResult parameter.
            retVal.Add(new DpiCommIoTag(Resources.Command, false,  
                CipDataType.WORD, commandEnum
                ));

            //Speed reference
            retVal.Add(new DpiCommIoTag(Resources.Reference, false,  
                host.TorrozaReferenceFeedbackSize == DpiTorrozaIoSize._8_Bit ? CipDataType.UINT : CipDataType.UDINT, null
                ));

            //Add datalinks.
            DpiTorrozaIoEnable baseIoBits = IoConfig.LastRead.Value_Data;
            // IoConfig gives the base enable bits; ToDriveMs chooses, per pair, between a typed
            // control datalink and a pad.
            DpiTorrozaIoEnable msIoBits = ToDriveMs.LastRead.Value_Data;
            for (int torrozaInd = 0; torrozaInd < 8; torrozaInd++)
            {
                int bitInd = ((torrozaInd + 2) / 2);   //torrozaInd = {0, 1}: bitInd = 1; {2, 3}: bitInd = 2; {4, 5}: bitInd = 3; {6, 7}: bitInd = 4
                int bitMask = 1 << bitInd;
                // Bit 0 is never tested. Example: baseIoBits 0x06 and msIoBits 0x02 give control
                // datalinks for indices 0 and 1 and pads for 2 and 3. Indices 4–7 get no tag at
                // all, so the list length depends on the enable bits.
                if (((int)baseIoBits & bitMask) != 0)        //If the base IO is enabled,
                {
                    if (((int)msIoBits & bitMask) != 0)      //and if it's configured for MS output,
                    {
                        retVal.Add(GetControlDatalink(host, host.ToDriveTorrozaDatalinks[torrozaInd]));   //Add it as a control datalink
                    }
                    else    //Add it as a passive pad
                    {
                        retVal.Add(GetDatalinkPad(host, host.ToDriveTorrozaDatalinks[torrozaInd]));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A pad's width follows only the host datalink size: UINT for 8-bit, otherwise UDINT.
        /// </summary>
        private DpiCommIoTag GetDatalinkPad(IDpiHostIoClass host, IDpiTorrozaDatalinkValue datalink)
        {
            CipDataType cipType = host.TorrozaDatalinkSize == DpiTorrozaIoSize._8_Bit ? CipDataType.UINT : CipDataType.UDINT;
            return new DpiCommIoTag(Resources.Pad, true, cipType, null);
        }

        /// <summary>
        /// Returns null when the parameter is null, including a failed "as" cast in the caller.
        /// Otherwise it takes names in EnumList enumeration order up to maxCount. For example, 20
        /// entries with maxCount 16 yield the first 16, and an empty EnumList yields an empty list,
        /// not null.
        /// </summary>
        private List<string> GetEnumText(IDpiParameterInstanceBit param, int maxCount)
        {
            if (param.IsNull())
            {
                return null;
            }

            List<string> enumNames = new List<string>();
            int cnt = 0;
            foreach (KeyValuePair<byte, string> curEnum in param.EnumList)
            {
                enumNames.Add(curEnum.Value);
                cnt++;
                if (cnt >= maxCount)   //Max size for config ties.
                {
                    break;      //Just stop the foreach loop
                }
            }
            return enumNames;
        }

        /// <summary>
        /// Starts from the datalink-size default type, then refines it from the parameter the
        /// datalink currently maps to, taken from its LastRead. If that parameter cannot be
        /// resolved, the default type is kept with no enum names. The tag is always named by the
        /// mapping's TextEditDisplay.
        /// </summary>
        private DpiCommIoTag GetControlDatalink(IDpiHostIoClass host, IDpiTorrozaDatalinkValue datalink)
        {
            List<string> enumNames = null;
            CipDataType cipType = host.TorrozaDatalinkSize == DpiTorrozaIoSize._8_Bit ? CipDataType.UINT : CipDataType.UDINT;
            DatalinkValueInfo mappedPar = datalink.LastRead.Value_Data;
            IDpiBasicParameterItem checkPar = datalink.GetParameter(mappedPar.Value);
            if (checkPar.IsNotNull())
            {
                // With 8-bit datalinks only Int16 parameters change the type, to INT or UINT.
                // Every other parameter type keeps the UINT default.
                if (host.TorrozaDatalinkSize == DpiTorrozaIoSize._8_Bit)
                {
                    if (checkPar.Descriptor.ParameterType() == DpiParameterType.Int16)
                    {
                        if (checkPar.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))    //If it's signed
                        {
                            cipType = CipDataType.INT;
                        }
                        else
                        {
                            cipType = CipDataType.UINT;
                        }
                    }
                }
                else if (checkPar.Descriptor.ParameterType() == DpiParameterType.Single)
                {
                    cipType = CipDataType.REAL;
                }
                else if (checkPar.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))    //If it's signed
                {
                    cipType = CipDataType.DINT;
                }
                else
                {
                    cipType = CipDataType.UDINT;
                }

                // Bit names are looked up only for integer types. A REAL tag keeps enumNames null.
                if (cipType != CipDataType.REAL)
                {
                    // The name limit matches the tag width: 16 for INT/UINT and 32 for DINT/UDINT.
                    int bitCount = 16;
                    if ((cipType == CipDataType.DINT) || (cipType == CipDataType.UDINT))
                    {
                        bitCount = 32;
                    }

                    // A parameter that is not a bit parameter becomes null here, so GetEnumText
                    // returns null.
                    enumNames = GetEnumText(checkPar as IDpiParameterInstanceBit, bitCount);    //Get the enumerations (if it's a bit parameter
                }
            }

            return new DpiCommIoTag(mappedPar.TextEditDisplay, false, cipType, enumNames);
        }

        /// <summary>
        /// Mirror of GetFromControllerTags for drive-to-controller data: pad, drive status (WORD,
        /// up to 16 names), speed feedback, then the enabled to-network datalinks.
        /// </summary>
        public override IList<DpiCommIoTag> GetToControllerTags()
        {
            IDpiHostIoClass host = Host;
            List<DpiCommIoTag> retVal = new List<DpiCommIoTag>();

            //Pad
            retVal.Add(new DpiCommIoTag(Resources.Pad, true, 
                CipDataType.UINT, null
                ));

            //Drive status
            List<string> statusEnum = GetEnumText(host.DriveStatus, 16);
            retVal.Add(new DpiCommIoTag(Resources.Status, false,  
                CipDataType.WORD, statusEnum
                ));

            //Speed feedback
            retVal.Add(new DpiCommIoTag(Resources.Feedback, false,  
                host.TorrozaReferenceFeedbackSize == DpiTorrozaIoSize._8_Bit ? CipDataType.UINT : CipDataType.UDINT, null
                ));

            //Add datalinks.
            DpiTorrozaIoEnable baseIoBits = IoConfig.LastRead.Value_Data;
            // ToNetworkMs, not ToDriveMs, decides control versus pad in this direction; IoConfig
            // is shared by both directions.
            DpiTorrozaIoEnable msIoBits = ToNetworkMs.LastRead.Value_Data;
            for (int torrozaInd = 0; torrozaInd < 8; torrozaInd++)
            {
                int bitInd = ((torrozaInd + 2) / 2);   //torrozaInd = {0, 1}: bitInd = 1; {2, 3}: bitInd = 2; {4, 5}: bitInd = 3; {6, 7}: bitInd = 4
                int bitMask = 1 << bitInd;
                if (((int)baseIoBits & bitMask) != 0)        //If the base IO is enabled,
                {
                    if (((int)msIoBits & bitMask) != 0)      //and if it's configured for MS output,
                    {
                        retVal.Add(GetControlDatalink(host, host.ToNetworkTorrozaDatalinks[torrozaInd]));   //Add it as a control datalink
                    }
                    else    //Add it as a passive pad
                    {
                        retVal.Add(GetDatalinkPad(host, host.ToNetworkTorrozaDatalinks[torrozaInd]));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The clone has no enable values, no map entries and no update items until ParseLoadNode
        /// runs on it.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiCommIoTorrozaClass();
        }

        #region Properties
        /// <summary>
        /// Base enable bits, read by both tag-building methods.
        /// </summary>
        public IDpiTorrozaNetworkEnableValue IoConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// Set and registered for updates during parsing, but not read by the tag methods here.
        /// </summary>
        public IDpiTorrozaNetworkEnableValue IoActual
        {
            get;
            private set;
        }

        /// <summary>
        /// Its enable bits pick typed to-drive datalinks over pads.
        /// </summary>
        public IDpiTorrozaNetworkEnableValue ToDriveMs
        {
            get;
            private set;
        }

        /// <summary>
        /// Its enable bits pick typed to-network datalinks over pads.
        /// </summary>
        public IDpiTorrozaNetworkEnableValue ToNetworkMs
        {
            get;
            private set;
        }

        /// <summary>
        /// A plain parameter instance; unlike the enable values, it is not added to m_update.
        /// </summary>
        public IDpiParameterInstance ToDriveReferenceAdjust
        {
            get;
            private set;
        }

        public IDpiTorrozaPeerIo PeerIo
        {
            get;
            private set;
        }
        #endregion

        #region Private data
        /// <summary>
        /// Holds the InternalValue of every enable parameter created in CreateNetworkEnable.
        /// </summary>
        DirectUpdate m_update = new DirectUpdate();
        /// <summary>
        /// Parameter number to enable value; one entry per number, and later registrations
        /// overwrite.
        /// </summary>
        Dictionary<ushort, IUpdatable> m_parToDatalink = new Dictionary<ushort, IUpdatable>();
        #endregion
    }
}
