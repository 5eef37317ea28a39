/*
 * Simulates a download for the IFileDownloader contract: the URLs, target folder and unzip flag
 * are ignored, and three fixed file sizes are "received" one after another in 5,000,000-byte steps
 * every 200 ms. Each step calls SetDownloadProgress, which totals the bytes so far and raises
 * DownloadProgress if a handler is subscribed. A cancel returns false, and finishing all three
 * files returns true.
 */
using TalreRia.Interfaces;
using TalreRia.Extentions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TalreRia.Managers
{
    public class FakeFileDownloader : IFileDownloader
    {
        public event DownloadProgressHandler DownloadProgress;

        private string DownloadProgressStr = "";
        private bool _downloadAnyError = false;

        public async Task<bool> DownloadUrlsAsync(List<Uri> dlUrls, string dlFolderPath, CancellationToken cancellationToken, bool wantUnzip)
        {
            // One counter per simulated file; files not yet started stay at 0, so the total covers
            // finished files plus the current one.
            long[] receiveValue = new long[3];
            long[] fileSizeValue =
            {
                120246648,
                3009538,
                120246648
            };
            WebClient client = new WebClient();
            // The total is 243,502,834 bytes, summed before any progress is reported so every
            // percentage uses the same denominator.
            long totalBytes = 0;

            try
            {
                for (int i = 0; i < fileSizeValue.Length; i++)
                {
                    totalBytes += fileSizeValue[i];
                }

                for (int i = 0; i <  fileSizeValue.Length; i++)
                {
                    receiveValue[i] = 0;

                    while(true)
                    {
                        // The token is checked only here, once per step, and Task.Delay is not
                        // given it, so a cancel takes effect within about 200 ms.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            throw new TaskCanceledException();
                        }

                        receiveValue[i] = receiveValue[i] + 5000000;

                        // The last step is clamped to the exact size: the first file reaches
                        // 125,000,000 on its 25th step, which is cut to 120,246,648.
                        if (receiveValue[i] >= fileSizeValue[i])
                        {
                            receiveValue[i] = fileSizeValue[i];
                            SetDownloadProgress(receiveValue, totalBytes);
                            break;
                        }
                        else
                        {
                            SetDownloadProgress(receiveValue, totalBytes);
                        }
                        await Task.Delay(200);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                LogTool.Log("Download canceled by user.", "DownloadUrlsAsync");
                return false;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "DownloadUrlsAsync");
                return false;
            }

            return true;
        }

        private void SetDownloadProgress(long[] receivedBytes, long totalBytes)
        {
            if (DownloadProgress != null && receivedBytes != null && receivedBytes.Length > 0 && totalBytes > 0)
            {
                long receiveTotalBytes = 0;
                foreach (long value in receivedBytes)
                {
                    receiveTotalBytes += value;
                }

                // Integer division happens before the rounding, so the percent is truncated:
                // 5,000,000 of 243,502,834 gives 2.
                long progressPercent = (long)(Math.Round((decimal)(receiveTotalBytes * 100 / totalBytes)));
                DownloadProgressStr = $"{progressPercent}% ({receiveTotalBytes.FormatFileSize()} / {totalBytes.FormatFileSize()}) downloaded";

                DownloadProgress($"{DownloadProgressStr}", (int)progressPercent);
            }
        }
    }
}
