/*
 * Upload step of the page flow. On load it asks MainPresentation for the task sequence list and
 * installs four callbacks on it: forward, back, and two dialog openers. Each dialog opener first
 * refreshes its view model's list so that earlier confirmed choices appear pre-selected. It then
 * shows the dialog modally over the main window and returns whether the dialog was accepted.
 * Forward goes to the information confirmation page; back depends on the AppParameter package
 * flags.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.ViewModel;
using IxveTix.View;

namespace IxveTix.View
{
    /// <summary>
    /// UploadPage.xaml 的互動邏輯
    /// </summary>
    public partial class UploadPage : Page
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
        public UploadPage()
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

            //取得 Task Sequence List
            _viewModelLocator.MainPresentation.ShowTaskSequenceList();

            //換頁設置監聽事件、函式
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;

            // MainPresentation opens the dialogs through these delegates and gets true only when
            // the dialog reports acceptance.
            _viewModelLocator.MainPresentation.OpenDeployDialog = OpenDeployDialogFun;
            _viewModelLocator.MainPresentation.OpenDistributionPointyDialog = OpenDistributionPointyDialogFun;
        }

        /// <summary>
        /// 設置下一頁要轉換的頁面
        /// </summary>
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InformationConfirmPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 設置上一頁要轉換的頁面
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            // Driver packages return to the package generation page and software packages to the
            // deploy task sequence page; with neither flag set, back does nothing.
            if (IxveTix.Parameter.AppParameter.IsDriverPackage)
            {
                _navigationService.NavigateTo(new Uri("View/GeneratePackagePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
            }
            else if (IxveTix.Parameter.AppParameter.IsSoftwarePackage)
            {
                _navigationService.NavigateTo(new Uri("View/DeployTaskSequencePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
            }
        }

        /// <summary>
        /// 設置開啟Deploy頁面
        /// </summary>
        private bool OpenDeployDialogFun()
        {
            // Refresh runs before the dialog is built, so the group lists are rebuilt and groups
            // already confirmed show as selected.
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();

            DeployDialog deployDialog = new DeployDialog();
            // Comparing with true yields true only for an accepted dialog; any other outcome,
            // including no result, gives false.
            return deployDialog.ShowDialog(Application.Current.MainWindow) == true;
        }

        /// <summary>
        /// 設置開啟Distribution Point頁面
        /// </summary>
        private bool OpenDistributionPointyDialogFun()
        {
            // Same order as the deploy dialog: rebuild the point list with prior selections, then
            // show the dialog modally.
            _viewModelLocator.DistributionPointPresentation.RefreshGroup();

            DistributePointDialog distributePointDialog = new DistributePointDialog();
            return distributePointDialog.ShowDialog(Application.Current.MainWindow) == true;
        }
        #endregion
    }
}
