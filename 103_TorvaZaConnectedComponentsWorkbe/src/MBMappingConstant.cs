/*
 * Holds fixed file names: the MbSrvConf configuration XML with its compiled and target variants,
 * the project database, and the debug symbol table suffix.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public class MBMappingConstant
    {
        public const string MbXmlFileName = "MbSrvConf.xml";
        public const string MbXmlCompiledFileName = "MbSrvConf.Compiled.xml";
        public const string ProjectDataBase = "PrjLibrary.mdb";
        public const string SymbolTableSuffix = "_SymbolsDebug.xtc";
        public const string MbTargetXmlFileName = "MbSrvConf_target.xml";
    }
}
