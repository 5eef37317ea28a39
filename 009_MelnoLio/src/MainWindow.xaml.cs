/*
 * Hosts the wizard frame: on construction it opens the first page through the shared navigation
 * service and hands the view model a callback that shows a popup for three seconds. The chrome
 * command handlers forward minimize, maximize, restore and close to SystemCommands.
 */
using MelnoLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace MelnoLio
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        /// <summary>
        /// Static, so it is read from the locator once, when the class is first used, and shared by
        /// every MainWindow instance.
        /// </summary>
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public MainWindow()
        {
            InitializeComponent();

            // navigate to first page
            _navigationService.NavigateTo(new Uri("View/SelectBaselinesPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));

            // Any view-model code that calls ShowPopupMessage now runs ShowPopupMessageFun against
            // this window's popup.
            _viewModelLocator.MainPresentation.ShowPopupMessage = ShowPopupMessageFun;
            
        }

        protected override async void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        #region Chrome buttons handling

        #region Ability action

        /// <summary>
        /// Always true, so the chrome buttons are never disabled.
        /// </summary>
        private void CommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Executing action

        private void CommandBinding_OnExecuted_MinimizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_OnExecuted_MaximizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_OnExecuted_RestoreWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void CommandBinding_OnExecuted_CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        #endregion

        #endregion

        #region Popup message box

        private void ShowPopupMessageFun()
        {
            popupMessage.IsOpen = true;
            // Each call gets its own timer; a call made within three seconds of another does not
            // reset the earlier timer, which still closes the popup on its own tick.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += (object s, EventArgs args) =>
            {
                popupMessage.IsOpen = false;
                timer.Stop();
            };

            timer.Start();
        }

        #endregion
    }
}
