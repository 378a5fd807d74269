// Plays the Micro800 package's project class, which is not in this code base: the controller's IEC 61131 library
// with the data types the callers add to it. Linked into the tests and examples that open a Micro850 project.
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.Control.Iec61131;

namespace SELDALOR.Vsx
{
    public class Micro800CamLibrary : AcfCamProject, IIsa5Library
    {
        private readonly IAcfCollection<IAcfDataType> dataTypes;

        public Micro800CamLibrary(string name, string moniker) : base(name, moniker)
        {
            dataTypes = new AcfCollection<IAcfDataType>(this);
        }

        public IAcfCollection<IAcfDataType> DataTypes
        {
            get { return dataTypes; }
        }
    }
}
