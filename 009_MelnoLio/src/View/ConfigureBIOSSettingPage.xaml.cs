/*
 * Wizard step between model selection and deployment: on load it binds navigation plus two dialog
 * callbacks onto the main view model and starts downloading default settings in the background.
 * The file dialog writes the chosen signing key path back into the view model, while the password
 * dialog only reports whether it was accepted.
 */
using MelnoLio.ViewModel;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace MelnoLio.View
{
    /// <summary>
    /// ConfigureBIOSSettingPage.xaml 的互動邏輯
    /// </summary>
    public partial class ConfigureBIOSSettingPage : Page
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public ConfigureBIOSSettingPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // bind action
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.OpenSigningKeyFileDialog = OpenSigningKeyFileDialogFun;
            _viewModelLocator.MainPresentation.OpenInputPasswordDialog = OpenInputPasswordFun;

            // Not awaited, so the page finishes loading while the download is still running.
            Task.Run(async () =>
            {
                await _viewModelLocator.MainPresentation.DownloadDefaultSetting();
            });
        }

        /// <summary>
        /// Previous goes to the model selection page and Next to the deploy page; both pass a new
        /// CultureInfo built from the current culture name.
        /// </summary>
        private void NavigatePreviousPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri("View/DeployPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private bool OpenSigningKeyFileDialogFun()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = ""; // Default file name
            dialog.RestoreDirectory = true;
            dialog.Filter = "All Files (*.*)|*.*";

            // ShowDialog returns a nullable bool; only true counts as a selection, so cancel
            // leaves SigningKeyFilePath unchanged and returns false.
            var ret = dialog.ShowDialog(Application.Current.MainWindow);
            if (ret == true)
            {
                _viewModelLocator.MainPresentation.SigningKeyFilePath = dialog.FileName; // Selected file name
                return true;
            }

            return false;
        }

        private bool OpenInputPasswordFun()
        {
            PasswordInputDialog dialog = new PasswordInputDialog();
            // The entered password is not read here; callers learn only whether the dialog closed
            // with a true result.
            var ret = dialog.ShowDialog(Application.Current.MainWindow);
            if (ret == true)
            {
                return true;
            }

            return false;
        }
    }
}
