/*
 * Wraps one DistributionPointInfo as a selectable row that exposes its server name and site code.
 * On every selection change it tells the shared DistributionPointViewModel to re-notify
 * IsSelectedAll, so the header checkbox follows the rows.
 */
using TalreRia.SMSClass;

namespace IxveTix.ViewModel
{
    public class DistributionPointItemViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        /// <summary>
        /// Static, so all rows reach the same DistributionPointViewModel through one locator.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private bool _isSelected;
        public DistributionPointItemViewModel(DistributionPointInfo distributionPointInfo)
        {
            DistributionPointInfo = distributionPointInfo;
        }

        public DistributionPointInfo DistributionPointInfo { get; set; }

        public string ServerName
        {
            get => DistributionPointInfo.ServerName;
        }

        public string SiteCode
        {
            get => DistributionPointInfo.SiteCode;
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
                // Notification fires on every set, even when the value is unchanged, and each set
                // is followed by an IsSelectedAll refresh.
                OnPropertyChanged(nameof(IsSelected));
                
                //DP - IsSelectedAll
                _viewModelLocator.DistributionPointPresentation.OnUpdatePropertyChanged();
            }
        }
    }
}
