/*
 * Wraps a stream so that each Read throws a timeout WebException when the underlying read does not
 * finish within the given time. Read runs the real read on a thread-pool thread and waits on an
 * event. Errors on that thread go to the callback instead of the caller, except IOExceptions that
 * IOExceptionHelper.IsBlockOperation accepts.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using DalneLia.ExceptionHelper;

namespace DalneLia.Network {
    public class TimeEvaluatableStream {
        private readonly Stream _stream;
        private readonly Action<Exception> _errorCallback;
        private readonly int _timeoutMilliSec;

        public TimeEvaluatableStream(Stream src, int timeout, Action<Exception> errorCallback)
        {
            _errorCallback = errorCallback;
            _timeoutMilliSec = timeout;
            _stream = src;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            AutoResetEvent readDone = new AutoResetEvent(false);
            int read = 0;

            ThreadPool.QueueUserWorkItem(_ => {
                try {
                    read = _stream.Read(buffer, offset, count);
                    readDone.Set();
                }
                catch (IOException e) {
                    if (IOExceptionHelper.IsBlockOperation(e) == false) {
                        _errorCallback(e);
                    }
                }
                catch (Exception e) {
                    _errorCallback(e);
                }
            });
            // The event is set only after a successful read. A failed read therefore also ends in
            // the timeout exception, after the callback has run. A read of 0 at the end of the
            // stream is returned normally and ends the caller's copy loop.
            if (readDone.WaitOne(_timeoutMilliSec)) {
                readDone.Dispose();
                return read;
            }

            throw new WebException($"Disconnected. Waited {_timeoutMilliSec} miliseconds", WebExceptionStatus.Timeout);
        }

        public void Flush()
        {
            _stream.Flush();
        }

        public void Close()
        {
            _stream.Close();
        }
    }
}
