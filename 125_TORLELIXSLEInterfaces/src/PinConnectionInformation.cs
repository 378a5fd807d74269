using System;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// This class is used to keep track of the connection function block type and instance id.  
    /// Since the connection source pin doesn't always know the connection destination function block information, it can not ensure any logic in the class but to pass the input device setting back to core dll caller.
    /// </summary>
    public class PinConnectionInformation
    {
        /// <summary>
        /// The two-argument constructor uses this value, so 0 stands for both the first LLA slot
        /// and no index given.
        /// </summary>
        private const byte DefaultIndexValue = 0;

        /// <summary>
        /// Constructs the object.
        /// Note the Index value would be set to 0 as default.
        /// If the parameter that constructor is called indeed has Index value, please use constructor PinConnectionInformation(ConnectedFunctionType dataType, byte instanceID, byte index) rather than this one.
        /// </summary>
        /// <param name="dataType">The connected function type</param>
        /// <param name="instanceID"></param>
        public PinConnectionInformation(ConnectedFunctionType dataType, byte instanceID)
            : this(dataType, instanceID, DefaultIndexValue)
        {
        }

        /// <summary>
        /// Constructs the object.
        /// </summary>
        /// <param name="dataType">The connected function type</param>
        /// <param name="instanceID"></param>
        /// <param name="index">This is used by LLA, since LLA contains more than 1 terminal to store.</param>
        public PinConnectionInformation(ConnectedFunctionType dataType, byte instanceID, byte index)
        {
            // Properties have private setters, so an instance cannot change after it is built.
            PinDataType = dataType;
            InstanceID = instanceID;
            Index = index;
        }

        public ConnectedFunctionType PinDataType
        {
            get; private set;
        }

        public byte InstanceID
        {
            get; private set;
        }

        /// <summary>
        /// This information is the index, this is for LLA. 
        /// With new design of LLA, LLA has multi spaces to store its extra data.
        /// If somebody wants to store any extra data, they must use this index property to know which one they are touching.
        /// This index is from 0.
        /// </summary>
        public byte Index
        {
            get; private set;
        }
    }
}
