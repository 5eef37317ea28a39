/*
 * Turns one DownloadDriverStatus into several UI values, such as title, image, and which content
 * panels are visible. The ConverterParameter chooses which of seven named outputs is returned, so
 * each XAML binding uses this converter with a different parameter.
 */
using BrameBex.Enumeration;
using System;
using System.Windows;
using System.Windows.Data;

namespace BrameBex.UI.Converters
{
    public class DownloadDriverStatusToUIConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter that is not a string makes this cast throw. A null parameter falls to
            // the default case and returns the title.
            string param = (string)parameter;
            // A null value throws on unboxing, so the bound status must always be set.
            DownloadDriverStatus status = (DownloadDriverStatus)value;
            string titleString = "";
            string imageSource = "";
            // These defaults apply to any status not matched below: empty title and image source,
            // with every element hidden.
            Visibility imageVisibility = Visibility.Hidden;
            Visibility animationVisibility = Visibility.Hidden;
            Visibility completedContentVisibility = Visibility.Hidden;
            Visibility failedContentVisibility = Visibility.Hidden;
            string failedContentText = "Failed to download file.";

            switch (status)
            {
                case DownloadDriverStatus.Downloading:
                    titleString = "Downloading";
                    // The image is hidden while work is in progress, so this source is not shown;
                    // only the animation is visible.
                    imageSource = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Hidden;
                    animationVisibility = Visibility.Visible;
                    break;

                case DownloadDriverStatus.GeneratingPackage:
                    titleString = "Generating";
                    imageSource = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Hidden;
                    animationVisibility = Visibility.Visible;
                    break;

                case DownloadDriverStatus.DownloadFailed:
                    titleString = "Failed";
                    imageSource = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Visible;
                    animationVisibility = Visibility.Hidden;
                    failedContentVisibility = Visibility.Visible;
                    break;

                case DownloadDriverStatus.GeneratingPackageFailed:
                    titleString = "Failed";
                    imageSource = "pack://application:,,,/UI/Assets/Error.png";
                    imageVisibility = Visibility.Visible;
                    animationVisibility = Visibility.Hidden;
                    failedContentVisibility = Visibility.Visible;
                    // This is the only case that changes the failed text; DownloadFailed keeps the
                    // default message set above.
                    failedContentText = "Failed to generate package..";
                    break;

                // This is the only case that shows the completed content and the Successful image.
                case DownloadDriverStatus.GeneratingPackageComplete:
                    titleString = "Completed";
                    imageSource = "pack://application:,,,/UI/Assets/Successful.png";
                    imageVisibility = Visibility.Visible;
                    animationVisibility = Visibility.Hidden;
                    completedContentVisibility = Visibility.Visible;

                    break;
            }

            // For example, DownloadFailed with "FailedContentVisibility" returns Visible, while
            // with "CompletedContentVisibility" it returns Hidden.
            switch(param)
            {
                case "TitleString":
                    return titleString;

                case "ImageSource":
                    return imageSource;

                case "ImageVisibility":
                    return imageVisibility;

                case "AnimationVisibility":
                    return animationVisibility;

                case "CompletedContentVisibility":
                    return completedContentVisibility;

                case "FailedContentVisibility":
                    return failedContentVisibility;

                case "FailedContentText":
                    return failedContentText;

                default:
                    return titleString;

            }
        }

        /// <summary>
        /// One-way only; a binding that writes back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }


}
