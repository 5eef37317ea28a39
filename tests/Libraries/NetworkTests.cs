using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DalneLia.Network;
using Xunit;

namespace Security.Tests.Libraries
{
    public class NetworkTests
    {
        private static readonly byte[] _content = Enumerable.Range(0, 50000).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void ClientGet_SendsTheJwtTokenToTheCombinedUrlAndReturnsTheBody()
        {
            var seen = new List<string>();
            using (var server = new LocalHttpServer(c =>
                   {
                       seen.Add(c.Request.Headers["Authorization"] + " " + c.Request.Url.PathAndQuery);
                       Reply(c, "[\"X1\"]");
                   }))
            {
                var client = new Client();

                Assert.Equal("[\"X1\"]", client.Get(server.Url + "ccdr/sccm/", "?os=win 11&x=1", "TOK"));
                Assert.Equal("[\"X1\"]", client.Get(server.Url + "ccdr", "uid/5", "TOK", "Bearer"));
                Assert.Equal(new[] { "JWT TOK /ccdr/sccm/?os=win%2011&x=1", "Bearer TOK /ccdr/uid/5" }, seen);
                Assert.Throws<WebException>(() => client.Get(server.Url, "", ""));
                Assert.Equal(2, seen.Count);
            }
        }

        [Fact]
        public void ClientPost_SendsJsonWithTheOptionalHeadersAndReturnsTheBody()
        {
            var seen = new List<string>();
            using (var server = new LocalHttpServer(c =>
                   {
                       using (var reader = new StreamReader(c.Request.InputStream))
                       {
                           seen.Add($"{c.Request.ContentType}|{c.Request.Headers["Authorization"]}|{c.Request.UserAgent}|{reader.ReadToEnd()}");
                       }
                       Reply(c, "{\"token\":\"T\"}");
                   }))
            {
                var client = new Client();

                Assert.Equal("{\"token\":\"T\"}", client.Post(server.Url + "app/token/", new { username = "u", password = "p" }));
                client.Post(server.Url, new { n = 1 }, "TOK", "Agent/1.0", s => s.ToUpperInvariant());

                Assert.Equal(new[]
                {
                    "application/json|||{\"username\":\"u\",\"password\":\"p\"}",
                    "application/json|JWT TOK|Agent/1.0|{\"N\":1}"
                }, seen);
            }
        }

        [Fact]
        public void ReachabilityCheck_IsTrueOnlyForAnAnsweringHttpServer()
        {
            using (var server = new LocalHttpServer(c => Reply(c, "")))
            {
                Assert.True(NetworkHelper.CaHttpOrHttpsBeConnected(server.Url));
                Assert.False(NetworkHelper.CaHttpOrHttpsBeConnected(server.Url.Replace("http:", "ftp:")));
                Assert.False(NetworkHelper.CaHttpOrHttpsBeConnected("not a url"));
            }
            Assert.False(NetworkHelper.CaHttpOrHttpsBeConnected($"http://127.0.0.1:{LocalHttpServer.FreePort()}/"));
        }

        [Fact]
        public void Downloader_CreatesTheFolderAndSavesTheFile()
        {
            var dest = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sub", "file.bin");
            using (var server = new LocalHttpServer(c => Reply(c, _content)))
            {
                new Downloader().Download(server.Url + "file.bin", dest);
            }

            Assert.Equal(_content, File.ReadAllBytes(dest));
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(dest)), true);
        }

        [Fact]
        public void ProgressDownloader_ReplacesAnExistingFileAndReportsProgressTo100()
        {
            var dest = Path.GetTempFileName();
            File.WriteAllBytes(dest, new byte[80000]);
            var downloader = new ProgressProvidableDownloader();
            var progress = new List<int>();
            downloader.DownloadProgressChanged += progress.Add;
            using (var server = new LocalHttpServer(c => Reply(c, _content)))
            {
                downloader.Download(server.Url, dest);
            }

            Assert.Equal(_content, File.ReadAllBytes(dest));
            Assert.Equal(100, progress.Last());
            Assert.True(progress.Count > 10);
            Assert.Equal(progress.OrderBy(p => p), progress);
            File.Delete(dest);
        }

        [Fact]
        public async Task ProgressDownloader_PausesAndResumes()
        {
            var dest = Path.GetTempFileName();
            var downloader = new ProgressProvidableDownloader();
            var progress = new List<int>();
            using (var paused = new ManualResetEventSlim())
            using (var server = new LocalHttpServer(c => Reply(c, _content)))
            {
                downloader.DownloadProgressChanged += p =>
                {
                    lock (progress) progress.Add(p);
                    if (!paused.IsSet)
                    {
                        downloader.Pause();
                        paused.Set();
                    }
                };
                var download = Task.Run(() => downloader.Download(server.Url, dest));

                Assert.True(paused.Wait(TimeSpan.FromSeconds(10)));
                Thread.Sleep(300);
                Assert.True(downloader.IsPause);
                lock (progress) Assert.Single(progress);

                downloader.Resume();
                await download.WaitAsync(TimeSpan.FromSeconds(20));
            }

            Assert.Equal(_content, File.ReadAllBytes(dest));
            Assert.Equal(100, progress.Last());
            File.Delete(dest);
        }

        [Fact]
        public void ProgressDownloader_CancelThrowsOperationCanceled()
        {
            var dest = Path.GetTempFileName();
            var downloader = new ProgressProvidableDownloader();
            downloader.DownloadProgressChanged += p => downloader.CancelDownload();
            using (var server = new LocalHttpServer(c => Reply(c, _content)))
            {
                Assert.Throws<OperationCanceledException>(() => downloader.Download(server.Url, dest));
            }

            Assert.True(new FileInfo(dest).Length < _content.Length);
            File.Delete(dest);
        }

        [Fact]
        public void ProgressDownloader_RetriesAfterAFailedRequest()
        {
            var dest = Path.GetTempFileName();
            var requests = 0;
            using (var server = new LocalHttpServer(c =>
                   {
                       if (Interlocked.Increment(ref requests) == 1)
                       {
                           c.Response.StatusCode = 500;
                           return;
                       }
                       Reply(c, _content);
                   }))
            {
                new ProgressProvidableDownloader().Download(server.Url, dest);
            }

            Assert.Equal(2, requests);
            Assert.Equal(_content, File.ReadAllBytes(dest));
            File.Delete(dest);
        }

        private static void Reply(HttpListenerContext context, string body)
        {
            Reply(context, System.Text.Encoding.UTF8.GetBytes(body));
        }

        private static void Reply(HttpListenerContext context, byte[] body)
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }

    /// <summary>An HTTP server on 127.0.0.1 and a free port; each request is handled on its own task.</summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalHttpServer(Action<HttpListenerContext> handle)
        {
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    _ = Task.Run(() =>
                    {
                        try
                        {
                            handle(context);
                        }
                        finally
                        {
                            context.Response.Close();
                        }
                    });
                }
            });
        }

        public string Url { get; }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
