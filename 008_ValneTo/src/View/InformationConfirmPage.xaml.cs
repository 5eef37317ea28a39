/*
 * The confirmation step sits between deploy and completion. On load it registers Next and Back
 * callbacks on the shared main view model, leading on to the complete page and back to the deploy
 * page.
 */
using ValneTo.ViewModel;
using TalreRia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ValneTo.View
{
    /// <summary>
    /// InformationConfirmPage.xaml 的互動邏輯
    /// </summary>
    public partial class InformationConfirmPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public InformationConfirmPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the two navigation callbacks are replaced; others such as OpenDeployDialog keep
            // whatever the previous page stored.
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

        }
        private void NavigateNextPageFun()
        {
            // CompletePage starts the generation run from its Loaded handler, so choosing Next
            // here is what triggers generation.
            _navigationService.NavigateTo(new Uri(@"View/CompletePage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/DeployPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
