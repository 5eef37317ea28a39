/*
 * Maps a DownloadDriverStatus to one display value for a status panel, chosen by the converter
 * parameter. Convert first fills every value for the current status and then returns the one the
 * parameter names.
 */
using IxveTix.Enumeration;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxveTix.UI.Converters
{
    public class DownloadDriverStatusToUIConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter names the value to return. A null or unknown name falls back to the
            // title.
            var returnUIString = (string)parameter;
            // The defaults apply to any status without a case: empty title and image, everything
            // collapsed, and the download-failure text.
            var returnTitleString = "";
            var returnImageString = "";
            var returnImageVisibility = Visibility.Collapsed;
            var returnAnimationVisibility = Visibility.Collapsed;
            var returnCompletedContentVisibility = Visibility.Collapsed;
            var returnFailedContentVisibility = Visibility.Collapsed;
            var failedContentText = "Failed to download file.";

            // A null value makes this cast throw.
            var currentStatus = (DownloadDriverStatus)value;

            switch (currentStatus)
            {
                case DownloadDriverStatus.Downloading:
                    returnTitleString = "Downloading";
                    // The busy states still set the error image path but keep the image collapsed
                    // and show the animation instead.
                    returnImageString = "pack://application:,,,/UI/Assets/Error.png";
                    returnImageVisibility = Visibility.Collapsed;
                    returnAnimationVisibility = Visibility.Visible;
                    break;
                case DownloadDriverStatus.GeneratingPackage:
                    returnTitleString = "Generating";
                    returnImageString = "pack://application:,,,/UI/Assets/Error.png";
                    returnImageVisibility = Visibility.Collapsed;
                    returnAnimationVisibility = Visibility.Visible;
                    break;
                case DownloadDriverStatus.DownloadFailed:
                    returnTitleString = "Failed";
                    returnImageString = "pack://application:,,,/UI/Assets/Error.png";
                    returnImageVisibility = Visibility.Visible;
                    returnAnimationVisibility = Visibility.Collapsed;
                    returnFailedContentVisibility = Visibility.Visible;
                    break;
                case DownloadDriverStatus.GeneratingPackageFailed:
                    returnTitleString = "Failed";
                    returnImageString = "pack://application:,,,/UI/Assets/Error.png";
                    returnImageVisibility = Visibility.Visible;
                    returnAnimationVisibility = Visibility.Collapsed;
                    returnFailedContentVisibility = Visibility.Visible;
                    // The three failure states differ only in this text; DownloadFailed keeps the
                    // default message.
                    failedContentText = "Failed to generate package..";
                    break;
                case DownloadDriverStatus.GeneratingNothing:
                    returnTitleString = "Failed";
                    returnImageString = "pack://application:,,,/UI/Assets/Error.png";
                    returnImageVisibility = Visibility.Visible;
                    returnAnimationVisibility = Visibility.Collapsed;
                    returnFailedContentVisibility = Visibility.Visible;
                    failedContentText = "No drivers included..";
                    break;
                case DownloadDriverStatus.GeneratingPackageComplete:
                    returnTitleString = "Completed";
                    // Only the completed state uses the success image and shows the completed
                    // content.
                    returnImageString = "pack://application:,,,/UI/Assets/Successful.png";
                    returnImageVisibility = Visibility.Visible;
                    returnAnimationVisibility = Visibility.Collapsed;
                    returnCompletedContentVisibility = Visibility.Visible;
                    break;

            }

            // Example: GeneratingNothing with parameter "FailedContentText" returns "No drivers
            // included..". With "ImageSource" it returns the Error.png pack URI as a string, not
            // an image object.
            switch (returnUIString)
            {
                case "TitleString":
                    return returnTitleString;
                case "ImageSource":
                    return returnImageString;
                case "ImageVisibility":
                    return returnImageVisibility;
                case "AnimationVisibility":
                    return returnAnimationVisibility;
                case "CompletedContentVisibility":
                    return returnCompletedContentVisibility;
                case "FailedContentVisibility":
                    return returnFailedContentVisibility;
                case "FailedContentText":
                    return failedContentText;
            }

            return returnTitleString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a binding that writes back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
