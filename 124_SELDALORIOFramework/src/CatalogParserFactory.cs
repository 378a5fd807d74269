namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Each call returns a new parser instance. Nothing is cached or shared between callers.
    /// </summary>
    public static class CatalogParserFactory
    {
        /// <summary>
        /// Gets the dll module catalog parser.
        /// </summary>
        public static IModuleCatalogParser GetDllModuleCatalogParser()
        {
            return new DLLModuleCatalogParser();
        }

        /// <summary>
        /// Gets the XAML module catalog parser.
        /// </summary>
        public static IModuleCatalogParser GetXAMLModuleCatalogParser()
        {
            return new XAMLModuleCatalogParser();
        }

        /// <summary>
        /// Gets the TDB module catalog parser.
        /// </summary>
        public static IModuleCatalogParser GetTDBModuleCatalogParser()
        {
            return new TDBModuleCatalogParser();
        }
    }
}
