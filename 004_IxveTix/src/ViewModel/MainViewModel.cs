/*
 * Drives a multi-page wizard. The user picks a model and an OS and chooses driver categories. The
 * code then downloads the matching driver archives and builds a driver package, an install package
 * or both, with an optional task sequence, distribution points and group deployments, all through
 * ISccmFunctionManager. Lookups come from ICCWebApiManager and downloads go through
 * IFileDownloader; both report progress into the same DownloadProgress pair. Selection setters
 * raise notices for the derived Is... and ...NextButtonIsEnabled flags that gate each page.
 * DownloadDriverLink fills _driverDlDetails and _driverDlFolderList, and the package builders then
 * read both.
 */
using TalreRia;
using TalreRia.Enums;
using TalreRia.Extentions;
using TalreRia.Interfaces;
using TalreRia.SMSClass;
using IxveTix.Parameter;
using IxveTix.Enumeration;
using IxveTix.Interfaces;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxveTix.ViewModel
{
    /// <summary>
    /// Derives from ObservableRecipient so that OnPropertyChanged and SetProperty are available.
    /// Most setters below assign the field and raise notices by hand, so they notify even when the
    /// value has not changed.
    /// </summary>
    public class MainViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        private readonly IDispatcherService _dispatcherService;
        /// <summary>
        /// Shared by all instances. BrowseDeployDialogFun and BrowseDistributionDialogFun read it
        /// to copy the confirmed dialog selections out of its presentation objects.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private readonly IFileDownloader _fileDownloader;
        private readonly ICCWebApiManager _ccWebApiManager;
        private readonly ISccmFunctionManager _sccmFunctionManager;
        private readonly ISettingManager _settingManager;
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        private List<OSViewModel> _supportedOSItems;
        /// <summary>
        /// Holds one entry per SupportedOS value, built in the constructor. UpdateSupportedOSItems
        /// flips IsEnabled on these same objects and does not replace the list.
        /// </summary>
        public List<OSViewModel> SupportedOSItems
        {
            get => _supportedOSItems;
            set
            {
                _supportedOSItems = value;
                this.OnPropertyChanged(nameof(SupportedOSItems));
            }
        }
        private OSViewModel _selectedOS;
        /// <summary>
        /// Changing the OS clears every HasAnyDriver flag through ResetDriverClassView, because the
        /// flags set by ShowDrirverClass belong to one OS and model pair.
        /// </summary>
        public OSViewModel SelectedOS
        {
            get => _selectedOS;
            set
            {
                _selectedOS = value;
                this.OnPropertyChanged(nameof(SelectedOS));
                this.OnPropertyChanged(nameof(IsSelectedOS));
                ResetDriverClassView();
            }
        }

        public bool IsSelectedOS => (SelectedOS != null);

        private List<string> _modelList;
        public List<string> ModelList
        {
            get => _modelList;
            set
            {
                _modelList = value;
                this.OnPropertyChanged(nameof(ModelList));
            }
        }
        private ModelItemViewModel _selectedModel;
        /// <summary>
        /// Gets the same reset as SelectedOS. The model's Name is the key passed to GetSupportedOS,
        /// GetDriverCategoryCount and GetDriverDetailResponses.
        /// </summary>
        public ModelItemViewModel SelectedModel
        {
            get => _selectedModel;
            set
            {
                _selectedModel = value;
                this.OnPropertyChanged(nameof(SelectedModel));
                this.OnPropertyChanged(nameof(IsSelectedModel));
                ResetDriverClassView();
            }
        }

        public bool IsSelectedModel => (SelectedModel != null);

        private bool _isGettingDriverClassComplete;
        /// <summary>
        /// Set to false when ShowDrirverClass starts and to true when it ends, on success or after
        /// a logged failure.
        /// </summary>
        public bool IsGettingDriverClassComplete
        {
            get => _isGettingDriverClassComplete;
            set
            {
                _isGettingDriverClassComplete = value;
                this.OnPropertyChanged(nameof(IsGettingDriverClassComplete));
            }
        }

        private DriverCategoryType _selectedDriverCategoryType;
        /// <summary>
        /// Full makes GetSelectDriverCategory return every category. Any other value uses only the
        /// categories the user ticked.
        /// </summary>
        public DriverCategoryType SelectedDriverCategoryType
        {
            get => _selectedDriverCategoryType;
            set
            {
                _selectedDriverCategoryType = value;
                this.OnPropertyChanged(nameof(SelectedDriverCategoryType));
                this.OnPropertyChanged(nameof(IsSelectedCustomDriverClass));
            }
        }
        public bool IsSelectedCustomDriverClass => this.SelectedDriverCategoryType == DriverCategoryType.Custom;


        /// <summary>
        /// Built once in the constructor with one unselected entry per DriverCategory value.
        /// GetSelectDriverCategory and ShowDrirverClass both walk this collection.
        /// </summary>
        public ObservableCollection<DriverCategoryViewModel> AllDriverCategories { get; set; }


        private string _informationStr;
        public string InformationStr
        {
            get => _informationStr;
            set
            {
                _informationStr = value;
                this.OnPropertyChanged(nameof(InformationStr));
            }
        }

        private string _driverPackageName;
        /// <summary>
        /// Every name, task sequence and choice setter on the driver package page also raises
        /// GenerateDPackageNextButtonIsEnabled. That flag is computed from them, so without the
        /// notice the button would show a stale state.
        /// </summary>
        public string DriverPackageName
        {
            get => _driverPackageName;
            set
            {
                _driverPackageName = value;
                this.OnPropertyChanged(nameof(DriverPackageName));
                this.OnPropertyChanged(nameof(GenerateDPackageNextButtonIsEnabled));
            }
        }

        private CreateTaskSequenceType _selectedDPCreateTaskSequenceType;
        public CreateTaskSequenceType SelectedDPCreateTaskSequenceType
        {
            get => _selectedDPCreateTaskSequenceType;
            set
            {
                _selectedDPCreateTaskSequenceType = value;
                this.OnPropertyChanged(nameof(SelectedDPCreateTaskSequenceType));
                this.OnPropertyChanged(nameof(GenerateDPackageNextButtonIsEnabled));
            }
        }
        private string _newDPTaskSequenceName;
        public string NewDPTaskSequenceName
        {
            get => _newDPTaskSequenceName;
            set
            {
                _newDPTaskSequenceName = value;
                this.OnPropertyChanged(nameof(NewDPTaskSequenceName));
                this.OnPropertyChanged(nameof(GenerateDPackageNextButtonIsEnabled));
            }
        }

        private List<string> _taskSequenceList;
        public List<string> TaskSequenceList
        {
            get => _taskSequenceList;
            set
            {
                _taskSequenceList = value;
                this.OnPropertyChanged(nameof(TaskSequenceList));
            }
        }

        private string _selectedDPTaskSequence;
        public string SelectedDPTaskSequence
        {
            get => _selectedDPTaskSequence;
            set
            {
                _selectedDPTaskSequence = value;
                this.OnPropertyChanged(nameof(SelectedDPTaskSequence));
                this.OnPropertyChanged(nameof(GenerateDPackageNextButtonIsEnabled));
            }
        }

        private string _swPackageName;
        /// <summary>
        /// The software page setters raise GenerateSwPackageNextButtonIsEnabled in the same way,
        /// for the same reason.
        /// </summary>
        public string SwPackageName
        {
            get => _swPackageName;
            set
            {
                _swPackageName = value;
                this.OnPropertyChanged(nameof(SwPackageName));
                this.OnPropertyChanged(nameof(GenerateSwPackageNextButtonIsEnabled));
            }
        }
        private CreateTaskSequenceType _selectedSPCreateTaskSequenceType;
        public CreateTaskSequenceType SelectedSPCreateTaskSequenceType
        {
            get => _selectedSPCreateTaskSequenceType;
            set
            {
                _selectedSPCreateTaskSequenceType = value;
                this.OnPropertyChanged(nameof(SelectedSPCreateTaskSequenceType));
                this.OnPropertyChanged(nameof(GenerateSwPackageNextButtonIsEnabled));
            }
        }
        private string _newSPTaskSequenceName;
        public string NewSPTaskSequenceName
        {
            get => _newSPTaskSequenceName;
            set
            {
                _newSPTaskSequenceName = value;
                this.OnPropertyChanged(nameof(NewSPTaskSequenceName));
                this.OnPropertyChanged(nameof(GenerateSwPackageNextButtonIsEnabled));
            }
        }
        private string _selectedSPTaskSequence;
        public string SelectedSPTaskSequence
        {
            get => _selectedSPTaskSequence;
            set
            {
                _selectedSPTaskSequence = value;
                this.OnPropertyChanged(nameof(SelectedSPTaskSequence));
                this.OnPropertyChanged(nameof(GenerateSwPackageNextButtonIsEnabled));
            }
        }
        private bool _isSelectedDeployGroup;
        /// <summary>
        /// When true, GenerateSwPackageNextButtonIsEnabled requires at least one confirmed group,
        /// and CreateSoftwarePackageFun deploys to the groups after building.
        /// </summary>
        public bool IsSelectedDeployGroup
        {
            get => _isSelectedDeployGroup;
            set
            {
                _isSelectedDeployGroup = value;
                this.OnPropertyChanged(nameof(IsSelectedDeployGroup));
                this.OnPropertyChanged(nameof(GenerateSwPackageNextButtonIsEnabled));
            }
        }
        private bool _isSelectedDistributionPointDP;
        /// <summary>
        /// The DP and SW flags decide whether the matching distribution point list goes to the
        /// package builders. When a flag is off, null is passed instead.
        /// </summary>
        public bool IsSelectedDistributionPointDP
        {
            get => _isSelectedDistributionPointDP;
            set
            {
                _isSelectedDistributionPointDP = value;
                this.OnPropertyChanged(nameof(IsSelectedDistributionPointDP));
                this.OnPropertyChanged(nameof(UploadPageNextButtonIsEnabled));
            }
        }
        private bool _isSelectedDistributionPointSW;
        public bool IsSelectedDistributionPointSW
        {
            get => _isSelectedDistributionPointSW;
            set
            {
                _isSelectedDistributionPointSW = value;
                this.OnPropertyChanged(nameof(IsSelectedDistributionPointSW));
                this.OnPropertyChanged(nameof(UploadPageNextButtonIsEnabled));
            }
        }


        /// <summary>
        /// Filled only by BrowseDeployDialogFun, from the user groups and device groups confirmed
        /// in the deploy dialog.
        /// </summary>
        private List<SMSCollection> SelectDeployGroupList = new List<SMSCollection>();
        /// <summary>
        /// Joins the names with a comma and a space; groups A and B give "A, B". An empty list
        /// gives an empty string, which the Next-button checks treat as no selection.
        /// </summary>
        public string SelectDeployGroupStr
        {
            get
            {
                string Result = "";
                foreach (SMSCollection item in SelectDeployGroupList)
                {
                    if (!string.IsNullOrEmpty(Result))
                    {
                        Result += ", " + item.Name;
                    }
                    else
                    {
                        Result += item.Name;
                    }
                }
                return Result;
            }
        }
        /// <summary>
        /// Filled from the distribution point dialog in driver package mode. The ServerName values
        /// are joined the same way as SelectDeployGroupStr.
        /// </summary>
        private List<DistributionPointInfo> SelectDistributionPointListDP = new List<DistributionPointInfo>();
        public string SelectDistributionPointStrDP
        {
            get
            {
                string Result = "";
                foreach (DistributionPointInfo item in SelectDistributionPointListDP)
                {
                    if (!string.IsNullOrEmpty(Result))
                    {
                        Result += ", " + item.ServerName;
                    }
                    else
                    {
                        Result += item.ServerName;
                    }
                }
                return Result;
            }
        }

        /// <summary>
        /// The software-mode counterpart, filled from the dialog items marked IsSelected.
        /// </summary>
        private List<DistributionPointInfo> SelectDistributionPointListSW = new List<DistributionPointInfo>();
        public string SelectDistributionPointStrSW
        {
            get
            {
                string Result = "";
                foreach (DistributionPointInfo item in SelectDistributionPointListSW)
                {
                    if (!string.IsNullOrEmpty(Result))
                    {
                        Result += ", " + item.ServerName;
                    }
                    else
                    {
                        Result += item.ServerName;
                    }
                }
                return Result;
            }
        }

        private int _downloadProgress;
        /// <summary>
        /// Written by FileDownloader_DownloadProgress during both the download phase and the
        /// package generation phase.
        /// </summary>
        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                _downloadProgress = value;
                this.OnPropertyChanged(nameof(DownloadProgress));
            }
        }

        private string _downloadProgressStr;
        public string DownloadProgressStr
        {
            get => _downloadProgressStr;
            set
            {
                _downloadProgressStr = value;
                this.OnPropertyChanged(nameof(DownloadProgressStr));
            }
        }

        private DownloadDriverStatus _downloadDriverPageStatus;
        /// <summary>
        /// Each status change also refreshes IsDownloadDriverPageComplete and IsDownloadPageFail,
        /// the two flags derived from the status.
        /// </summary>
        public DownloadDriverStatus DownloadDriverPageStatus
        {
            get => _downloadDriverPageStatus;
            set
            {
                _downloadDriverPageStatus = value;
                this.OnPropertyChanged(nameof(DownloadDriverPageStatus));
                this.OnPropertyChanged(nameof(IsDownloadDriverPageComplete));
                this.OnPropertyChanged(nameof(IsDownloadPageFail));
            }
        }

        public bool IsDownloadDriverPageComplete => _downloadDriverPageStatus == DownloadDriverStatus.GeneratingPackageComplete;

        /// <summary>
        /// GeneratingNothing counts as a failure, so a query that returns no drivers ends the page
        /// in the failed state.
        /// </summary>
        public bool IsDownloadPageFail => _downloadDriverPageStatus == DownloadDriverStatus.DownloadFailed
                                            || _downloadDriverPageStatus == DownloadDriverStatus.GeneratingPackageFailed
                                            || _downloadDriverPageStatus == DownloadDriverStatus.GeneratingNothing;



        /// <summary>
        /// Gates the driver package page and always returns true outside driver package mode.
        /// Otherwise a package name is required, plus a new task sequence name for New or a chosen
        /// sequence for AddExist; None needs nothing more. For example, name "Pkg" with New and an
        /// empty new name returns false.
        /// </summary>
        public bool GenerateDPackageNextButtonIsEnabled
        {
            get
            {
                if (!AppParameter.IsDriverPackage)
                {
                    return true;
                }
                if (string.IsNullOrEmpty(this.DriverPackageName))
                {
                    return false;
                }
                switch (this.SelectedDPCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        if (string.IsNullOrEmpty(this.NewDPTaskSequenceName))
                        {
                            return false;
                        }
                        break;
                    case CreateTaskSequenceType.AddExist:
                        if (string.IsNullOrEmpty(this.SelectedDPTaskSequence))
                        {
                            return false;
                        }
                        break;
                    default: break;
                }

                return true;
            }
        }
        /// <summary>
        /// Applies the same checks as the driver page but has no mode bypass. It adds one rule:
        /// when deploy groups are switched on, at least one group must have been confirmed.
        /// </summary>
        public bool GenerateSwPackageNextButtonIsEnabled
        {
            get
            {
                if (string.IsNullOrEmpty(this.SwPackageName))
                {
                    return false;
                }
                switch (this.SelectedSPCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        if (string.IsNullOrEmpty(this.NewSPTaskSequenceName))
                        {
                            return false;
                        }
                        break;
                    case CreateTaskSequenceType.AddExist:
                        if (string.IsNullOrEmpty(this.SelectedSPTaskSequence))
                        {
                            return false;
                        }
                        break;
                    default: break;
                }



                if (this.IsSelectedDeployGroup && string.IsNullOrEmpty(this.SelectDeployGroupStr))
                {
                    return false;
                }




                return true;
            }
        }
        /// <summary>
        /// Blocks only when an active mode has its distribution point checkbox on but no point
        /// confirmed. With both checkboxes off it returns true.
        /// </summary>
        public bool UploadPageNextButtonIsEnabled
        {
            get
            {
                if (AppParameter.IsDriverPackage)
                {
                    if (this.IsSelectedDistributionPointDP && string.IsNullOrEmpty(this.SelectDistributionPointStrDP))
                    {
                        return false;
                    }
                }
                if (AppParameter.IsSoftwarePackage)
                {
                    if (this.IsSelectedDistributionPointSW && string.IsNullOrEmpty(this.SelectDistributionPointStrSW))
                    {
                        return false;
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// Static pass-throughs so that bindings can read the mode flags from AppParameter.
        /// </summary>
        public static bool IsDriverPackage => AppParameter.IsDriverPackage;
        public static bool IsSoftwarePackage => AppParameter.IsSoftwarePackage;



        /// <summary>
        /// OriginalModelList holds the full fetched list. CategorizedModelList holds the category
        /// filter of it, and ModelListResult holds the text search over the category list. Each
        /// stage is rebuilt from the stage before it.
        /// </summary>
        public ObservableCollection<ModelItemViewModel> OriginalModelList { get; set; } = new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> CategorizedModelList { get; set; } = new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> ModelListResult { get; set; } = new ObservableCollection<ModelItemViewModel>();


        private string _searchModelText = "";
        /// <summary>
        /// Each change reruns UpdateSearchResult against the current category list.
        /// </summary>
        public string SearchModelText
        {
            get => _searchModelText;
            set
            {
                SetProperty(ref _searchModelText, value);
                UpdateSearchResult();
            }
        }

        private ModelCategory _selectedModelCategory;
        /// <summary>
        /// Rebuilds CategorizedModelList from OriginalModelList, keeping every item for All. It
        /// then reapplies the text search so that ModelListResult reflects both filters.
        /// </summary>
        public ModelCategory SelectedModelCategory
        {
            get => _selectedModelCategory;
            set
            {
                SetProperty(ref _selectedModelCategory, value);
                if (_selectedModelCategory == ModelCategory.All)
                {
                    this.CategorizedModelList = new ObservableCollection<ModelItemViewModel>(this.OriginalModelList);
                }
                else
                {
                    this.CategorizedModelList = new ObservableCollection<ModelItemViewModel>(this.OriginalModelList.Where(x => x.Category == _selectedModelCategory) );
                }
                UpdateSearchResult();
            }
        }


        private bool _isModelListLoaded;
        /// <summary>
        /// ShowModelList sets this to false before the fetch and to true after it, so it stays
        /// false if the fetch throws.
        /// </summary>
        public bool IsModelListLoaded
        {
            get => _isModelListLoaded;
            set => SetProperty(ref _isModelListLoaded, value);
        }


        private bool _isNotAutoRestartPC;

        /// <summary>
        /// Stored inverted: the software package builders pass !_isNotAutoRestartPC as the restart
        /// argument.
        /// </summary>
        public bool IsNotAutoRestartPC
        {
            get => _isNotAutoRestartPC;
            set
            {
                _isNotAutoRestartPC = value;
                this.OnPropertyChanged(nameof(IsNotAutoRestartPC));
            }
        }

        private bool _isHideInstallProcess;
        /// <summary>
        /// Passed to DeployTaskSequence for each group deployment.
        /// </summary>
        public bool IsHideInstallProcess
        {
            get => _isHideInstallProcess;
            set
            {
                _isHideInstallProcess = value;
                this.OnPropertyChanged(nameof(IsHideInstallProcess));
            }
        }
        /// <summary>
        /// Filled by DownloadDriverLink. CreateSoftwarePackageFun reads it to write the install
        /// script.
        /// </summary>
        private List<DriverDetailResponse> _driverDlDetails = new List<DriverDetailResponse>();
        /// <summary>
        /// Holds one expected local folder path per driver detail, in the same order, whether or
        /// not that driver was downloaded. Both package builders use it as their source list.
        /// </summary>
        private List<string> _driverDlFolderList = new List<string>();
        public RelayCommand CmdNextPage { get; set; }
        public RelayCommand CmdPreviousPage { get; set; }
        public RelayCommand CmdDownloadCancel { get; set; }
        public RelayCommand CmdCreateDriverPackage { get; set; }
        public RelayCommand CmdBrowseDeployDialog { get; set; }
        public RelayCommand CmdBrowseDistrubutionPointDialog { get; set; }
        public RelayCommand CmdDownloadDriverLink { get; set; }

        /// <summary>
        /// These navigation and dialog callbacks are assigned from outside. The command handlers
        /// invoke them through the dispatcher.
        /// </summary>
        public Action NavigateNextPage { get; set; }

        public Action NavigatePreviousPage { get; set; }

        public Func<bool> OpenDeployDialog { get; set; }
        public Func<bool> OpenDistributionPointyDialog { get; set; }

        /// <summary>
        /// Replaced at the start of each DownloadDriverLink run. DownloadCancelFun cancels
        /// whichever source is current.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();




        /// <summary>
        /// The same handler is attached to both the downloader and the package generation progress
        /// events, so a single progress display follows both phases.
        /// </summary>
        public MainViewModel(IDispatcherService dispatcherService,
                             IFileDownloader fileDownloader,
                             ICCWebApiManager ccWebApiManager,
                             ISccmFunctionManager sccmFunctionManager,
                             ISettingManager settingManager)
        {
            this._dispatcherService = dispatcherService;
            this._fileDownloader = fileDownloader;
            this._ccWebApiManager = ccWebApiManager;
            this._sccmFunctionManager = sccmFunctionManager;
            this._fileDownloader.DownloadProgress += FileDownloader_DownloadProgress;
            this._sccmFunctionManager.PackageGenerateProgress += FileDownloader_DownloadProgress;
            this._settingManager = settingManager;
            // Creates one OSViewModel per SupportedOS value, all disabled until
            // UpdateSupportedOSItems runs for a model.
            SupportedOSItems = Enum.GetValues(typeof(SupportedOS)).Cast<SupportedOS>().Select(os => new OSViewModel
            {
                OS = os,
                IsEnabled = false
            }).ToList();

            // Creates one unselected DriverCategoryViewModel per DriverCategory value, with
            // HasAnyDriver left at its default.
            AllDriverCategories = new ObservableCollection<DriverCategoryViewModel>(Enum.GetValues(typeof(DriverCategory)).Cast<DriverCategory>().Select(category => new DriverCategoryViewModel
            {
                Category = category,
                IsSelected = false
            }));

            CmdNextPage = new RelayCommand(NextPageFun);
            CmdPreviousPage = new RelayCommand(BackPageFun);
            CmdDownloadCancel = new RelayCommand(DownloadCancelFun);
            CmdBrowseDeployDialog = new RelayCommand(BrowseDeployDialogFun);
            CmdBrowseDistrubutionPointDialog = new RelayCommand(BrowseDistributionDialogFun);
            CmdDownloadDriverLink = new RelayCommand(DownloadDriverLink);
        }

        /// <summary>
        /// Requires SelectedModel to be set, because its name is the lookup key. An OS is enabled
        /// only when the dictionary holds it with true; any other OS is disabled, and the selection
        /// is cleared if that OS was selected. With no selection left, the first enabled OS in enum
        /// order is chosen, or null if none is enabled.
        /// </summary>
        private async Task UpdateSupportedOSItems()
        {
            OSViewModel firstSupportedOS = null;
            Dictionary<SupportedOS, bool> supportedOs = _ccWebApiManager.GetSupportedOS(SelectedModel.Name);
            foreach (var item in SupportedOSItems)
            {

                if (supportedOs.TryGetValue(item.OS, out bool isEnabled) && isEnabled)
                {
                    item.IsEnabled = isEnabled;
                    if (firstSupportedOS == null)
                    {
                        firstSupportedOS = item;
                    }
                }
                else
                {
                    item.IsEnabled = false;
                    if (SelectedOS == item)
                    {
                        SelectedOS = null;
                    }
                }

            }
            if (SelectedOS == null)
            {
                SelectedOS = firstSupportedOS;
            }
        }

        /// <summary>
        /// Runs the update on the thread pool and logs any exception instead of throwing it. A null
        /// SupportedOSItems makes the call a no-op.
        /// </summary>
        public async Task RefreshSupportedOS()
        {
            try
            {
                if (SupportedOSItems != null)
                {
                    await Task.Run(UpdateSupportedOSItems);
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(RefreshSupportedOS));
            }

        }


        /// <summary>
        /// Clears the HasAnyDriver flag on every category. ShowDrirverClass only ever sets flags to
        /// true, so this reset is what removes stale flags after the OS or model changes.
        /// </summary>
        public void ResetDriverClassView()
        {
            try
            {
                if (AllDriverCategories != null)
                {
                    AllDriverCategories.ToList().ForEach(item => item.HasAnyDriver = false);
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ResetDriverClassView));
            }

        }
        /// <summary>
        /// Fetches per-category driver counts for the selected OS and model and marks each category
        /// whose count is above zero. A missing category or a zero count leaves the flag as it was.
        /// IsGettingDriverClassComplete becomes true on both the success and the failure path.
        /// </summary>
        public async Task ShowDrirverClass()
        {
            IsGettingDriverClassComplete = false;
            try
            {
                await Task.Run(async () =>
                {

                    Dictionary<DriverCategory, int> driverCounts = _ccWebApiManager.GetDriverCategoryCount(SelectedOS.OS, SelectedModel.Name);
                    foreach (var item in AllDriverCategories)
                    {
                        int count = 0;
                        if (driverCounts.TryGetValue(item.Category, out count) && (count > 0))
                        {
                            item.HasAnyDriver = true;
                        }
                    }
                    IsGettingDriverClassComplete = true;
                });

            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowDrirverClass));
                IsGettingDriverClassComplete = true;
            }

        }
        /// <summary>
        /// Builds the summary text shown before the download. SelectedOS and SelectedModel must be
        /// set; if either is null, the exception is logged and InformationStr keeps its previous
        /// text.
        /// </summary>
        public void ShowInformation()
        {
            try
            {
                StringBuilder sb = new StringBuilder();




                sb.AppendLine("OS Information:");
                sb.AppendLine("• " + this.SelectedOS.Description);
                sb.AppendLine("");
                sb.AppendLine("Select Model:");
                sb.AppendLine($"• {this.SelectedModel}");
                sb.AppendLine("");
                sb.AppendLine("Select Driver Category:");

                // Lists every category under Full; otherwise it lists only the ticked ones.
                List<DriverCategory> selectDriverCategory = GetSelectDriverCategory();
                foreach (var item in selectDriverCategory)
                {
                    sb.AppendLine("• " + item.GetDescriptionText());
                }

                // Software mode shows the deploy groups and the SW distribution points. Driver
                // mode shows only the driver package distribution points.
                if (AppParameter.IsSoftwarePackage)
                {
                    if (IsSelectedDeployGroup && !string.IsNullOrEmpty(SelectDeployGroupStr))
                    {
                        sb.AppendLine("");
                        sb.AppendLine("Deploy Groups:");
                        sb.AppendLine("•" + SelectDeployGroupStr);
                    }

                    if (IsSelectedDistributionPointSW && !string.IsNullOrEmpty(SelectDistributionPointStrSW))
                    {
                        sb.AppendLine("");
                        sb.AppendLine("Destribution Points:");
                        sb.AppendLine("•" + SelectDistributionPointStrSW);
                    }
                }
                else
                {
                    if (IsSelectedDistributionPointDP && !string.IsNullOrEmpty(SelectDistributionPointStrDP))
                    {
                        sb.AppendLine("");
                        sb.AppendLine("Destribution Points:");
                        sb.AppendLine("•" + SelectDistributionPointStrDP);
                    }
                }

                this.InformationStr = sb.ToString();
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowInformation));
            }
        }

        /// <summary>
        /// Runs as fire-and-forget on the thread pool and reports only through
        /// DownloadDriverPageStatus and the progress properties. The token is also passed to
        /// Task.Run, so a cancel before the task starts means the body never runs and the status is
        /// not updated.
        /// </summary>
        public void DownloadDriverLink()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;

            _ = Task.Run(async () =>
             {
                 List<Uri> downloadUrls = new List<Uri>();
                 // Reads the root download folder inside the task, so each run uses the current
                 // setting.
                 string driverSourceFolderPath = _settingManager.GetDriverSourceFolderPath();
                 LogTool.Log("DriverSourceFolderPath : " + driverSourceFolderPath, nameof(DownloadDriverLink));


                 try
                 {
                     DownloadDriverPageStatus = DownloadDriverStatus.Downloading;

                     // In fake mode no folder is created.
                     if (!App.IsFake)
                     {
                         if (!System.IO.Directory.Exists(driverSourceFolderPath))
                         {
                             System.IO.Directory.CreateDirectory(driverSourceFolderPath);
                         }
                     }



                     List<DriverCategory> selectDriverCategoryList = GetSelectDriverCategory();
                     // Replaces the previous run's details. An empty result ends the run with
                     // GeneratingNothing before any download.
                     _driverDlDetails = _ccWebApiManager.GetDriverDetailResponses(SelectedOS.OS, SelectedModel.Name, selectDriverCategoryList);

                     if (_driverDlDetails.Count == 0)
                     {
                         DownloadDriverPageStatus = DownloadDriverStatus.GeneratingNothing;
                         return;
                     }
                     // The folder list is rebuilt from scratch so that it stays aligned with
                     // _driverDlDetails.
                     _driverDlFolderList.Clear();
                     foreach (var driverItemInfo in _driverDlDetails)
                     {
                         string driverZipFileName = GetFileNameFromUrl(driverItemInfo.Link);
                         string targetFolderPath = "";

                         // Target folder example for root R: Internal_category "Audio" with Vendor
                         // "V" gives R\Audio\V. Only one of them set gives R\Audio or R\V, and
                         // neither gives R.
                         if (string.IsNullOrEmpty(driverItemInfo.Internal_category) && string.IsNullOrEmpty(driverItemInfo.Vendor))
                         {
                             //都沒有值時
                             targetFolderPath = driverSourceFolderPath;
                         }
                         else if (!string.IsNullOrEmpty(driverItemInfo.Internal_category) && string.IsNullOrEmpty(driverItemInfo.Vendor))
                         {
                             //有Category時
                             targetFolderPath = Path.Combine(driverSourceFolderPath, driverItemInfo.Internal_category);
                         }
                         else if (string.IsNullOrEmpty(driverItemInfo.Internal_category) && !string.IsNullOrEmpty(driverItemInfo.Vendor))
                         {
                             //只有 Vendor 時
                             targetFolderPath = Path.Combine(driverSourceFolderPath, driverItemInfo.Vendor);
                         }
                         else
                         {//都有值時
                             targetFolderPath = Path.Combine(driverSourceFolderPath, driverItemInfo.Internal_category, driverItemInfo.Vendor);
                         }

                         // The driver's local folder is named after the part of the link that
                         // GetFileNameFromUrl returns.
                         string targetDriverLocalFolderPath = Path.Combine(targetFolderPath, driverZipFileName);
                         _driverDlFolderList.Add(targetDriverLocalFolderPath);
                         // A folder that already exists is not downloaded again. Its path stays in
                         // _driverDlFolderList, so the package still includes it.
                         if (!Directory.Exists(targetDriverLocalFolderPath))
                         {
                             downloadUrls.Add(new Uri(driverItemInfo.Link));
                         }
                         else
                         {
                             LogTool.Log($"{targetDriverLocalFolderPath} already exist, {driverItemInfo.Link} will not download", nameof(DownloadDriverLink));
                         }
                     }
                 }
                 catch (Exception ex)
                 {
                     // Any failure while preparing, including the detail query or a link that Uri
                     // cannot parse, ends the run as DownloadFailed before anything is downloaded.
                     LogTool.Log(ex.Message, nameof(DownloadDriverLink));
                     DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                     return;

                 }



                 try
                 {
                     // All URLs are downloaded into the root folder with the cancellation token.
                     // An empty list is still passed when every folder already exists.
                     bool downloadSuccess = await _fileDownloader.DownloadUrlsAsync(downloadUrls, driverSourceFolderPath, cancellationToken, true);


                     if (downloadSuccess)
                     {
                         bool generatePackageSuccess = true;

                         // The driver package is built first, then the software package. The
                         // software step is skipped if the driver package failed, and each builder
                         // sets GeneratingPackage while it runs.
                         if (AppParameter.IsDriverPackage)
                         {
                             if (!CreateDriverPackageFun(cancellationToken))
                             {
                                 generatePackageSuccess = false;
                             }
                         }

                         if (generatePackageSuccess)
                         {
                             if (AppParameter.IsSoftwarePackage)
                             {
                                 if (!CreateSoftwarePackageFun())
                                 {
                                     generatePackageSuccess = false;
                                 }
                             }
                         }

                         // The status is complete only when every builder enabled by the mode
                         // flags succeeded.
                         DownloadDriverPageStatus = generatePackageSuccess ? DownloadDriverStatus.GeneratingPackageComplete : DownloadDriverStatus.GeneratingPackageFailed;
                     }
                     else
                     {
                         DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                     }
                 }
                 catch (Exception ex)
                 {
                     // Any exception that reaches this catch is reported as DownloadFailed, not as
                     // GeneratingPackageFailed.
                     LogTool.Log(ex.Message, nameof(DownloadDriverLink));
                     DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                 }
             }


            , cancellationToken);

        }

        /// <summary>
        /// Returns the text between the last slash and the last underscore. For "a/b/Net_v2.zip"
        /// the slash is at 3 and the underscore at 7, so Substring(4, 3) gives "Net". With no slash
        /// or no underscore it returns an empty string.
        /// </summary>
        private string GetFileNameFromUrl(string url)
        {
            int lastSlashIndex = url.LastIndexOf('/');
            if (lastSlashIndex != -1)
            {
                int underscoreIndex = url.LastIndexOf('_');
                if (underscoreIndex != -1)
                {
                    return url.Substring(lastSlashIndex + 1, underscoreIndex - lastSlashIndex - 1);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs on whichever thread raises the progress events and only copies the values into the
        /// bound properties.
        /// </summary>
        private void FileDownloader_DownloadProgress(string progressStr, int progressValue)
        {
            DownloadProgress = progressValue;
            DownloadProgressStr = progressStr;
        }
        /// <summary>
        /// Resets the search text, category and selection first; those setters still run against
        /// the old lists, and clearing SelectedModel also resets the driver class flags. The model
        /// list is then fetched, and all three list stages are set to the same full list.
        /// </summary>
        public async Task ShowModelList()
        {


            try
            {
                this.SearchModelText = "";
                this.SelectedModelCategory = ModelCategory.All;
                SelectedModel = null;
                IsModelListLoaded = false;

                ModelListResult = new ObservableCollection<ModelItemViewModel>();
                await Task.Delay(100);
                List<ModelItemViewModel> modelItems = _ccWebApiManager.GetModelDetail().Select(x=>new ModelItemViewModel(x.Name,x.Category)).ToList();

                OriginalModelList = new ObservableCollection<ModelItemViewModel>(modelItems);
                CategorizedModelList = new ObservableCollection<ModelItemViewModel>(modelItems);
                ModelListResult = new ObservableCollection<ModelItemViewModel>(modelItems);
                IsModelListLoaded = true;
                // ModelListResult is a plain auto-property, so its change is announced here
                // explicitly.
                OnPropertyChanged(nameof(this.ModelListResult));
                OnPropertyChanged(nameof(this.SelectedModel));
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowModelList));
            }
        }

        /// <summary>
        /// Logs the exception and leaves TaskSequenceList unchanged when the lookup throws.
        /// </summary>
        public void ShowTaskSequenceList()
        {
            try
            {
                TaskSequenceList = _sccmFunctionManager.GetTaskSequenceNameList();
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowTaskSequenceList));
            }
        }

        /// <summary>
        /// The result follows the order of AllDriverCategories, which is enum order.
        /// </summary>
        public List<DriverCategory> GetSelectDriverCategory()
        {
            List<DriverCategory> selectDriverCategory = new List<DriverCategory>();
            foreach (var item in AllDriverCategories.ToList())
            {
                if (SelectedDriverCategoryType == DriverCategoryType.Full)
                {
                    selectDriverCategory.Add(item.Category);
                }
                else
                {
                    if (item.IsSelected)
                    {
                        selectDriverCategory.Add(item.Category);
                    }
                }
            }
            return selectDriverCategory;
        }
        #region Command Functions
        /// <summary>
        /// NavigateNextPage must be assigned before this command runs. The call goes through the
        /// dispatcher, and an exception thrown by Dispatch itself is logged.
        /// </summary>
        private void NextPageFun()
        {
            try
            {
                this._dispatcherService.Dispatch(() =>
                {
                    NavigateNextPage();
                });
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(NextPageFun));
            }
        }
        private void BackPageFun()
        {
            try
            {
                this._dispatcherService.Dispatch(() =>
                {
                    NavigatePreviousPage();
                });
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(BackPageFun));
            }
        }
        /// <summary>
        /// Cancels the current token, which reaches the downloader and the driver package builder.
        /// CreateSoftwarePackageFun is not given the token.
        /// </summary>
        private void DownloadCancelFun()
        {
            try
            {
                _cancellationTokenSource.Cancel();
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(DownloadCancelFun));
            }
        }





        /// <summary>
        /// Returns true without doing any work outside driver package mode. The folder name is the
        /// user's name plus a yyyyMMddHHmmss stamp, so "Pkg" becomes Pkg_ followed by 14 digits;
        /// any existing folder with that name is deleted first. The manager receives the unstamped
        /// DriverPackageName, the stamped folder and the downloaded folder list.
        /// </summary>
        private bool CreateDriverPackageFun(CancellationToken cancellationToken)
        {
            if (!AppParameter.IsDriverPackage)
            {
                return true;
            }
            bool Result = false;
            this.DownloadDriverPageStatus = DownloadDriverStatus.GeneratingPackage;
            bool createSuccess = false;
            try
            {
                string timeStr = DateTime.Now.ToString("yyyyMMddHHmmss");
                // The description combines a fixed prefix, the model's string form, the OS value
                // and the same stamp used for the folder.
                string packageDescription = $"BRIVERIA {this.SelectedModel} {this.SelectedOS.OS.ToString()} driver package {timeStr}";
                string packageName = $"{this.DriverPackageName}_{timeStr}";
                var driverPackageSourceFolderPath = _settingManager.GetDriverPackageSourceFolderPath();
                string packageFolderPath = Path.Combine(driverPackageSourceFolderPath, packageName);

                LogTool.Log("DriverPackageSourceFolderPath : " + driverPackageSourceFolderPath, nameof(CreateDriverPackageFun));



                // In fake mode the folder is neither deleted nor created.
                if (!App.IsFake)
                {
                    if (Directory.Exists(packageFolderPath))
                    {
                        Directory.Delete(packageFolderPath, true);
                    }
                    Directory.CreateDirectory(packageFolderPath);
                }


                // A null list means no distribution point was chosen for this package.
                List<DistributionPointInfo> distributionPoints = IsSelectedDistributionPointDP ? SelectDistributionPointListDP : null;
                // New creates a task sequence named NewDPTaskSequenceName, and AddExist adds the
                // package to SelectedDPTaskSequence. None, or any other value, creates only the
                // package.
                switch (SelectedDPCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        LogTool.Log("Create New TaskSequence", nameof(CreateDriverPackageFun));
                        string taskDescription = $"BRIVERIA {this.SelectedModel} {this.SelectedOS.OS.ToString()} Task Sequence {timeStr}";

                        createSuccess = _sccmFunctionManager.CreateNewDrvierPackageTaskSequence(this._driverDlFolderList,
                                                                                                this.DriverPackageName,
                                                                                                packageDescription,
                                                                                                packageFolderPath,
                                                                                                this.NewDPTaskSequenceName,
                                                                                                taskDescription,
                                                                                                cancellationToken,
                                                                                                distributionPoints);
                        break;
                    case CreateTaskSequenceType.AddExist:
                        LogTool.Log("Add DriverPackage to TaskSequence", nameof(CreateDriverPackageFun));
                        createSuccess = _sccmFunctionManager.AddApplyDrvierPackageAction2TaskSequence(this._driverDlFolderList,
                                                                                                this.DriverPackageName,
                                                                                                packageDescription,
                                                                                                packageFolderPath,
                                                                                                this.SelectedDPTaskSequence,
                                                                                                cancellationToken,
                                                                                                distributionPoints);
                        break;
                    case CreateTaskSequenceType.None:
                    default:
                        LogTool.Log("Create DriverPackage only", nameof(CreateDriverPackageFun));
                        string packageId = "";
                        createSuccess = _sccmFunctionManager.CreateDriverPackage(this._driverDlFolderList,
                                                                                 this.DriverPackageName,
                                                                                 packageDescription,
                                                                                 packageFolderPath,
                                                                                 cancellationToken,
                                                                                 distributionPoints,
                                                                                 out packageId);
                        break;
                }


                Result = createSuccess;
            }
            catch (TaskCanceledException)
            {
                LogTool.Log("Generate package canceled by user.", nameof(CreateDriverPackageFun));
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(CreateDriverPackageFun));
            }

            return Result;
        }


        /// <summary>
        /// Builds a stamped package folder, copies every downloaded driver folder into it and
        /// writes InstallAll.cmd. It then creates the package and an optional task sequence, and
        /// finally deploys to each confirmed group. It returns false at the first step that fails.
        /// </summary>
        private bool CreateSoftwarePackageFun()
        {
            bool Result = false;
            this.DownloadDriverPageStatus = DownloadDriverStatus.GeneratingPackage;
            bool createSuccess = false;
            string taskSeuqnceName = "";
            try
            {
                string timeStr = DateTime.Now.ToString("yyyyMMddHHmmss");
                string packageDescription = $"BRIVERIA {this.SelectedModel} {this.SelectedOS.OS.ToString()} software package {timeStr}";
                string packageName = $"{this.SwPackageName}_{timeStr}";
                var softwarePackageSourceFolderPath = _settingManager.GetSoftwarePackageSourceFolderPath();
                string packageFolderPath = Path.Combine(softwarePackageSourceFolderPath, packageName);
                LogTool.Log("SoftwarePackageSourceFolderPath : " + softwarePackageSourceFolderPath, nameof(CreateSoftwarePackageFun));


                bool createCmdSuccess = false;
                string cmdFileName = "";
                // Outside fake mode the copy must succeed before the script is written. In fake
                // mode the file steps are skipped and cmdFileName stays empty.
                if (!App.IsFake)
                {
                    if (Directory.Exists(packageFolderPath))
                    {
                        Directory.Delete(packageFolderPath, true);
                    }
                    Directory.CreateDirectory(packageFolderPath);
                    if (CopyFolderList2TargetFolder(_driverDlFolderList, packageFolderPath))
                    {
                        // The script is driven by the driver details, not by the folder list, and
                        // each detail's folder is checked under packageFolderPath.
                        createCmdSuccess = TryCreateInstallPackageCmdFile(_driverDlDetails, packageFolderPath, out cmdFileName);
                    }
                }
                else
                {
                    createCmdSuccess = true;
                }
                LogTool.Log($"createCmdSuccess: {createCmdSuccess}", nameof(CreateSoftwarePackageFun));

                if (!createCmdSuccess)
                {
                    return Result;
                }

                // As in the driver builder, null means no distribution point was chosen.
                List<DistributionPointInfo> distributionPoints = IsSelectedDistributionPointSW ? SelectDistributionPointListSW : null;
                switch (SelectedSPCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        LogTool.Log("Create New TaskSequence", nameof(CreateSoftwarePackageFun));

                        string taskDescription = $"BRIVERIA {this.SelectedModel} {this.SelectedOS.OS.ToString()} Task Sequence {timeStr}";

                        // The last argument is true unless the user chose not to restart
                        // automatically.
                        createSuccess = _sccmFunctionManager.CreateInstallPackageTaskSequence(SwPackageName,
                                                                                                packageDescription,
                                                                                                packageFolderPath,
                                                                                                this.NewSPTaskSequenceName,
                                                                                                taskDescription,
                                                                                                cmdFileName,
                                                                                                distributionPoints,
                                                                                                !_isNotAutoRestartPC);

                        // Only New and AddExist record a task sequence name, so the None path
                        // never deploys.
                        taskSeuqnceName = this.NewSPTaskSequenceName;
                        break;
                    case CreateTaskSequenceType.AddExist:
                        LogTool.Log("Add InstallPackage to TaskSequence", nameof(CreateSoftwarePackageFun));
                        createSuccess = _sccmFunctionManager.AddInstallPackageAction2TaskSequence(this.SwPackageName,
                                                                                                packageDescription,
                                                                                                packageFolderPath,
                                                                                                this.SelectedSPTaskSequence,
                                                                                                cmdFileName,
                                                                                                distributionPoints,
                                                                                                !_isNotAutoRestartPC);
                        taskSeuqnceName = this.SelectedSPTaskSequence;
                        break;
                    case CreateTaskSequenceType.None:
                    default:
                        LogTool.Log("Create InstallPackage only", nameof(CreateSoftwarePackageFun));
                        string packageId = "";
                        string programName = "";
                        createSuccess = _sccmFunctionManager.CreateInstallPackage(this.SwPackageName,
                                                                                 packageDescription,
                                                                                 packageFolderPath,
                                                                                 cmdFileName,
                                                                                 distributionPoints,
                                                                                 out packageId,
                                                                                 out programName);
                        break;
                }

            }
            catch (TaskCanceledException)
            {
                LogTool.Log("Generate package canceled by user.", nameof(CreateSoftwarePackageFun));
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(CreateSoftwarePackageFun));
            }

            // Deployment is attempted only after the package step succeeded.
            if (!createSuccess)
            {
                return Result;
            }
            try
            {
                // Deploys to the groups in list order. The first failure or exception returns
                // false, and deployments already made stay in place. With deploy groups off, no
                // groups confirmed or no task sequence name, the method succeeds without
                // deploying.
                if (IsSelectedDeployGroup && SelectDeployGroupList.Count > 0 && !string.IsNullOrEmpty(taskSeuqnceName))
                {
                    foreach (var item in SelectDeployGroupList)
                    {
                        LogTool.Log("Create deploy task sequence: " + taskSeuqnceName + " to group: " + item.Name, nameof(CreateSoftwarePackageFun));
                        try
                        {
                            if (_sccmFunctionManager.DeployTaskSequence(taskSeuqnceName,
                                                                        item.CollectionID,
                                                                        _isHideInstallProcess))
                            {
                                LogTool.Log("Create deploy task sequence: " + taskSeuqnceName + " to group: " + item.Name + " success", nameof(CreateSoftwarePackageFun));
                            }
                            else
                            {
                                return Result;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogTool.Log(ex.Message, nameof(CreateSoftwarePackageFun));
                            return Result;
                        }


                    }
                    Result = true;
                }
                else
                {
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(CreateSoftwarePackageFun));
                return Result;
            }




            return Result;
        }


        /// <summary>
        /// dialogResult is read right after Dispatch returns, so the selection is copied only if
        /// the delegate has run by then. A null OpenDeployDialog gives null, which is treated like
        /// a cancel. On confirm the list is rebuilt with the user groups first, then the device
        /// groups.
        /// </summary>
        private void BrowseDeployDialogFun()
        {
            bool? dialogResult = false;
            this._dispatcherService.Dispatch(() =>
            {
                dialogResult = OpenDeployDialog?.Invoke();
            });
            if (dialogResult == true)
            {
                SelectDeployGroupList.Clear();
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployUserGroupList);
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployDeviceGroupList);
                OnPropertyChanged(nameof(SelectDeployGroupStr));
                OnPropertyChanged(nameof(this.GenerateSwPackageNextButtonIsEnabled));
            }
        }

        /// <summary>
        /// Each confirm refreshes only one list. Driver mode copies the dialog's confirmed list;
        /// otherwise software mode collects the items flagged IsSelected.
        /// </summary>
        private void BrowseDistributionDialogFun()
        {
            bool? dialogResult = false;
            this._dispatcherService.Dispatch(() =>
            {
                dialogResult = OpenDistributionPointyDialog?.Invoke();
            });
            if (dialogResult == true)
            {
                if (AppParameter.IsDriverPackage)
                {
                    SelectDistributionPointListDP.Clear();
                    SelectDistributionPointListDP.AddRange(_viewModelLocator.DistributionPointPresentation.ConfirmSelectDistributionPointList);
                    OnPropertyChanged(nameof(SelectDistributionPointStrDP));
                    OnPropertyChanged(nameof(this.UploadPageNextButtonIsEnabled));
                }
                else if (AppParameter.IsSoftwarePackage)
                {
                    SelectDistributionPointListSW.Clear();
                    foreach (var item in _viewModelLocator.DistributionPointPresentation.DistributionPointCollections)
                    {
                        if (item.IsSelected)
                        {
                            SelectDistributionPointListSW.Add(item.DistributionPointInfo);
                        }
                    }
                    OnPropertyChanged(nameof(SelectDistributionPointStrSW));
                    OnPropertyChanged(nameof(this.UploadPageNextButtonIsEnabled));
                }




            }
        }
        #endregion

        #region CopyFolder
        /// <summary>
        /// Copies each source folder into the target under its own last path segment, so X\Net goes
        /// to T\Net. The first exception stops the loop, is logged and gives false, and folders
        /// already copied stay.
        /// </summary>
        private bool CopyFolderList2TargetFolder(List<string> sourceFolderList, string targetFolderPath)
        {
            bool Result = false;
            try
            {
                foreach (var item in sourceFolderList)
                {
                    string sourceFolderName = Path.GetFileName(item);
                    string targetFullFolderPath = Path.Combine(targetFolderPath, sourceFolderName);
                    CopyFolder(item, targetFullFolderPath);
                }

                Result = true;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, nameof(CopyFolderList2TargetFolder));
            }



            return Result;
        }
        /// <summary>
        /// Copies the files first, then recurses into the subfolders. File.Copy is called without
        /// overwrite, so a file already at the target throws; the callers start from a freshly
        /// recreated folder.
        /// </summary>
        private void CopyFolder(string sourceFolder, string targetFolder)
        {
            // 建立目標資料夾
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            // 複製檔案
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                string fileName = Path.GetFileName(file);
                string targetFilePath = Path.Combine(targetFolder, fileName);
                File.Copy(file, targetFilePath);
            }

            // 遞迴複製資料夾
            foreach (string subFolder in Directory.GetDirectories(sourceFolder))
            {
                string subFolderName = Path.GetFileName(subFolder);
                string targetSubFolderPath = Path.Combine(targetFolder, subFolderName);
                CopyFolder(subFolder, targetSubFolderPath);
            }
        }
        #endregion


        /// <summary>
        /// Writes InstallAll.cmd in the package folder, replacing any earlier file. The header adds
        /// SysNative to PATH, names a log file, logs where pnputil.exe is found and echoes a start
        /// line. For each driver whose folder exists, it writes a cd into that folder, a call of
        /// the driver's Install_command and a cd back to the parent, in detail order. cmdFileName
        /// is set even when writing fails.
        /// </summary>
        private bool TryCreateInstallPackageCmdFile(List<DriverDetailResponse> driverDlDetails, string targetFolderPath, out string cmdFileName)
        {
            bool Result = false;
            cmdFileName = "InstallAll.cmd";
            try
            {

                string cmdFilePath = Path.Combine(targetFolderPath, cmdFileName);               
                string[] cmdFileHeader = new string[]{
                     "set PATH=%PATH%;C:\\Windows\\SysNative\\",
                     "set logfile=\"C:\\Temp\\install.log\"",
                     "where pnputil.exe >> %logfile%",
                     "echo \"Start to Install 1: \" >> %logfile%"                    
                
                };
                using (StreamWriter writer = new StreamWriter(cmdFilePath))
                {
                    foreach (string line in cmdFileHeader)
                    {
                        writer.WriteLine(line);
                    }

                    foreach (var item in driverDlDetails)
                    {
                        string driverZipFileName = GetFileNameFromUrl(item.Link);
                        // Drivers whose folder is not in the package folder are left out of the
                        // script.
                        if (Directory.Exists(Path.Combine(targetFolderPath, driverZipFileName)))
                        {
                            writer.WriteLine(@"cd /d " + '\"' + driverZipFileName + '\"');
                            writer.WriteLine(@"call " + '\"' + item.Install_command + '\"');
                            writer.WriteLine("cd /d \"..\"");
                        }
                    }
                    


                }
                Result = true;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(TryCreateInstallPackageCmdFile));
            }
            return Result;
        }

        /// <summary>
        /// Matches the search text as a case-insensitive substring of the model name, against the
        /// category-filtered list. An empty search text copies that list unchanged. The notice is
        /// raised by hand because ModelListResult does not raise one itself.
        /// </summary>
        private void UpdateSearchResult()
        {
            if (!string.IsNullOrEmpty(_searchModelText))
            {
                ModelListResult = new ObservableCollection<ModelItemViewModel>(CategorizedModelList.Where(x => x.Name.Contains(_searchModelText, StringComparison.OrdinalIgnoreCase)));
            }
            else
            {
                ModelListResult = new ObservableCollection<ModelItemViewModel>(CategorizedModelList);
            }

            OnPropertyChanged(nameof(ModelListResult));
        }
    }
}
