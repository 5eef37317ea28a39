/*
 * Downloads a URL into a local file with WebClient, first creating the destination's parent
 * directory through the injected IFileSystem. Pause, resume and cancel throw NotSupportedException
 * here. Subclasses override them and DownloadInner to add those features.
 */
using System;
using System.IO;
using System.Net;

using DalneLia.Net;

using Flurl;

using Newtonsoft.Json;
using System.IO.Abstractions;

namespace DalneLia.Network {
    public class Downloader : IDownloader {
        public event Action<int> DownloadProgressChanged;

        private readonly IFileSystem _fileSystem;

        public Downloader(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public Downloader()
            : this(new FileSystem())
        {

        }

        public void Download(Url url, string destFileName)
        {
            // The parent path is resolved with System.IO.Directory, but the existence check and
            // the creation go through _fileSystem.
            string dir = Directory.GetParent(destFileName).FullName;
            if (!_fileSystem.Directory.Exists(dir)) {
                _fileSystem.Directory.CreateDirectory(dir);
            }

            DownloadInner(url, destFileName);
        }

        /// <summary>
        /// The event is raised only when a handler is subscribed. With no handler, this does
        /// nothing.
        /// </summary>
        public void RaiseDownloadProgressChanged(int progress)
        {
            DownloadProgressChanged?.Invoke(progress);
        }

        public virtual void CancelDownload()
        {
            throw new NotSupportedException();
        }

        public virtual void Pause()
        {
            throw new NotSupportedException();
        }

        public virtual void Resume()
        {
            throw new NotSupportedException();
        }

        protected virtual void DownloadInner(Url url, string destFileName)
        {
            // Any existing file is deleted first, so DownloadFile writes a fresh copy.
            if (_fileSystem.File.Exists(destFileName)) {
                _fileSystem.File.Delete(destFileName);
            }

            using (WebClient wc = new WebClient()) {
                wc.DownloadFile(url, destFileName);                
            }
        }
    }
}
