/*
 * Drives a multi-page wizard that either builds a new configuration baseline or modifies an
 * existing one with BIOS admin password and signing-key actions, optionally passing along selected
 * SMSCollection groups. Property setters cascade change notifications to the Is...NextEnabled
 * gates. Edits to password or signing-key inputs blank the done-key fields of the loaded
 * _setBaselineInfo. Picking an existing baseline loads its stored settings into the backing fields
 * through ReloadBaselineInfo. NextPageFun may prompt for a key-file password before navigating.
 * StartGenerateProcess copies every collected value into a BaselineInfo, calls the create or
 * change method and reports the outcome through GeneratingPageStatus.
 */
using ValneTo.Enumeration;
using ValneTo.Helper;
using ValneTo.Interfaces;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using TalreRia.Model;
using TalreRia.SMSClass;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;

namespace ValneTo.ViewModel
{
    public class MainViewModel : ObservableRecipient
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IFileDownloader _fileDownloader;
        private readonly ICCWebApiManager _ccWebApiManager;
        private readonly ISccmFunctionManager _sccmFunctionManager;
        private readonly ISettingManager _settingManager;

        /// <summary>
        /// The commands are built without a CanExecute predicate, so they can always run. The
        /// Is...NextEnabled properties are exposed separately as the per-page gates.
        /// </summary>
        public MainViewModel(IDispatcherService dispatcherService, IFileDownloader fileDownloader, ICCWebApiManager ccWebApiManager, ISccmFunctionManager sccmFunctionManager, ISettingManager settingManager)
        {
            _dispatcherService = dispatcherService;
            _fileDownloader = fileDownloader;
            _ccWebApiManager = ccWebApiManager;
            _sccmFunctionManager = sccmFunctionManager;
            _settingManager = settingManager;
            CmdPasswordNextPage = new RelayCommand(PasswordNextPageFun);
            CmdNextPage = new RelayCommand(NextPageFun);
            CmdPreviousPage = new RelayCommand(BackPageFun);
            CmdBrowseSigningKeyFileDialog = new RelayCommand(BrowseSigningKeyFileDialogFun);
            CmdBrowseDeployDialog = new RelayCommand(BrowseDeployDialogFun);
            CmdInfoPasswordSwitch = new RelayCommand(InfoPasswordSwitchFun);
        }

