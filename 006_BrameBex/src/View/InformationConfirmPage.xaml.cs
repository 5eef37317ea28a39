/*
 * Wizard step between DeployTaskSequencePage and DownloadPage. On load it points
 * MainPresentation's next and previous callbacks at this page and then starts ShowInformation on
 * the thread pool.
 */
using BrameBex.ViewModel;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrameBex.View
{
    /// <summary>
    /// Interaction logic for InformationConfirmPage.xaml
    /// </summary>
    public partial class InformationConfirmPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public InformationConfirmPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callbacks are set before the task starts, so they are already in place while
        /// ShowInformation runs.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;

            // Not awaited: Page_Loaded returns immediately, and ShowInformation runs off the UI
            // thread.
            Task.Run(async () => await _viewModelLocator.MainPresentation.ShowInformation());
        }

        void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/DownloadPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/DeployTaskSequencePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
    }
}
