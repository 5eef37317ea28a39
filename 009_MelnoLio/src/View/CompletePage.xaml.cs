/*
 * Final wizard page: on load it takes over the shared Next and Previous actions and starts the
 * generate process in the background; Next closes the application and Previous returns to the
 * confirmation page.
 */
using MelnoLio.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace MelnoLio.View
{
    /// <summary>
    /// CompletePage.xaml 的互動邏輯
    /// </summary>
    public partial class CompletePage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public CompletePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // These delegates are shared across pages, so each page rebinds them on load to route
            // the buttons to its own handlers.
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

            // Runs on a thread-pool thread and is not awaited, so Page_Loaded returns at once and
            // the UI thread stays free.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.StartGenerateProcess();
            });
        }

        private void NavigateNextPageFun()
        {
            Application.Current.Shutdown();
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InformationConfirmPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
