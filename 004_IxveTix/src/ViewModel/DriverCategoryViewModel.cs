/*
 * Bindable item for one driver category that pairs the category value with selection and "has any
 * driver" flags, which raise change notification when set, and a display description read from the
 * category through an extension method.
 */
using TalreRia.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using TalreRia.Extentions;

namespace IxveTix.ViewModel
{
    public class DriverCategoryViewModel : ObservableRecipient
    {
        private bool _isSelected;
        private bool _hasAnyDriver;
        public DriverCategory Category { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Notification is raised on every set, even when the new value equals the old one.
                base.OnPropertyChanged(nameof(IsSelected)); 
            }
        }
        public bool HasAnyDriver
        {
            get => _hasAnyDriver;
            set
            {
                _hasAnyDriver = value;
                base.OnPropertyChanged(nameof(HasAnyDriver));
            }
        }
        /// <summary>
        /// Computed from Category on each read and never notified, so a view shows a changed
        /// Category only when it reads this property again.
        /// </summary>
        public string Description
        {
            get
            {
                return Category.GetDescriptionText();
            }
        }
    }
}
