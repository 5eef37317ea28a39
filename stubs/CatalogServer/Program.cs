// Starts the web catalog stand-in (see CatalogServer.cs): dotnet run --project stubs/CatalogServer -- <port>
using System;
using System.Threading;

namespace CatalogStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CatalogServer server = new CatalogServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
            server.Start();
            Console.WriteLine($"Catalog stand-in at {server.BaseUrl} (Ctrl+C stops it).");
            Console.WriteLine($"Point the programs at it with: TALRERIA_CATALOG_URL={server.BaseUrl}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
