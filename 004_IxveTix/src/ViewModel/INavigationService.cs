/*
 * Declares page navigation keyed by PageType: a current-page property, an event that passes the
 * page, and NavigateTo overloads that take a target Uri and a culture, with or without an extra
 * parameter.
 */
using IxveTix.Enumeration;
using System;

namespace IxveTix.ViewModel
{
    public delegate void PageChangeHandler(PageType currentPage);
    public interface INavigationService
    {
        event PageChangeHandler PageChange;
        PageType CurrentPage { get; }
        string NumUploadPage { get; }
        string NumInformationConfirmPage { get; }
        string NumDownloadPage { get; }

        bool IsSoftwarePackage { get; }
        void NavigateTo(Uri navigateTargetUri, System.Globalization.CultureInfo cultureInfo);
        /// <summary>
        /// Same as the overload above, plus an arbitrary object handed along with the navigation.
        /// </summary>
        void NavigateTo(Uri navigateTargetUri, System.Globalization.CultureInfo cultureInfo, object parameter);
    }
}
