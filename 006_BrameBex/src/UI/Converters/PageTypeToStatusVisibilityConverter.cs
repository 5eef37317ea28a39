using BrameBex.Enumeration;
using System;
using System.Windows;
using System.Windows.Data;

namespace BrameBex.UI.Converters
{
    public class PageTypeToStatusVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = (string)parameter;
            PageType pageValue = (PageType)value;

            string paramString = "";
            string visibilityList = "";
            Visibility itemNotChecked = Visibility.Visible;
            Visibility itemChecked = Visibility.Hidden;

            if (!String.IsNullOrEmpty(param))
            {
                string[] paramArray = param.Split('|');
                paramString = paramArray[0];
                visibilityList = paramArray[1];
            }

            PageType targetPage;
            Enum.TryParse(paramString, out targetPage);

            if (pageValue > targetPage)
            {
                itemNotChecked = Visibility.Hidden;
                itemChecked = Visibility.Visible;
            }

            return visibilityList == "Checked" ? itemChecked : itemNotChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }


}
