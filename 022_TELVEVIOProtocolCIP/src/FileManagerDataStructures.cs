using System;
using System.Text;


namespace TELVEVIO.Protocol.CIP
{
#if CIPRESPONSE_COPY // a second copy of CIPResponse; the one built is src/CIPResponse.cs (Status starts at -1)
    /// <summary>
    /// Class that hold the implementation Response
    /// The implementation need pass the CIPTransport.SendMessage
    /// the CIPResponse.
    /// 
    /// This class is constructed parsing a CIPkg by the implementation
    /// CIP transport layer.
    /// </summary>
    public class CIPResponse
    {


        /// <summary>
        /// Error for error status. 
        /// If translation of IE E-NET is needed the translation is done by protocol driver.
        /// </summary>
        public long ErrorCode = 0;

        /// <summary>
        /// Additional error code. 0 for success OR a valid value for
        /// CIP_GENERAL_ERROR_CIP_ERROR.
        /// </summary>
        public uint AdditionalStatus = 0;

        /// <summary>
        /// Status byte for success or failure.
        /// ZERO_SUCCESS for full success
        /// A non zero value mean failure.
        /// </summary>
        public int Status
        {
            get;
            set;
        }

        /// <summary>
        /// Response Data. This is the buffer
        /// managed by the implementation.
        /// </summary>
        public byte[] ResponseData
        {
            get;
            set;
        }


        public CIPResponse()
        {
        }
    }

#endif

    /// <summary>
    /// This class is used to manupulate a bytes steam buffer.
    /// Is a class used by the protocol layer to manipulate a data buffer that use Big/little
    /// endian
    /// </summary>
    public class CIPStreamWriter
    {


        /// <summary>
        /// Default capacity
        /// </summary>
        public const int DEFAULT_CAPACITY = 512;

        /// <summary>
        /// Capacity
        /// </summary>
        private int _Capacity;

        /// <summary>
        /// Current position
        /// </summary>
        private int position;

        /// <summary>
        /// A internal buffer
        /// </summary>
        private Byte[] _internalBuffer;


        /// <summary>
        /// The default writer has a 512-byte buffer, little-endian integers and UTF-16 strings. The
        /// buffer never grows, so writing past the capacity throws IndexOutOfRangeException.
        /// </summary>
        public CIPStreamWriter()
        {
            _Capacity = 0;
            position = 0;
            _internalBuffer = null;
            Capacity = DEFAULT_CAPACITY;
            BigEndian = false;
            StringEncoding = CIP_STRING_ENCODING.STRING2;
        }

        /// <summary>
        /// Capacity 0 leaves the buffer null, so the first write throws.
        /// </summary>
        public CIPStreamWriter(int capacity, bool bigEndian)
        {
            if (capacity < 0)
                throw new ArgumentOutOfRangeException();

            Capacity = capacity;
            BigEndian = bigEndian;
            StringEncoding = CIP_STRING_ENCODING.STRING2;
        }

        /// <summary>
        ///  Write a byte
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Current lenght</returns>
        public int Write(byte data)
        {
            _internalBuffer[position++] = data;            
            return position;
        }

        /// <summary>
        /// Add a byte a array
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Current length</returns>
        public int Write(byte[] data)
        {
            // A null array writes nothing and returns -1, not the position.
            if (data == null)
                return -1;

            if (data.Length > 0)
            {
                Buffer.BlockCopy(data, 0, _internalBuffer, position, data.Length);
                position = position + data.Length;
            }
            return position;

        }

        /// <summary>
        /// Write a 16 bits integer
        /// </summary>
        /// <param name="data">Integer</param>
        /// <returns>Current lenght</returns>
        public int Write(ushort data)
        {

            byte[] temp = BitConverter.GetBytes(data);

            if (BigEndian)
            {
                _internalBuffer[position++] = temp[1];
                _internalBuffer[position++] = temp[0];
            }
            else
            {
                _internalBuffer[position++] = temp[0];
                _internalBuffer[position++] = temp[1];
            }
   
               
             return position;
            
        }

