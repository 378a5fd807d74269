using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.Comm{
    //------------------------------------------------------------
    //CIP service container for psuedo-structure parameters
    public struct ConnectedMessagingParameters{
        /// <summary>
        /// A reference field, so equality compares the array reference, not its bytes.
        /// </summary>
        public byte[] IOI; //CIP path of the device being sent the message
        public uint PacketSize; //overall message size
        public uint RPI;
        public uint ConnectionTimeout;
        public uint UserToken;
        public OnlineConnStatusCallBack ConnectionStatusDelegate;

        //used to define passed in value is valid.
        public override bool Equals(object obj){
            if(!(obj is ConnectedMessagingParameters))
                return false;
            // ValueType.Equals compares all fields, including the delegate and the IOI reference.
            return base.Equals(obj);
        }

        /// <summary>
        /// Kept consistent with the field-wise Equals.
        /// </summary>
        public override int GetHashCode(){ return base.GetHashCode(); }

        public static bool operator ==(ConnectedMessagingParameters value1, ConnectedMessagingParameters value2){
            return (value1.Equals(value2));
        }

        public static bool operator !=(ConnectedMessagingParameters value1, ConnectedMessagingParameters value2){
            return (!value1.Equals(value2));
        }
    }
}
