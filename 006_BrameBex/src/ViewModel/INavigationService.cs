namespace BrameBex.ViewModel
{
    using BrameBex.Enumeration;
    using System;
    using System.Globalization;

    /// <summary>
    /// Service that can be used to navigate wizard page.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Event that raised when wizard switch the page.
        /// </summary>
        public event PageChangeHandler PageChange;

        /// <summary>
        /// Gets current wizard page type.
        /// </summary>
        public PageType CurrentPage { get; }

        /// <summary>
        /// Navigate to the given page Uri.
        /// </summary>
        /// <param name="navigateTargetUri">The page Uri need to switch.</param>
        /// <param name="cultureInfo">The culture info.</param>
        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo);

        /// <summary>
        /// Navigate to the given page Uri.
        /// </summary>
        /// <param name="navigateTargetUri">The page Uri need to switch.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <param name="parameter">Parameter.</param>
        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo, object parameter);
    }

    /// <summary>
    /// Page change handler.
    /// </summary>
    /// <param name="currentPage">The current page that wizard change to.</param>
    public delegate void PageChangeHandler(PageType currentPage);
}
