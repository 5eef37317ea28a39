/*
 * The shell window opens on the baseline-selection page by navigating through the shared
 * navigation service when it is constructed. Its command handlers back the window's command
 * bindings by mapping them to the standard SystemCommands minimize, maximize, restore and close
 * actions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ValneTo.ViewModel;
using TalreRia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;

namespace ValneTo
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static fields are initialized once per type, so every MainWindow instance shares the
        /// locator from the helper and its navigation service.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        public MainWindow()
        {
            InitializeComponent();

            // The second argument is a new CultureInfo built from the current culture's name, for
            // example en-US.
            _navigationService.NavigateTo(new Uri(@"View/SelectBaselinesPage.xaml", UriKind.Relative), new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name));
        }

        protected override async void OnClosed(EventArgs e)
        {
            base.OnClosed(e);


        }


        private void CommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every bound window command is always enabled; none of the handlers checks the window
            // state first.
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