        public ObservableCollection<BaselineViewModel> BaselineList { get; set; } = new();
        private string _searchBaselineText = "";
        /// <summary>
        /// There is no change notification for the text itself. Each assignment rebuilds
        /// BaselineListResult from the full BaselineList.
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
        /// <summary>
        /// SetFilterOfBaselineSearchResult replaces this collection as a whole rather than editing
        /// it. A property-changed event is raised there so bindings pick up the new instance.
        /// </summary>
        public ObservableCollection<BaselineViewModel> BaselineListResult { get; set; } = new();
        public string NewBaselineName
        {
            get => _newBaselineName;
            set
            {
                _newBaselineName = value;
                OnPropertyChanged(nameof(NewBaselineName));
                OnPropertyChanged(nameof(IsSelectBaselinesNextEnabled));
            }
        }
        public CreateType SelectedCreateBaselineType
        {
            get => _selectedCreateBaselineType;
            set
            {
                _selectedCreateBaselineType = value;
                OnPropertyChanged(nameof(SelectedCreateBaselineType));
                OnPropertyChanged(nameof(InfoBaseline));
                OnPropertyChanged(nameof(IsSelectBaselinesNextEnabled));
            }
        }
        public BaselineViewModel SelectedBaseline
        {
            get => _selectedBaseline;
            set
            {
                _selectedBaseline = value;
                // Settings are reloaded only when the LogicalName differs from the last one
                // loaded. Reselecting the same baseline, for example after RefreshBaselineList
                // restores it, keeps the user's edits. Setting null leaves
                // _selectBaselineLogicName unchanged, so picking that same baseline again does not
                // reload it either.
                var currentID = "";
                if (value?.BaselineItem != null )
                {
                    currentID = value.BaselineItem.LogicalName;
                    if (_selectBaselineLogicName != currentID)
                    {
                        // ReloadBaselineInfo writes backing fields directly, so no done keys are
                        // reset here. No password or signing-key notifications are raised; only
                        // the three below fire.
                        ReloadBaselineInfo(_selectedBaseline.BaselineItem);
                        _selectBaselineLogicName = currentID;
                    }
                }
                OnPropertyChanged(nameof(SelectedBaseline));
                OnPropertyChanged(nameof(IsSelectBaselinesNextEnabled));
                OnPropertyChanged(nameof(IsInformationNextEnabled));
            }
        }
        public bool IsSelectedPwEdit => SelectedPasswordType != PasswordType.Skip;
        /// <summary>
        /// After notifying, RaiseSingingKeyStatus may force the signing-key choice back to Skip,
        /// and then the password done keys are cleared. The clearing happens even when the value is
        /// unchanged.
        /// </summary>
        public PasswordType SelectedPasswordType
        {
            get => _selectedPasswordType;
            set
            {
                _selectedPasswordType = value;
                OnPropertyChanged(nameof(SelectedPasswordType));
                OnPropertyChanged(nameof(IsSelectedPwEdit));
                OnPropertyChanged(nameof(IsSelectedClearBios));
                OnPropertyChanged(nameof(InfoPasswordTypeStr));
                OnPropertyChanged(nameof(IsEditPasswordNextEnabled));
                OnPropertyChanged(nameof(IsInformationNextEnabled));
                RaiseSingingKeyStatus();
                ResetBaselineInfoPasswordPart();
            }
        }
        public bool IsSelectedClearBios => _selectedPasswordType == PasswordType.Clear;
        public string CurrentBiosPassword
        {
            get => _currBiosPassword;
            set
            {
                var oriCurrPassword = _currBiosPassword;
                _currBiosPassword = value;
                OnPropertyChanged(nameof(CurrentBiosPassword));
                OnPropertyChanged(nameof(IsEditPasswordNextEnabled));
                // Clearing happens only on a real change, so re-assigning the same text keeps the
                // stored done keys.
                if (oriCurrPassword != value)
                {
                    ResetBaselineInfoPasswordPart();
                }
            }
        }

        public string NewBiosPassword
        {
            get => _newBiosPassword;
            set
            {
                var oriNewPassword = _newBiosPassword;
                // The new password is also pushed through the SigningKeyBiosPassword setter. The
                // signing-key step therefore starts with the new password, and that setter clears
                // the signing-key done keys when the value differs.
                _newBiosPassword = SigningKeyBiosPassword = value;
                OnPropertyChanged(nameof(NewBiosPassword));
                OnPropertyChanged(nameof(IsEditPasswordNextEnabled));
                if (oriNewPassword != value)
                {
                    ResetBaselineInfoPasswordPart();
                }
            }
        }
        public string ConfirmBiosPassword
        {
            get => _confirmBiosPassword;
            set
            {
                _confirmBiosPassword = value;
                OnPropertyChanged(nameof(ConfirmBiosPassword));
                OnPropertyChanged(nameof(IsEditPasswordNextEnabled));
            }
        }
        public bool IsPasswordNotMatch
        {
            get => _isPasswordNotMatch;
            set
            {
                _isPasswordNotMatch = value;
                OnPropertyChanged(nameof(IsPasswordNotMatch));
            }
        }
        /// <summary>
        /// Clears PasswordDoneKey and BaselineDoneKey on the loaded baseline info. It does nothing
        /// when no existing baseline has been loaded.
        /// </summary>
        private void ResetBaselineInfoPasswordPart()
        {
            LogTool.Log($"ResetBaselineInfoPasswordPart", nameof(ResetBaselineInfoPasswordPart));
            if (_setBaselineInfo != null)
            {
                _setBaselineInfo.PasswordDoneKey = "";
                _setBaselineInfo.BaselineDoneKey = "";
            }
        }


