/*
 * Turns a GeneratingStatus into whichever UI value the binding's ConverterParameter asks for, so a
 * title, an image path, several visibilities and a failure text can all bind to one status
 * property. The status picks every value first, and then the parameter picks which one is
 * returned.
 */
using ValneTo.Enumeration;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValneTo.UI.Converters
{
    public class GeneratingStatusToUIConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string or null; null matches no case below and yields the
            // title string.
            string para = (string)parameter;
            // The value is unboxed to GeneratingStatus, so a bound value of any other type makes
            // this cast throw.
            GeneratingStatus generatingStatus = (GeneratingStatus)value;
            // A status not handled below keeps these defaults: an empty title and image path, with
            // every visibility Hidden.
            string returnString = "";
            string returnImage = "";
            Visibility imageVisibility = Visibility.Hidden;
            Visibility animationVisibility = Visibility.Hidden;
            Visibility completedContentVisibility = Visibility.Hidden;
            Visibility failedContentVisibility = Visibility.Hidden;

            string failStr = "Failed..";

            switch (generatingStatus)
            {
                case GeneratingStatus.Generating:
                    returnString = "Generating";
                    // While generating, the image stays hidden and the animation is what shows.
                    returnImage = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Hidden;
                    animationVisibility = Visibility.Visible;
                    break;
                case GeneratingStatus.GeneratingFailed:
                    returnString = "Failed";
                    returnImage = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Visible;
                    animationVisibility = Visibility.Hidden;
                    failedContentVisibility = Visibility.Visible;
                    failStr = "Failed..";
                    break;
                case GeneratingStatus.GeneratingComplete:
                    returnString = "Completed";
                    returnImage = "pack://application:,,,/UI/Assets/Successful.png";
                    imageVisibility = Visibility.Visible;
                    animationVisibility = Visibility.Hidden;
                    completedContentVisibility = Visibility.Visible;
                    break;
            }

            // For example, GeneratingComplete with "CompletedContentVisibility" returns Visible,
            // and with "FailedContentVisibility" it returns Hidden.
            switch (para)
            {
                case "TitleString":
                    return returnString;
                case "ImageSource":
                    return returnImage;
                case "ImageVisibility":
                    return imageVisibility;
                case "AnimationVisibility":
                    return animationVisibility;
                case "CompletedContentVisibility":
                    return completedContentVisibility;
                case "FailedContentVisibility":
                    return failedContentVisibility;
                case "FailedContentText":
                    return failStr;
                default:
                    return returnString;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
