/*
 * Declares a translator that reuses every parameter-translation behaviour of
 * DpiParameterDdbTranslator, adding only its own cloning.
 */
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using log4net;
using System.Windows.Forms;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterDnoTranslator : DpiParameterDdbTranslator, IDpiParameterTranslator, IDpiBasicParameterTranslator
    {
        /// <summary>
        /// Returns a new, empty instance of this class, so clones keep this type instead of
        /// becoming the base translator.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiParameterDnoTranslator();
        }

        public DpiParameterDnoTranslator()
        {
        }
    }
}
