using ValneTo.Enumeration;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


using TalreRia;




namespace ValneTo.ViewModel
{
    public class FrameNavigationService : ObservableObject, INavigationService
    {
        private PageType _currentPage;

        public event PageChangeHandler PageChange;

        public PageType CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                base.OnPropertyChanged(nameof(CurrentPage));

                if(this.PageChange != null)
                {
                    PageChange(_currentPage);
                }
            }
        }

        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo)
        {
            CurrentPage = PageUriToPageType(navigateTargetUri);
            NavigateTo(navigateTargetUri, cultureInfo, null);
        }

        public void NavigateTo(Uri navigateTargetUri, CultureInfo cultureInfo, object parameter)
        {
            Frame frame = (Application.Current.MainWindow as MainWindow).ContentFrame;

            if (navigateTargetUri == null)
            {
                navigateTargetUri = frame.CurrentSource;
            }

            ClearHistory(frame);

            frame.FlowDirection = cultureInfo.TwoLetterISOLanguageName.Equals("he", StringComparison.OrdinalIgnoreCase) ||
                                   cultureInfo.TwoLetterISOLanguageName.Equals("ar", StringComparison.OrdinalIgnoreCase)
                                       ? FlowDirection.RightToLeft
                                       : FlowDirection.LeftToRight;

            if (frame != null)
            {
                CurrentPage = PageUriToPageType(navigateTargetUri);
                frame.Navigate(navigateTargetUri, parameter);
            }
        }
        private void ClearHistory(Frame frame)
        {
            //If we can't go back or forward, there's no history to remove.
            if (!frame.CanGoBack && !frame.CanGoForward)
            {
                return;
            }

            JournalEntry entry;
            while ((entry = frame.RemoveBackEntry()) != null)
            {
                //We just want to remove them, so nothing needed here.
                ;
            }
        }

        private PageType PageUriToPageType(Uri uri)
        {
            PageType result;
            if(!Enum.TryParse(Path.GetFileNameWithoutExtension(uri.ToString().Split(@"/").Last()), out result))
            {
                LogTool.Log($"[{nameof(PageUriToPageType)} Failed to translate page Uri to PageType", nameof(PageUriToPageType));
            }

            return result;
        }
    }
}
