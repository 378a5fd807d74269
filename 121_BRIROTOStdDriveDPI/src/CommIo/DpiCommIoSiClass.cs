/*
 * Overrides CloneWithoutData so that cloning this DpiCommIoClass subtype yields a new, data-free
 * instance of the same subtype instead of the base type.
 */
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel.EventArgParams;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal partial class DpiCommIoSiClass : DpiCommIoClass, IDpiCommIoSiClass
    {
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiCommIoSiClass();
        }
    }
}
