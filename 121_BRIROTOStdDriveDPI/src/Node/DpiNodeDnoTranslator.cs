namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Same reading as the database translator, but ports are never corrected, so each port number
    /// reaches its own record.
    /// </summary>
    public class DpiNodeDnoTranslator : DpiNodeDdbTranslator, IDpiNodeTranslator
    {
        #region DdbTranslator Overrides
        /// <summary>
        /// Protected method to clone an existing translator without cloning the current translated data.
        /// </summary>
        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
            return new DpiNodeDnoTranslator();
        }
        #endregion //DdbTranslator Overrides

        /// <summary>
        /// Overriding this makes GetRealPorts add port 0 and read records by their real numbers.
        /// </summary>
        protected override byte GetCorrectedPort(byte port)
        {
            return port;
        }
    }
}
