using ValneTo.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ValneTo.View
{
    /// <summary>
    /// SelectBaselinesPage.xaml 的互動邏輯
    /// </summary>
    public partial class SelectBaselinesPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public SelectBaselinesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first step: Next leads to password management. The site's baselines are loaded on
        /// the thread pool each time the page is entered, so the page appears before the list.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;

            Task.Run(async () => await _viewModelLocator.MainPresentation.RefreshBaselineList());
        }

        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/ManageBIOSPasswordPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
