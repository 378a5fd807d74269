/*
 * An immutable pair of network descriptor options and a data size, set once at construction and
 * exposed through read-only public properties.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Messages;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router
{
    public class RouterTranslatorToken
    {
        public DpiNetworkDescriptorOptions DescriptorOptions
        {
            get;
            private set;
        }
        
        public byte DataSize
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Both values are stored as given, without checks.
        /// </summary>
        public RouterTranslatorToken(DpiNetworkDescriptorOptions options, byte dataSize)
        {
            this.DescriptorOptions = options;
            this.DataSize = dataSize;
        }
    }
}