        /// <summary>
        /// Forces the signing-key choice to Skip for these combinations: New password with Update
        /// or Revocate, and Clear password with any signing-key choice. Change and Skip leave it
        /// alone. Raising the three IsCan... notifications makes their getters run again, and each
        /// getter can also reset the selection.
        /// </summary>
        private void RaiseSingingKeyStatus()
        {
            var isKeyFileLost = false;
            if (_selectedPasswordType == PasswordType.New)
            {
                if (_selectedSigningKeyType == SigningKeyType.Update || _selectedSigningKeyType == SigningKeyType.Revocate)
                {
                    isKeyFileLost = true;
                }
            }
            else if (_selectedPasswordType == PasswordType.Clear)
            {
                isKeyFileLost = true;
            }
            if (isKeyFileLost)
            {
                SelectedSigningKeyType = SigningKeyType.Skip;
            }
            OnPropertyChanged(nameof(IsCanSigningKeyEnroll));
            OnPropertyChanged(nameof(IsCanSigningKeyUpdate));
            OnPropertyChanged(nameof(IsCanSigningKeyRevoke));
        }
        /// <summary>
        /// Enrolling is blocked while clearing the password, or while changing it with a key file
        /// already chosen. Reading this property while Enroll is selected and blocked switches the
        /// selection to Skip.
        /// </summary>
        public bool IsCanSigningKeyEnroll
        {
            get
            {
                var isCanEdit = true;
                if (IsSelectedClearBios || (SelectedPasswordType == PasswordType.Change && !string.IsNullOrEmpty(SigningKeyFilePath)))
                {
                    isCanEdit = false;
                }
                if (isCanEdit == false && SelectedSigningKeyType == SigningKeyType.Enroll)
                {
                    SelectedSigningKeyType = SigningKeyType.Skip;
                }
                return isCanEdit;
            }
        }
        public bool IsCanSigningKeyUpdate
        {
            get
            {
                // Update is allowed unless the password type is Clear or New. Reading the property
                // resets a blocked Update selection to Skip.
                var isCanEdit = !IsSelectedClearBios && SelectedPasswordType != PasswordType.New;
                if (isCanEdit == false && SelectedSigningKeyType == SigningKeyType.Update)
                {
                    SelectedSigningKeyType = SigningKeyType.Skip;
                }
                return isCanEdit;
            }
        }
        public bool IsCanSigningKeyRevoke
        {
            get
            {
                // Revoke follows the same rule as Update: it is unavailable for Clear or New
                // password types. Reading the property resets a blocked Revocate selection to
                // Skip.
                var isCanEdit = !IsSelectedClearBios && SelectedPasswordType != PasswordType.New;
                if (isCanEdit == false && SelectedSigningKeyType == SigningKeyType.Revocate)
                {
                    SelectedSigningKeyType = SigningKeyType.Skip;
                }
                return isCanEdit;
            }
        }
        private SigningKeyType _selectedSigningKeyType = SigningKeyType.Skip;


