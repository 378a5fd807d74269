namespace BRIROTO.DataModel
{
    /// <summary>
    /// This is passed into the callback function for DirectUpdate.Update
    /// </summary>
    public class DirectUpdateInfo
    {
        /// <summary>
        /// This is populated with the value that has changed and will trigger
        /// the callback
        /// </summary>
        public BRIROTO.BasicObjects.KindredData Data { get; private set; }
        /// <summary>
        /// The source that actually changed and triggered the callback
        /// </summary>
        public BRIROTO.BasicObjects.IChangingValue DataSource { get; private set; }

        /// <summary>
        /// Both values are stored as given. No null check is made.
        /// </summary>
        public DirectUpdateInfo(BRIROTO.BasicObjects.KindredData data, BRIROTO.BasicObjects.IChangingValue dataSource)
        {
            Data = data;
            DataSource = dataSource;
        }
    }
}
