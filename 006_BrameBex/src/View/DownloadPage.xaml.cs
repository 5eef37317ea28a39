/*
 * Final wizard step. On load, next is set to shut the application down and previous to return to
 * InformationConfirmPage, and then the download process starts in the background.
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
    /// Interaction logic for DownloadPage.xaml
    /// </summary>
    public partial class DownloadPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public DownloadPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;

            // Runs on the thread pool and is not awaited, so Page_Loaded returns at once and the
            // page does not observe when the download ends.
            Task.Run(async () => await _viewModelLocator.MainPresentation.StartDownloadProcess());
        }

        void NavigateNextPageFun()
        {
            // Ends the whole application instead of navigating further.
            Application.Current.Shutdown();
        }

        void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InformationConfirmPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
    }
}
