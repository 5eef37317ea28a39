/*
 * Wizard step between SelectModelPage and GenerateTaskSequencePage. On load it registers only next
 * and previous callbacks on MainPresentation. Moving forward first calls PasswordSet on the view
 * model and then navigates.
 */
using BrameBex.ViewModel;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace BrameBex.View
{
    /// <summary>
    /// Interaction logic for InputBiosPasswordPage.xaml
    /// </summary>
    public partial class InputBiosPasswordPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public InputBiosPasswordPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only next and previous are replaced here; the dialog callbacks on MainPresentation keep
        /// whatever values they already had.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelLocator.MainPresentation.NavigateNextPage = this.NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = this.NavigatePreviousPageFun;
        }

        /// <summary>
        /// PasswordSet runs before navigation, so it completes before GenerateTaskSequencePage is
        /// requested.
        /// </summary>
        void NavigateNextPageFun()
        {
            _viewModelLocator.MainPresentation.PasswordSet();
            _navigationService.NavigateTo(new Uri("View/GenerateTaskSequencePage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// Going back returns to the first step, SelectModelPage.
        /// </summary>
        void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        bool OpenDeployDialogFun()
        {
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();
            DeployDialog deployDialog = new DeployDialog();
            return deployDialog.ShowDialog(Application.Current.MainWindow) == true;
        }

        bool ShowPasswordInputDialog()
        {
            PasswordInputDialog passwordInputDialog = new PasswordInputDialog();
            return passwordInputDialog.ShowDialog(Application.Current.MainWindow) == true;
        }
    }
}
