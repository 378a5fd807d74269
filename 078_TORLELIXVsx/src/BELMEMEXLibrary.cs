namespace TORLELIX.Vsx
{
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>
    /// The workbench project of a safety relay (the 440C_CR30 project): the catalog adds the relay's node under it.
    /// </summary>
    public class BELMEMEXLibrary : AcfCamProject
    {
        public BELMEMEXLibrary()
            : base("440C_CR30", null)
        {
        }
    }
}
