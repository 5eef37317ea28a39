/*
 * Operating-system selection step, reached from the model page and leading to the driver-class
 * page. On load it installs both navigation handlers on MainPresentation, then refreshes the
 * supported OS list on a thread-pool task that is not awaited. Back navigation returns to the
 * model selection page, and forward goes to the driver-class selection page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    /// <summary>
    /// SelectOsPage.xaml 的互動邏輯
    /// </summary>
    public partial class SelectOsPage : Page
    {
        #region Variable
        /// <summary>
        /// Static, shared by every instance of this page and resolved once when the type is first
        /// used.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        #endregion

        #region Constructor
        /// <summary>
        /// 建構函式
        /// </summary>
        public SelectOsPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Event Function
        /// <summary>
        /// 換頁時設置監聽事件、函式以及更新ListViewItemsSource
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //換頁設置監聽事件、函式
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;

            // Page_Loaded returns before the OS list is refreshed, and an exception from
            // RefreshSupportedOS stays inside this task because nothing awaits it.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.RefreshSupportedOS();
            });
        }

        /// <summary>
        /// 設置上一頁要轉換的頁面
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 設置下一頁要轉換的頁面
        /// </summary>
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectDriverClassPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
        #endregion
    }
}
