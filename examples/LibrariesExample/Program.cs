using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using abscs;
using DalneLia.Logging;
using DalneLia.Network;
using DalneLia.Security.Cryptography;
using NLog;

namespace LibrariesExample
{
    /// <summary>Calls one job of each library and prints what came back.</summary>
    public static class Program
    {
        public static void Main()
        {
            Run("abscs: BIOS admin password status", () =>
            {
                var abs = new ABSCSWrapper();
                var status = -1;
                return $"return {abs.GetBiosAdminPasswordStatus(ref status)}, status {status}";
            });
            Run("DalneLia.Infrastructure: model name", () => new DalneLia.Infrastructure.Infrastructure().GetDevicePrimaryModelName());
            Run("DalneLia: SHA-256 of \"Security\"", () => new StringSHA256HComputer().ComputeHash("Security"));
            Run("DalneLia.Network: GET with a token", GetFromLocalServer);
            Run("DalneLia.Logging: text log", () =>
            {
                var path = Path.Combine(Path.GetTempPath(), "LibrariesExample.log");
                File.Delete(path);
                CCEtwLoggingHelper.SetupLoggingTxtConfigurationCustomizeLevel(filePath: path);
                LogManager.GetCurrentClassLogger().Info("hello");
                LogManager.Configuration = null;
                return File.ReadAllText(path).Trim();
            });
        }

        private static void Run(string job, Func<string> call)
        {
            try
            {
                Console.WriteLine($"{job}: {call()}");
            }
            catch (Exception ex)
            {
                var where = OperatingSystem.IsWindows() ? "failed" : "Windows only";
                Console.WriteLine($"{job}: {where} ({ex.GetType().Name}: {ex.Message.Split('\n')[0].Trim()})");
            }
        }

        /// <summary>Starts a one-request server on 127.0.0.1 that answers with what it was sent.</summary>
        private static string GetFromLocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/api/";
            probe.Stop();

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                listener.BeginGetContext(result =>
                {
                    var context = listener.EndGetContext(result);
                    var body = Encoding.UTF8.GetBytes($"{{\"path\":\"{context.Request.Url.PathAndQuery}\",\"authorization\":\"{context.Request.Headers["Authorization"]}\"}}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);

                return new Client().Get(url, "models?os=win11", "TOKEN");
            }
        }
    }
}
