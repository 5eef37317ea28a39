/*
 * Contract for page navigation: NavigateTo loads a page by URI under a given culture, optionally
 * passing a parameter. CurrentPage and the PageChange event report pages as PageType values.
 */
using System;
using System.Globalization;
using MelnoLio.Enumeration;

namespace MelnoLio.ViewModel
{
    public delegate void PageChangeHandler(PageType currentPage);
    public interface INavigationService
    {
        event PageChangeHandler PageChange;
        PageType CurrentPage { get; } 
        void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo);
        void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo, object parameter);
    }
}
