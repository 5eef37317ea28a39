/*
 * Binds a group of radio buttons to one ModelCategory, where each button's parameter names its
 * category. ConvertBack returns Binding.DoNothing for an unchecked button, so clearing one button
 * never overwrites the source. A parameter that does not parse leaves the enum's zero value to be
 * compared or written.
 */
using TalreRia.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace BrameBex.UI.Converters
{
    public class ModelCategoryRadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ModelCategory category = (ModelCategory)value;
            ModelCategory parameterCategory;

            Enum.TryParse((string)parameter, out parameterCategory);
            return category.Equals(parameterCategory);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isChecked = (bool)value;
            ModelCategory parameterCategory;

            Enum.TryParse((string)parameter, out parameterCategory);
            if (isChecked.Equals(false))
            {
                return Binding.DoNothing;
            }
            return parameterCategory;
        }

    }

    
}
