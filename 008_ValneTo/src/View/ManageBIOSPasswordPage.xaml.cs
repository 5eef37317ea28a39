using ValneTo.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValneTo.View
{
    /// <summary>
    /// ManageBIOSPasswordPage.xaml 的互動邏輯
    /// </summary>
    public partial class ManageBIOSPasswordPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public ManageBIOSPasswordPage()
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
        /// A password choice leads to its edit page; No change goes straight to signing-key
        /// management.
        /// </summary>
        private void NavigateNextPageFun()
        {
            if (_viewModelLocator.MainPresentation.IsSelectedPwEdit)
            {
                _navigationService.NavigateTo(new Uri(@"View/EditBIOSPasswordPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
            else
            {
                _navigationService.NavigateTo(new Uri(@"View/ManageBIOSSigningKeyPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/SelectBaselinesPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
