/*
 * A file downloader contract that reports integer progress through an event and can be paused,
 * resumed or cancelled.
 */
using System;

using Flurl;

namespace DalneLia.Network {
    public interface IDownloader {
        event Action<int> DownloadProgressChanged;

        void Download(Url url, string destFileName);
        void CancelDownload();
        void RaiseDownloadProgressChanged(int progress);

        void Pause();

        void Resume();
    }
}
