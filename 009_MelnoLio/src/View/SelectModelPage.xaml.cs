using MelnoLio.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MelnoLio.View
{
    /// <summary>
    /// SelectModelPage.xaml 的互動邏輯
    /// </summary>
    public partial class SelectModelPage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public SelectModelPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The models that take BIOS settings are loaded off the UI thread, so the page appears
        /// before the list is filled.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

            Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.ShowModelList();
            });
        }

        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectBaselinesPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/ConfigureBIOSSettingPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
    }
}
