using ValneTo.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValneTo.View
{
    /// <summary>
    /// ManageBIOSSigningKeyPage.xaml 的互動邏輯
    /// </summary>
    public partial class ManageBIOSSigningKeyPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public ManageBIOSSigningKeyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers this page's handlers on the shared MainPresentation. Other pages overwrite
        /// them, so they must be set again on every Loaded.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
        }

        /// <summary>
        /// A key choice leads to its edit page; No change goes straight to deployment.
        /// </summary>
        private void NavigateNextPageFun()
        {
            if (_viewModelLocator.MainPresentation.IsSelectedSigningKeyEdit)
            {
                _navigationService.NavigateTo(new Uri(@"View/EditBIOSSigningKeyPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
            else
            {
                _navigationService.NavigateTo(new Uri(@"View/DeployPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
        }

        /// <summary>
        /// Back returns to the password edit page when a password choice was made there, else to
        /// password management.
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            if (_viewModelLocator.MainPresentation.IsSelectedPwEdit)
            {
                _navigationService.NavigateTo(new Uri(@"View/EditBIOSPasswordPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
            else
            {
                _navigationService.NavigateTo(new Uri(@"View/ManageBIOSPasswordPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
        }
    }
}
