using BrameBex.ViewModel;
using System.Windows;

namespace BrameBex.View
{
    /// <summary>
    /// Interaction logic for PasswordInputDialog.xaml
    /// </summary>
    public partial class PasswordInputDialog : Window
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        public PasswordInputDialog()
        {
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
            // The dialog closes with true only when the typed password passes the check.
            if (_viewModelLocator.PasswordInputViewModelPresentation.CheckInputValidate())
            {
                this.DialogResult = true;
            }
        }
    }
}
