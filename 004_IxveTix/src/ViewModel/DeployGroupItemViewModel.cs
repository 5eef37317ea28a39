/*
 * Wraps one SMSCollection as a selectable list row, reading its name and member count straight
 * from the wrapped collection and raising a change notification whenever the selection flag is
 * set.
 */
using TalreRia.SMSClass;

namespace IxveTix.ViewModel
{
    public class DeployGroupItemViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        private bool _isSelected;

        public DeployGroupItemViewModel(SMSCollection deployGroup)
        {
            DeployGroupInfo = deployGroup;
        }

        public SMSCollection DeployGroupInfo { get; set; }

        public string Name
        {
            get => DeployGroupInfo.Name;
        }

        public int MemberCount
        {
            get => DeployGroupInfo.MemberCount;
        }
        
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
