/*
 * Modal window that closes with a true result when the shared distribution point view model
 * invokes its confirm action.
 */
using System.Windows;
using IxveTix.ViewModel;

namespace IxveTix.View
{
    public partial class DistributePointDialog : Window
    {
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        public DistributePointDialog()
        {
            InitializeComponent();

            // Each new dialog overwrites ActConfirm, so the view model's confirm reaches the
            // instance built last.
            _viewModelLocator.DistributionPointPresentation.ActConfirm = this.ConfrimButtonClick;
        }

        public bool? ShowDialog(Window owner)
        {
            Owner = owner;
            return base.ShowDialog();
        }

        /// <summary>
        /// 按下確定按鈕。
        /// </summary>
        private void ConfrimButtonClick()
        {
            // Assigning DialogResult closes the modal window and gives ShowDialog a return value
            // of true.
            DialogResult = true;
        }
    }
}
