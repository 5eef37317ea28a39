/*
 * Backs the deploy-group dialog with separate user and device collection lists. RefreshGroup
 * rebuilds both master lists from ISccmFunctionManager and marks as selected each group whose
 * CollectionID appears in the matching confirmed list. SearchText filters the masters into the
 * Result collections the view reads. CmdConfirm copies the selected rows into the confirmed lists
 * and calls ActConfirm. The confirmed lists live on in this object between dialog openings, so a
 * reopen shows the last confirmed choices.
 */
using TalreRia.SMSClass;
using IxveTix.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxveTix.ViewModel
{
    public class DeployGroupViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        private ISccmFunctionManager _sccmManager;
        /// <summary>
        /// The Result collections are what the view shows: after RefreshGroup they are the master
        /// collection instances themselves, and after a search they are filtered copies.
        /// </summary>
        public ObservableCollection<DeployGroupItemViewModel> UserCollectionsResult { get; set; } = new ObservableCollection<DeployGroupItemViewModel>();
        public ObservableCollection<DeployGroupItemViewModel> DeviceCollectionsResult { get; set; } = new ObservableCollection<DeployGroupItemViewModel>();
        private string _searchText = "";
        public ObservableCollection<DeployGroupItemViewModel> UserCollections { get; set; } =
            new ObservableCollection<DeployGroupItemViewModel>();
        public ObservableCollection<DeployGroupItemViewModel> DeviceCollections { get; set; } =
            new ObservableCollection<DeployGroupItemViewModel>();

        /// <summary>
        /// Public fields that hold the last confirmed selection; only ConfirmFun changes them.
        /// </summary>
        public List<SMSCollection> ConfirmSelectDeployUserGroupList = new List<SMSCollection>();
        public List<SMSCollection> ConfirmSelectDeployDeviceGroupList = new List<SMSCollection>();
        public DeployGroupViewModel(ISccmFunctionManager sccmManager)
        {
            _sccmManager = sccmManager;
            CmdConfirm = new CommunityToolkit.Mvvm.Input.RelayCommand(ConfirmFun);
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                // Filtering reruns on every set, and no change notification is raised for
                // SearchText itself.
                SetFilterOfGroupSearchResult();
            }
        }
        public CommunityToolkit.Mvvm.Input.RelayCommand CmdConfirm { get; set; }
        /// <summary>
        /// Must be assigned before CmdConfirm executes, because ConfirmFun invokes it without a
        /// null check.
        /// </summary>
        public Action ActConfirm { get; set; }
        public void RefreshGroup()
        {
            UserCollections.Clear();
            // Each group is checked against the whole confirmed list by CollectionID, so a group
            // counts as confirmed even when GetGroups returns a different object for it.
            foreach (var item in _sccmManager.GetGroups(CollectionType.User))
            {
                var isConfirmed = false;
                foreach (var confirmedGroup in ConfirmSelectDeployUserGroupList)
                {
                    if (confirmedGroup.CollectionID == item.CollectionID)
                    {
                        isConfirmed = true;
                        break;
                    }
                }

                UserCollections.Add(new DeployGroupItemViewModel(item)
                {
                    IsSelected = isConfirmed
                });
            }

            DeviceCollections.Clear();
            foreach (var item in _sccmManager.GetGroups(CollectionType.Device))
            {
                var isConfirmed = false;
                foreach (var confirmedGroup in ConfirmSelectDeployDeviceGroupList)
                {
                    if (confirmedGroup.CollectionID == item.CollectionID)
                    {
                        isConfirmed = true;
                        break;
                    }
                }

                DeviceCollections.Add(new DeployGroupItemViewModel(item)
                {
                    IsSelected = isConfirmed
                });
            }

            // The Result collections now point at the masters, not filtered copies, so a stored
            // SearchText is not reapplied; the full lists show until the text changes again.
            UserCollectionsResult = UserCollections;
            DeviceCollectionsResult = DeviceCollections;
            OnPropertyChanged(nameof(UserCollectionsResult));
            OnPropertyChanged(nameof(DeviceCollectionsResult));
        }

        private void ConfirmFun()
        {
            // Clearing first makes the confirmed lists match the current selection exactly; a
            // group deselected since the last confirm drops out.
            ConfirmSelectDeployUserGroupList.Clear();
            ConfirmSelectDeployDeviceGroupList.Clear();

            // Iterates the master lists rather than the filtered results, so selected rows hidden
            // by the current search are still confirmed.
            foreach (var item in UserCollections)
            {
                if (item.IsSelected)
                {
                    ConfirmSelectDeployUserGroupList.Add(item.DeployGroupInfo);
                }
            }

            foreach (var item in DeviceCollections)
            {
                if (item.IsSelected)
                {
                    ConfirmSelectDeployDeviceGroupList.Add(item.DeployGroupInfo);
                }
            }
            ActConfirm.Invoke();
        }

        private void SetFilterOfGroupSearchResult()
        {
            IEnumerable<DeployGroupItemViewModel> userItems = UserCollections;
            IEnumerable<DeployGroupItemViewModel> deviceItems = DeviceCollections;

            // A null or empty SearchText restores the full lists; otherwise it keeps names
            // containing the text, ignoring case, so "lab" matches "Lab Devices".
            if (!string.IsNullOrEmpty(SearchText))
            {
                userItems = UserCollections.Where(x => x.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase));
                deviceItems = DeviceCollections.Where(x => x.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase));
            }
            // The new collections hold the same row objects as the masters, so toggling IsSelected
            // in a filtered view also changes the master entry.
            UserCollectionsResult = new ObservableCollection<DeployGroupItemViewModel>(userItems);
            DeviceCollectionsResult = new ObservableCollection<DeployGroupItemViewModel>(deviceItems);
            OnPropertyChanged(nameof(UserCollectionsResult));
            OnPropertyChanged(nameof(DeviceCollectionsResult));
        }
    }
}
