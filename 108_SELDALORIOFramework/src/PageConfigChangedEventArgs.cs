using System;
using System.Text;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// PageConfigChangedEventArgs
    /// </summary>
    public class PageConfigChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ConfigItemName
        /// </summary>
        public string ConfigItemName
        {
            get;
            private set;
        }

        /// <summary>
        /// type of T
        /// </summary>
        public Type DataType
        {
            get;
            private set;
        }


        /// <summary>
        /// byte offset value of configData
        /// 
        /// base on zero-based
        /// </summary>
        public int ByteOffset
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw data of IConfigDataAccessor Value
        /// </summary>
        public object RawData
        {
            get;
            protected set;
        }

        public PageConfigChangedEventArgs(Type type, int byteOffset, object rawData, string name)
        {
            ConfigItemName = name;
            DataType = type;
            ByteOffset = byteOffset;
            RawData = rawData;
        }
    }

    /// <summary>
    /// PageConfigChangedEventArgs
    /// </summary>
    public class PageConfigChangedEventArgs<T> : PageConfigChangedEventArgs where T : struct
    {
       
        /// <summary>
        /// the mask value is based on changedConfigData
        /// </summary>
        public T Mask
        {
            get;
            private set;
        }

        /// <summary>
        /// New value based on mask
        /// </summary>
        public T ConfigData
        {
             get;
             private set;
        }


        /// <summary>
        /// PageConfigChangedEventArgs
        /// </summary>
        /// <param name="byteOffset">a 0-based byte offset</param>
        /// <param name="mask">mask value</param>
        /// <param name="configData">config value</param>
        public PageConfigChangedEventArgs(int byteOffset, T mask, T configData, string name)
            : base(typeof(T), byteOffset, null, name)
        {
            Mask = mask;
            ConfigData = configData;
            
            // convert
            if (DataType == typeof(byte))
            {
                byte[] oneByteData = new byte[1];
                // configData is a T constrained to struct, so it is boxed and the Nullable cast
                // only gets a value when T matches the type just tested.
                if (configData as Nullable<byte> != null)
                    oneByteData[0] = (configData as Nullable<byte>).Value;

                // A byte is always stored as a one-element array.
                RawData = oneByteData;
            }
            else if (DataType == typeof(UInt16))
            {
                // BitConverter uses the machine byte order, which is little-endian on the usual
                // .NET hosts; 0x1234 gives { 0x34, 0x12 }.
                if (configData as Nullable<UInt16> != null)
                    RawData = BitConverter.GetBytes((configData as Nullable<UInt16>).Value);
            }
            else if (DataType == typeof(UInt32))
            {
                if (configData as Nullable<UInt32> != null)
                    RawData = BitConverter.GetBytes(( configData as Nullable<UInt32>).Value);
            }
            else if (DataType == typeof(UInt64))
            {
                // For any T other than byte, UInt16, UInt32 or UInt64, RawData stays null.
                if (configData as Nullable<UInt64> != null)
                    RawData = BitConverter.GetBytes(( configData as Nullable<UInt64>).Value);
            }
        }

 
    }
}
