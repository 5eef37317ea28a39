/*
 * The wizard's last page points the shared main view model's Next and Back callbacks at itself
 * when it loads. It then starts the generation process on a thread-pool task, so the UI thread is
 * not held while it runs.
 */
using ValneTo.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace ValneTo.View
{
    /// <summary>
    /// CompletePage.xaml 的互動邏輯
    /// </summary>
    public partial class CompletePage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public CompletePage()
        {
            InitializeComponent();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;


            // The task is neither awaited nor kept, so Page_Loaded returns at once, and each load
            // of the page starts another run.
            Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.StartGenerateProcess();

            });


        }


        private void NavigateNextPageFun()
        {
            // On this page Next ends the application instead of navigating to another page.
            Application.Current.Shutdown();
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/InformationConfirmPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
