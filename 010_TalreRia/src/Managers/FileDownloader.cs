using TalreRia.Extentions;
using TalreRia.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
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
            long[] receiveValue = new long[dlUrls.Count];
            long[] fileSizeValue = new long[dlUrls.Count];
            long totalBytes = 0;
            bool complete = false;

            try
            {
                if (dlUrls.Count == 0)
                {
                    SetDownloadProgress(receiveValue, totalBytes);
                    return true;
                }

                //cal total request file size
                for (int i = 0; i < dlUrls.Count; i++)
                {
                    Uri fileUrl = dlUrls[i];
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
                    WebClient client = new WebClient();
                    bool isComplete = false;
                    Uri fileUrl = dlUrls[i];
                    string downloadPath = Path.Combine(dlFolderPath, Path.GetFileName(fileUrl.ToString()));

                    client.DownloadProgressChanged += (s, e) =>
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            client.CancelAsync();
                            return; // the cancelled download ends as a failed one
                        }

                        receiveValue[i] = e.BytesReceived;
                        SetDownloadProgress(receiveValue, totalBytes);
                    };

                    client.DownloadFileCompleted += (s, e) =>
                    {
                        if (e.Error == null && !e.Cancelled)
                        {
                            receiveValue[i] = fileSizeValue[i];
                            SetDownloadProgress(receiveValue, totalBytes);
                            isComplete = true;
                            LogTool.Log(downloadPath + " download compelted");
                        }
                    };

                    LogTool.Log(downloadPath + " start download");

                    try
                    {
                        await client.DownloadFileTaskAsync(fileUrl, downloadPath);
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message);
                    }

                    try
                    {
                        if (isComplete)
                        {
                            if (wantUnzip)
                            {
                                ZipFile.ExtractToDirectory(downloadPath, dlFolderPath);
                                File.Delete(downloadPath);
                                LogTool.Log(downloadPath + " delete");
                            }
                        }
                        else
                        {
                            LogTool.Log(downloadPath + " download fail");
                            return complete;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message);
                    }
                }
                complete = true;
            }
            catch(TaskCanceledException)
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
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    return response.ContentLength;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("錯誤: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// set download progress
        /// </summary>
        /// <param name="setValue">each donwload value</param>
        /// <param name="totalBytes">total value</param>
        private void SetDownloadProgress(long[] setValue, long totalBytes)
        {
            if (totalBytes == 0)
            {
                DownloadProgressStr = "100%" + " (" + 0L.FormatFileSize() + " / " + 0L.FormatFileSize() + ")" + " downloaded";
                DownloadProgress?.Invoke(DownloadProgressStr, 100);
                return;
            }
            if (DownloadProgress != null && setValue != null && setValue.Length > 0 && totalBytes > 0)
            {
                long totalReceivedBytes = 0;
                foreach (var value in setValue)
                {
                    totalReceivedBytes += value;
                }
                int progressPercentage = (int)Math.Round(Convert.ToDecimal(totalReceivedBytes * 100 / totalBytes));

                DownloadProgressStr = $"{progressPercentage}% ({totalReceivedBytes.FormatFileSize()} / {totalBytes.FormatFileSize()}) downloaded";
                DownloadProgress(DownloadProgressStr, progressPercentage);
            }
        }
    }
}
