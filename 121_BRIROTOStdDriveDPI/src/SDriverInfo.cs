using System;

namespace BRIROTO.StdDrive.DPI
{
    //** This structure holds the information from the Starlights drvinfo.dat files. **//
    //** This is only meant for dlx files, not for the legacy drivers and cannot be used in those instances. **//
    public class SDriverInfo
    {
       public int driverCode; //Driver Code listed in the Comm.dat file
       public int additionalSlots; // Additional slots consumed by this driver
       public int quantityLimit; // The count of installed instances of this driver allowed

       /// <summary>
       /// All three arguments are decimal text; bad text throws FormatException.
       /// </summary>
       public SDriverInfo( string driver, string slots, string quantity)
       {
            driverCode = Int32.Parse( driver);
            additionalSlots = Int32.Parse( slots);
            quantityLimit = Int32.Parse( quantity);
       }
    }
}
