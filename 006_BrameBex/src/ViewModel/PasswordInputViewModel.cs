/*
 * Holds the password text typed into the input dialog and validates it, exposing the result as
 * IsInputInvalidate for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.RegularExpressions;

namespace BrameBex.ViewModel
{
    public class PasswordInputViewModel : ObservableObject
    {
        private bool _isInputInvalidate;

        public bool IsInputInvalidate
        {
            get => _isInputInvalidate;
            set
            {
                SetProperty(ref _isInputInvalidate, value);
                OnPropertyChanged(nameof(IsInputInvalidate));
            }
        }

        private string _inputPassword = "";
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

        /// <summary>
        /// Accepts 8 to 64 characters from space through tilde: "pass word" (9 characters) passes,
        /// "abc" fails on length, and any non-ASCII character fails. IsInputInvalidate is set to
        /// the opposite of the returned value.
        /// </summary>
        public virtual bool CheckInputValidate()
        {
            string pattern = @"^[ -~]{8,64}$";                              // 检验合法字符（可视半角字符）
            IsInputInvalidate = !Regex.IsMatch(_inputPassword, pattern);
            return !IsInputInvalidate;
        }

        internal void Reset()
        {
            InputPassword = "";
        }
    }
}
