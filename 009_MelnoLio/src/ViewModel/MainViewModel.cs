/*
 * Drives a step-by-step wizard that builds or updates a BIOS setting baseline. The user names a
 * new baseline or picks an existing one, chooses a device model, edits that model's default
 * settings file in an external process, picks a signing method and target groups, and then
 * generation runs. Pages move through delegates that the view assigns, and dialogs and collection
 * updates go through the dispatcher service. Several private fields carry state from page to page:
 * the loaded BaselineInfo, the default and edited settings file paths, the key file password and
 * the chosen groups. SelectedModel must be set before downloading defaults, editing settings or
 * generating.
 */
using MelnoLio.Enumeration;
using MelnoLio.Interfaces;
using MelnoLio.Model;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using TalreRia.Model;
using TalreRia.SMSClass;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace MelnoLio.ViewModel
{
    public class MainViewModel : ObservableRecipient
    {
        /// <summary>
        /// Services passed in through the constructor. Collection changes, navigation and dialog
        /// delegates all go through _dispatcherService.Dispatch, and the other services supply
        /// baselines, model data, default files and folder paths.
        /// </summary>
        private readonly IDispatcherService _dispatcherService;
        private readonly IFileDownloader _fileDownloader;
        private readonly ICCWebApiManager _ccWebApiManager;
        private readonly ISccmFunctionManager _sccmFunctionManager;
        private readonly ISettingManager _settingManager;

        /// <summary>
        /// Static, so every instance shares it. NextPageFun reads its NavigationService.CurrentPage
        /// and PasswordInputViewModelPresentation, and BrowseDeployDialogFun reads the confirmed
        /// groups from DeployGroupPresentation.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();

        /// <summary>
        /// Each set rebuilds BaselineListResult at once through SetFilterOfBaselineSearchResult.
        /// The view learns of the change through BaselineListResult's notification; no notification
        /// is raised for this property itself.
        /// </summary>
        public string SearchBaselineText
        {
            get => _searchBaselineText;
            set
            {
                _searchBaselineText = value;
                SetFilterOfBaselineSearchResult();
            }
        }
        private string _searchBaselineText = "";
        /// <summary>
        /// BaselineList holds every baseline from the last RefreshBaselineList. BaselineListResult
        /// is the filtered subset and is replaced with a new collection on each filter pass, not
        /// changed in place.
        /// </summary>
        public ObservableCollection<BaselineViewModel> BaselineList { get; set; } = new ObservableCollection<BaselineViewModel>();
        public ObservableCollection<BaselineViewModel> BaselineListResult { get; set; } = new ObservableCollection<BaselineViewModel>();

        /// <summary>
        /// IsSelectBaselinesNextEnabled is notified as well, because for CreateType.New it depends
        /// on this name being non-empty.
        /// </summary>
        public string NewBaselineName
        {
            get => _newBaselineName;
            set
            {
                _newBaselineName = value;
                OnPropertyChanged("NewBaselineName");
                OnPropertyChanged("IsSelectBaselinesNextEnabled");
            }
        }
        private string _newBaselineName;
        public CreateType SelectedCreateBaselineType
        {
            get => _selectedCreateBaselineType;
            set
            {
                _selectedCreateBaselineType = value;
                OnPropertyChanged("SelectedCreateBaselineType");
                // Update InfoBaseline
                OnPropertyChanged("InfoBaseline");
                OnPropertyChanged("IsSelectBaselinesNextEnabled");
            }
        }
        private CreateType _selectedCreateBaselineType;
        /// <summary>
        /// The BaselineInfo read from the selected existing baseline by ReloadBaselineInfo, or null
        /// when none is loaded. StartGenerateProcess changes and submits this same object for
        /// UseExist, ShowModelList uses its BiosSettingModel to preselect a model, and
        /// ResetBaselineInfo clears its BaselineDoneKey.
        /// </summary>
        private BaselineInfo _setBaselineInfo;
        /// <summary>
        /// The stored state is reloaded only when the logical name differs from
        /// _selectBaselineLogicName. For example, if baseline A is selected and RefreshBaselineList
        /// later assigns a new view model for A, the logical name still matches and the fields
        /// edited on later pages are kept. Setting null changes neither the loaded fields nor the
        /// remembered name.
        /// </summary>
        public BaselineViewModel SelectedBaseline
        {
            get => _selectedBaseline;
            set
            {
                LogTool.Log("set SelectedBaseline", "SelectedBaseline");
                _selectedBaseline = value;
                string logicalName = "";
                if (value != null && value.BaselineItem != null)
                {
                    logicalName = _selectedBaseline.BaselineItem.LogicalName;
                    LogTool.Log("SelectedBaseline logicName:" + logicalName, "SelectedBaseline");
                    if (_selectBaselineLogicName != logicalName)
                    {
                        // ReloadBaselineInfo writes backing fields directly, so no change
                        // notification is raised for the signing type, key path or password it
                        // loads.
                        ReloadBaselineInfo(_selectedBaseline.BaselineItem);
                        _selectBaselineLogicName = logicalName;
                    }
                }
                OnPropertyChanged("SelectedBaseline");
                OnPropertyChanged("IsSelectBaselinesNextEnabled");
            }
        }
        private BaselineViewModel _selectedBaseline;
        private string _selectBaselineLogicName = "";
        /// <summary>
        /// For New, a non-empty name is enough. For UseExist, any selected baseline is enough. Any
        /// other enum value disables Next.
        /// </summary>
        public bool IsSelectBaselinesNextEnabled 
        { 
            get 
            {
                switch (SelectedCreateBaselineType)
                {
                    case CreateType.New:
                        return !string.IsNullOrEmpty(NewBaselineName);
                    case CreateType.UseExist:
                        return SelectedBaseline != null;
                    default:
                        return false;
                }
            }


        }


        public List<string> ModelList
        {
            get => _modelList;
            set
            {
                _modelList = value;
                OnPropertyChanged("ModelList");
            }
        }
        private List<string> _modelList;
        public ModelItemViewModel? SelectedModel
        {
            get => _selectedModel;
            set
            {
                _selectedModel = value;
                OnPropertyChanged("SelectedModel");
            }
        }
        private ModelItemViewModel? _selectedModel;

        /// <summary>
        /// After the stored text changes, UpdateSearchResult filters the current
        /// CategorizedModelList, not the full OriginalModelList.
        /// </summary>
        public string SearchModelText
        {
            get => _searchModelText;
            set
            {
                SetProperty(ref _searchModelText, value, "SearchModelText");
                UpdateSearchResult();
            }
        }
        private string _searchModelText = "";
        /// <summary>
        /// Three stages of model filtering. OriginalModelList is the full list from the web API.
        /// CategorizedModelList is the part matching SelectedModelCategory. ModelListResult is that
        /// part narrowed further by SearchModelText. Each is replaced rather than changed in place,
        /// and only ModelListResult gets explicit change notifications.
        /// </summary>
        public ObservableCollection<ModelItemViewModel> OriginalModelList { get; set; } = new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> CategorizedModelList { get; set; } = new ObservableCollection<ModelItemViewModel>();
        public ObservableCollection<ModelItemViewModel> ModelListResult { get; set; } = new ObservableCollection<ModelItemViewModel>();
        /// <summary>
        /// Rebuilds CategorizedModelList from OriginalModelList, keeping every item for All, and
        /// then reapplies the text search. For example, a category with the search text "80" leaves
        /// only the items in that category whose name contains "80", ignoring case.
        /// </summary>
        public ModelCategory SelectedModelCategory
        {
            get => _selectedModelCategory;
            set
            {
                SetProperty(ref _selectedModelCategory, value, "SelectedModelCategory");
                if (_selectedModelCategory == ModelCategory.All)
                {
                    CategorizedModelList = new ObservableCollection<ModelItemViewModel>(OriginalModelList);
                }
                else
                {
                    CategorizedModelList = new ObservableCollection<ModelItemViewModel>(
                        OriginalModelList.Where(x=>x.Category == _selectedModelCategory)
                        );
                }
                UpdateSearchResult();
            }
        }
        private ModelCategory _selectedModelCategory;

        /// <summary>
        /// ShowModelList sets this to false while the list is being fetched and to true once the
        /// lists and preselection are in place.
        /// </summary>
        public bool IsModelListLoaded
        {
            get => _isModelListLoaded;
            set
            {
                SetProperty(ref _isModelListLoaded, value, "IsModelListLoaded");
            }
        }
        private bool _isModelListLoaded = false;
        /// <summary>
        /// Changing the signing type clears the loaded baseline's BaselineDoneKey and notifies the
        /// Next-enabled state of the BIOS settings page.
        /// </summary>
        public BiosSettingType SelectedBiosSettingType
        {
            get => _selectedBiosSettingType;
            set
            {
                _selectedBiosSettingType = value;
                OnPropertyChanged("SelectedBiosSettingType");
                ResetBaselineInfo();
                OnPropertyChanged("IsConfigureBiosSettingNextEnabled");
            }
        }
        /// <summary>
        /// Runs whenever the signing type, key file path or edited settings file changes, and when
        /// the BIOS password changes to a different value. It only clears BaselineDoneKey on the
        /// loaded BaselineInfo and does nothing when no baseline is loaded.
        /// </summary>
        private void ResetBaselineInfo()
        {
            LogTool.Log("ResetBaselineInfoPasswordPart", "ResetBaselineInfo");
            if (_setBaselineInfo != null)
            {
                _setBaselineInfo.BaselineDoneKey = "";
            }
        }
        private BiosSettingType _selectedBiosSettingType;

        /// <summary>
        /// The old value is kept so that setting the same password again does not call
        /// ResetBaselineInfo.
        /// </summary>
        public string SigningKeyBiosPassword
        {
            get => _signingKeyBiosPassword;
            set
            {
                var oriValue = _signingKeyBiosPassword;
                _signingKeyBiosPassword = value;
                OnPropertyChanged("SigningKeyBiosPassword");
                OnPropertyChanged("IsConfigureBiosSettingNextEnabled");
                if (oriValue != value)
                {
                    ResetBaselineInfo();
                }
            }
        }
        private string _signingKeyBiosPassword;

        /// <summary>
        /// Password for an encrypted signing key file. NextPageFun collects it through the password
        /// dialog only while it is empty. It is cleared when the key path changes or an existing
        /// baseline is loaded, and StartGenerateProcess writes it into
        /// BaselineInfo.SignKeyFilePassword.
        /// </summary>
        private string _keyFilePassword;

        /// <summary>
        /// Every set calls ResetBaselineInfo, even when the path stays the same.
        /// </summary>
        public string SigningKeyFilePath
        {
            get => _signingKeyFilePath;
            set
            {
                _signingKeyFilePath = value;
                // if file path change, clear password
                _keyFilePassword = "";
                OnPropertyChanged("SigningKeyFilePath");
                OnPropertyChanged("IsConfigureBiosSettingNextEnabled");
                ResetBaselineInfo();
            }
        }
        private string _signingKeyFilePath;


        /// <summary>
        /// Always false until _biosSettingFile names a file that exists on disk. That file is the
        /// editor output set by ExecuteSettingEditProcessFun or loaded from a baseline. After that,
        /// SetPassword needs a non-empty password and SetKey needs an existing key file; for
        /// example, SetKey with a path to a deleted file gives false. File.Exists runs on every
        /// read.
        /// </summary>
        public bool IsConfigureBiosSettingNextEnabled
        {
            get
            {
                if (string.IsNullOrEmpty(_biosSettingFile) || !File.Exists(_biosSettingFile))
                {
                    return false;
                }

                switch (SelectedBiosSettingType)
                {
                    case BiosSettingType.None:
                        return true;
                    case BiosSettingType.SetPassword:
                        return !string.IsNullOrEmpty(SigningKeyBiosPassword);
                    case BiosSettingType.SetKey:
                        return !string.IsNullOrEmpty(SigningKeyFilePath) && System.IO.File.Exists(SigningKeyFilePath);
                    default:
                        // A type not listed here is treated like None.
                        return true;
                }
            }
        }

        /// <summary>
        /// Filled by ShowInformation with one bullet line per setting, or set to empty when no
        /// settings file can be read.
        /// </summary>
        public string InfoBiosSettingStr
        {
            get => _infoBiosSettingStr;
            set
            {
                _infoBiosSettingStr = value;
                OnPropertyChanged("InfoBiosSettingStr");
            }
        }
        private string _infoBiosSettingStr;
        /// <summary>
        /// ShowInformation sets this to false first and back to true only when it decodes a boot
        /// logo from the settings file.
        /// </summary>
        public bool IsShowChangLogo
        {
            get => _isShowChangLogo;
            set
            {
                SetProperty(ref _isShowChangLogo, value, "IsShowChangLogo");
            }
        }
        private bool _isShowChangLogo;

        /// <summary>
        /// Has no setter notification; ShowInformation raises the LogoBitmapImage change itself
        /// after assigning a decoded image.
        /// </summary>
        public BitmapImage LogoBitmapImage{ get; set; }

        /// <summary>
        /// Starts as true. ExecuteSettingEditProcessFun sets it to false while the editor is being
        /// prepared and run, and back to true when the editor returns or setup stops early.
        /// </summary>
        public bool IsOpeningEditProcessEnd
        {
            get => _isOpeningEditProcessEnd;
            set
            {
                _isOpeningEditProcessEnd = value;
                OnPropertyChanged("IsOpeningEditProcessEnd");
            }
        }
        private bool _isOpeningEditProcessEnd = true;


        public bool IsSelectedDeployGroup
        {
            get => _isSelectedDeployGroup;
            set
            {
                _isSelectedDeployGroup = value;
                OnPropertyChanged("IsSelectedDeployGroup");
                OnPropertyChanged("IsDeployNextEnabled");
            }
        }
        private bool _isSelectedDeployGroup;
        /// <summary>
        /// Joins the names of the chosen groups with ", ", so groups A and B give "A, B". A
        /// separator is added only once the text so far is non-empty.
        /// </summary>
        public string SelectDeployGroupStr
        {
            get 
            {
                string groupNames = "";
                foreach (SMSCollection collection in SelectDeployGroupList)
                {
                    if (!string.IsNullOrEmpty(groupNames))
                    {
                        groupNames = groupNames + ", " + collection.Name;
                    }
                    else
                    {
                        groupNames = groupNames + collection.Name;
                    }
                }
                return groupNames;
            }
        }
        /// <summary>
        /// When deploying to groups is chosen, at least one chosen group must add a non-empty name
        /// to SelectDeployGroupStr. Otherwise Next is always enabled.
        /// </summary>
        public bool IsDeployNextEnabled
        {
            get 
            {
                if (IsSelectedDeployGroup)
                {
                    return !String.IsNullOrEmpty(SelectDeployGroupStr);
                }
                else
                {
                    return true;
                }
            }
        }

        public string InfoBaseline
        {
            get
            {
                if (SelectedCreateBaselineType == CreateType.New)
                {
                    return NewBaselineName;
                }
                else
                {
                    // Empty for UseExist while nothing is selected.
                    return SelectedBaseline?.Content;
                }
            }
        }
        public string InfoCreateTypeStr
        {
            get 
            {
                return "";
            }
        }

        /// <summary>
        /// Setting the status also notifies the two flags derived from it, so the view's complete
        /// and failed states stay in step.
        /// </summary>
        public GeneratingStatus GeneratingPageStatus
        {
            get => _generatingPageStatus;
            set
            {
                _generatingPageStatus = value;
                OnPropertyChanged("GeneratingPageStatus");
                OnPropertyChanged("IsGeneratingCompleted");
                OnPropertyChanged("IsGenerateFail");
            }
        }
        private GeneratingStatus _generatingPageStatus;
        public bool IsGeneratingCompleted
        {
            get
            {
                return _generatingPageStatus == GeneratingStatus.GeneratingComplete;
            }
        }
        public bool IsGenerateFail
        {
            get
            {
                return _generatingPageStatus == GeneratingStatus.GeneratingFailed;
            }
        }


        public RelayCommand CmdNextPage { get; set; } 
        public RelayCommand CmdPreviousPage { get; set; }
        public RelayCommand CmdBrowseSigningKeyFileDialog { get; set; }
        public RelayCommand CmdBrowseDeployDialog { get; set; }
        public RelayCommand CmdExecuteSettingEditProcess { get; set; }

        /// <summary>
        /// The view assigns these delegates. The three Action delegates are called without a null
        /// check, so they must be set before the matching commands run. A Func dialog that is not
        /// set counts as cancelled (false).
        /// </summary>
        public Action NavigateNextPage { get; set; }
        public Action NavigatePreviousPage { get; set; }
        public Action ShowPopupMessage { get; set; }
        public Func<bool>? OpenSigningKeyFileDialog { get; set; }
        public Func<bool>? OpenDeployDialog { get; set; }
        public Func<bool>? OpenInputPasswordDialog { get; set; }

        /// <summary>
        /// _biosSettingFile is the editor output that is shown and submitted.
        /// _biosDefaultSettingDownloadedFile is the file fetched for the model.
        /// _biosDefaultSettingFile is the working input copy the editor reads. _checkModelName is
        /// the model whose defaults were last fetched or loaded, and it prevents a repeat download.
        /// </summary>
        private string _biosSettingFile = "";
        private string _biosDefaultSettingDownloadedFile = "";
        private string _biosDefaultSettingFile = "";
        private string _checkModelName = "";

        /// <summary>
        /// Filled by BrowseDeployDialogFun with the confirmed user groups followed by the device
        /// groups, and passed as is to the create or change call.
        /// </summary>
        List<SMSCollection> SelectDeployGroupList = new List<SMSCollection>();
        public MainViewModel(IDispatcherService dispatcherService, IFileDownloader fileDownloader, ICCWebApiManager ccWebApiManager,
            ISccmFunctionManager sccmFunctionManager, ISettingManager settingManager)
        {
            _dispatcherService = dispatcherService;
            _fileDownloader = fileDownloader;
            _ccWebApiManager = ccWebApiManager;
            _sccmFunctionManager = sccmFunctionManager;
            _settingManager = settingManager;

            CmdNextPage = new RelayCommand(NextPageFun);
            CmdPreviousPage = new RelayCommand(BackPageFun);
            CmdBrowseSigningKeyFileDialog = new RelayCommand(BrowseSigningKeyFileDialogFun);
            CmdBrowseDeployDialog = new RelayCommand(BrowseDeployDialogFun);
            CmdExecuteSettingEditProcess = new RelayCommand(ExecuteSettingEditProcessFun);
        }

        /// <summary>
        /// Remembers the selected baseline's logical name and clears both lists. It then fetches
        /// every baseline on the calling thread and adds each through the dispatcher. A baseline
        /// with the same logical name is selected again, which does not reload its info because the
        /// name matches. Exceptions are only logged.
        /// </summary>
        public async Task RefreshBaselineList()
        {
            try
            {
                string oriSelectLogicalName = SelectedBaseline==null?"": SelectedBaseline.BaselineItem.LogicalName;

                _dispatcherService.Dispatch(() =>
                {
                    BaselineList.Clear();
                    BaselineListResult.Clear();
                });
                List<BaselineConfigurationItem> newList = _sccmFunctionManager.GetAllConfigurationBaselines();
                await Task.Delay(100);

                foreach (var item in newList)
                {
                    BaselineViewModel baselineViewModel = new BaselineViewModel(item);

                    _dispatcherService.Dispatch(() => {
                        BaselineList.Add(baselineViewModel);
                    }
                    );
                    if (!string.IsNullOrEmpty(oriSelectLogicalName))
                    {
                        if (oriSelectLogicalName == item.LogicalName)
                        {
                            SelectedBaseline = baselineViewModel;
                        }
                    }
                }
                // Rebuilds the filtered list so that the current search text applies to the
                // refreshed baselines.
                SetFilterOfBaselineSearchResult();
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "RefreshBaselineList");
            }
        }
        

        /// <summary>
        /// The model to preselect is, in order: the current selection's name, then the loaded
        /// baseline's BiosSettingModel, then none.
        /// </summary>
        public async Task ShowModelList()
        {
            try
            {
                string selectModelName = SelectedModel!=null? SelectedModel.Name: _setBaselineInfo !=null? _setBaselineInfo.BiosSettingModel:"";

                // These setters filter the old lists, which are replaced just below, so here they
                // only reset the search text and category for the new list.
                SearchModelText = "";
                SelectedModelCategory = ModelCategory.All;
                
                IsModelListLoaded = false;
                ModelListResult = new ObservableCollection<ModelItemViewModel>();
                await Task.Delay(100);
                // All three collections start from the same fetched list, which matches the All
                // category and the empty search set above.
                List<ModelItemViewModel> tempModelList = _ccWebApiManager.GetBIOSConfigupportedModelDetail()
                    .Select(x => new ModelItemViewModel(x.Name, x.Category)).ToList();
                OriginalModelList = new ObservableCollection<ModelItemViewModel>(tempModelList);
                CategorizedModelList = new ObservableCollection<ModelItemViewModel>(tempModelList);
                ModelListResult = new ObservableCollection<ModelItemViewModel>(tempModelList);

                // Matches by exact name and sets the backing field, so the setter's logic is
                // skipped; the notification is raised below. If nothing matches, _selectedModel
                // keeps its previous value.
                if (!string.IsNullOrEmpty(selectModelName))
                {
                    foreach (var item in tempModelList)
                    {
                        if (item.Name == selectModelName)
                        {
                            _selectedModel = item;
                            break;
                        }
                    }
                }
                
                IsModelListLoaded = true;

                OnPropertyChanged("ModelListResult");

                OnPropertyChanged("SelectedModel");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "ShowModelList");
            }
        }

        /// <summary>
        /// Does nothing when the selected model equals _checkModelName. That happens when the same
        /// model is picked again or a loaded baseline already names it, so the files stored with
        /// the baseline are kept.
        /// </summary>
        public async Task DownloadDefaultSetting()
        {
            try
            {
                if (_checkModelName != SelectedModel.Name)
                {
                    // Clearing both settings paths disables Next on the BIOS settings page. It
                    // also makes ExecuteSettingEditProcessFun copy the new default file instead of
                    // reusing the previous model's input.
                    _biosDefaultSettingFile = "";
                    _biosSettingFile = "";
                    OnPropertyChanged("IsConfigureBiosSettingNextEnabled");
                    // The model name is recorded before the fetch, so a later call for the same
                    // model does not fetch again, even when this fetch returned nothing.
                    _checkModelName = SelectedModel.Name;

                    _biosDefaultSettingDownloadedFile = _ccWebApiManager.GetDefaultBiosSettingFile(SelectedModel.Name);
                    if (string.IsNullOrEmpty(_biosDefaultSettingDownloadedFile) || !File.Exists(_biosDefaultSettingDownloadedFile))
                    {
                        LogTool.Log("download bios default setting file fail", "DownloadDefaultSetting");
                    }
                }
            }
            catch (Exception ex)
            {
                _biosDefaultSettingDownloadedFile = "";
                LogTool.Log(ex, "DownloadDefaultSetting");
            }
        }

        /// <summary>
        /// Filters CategorizedModelList by a substring match that ignores case. An empty search
        /// text copies the whole category list.
        /// </summary>
        void UpdateSearchResult()
        {
            if (!string.IsNullOrEmpty(_searchModelText))
            {
                ModelListResult = new ObservableCollection<ModelItemViewModel>(CategorizedModelList.Where(x => x.Name.Contains(_searchModelText, StringComparison.OrdinalIgnoreCase))
                .ToList()
                );
            }
            else
            {
                ModelListResult = new ObservableCollection<ModelItemViewModel>(CategorizedModelList);
            }
            OnPropertyChanged("ModelListResult");
        }

        /// <summary>
        /// Rebuilds the summary from the JSON in _biosSettingFile. With no path, or JSON that
        /// deserializes to null, the text is cleared and the method returns.
        /// </summary>
        public void ShowInformation()
        {
            try
            {
                IsShowChangLogo = false;
                // Refresh info
                BiosSettingObject? biosObj;
                if (!string.IsNullOrEmpty(_biosSettingFile))
                {
                    biosObj = JsonConvert.DeserializeObject<BiosSettingObject>(File.ReadAllText(_biosSettingFile));
                }
                else
                {
                    biosObj = null;
                }

                if (biosObj == null)
                {
                    InfoBiosSettingStr = "";
                    return;
                }

                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (var item in biosObj.Data)
                {
                    // A "Change Boot Logo" item with a value other than "default" (case ignored)
                    // holds base64 image data. It is decoded into LogoBitmapImage and left out of
                    // the text. If decoding fails, it is logged and still left out.
                    if (item.item_string == "Change Boot Logo" && !string.IsNullOrEmpty(item.value) && item.value.ToLowerInvariant() != "default")
                    {
                        try
                        {
                            byte[] binaryData = Convert.FromBase64String(item.value);
                            BitmapImage logoImage = new BitmapImage();
                            logoImage.BeginInit();
                            logoImage.StreamSource = new MemoryStream(binaryData);
                            logoImage.EndInit();
                            LogoBitmapImage = logoImage;
                            OnPropertyChanged("LogoBitmapImage");
                            IsShowChangLogo = true;
                        }
                        catch (Exception ex)
                        {
                            LogTool.Log(ex.Message, "ShowInformation");
                        }
                    }
                    else
                    {
                        // Items become bullet lines separated by CRLF, with no newline before the
                        // first. For example, (A, 1) and (B, 2) give " •  A - 1\r\n •  B - 2".
                        if (i == 0)
                        {
                            sb.Append(" •  " + item.item_string + " - " + item.value);
                        }
                        else
                        {
                            sb.Append("\r\n •  " + item.item_string + " - " + item.value);
                        }
                        i++;
                    }
                    
                }
                InfoBiosSettingStr = sb.ToString();

            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "ShowInformation");

            }

        }

        /// <summary>
        /// The status is set to Generating first and always ends as GeneratingComplete or
        /// GeneratingFailed. It is Failed unless the create or change call returns true, including
        /// when an exception is logged.
        /// </summary>
        public async Task StartGenerateProcess()
        {
            GeneratingPageStatus = GeneratingStatus.Generating;

            bool isSuccess = false;
            BaselineInfo baselineInfo = null;


            try
            {
                switch (SelectedCreateBaselineType)
                {
                    case CreateType.New:
                        baselineInfo = new BaselineInfo();
                        string rootFolderPath = _settingManager.GetBiosSettingSourceFolderPath();
                        LogTool.Log("BiosSettingSourceFolderPath : " + rootFolderPath, "StartGenerateProcess");
                        // The share folder is the configured root plus a 14-digit local timestamp,
                        // an underscore and the new name, such as <root>\<timestamp>_Base1.
                        baselineInfo.ShareFolderPath = Path.Combine(rootFolderPath, DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + NewBaselineName);
                        break;
                    case CreateType.UseExist:
                        // Reuses the loaded BaselineInfo object and changes it in place. If no
                        // existing baseline was loaded, or the create type is neither value,
                        // baselineInfo stays null and the result is Failed.
                        baselineInfo = _setBaselineInfo;
                        break;
                }

                if (baselineInfo != null)
                {
                    baselineInfo.IsSetBIOSSetting = true;
                    baselineInfo.BiosSettingModel = SelectedModel.Name;
                    baselineInfo.SelectBiosSettingType = SelectedBiosSettingType;
                    // The script keeps the signing choice only as which of these two is set, so only
                    // the chosen one is written.
                    baselineInfo.SignKeyFile = SelectedBiosSettingType == BiosSettingType.SetKey ? SigningKeyFilePath : "";
                    baselineInfo.SignPassword = SelectedBiosSettingType == BiosSettingType.SetPassword ? SigningKeyBiosPassword : "";
                    baselineInfo.SignKeyFilePassword = _keyFilePassword;
                    baselineInfo.SettingFile = _biosSettingFile;
                    baselineInfo.SettingFileSource = _biosDefaultSettingFile;

                    switch (SelectedCreateBaselineType)
                    {
                        case CreateType.New:
                            LogTool.Log("StartGenerate new baseline", "StartGenerateProcess");
                            isSuccess = _sccmFunctionManager.CreateBriveriaBiosSettingBaseline(NewBaselineName, baselineInfo, IsSelectedDeployGroup, SelectDeployGroupList);
                            break;
                        case CreateType.UseExist:
                            LogTool.Log("Start modify exist baseline", "StartGenerateProcess");
                            isSuccess = _sccmFunctionManager.ChangeBriveriaBiosSettingBaseline(SelectedBaseline.BaselineItem, baselineInfo, IsSelectedDeployGroup, SelectDeployGroupList);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "StartGenerateProcess");
            }

            GeneratingPageStatus = isSuccess ? GeneratingStatus.GeneratingComplete : GeneratingStatus.GeneratingFailed;


        }

        /// <summary>
        /// Keeps baselines whose Content contains the search text, ignoring case with the invariant
        /// culture. An empty search keeps all of them.
        /// </summary>
        private void SetFilterOfBaselineSearchResult()
        {
            IEnumerable<BaselineViewModel>? result = BaselineList;
            if (!string.IsNullOrEmpty(SearchBaselineText))
            {
                result = BaselineList.Where(x => x.Content.Contains(SearchBaselineText, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }

            BaselineListResult = new ObservableCollection<BaselineViewModel>(result);

            OnPropertyChanged("BaselineListResult");
        }

        /// <summary>
        /// Runs before the view's NavigateNextPage and adds two checks tied to the current page.
        /// </summary>
        private void NextPageFun()
        {
            try
            {
                // Choosing New on the baseline page drops any loaded baseline. The later pages
                // then start from empty fields, and picking the same existing baseline again will
                // reload it because its remembered logical name is cleared.
                if (_viewModelLocator.NavigationService.CurrentPage == PageType.SelectBaselinesPage && _selectedCreateBaselineType == CreateType.New)
                {
                    if (_setBaselineInfo != null)
                    {
                        ReloadBaselineInfo(null);
                    }
                }

                string keyFile = "";
                if (_viewModelLocator.NavigationService.CurrentPage == PageType.ConfigureBIOSSettingPage && _selectedBiosSettingType == BiosSettingType.SetKey)
                {
                    keyFile = SigningKeyFilePath;
                }
                bool openDialogResult = true;
                // Asks for a password only for SetKey on the BIOS settings page, when no key
                // password is stored and Utility.IsEncryptedKey reports that the file is
                // encrypted. A cancelled or unassigned dialog leaves openDialogResult false, so
                // the page stays.
                if (!string.IsNullOrEmpty(keyFile) && string.IsNullOrEmpty(_keyFilePassword) && Utility.IsEncryptedKey(keyFile))
                {
                    _viewModelLocator.PasswordInputViewModelPresentation.CheckKeyFile = keyFile;
                    _dispatcherService.Dispatch(() =>
                    {
                        openDialogResult = OpenInputPasswordDialog?.Invoke() ?? false;
                        if (openDialogResult)
                        {
                            _keyFilePassword = _viewModelLocator.PasswordInputViewModelPresentation.InputPassword;
                        }
                    });
                }
                // openDialogResult is read after Dispatch returns, so the dialog's answer controls
                // navigation only if Dispatch has run the delegate by then.
                if (openDialogResult)
                {
                    try
                    {
                        _dispatcherService.Dispatch(() =>
                        {
                            NavigateNextPage();
                        }
                        );
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message, "NextPageFun");
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "NextPageFun");
            }


        }

        private void BackPageFun()
        {
            try
            {
                _dispatcherService.Dispatch(() =>
                {
                    NavigatePreviousPage();
                }
                );
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "BackPageFun");
            }
        }

        /// <summary>
        /// Called after the external editor produces its output file, and runs the view's popup
        /// delegate on the dispatcher.
        /// </summary>
        private void ShowPopupFun()
        {
            try
            {
                _dispatcherService.Dispatch(() =>
                {
                    ShowPopupMessage();
                }
                );
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "ShowPopupFun");
            }
        }


        /// <summary>
        /// Opens the signing key file dialog through the view's delegate on the dispatcher. An
        /// unassigned delegate counts as false.
        /// </summary>
        private void BrowseSigningKeyFileDialogFun()
        {
            bool result = false;
            _dispatcherService.Dispatch(() =>
            {
                result = OpenSigningKeyFileDialog?.Invoke() ?? false;
            }
            );
        }

        /// <summary>
        /// Only a confirmed dialog replaces the chosen groups. The list becomes the confirmed user
        /// groups followed by the device groups, and the summary text and Next state are then
        /// notified.
        /// </summary>
        private void BrowseDeployDialogFun()
        {
            bool result = false;
            _dispatcherService.Dispatch(() =>
                {
                    result = OpenDeployDialog?.Invoke() ?? false;
                }
            );

            if (result)
            {
                SelectDeployGroupList.Clear();
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployUserGroupList);
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployDeviceGroupList);
                OnPropertyChanged("SelectDeployGroupStr");
                OnPropertyChanged("IsDeployNextEnabled");
            }
        }

        /// <summary>
        /// Prepares the input file for the external settings editor and then runs the editor in the
        /// background.
        /// </summary>
        private void ExecuteSettingEditProcessFun()
        {
            IsOpeningEditProcessEnd = false;

            string timeStr = DateTime.Now.ToString("yyyyMMddHHmmss");
            string prefixStr = timeStr + "_" + SelectedModel.Name;

            // For model M1 at timestamp T, the names are T_M1_output.json and, for a first edit,
            // folder <ActguiFolder>\T_M1 with input T_M1_input.json.
            string outputFileName = prefixStr + "_output.json";

            string actguiFolderPath = GlobalVariable.ActguiFolder;

            string desFileName = "";
            string desFolder = "";
            try
            {
                // With no working input yet, the downloaded default file is copied into a new
                // timestamped folder, replacing any file of the same name there, and becomes the
                // working input. Later edits reuse that input's folder and file name, so only the
                // output name gets a new timestamp.
                if (string.IsNullOrEmpty(_biosDefaultSettingFile))
                {
                    if (!string.IsNullOrEmpty(_biosDefaultSettingDownloadedFile))
                    {
                        desFileName = timeStr + "_" + SelectedModel.Name + "_input.json";

                        desFolder = Path.Combine(actguiFolderPath, prefixStr);
                        if (!Directory.Exists(desFolder))
                        {
                            Directory.CreateDirectory(desFolder);
                        }
                        var desFilePath = Path.Combine(desFolder, desFileName);
                        File.Copy(_biosDefaultSettingDownloadedFile, desFilePath,true);
                        LogTool.Log("Copy file " + _biosDefaultSettingDownloadedFile + " to " + desFilePath + " ok", "ExecuteSettingEditProcessFun");

                        _biosDefaultSettingFile = desFilePath;
                    }
                }
                else
                {
                    desFileName = Path.GetFileName(_biosDefaultSettingFile);

                    FileInfo fileInfo = new FileInfo(_biosDefaultSettingFile);

                    desFolder = fileInfo.DirectoryName;
                }
                LogTool.Log("desFileName:" + desFileName, "ExecuteSettingEditProcessFun");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "ExecuteSettingEditProcessFun");
                IsOpeningEditProcessEnd = true;
                return;
            }

            // Stops here when there was neither a working input nor a downloaded default file, or
            // the file no longer exists, and marks the edit as ended.
            if (string.IsNullOrEmpty(_biosDefaultSettingFile) || !File.Exists(_biosDefaultSettingFile))
            {
                LogTool.Log("_biosDefaultSettingFile: " + _biosDefaultSettingFile + " is not valid", "ExecuteSettingEditProcessFun");
                IsOpeningEditProcessEnd = true;
                return;
            }

            string checkFile = Path.Combine(desFolder, outputFileName);

            // Runs the editor off the calling thread. Only an output file that exists afterwards
            // becomes _biosSettingFile, which enables Next and clears BaselineDoneKey; without
            // one, the previous settings file is kept.
            Task.Run( async() =>
            {
                try
                {

                    await ExecuteSettingEditProcess(actguiFolderPath, desFolder, desFileName, outputFileName);

                    IsOpeningEditProcessEnd = true;

                    if (File.Exists(checkFile))
                    {
                        ShowPopupFun();
                        _biosSettingFile = checkFile;
                        ResetBaselineInfo();
                        OnPropertyChanged("IsConfigureBiosSettingNextEnabled");
                    }
                }
                catch (Exception ex)
                {
                    IsOpeningEditProcessEnd = false;
                    LogTool.Log(ex, "ExecuteSettingEditProcessFun");
                }
            }
            );

        }

        /// <summary>
        /// Calls Utility.RunActguiProcess with the working directory, output folder and file names.
        /// When it reports success, the method waits one more second before returning. Exceptions
        /// are logged and not rethrown, so the caller still checks for the output file.
        /// </summary>
        private async Task ExecuteSettingEditProcess(string workingDirectory, string outputFolderPath,string inputFileName, string outputFileName)
        {
            try
            {
                if (Utility.RunActguiProcess(workingDirectory, outputFolderPath, inputFileName, outputFileName, out string errMsg))
                {
                    await Task.Delay(1000);
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "ExecuteSettingEditProcess");
            }

        }

        private FlowDocument informationDocumen;
        public FlowDocument InformationDocumen
        {
            get
            {
                return informationDocumen;
            }
            set
            {
                SetProperty(ref informationDocumen, value, "InformationDocumen");
            }
        }


        /// <summary>
        /// A null item resets every per-baseline field to empty or None and forgets the loaded
        /// baseline and its logical name. Otherwise the BaselineInfo from GetEnrollBaseLineInfo
        /// supplies the signing type, key path, password, both settings files and the model.
        /// Copying the model into _checkModelName makes DownloadDefaultSetting skip the download
        /// for that same model. These fields are written directly, so no change notifications are
        /// raised here.
        /// </summary>
        private void ReloadBaselineInfo(BaselineConfigurationItem? baselineItem)
        {
            try
            {
                if (baselineItem == null)
                {
                    LogTool.Log("baselineItem is null", "ReloadBaselineInfo");
                    _selectedBiosSettingType = BiosSettingType.None;
                    _signingKeyFilePath = "";
                    _signingKeyBiosPassword = "";
                    _biosSettingFile = "";
                    _biosDefaultSettingFile = "";
                    _checkModelName = "";
                    _selectBaselineLogicName = "";
                    _setBaselineInfo = null;
                }
                else
                {
                    BaselineInfo tempInfo = _sccmFunctionManager.GetEnrollBaseLineInfo(baselineItem);
                    _selectedBiosSettingType = tempInfo.SelectBiosSettingType;
                    _signingKeyFilePath = tempInfo.SignKeyFile;
                    // The key file password is not stored with the baseline, so it is cleared and
                    // NextPageFun will ask again for an encrypted key.
                    _keyFilePassword = "";
                    _signingKeyBiosPassword = tempInfo.SignPassword;
                    _biosSettingFile = tempInfo.SettingFile;
                    _biosDefaultSettingFile = tempInfo.SettingFileSource;
                    _checkModelName = tempInfo.BiosSettingModel;

                    LogTool.Log("_biosSettingFile:" + _biosSettingFile, "ReloadBaselineInfo");
                    LogTool.Log("_biosDefaultSettingFile:" + _biosDefaultSettingFile, "ReloadBaselineInfo");
                    LogTool.Log("_checkModelName:" + _checkModelName, "ReloadBaselineInfo");

                    _setBaselineInfo = tempInfo;
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "ReloadBaselineInfo");
            }
        }

    }
}
