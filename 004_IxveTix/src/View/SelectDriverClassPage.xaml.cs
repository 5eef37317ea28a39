/*
 * Drives the driver-class selection step. On load it installs forward and back handlers on the
 * shared MainPresentation and starts a thread-pool task, not awaited, that refreshes the
 * driver-class list. The Next button follows the radio buttons and checkboxes: full selection or
 * any newly checked box enables it, while custom mode and unchecking ask MainPresentation for the
 * selected driver categories and disable it when none are selected. Forward navigation branches on
 * AppParameter flags to one of two package-generation pages, and back returns to the OS selection
 * page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IxveTix.Parameter;
using IxveTix.View;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    /// <summary>
    /// SelectDriverClassPage.xaml 的互動邏輯
    /// </summary>
    public partial class SelectDriverClassPage : Page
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
        public SelectDriverClassPage()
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
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;


            // Nothing awaits this task, so Page_Loaded returns before the list is filled, and any
            // exception from ShowDrirverClass stays inside the unobserved task.
            System.Threading.Tasks.Task.Run(async () =>
            {
                //換頁更新ListViewItemsSource
                await _viewModelLocator.MainPresentation.ShowDrirverClass();
            });

        }

        /// <summary>
        /// 設置下一頁要轉換的頁面
        /// </summary>
        private void NavigateNextPageFun()
        {
            //驅動和世代
            if (AppParameter.IsDriverPackage)
            {
                // The driver-package flag is tested first, so if both flags are set the driver
                // package page wins.
                _navigationService.NavigateTo(new Uri("View/GeneratePackagePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
            }
            else if(AppParameter.IsSoftwarePackage)
            {
                _navigationService.NavigateTo(new Uri("View/GenerateSoftwarePackagePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
            }
            else
            {
                // With neither flag set, Next does nothing and the current page stays.
                return;
            }
        }

        /// <summary>
        /// 設置上一頁要轉換的頁面
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectOsPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// Full selection enables Next without looking at which categories are selected.
        /// </summary>
        private void RdoFull_Checked(object sender, RoutedEventArgs e)
        {
            SetNextButtonIsEnabled(true);
        }

        /// <summary>
        /// In custom mode Next is enabled only when at least one driver category is selected; with
        /// zero selected, Count is 0 and the button is disabled.
        /// </summary>
        private void RdoCustom_Checked(object sender, RoutedEventArgs e)
        {
            if (_viewModelLocator.MainPresentation.GetSelectDriverCategory().Count == 0)
            {
                SetNextButtonIsEnabled(false);
            }
            else
            {
                SetNextButtonIsEnabled(true);
            }
        }

        /// <summary>
        /// Skips the update while NextButton is null, so a Checked event raised before the button
        /// field is set does not throw.
        /// </summary>
        private void SetNextButtonIsEnabled(bool value)
        {
            if (NextButton != null)
            {
                NextButton.IsEnabled = value;
            }
        }


        /// <summary>
        /// Checking any box adds a selection, so Next is enabled directly without counting.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetNextButtonIsEnabled(true);
        }

        /// <summary>
        /// Unchecking can only disable Next, and only once the last selected category is gone; it
        /// never enables the button because removing a selection cannot make the count grow.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_viewModelLocator.MainPresentation.GetSelectDriverCategory().Count == 0)
            {
                SetNextButtonIsEnabled(false);
            }
        }
        #endregion


    }
}
