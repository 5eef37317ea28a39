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
            ModelCategory eCatagory = (ModelCategory)value;
            ModelCategory desc;

            Enum.TryParse((string)parameter, out desc);
            return eCatagory.Equals(desc);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool value2 = (bool)value;
            ModelCategory desc;

            Enum.TryParse((string)parameter, out desc);
            if (value2.Equals(false))
            {
                return Binding.DoNothing;
            }
            return desc;
        }

    }

    
}
