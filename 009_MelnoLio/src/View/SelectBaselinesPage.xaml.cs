using MelnoLio.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MelnoLio.View
{
    /// <summary>
    /// SelectBaselinesPage.xaml 的互動邏輯
    /// </summary>
    public partial class SelectBaselinesPage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public SelectBaselinesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first page: Next leads to the model choice. The site's baselines are loaded off the
        /// UI thread each time the page is entered.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;

            Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.RefreshBaselineList();
            });
        }

        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
