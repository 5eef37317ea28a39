using MelnoLio.ViewModel;
using System.Windows;

namespace MelnoLio.View
{
    /// <summary>
    /// PasswordInputDialog.xaml 的互動邏輯
    /// </summary>
    public partial class PasswordInputDialog : Window
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        public PasswordInputDialog()
        {
            // Each prompt starts empty, without the last prompt's wrong-password state.
            _viewModelLocator.PasswordInputViewModelPresentation.Reset();
            InitializeComponent();
        }

        /// <summary>
        /// Sets the owner first, making the dialog modal to that window.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            this.Owner = owner;
            return base.ShowDialog();
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes with true only when the typed password opens the key file.
            if (_viewModelLocator.PasswordInputViewModelPresentation.CheckInputValidate())
            {
                this.DialogResult = true;
            }
        }
    }
}
