/*
 * A readable and writable string setting whose CanUse check can be told to ignore offline
 * communication.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	public interface IDsiUserText : IReadableValue<string>, IWritableValue<string>, IConfigValue, ITrendable
	{

        IDsiDpiExtensions Owner
        {
            get;
        }

        bool CanUse(bool ignoreOfflineComm);

	} 
} 
