using System;
using System.Globalization;
using System.Windows.Data;

namespace IxveTix.UI.Converters
{
    /// <summary>
    /// Checks a RadioButton when the bound enum value has the member name given as parameter;
    /// checking it sets that member.
    /// </summary>
    public class EnumRadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isChecked = (bool) value;

            return isChecked == false ? Binding.DoNothing : Enum.Parse(targetType, (string)parameter);
        }
    }
}
