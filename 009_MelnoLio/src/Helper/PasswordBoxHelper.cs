using System.Windows;
using System.Windows.Controls;

namespace MelnoLio.Helper
{
    public static class PasswordBoxHelper
    {
        // An attached DependencyProperty 'BoundPassword' is defined here along with the
        // accessor functions 'GetBoundPassword' and 'SetBoundPassword'. Its default is null, so the
        // first bound value (even "") is a change and the callback hooks PasswordChanged.
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper),
            new PropertyMetadata(null, OnBoundPasswordChanged));
        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }
        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }
        // A property changed callback that is attached to the BoundPassword property. This
        // callback determines the input parameter(DependencyObject) of the attached property
        // and hande it accordingly
        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)d;
            // Minimize Event wireups
            passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
            if (e.NewValue != null)
            {
                if (passwordBox.Password != e.NewValue.ToString())
                {
                    passwordBox.Password = e.NewValue.ToString();
                }
            }
            else
            {
                passwordBox.Password = string.Empty;
            }
            passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
        }
        // This function is attached to the password change event of the passwordBox control.
        // The handler invokes the 'SetBoundPassword' and hence updates the bound property
        public static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;

            SetBoundPassword(passwordBox, passwordBox.Password);
        }
    }
}
