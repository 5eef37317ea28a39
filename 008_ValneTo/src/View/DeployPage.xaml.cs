/*
 * The deploy step of the wizard hands the shared main view model three callbacks on load: Next,
 * Back and opening the deploy dialog. Next goes to the confirmation page, Back depends on the
 * chosen signing key type, and the dialog callback reports whether the user confirmed.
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
    /// DeployPage.xaml 的互動邏輯
    /// </summary>
    public partial class DeployPage : Page
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public DeployPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Other pages write the same properties on the shared view model, so they are
            // reassigned on every load and the page loaded last receives the commands.
            _viewModelLocator.MainPresentation.NavigateNextPage = NavigateNextPageFun;
            _viewModelLocator.MainPresentation.NavigatePreviousPage = NavigatePreviousPageFun;
            _viewModelLocator.MainPresentation.OpenDeployDialog = OpenDeployDialogFun;

        }
        private void NavigateNextPageFun()
        {
            _navigationService.NavigateTo(new Uri(@"View/InformationConfirmPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        private void NavigatePreviousPageFun()
        {
            // The Back target depends on the chosen key type: Skip, for which the edit page is
            // skipped, returns to the management page, and any other type returns to the edit page.
            if (_viewModelLocator.MainPresentation.SelectedSigningKeyType == TalreRia.Enums.SigningKeyType.Skip)
            {
                _navigationService.NavigateTo(new Uri(@"View/ManageBIOSSigningKeyPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
            else
            {
                _navigationService.NavigateTo(new Uri(@"View/EditBIOSSigningKeyPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
            }
        }

        private bool OpenDeployDialogFun()
        {

            // RefreshGroup runs before the dialog is created, so the deploy-group view model is
            // updated before the dialog opens.
            _viewModelLocator.DeployGroupPresentation.RefreshGroup();

            DeployDialog dlg = new DeployDialog();
            bool? result = dlg.ShowDialog(Application.Current.MainWindow);

            // A dialog closed without confirming gives false or null; only an explicit true counts
            // as confirmation.
            return result == true;
        }
    }
}
