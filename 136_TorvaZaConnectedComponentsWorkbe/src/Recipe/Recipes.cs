namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Recipe
{
    /// <summary>
    /// Recipe Container enumeration
    /// </summary>
    public enum Recipes
    {
        /// <summary>
        ///Recipe ID 0
        /// </summary>
        Rcp_id01,

        /// <summary>
        ///Recipe ID 1
        /// </summary>
        Rcp_id02,

        /// <summary>
        ///Recipe ID 2
        /// </summary>
        Rcp_id03,

        /// <summary>
        ///Recipe ID 3
        /// </summary>
        Rcp_id04,

        /// <summary>
        ///Recipe ID 4
        /// </summary>
        Rcp_id05,

        /// <summary>
        ///Recipe ID 5
        /// </summary>
        Rcp_id06,

        /// <summary>
        ///Recipe ID 6
        /// </summary>
        Rcp_id07,

        /// <summary>
        ///Recipe ID 7
        /// </summary>
        Rcp_id08,

        /// <summary>
        ///Recipe ID 8
        /// </summary>
        Rcp_id09,

        /// <summary>
        ///Recipe ID 9
        /// </summary>
        Rcp_id10
    }
}
