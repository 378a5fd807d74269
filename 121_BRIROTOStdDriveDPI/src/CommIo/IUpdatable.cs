/*
 * An internal hook that pushes a raw UInt32 value and its timestamp into an object.
 */
using System;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    interface IUpdatable
    {
        void UpdateValue(UInt32 value, DateTime timestamp);       
    }
}
