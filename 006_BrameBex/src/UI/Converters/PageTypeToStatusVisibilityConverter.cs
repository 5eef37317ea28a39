/*
 * Shows a checked or unchecked marker for a page step. The parameter has the form "PageName|Kind"
 * and must contain a '|'. When the current page's enum value is greater than the named page's,
 * "Checked" returns Visible and any other kind returns Hidden; otherwise the reverse. An empty
 * parameter compares against the enum's zero value and returns the not-checked visibility.
 */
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

            string pageName = "";
            string itemKind = "";
            Visibility itemNotChecked = Visibility.Visible;
            Visibility itemChecked = Visibility.Hidden;

            if (!String.IsNullOrEmpty(param))
            {
                string[] paramArray = param.Split('|');
                pageName = paramArray[0];
                itemKind = paramArray[1];
            }

            PageType targetPage;
            Enum.TryParse(pageName, out targetPage);

            if (pageValue > targetPage)
            {
                itemNotChecked = Visibility.Hidden;
                itemChecked = Visibility.Visible;
            }

            return itemKind == "Checked" ? itemChecked : itemNotChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }


}
