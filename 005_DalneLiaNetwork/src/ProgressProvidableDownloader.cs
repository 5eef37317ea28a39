/*
 * Downloads a file while reporting percentage, average speed, remaining time and remaining size,
 * with support for pause, resume, cancel and retries. DownloadInner calls TryDownloading, which
 * repeats DownloadOnce up to ten times, two seconds apart. DownloadOnce starts an asynchronous
 * response and blocks on _completedEvent until the callback, a stream read error or CancelDownload
 * sets it. The callback copies the body in 1024-byte chunks through a TimeEvaluatableStream and
 * checks the cancel and pause events between chunks. Errors come back through _downloadException,
 * and DownloadInner rethrows the last one after clearing the statistics.
 */
using NLog;

using System;
using System.IO;
using System.Net;
using System.Threading;

using Flurl;
using DalneLia.ExceptionHelper;
using System.IO.Abstractions;

namespace DalneLia.Network {
    public class ProgressProvidableDownloader : Downloader {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This is static, so every instance shares it. It sets the request timeout and also the
        /// limit on each chunk read.
        /// </summary>
        public static int TimeoutMillisecond {
            get;
            set;
        } = 5000;

        private int _percentage;
        private Exception _downloadException;
        private bool _isCancel;

        private readonly ManualResetEvent _completedEvent = new ManualResetEvent(false);
        /// <summary>
        /// When this event is signalled the download is paused. When it is reset, the download
        /// runs.
        /// </summary>
        private readonly ManualResetEvent _pauseEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _retryEvent = new ManualResetEvent(false);
        private DateTime _pauseStartTime = DateTime.MinValue;
        private DateTime _pauseEndTime = DateTime.MinValue;

        private DateTime? _downloadStartingTime;
        private double _totalPauseTimeInSecs;

        /// <summary>
        /// _currentTryCount returns to zero once a first chunk is read, so the limit counts failed
        /// attempts since data last flowed.
        /// </summary>
        private int _tryDownloadingMaxCount = 10;
        private int _currentTryCount = 0;

        public ProgressProvidableDownloader(IFileSystem fileSystem)
            : base(fileSystem)
        {
            // ServicePointManager.SecurityProtocol is a process-wide setting. Building any
            // instance changes the allowed protocols for every other request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public ProgressProvidableDownloader()
            : this(new FileSystem())
        {
        }

        public double DownloadAverageSpeed {
            get;
            private set;
        }
        public double EstimatedDownloadTimeRemaining {
            get;
            private set;
        }
        public double DownloadSizeRemaining {
            get;
            private set;
        }
        public bool IsPause {
            get {
                // WaitOne(0) only tests the state and never blocks.
                return _pauseEvent.WaitOne(0, false);
            }
        }
        public bool IsDownloading { get; private set; }

        public override void CancelDownload()
        {
            // Setting _completedEvent releases the wait in DownloadOnce and stops the copy loop at
            // its next chunk.
            _isCancel = true;
            _completedEvent.Set();
        }

        public override void Pause()
        {
            _pauseEvent.Set();
            _pauseStartTime = DateTime.Now;
        }

        public override void Resume()
        {
            _pauseEvent.Reset();
            _pauseEndTime = DateTime.Now;
            // The paused interval is added to the total so the speed figures leave out pause time.
            // A pause at 10 s and a resume at 13 s add 3.
            _totalPauseTimeInSecs += _pauseEndTime.Subtract(_pauseStartTime).TotalSeconds;
        }

        protected override void DownloadInner(Url url, string destFileName)
        {
            _isCancel = false;
            IsDownloading = true;
            // The start time survives retries and is cleared only by ResetDownloadingProgressData.
            if (_downloadStartingTime == null) {
                _downloadStartingTime = DateTime.Now;
            }

            try {
                // 第一次下載檔案有中斷則會重試直到超過retryMax為止
                TryDownloading(url, destFileName);
            }
            catch (Exception ex) {
                _logger.Error(ex, "Exceeded maximum retry times.");
            }

            // The statistics are reset before anything is rethrown, so the next download starts
            // from zero even after a failure.
            ResetDownloadingProgressData();

            if (_downloadException != null) {
                // This holds the error from the last attempt, including the tenth failed one.
                throw _downloadException;
            }

            // The flag is cleared before throwing so a later download is not seen as cancelled.
            if (_isCancel) {
                _isCancel = false;
                throw new OperationCanceledException("Cancel downloading.");
            }
        }

        private void TryDownloading(Url url, string destFileName)
        {
            while (true) {
                try {
                    _currentTryCount++;
                    DownloadOnce(url, destFileName);
                    break;
                }
                catch (Exception ex) {
                    _logger.Warn(ex, $"Download disconnected. Try {_currentTryCount} times.");
                    // After ten attempts the loop ends without rethrowing. The failure stays in
                    // _downloadException.
                    if (_currentTryCount >= _tryDownloadingMaxCount) {
                        // 下載失敗
                        break;
                    }
                    Thread.Sleep(2000);
                }
            }
        }

        private void DownloadOnce(Url url, string destFileName)
        {
            // Each attempt clears the event and the previous error, so leftover state from a
            // failed attempt cannot end this one early.
            _completedEvent.Reset();
            _downloadException = null;

            try {
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
                webrequest.Timeout = TimeoutMillisecond;
                // The callback runs on another thread while the calling thread waits below.
                webrequest.BeginGetResponse((x) => {
                    ResponeAsyncCallback(x, destFileName);
                }, webrequest);
            }
            catch (Exception ex) {
                // If the request cannot even start, the attempt completes at once with that error.
                DealWithCompleteAction(ex);
            }

            // This wait has no timeout. It ends only when the callback, a read error or
            // CancelDownload sets the event.
            _completedEvent.WaitOne();
            IsDownloading = false;

            if (_downloadException != null) {
                throw _downloadException;
            }
        }

        private void ResponeAsyncCallback(IAsyncResult asyncResult, string destFileName)
        {
            FileStream localFileStream = null;
            try {
                HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult)) {

                    long responseLength = response.ContentLength;
                    long totalDownBytes = 0;
                    byte[] buffer = new byte[1024];

                    localFileStream = File.Create(destFileName);
                    if (File.Exists(destFileName)) {
                        // File.Create has just created or truncated the file, so its length here
                        // is 0 and the byte count starts at zero.
                        long localFileLength = localFileStream.Length;
                        request.AddRange(localFileLength);
                        totalDownBytes = localFileLength;
                    }

                    bool isCompleted = false;

                    using (Stream remoteStream = response.GetResponseStream()) {

                        TimeEvaluatableStream timedStream = new TimeEvaluatableStream(remoteStream, TimeoutMillisecond, OnStreamExceptionRaised);
                        int downByteSize = timedStream.Read(buffer, 0, buffer.Length);
                        // A successful first read resets the count, so earlier failures no longer
                        // count toward the limit.
                        _currentTryCount = 0;
                        while (downByteSize > 0) {
                            _retryEvent.Set();
                            // If the event is set mid-transfer by a cancel or a read error, the
                            // loop stops and skips the final 100% report.
                            if (_completedEvent.WaitOne(0)) {
                                isCompleted = true;
                                break;
                            }

                            // While paused, continue re-runs the checks on the same chunk that is
                            // already read, so that chunk is written after resume and not lost.
                            if (_pauseEvent.WaitOne(0)) {
                                continue;
                            }

                            totalDownBytes += downByteSize;
                            localFileStream.Write(buffer, 0, downByteSize);
                            downByteSize = timedStream.Read(buffer, 0, buffer.Length);
                            UpdateProgress(totalDownBytes, responseLength);
                        }
                    }

                    if (isCompleted == false) {
                        // Passing the total as the received count makes the final report exactly
                        // 100.
                        UpdateProgress(responseLength, responseLength, true);
                    }
                }
            }
            catch (Exception ex) {
                // The error is kept here and handed to DealWithCompleteAction below, which wakes
                // the waiting thread.
                _downloadException = ex;
            }
            finally {
                CloseStream(localFileStream);
            }