        public bool IsSelectedSigningKeyEdit => SelectedSigningKeyType != SigningKeyType.Skip;
        public SigningKeyType SelectedSigningKeyType
        {
            get => _selectedSigningKeyType;
            // Unlike the password setters, this setter clears the signing-key done keys on every
            // assignment, including one that repeats the current value.
            set
            {
                _selectedSigningKeyType = value;
                OnPropertyChanged(nameof(SelectedSigningKeyType));
                OnPropertyChanged(nameof(IsSelectedSigningKeyEdit));
                OnPropertyChanged(nameof(IsSelectedRevocdateSigningKey));
                OnPropertyChanged(nameof(IsEditSigningKeyNextEnabled));
                OnPropertyChanged(nameof(IsInformationNextEnabled));
                ResetBaselineInfoSignKeyPart();
            }
        }
        public string SigningKeyBiosPassword
        {
            get => _signingKeyBiosPassword;
            set
            {
                var oriSignKeyBiosPassword = _signingKeyBiosPassword;
                _signingKeyBiosPassword = value;
                OnPropertyChanged(nameof(SigningKeyBiosPassword));
                OnPropertyChanged(nameof(IsEditSigningKeyNextEnabled));
                // The signing-key done keys are dropped only when the password actually differs
                // from the previous one.
                if (oriSignKeyBiosPassword != value)
                {
                    ResetBaselineInfoSignKeyPart();
                }
            }

        }
        public bool IsSelectedRevocdateSigningKey => _selectedSigningKeyType == SigningKeyType.Revocate;
        public string SigningKeyFilePath
        {
            get => _signingKeyFilePath;
            // Choosing another file discards the cached key-file password. NextPageFun will then
            // prompt again if the new file is encrypted.
            set
            {
                _signingKeyFilePath = value;
                _keyFilePassword = "";
                ResetBaselineInfoSignKeyPart();
                OnPropertyChanged(nameof(SigningKeyFilePath));
                OnPropertyChanged(nameof(IsEditSigningKeyNextEnabled));
            }
        }
        /// <summary>
        /// Clears SignPublicKey and BaselineDoneKey on the loaded baseline info. BaselineDoneKey is
        /// cleared by both reset methods, so any password or signing-key edit invalidates it.
        /// </summary>
        private void ResetBaselineInfoSignKeyPart()
        {
            LogTool.Log($"ResetBaselineInfoSignKeyPart", nameof(ResetBaselineInfoSignKeyPart));
            if (_setBaselineInfo != null)
            {
                _setBaselineInfo.SignPublicKey = "";
                _setBaselineInfo.BaselineDoneKey = "";
            }
        }

        public bool IsSelectedDeployGroup
        {
            get => _isSelectedDeployGroup;
            set
            {
                _isSelectedDeployGroup = value;
                OnPropertyChanged(nameof(IsSelectedDeployGroup));
                OnPropertyChanged(nameof(IsDeployNextEnabled));
            }
        }
        public string SelectDeployGroupStr
        {
            // Joins the selected group names with ", ". For example, groups A and B give "A, B",
            // and an empty selection gives "".
            get
            {
                var retValue = "";
                foreach (var item in SelectDeployGroupList)
                {
                    if (string.IsNullOrEmpty(retValue))
                    {
                        retValue += $"{item.Name}";
                    }
                    else
                    {
                        retValue += $", {item.Name}";
                    }
                }
                return retValue;
            }
        }

        public string InformationStr
        {
            get => _informationStr;
            set
            {
                _informationStr = value;
                OnPropertyChanged(nameof(InformationStr));
            }
        }
        public FlowDocument InformationDocument
        {
            get => _informationDocument;
            set
            {
                _informationDocument = value;
                OnPropertyChanged(nameof(InformationDocument));
            }
        }
        public bool IsShowInfoPw
        {
            get => _isShowInfoPw;
            set
            {
                _isShowInfoPw = value;
                OnPropertyChanged(nameof(IsShowInfoPw));
            }
        }
        /// <summary>
        /// Gives the typed name for a new baseline, or the selected item's Content otherwise. It is
        /// null when reusing an existing baseline with nothing selected.
        /// </summary>
        public string InfoBaseline => SelectedCreateBaselineType == CreateType.New ? NewBaselineName : SelectedBaseline?.Content;
        public string InfoPasswordTypeStr
        {
            // Skip and any unlisted password type produce an empty string.
            get
            {
                var retValue = "";
                switch(SelectedPasswordType)
                {
                    case PasswordType.New:
                        retValue = "Create New BIOS admin Password";
                        break;
                    case PasswordType.Change:
                        retValue = "Change BIOS admin Password";
                        break;
                    case PasswordType.Clear:
                        retValue = "Clear BIOS admin Password";
                        break;
                }
                return retValue;
            }
        }

