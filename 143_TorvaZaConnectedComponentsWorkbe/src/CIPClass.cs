using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// CIP class
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [TypeVersion("1.0")]
    public class CIPClass : CIPObject
    {
        /// <summary>
        /// Array of the various class of the CIP class
        /// </summary>
        private GenericCollectionTypeDescriptor<CIPClass> cipClasses_ = new GenericCollectionTypeDescriptor<CIPClass>();

        #region CIPObject - Common Services
        /// <summary>
        /// Constructor
        /// </summary>
        public CIPClass()
            : base(0x00, 0x00)
        {
            // Every constructor registers the GetClass action, so an instance can always serve a
            // class-attribute read.
            AddActions();
        }

        /// <summary>
        /// Constructor with the class code
        /// </summary>
        /// <param name="classCode">Class code</param>
        public CIPClass(UInt16 classCode)
            : base(classCode, 0x00)
        {
            AddActions();
        }

        /// <summary>
        /// Add the Action reference
        /// </summary>
        private void AddActions()
        {
            // Report All
            if (!ActionDictionary.ContainsKey(SuperTDBConstants.GUID_GetClass))
                ActionDictionary.Add(SuperTDBConstants.GUID_GetClass,
                    (IConfigAction action) => 
                        {
                            // The object PerformGet returns, possibly null after the cast, is
                            // stored in DeviceInfo as the current device object.
                            ICIPConfigObject obj = PerformGet(action) as ICIPConfigObject;
                            DeviceInfo.Instance.SetObject(obj);
                        } );
        }

        /// <summary>
        /// Revision of CIP class
        /// </summary>
        private UInt16 Revision
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum instance that is been populated
        /// </summary>
        private UInt16 MaxInstance
        {
            get;
            set;
        }

        /// <summary>
        /// Actual number of instances that is populated
        /// </summary>
        private UInt16 NumInstances
        {
            get;
            set;
        }

        /// <summary>
        /// Represent object in form of device communication service packet
        /// </summary>
        /// <param name="cmd">CIP command packet</param>
        public override void FromPacket(ICIPServiceCommand cmd, Byte[] data)
        {
            // Verify instance as 0
            if (cmd.Instance() == 0)
            {
                MemoryStream ms = new MemoryStream(data);
                BinaryReader reader = new BinaryReader(ms, System.Text.Encoding.Unicode);

                // Attribute 1 is the revision, sent as a minor byte then a major byte. Attributes
                // 2 and 3 are little-endian UInt16 values. Any other attribute is ignored.
                switch (cmd.Attribute())
                {
                    case 1:
                        MinorVer = reader.ReadByte();
                        MajorVer = reader.ReadByte();
                        break;

                    case 2:
                        MaxInstance = reader.ReadUInt16();
                        break;

                    case 3:
                        NumInstances = reader.ReadUInt16();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the object in to the packet that can be directly be ready for sending to the device
        /// </summary>
        /// <param name="cmd">CIP command packet</param>
        /// <returns>Packet version of the CIP class stream</returns>
        public override Byte[] ToPacket(ICIPServiceCommand cmd)
        {
            // Class attributes are only read here, so no outgoing packet is built.
            return null;
        }

        /// <summary>
        /// Method to return the list of commands for the given action
        /// </summary>
        /// <param name="action">action</param>
        /// <returns>list of ICIPServiceCommand</returns>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            // Any action other than GetClass gives an empty list, never null.
            List<ICIPServiceCommand> commandList = new List<ICIPServiceCommand>();

            if (action == SuperTDBConstants.GUID_GetClass)
            {
                commandList = GetAttributesAll();
            }
            return commandList;
        }
        #endregion

        /// <summary>
        /// Get all the attribute of the given class
        /// </summary>
        /// <returns>List of attributes</returns>
        public List<ICIPServiceCommand> GetAttributesAll()
        {
            // Three single-attribute reads, each sent back to FromPacket. It sorts the replies by
            // attribute number, so their order does not matter.
            List<ICIPServiceCommand> cmds = new List<ICIPServiceCommand>();

            cmds.Add(GetAttributeSingle(0,
                    (ushort)CIPClassAttribute.Revision,
                    new ResponseCallback( FromPacket )));

            cmds.Add(GetAttributeSingle(0,
                    (ushort)CIPClassAttribute.MaxInstance,
                    new ResponseCallback( FromPacket)));

            cmds.Add(GetAttributeSingle(0,
                    (ushort)CIPClassAttribute.NumberOfInstance,
                    new ResponseCallback( FromPacket )));
            return cmds;
        }

        #region Private Method
        /// <summary>
        /// Get unique identifier of the CIP class.
        /// </summary>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_CIPClass;
        }

        /// <summary>
        /// Array of the various class of the CIP class
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GenericCollectionTypeDescriptor<CIPClass> CIPClasses
        {
            get
            {
                return cipClasses_;
            }
        }

        #endregion
    }
}
