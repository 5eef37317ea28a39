/*
 * Modal confirm dialog for deployment groups; the view model's ActConfirm callback closes it with
 * a true result.
 */
using MelnoLio.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MelnoLio.View
{
    /// <summary>
    /// DeployDialog.xaml 的互動邏輯
    /// </summary>
    public partial class DeployDialog : Window
    {
        // use this to auto initialize view model locator
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        public DeployDialog()
        {
            InitializeComponent();

            _viewModelLocator.DeployGroupPresentation.ActConfirm = ConfrimButtonClick;
        }

        /// <summary>
        /// Owner is set before showing so the dialog is tied to the given window.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            Owner = owner;
            return ShowDialog();
        }

        /// <summary>
        /// Assigning DialogResult closes the modal dialog and makes ShowDialog return true.
        /// </summary>
        private void ConfrimButtonClick()
        {
            DialogResult = true;
        }
    }
}
