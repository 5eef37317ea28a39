/*
 * Shows the task sequence list and binds the shared main view model to this page. On load it hands
 * MainPresentation delegates for moving next and back and for opening the deploy and distribution
 * point dialogs, replacing whatever the page shown before had set. Next leads to UploadPage and
 * back returns to GenerateSoftwarePackagePage. Each dialog helper refreshes its group list before
 * opening and reports true only when the user confirms.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.View;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    public partial class DeployTaskSequencePage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public DeployTaskSequencePage()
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
            // Runs each time the Loaded event fires, so the list is refreshed and the four
            // delegates are bound to this page again on every visit.
            _viewModelLocator.MainPresentation.ShowTaskSequenceList();
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.OpenDeployDialog = this.OpenDeployDialogFun;
            _viewModelLocator.MainPresentation.OpenDistributionPointyDialog = this.OpenDistributionPointyDialogFun;
        }

        /// <summary>
        /// 導向下個頁面。
        /// </summary>
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/UploadPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 導向前個頁面。
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/GenerateSoftwarePackagePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 開啟發布對話窗並處理相關事件。
        /// </summary>
        private bool OpenDeployDialogFun()
        {
            //刷新集合組
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();

            //開啟發布設置對話窗
            DeployDialog deployDialog = new DeployDialog();
            // The group list is refreshed before the dialog is built, and building it rebinds
            // ActConfirm to this new dialog. Comparing with true turns both a null and a false
            // result into false.
            return deployDialog.ShowDialog(Application.Current.MainWindow) == true;
        }

        /// <summary>
        /// 開啟分發點對話窗並處理相關事件。
        /// </summary>
        private bool OpenDistributionPointyDialogFun()
        {
            //刷新集合組
            _viewModelLocator.DistributionPointPresentation.RefreshGroup();

            //開啟分發點設置對話窗
            DistributePointDialog distributionPointDialog = new DistributePointDialog();
            // Same pattern as the deploy dialog: refresh, build, then show modally over the main
            // window. Only a confirmed dialog yields true.
            return distributionPointDialog.ShowDialog(Application.Current.MainWindow) == true;
        }
    }
}