        /// <summary>
        /// Write a 32 bits integer
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Current lenght</returns>
        public int Write(uint data)
        {
            byte[] temp = BitConverter.GetBytes(data);
            if (BigEndian)
            {

                _internalBuffer[position++] = temp[3];
                _internalBuffer[position++] = temp[2];
                _internalBuffer[position++] = temp[1];
                _internalBuffer[position++] = temp[0];

            }
            else
            {

                _internalBuffer[position++] = temp[0];
                _internalBuffer[position++] = temp[1];
                _internalBuffer[position++] = temp[2];
                _internalBuffer[position++] = temp[3];


            } 
            return position;
        }
        /// <summary>
        /// Write a 64 bits integer
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Current lenght</returns>
        public int Write(ulong data)
        {

            byte[] temp = BitConverter.GetBytes(data);
            if (BigEndian)
            {

                _internalBuffer[position++] = temp[7];
                _internalBuffer[position++] = temp[6];
                _internalBuffer[position++] = temp[5];
                _internalBuffer[position++] = temp[4];
                _internalBuffer[position++] = temp[3];
                _internalBuffer[position++] = temp[2];
                _internalBuffer[position++] = temp[1];
                _internalBuffer[position++] = temp[0];


            }
            else
            {

                _internalBuffer[position++] = temp[0];
                _internalBuffer[position++] = temp[1];
                _internalBuffer[position++] = temp[2];
                _internalBuffer[position++] = temp[3];
                _internalBuffer[position++] = temp[4];
                _internalBuffer[position++] = temp[5];
                _internalBuffer[position++] = temp[6];
                _internalBuffer[position++] = temp[7];


            } 

            return position;
        }

        /// <summary>
        /// Write a data string
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Always zero</returns>
        public int Write(String data)
        {
            

            // Writes a 16-bit character count, then UTF-16LE bytes, so 2 + 2 × length bytes in
            // total. Example: "AB" becomes 02 00 41 00 42 00. The count is cut to 16 bits, and
            // null throws.
            if (StringEncoding == CIP_STRING_ENCODING.STRING2)
            {
                //encoding of unicode
                Encoding encoding = Encoding.Unicode;

                //Do the job
                byte[] temp = encoding.GetBytes(data);

                //Write the length
                Write((ushort)data.Length);

                Buffer.BlockCopy(temp, 0, _internalBuffer, position,
                    temp.Length);

                position = position + temp.Length;

            }
            else
                throw new NotSupportedException();
                
            // Returns 0, not the position like the other Write overloads.
            return 0;

        }

        /// <summary>
        /// Start a writer in the beginning again
        /// </summary>
        public void Reset()
        {
            // Only the position goes back to 0. The old bytes stay in the buffer until they are
            // overwritten.
            position = 0;
        }



        /// <summary>
        /// Capacity
        /// </summary>
        public int Capacity
        {
            get
            {
                return _Capacity;
            }
            set
            {
                // Capacity only grows. Growing allocates a new empty buffer and drops anything
                // written before.
                if (_Capacity < value)
                {
                    _Capacity = value;
                    _internalBuffer = new Byte[value];

                }
            }
        }

        /// <summary>
        /// Total length written
        /// </summary>
        public int Length
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Write integers in big endian order
        /// </summary>
        public bool BigEndian
        {
            get;
            set;
        }

        /// <summary>
        /// String encoding
        /// </summary>
        public CIP_STRING_ENCODING StringEncoding
        {
            get;
            set;
        }
        /// <summary>
        /// Get the current byte stream buffer.
        /// </summary>
        /// <returns>Bytes written or null if empty</returns>
        public byte[] ToBytes()
        {


            // Returns a copy of the written bytes, or null when nothing was written. SendMessage
            // then receives null as the request data.
            if (Length > 0)
            {
                byte[] temp = new byte[Length];
                Buffer.BlockCopy(_internalBuffer, 0, temp, 0, Length);
                return temp;
            }
            else
                return null;
        }


    }
}
