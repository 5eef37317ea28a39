using BrameBex.ViewModel;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrameBex.View
{
    /// <summary>
    /// Interaction logic for SelectModelPage.xaml
    /// </summary>
    public partial class SelectModelPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public SelectModelPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;

            // The model list is fetched on the thread pool, so the page appears before it is filled.
            Task.Run(async () => await _viewModelLocator.MainPresentation.ShowModelList());
        }

        void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InputBiosPasswordPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
    }
}
