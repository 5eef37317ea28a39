/*
 * The password-editing step installs four callbacks on the shared main view model on load. Back
 * goes to the password management page and Next to the signing-key management page; the other two
 * pick a key file and ask for a password. Both dialogs run modally over the main window and report
 * true only when the user confirms.
 */
using ValneTo.ViewModel;
using TalreRia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ValneTo.View
{
    /// <summary>
    /// EditBIOSPasswordPage.xaml 的互動邏輯
    /// </summary>
    public partial class EditBIOSPasswordPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public EditBIOSPasswordPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // These assignments overwrite whatever an earlier page stored in the same properties,
            // so the view model calls into the page loaded last.
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.OpenSigningKeyFileDialog = OpenSigningKeyFileDialogFun;
            _viewModelLocator.MainPresentation.OpenInputPasswordDialog = OpenInputPasswordFun;
        }
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/ManageBIOSPasswordPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/ManageBIOSSigningKeyPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private bool OpenSigningKeyFileDialogFun()
        {

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // An empty FileName opens the picker with no file preselected, and RestoreDirectory
            // puts the process's current directory back after the dialog closes.
            dlg.FileName = "";
            dlg.RestoreDirectory = true;
            dlg.Filter = "All Files (*.*)|*.*";
            bool? result = dlg.ShowDialog(Application.Current.MainWindow);

            if (result == true)
            {
                // The chosen path reaches the view model only on confirmation; cancelling leaves
                // the previous SigningKeyFilePath unchanged.
                _viewModelLocator.MainPresentation.SigningKeyFilePath = dlg.FileName;
                return true;
            }
            return false;
        }

        private bool OpenInputPasswordFun()
        {

            PasswordInputDialog dlg = new PasswordInputDialog();
            // Only the dialog's result is used; the page reads nothing else from the dialog.
            bool? result = dlg.ShowDialog(Application.Current.MainWindow);

            if (result == true)
            {
                return true;
            }
            return false;
        }
    }
}
