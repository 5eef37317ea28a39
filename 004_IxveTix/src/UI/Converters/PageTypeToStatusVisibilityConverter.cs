/*
 * Decides whether a step in a progress indicator shows its normal marker or its checked marker by
 * comparing the current page with the page named in the parameter.
 */
using IxveTix.Enumeration;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxveTix.UI.Converters
{
    public class PageTypeToStatusVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var returnUIString = (string)parameter;
            var pageType = (PageType)value;

            // Both package pages count as the same step.
            if (pageType == PageType.GenerateSoftwarePackagePage)
                pageType = PageType.GeneratePackagePage;

            var returnPageTypeString = "";
            var returnVisibilityString = "";

            var returnVisibility = Visibility.Visible;
            var checkedVisibility = Visibility.Collapsed;            

            if (string.IsNullOrEmpty(returnUIString) == false)
            {
                // The parameter has the form "PageName|Part". A non-empty parameter without '|'
                // makes the index below throw.
                var splitParameter = returnUIString.Split('|');
                returnPageTypeString = splitParameter[0];
                returnVisibilityString = splitParameter[1];
            }

            
            Enum.TryParse(returnPageTypeString, out PageType targetPageType);
            // Relies on the PageType values following page order, so any page after the target
            // marks the target done. Example: "GeneratePackagePage|Checked" on a later page
            // returns Visible, and on the same page returns Collapsed.
            if (pageType > targetPageType)
            {
                returnVisibility = Visibility.Collapsed;
                checkedVisibility = Visibility.Visible;
            }

            // Any part other than "Checked" gets the opposite visibility.
            return returnVisibilityString == "Checked" ? checkedVisibility : returnVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
