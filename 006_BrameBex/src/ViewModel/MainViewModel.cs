/*
 * Drives a wizard that picks a device model, fetches its BIOS details from a web API, downloads
 * the BIOS file, and creates or extends a task sequence through the SCCM manager service,
 * optionally deploying it to chosen collections. ShowModelList loads the models, and the category
 * and search setters then narrow them in two steps, from OriginalModelList to CategorizedModelList
 * to ModelListResult. ShowInformation needs SelectedModel and fills BiosDetails, which
 * StartDownloadProcess in turn requires. StartDownloadProcess does the download and task-sequence
 * work on a background task and reports back through DownloadProgress and
 * DownloadDriverPageStatus. Pages change through the NavigateNextPage and NavigatePreviousPage
 * delegates the view supplies. Deploy groups and the password are read from other view models
 * reached through the shared static locator.
 */
using BrameBex.Enumeration;
using BrameBex.Interfaces;
using BrameBex.Model;
using BrameBex.Services;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using TalreRia.SMSClass;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace BrameBex.ViewModel
{
    public class MainViewModel : ObservableRecipient
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IFileDownloader _fileDownloader;
        private readonly ICCWebApiManager _ccWebApiManager;
        private readonly ISccmFunctionManager _sccmFunctionManager;
        private readonly ISettingManager _settingManager;
        private BiosDetailResponse? _biosDetails;
        /// <summary>
        /// Shared by every instance; used to read the confirmed deploy groups and the typed
        /// password after their dialogs close.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;

        private List<ModelItemViewModel>? _modelList;
        public List<ModelItemViewModel>? ModelList { get => _modelList; set { _modelList = value; OnPropertyChanged(nameof(ModelList)); } }
        private ModelItemViewModel? _selectedModel;
        public ModelItemViewModel? SelectedModel { get => _selectedModel; set { _selectedModel = value; OnPropertyChanged(nameof(SelectedModel)); } }

        /// <summary>
        /// Also raises IsCanInformationNext, since that flag depends only on whether details exist.
        /// </summary>
        public BiosDetailResponse? BiosDetails { get => _biosDetails; set { _biosDetails = value; OnPropertyChanged(nameof(BiosDetails)); OnPropertyChanged(nameof(IsCanInformationNext)); } }

        public bool IsCanInformationNext => _biosDetails != null;

        private string? _informationStr;
        public string? InformationStr { get => _informationStr; set { _informationStr = value; OnPropertyChanged(nameof(InformationStr)); } }

        private string? _packageName;
        public string? PackageName { get => _packageName; set { _packageName = value; OnPropertyChanged(nameof(PackageName)); OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }

        private CreateTaskSequenceType _selectedCreateTaskSequenceType;

        public CreateTaskSequenceType SelectedCreateTaskSequenceType
        { get => _selectedCreateTaskSequenceType; set { _selectedCreateTaskSequenceType = value; OnPropertyChanged(nameof(SelectedCreateTaskSequenceType)); OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }

        private bool _isNotAutoRestartPC;
        public bool IsNotAutoRestartPC { get => _isNotAutoRestartPC; set { _isNotAutoRestartPC = value; OnPropertyChanged(nameof(IsNotAutoRestartPC)); } }
        private bool _isHideInstallProcess;
        public bool IsHideInstallProcess { get => _isHideInstallProcess; set { _isHideInstallProcess = value; OnPropertyChanged(nameof(IsHideInstallProcess)); } }

        private string? _newTaskSequenceName;
        public string? NewTaskSequenceName { get => _newTaskSequenceName; set { _newTaskSequenceName = value; OnPropertyChanged(nameof(NewTaskSequenceName)); OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }
        private List<string>? _taskSequenceList;
        public List<string>? TaskSequenceList { get => _taskSequenceList; set { _taskSequenceList = value; OnPropertyChanged(nameof(TaskSequenceList)); } }
        private string? _selectedTaskSequence;
        public string? SelectedTaskSequence { get => _selectedTaskSequence; set { _selectedTaskSequence = value; OnPropertyChanged(nameof(SelectedTaskSequence)); OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }
        private bool _isSelectedDeployGroup;
        public bool IsSelectedDeployGroup { get => _isSelectedDeployGroup; set { _isSelectedDeployGroup = value; OnPropertyChanged(nameof(IsSelectedDeployGroup)); OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }
        /// <summary>
        /// Joins the names of the confirmed deploy groups with ", ", so groups A and B give "A, B".
        /// An empty list gives "", which GeneratePackageNextButtonIsEnabled and AddDeployInfo treat
        /// as no group chosen.
        /// </summary>
        public string SelectDeployGroupStr
        {
            get
            {
                string groupNames = "";
                foreach (SMSCollection smsCollection in SelectDeployGroupList)
                {
                    if (!string.IsNullOrEmpty(groupNames))
                    {
                        groupNames = groupNames + ", " + smsCollection.Name;
                    }
                    else
                    {
                        groupNames += smsCollection.Name;
                    }
                }
                return groupNames;
            }
        }
        private string? _settingPassword;
        /// <summary>
        /// Raises only GeneratePackageNextButtonIsEnabled. The value is read later by
        /// CreateBiosUpdateTaskSequenceFun and passed on to the task sequence calls.
        /// </summary>
        public string? SettingPassword { get => _settingPassword; set { _settingPassword = value; OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled)); } }


        private int _downloadProgress;
        public int DownloadProgress { get => _downloadProgress; set { _downloadProgress = value; OnPropertyChanged(nameof(DownloadProgress)); } }
        private string? _downloadProgressStr;
        public string? DownloadProgressStr { get => _downloadProgressStr; set { _downloadProgressStr = value; OnPropertyChanged(nameof(DownloadProgressStr)); } }

        private DownloadDriverStatus _downloadDriverPageStatus;

        /// <summary>
        /// Each status change also re-raises both derived flags, so the page's complete and failed
        /// indicators follow it.
        /// </summary>
        public DownloadDriverStatus DownloadDriverPageStatus { get => _downloadDriverPageStatus; set { _downloadDriverPageStatus = value; OnPropertyChanged(nameof(DownloadDriverPageStatus)); OnPropertyChanged(nameof(IsDownloadDriverPageComplete)); OnPropertyChanged(nameof(IsDownloadPageFail)); } }

        public bool IsDownloadDriverPageComplete => _downloadDriverPageStatus == DownloadDriverStatus.GeneratingPackageComplete;
        public bool IsDownloadPageFail => _downloadDriverPageStatus == DownloadDriverStatus.DownloadFailed || _downloadDriverPageStatus == DownloadDriverStatus.GeneratingPackageFailed;

        /// <summary>
        /// Checks only the inputs the chosen type needs: New requires a non-empty
        /// NewTaskSequenceName, AddExist requires a selected task sequence, and any other type
        /// skips that check. When deployment is on, at least one group name must be present in
        /// SelectDeployGroupStr. Each setter that feeds these checks raises this property, so the
        /// button state refreshes.
        /// </summary>
        public bool GeneratePackageNextButtonIsEnabled
        {
            get
            {
                switch (SelectedCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        if (string.IsNullOrEmpty(NewTaskSequenceName))
                        {
                            return false;
                        }
                        break;

                    case CreateTaskSequenceType.AddExist:
                        if (string.IsNullOrEmpty(SelectedTaskSequence))
                        {
                            return false;
                        }
                        break;
                }
                if (IsSelectedDeployGroup && string.IsNullOrEmpty(SelectDeployGroupStr))
                {
                    return false;
                }

                return true;
            }
        }

        private string _searchModelText = "";
        public string SearchModelText
        {
            get => _searchModelText;
            set
            {
                // The search runs over CategorizedModelList, so changing the text re-filters
                // within the current category only.
                SetProperty(ref _searchModelText, value);
                UpdateSearchResult();
            }
        }

        private ModelCategory _selectedModelCategory;
        /// <summary>
        /// Category filtering comes first and search second. With a category chosen and text "ab",
        /// ModelListResult holds only that category's models whose names contain "ab" in any case.
        /// CategorizedModelList is replaced rather than edited and raises no change notice of its
        /// own.
        /// </summary>
        public ModelCategory SelectedModelCategory
        {
            get => _selectedModelCategory;
            set
            {
                SetProperty(ref _selectedModelCategory, value);

                if (_selectedModelCategory == ModelCategory.All)
                    CategorizedModelList = new ObservableCollection<ModelItemViewModel>(OriginalModelList);
                else
                    CategorizedModelList = new ObservableCollection<ModelItemViewModel>(
                        OriginalModelList.Where(x => x.Category == _selectedModelCategory));

                UpdateSearchResult();
            }
        }

        private bool _isModelListLoaded;
        /// <summary>
        /// Set to false while ShowModelList fetches and to true once all three lists are filled.
        /// </summary>
        public bool IsModelListLoaded
        {
            get => _isModelListLoaded;
            set => SetProperty(ref _isModelListLoaded, value);
        }

        public RelayCommand CmdNextPage { get; set; }
        public RelayCommand CmdPreviousPage { get; set; }
        public RelayCommand CmdDownloadCancel { get; set; }
        public RelayCommand CmdBrowseDeployDialog { get; set; }

        public RelayCommand CmdBrowsePasswordDialog { get; set; }

        /// <summary>
        /// Replaced at the start of each StartDownloadProcess, so DownloadCancelFun cancels only
        /// the current run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Holds the full list from the web API. The other two lists are built from it and replaced
        /// whole, never changed in place.
        /// </summary>
        public ObservableCollection<ModelItemViewModel> OriginalModelList { get; set; } =
            new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> CategorizedModelList { get; set; } =
            new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> ModelListResult { get; set; } =
            new ObservableCollection<ModelItemViewModel>();

        public Action? NavigateNextPage { get; set; }
        public Action? NavigatePreviousPage { get; set; }

        public Func<bool>? OpenDeployDialog { get; set; }
        /// <summary>
        /// Filled only by BrowseDeployDialogFun after the dialog is confirmed; read by
        /// SelectDeployGroupStr and by the deployment step.
        /// </summary>
        private List<SMSCollection> SelectDeployGroupList = new List<SMSCollection>();
        public Func<bool>? OpenPasswordDialog { get; set; }

        public MainViewModel(IDispatcherService dispatcherService, IFileDownloader fileDownloader, ICCWebApiManager ccWebApiManager,
            ISccmFunctionManager sccmFunctionManager,
            ISettingManager settingManager)
        {
            _dispatcherService = dispatcherService;
            _fileDownloader = fileDownloader;
            _ccWebApiManager = ccWebApiManager;
            _sccmFunctionManager = sccmFunctionManager;
            // Downloader progress events are mirrored into DownloadProgress and
            // DownloadProgressStr for the whole life of this view model.
            _fileDownloader.DownloadProgress += FileDownloader_DownloadProgress;
            _settingManager = settingManager;

            CmdNextPage = new(NextPageFun);
            CmdPreviousPage = new(BackPageFun);
            CmdDownloadCancel = new(DownloadCancelFun);
            CmdBrowseDeployDialog = new RelayCommand(BrowseDeployDialogFun);
        }


        /// <summary>
        /// Builds the summary text, in two passes when details are missing. It first shows
        /// placeholders, then fetches details on a worker thread; if the fetch returns something,
        /// it calls itself again, now takes the first branch, and writes the real version and
        /// release date. If the fetch returns null, the placeholders stay. SelectedModel must be
        /// set, or the Name lookup throws inside the awaited task and the exception is caught and
        /// logged.
        /// </summary>
        public async Task ShowInformation()
        {
            try
            {
                if (BiosDetails != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($"Select Model:");
                    sb.AppendLine($"• {SelectedModel}");
                    sb.AppendLine("");
                    sb.AppendLine("BIOS Version Details:");
                    sb.AppendLine($"• Version: {_biosDetails.Version}");
                    sb.AppendLine($"• Release Date: {_biosDetails.Release_date}");
                    AddDeployInfo(sb);
                    InformationStr = sb.ToString();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($"Select Model:");
                    sb.AppendLine($"• {SelectedModel}");
                    sb.AppendLine("");
                    sb.AppendLine("BIOS Version Details:");
                    sb.AppendLine($"• Version: loading...");
                    sb.AppendLine($"• Release Date: loading...");
                    AddDeployInfo(sb);
                    InformationStr = sb.ToString();
                    await Task.Run(async () =>
                    {
                        // Setting BiosDetails also enables the information page's next step
                        // through IsCanInformationNext.
                        BiosDetails = _ccWebApiManager.GetBiosUpdateDetailResponses(SelectedModel.Name);
                        await Task.Delay(100);
                        if (BiosDetails != null)
                        {
                            await ShowInformation();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowInformation));
            }
        }

        /// <summary>
        /// Requires SelectedModel and BiosDetails. It prepares folders and metadata on the caller's
        /// thread and checks for cancellation between steps, reporting DownloadFailed if cancelled.
        /// It then starts the download and task-sequence work on a task that is not awaited, so it
        /// returns once that work is queued, and the outcome arrives only through
        /// DownloadDriverPageStatus.
        /// </summary>
        public async Task StartDownloadProcess()
        {
            try
            {
                DownloadDriverPageStatus = DownloadDriverStatus.Downloading;
                string biosDLRootFolderPath = _settingManager.GetBiosUpdateSourceFolderPath();
                LogTool.Log($"BiosDLRootFolderPath : {biosDLRootFolderPath}", nameof(StartDownloadProcess));
                // Files for one model go to a subfolder named after it, e.g. root\ModelA.
                string biosDLDesFolderPath = Path.Combine(biosDLRootFolderPath, SelectedModel.Name);

                _cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = _cancellationTokenSource.Token;

                // When App.IsFake is set, no folders are created here.
                if (!App.IsFake)
                {
                    if (!Directory.Exists(biosDLRootFolderPath))
                    {
                        Directory.CreateDirectory(biosDLRootFolderPath);
                    }

                    if (!Directory.Exists(biosDLDesFolderPath))
                    {
                        Directory.CreateDirectory(biosDLDesFolderPath);
                    }
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                    return;
                }

                List<Uri> urls = new List<Uri>();
                // The local name is the link's last path segment. A file from an earlier run is
                // reused, and only a missing one is put in the download list, so the list handed
                // to the downloader may be empty.
                string fileName = GetFileNameFromUrl(_biosDetails.Link);

                string biosFilePath = Path.Combine(biosDLDesFolderPath, fileName);
                if (!File.Exists(biosFilePath))
                {
                    urls.Add(new Uri(_biosDetails.Link));
                }
                else
                {
                    LogTool.Log($"{biosFilePath} already exist, {_biosDetails.Link} will not download", nameof(StartDownloadProcess));
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                    return;
                }

                BiosUpdatePrerequisite prerequisite = new BiosUpdatePrerequisite()
                {
                    Model = SelectedModel.Name
                };
                // A version that is not a plain integer leaves 0: "105" gives 105, while "1.05"
                // gives 0.
                int.TryParse(_biosDetails.Version, out var version);
                BiosUpdateTarget target = new BiosUpdateTarget()
                {
                    File = fileName,
                    Version = version
                };

                BiosUpdateInfo biosInfo = new BiosUpdateInfo()
                {
                    Prerequisite = prerequisite,
                    Target = target
                };

                if (cancellationToken.IsCancellationRequested)
                {
                    DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                    return;
                }

                // The same token goes to both Task.Run and the downloader. The hash is taken from
                // the file path whether the file was just downloaded or was already present.
                Task task = Task.Run(async () =>
                {
                    if (await _fileDownloader.DownloadUrlsAsync(urls, biosDLDesFolderPath, cancellationToken, false))
                    {
                        biosInfo.Target.Hash = GetFileHash(biosFilePath);
                        if (CreateBiosUpdateTaskSequenceFun(biosInfo,biosFilePath))
                        {
                            LogTool.Log("00000", nameof(StartDownloadProcess));
                            DownloadDriverPageStatus = DownloadDriverStatus.GeneratingPackageComplete;
                        }
                        else
                        {
                            LogTool.Log("11111", nameof(StartDownloadProcess));
                            DownloadDriverPageStatus = DownloadDriverStatus.GeneratingPackageFailed;
                        }
                    }
                    else
                    {
                        DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
                    }
                }, cancellationToken);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(StartDownloadProcess));
                DownloadDriverPageStatus = DownloadDriverStatus.DownloadFailed;
            }
        }

        /// <summary>
        /// Resets search, category and selection, and clears the cached BIOS details so the next
        /// ShowInformation fetches fresh ones. It then loads the models and fills all three lists
        /// from the same data. The field is cleared directly, so IsCanInformationNext is not
        /// re-raised here.
        /// </summary>
        public async Task ShowModelList()
        {
            _biosDetails = null;
            try
            {
                // These setters run UpdateSearchResult over the old lists, which are replaced
                // right after the fetch.
                SearchModelText = "";
                SelectedModelCategory = ModelCategory.All;
                SelectedModel = null;
                IsModelListLoaded = false;
                ModelListResult = new ObservableCollection<ModelItemViewModel>();

                // Yields once to the caller before the blocking web call.
                await Task.Delay(100);
                List<ModelItemViewModel> modelItemViewModels = _ccWebApiManager.GetModelDetail().Select(x => new ModelItemViewModel(x.Name, x.Category)).ToList();
                OriginalModelList = new ObservableCollection<ModelItemViewModel>(modelItemViewModels);
                CategorizedModelList = new ObservableCollection<ModelItemViewModel>(modelItemViewModels);
                ModelListResult = new ObservableCollection<ModelItemViewModel>(modelItemViewModels);
                IsModelListLoaded = true;
                // The ModelListResult auto-property raises nothing on assignment, so the change is
                // announced here.
                OnPropertyChanged(nameof(ModelListResult));
                OnPropertyChanged(nameof(SelectedModel));
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowModelList));
            }
        }

        public void ShowTaskSequenceList()
        {
            try
            {
                // On error, the exception is logged and TaskSequenceList keeps its previous value.
                TaskSequenceList = _sccmFunctionManager.GetTaskSequenceNameList();
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ShowTaskSequenceList));
            }
        }

        internal void PasswordSet()
        {
            // Copies the text from the shared password view model into SettingPassword, which
            // refreshes the next-button state.
            SettingPassword = _viewModelLocator.PasswordInputViewModelPresentation.InputPassword;
        }

        #region Private function
        private string GetFileNameFromUrl(string url)
        {
            int lastIndex = url.LastIndexOf('/');
            if (lastIndex != -1)
            {
                return url.Substring(lastIndex + 1);
            }

            return string.Empty;
        }

        private void FileDownloader_DownloadProgress(string progressStr, int progressValue)
        {
            DownloadProgress = progressValue;
            DownloadProgressStr = progressStr;
        }

        /// <summary>
        /// Runs the view-supplied navigation delegate through the dispatcher service; exceptions
        /// thrown while dispatching are logged.
        /// </summary>
        private void NextPageFun()
        {
            try
            {
                _dispatcherService.Dispatch(() =>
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
                _dispatcherService.Dispatch(() =>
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
        /// Cancelling affects the checks in StartDownloadProcess and the token handed to the
        /// downloader. CreateBiosUpdateTaskSequenceFun takes no token, so a task sequence call
        /// already running is not interrupted.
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
        /// Returns true only when the task sequence is created or extended and, if deployment is on
        /// with groups chosen, every deployment succeeds. Failures and exceptions are logged and
        /// give false, which the caller reports as GeneratingPackageFailed.
        /// </summary>
        private bool CreateBiosUpdateTaskSequenceFun(BiosUpdateInfo biosInfo,string biosUpdateFilePath)
        {
            bool ret = false;
            DownloadDriverPageStatus = DownloadDriverStatus.GeneratingPackage;

            bool createTaskSequenceResult = false;
            string tempTaskSequenceName = "";
            try
            {
                string formattedDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                // With type New and the name "Fleet", this gives "Fleet_" followed by 14 digits of
                // local time. The timestamped name only names the source folder; the task sequence
                // itself is created or extended under NewTaskSequenceName or SelectedTaskSequence.
                string taskSequenceName = ((SelectedCreateTaskSequenceType == CreateTaskSequenceType.New) ? NewTaskSequenceName + "_" + formattedDateTime : SelectedTaskSequence+"_"+ formattedDateTime);
                string biosUpdateSrcFolderPath = Path.Combine(_settingManager.GetBiosUpdateSourceFolderPath(), taskSequenceName);
                if (!App.IsFake)
                {
                    // Any old folder with the same name is deleted with its contents first, so the
                    // folder always starts empty.
                    if (Directory.Exists(biosUpdateSrcFolderPath))
                    {
                        Directory.Delete(biosUpdateSrcFolderPath, true);
                    }
                    Directory.CreateDirectory(biosUpdateSrcFolderPath);
                }
                

                string taskDescription = $"BRIVERIA {SelectedModel} bios update Task Sequence";
                string password = SettingPassword;
                // A type other than New or AddExist leaves createTaskSequenceResult false, so the
                // method returns false.
                switch (SelectedCreateTaskSequenceType)
                {
                    case CreateTaskSequenceType.New:
                        LogTool.Log($"Create New Capsuleupdate TaskSequence: {NewTaskSequenceName}", nameof(CreateBiosUpdateTaskSequenceFun));
                        // Automatic restart is passed as the inverse of IsNotAutoRestartPC.
                        createTaskSequenceResult = _sccmFunctionManager.CreateCapsuleupdateTaskSequence(NewTaskSequenceName, taskDescription, biosInfo, password, biosUpdateFilePath, biosUpdateSrcFolderPath, !_isNotAutoRestartPC);
                        tempTaskSequenceName=NewTaskSequenceName;
                        break;
                    case CreateTaskSequenceType.AddExist:
                        LogTool.Log($"Add Capsuleupdate actions to TaskSequence {SelectedTaskSequence}", nameof(CreateBiosUpdateTaskSequenceFun));
                        createTaskSequenceResult = _sccmFunctionManager.AddCapsuleupdateTaskActions2TaskSequence(SelectedTaskSequence, biosInfo, password, biosUpdateFilePath, biosUpdateSrcFolderPath, !_isNotAutoRestartPC);
                        tempTaskSequenceName=SelectedTaskSequence;
                        break;
                }
            }
            catch (TaskCanceledException)
            {
                LogTool.Log("Generate package canceled by user.", nameof(CreateBiosUpdateTaskSequenceFun));
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(CreateBiosUpdateTaskSequenceFun));
            }

            // Deployment is attempted only after the task sequence step has succeeded.
            if (!createTaskSequenceResult)
            {
                return ret;
            }

            try
            {
                // Groups are deployed in list order. The first deployment that fails or throws
                // returns false at once, and earlier deployments are not undone. If deployment is
                // off, no group is listed or the name is empty, the result is true.
                if (IsSelectedDeployGroup && SelectDeployGroupList.Count > 0 && !string.IsNullOrEmpty(tempTaskSequenceName))
                {
                    foreach (var smsCollection in SelectDeployGroupList)
                    {
                        LogTool.Log($"Create deploy task sequence: {tempTaskSequenceName} to group: {smsCollection.Name}", nameof(CreateBiosUpdateTaskSequenceFun));


                        try
                        {
                            if (_sccmFunctionManager.DeployTaskSequence(tempTaskSequenceName, smsCollection.CollectionID, _isHideInstallProcess))
                            {
                                LogTool.Log($"Create deploy task sequence: {tempTaskSequenceName} to group: {smsCollection.Name} success", nameof(CreateBiosUpdateTaskSequenceFun));
                            }
                            else
                            {
                                return ret;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogTool.Log(ex.Message, nameof(CreateBiosUpdateTaskSequenceFun));
                            return ret;
                        }
                    }

                    ret = true;
                }
                else
                {
                    ret = true;
                }

            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(CreateBiosUpdateTaskSequenceFun));
            }
            return ret;
        }

        private void BrowseDeployDialogFun()
        {
            bool dialogResult = false;
            // dialogResult is read after Dispatch returns, so this relies on Dispatch running the
            // dialog before it returns.
            _dispatcherService.Dispatch(() =>
            {
                dialogResult = OpenDeployDialog?.Invoke() == true;
            });
            if (dialogResult == true)
            {
                // On confirmation the selection is rebuilt from scratch, user groups first and
                // then device groups, and the derived string and button state are re-raised.
                SelectDeployGroupList.Clear();
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployUserGroupList);
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployDeviceGroupList);
                OnPropertyChanged(nameof(SelectDeployGroupStr));
                OnPropertyChanged(nameof(GeneratePackageNextButtonIsEnabled));
            }
        }

        /// <summary>
        /// Adds a deploy-group section only when deployment is on and at least one group name is
        /// set; all names appear on one bullet line.
        /// </summary>
        private void AddDeployInfo(StringBuilder sb)
        {
            if (IsSelectedDeployGroup && !string.IsNullOrEmpty(SelectDeployGroupStr))
            {
                sb.AppendLine("");
                sb.AppendLine("Deploy Groups:");
                sb.AppendLine($"•" + SelectDeployGroupStr);
            }
        }

        /// <summary>
        /// Returns the file's SHA-256 as 64 uppercase hex digits (32 bytes, two digits each). A
        /// missing or unreadable file is logged and gives an empty string, which is then stored as
        /// the target hash.
        /// </summary>
        private static string GetFileHash(string filePath)
        {
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        byte[] hashBytes = sha256.ComputeHash(stream);
                        StringBuilder hashString = new StringBuilder(64);
                        foreach (byte b in hashBytes)
                        {
                            hashString.Append(b.ToString("X2"));
                        }
                        return hashString.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, nameof(GetFileHash));
            }

            return "";
        }

        /// <summary>
        /// Empty text copies the category list unchanged; otherwise names are matched by
        /// case-insensitive substring, so "ab" matches "XAB1". A new collection is assigned each
        /// time and announced explicitly, because the property raises nothing itself.
        /// </summary>
        private void UpdateSearchResult()
        {
            if (!string.IsNullOrEmpty(_searchModelText))
                ModelListResult = new ObservableCollection<ModelItemViewModel>(
                    CategorizedModelList.Where(x => x.Name.Contains(_searchModelText, StringComparison.OrdinalIgnoreCase)));
            else
                ModelListResult = new ObservableCollection<ModelItemViewModel>(CategorizedModelList);

            OnPropertyChanged(nameof(ModelListResult));
        }
        #endregion
    }

}
