/*
 * Downloads a list of URLs one after another into a folder and can extract each one as a zip
 * archive. It first sends a HEAD request for each URL and sums the sizes into a total. It then
 * streams each body to disk and raises DownloadProgress after every chunk. The per-URL received
 * counts and the running total are shared with SetDownloadProgress, which turns them into a
 * percentage. The first file that fails to download or extract ends the batch with false, and so
 * does cancellation.
 */
using TalreRia.Extentions;
using TalreRia.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalreRia.Managers
{
    /// <summary>
    /// file download implements
    /// </summary>
    public class FileDownloader : IFileDownloader
    {
        private bool _downloadAnyError;
        public event DownloadProgressHandler DownloadProgress;
        /// <summary>
        /// Holds the last progress text sent, rebuilt on each report.
        /// </summary>
        private string DownloadProgressStr = "";

        /// <summary>
        /// async download file from url
        /// </summary>
        /// <param name="dlUrls">url list</param>
        /// <param name="dlFolderPath">download folder path</param>
        /// <param name="cancellationToken">download process cancel on click</param>
        /// <param name="wantUnzip">if download file name with zip and want unzip it, wantUnzip = true; if don't want unzip, wantUnzip = false</param>
        /// <returns></returns>
        public async Task<bool> DownloadUrlsAsync(List<Uri> dlUrls, string dlFolderPath, CancellationToken cancellationToken, bool wantUnzip)
        {
            // Both arrays are indexed like dlUrls; the sum of receiveValue over totalBytes gives
            // the overall progress.
            long[] receiveValue = new long[dlUrls.Count];
            long[] fileSizeValue = new long[dlUrls.Count];
            long totalBytes = 0;
            // Becomes true only after every URL has downloaded and, if asked, been extracted;
            // every early return and caught exception returns false.
            bool complete = false;

            try
            {
                if (dlUrls.Count == 0)
                {
                    // Because totalBytes is 0 here, this reports 100% of 0 bytes, and an empty
                    // list counts as success.
                    SetDownloadProgress(receiveValue, totalBytes);
                    return true;
                }

                //cal total request file size
                for (int i = 0; i < dlUrls.Count; i++)
                {
                    Uri fileUrl = dlUrls[i];
                    // A size of -1 from a failed HEAD is kept out of totalBytes, and that file's
                    // bytes are added while they arrive instead.
                    var fileSize = await GetFileSizeAsync(fileUrl);
                    if (fileSize < 0)
                    {
                        LogTool.Log("get file size error");
                    }
                    else
                    {
                        totalBytes += fileSize;
                    }
                    fileSizeValue[i] = fileSize;
                }

                //download all urls file
                for (int i = 0; i < dlUrls.Count; i++)
                {
                    // This checks for cancellation only between files. A cancellation during a
                    // transfer is caught by the per-file catch below, which deletes the file and
                    // returns false without the "Canceled by user." log.
                    cancellationToken.ThrowIfCancellationRequested();
                    bool isComplete = false;
                    Uri fileUrl = dlUrls[i];
                    // The local name is the last segment of the URL text, so ".../drv/a.zip" is
                    // saved as dlFolderPath\a.zip, and File.Create overwrites any file already
                    // there.
                    string downloadPath = Path.Combine(dlFolderPath, Path.GetFileName(fileUrl.ToString()));

                    LogTool.Log(downloadPath + " start download");

                    try
                    {
                        // ResponseHeadersRead lets the body stream instead of being buffered, and
                        // EnsureSuccessStatusCode throws on a status outside 2xx, which sends
                        // control to the catch.
                        using (HttpClient client = new HttpClient())
                        using (HttpResponseMessage response = await client.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                        using (Stream source = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync(cancellationToken))
                        using (FileStream target = File.Create(downloadPath))
                        {
                            // The body is copied in chunks of 81,920 bytes, and progress is
                            // reported after each chunk.
                            byte[] buffer = new byte[81920];
                            int read;
                            while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                            {
                                await target.WriteAsync(buffer, 0, read, cancellationToken);
                                receiveValue[i] += read;
                                if (fileSizeValue[i] < 0)
                                {
                                    totalBytes += read; // a file of unknown size counts in the total as it arrives
                                }
                                SetDownloadProgress(receiveValue, totalBytes);
                            }
                        }

                        // This sets the count to the HEAD size, so a file of known size adds
                        // exactly what it added to totalBytes even if the body length differed.
                        if (fileSizeValue[i] >= 0)
                        {
                            receiveValue[i] = fileSizeValue[i];
                        }
                        SetDownloadProgress(receiveValue, totalBytes);
                        isComplete = true;
                        LogTool.Log(downloadPath + " download compelted");
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message);
                        File.Delete(downloadPath); // a download that does not complete leaves no partial file
                    }

                    try
                    {
                        if (isComplete)
                        {
                            if (wantUnzip)
                            {
                                // The archive is extracted into the download folder and then
                                // deleted. If extraction throws, for example because an extracted
                                // file already exists, the catch below returns false and the
                                // archive is left in place.
                                ZipFile.ExtractToDirectory(downloadPath, dlFolderPath);
                                File.Delete(downloadPath);
                                LogTool.Log(downloadPath + " delete");
                            }
                        }
                        else
                        {
                            LogTool.Log(downloadPath + " download fail");
                            // Later URLs are not attempted, and files already saved stay on disk.
                            return complete;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message);
                        return complete;
                    }
                }
                complete = true;
            }
            catch(OperationCanceledException)
            {
                LogTool.Log("Canceled by user.");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message);
            }

            return complete;
        }

        /// <summary>
        /// async get file size
        /// </summary>
        /// <param name="url">file url</param>
        /// <returns>file size success; -1 fail</returns>
        private async Task<long> GetFileSizeAsync(Uri url)
        {
            try
            {
                // The size comes from the Content-Length of a HEAD response; ContentLength is -1
                // when the header is absent, which the caller treats the same as a failure.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    return response.ContentLength;
                }
            }
            catch (Exception ex)
            {
                // A failure here goes to the console, not to LogTool.
                Console.WriteLine("錯誤: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// set download progress
        /// </summary>
        /// <param name="receivedBytes">each donwload value</param>
        /// <param name="totalBytes">total value</param>
        private void SetDownloadProgress(long[] receivedBytes, long totalBytes)
        {
            // totalBytes is 0 for an empty list, or when no size is known and nothing has arrived
            // yet; this branch reports 100% and avoids dividing by zero.
            if (totalBytes == 0)
            {
                DownloadProgressStr = "100%" + " (" + 0L.FormatFileSize() + " / " + 0L.FormatFileSize() + ")" + " downloaded";
                DownloadProgress?.Invoke(DownloadProgressStr, 100);
                return;
            }
            // Any other report needs a subscriber, a non-empty array and a positive total.
            if (DownloadProgress != null && receivedBytes != null && receivedBytes.Length > 0 && totalBytes > 0)
            {
                long totalReceivedBytes = 0;
                foreach (var value in receivedBytes)
                {
                    totalReceivedBytes += value;
                }
                // The division is done on integers before Round, so 2,500 of 4,000 bytes gives
                // 250,000 / 4,000 = 62, not 63.
                int progressPercentage = (int)Math.Round(Convert.ToDecimal(totalReceivedBytes * 100 / totalBytes));

                DownloadProgressStr = $"{progressPercentage}% ({totalReceivedBytes.FormatFileSize()} / {totalBytes.FormatFileSize()}) downloaded";
                DownloadProgress(DownloadProgressStr, progressPercentage);
            }
        }
    }
}