        public GeneratingStatus GeneratingPageStatus
        {
            get => _generatingPageStatus;
            set
            {
                _generatingPageStatus = value;
                OnPropertyChanged(nameof(GeneratingPageStatus));
                OnPropertyChanged(nameof(IsGeneratingCompleted));
                OnPropertyChanged(nameof(IsGenerateFail));
            }
        }
        public bool IsGeneratingCompleted => _generatingPageStatus == GeneratingStatus.GeneratingComplete;
        public bool IsGenerateFail => _generatingPageStatus == GeneratingStatus.GeneratingFailed;


        public bool IsSelectBaselinesNextEnabled
        {
            get
            {
                // A new baseline needs a non-empty name, and reuse needs a selection. Any other
                // create type keeps the button disabled.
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

        public bool IsEditPasswordNextEnabled
        {
            get
            {
                // This checks only that the fields are filled. PasswordNextPageFun checks that the
                // new and confirm passwords match.
                switch (SelectedPasswordType)
                {
                    case PasswordType.New:
                        return !string.IsNullOrEmpty(NewBiosPassword) && !string.IsNullOrEmpty(ConfirmBiosPassword);
                    case PasswordType.Change:
                        return !string.IsNullOrEmpty(CurrentBiosPassword) && !string.IsNullOrEmpty(NewBiosPassword) && !string.IsNullOrEmpty(ConfirmBiosPassword);
                    case PasswordType.Clear:
                        return !string.IsNullOrEmpty(CurrentBiosPassword);
                    case PasswordType.Skip:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsEditSigningKeyNextEnabled
        {
            get
            {
                // Enroll and Update need both a password and a key file. Revocate needs only the
                // password. Skip always passes.
                switch (SelectedSigningKeyType)
                {
                    case SigningKeyType.Enroll:
                        return !string.IsNullOrEmpty(SigningKeyBiosPassword) && !string.IsNullOrEmpty(SigningKeyFilePath);
                    case SigningKeyType.Update:
                        return !string.IsNullOrEmpty(SigningKeyBiosPassword) && !string.IsNullOrEmpty(SigningKeyFilePath);
                    case SigningKeyType.Revocate:
                        return !string.IsNullOrEmpty(SigningKeyBiosPassword);
                    case SigningKeyType.Skip:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// When deployment is not chosen, this is always true. When it is chosen, at least one
        /// group name must have been confirmed.
        /// </summary>
        public bool IsDeployNextEnabled => !IsSelectedDeployGroup || !string.IsNullOrEmpty(SelectDeployGroupStr);
        public bool IsInformationNextEnabled
        {
            // This blocks only a new baseline with both the password and signing-key steps set to
            // Skip. For example, an existing baseline with both skipped can still continue.
            get => !(SelectedCreateBaselineType == CreateType.New && IsSelectedPwEdit == false && IsSelectedSigningKeyEdit == false);
        }
        public RelayCommand CmdPasswordNextPage { get; set; }
        public RelayCommand CmdNextPage { get; set; }
        public RelayCommand CmdPreviousPage { get; set; }
        public RelayCommand CmdBrowseSigningKeyFileDialog { get; set; }
        public RelayCommand CmdBrowseDeployDialog { get; set; }
        public RelayCommand CmdInfoPasswordSwitch { get; set; }

        /// <summary>
        /// These delegates are supplied by the view. For the Func&lt;bool&gt; ones, true means the
        /// dialog was confirmed, and the handlers then read the dialog's result from the locator's
        /// presentation view models.
        /// </summary>
        public Action NavigateNextPage { get; set; }
        public Action NavigatePreviousPage { get; set; }
        public Func<bool> OpenSigningKeyFileDialog { get; set; }
        public Func<bool> OpenDeployDialog { get; set; }

        public Func<bool> OpenInputPasswordDialog { get; set; }



        /// <summary>
        /// Static and shared by every instance. NextPageFun reads _navigationService.CurrentPage to
        /// decide whether a key file must be checked.
        /// </summary>
        private static readonly ViewModelLocator _viewModelLocator = ViewModelLocatorHelper.GetViewModelLocator();
        private static readonly INavigationService _navigationService = _viewModelLocator.NavigationService;
        /// <summary>
        /// Holds the LogicalName of the baseline whose settings were last loaded, so
        /// SelectedBaseline can skip redundant reloads.
        /// </summary>
        private string _selectBaselineLogicName = "";
        /// <summary>
        /// Its contents are replaced each time the deploy dialog is confirmed, user groups first
        /// and then device groups.
        /// </summary>
        private List<SMSCollection> SelectDeployGroupList = new();

        public async Task RefreshBaselineList()
        {
            try
            {
                // The current selection's LogicalName is captured before the lists are emptied. A
                // rebuilt item with the same LogicalName becomes selected again, and because the
                // name matches, its settings are not reloaded.
                var oriSelectID = SelectedBaseline == null ? "" : SelectedBaseline.BaselineItem.LogicalName;
                _dispatcherService.Dispatch(() =>
                {
                    BaselineList.Clear();
                    BaselineListResult.Clear();
                });
                var newList = _sccmFunctionManager.GetAllConfigurationBaselines();
                await Task.Delay(100);
                foreach (var item in newList)
                {
                    var baselineViewModel = new BaselineViewModel(item);
                    _dispatcherService.Dispatch(() =>
                    {
                        BaselineList.Add(baselineViewModel);
                    });
                    if (!string.IsNullOrEmpty(oriSelectID) && oriSelectID == item.LogicalName)
                    {
                        SelectedBaseline = baselineViewModel;
                    }
                }
                // The filter runs again at the end so BaselineListResult matches the current
                // search text.
                SetFilterOfBaselineSearchResult();
            }
            catch (Exception e)
            {
                LogTool.Log(e.Message, nameof(RefreshBaselineList));
            }
        }

        public async Task StartGenerateProcess()
        {
            GeneratingPageStatus = GeneratingStatus.Generating;
            var isSuccess = false;
            BaselineInfo baselineInfo = null;
            try
            {
                // A new baseline gets a fresh BaselineInfo whose share folder is the configured
                // root plus "yyyyMMddHHmmss_" and the name. For example, the name Lab becomes
                // root\<timestamp>_Lab. Reuse takes _setBaselineInfo as loaded. If nothing was
                // loaded, baselineInfo stays null and the run ends as failed.
                switch (SelectedCreateBaselineType)
                {
                    case CreateType.New:
                        baselineInfo = new BaselineInfo();
                        var rootFolderPath = _settingManager.GetBiosSettingSourceFolderPath();
                        LogTool.Log($"BiosSettingSourceFolderPath : {rootFolderPath}", nameof(StartGenerateProcess));
                        baselineInfo.ShareFolderPath = Path.Combine(rootFolderPath, $"{DateTime.Now:yyyyMMddHHmmss}_{NewBaselineName}");
                        break;
                    case CreateType.UseExist:
                        baselineInfo = _setBaselineInfo;
                        break;
                }
                if (baselineInfo != null)
                {
                    // Every wizard input is written onto the info. In the reuse case this modifies
                    // the same _setBaselineInfo object that the reset methods work on.
                    baselineInfo.SelectedPasswordType = SelectedPasswordType;
                    baselineInfo.CurrentPassword = CurrentBiosPassword;
                    baselineInfo.NewPassword = NewBiosPassword;
                    baselineInfo.SelectedSignKeyType = SelectedSigningKeyType;
                    baselineInfo.SignPassword = SigningKeyBiosPassword;
                    baselineInfo.SignKeyFile = SigningKeyFilePath;
                    baselineInfo.SignKeyFilePassword = _keyFilePassword;
                    switch (SelectedCreateBaselineType)
                    {
                        case CreateType.New:
                            LogTool.Log($"StartGenerate new baseline", nameof(StartGenerateProcess));
                            isSuccess = _sccmFunctionManager.CreateBriveriaEnrollBaseline(NewBaselineName
                                , baselineInfo
                                , IsSelectedDeployGroup, SelectDeployGroupList);
                            break;
                        case CreateType.UseExist:
                            LogTool.Log($"Start modify exist baseline", nameof(StartGenerateProcess));
                            isSuccess = _sccmFunctionManager.ChangeBriveriaEnrollBaseline(SelectedBaseline.BaselineItem
                                , baselineInfo
                                , IsSelectedDeployGroup, SelectDeployGroupList);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(StartGenerateProcess));
            }
            // A false return, a null baselineInfo or a caught exception all end in
            // GeneratingFailed.
            GeneratingPageStatus =  isSuccess ? GeneratingStatus.GeneratingComplete : GeneratingStatus.GeneratingFailed;
        }

        private void SetFilterOfBaselineSearchResult()
        {
            // The search is a case-insensitive substring match on Content. For example, "lab"
            // matches "Lab-01", and empty text keeps every baseline.
            IEnumerable<BaselineViewModel> filterResult = BaselineList;
            if (!string.IsNullOrEmpty(SearchBaselineText))
            {
                filterResult = BaselineList.Where(x => x.Content.Contains(SearchBaselineText, StringComparison.InvariantCultureIgnoreCase));
            }
            BaselineListResult = new ObservableCollection<BaselineViewModel>(filterResult);
            OnPropertyChanged(nameof(BaselineListResult));
        }

        /// <summary>
        /// Clear skips the match check. Every other type, Skip included, needs the new and confirm
        /// passwords to be equal, which holds when both are unset. A mismatch sets
        /// IsPasswordNotMatch and stays on the page.
        /// </summary>
        private void PasswordNextPageFun()
        {
            try
            {
                IsPasswordNotMatch = false;
                if (IsSelectedClearBios == false && NewBiosPassword != ConfirmBiosPassword)
                {
                    IsPasswordNotMatch = true;
                }
                if (IsPasswordNotMatch == false)
                {
                    NextPageFun();
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(PasswordNextPageFun));
            }
        }

        private void NextPageFun()
        {
            var keyFilePath = "";
            var needCheckKeyFile = false;
            // Only the password page with Change, or the signing-key page with Enroll or Update,
            // brings the chosen key file into play.
            switch (_navigationService.CurrentPage)
            {
                case PageType.EditBIOSPasswordPage:
                    needCheckKeyFile = SelectedPasswordType == PasswordType.Change;
                    break;
                case PageType.EditBIOSSigningKeyPage:
                    needCheckKeyFile = SelectedSigningKeyType == SigningKeyType.Enroll || SelectedSigningKeyType == SigningKeyType.Update;
                    break;
            }
            if (needCheckKeyFile)
            {
                keyFilePath = SigningKeyFilePath;
            }

            var result = true;
            // A prompt appears only when a path is set, no password is cached yet and
            // Utility.IsEncryptedKey reports the file as encrypted. The cached password is reused
            // until SigningKeyFilePath or ReloadBaselineInfo clears it.
            if (string.IsNullOrEmpty(keyFilePath) == false && string.IsNullOrEmpty(_keyFilePassword) && Utility.IsEncryptedKey(keyFilePath))
            {
                    // Hands the path to the prompt's view model so that its CheckInputValidate
                    // tests this same file.
                    _viewModelLocator.PasswordInputViewModelPresentation.CheckKeyFile = keyFilePath;
                    _dispatcherService.Dispatch(() =>
                    {
                        // A missing dialog delegate or a cancelled prompt gives false, so
                        // navigation does not happen.
                        result = OpenInputPasswordDialog?.Invoke() ?? false;
                        if (result)
                        {
                            _keyFilePassword = _viewModelLocator.PasswordInputViewModelPresentation.InputPassword;
                        }
                    });
            }
            if (result)
            {
                try
                {
                    _dispatcherService.Dispatch(() =>
                    {
                        NavigateNextPage.Invoke();
                    });
                }
                catch (Exception e)
                {
                    LogTool.Log(e.Message, nameof(NextPageFun));
                }
            }
        }

        private void BackPageFun()
        {
            try
            {
                _dispatcherService.Dispatch(() =>
                {
                    NavigatePreviousPage.Invoke();
                });
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(BackPageFun));
            }
        }

        private void InfoPasswordSwitchFun()
        {
            IsShowInfoPw = !IsShowInfoPw;
        }

        /// <summary>
        /// Opens the key-file picker through the dispatcher. This method itself changes no
        /// view-model state.
        /// </summary>
        private void BrowseSigningKeyFileDialogFun()
        {
            var result = false;
            _dispatcherService.Dispatch(() =>
            {
                result = OpenSigningKeyFileDialog?.Invoke() ?? false;
            });
        }

        private void BrowseDeployDialogFun()
        {
            var result = false;
            _dispatcherService.Dispatch(() =>
            {
                result = OpenDeployDialog?.Invoke() ?? false;
            });
            // A cancelled dialog keeps the previous selection. Confirming replaces it and
            // refreshes the summary string and the deploy gate.
            if (result)
            {
                SelectDeployGroupList.Clear();
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployUserGroupList);
                SelectDeployGroupList.AddRange(_viewModelLocator.DeployGroupPresentation.ConfirmSelectDeployDeviceGroupList);
                OnPropertyChanged(nameof(SelectDeployGroupStr));
                OnPropertyChanged(nameof(IsDeployNextEnabled));
            }
        }

        private string _newBaselineName;
        private CreateType _selectedCreateBaselineType;
        /// <summary>
        /// Settings loaded for the selected existing baseline. The reset methods blank its done
        /// keys, and StartGenerateProcess reuses it for an existing baseline.
        /// </summary>
        private BaselineInfo _setBaselineInfo;
        private BaselineViewModel _selectedBaseline;
        private bool _isSelectedPwEdit;
        private PasswordType _selectedPasswordType;
        private string _currBiosPassword;
        private string _newBiosPassword;
        private string _confirmBiosPassword;
        private bool _isPasswordNotMatch;

        /// <summary>
        /// Cached password for an encrypted key file. It is copied into SignKeyFilePassword at
        /// generation time.
        /// </summary>
        private string _keyFilePassword;
        private bool _isSelectedSigningKeyEdit;
        private string _signingKeyBiosPassword;
        private string _signingKeyFilePath;
        private bool _isSelectedDeployGroup;
        private string _informationStr;
        private FlowDocument _informationDocument;
        private bool _isShowInfoPw;
        private GeneratingStatus _generatingPageStatus;

        public FlowDocument InformationDocumen { get => informationDocumen; set => SetProperty(ref informationDocumen, value); }

        private FlowDocument informationDocumen;

        /// <summary>
        /// Fills backing fields directly, so no setters fire, no done keys are reset and no
        /// bindings are notified for these values. Confirm is set equal to the new password so the
        /// match check passes. On failure, _setBaselineInfo keeps its previous value, while fields
        /// assigned before the error keep their new values.
        /// </summary>
        private void ReloadBaselineInfo(BaselineConfigurationItem baselineItem)
        {
            try
            {
                var baselineInfo = _sccmFunctionManager.GetEnrollBaseLineInfo(baselineItem);
                _selectedPasswordType = baselineInfo.SelectedPasswordType;
                _currBiosPassword = baselineInfo.CurrentPassword;
                _newBiosPassword = _confirmBiosPassword = baselineInfo.NewPassword;
                _selectedSigningKeyType = baselineInfo.SelectedSignKeyType;
                _signingKeyBiosPassword = baselineInfo.SignPassword;
                _signingKeyFilePath = baselineInfo.SignKeyFile;
                _keyFilePassword = "";
                _setBaselineInfo = baselineInfo;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, nameof(ReloadBaselineInfo));
            }
        }
    }
}
