/*
 * Wraps a SupportedOS for display, with an observable enabled flag.
 */
using TalreRia.Enums;
using TalreRia.Extentions;
using IxveTix.Interfaces;
using IxveTix.Managers;
using CommunityToolkit.Mvvm.ComponentModel;

namespace IxveTix.ViewModel
{
    public class OSViewModel : ObservableRecipient
    {
        private bool _isEnabled;

        /// <summary>
        /// Changing OS raises no notification, and neither does Description, which is computed from
        /// OS on each read.
        /// </summary>
        public SupportedOS OS { get; set; }

        public string Description => OS.GetDescriptionText();

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
