/*
 * Backs the distribution point dialog. RefreshGroup rebuilds the master list from
 * ISccmFunctionManager and pre-selects points whose server name is in the confirmed list.
 * SearchText filters that list by server name into DistributionPointResult, and IsSelectedAll is
 * computed from, and written to, every row. CmdConfirm stores the selected points and invokes
 * ActConfirm. Rows call OnUpdatePropertyChanged whenever their selection changes, so the header
 * checkbox re-reads IsSelectedAll.
 */
using TalreRia.SMSClass;
using IxveTix.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxveTix.ViewModel
{
    public class DistributionPointViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        private ISccmFunctionManager _sccmManager;
        private string _searchText = "";
        public ObservableCollection<DistributionPointItemViewModel> DistributionPointCollections { get; set; } =
            new ObservableCollection<DistributionPointItemViewModel>();
        public ObservableCollection<DistributionPointItemViewModel> DistributionPointResult { get; set; } =
            new ObservableCollection<DistributionPointItemViewModel>();
        public List<DistributionPointInfo> ConfirmSelectDistributionPointList = new List<DistributionPointInfo>();
        public DistributionPointViewModel(ISccmFunctionManager sccmManager)
        {
            _sccmManager = sccmManager;
            CmdConfirm = new CommunityToolkit.Mvvm.Input.RelayCommand(ConfirmFun);

            //init
            DistributionPointResult = DistributionPointCollections;
        }

        /// <summary>
        /// Reads and writes cover the whole master list, including rows hidden by a search. Setting
        /// it updates each row, and each row triggers one IsSelectedAll notification, so n rows
        /// produce n notifications.
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetCheckedStatusOfHeaderCheckbox(DistributionPointCollections);
            set
            {
                SetCheckedStatusOfChildCheckboxes(DistributionPointCollections, value);
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                SetFilterOfDistributionPointSearchResult();
                // Unlike the deploy-group model, this one raises a notification for SearchText
                // after filtering.
                OnPropertyChanged(nameof(SearchText));
            }
        }
        public CommunityToolkit.Mvvm.Input.RelayCommand CmdConfirm { get; set; }
        public Action ActConfirm { get; set; }
        public void RefreshGroup()
        {
            DistributionPointCollections.Clear();
            foreach (var item in _sccmManager.GetDistributionPoints())
            {
                var isConfirmed = false;
                foreach (var confirmedPoint in ConfirmSelectDistributionPointList)
                {
                    // Points match by exact, case-sensitive ServerName equality.
                    if(confirmedPoint.ServerName == item.ServerName)
                    {
                        isConfirmed = true;
                        break;
                    }
                }
                // The initializer goes through the row's IsSelected setter, so each added row also
                // calls back into OnUpdatePropertyChanged.
                DistributionPointCollections.Add(new DistributionPointItemViewModel(item) { IsSelected = isConfirmed });
            }
            // The result is the master collection again, so a stored search text is not reapplied
            // after a refresh.
            DistributionPointResult = DistributionPointCollections;
            OnPropertyChanged(nameof(DistributionPointResult));
        }

        /// <summary>
        /// 更新Property Chang
        /// </summary>
        public void OnUpdatePropertyChanged()
        {
            //IsSelectedAll
            /**
             * 如果沒有加這個的話會導致全選之後無法再點擊export頁面的全選（必須重啟軟體才可以再點擊）
             **/
            OnPropertyChanged(nameof(IsSelectedAll));
        }

        #region private function

        private void ConfirmFun()
        {
            // Built from the master list after clearing, so the confirmed list matches current
            // selections, including rows hidden by the search.
            ConfirmSelectDistributionPointList.Clear();
            foreach (var item in DistributionPointCollections)
            {
                if (item.IsSelected)
                {
                    ConfirmSelectDistributionPointList.Add(item.DistributionPointInfo);
                }
            }
            // ActConfirm must be assigned beforehand, because it is invoked without a null check.
            ActConfirm.Invoke();
        }

        /// <summary>
        /// The header checkbox is checked only when every row is selected: with 3 rows and 2
        /// selected, 2 != 3 gives false. An empty list gives 0 == 0, which is true.
        /// </summary>
        private bool GetCheckedStatusOfHeaderCheckbox(IList<DistributionPointItemViewModel> targetCollection)
        {
            var count = 0;
            foreach (var item in targetCollection)
            {
                if (item.IsSelected)
                {
                    count++;
                }
            }
            return count == targetCollection.Count;
        }
        private void SetCheckedStatusOfChildCheckboxes(IList<DistributionPointItemViewModel> targetCollection, bool value)
        {
            foreach (var item in targetCollection)
            {
                item.IsSelected = value;
            }
        }

        private void SetFilterOfDistributionPointSearchResult()
        {
            IEnumerable<DistributionPointItemViewModel> filteredItems = DistributionPointCollections;
            if (!string.IsNullOrEmpty(SearchText))
            {
                // Only ServerName is searched, ignoring case; SiteCode is not matched.
                filteredItems = DistributionPointCollections.Where(x => x.ServerName.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase));
            }
            DistributionPointResult = new ObservableCollection<DistributionPointItemViewModel>(filteredItems);
            OnPropertyChanged(nameof(DistributionPointResult));
        }

        #endregion
    }


}