            DealWithCompleteAction(_downloadException);
        }

        private void UpdateProgress(long received, long total, bool isFinished = false)
        {
            // ContentLength is -1 when the length is unknown, so progress is skipped until the
            // final call. That call computes -1 / -1 = 1, which reports 100.
            if (total < 0 && isFinished == false)
                return;
            DateTime curTime = DateTime.Now;
            double persentage = (double)received / total;
            // Values above 99% wait for the final call. For example, 995 of 1000 is 99.5 and is
            // skipped, while 990 of 1000 reports 99.
            if (persentage * 100 > 99 && isFinished == false)
                return; //下載完成前需有100%完成過的機制，故補下完成前一次100%的狀態
            // The cast truncates the percentage. For example, 456 of 1000 reports 45.
            NotifyProgress((int)(persentage * 100));

            double totalDownloadSeconds = curTime.Subtract(_downloadStartingTime.Value).TotalSeconds - _totalPauseTimeInSecs;
            DownloadAverageSpeed = received / totalDownloadSeconds;
            // total / speed gives the whole expected duration, minus the time already spent. With
            // 250 of 1000 bytes in 5 s, the speed is 50 B/s and the remaining time is 20 - 5 = 15
            // s.
            EstimatedDownloadTimeRemaining = total / DownloadAverageSpeed - totalDownloadSeconds;
            DownloadSizeRemaining = total - received;
        }

        private void OnStreamExceptionRaised(Exception exception)
        {
            DealWithCompleteAction(exception);
        }

        private void CloseStream(FileStream stream)
        {
            if (stream == null) {
                return;
            }
            stream?.Flush();
            stream?.Close();
            stream = null;
        }

        private void NotifyProgress(int newProgress)
        {
            // The event fires only when the integer percentage changes.
            if (_percentage != newProgress) {
                _percentage = newProgress;
                RaiseDownloadProgressChanged(_percentage);
            }
        }

        /// <summary>
        /// The error is stored before the event is set, so the waiting thread sees it when it
        /// wakes. The 500 ms sleep delays only the thread that reports completion.
        /// </summary>
        private void DealWithCompleteAction(Exception error = null)
        {
            _downloadException = error;
            _completedEvent.Set();
            Thread.Sleep(500);
        }

        private void ResetDownloadingProgressData()
        {
            // Reset record
            _percentage = 0;
            _downloadStartingTime = null;
            // -1 means there is no measurement yet.
            DownloadAverageSpeed = -1;
            EstimatedDownloadTimeRemaining = -1;
            _pauseStartTime = DateTime.MinValue;
            _pauseEndTime = DateTime.MinValue;
            _totalPauseTimeInSecs = 0;

            _currentTryCount = 0;
        }
    }
}
