/*
 * Acts as a device-info translator whose behaviour all comes from DsiDeviceInfoDdbTranslator.
 * CloneWithoutData returns a new instance, so clones keep this type.
 */
namespace BRIROTO.StdDrive.DSI {
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DSI.Properties;
    using ElnoVan;

    internal class DsiDeviceInfoDnoTranslator : DsiDeviceInfoDdbTranslator, IDsiDeviceInfoTranslator {
        public DsiDeviceInfoDnoTranslator() : base() {

        }

        protected override Translator CloneWithoutData() {
            return new DsiDeviceInfoDnoTranslator();
        }

    }
}
