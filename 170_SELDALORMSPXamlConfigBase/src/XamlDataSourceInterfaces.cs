using System;
using System.Collections.Generic;
using System.Globalization;
using SELDALOR.DataAccessor;

namespace SELDALOR.MSP.XamlConfig.Base
{
    /// <summary>
    /// One value a XAML configuration page binds to (DataSource[Name].Value).
    /// </summary>
    public interface IXamlDataSource
    {
        string Name { get; }

        TypeCode DataTypeCode { get; }

        object Value { get; set; }

        /// <summary>
        /// Returns the error text, or an empty string when the value is valid.
        /// </summary>
        string Validate();
    }

    /// <summary>
    /// Reads a data source definition file; the data sources read and write the configuration
    /// data through the accessor and call configDataChanged after each write.
    /// </summary>
    public interface IXamlDataSourceLoader
    {
        IEnumerable<IXamlDataSource> LoadXamlDataSource(string file, IPkgResMgr resMgr, IConfigDataAccessor dataAccessor, Action configDataChanged, CultureInfo culture);
    }
}
