using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalreRia.Interfaces
{
    /// <summary>
    /// DownloadProgressChange delegate
    /// </summary>
    /// <param name="progressStr">xx% (x MB / x MB) downloaded</param>
    /// <param name="progressValue">value: 0-100</param>
    public delegate void DownloadProgressHandler(string progressStr, int progressValue);

    /// <summary>
    /// IFileDownloader interfaces
    /// </summary>
    public interface IFileDownloader
    {
        event DownloadProgressHandler DownloadProgress;
        Task<bool> DownloadUrlsAsync(List<Uri> dlUrls, string dlFolderPath, CancellationToken cancellationToken, bool wantUnzip);
    }
}
