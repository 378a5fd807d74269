using System;
using System.Globalization;

using SELDALOR.DataAccessor;

namespace SELDALOR.MSP.XamlConfig
{
    /// <summary>
    /// Settings for building one configuration page: device identity, file paths for data, markup
    /// and resources, culture, and a data-access object.
    /// </summary>
    public class XamlConfigInfo
    {
        /// <summary>
        /// Gets or sets the VenderID.
        /// </summary>
        /// <value>
        /// The VenderID.
        /// </value>
        public ushort VenderID { get; set; }

        /// <summary>
        /// Gets or sets the UPModuleID.
        /// </summary>
        /// <value>
        /// The UPModuleID.
        /// </value>
        public ushort UPModuleID { get; set; }

        /// <summary>
        /// Gets or sets the ProductType.
        /// </summary>
        /// <value>
        /// The ProductType.
        /// </value>
        public ushort ProductType { get; set; }

        /// <summary>
        /// Gets or sets the ProductCode.
        /// </summary>
        /// <value>
        /// The ProductCode.
        /// </value>
        public ushort ProductCode { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property is never read by the code that builds the page.
        /// </summary>
        public string CatalogName { get; set; }

        /// <summary>
        /// Gets or sets the dataAccessor.
        /// </summary>
        /// <value>
        /// The dataAccessor.
        /// </value>
        public IConfigDataAccessor DataAccessor { get; set; }

        /// <summary>
        /// Gets or sets the DataSourceConfigPath.
        /// </summary>
        /// <value>
        /// The DataSourceConfigPath.
        /// </value>
        public string DataSourceConfigPath { get; set; }

        /// <summary>
        /// Gets or sets the XAML page path.
        /// </summary>
        /// <value>
        /// The XAML page path.
        /// </value>
        public string XAMLPagePath { get; set; }

        /// <summary>
        /// Gets or sets the ResConfigPath.
        /// </summary>
        /// <value>
        /// The ResConfigPath.
        /// </value>
        public string ResConfigPath { get; set; }

        /// <summary>
        /// Culture used both for the localized text and for loading the data sources.
        /// </summary>
        public CultureInfo CurrentUICulture { get; set; }

        /// <summary>
        /// Passed to the data source loader, which decides when it is called.
        /// </summary>
        public Action ConfigDataChangedCallback { get; set; }
    }
}
