/*
 * Modal window for deployment groups. Its confirm handler is handed to the shared
 * DeployGroupPresentation, which calls it to close the window with a true result.
 */
using BrameBex.ViewModel;
using System.Windows;

namespace BrameBex.View
{
    /// <summary>
    /// DeployDialog.xaml 的互動邏輯
    /// </summary>
    public partial class DeployDialog : Window
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        public DeployDialog()
        {
            InitializeComponent();

            // Each new dialog overwrites this callback, so only the latest dialog receives
            // confirms.
            _viewModelLocator.DeployGroupPresentation.ActConfirm = ConfrimButtonClick;
        }

        public new bool? ShowDialog(Window owner)
        {
            this.Owner = owner;
            return base.ShowDialog();
        }

        void ConfrimButtonClick()
        {
            this.DialogResult = true;
        }
    }
}
