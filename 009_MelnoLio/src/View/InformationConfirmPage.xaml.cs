/*
 * Review step before completion: on load it routes Next to CompletePage and Previous back to
 * DeployPage, then asks the main view model to show the collected information.
 */
using MelnoLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace MelnoLio.View
{
    /// <summary>
    /// InformationConfirmPage.xaml 的互動邏輯
    /// </summary>
    public partial class InformationConfirmPage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public InformationConfirmPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

            // Called synchronously on the UI thread after the delegates are bound, unlike the
            // background work started by the BIOS and complete pages.
            _viewModelLocator.MainPresentation.ShowInformation();
        }

        /// <summary>
        /// Moving forward loads CompletePage, whose own load starts the generate process.
        /// </summary>
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/CompletePage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/DeployPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
