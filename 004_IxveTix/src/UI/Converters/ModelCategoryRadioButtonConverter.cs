/*
 * Binds a group of radio buttons to one ModelCategory value, with each button naming its own
 * category in the converter parameter.
 */
using IxveTix.Enumeration;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TalreRia.Enums;

namespace IxveTix.UI.Converters
{
    public class ModelCategoryRadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var category = (ModelCategory) value;

            // If the name does not parse, target is left at default(ModelCategory).
            Enum.TryParse((string)parameter, out ModelCategory target);

            return category.Equals(target);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isChecked = (bool) value;

            Enum.TryParse((string)parameter, out ModelCategory category);

            // Unchecking returns Binding.DoNothing, so a button being cleared cannot overwrite the
            // category just written by the newly checked one.
            return isChecked == false ? Binding.DoNothing : category;
        }
    }
}
