/*
 * Wires the information-confirmation step of a page-by-page flow into the shared MainPresentation
 * object. When the page loads, it installs its own forward and back handlers on MainPresentation
 * and asks it to refresh the displayed information. Forward goes to the download page and back
 * goes to the upload page, both through the shared navigation service. The handlers are plain
 * assignments, so whichever page loaded last owns them.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    /// <summary>
    /// InformationConfirmPage.xaml 的互動邏輯
    /// </summary>
    public partial class InformationConfirmPage : Page
    {
        #region Variable
        /// <summary>
        /// Static, so every instance of this page shares one locator and one navigation service,
        /// both resolved once when the type is first used.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        #endregion

        #region Constructor
        /// <summary>
        /// 建構函式
        /// </summary>
        public InformationConfirmPage()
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
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            // Assigning replaces whatever back handler a previously loaded page installed.
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

            //換頁更新ListViewItemsSource
            _viewModelLocator.MainPresentation.ShowInformation();
        }

        /// <summary>
        /// 設置下一頁要轉換的頁面
        /// </summary>
        private void NavigateNextPageFun()
        {
            // Each call builds a new CultureInfo from the current culture's name instead of
            // passing the current culture object itself.
            _navigationService.NavigateTo(new Uri("View/DownloadPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 設置上一頁要轉換的頁面
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/UploadPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
        #endregion

    }
}
