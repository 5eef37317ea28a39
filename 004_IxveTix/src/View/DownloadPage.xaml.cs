/*
 * Page that starts the download as soon as it loads and points MainPresentation's navigation
 * delegates at itself. Moving forward ends the application rather than opening another page, and
 * moving back returns to InformationConfirmPage.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    /// <summary>
    /// DownloadPage.xaml 的互動邏輯
    /// </summary>
    public partial class DownloadPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public DownloadPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 當頁面載入完成時，觸發的事件。
        /// </summary>
        /// <param name="sender">原始程序。</param>
        /// <param name="e">事件參數。</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegates are assigned before the download is started, so any call to them from
            // then on reaches this page and not the previous one.
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;
            //開始自動執行下載。
            _viewModelLocator.MainPresentation.DownloadDriverLink();
        }

        /// <summary>
        /// 導向下個頁面。
        /// </summary>
        private void NavigateNextPageFun()
        {
            // There is no page after this one: the next step shuts the application down.
            App.Current.Shutdown();
        }

        /// <summary>
        /// 導向前個頁面。
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            // Going back leads to InformationConfirmPage, passing a CultureInfo rebuilt from the
            // current culture's name.
            _navigationService.NavigateTo(new Uri("View/InformationConfirmPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
    }
}
