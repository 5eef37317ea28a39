/*
 * Declares navigation to a URI with a culture and an optional parameter, a CurrentPage property,
 * and a PageChange event whose handlers receive a PageType.
 */
using System;
using ValneTo.Enumeration;

namespace ValneTo.ViewModel
{
	public delegate void PageChangeHandler(PageType currentPage);
	
    public interface INavigationService
    {
        event PageChangeHandler PageChange;

        /// <summary>
        /// Determines the current page.
        /// </summary>
        PageType CurrentPage { get; }

        /// <summary>
        /// Invoke target pageUri.  
        /// </summary>
        void NavigateTo(Uri navigateTargetUri , System.Globalization.CultureInfo cultureInfo);

        /// <summary>
        /// Has the same target and culture as the two-argument overload, plus one untyped
        /// parameter.
        /// </summary>
        void NavigateTo(Uri navigateTargetUri, System.Globalization.CultureInfo cultureInfo , object parameter);
    }
}
