/*
 * Wizard step between BIOS settings and the confirmation page; on load it binds navigation and a
 * deploy-dialog callback onto the main view model. The callback refreshes the deploy group view
 * model, shows DeployDialog over the main window and reports whether it was confirmed.
 */
using MelnoLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace MelnoLio.View
{
    /// <summary>
    /// DeployPage.xaml 的互動邏輯
    /// </summary>
    public partial class DeployPage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public DeployPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebinding here moves the shared Next and Previous actions from the BIOS page's
            // targets to this page's.
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.OpenDeployDialog = OpenDeployDialogFun;
        }

        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InformationConfirmPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/ConfigureBIOSSettingPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private bool OpenDeployDialogFun()
        {
            // Refreshed before the dialog is built, so group data is current when the dialog first
            // shows.
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();

            DeployDialog dialog = new DeployDialog();
            var ret = dialog.ShowDialog(Application.Current.MainWindow);
            // A null result, from closing the window without confirming, is treated like false.
            if (ret == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
