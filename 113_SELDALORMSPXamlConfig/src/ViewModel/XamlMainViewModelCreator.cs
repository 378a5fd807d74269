/*
 * Builds the view model for a feature page from an XamlConfigInfo. A package resource manager is
 * obtained first, through the resource loader that XamlConfigUtility picks for ResConfigPath,
 * because both later steps use it. It supplies all localized text for CurrentUICulture, and it is
 * passed, with the data accessor, change callback and culture, to the data-source loader picked
 * for DataSourceConfigPath. Both results are copied into fresh dictionaries and handed to the
 * XamlMainViewModel constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELDALOR.MSP.Exception;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.Utilities;
using SELDALOR.MSP.XamlConfig.Base;

namespace SELDALOR.MSP.XamlConfig.ViewModel
{
    internal static class XamlMainViewModelCreator
    {
        internal static XamlMainViewModel GetViewModel(XamlConfigInfo xamlConfigInfo)
        {
            IPkgResMgr pkgResMgr = GetPkgResMgr(xamlConfigInfo);

            IDictionary<string, string> localizedDataDict = GetLocalizedSource(xamlConfigInfo, pkgResMgr);

            IDictionary<string, IXamlDataSource> dataSourceDict = GetDataSource(xamlConfigInfo, pkgResMgr);

            return new XamlMainViewModel(xamlConfigInfo, localizedDataDict, dataSourceDict);
        }

        #region Get DataItemSource

        private static IDictionary<string, IXamlDataSource> GetDataSource(XamlConfigInfo xamlConfigInfo, IPkgResMgr pkgResMgr)
        {
            IXamlDataSourceLoader dataSourceLoader = GetDataSourceLoader(xamlConfigInfo);

            return LoadDataSource(dataSourceLoader, xamlConfigInfo, pkgResMgr);
        }

        private static IDictionary<string, IXamlDataSource> LoadDataSource(IXamlDataSourceLoader dataSourceLoader, XamlConfigInfo xamlConfigInfo, IPkgResMgr pkgResMgr)
        {
            var results = new Dictionary<string, IXamlDataSource>();

            IEnumerable<IXamlDataSource> source = dataSourceLoader.LoadXamlDataSource(xamlConfigInfo.DataSourceConfigPath, pkgResMgr, xamlConfigInfo.DataAccessor, xamlConfigInfo.ConfigDataChangedCallback, xamlConfigInfo.CurrentUICulture);
            // A loader that returns null or no items gives an empty dictionary, not an error.
            if (source == null || !source.Any())
            {
                return results;
            }

            foreach (IXamlDataSource xamlDataSource in source)
            {
                try
                {
                    // Entries are keyed by the data source's Name; a duplicate or null name makes
                    // Add throw, which is rethrown as XamlConfigDataStructException with the
                    // original as inner exception and aborts the whole load.
                    results.Add(xamlDataSource.Name, xamlDataSource);
                }
                catch (System.Exception ex)
                {
                    string errorMessage = ModuleMSPRes.XamlLoadDataResourceFailedMessage;
                    throw new XamlConfigDataStructException(errorMessage, ex);
                }
            }

            return results;
        }

        private static IXamlDataSourceLoader GetDataSourceLoader(XamlConfigInfo xamlConfigInfo)
        {
            IXamlDataSourceLoader source = XamlConfigUtility.GetDataSourceLoader(xamlConfigInfo.DataSourceConfigPath);

            return source;
        }
        #endregion

        #region Get localized resource

        private static IDictionary<string, string> GetLocalizedSource(XamlConfigInfo xamlConfigInfo, IPkgResMgr pkgResMgr)
        {
            GetPkgResourceLoader(xamlConfigInfo);

            return LoadLocalizedSource(xamlConfigInfo, pkgResMgr);
        }

        private static IDictionary<string, string> LoadLocalizedSource(XamlConfigInfo xamlConfigInfo, IPkgResMgr pkgResMgr)
        {
            var results = new Dictionary<string, string>();

            // All localized text entries for CurrentUICulture are fetched in one call and copied
            // below.
            IDictionary<string, string> source = pkgResMgr.GetAllLocalizedText(xamlConfigInfo.CurrentUICulture);

            foreach (KeyValuePair<string, string> item in source)
            {
                try
                {
                    // A failing Add, such as one for a key already present under this dictionary's
                    // default comparer, is rethrown as ResourceFileStructureException.
                    results.Add(item.Key, item.Value);
                }
                catch (System.Exception ex)
                {
                    string errorMessage = ModuleMSPRes.XamlLoadLoacalizedResourceFailedMessage;
                    throw new ResourceFileStructureException(errorMessage, ex);
                }
            }

            return results;
        }

        #endregion

        #region Get PkgResMgr

        private static IPkgResMgr GetPkgResMgr(XamlConfigInfo xamlConfigInfo)
        {
            IPkgResourceLoader resLoader = GetPkgResourceLoader(xamlConfigInfo);

            // The resource manager is created from ResConfigPath by the loader chosen for that
            // same path.
            return resLoader.LoadPkgResource(xamlConfigInfo.ResConfigPath);
        }

        private static IPkgResourceLoader GetPkgResourceLoader(XamlConfigInfo xamlConfigInfo)
        {
            IPkgResourceLoader source = XamlConfigUtility.GetResourceLoader(xamlConfigInfo.ResConfigPath);

            return source;
        }
        #endregion
    }
}
