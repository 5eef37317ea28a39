/*
 * Wizard step between InputBiosPasswordPage and DeployTaskSequencePage. Loading shows the task
 * sequence list through MainPresentation and registers this page's navigation and dialog callbacks
 * on it. The view model then moves on, goes back, or opens a dialog by invoking whichever
 * callbacks were registered most recently.
 */
using BrameBex.ViewModel;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BrameBex.View
{
    /// <summary>
    /// Interaction logic for GenerateTaskSequencePage.xaml
    /// </summary>
    public partial class GenerateTaskSequencePage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public GenerateTaskSequencePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called on each load, overwriting callbacks set by any earlier page. The list is
        /// requested before the callbacks are replaced.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.ShowTaskSequenceList();
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.OpenDeployDialog = this.OpenDeployDialogFun;
            _viewModelLocator.MainPresentation.OpenPasswordDialog = this.ShowPasswordInputDialog;
        }

        void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/DeployTaskSequencePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/InputBiosPasswordPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// Refreshes the deploy groups first so the new dialog reflects them. The call blocks until
        /// the modal dialog closes and reports true only when DialogResult is true.
        /// </summary>
        bool OpenDeployDialogFun()
        {
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();
            DeployDialog deployDialog = new DeployDialog();
            return deployDialog.ShowDialog(Application.Current.MainWindow) == true;
        }

        /// <summary>
        /// Returns true only when the modal password dialog, owned by the main window, closes with
        /// a true result.
        /// </summary>
        bool ShowPasswordInputDialog()
        {
            PasswordInputDialog passwordInputDialog = new PasswordInputDialog();
            return passwordInputDialog.ShowDialog(Application.Current.MainWindow) == true;
        }
    }
}
