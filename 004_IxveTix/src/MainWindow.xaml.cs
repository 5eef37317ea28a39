/*
 * Hosts page navigation and the window's own commands. The locator and its navigation service are
 * kept in static fields, filled once when the type is first used, and the constructor sends the
 * navigation service to SelectModelPage as the first page. The command handlers allow every bound
 * command and pass minimize, maximize, restore and close to the matching SystemCommands call on
 * this window.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using IxveTix.ViewModel;

namespace IxveTix
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        public MainWindow()
        {
            InitializeComponent();
            // The starting page is SelectModelPage, passed together with a new CultureInfo built
            // from the current culture's name.
            _navigationService.NavigateTo(new Uri("View/SelectModelPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }

        /// <summary>
        /// 當視窗關閉時，觸發的事件。
        /// </summary>
        /// <param name="e">事件參數。</param>
        protected override async void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        private void CommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always allows execution, so none of the commands bound to this handler is ever
            // disabled.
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

        private void CommandBinding_OnExecuted_CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
