/*
 * Hosts the main window. Construction starts the wizard at SelectModelPage through the navigation
 * service shared via the view-model locator, and the custom title-bar commands are forwarded to
 * WPF's SystemCommands.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using BrameBex.ViewModel;
using BrameBex.View;

namespace BrameBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Both fields are static, so they are set once when the class is first used, before any
        /// constructor runs. The navigation service is the same one the wizard pages use.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public MainWindow()
        {
            InitializeComponent();
            // Each navigation passes a new CultureInfo built from the current culture's name.
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// Only forwards to the base implementation; no cleanup is done here.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        #region Title Control

        /// <summary>
        /// Every title-bar command bound to this handler is always enabled.
        /// </summary>
        private void CommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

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

        /// <summary>
        /// Closing goes through SystemCommands, so the normal close sequence runs, including
        /// OnClosed.
        /// </summary>
        private void CommandBinding_OnExecuted_CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        #endregion
    }
}
