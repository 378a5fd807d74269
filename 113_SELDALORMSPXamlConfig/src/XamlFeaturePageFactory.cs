/*
 * Creates a feature page by building the view model, reading the XAML file into a UserControl,
 * setting the view model as its DataContext and hooking the view model's Loaded handler.
 * CCWException failures are reported and yield null.
 */
using System.Windows;
using System.Windows.Controls;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.ExceptionReporter;
using System;
using SELDALOR.MSP.Exception;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.XamlConfig.ViewLoader;
using SELDALOR.MSP.XamlConfig.ViewModel;

namespace SELDALOR.MSP.XamlConfig
{
    public static class XamlFeaturePageFactory
    {
        public static UserControl GetFeaturePage(XamlConfigInfo configInfo)
        {
            UserControl featurePage;
            try
            {
                // The view model is built before the XAML file is read, so a failing data or
                // resource load means the file is never opened.
                XamlMainViewModel viewModel = GetViewModel(configInfo);

                featurePage = LoadFeaturePage(configInfo);
                Bind(featurePage, viewModel);
                // Removing before adding keeps exactly one subscription of this handler; removing
                // one that is not attached does nothing.
                featurePage.Loaded -= viewModel.InitializedHandler;
                featurePage.Loaded += viewModel.InitializedHandler;
            }
            catch (CCWException ex)
            {
                // The output pane is cleared and the error reported; the caller gets null.
                MessageReporter.Instance.ClearWindow(ModuleMSPRes.MSPOutputPaneTitle);
                featurePage = null;
                MSPExceptionReporter.Instance.Report(string.Empty, ex);
            }

            return featurePage;
        }

        private static UserControl LoadFeaturePage(XamlConfigInfo configInfo)
        {
            try
            {
                return XamlLoader.Load(configInfo.XAMLPagePath);
            }
            catch (System.Exception ex)
            {
                // Any read, parse or cast failure is wrapped with the file path in its message.
                string errorMessage = String.Format(ModuleMSPRes.XamlConfigParseFileLoadFailedMessage, configInfo.XAMLPagePath);
                throw new XamlFeaturePageException(errorMessage, ex);
            }
        }

        private static XamlMainViewModel GetViewModel(XamlConfigInfo configInfo)
        {
            return XamlMainViewModelCreator.GetViewModel(configInfo);
        }

        private static void Bind(UserControl xamlPage, XamlMainViewModel viewModel)
        {
            xamlPage.BeginInit();
            xamlPage.DataContext = viewModel;
            xamlPage.EndInit();
            xamlPage.UpdateLayout();
        }
    }
}
