/*
 * Lets a holder push a new integer value along with its timestamp.
 */
using System;

namespace BRIROTO.StdDrive.DSI.CommIo
{
    interface IUpdatable
    {
        void UpdateValue(int value, DateTime timestamp);
    } 
} 
