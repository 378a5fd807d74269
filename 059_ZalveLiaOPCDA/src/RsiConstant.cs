namespace ZalveLia.OPC.DA
{
    #region -- struct

    /// <summary>
    /// A structure defining common parameters for RS232 port.
    /// </summary>
    public struct netParamRSI
    {
        public char[] portName;
        public string port;
        public uint baudrate; // baud rate or physical socket
        public char parity; // None Even... ou Physical socket
        public ushort stopbit; // SB1 or nothing
        public bool flowcontrol; // flow control options

        /// <summary>
        /// A struct needs every field assigned in its constructor; thePortSize sets the port name
        /// buffer length.
        /// </summary>
        public netParamRSI(int thePortSize)
        {
            portName = new char[thePortSize];
            port = "";
            baudrate = 0;
            stopbit = 0;
            // A space stands for no parity chosen yet.
            parity = ' ';
            flowcontrol = false;
        }
    }

    #region -- Message Receive --

    struct Str_rdcc
    {
        public char[] tgtname; /* target name : only available if charge flag off */
        public uint rdcc; /* start address */
        public uint crc_rdcc; /* crc done on debug informations */
        public uint crc_module; /* crc done on ZalveLia customer modules */
        public uint id; /* identification for dictionnary association */
        public uint size; /* new size of resource delta data part (only available if charge flag off) */
        public uint datasize; /* for debug : number of bytes without the RDCC */
        // * for customer : number of documented debug variables */
        public uint offset_to_res_name; /* debug : offset from RDCC address to the resource name */
        // * customer : not relevant */
        public uint offset_to_mod_name; /* debug : offset from RDCC address to the module name */
        // * customer : not relevant */
        public uint offset_to_data; /* debug : offset from RDCC address to the modules data */
        // * customer : not relevant */
        public uint date; /* date : number of hours, minute, seconde and day, month, in an unsigned long */
        public uint vers; /* version : number of update in the same hour ! */

        /// <summary>
        /// Every field is assigned as required for a struct constructor; the target name buffer
        /// length comes from the argument.
        /// </summary>
        public Str_rdcc(int tgtnameSize)
        {
            tgtname = new char[tgtnameSize];
            rdcc = 0;
            crc_rdcc = 0;
            crc_module = 0;
            id = 0;
            size = 0;
            datasize = 0;
            offset_to_res_name = 0;
            offset_to_mod_name = 0;
            offset_to_data = 0;
            date = 0;
            vers = 0;
        }
    }
    #endregion

    #endregion -- struct
}
