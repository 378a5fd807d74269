/*
 * Pairs two ushort lists, Parameters and Diagnostics. The constructor stores the caller's list
 * objects as given, so later changes to those lists show through here.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using System.Collections.Generic;

    public class DpiParRefList
    {
        public DpiParRefList(List<ushort> parameters, List<ushort> diagnostics)
        {
            this.Parameters = parameters;
            this.Diagnostics = diagnostics;
        }

        public List<ushort> Parameters { get; private set; }

        public List<ushort> Diagnostics { get; private set; }
    }
}
