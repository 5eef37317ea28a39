using TalreRia;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MelnoLio.ViewModel
{
    public class PasswordInputViewModel : ObservableObject
    {
        public PasswordInputViewModel()
        {
        }


        public string CheckKeyFile { get; set; }
        private bool _isInputInvalidate;
        public bool IsInputInvalidate
        {
            get => _isInputInvalidate;
            set
            {
                SetProperty(ref _isInputInvalidate, value);
                OnPropertyChanged(nameof(IsInputInvalidate));
                OnPropertyChanged(nameof(TitleStr));
            }
        }
        public virtual bool CheckInputValidate() 
        {
            IsInputInvalidate = !Utility.RunOpensslCheckKey(CheckKeyFile, _inputPassword);
            return !IsInputInvalidate;
        }

        internal void Reset()
        {
            IsInputInvalidate = false;
            InputPassword = "";
        }

        public string TitleStr
        {
            get
            {
                if (_isInputInvalidate) return "Wrong Password";
                return "Enter Password";
            }
        }

        public string InputPassword
        {
            get => _inputPassword;
            set
            {
                if (_inputPassword != value)
                {
                    SetProperty(ref _inputPassword, value);
                    OnPropertyChanged(nameof(InputPassword));
                }
            }
        }
        private string _inputPassword = "";

    }
}
