/*
 * Defines the view model a XAML feature page binds to: a dictionary of localized text and a
 * dictionary of data sources keyed by name. Both are handed in at construction and returned as the
 * same instances. Its Loaded handler passes the loaded page to XamlPageStyleHelper, which restyles
 * the page's text and combo boxes and rebuilds their bindings.
 */
using System.Collections.Generic;
using System.Windows;

using SELDALOR.MSP.XamlConfig.Base;

namespace SELDALOR.MSP.XamlConfig.ViewModel
{
    public interface IXamlMainViewModel
    {
        IDictionary<string, string> LocalizedSource { get; }

        IDictionary<string, IXamlDataSource> DataSource { get; }
    }

    internal class XamlMainViewModel : IXamlMainViewModel
    {
        private XamlConfigInfo xamlConfigInfo;
        private IDictionary<string, string> localizedSource;
        private IDictionary<string, IXamlDataSource> dataSource;

        internal XamlMainViewModel(XamlConfigInfo xamlConfigInfo, IDictionary<string, string> localizedSource, IDictionary<string, IXamlDataSource> dataSource)
        {
            this.xamlConfigInfo = xamlConfigInfo;

            this.localizedSource = localizedSource;
            this.dataSource = dataSource;
        }

        public IDictionary<string, string> LocalizedSource
        {
            get
            {
                return this.localizedSource;
            }
        }

        public IDictionary<string, IXamlDataSource> DataSource
        {
            get
            {
                return this.dataSource;
            }
        }

        /// <summary>
        /// The sender is the element whose Loaded event fired, which is the feature page when
        /// XamlFeaturePageFactory wires this up.
        /// </summary>
        public void InitializedHandler(object sender, RoutedEventArgs e)
        {
            XamlPageStyleHelper.UpdateXamlPageStyle(sender, this);
        }
    }
}
