using ValneTo.Enumeration;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValneTo.UI.Converters
{
    public class PageTypeToStatusVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string para = (string)parameter;
            PageType pageType = (PageType)value;
            string pageTypeName = ((PageType)value).ToString();

            string returnPageTypeName = "";
            string returnPageTypeKind = "";

            Visibility arrowVisibility = Visibility.Visible;
            Visibility checkedVisibility = Visibility.Hidden;

            if (!string.IsNullOrEmpty(para))
            {
                string[] returnArrayString = para.Split('|');
                returnPageTypeName = returnArrayString[0];
                returnPageTypeKind = returnArrayString[1];
            }

            PageType returnPageType;
            Enum.TryParse(returnPageTypeName, out returnPageType);

            if (pageType > returnPageType)
            {
                arrowVisibility = Visibility.Hidden;
                checkedVisibility = Visibility.Visible;
            }

            if (returnPageTypeKind == "Checked")
                return checkedVisibility;
            else
                return arrowVisibility;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
