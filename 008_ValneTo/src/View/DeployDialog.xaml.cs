/*
 * A modal window that hands its confirm action to the deploy-group view model; invoking that
 * action closes the window with a true result.
 */
using ValneTo.ViewModel;
using TalreRia;
using System.Windows;
using System.Windows.Controls;

namespace ValneTo.View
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



            _viewModelLocator.DeployGroupPresentation.ActConfirm = ConfrimButtonClick;


        }

        public new bool? ShowDialog(Window owner)
        {
            base.Owner = owner;
            // Owner is set before showing, tying the modal window to the given parent.
            return base.ShowDialog();
        }

        private void ConfrimButtonClick()
        {
            this.DialogResult = true;
        }
    }
}
