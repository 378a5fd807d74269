/*
 * Carries the built-in serial port settings over to the new controller. Convert takes the
 * serial-port instances in the working configuration that lie outside the universal slot range and
 * hands each one to InternalSerialPortConverter. For every CIP GUID of the feature that the
 * working configuration has at that instance, that method takes the source object with the same
 * GUID and instance. It adjusts the object when the target is a Micro820 and adds it to the
 * destination. The source object itself is added, so adjustments made here also show on it in
 * srcConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class SerialPortConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            // iterate thur instances
            IEnumerable<ushort> arrayList = ControllerChangeHelper.GetWorkingConfiguration().Where(cipObj => cipObj.GetGuid() == SuperTDBConstants.GUID_SerialPort && (cipObj.CIPInstance() < PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN || cipObj.CIPInstance() > PPICDConstants.COMMSChannelID_UNIV_SLOT_MAX)).Select(cipObj => cipObj.CIPInstance());
            foreach (ushort instance in arrayList)
            {
                InternalSerialPortConverter(feature, instance, srcConfig, destConfig);
            }
            return outputMsgs;
        }

        protected void InternalSerialPortConverter(ControllerFeature feature, ushort instance, ControllerConfiguration srcConfig, ControllerConfiguration destConfig)
        {
            bool isMLX = instance < PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN || instance > PPICDConstants.COMMSChannelID_UNIV_SLOT_MAX;
            foreach (Guid cipGuid in feature.CIPGuids)
            {
                // A GUID the working configuration has no object for at this instance is skipped,
                // even when the source holds one.
                if (ControllerChangeHelper.GetWorkingConfigObject(cipGuid, instance) != null)
                {
                    // Get the config object based on instance matching as well as guid.
                    List<ICIPConfigObject> cipObjectList = srcConfig.CIPObjects;
                    ICIPConfigObject src = cipObjectList.FirstOrDefault(item => item.GetGuid() == cipGuid && item.CIPInstance() == instance);
                    if (src != null)
                    {
                        string newCatalogID = ControllerChangeHelper.GetControllerCatalogID();
                        string oldCatalogID = srcConfig.TDBInfo.CustomFields.CatalogID;
                        // The adjustments apply only when the new controller is a Micro820 and the
                        // port lies outside the universal slot range. In all other cases the
                        // source object is added unchanged.
                        if (SuperTDB.IsMicro820Controller(newCatalogID))
                        {
                            //Micro820 CCW version will introduce an MICRO SERIAL PORT (IN POTR). Modbus format
                            if (isMLX)
                            {
                                if (src.GetGuid() == SuperTDBConstants.GUID_Modbus)
                                {
                                    ModbusSerialLinkObject mSerialObj = src as ModbusSerialLinkObject;
                                    if (mSerialObj != null)
                                    {
                                        // For the Modbus object, InternalRJ45 media is switched to
                                        // MMI. Other media values are left as they are.
                                        if (mSerialObj.Characteristics.Media == ModbusSerialLinkObject.eMedia.InternalRJ45)
                                        {
                                            mSerialObj.Characteristics.Media = ModbusSerialLinkObject.eMedia.MMI;
                                        }

                                        // The warning is raised only when the controller changes
                                        // to a Micro820 from a model that is not a Micro820. A
                                        // change from one Micro820 to another stays silent.
                                        if (!SuperTDB.IsMicro820Controller(oldCatalogID))
                                        {
                                            outputMsgs.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeMicro820SerialPortModbusWarningMessage, MessageType.Warning));
                                        }
                                    }
                                }

                                if (src.GetGuid() == SuperTDBConstants.GUID_SerialPort)
                                {
                                    SerialPortObject sSerialObj = src as SerialPortObject;
                                    if (sSerialObj != null)
                                    {
                                        // For the serial port object, the Modbus_RTU driver forces
                                        // no handshaking. Other drivers keep their control line.
                                        if (sSerialObj.ComDriver == SerialPortObject.eComDriver.Modbus_RTU)
                                        {
                                            sSerialObj.ControlLine = SerialPortObject.eControlLine.no_handshake;
                                        }

                                        if (!SuperTDB.IsMicro820Controller(oldCatalogID))
                                        {
                                            outputMsgs.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeMicro820SerialPortASCIIWarningMessage, MessageType.Warning));
                                        }
                                    }
                                }
                            }
                        }

                        // Reached for every matched source object, whether or not it was adjusted.
                        destConfig.CIPObjects.Add(src);
                    }
                }
            }
        }
    }
}
