/*
 * Shows either an arrow or a checkmark for a step by comparing the current PageType with the step
 * named in the converter parameter.
 */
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

            string stepPageTypeName = "";
            string markKind = "";

            Visibility arrowVisibility = Visibility.Visible;
            Visibility checkedVisibility = Visibility.Hidden;

            if (!string.IsNullOrEmpty(para))
            {
                // The parameter has the form "StepName|Kind".
                string[] parameterParts = para.Split('|');
                stepPageTypeName = parameterParts[0];
                markKind = parameterParts[1];
            }

            PageType stepPageType;
            // If the name does not parse, stepPageType stays default(PageType), and the comparison
            // below uses that value.
            Enum.TryParse(stepPageTypeName, out stepPageType);

            // The comparison follows the enum's numeric order: the checkmark shows only once the
            // current page comes after the step, and on the step itself the arrow still shows.
            if (pageType > stepPageType)
            {
                arrowVisibility = Visibility.Hidden;
                checkedVisibility = Visibility.Visible;
            }

            // Any kind other than "Checked", including an empty one, gets the arrow visibility.
            if (markKind == "Checked")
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
