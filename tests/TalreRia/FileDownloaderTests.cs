using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TalreRia.Enums;
using TalreRia.Managers;
using Xunit;

namespace Security.Tests.TalreRia
{
    // FileDownloader over the catalog stand-in's download links, called as the programs call it
    // (inside Task.Run), and FakeFileDownloader's simulated progress.
    [Collection("TalreRia")]
    public class FileDownloaderTests
    {
        private static List<Uri> DriverLinks()
        {
            return TalreRiaTestEnvironment.CatalogClient().GetDriverDetailResponses(SupportedOS.Windows_11, "NB 1400",
                new List<DriverCategory> { DriverCategory.Audio, DriverCategory.Bluetooth }).Select(d => new Uri(d.Link)).ToList();
        }

        private static Uri BiosLink()
        {
            return new Uri(TalreRiaTestEnvironment.CatalogClient().GetBiosUpdateDetailResponses("NB 1400").Link);
        }

        [Fact]
        public async Task DownloadUrlsAsync_DownloadsAndUnzipsTheDrivers_ReportingProgressTo100()
        {
            string folder = TalreRiaTestEnvironment.NewFolder();
            List<int> progress = new List<int>();
            string last = "";
            FileDownloader downloader = new FileDownloader();
            downloader.DownloadProgress += (text, value) => { progress.Add(value); last = text; };

            bool done = await Task.Run(() => downloader.DownloadUrlsAsync(DriverLinks(), folder, CancellationToken.None, true));

            Assert.True(done);
            string audio = Path.Combine(folder, "MEDIA", "Sound Co", "NB1400_Audio", "NB1400_Audio_602.inf");
            Assert.Contains("DriverVer=6.0.2", File.ReadAllText(audio));
            Assert.True(File.Exists(Path.Combine(folder, "BLUETOOTH", "Radio Co", "NB1400_Bluetooth", "NB1400_Bluetooth_2210.inf")));
            Assert.Equal(100, progress.Last());
            Assert.StartsWith("100% (", last);
        }

        [Fact]
        public async Task DownloadUrlsAsync_KeepsTheBiosFileWhenNoUnzipIsAsked()
        {
            string folder = TalreRiaTestEnvironment.NewFolder();

            Assert.True(await Task.Run(() => new FileDownloader().DownloadUrlsAsync(new List<Uri> { BiosLink() }, folder, CancellationToken.None, false)));
            Assert.Equal(4194304, new FileInfo(Path.Combine(folder, "NB1400_311.bin")).Length);
        }

        [Fact]
        public async Task DownloadUrlsAsync_FailsWhenTheFileDoesNotUnzip()
        {
            Assert.False(await Task.Run(() => new FileDownloader().DownloadUrlsAsync(new List<Uri> { BiosLink() }, TalreRiaTestEnvironment.NewFolder(), CancellationToken.None, true)));
        }

        [Fact]
        public async Task DownloadUrlsAsync_FailsOnAMissingFile()
        {
            List<Uri> links = DriverLinks();
            links.Insert(0, new Uri(TalreRiaTestEnvironment.Catalog.BaseUrl + "files/drivers/12/missing.zip"));

            Assert.False(await Task.Run(() => new FileDownloader().DownloadUrlsAsync(links, TalreRiaTestEnvironment.NewFolder(), CancellationToken.None, true)));
        }

        [Fact]
        public async Task DownloadUrlsAsync_CancelledWhileTransferring_EndsAtOnceWithFalseAndNoFile()
        {
            // A 40 MB file served at 1 MB a second: cancelled after its first bytes arrive.
            const int size = 40 << 20;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context = await server.GetContextAsync();
                    context.Response.ContentLength64 = size;
                    for (int sent = 0; context.Request.HttpMethod == "GET" && sent < size; sent += 1 << 20)
                    {
                        try
                        {
                            await context.Response.OutputStream.WriteAsync(new byte[1 << 20]);
                            await Task.Delay(1000);
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    context.Response.Abort();
                }
            });
            string folder = TalreRiaTestEnvironment.NewFolder();
            CancellationTokenSource cancel = new CancellationTokenSource();
            FileDownloader downloader = new FileDownloader();
            downloader.DownloadProgress += (text, value) => cancel.Cancel();

            Task<bool> download = Task.Run(() => downloader.DownloadUrlsAsync(new List<Uri> { new Uri(url + "bios.bin") }, folder, cancel.Token, false));
            Task first = await Task.WhenAny(download, Task.Delay(TimeSpan.FromSeconds(10)));
            server.Close();

            Assert.Same(download, first);
            Assert.False(await download);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public async Task FakeFileDownloader_SimulatesRisingProgressUntilCancelled()
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            List<int> progress = new List<int>();
            FakeFileDownloader downloader = new FakeFileDownloader();
            downloader.DownloadProgress += (text, value) =>
            {
                progress.Add(value);
                if (value >= 8)
                {
                    cancel.Cancel();
                }
            };

            Assert.False(await downloader.DownloadUrlsAsync(new List<Uri>(), "", cancel.Token, false));
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.True(progress.Count >= 4);
        }
    }
}
