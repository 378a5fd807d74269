/*
 * Records whether writing is allowed, taken from a ResultInfo's success, and keeps that result for
 * its error text.
 */
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI.NetworkIo;

namespace BRIROTO.StdDrive.DPI.Node
{
    public class DpiWriteEnable
    {
        public bool CanWrite { get; private set; }
        public ResultInfo WriteResult { get; private set; }

        public DpiWriteEnable(ResultInfo result)
        {
            this.WriteResult = result;
            this.CanWrite = result.IsSuccess;
        }

        /// <summary>
        /// Equality and hash use only CanWrite, so two failures with different results compare
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return this.CanWrite.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            DpiWriteEnable data = obj as DpiWriteEnable;

            return (data.IsNotNull() == true) && (data.CanWrite == this.CanWrite);
        }
    }
}
