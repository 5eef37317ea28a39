// Stand-in for the vendor's web catalog that TalreRia's CCWebApiManager calls: a small web server
// on 127.0.0.1 that answers every catalog call from the data in catalog.json (models, OS support,
// latest drivers, driver details, latest BIOS, models with BIOS settings and their settings),
// hands out the tokens the calls must carry as "Authorization: JWT <token>", and serves the
// download links it gives out: driver zips holding an .inf built from the driver entry and the
// install script that the entry's install_command names, and BIOS files.
// Start it with: dotnet run --project stubs/CatalogServer -- <port>
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace CatalogStandIn
{
    public class CatalogServer
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly HttpListener _listener = new HttpListener();
        private readonly Catalog _catalog;

        public string BaseUrl { get; }

        /// <param name="port">port on 127.0.0.1; 0 takes a free one</param>
        public CatalogServer(int port = 0)
        {
            string catalogFile = Path.Combine(Path.GetDirectoryName(typeof(CatalogServer).Assembly.Location), "catalog.json");
            _catalog = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(catalogFile), _json);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            byte[] body;
            try
            {
                string[] parts = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                string path = string.Join("/", parts);
                if (request.HttpMethod == "POST" && (path == "ccdr/token" || path == "app/token"))
                {
                    body = Token(request, parts[0]);
                }
                else if (parts[0] == "files")
                {
                    body = Download(parts);
                }
                else if (!Authorized(request, parts[0]))
                {
                    status = 401;
                    body = Json(new { detail = "Authorization: JWT <token> from " + parts[0] + "/token/ is missing or wrong" });
                }
                else
                {
                    body = Json(Answer(path, parts, request.QueryString));
                }
            }
            catch (KeyNotFoundException ex)
            {
                status = 404;
                body = Json(new { detail = ex.Message });
            }
            catch (Exception ex)
            {
                status = 400;
                body = Json(new { detail = ex.Message });
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 && request.Url.AbsolutePath.StartsWith("/files/") ? "application/octet-stream" : "application/json";
            context.Response.ContentLength64 = body.Length;
            if (request.HttpMethod != "HEAD")
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        private byte[] Token(HttpListenerRequest request, string scope)
        {
            JsonNode credentials;
            using (StreamReader reader = new StreamReader(request.InputStream))
            {
                credentials = JsonNode.Parse(reader.ReadToEnd());
            }
            if (credentials?["username"] == null || credentials["password"] == null)
            {
                throw new ArgumentException("username and password are required");
            }

            string access = Guid.NewGuid().ToString("N");
            _tokens[access] = scope;
            return Json(new { access, refresh = Guid.NewGuid().ToString("N") });
        }

        private bool Authorized(HttpListenerRequest request, string scope)
        {
            string header = request.Headers["Authorization"] ?? "";
            return header.StartsWith("JWT ") && _tokens.TryGetValue(header.Substring(4), out string tokenScope) && tokenScope == scope;
        }

        private object Answer(string path, string[] parts, NameValueCollection query)
        {
            switch (path)
            {
                case "ccdr/sccm/product-model-list":
                    if (query["group"] == "1")
                    {
                        return _catalog.Models.GroupBy(m => m.Group).ToDictionary(g => g.Key, g => g.Select(m => m.Name).ToList());
                    }
                    return _catalog.Models.Select(m => m.Name).ToList();
                case "ccdr/sccm/support-os-list":
                    return Model(query["model"]).Os;
                case "ccdr/dc/get-latest-drivers":
                    return LatestDrivers(query);
                case "ccdr/dc/get-driver-details":
                    int[] ids = (query.GetValues("ids") ?? new string[0]).Select(int.Parse).ToArray();
                    return _catalog.Drivers.Where(d => ids.Contains(d.Id)).Select(d => new
                    {
                        d.Id,
                        d.Vendor,
                        d.InternalCategory,
                        d.Name,
                        d.Version,
                        link = $"{BaseUrl}files/drivers/{d.Id}/{Uri.EscapeDataString(d.File)}",
                        d.InstallCommand
                    }).ToList();
                case "app/api/wcts/model_list_with_acm":
                    return new { data = _catalog.Models.Where(m => m.Settings != null).ToDictionary(m => m.Name, m => new { chassis_type = m.ChassisType }) };
                case "app/api/wcts":
                    string name = query["model_name"] ?? "";
                    CatalogModel found = _catalog.Models.FirstOrDefault(m => m.Settings != null && m.Name == name)
                        ?? (query["fuzzy_search"] == "true" ? _catalog.Models.FirstOrDefault(m => m.Settings != null && m.Name.Contains(name, StringComparison.OrdinalIgnoreCase)) : null);
                    return found?.Settings ?? throw new KeyNotFoundException("no BIOS settings for model " + name);
            }

            if (parts.Length == 5 && path.StartsWith("ccdr/bios/by-model/") && parts[4] == "latest")
            {
                CatalogBios bios = Model(parts[3]).Bios.OrderByDescending(b => DateTime.Parse(b.ReleaseDate)).FirstOrDefault()
                    ?? throw new KeyNotFoundException("no BIOS for model " + parts[3]);
                return new
                {
                    bios.Version,
                    bios.ReleaseDate,
                    bios_files = bios.Files.Select(f => new { f.BiosType, link = $"{BaseUrl}files/bios/{Uri.EscapeDataString(parts[3])}/{Uri.EscapeDataString(f.Name)}" })
                };
            }

            throw new KeyNotFoundException("no such catalog call: " + path);
        }

        // For each category asked for: the ids of the newest version of each driver of the model
        // and OS in that category, among the severities asked for (all when none is given).
        private Dictionary<string, List<int>> LatestDrivers(NameValueCollection query)
        {
            string os = query["os"];
            string model = Model(query["model"]).Name;
            string[] severities = query.GetValues("severity");
            Dictionary<string, List<int>> result = new Dictionary<string, List<int>>();
            foreach (string category in query.GetValues("category") ?? new string[0])
            {
                result[category] = _catalog.Drivers
                    .Where(d => d.Model == model && d.Os == os && string.Equals(d.Category, category, StringComparison.OrdinalIgnoreCase)
                        && (severities == null || severities.Contains(d.Severity)))
                    .GroupBy(d => d.Name)
                    .Select(g => g.OrderByDescending(d => Version.Parse(d.Version)).First().Id)
                    .ToList();
            }
            return result;
        }

        // files/drivers/<id>/<file>: a zip with the driver's .inf and the install script its install_command names under
        // <internal category>/<vendor>/<file name up to its last '_'>/, the folder the programs look for after unzipping; files/bios/<model>/<file>: the BIOS image.
        private byte[] Download(string[] parts)
        {
            if (parts.Length == 4 && parts[1] == "drivers")
            {
                CatalogDriver driver = _catalog.Drivers.FirstOrDefault(d => d.Id.ToString() == parts[2] && d.File == parts[3])
                    ?? throw new KeyNotFoundException("no driver file " + parts[3]);
                using (MemoryStream zip = new MemoryStream())
                {
                    string folder = string.Join("/", driver.InternalCategory, driver.Vendor, driver.File.Substring(0, driver.File.LastIndexOf('_')));
                    using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    {
                        using (StreamWriter inf = new StreamWriter(archive.CreateEntry(folder + "/" + Path.ChangeExtension(driver.File, ".inf")).Open()))
                        {
                            inf.Write($"; {driver.Name} for {driver.Model}, {driver.Os} (catalog id {driver.Id})\r\n"
                                + $"[Version]\r\nSignature=\"$WINDOWS NT$\"\r\nClass={driver.InternalCategory}\r\nProvider={driver.Vendor}\r\nDriverVer={driver.Version}\r\n"
                                + $"[Strings]\r\nCategory=\"{driver.Category}\"\r\nSeverity={driver.Severity}\r\n");
                        }
                        // The script the driver's install_command names, installing the .inf beside it.
                        using (StreamWriter script = new StreamWriter(archive.CreateEntry(folder + "/" + driver.InstallCommand).Open()))
                        {
                            script.Write("pnputil /add-driver \"%~dp0*.inf\" /install\r\n");
                        }
                    }
                    return zip.ToArray();
                }
            }

            if (parts.Length == 4 && parts[1] == "bios")
            {
                CatalogBiosFile file = Model(parts[2]).Bios.SelectMany(b => b.Files).FirstOrDefault(f => f.Name == parts[3])
                    ?? throw new KeyNotFoundException("no BIOS file " + parts[3]);
                byte[] seed = Encoding.ASCII.GetBytes($"{parts[2]} {file.Name} type {file.BiosType}\n");
                byte[] image = new byte[file.Size];
                for (int i = 0; i < image.Length; i++)
                {
                    image[i] = seed[i % seed.Length];
                }
                return image;
            }

            throw new KeyNotFoundException("no such file");
        }

        private CatalogModel Model(string name)
        {
            return _catalog.Models.FirstOrDefault(m => m.Name == name) ?? throw new KeyNotFoundException("no model " + name);
        }

        private static byte[] Json(object value)
        {
            return JsonSerializer.SerializeToUtf8Bytes(value, _json);
        }
    }

    public class Catalog
    {
        public List<CatalogModel> Models { get; set; }
        public List<CatalogDriver> Drivers { get; set; }
    }

    public class CatalogModel
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public string ChassisType { get; set; }
        public List<string> Os { get; set; }
        public List<CatalogBios> Bios { get; set; }
        public JsonObject Settings { get; set; }
    }

    public class CatalogBios
    {
        public string Version { get; set; }
        public string ReleaseDate { get; set; }
        public List<CatalogBiosFile> Files { get; set; }
    }

    public class CatalogBiosFile
    {
        public string BiosType { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
    }

    public class CatalogDriver
    {
        public int Id { get; set; }
        public string Model { get; set; }
        public string Os { get; set; }
        public string Category { get; set; }
        public string Severity { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Vendor { get; set; }
        public string InternalCategory { get; set; }
        public string File { get; set; }
        public string InstallCommand { get; set; }
    }
}
