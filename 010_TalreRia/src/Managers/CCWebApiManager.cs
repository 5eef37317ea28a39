/*
 * Wraps a remote catalog web API for hardware models, drivers, BIOS releases, supported operating
 * systems and per-model configuration files. The constructor reads an update mode and two API
 * version strings from the current user's registry, then uses the mode to choose the base URL and
 * the credential objects; an environment variable can still override the base URL afterwards. Each
 * public query first POSTs credentials to a token endpoint, then GETs its endpoint with the
 * returned access token and turns the JSON into enums, model lists or response objects. No token
 * is cached, so every GET, including each nested driver lookup, is preceded by its own token
 * request.
 */
using TalreRia.Enums;
using TalreRia.Extentions;
using TalreRia.Interfaces;
using DalneLia.LandeVan.Validator;
using DalneLia.Network;
using DalneLia.Registry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TalreRia.Managers
{

    /// <summary>
    /// Holds no per-call state besides the HTTP client, the base URL, the chosen credentials and
    /// the two version strings, all fixed once the constructor finishes.
    /// </summary>
    public class CCWebApiManager : ICCWebApiManager
    {
        /// <summary>
        /// One client instance is shared by every token POST and data GET in this class.
        /// </summary>
        private readonly Client client = new Client();
        /// <summary>
        /// Initial value only; the constructor overwrites it with whatever the registry yields,
        /// which can be None rather than stable.
        /// </summary>
        private readonly UpdateMode updateMode = UpdateMode.stable;

        /// <summary>
        /// Default base URL; the constructor replaces it by mode and then by the environment
        /// variable, and every endpoint property below reads the final value.
        /// </summary>
        private readonly string serverUrl = @"https://commercialservice.example/";
        /// <summary>
        /// Registry value names read under the application's key by GetValue.
        /// </summary>
        private readonly string UpdateModeSymbol = "update_mode";
        private readonly string WCTSVersionColumn = "wcts_version";
        private readonly string ACTVersionColumn = "act_version";

        /// <summary>
        /// Credentials posted to the token endpoint of the ccdr routes; in debug mode the
        /// constructor swaps in the test set.
        /// </summary>
        private readonly object dataSCCM = new
        {
            username = @"SCCMPlugin",
            password = @"<SCCM_PASSWORD>"
        };
        private readonly object testdataSCCM = new
        {
            username = @"SCCMPlugin",
            password = @"<SCCM_TEST_PASSWORD>"
        };

        /// <summary>
        /// Credentials posted to the app token endpoint used by the two configuration lookups;
        /// swapped for the test set in debug mode.
        /// </summary>
        private readonly object dataWCTS = new
        {
            username = "wcts_client",
            password = @"<WCTS_PASSWORD>"
        };

        private readonly object testdataWCTS = new
        {
            username = "wcts_client",
            password = @"<WCTS_TEST_PASSWORD>"
        };

        /// <summary>
        /// Keys of the grouped model list (the ?group=1 response); lookups ignore case, and an
        /// unmatched key maps to ModelCategory.All.
        /// </summary>
        private Dictionary<string, ModelCategory> keyToCategoryMap = new Dictionary<string, ModelCategory>(StringComparer.OrdinalIgnoreCase)
        {
            { "AIO", ModelCategory.AllInOnePcs },
            { "LAPTOP", ModelCategory.Notebook },
            { "DESKTOP", ModelCategory.Desktop }
        };

        /// <summary>
        /// Chassis type strings from the configuration endpoint; matching ignores case, so
        /// "notebook" also gives Notebook, and unknown strings fall back to All.
        /// </summary>
        private Dictionary<string, ModelCategory> keyActToCategoryMap = new Dictionary<string, ModelCategory>(StringComparer.OrdinalIgnoreCase)
        {
            { "All In One", ModelCategory.AllInOnePcs },
            { "Notebook", ModelCategory.Notebook },
            { "Desktop", ModelCategory.Desktop }
        };

        /// <summary>
        /// Expression-bodied, so each access recombines the current serverUrl; Path.Combine inserts
        /// a separator only when the base lacks a trailing one, which is why the base URL should
        /// end in '/'.
        /// </summary>
        private string GetTokenUrl => Path.Combine(serverUrl, "ccdr/token/");
        private string GetModelListUrl => Path.Combine(serverUrl, "ccdr/sccm/product-model-list/");
        private string GetLatestDriversListUrl => Path.Combine(serverUrl, "ccdr/dc/get-latest-drivers/");
        private string GetDriverDetailsUrl => Path.Combine(serverUrl, "ccdr/dc/get-driver-details/");
        private string GetLatestBIOSFromModelUrl => Path.Combine(serverUrl, "ccdr/bios/by-model/");
        private string GetSupportedOSListUrl => Path.Combine(serverUrl, "ccdr/sccm/support-os-list/");
        private string GetWCTSConfigWithModelUrl => Path.Combine(serverUrl, "app/api/wcts/");
        private string GetWCTSConfigTokenUrl => Path.Combine(serverUrl, "app/token/");

        /// <summary>
        /// Unlike the other routes this one has no trailing slash, so the query string is appended
        /// directly after the last path segment.
        /// </summary>
        private string GetWCTSConfigWithActUrl => Path.Combine(serverUrl, "app/api/wcts/model_list_with_acm");

        /// <summary>
        /// Empty when the registry has no value or the read failed; in that case the configuration
        /// list request is sent without a query.
        /// </summary>
        private string WctsVersion { get; set; }

        private string ActVersion { get; set; }

        /// <summary>
        /// Returns the test SCCM credentials when the flag is false; when it is true it returns
        /// dataSCCM, which in debug mode has already been replaced by the test set.
        /// </summary>
        public object GetData(bool condition)
        {
            if (!condition)
            {
                return testdataSCCM;
            }

            return dataSCCM;
        }

        /// <summary>
        /// Order matters: the mode must be known before the URL and credentials are chosen, and the
        /// environment override is applied last so it beats both URL choices.
        /// </summary>
        public CCWebApiManager()
        {
            LogTool.Log("CCWebApiManager initialize");
            updateMode = GetUpdatedMode(new CurrentUserRegistry());
            GetAPIVersion(new CurrentUserRegistry());

            // Any mode other than debug, including None from an unreadable or unknown registry
            // value, selects the production URL.
            serverUrl = updateMode == UpdateMode.debug ? @"https://internal-test.example/" : @"https://commercialservice.example/";
            // TALRERIA_CATALOG_URL, when set, replaces the catalog's base URL (ending in '/').
            serverUrl = Environment.GetEnvironmentVariable("TALRERIA_CATALOG_URL") is string catalogUrl && catalogUrl != "" ? catalogUrl : serverUrl;
            // Readonly fields can still be reassigned here because this is the constructor.
            dataSCCM = updateMode == UpdateMode.debug ? testdataSCCM : dataSCCM;
            dataWCTS = updateMode == UpdateMode.debug ? testdataWCTS : dataWCTS;
        }

        /// <summary>
        /// None is 0, stable 1 and debug 2; None is what GetUpdatedMode reports when nothing usable
        /// was found.
        /// </summary>
        public enum UpdateMode
        {
            None = 0,
            stable,
            debug,
        }

        private const string _appName = "ObvoZa";
        private const string _companyRegPath = @"Software\BRIVERIA";

        /// <summary>
        /// Builds the registry path from the company key, the application name and an optional
        /// subkey; with the default empty subkey, Path.Combine skips that segment, so the value is
        /// read straight under the application key.
        /// </summary>
        public static string GetValue(IRegistry registry, string key, string windows = "")
        {
            string path = Path.Combine(_companyRegPath, _appName, windows);
            return registry.GetValue(path, key);
        }

        /// <summary>
        /// Resolves the mode in two stages: the helper's result wins when it is not None; otherwise
        /// a plain enum name is accepted, but plain "debug" is refused, so debug can only come from
        /// the helper.
        /// </summary>
        private UpdateMode GetUpdatedMode(IRegistry registry)
        {
            try
            {
                ArgumentValidator.NotNull(registry, nameof(registry));
                string rawMode = GetValue(registry, UpdateModeSymbol);
                // DecrypMode is given the raw registry string; a None result passes control to the
                // plain-name check below.
                UpdateMode mode = UpdateModeHelper.DecrypMode(rawMode);
                if (mode != UpdateMode.None)
                {
                    return mode;
                }

                // Enum.TryParse returns false for a null or missing value, and also accepts
                // numeric text, so "1" gives stable while "2" (debug) is rejected by the second
                // condition.
                if (Enum.TryParse(rawMode, out UpdateMode updateMode) && updateMode != UpdateMode.debug)
                {
                    return updateMode;
                }

                return UpdateMode.None;
            }
            catch
            {
                // Any exception, including a null registry from the validator, falls back to
                // stable rather than None.
                return UpdateMode.stable;
            }
        }

        /// <summary>
        /// Reads both version strings, normalising null or missing values to empty strings; on any
        /// exception both are logged as failed and reset to empty together.
        /// </summary>
        private void GetAPIVersion(IRegistry registry)
        {
            try
            {
                ArgumentValidator.NotNull(registry, nameof(registry));
                string rawWcts = GetValue(registry, WCTSVersionColumn);
                string rawAct = GetValue(registry, ACTVersionColumn);

                // Empty rather than null, so the later query-string concatenation never prints a
                // null.
                if (string.IsNullOrEmpty(rawWcts))
                {
                    WctsVersion = "";
                }
                else
                {
                    WctsVersion = rawWcts;
                }

                if (string.IsNullOrEmpty(rawAct))
                {
                    ActVersion = "";
                }
                else
                {
                    ActVersion = rawAct;
                }

            }
            catch (Exception ex)
            {
                // Both versions are cleared even if only the second read failed, so the pair is
                // never left half set.
                LogTool.Log("Get API version from registry error: " + ex.ToString());
                WctsVersion = "";
                ActVersion = "";
            }


        }

        /// <summary>
        /// Lists models that have configuration data, typed by chassis, using the WCTS credentials
        /// rather than the SCCM ones.
        /// </summary>
        public List<ModelDetailResponse> GetBIOSConfigupportedModelDetail()
        {
            string tokenBody = client.Post(GetWCTSConfigTokenUrl, dataWCTS);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var tokenResponse = JsonConvert.DeserializeObject<AuthenticationResponse>(tokenBody);

            string token = tokenResponse.Access;

            string Query = "";
            // The query is sent when either version is set, always with both parameters; for
            // example WctsVersion "3" and empty ActVersion give "?wcts_version=3&act_revision=".
            if (!string.IsNullOrEmpty(WctsVersion) || !string.IsNullOrEmpty(ActVersion))
            {
                string WctsStr = "?wcts_version=" + WctsVersion;
                string ActStr = "&act_revision=" + ActVersion;
                Query += WctsStr + ActStr;
            }
            string modelWithConfigs = client.Get(GetWCTSConfigWithActUrl, Query, token);
            LogTool.Log("Machine info: " + modelWithConfigs);

            // The response must hold a "data" object keyed by model name; each entry must carry a
            // chassis_type field, otherwise the cast or ToString throws.
            JObject dataResponseObject = (JObject)JObject.Parse(modelWithConfigs)["data"];

            var modelWithType = new Dictionary<string, string>();

            foreach (var item in dataResponseObject)
            {
                string key = item.Key;
                JObject value = (JObject)item.Value;
                string chassisType = value["chassis_type"].ToString();

                // Indexer assignment, so a repeated model key keeps the last chassis type instead
                // of throwing.
                modelWithType[key] = chassisType;
            }

            return ConvertChassisToModelDetailResponse(modelWithType);
        }

        /// <summary>
        /// Fetches the configuration for one model with fuzzy matching and stores the raw response
        /// body on disk; callers receive the file path, not the content.
        /// </summary>
        public string GetDefaultBiosSettingFile(string model)
        {
            string tokenBody = client.Post(GetWCTSConfigTokenUrl, dataWCTS);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var tokenResponse = JsonConvert.DeserializeObject<AuthenticationResponse>(tokenBody);

            string token = tokenResponse.Access;

            // The model name is URI-escaped, so spaces and ampersands cannot break the query.
            string Query = "?model_name=" + Uri.EscapeDataString(model);
            string additionalParam = "&fuzzy_search=true";
            Query += additionalParam;
            string modelWithConfigs = client.Get(GetWCTSConfigWithModelUrl, Query, token);
            string path = Path.Combine(GlobalVariable.AppDataFolder, "wcts.json");
            // WriteAllText overwrites any previous wcts.json, so only the latest lookup is kept.
            File.WriteAllText(path, modelWithConfigs);

            return path;
        }

        /// <summary>
        /// Returns the flat model list from the SCCM route with no query; the body must be a JSON
        /// array of strings.
        /// </summary>
        public List<string> GetModelList()
        {
            // 四、获取机种型号列表
            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);
            

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;
            LogTool.Log("token received");

            // An empty query string means the plain list endpoint, in contrast to the grouped form
            // used by GetModelDetail.
            string modelList = client.Get(GetModelListUrl, "", token);
            List<string> models = JsonConvert.DeserializeObject<List<string>>(modelList);
            LogTool.Log("models:" + modelList);
            return models;
        }

        /// <summary>
        /// Asks for the list grouped by category and flattens it into one ModelDetailResponse per
        /// model, tagged with the mapped category.
        /// </summary>
        public List<ModelDetailResponse> GetModelDetail()
        {
            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;

            // 2、发送GET获取机种型号列表
            string Query = "?group=1";
            // With group=1 the body is an object mapping a category key to a list of model names,
            // which the next line expects.
            string modelList = client.Get(GetModelListUrl, Query, token);

            var modelJson = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(modelList);
            LogTool.Log("models:" + modelList);
            return ConvertToModelDetailResponse(modelJson);
        }

        /// <summary>
        /// Builds a presence flag per driver category: 1 when the latest-driver lookup returned at
        /// least one id for it, 0 otherwise, with every enum value present in the result.
        /// </summary>
        public Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model)
        {
            Dictionary<DriverCategory, int> response = new Dictionary<DriverCategory, int>();
            Dictionary<string, List<int>> latestList = GetAllTypeLatestDrivers(os, model);

            foreach (KeyValuePair<string, List<int>> pair in latestList)
            {
                var res = ConvertToCategory(pair.Key);
                if (res.HasValue)
                {
                    Console.WriteLine($"Found category: {res.Value}");
                    // The value is a flag, not a count; a category with three ids still records 1.
                    if (pair.Value.Count > 0)
                    {
                        // Add throws if two response keys resolve to the same category, for
                        // example one by description and one by enum name.
                        response.Add(res.Value, 1);
                    }
                    else
                    {
                        response.Add(res.Value, 0);
                    }
                }
                else
                {
                    Console.WriteLine("Category not found.");
                }
            }

            // Fills categories the server omitted or that did not map, so callers can index any
            // enum value without a missing-key check.
            foreach (DriverCategory category in Enum.GetValues(typeof(DriverCategory)))
            {
                if (!response.ContainsKey(category))
                {
                    response.Add(category, 0);
                }
            }

            // Rebuilt sorted by the enum's underlying value so the categories enumerate in enum
            // order.
            return response.OrderBy(kvp => kvp.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Returns one entry per SupportedOS value: true when its description text appears exactly,
        /// with case, in the server's list for the model.
        /// </summary>
        public Dictionary<SupportedOS, bool> GetSupportedOS(string model)
        {
            Dictionary<SupportedOS, bool> results = new Dictionary<SupportedOS, bool>();
            string Query = "?model=" + Uri.EscapeDataString(model);

            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;

            string supportListBody = client.Get(GetSupportedOSListUrl, Query, token);
            List<string> supportList = JsonConvert.DeserializeObject<List<string>>(supportListBody);

            foreach (SupportedOS os in Enum.GetValues(typeof(SupportedOS)))
            {
                // List.Contains uses ordinal string equality, so a server string differing only in
                // case counts as unsupported.
                results[os] = supportList.Contains(os.GetDescriptionText());
            }

            return results;
        }

        /// <summary>
        /// Fetches details for the latest drivers of the chosen categories, all severities
        /// included; an empty category list simply adds no category filter.
        /// </summary>
        public List<DriverDetailResponse> GetDriverDetailResponses(SupportedOS os, string model, List<DriverCategory> category)
        {
            string queryParams = "?os=" + os.GetDescriptionText();
            string concatCategory = ConcatCategory(category);
            string concateSeverity = ConcatSeverity();
            string model_query = "&model=" + Uri.EscapeDataString(model);
            // Parameter order is os, model, categories, severities, each group a run of repeated
            // keys.
            string allQueryParams = queryParams + model_query + concatCategory + concateSeverity;
            Dictionary<string, List<int>> latestList = GetLatestDriversDetails(allQueryParams);
            return GetDriverLinksFromDetails(latestList);
        }

        /// <summary>
        /// Gets the latest BIOS for a model; the model goes into the URL path, not the query.
        /// </summary>
        public BiosDetailResponse GetBiosUpdateDetailResponses(string model)
        {
            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;
            LogTool.Log("token received");

            // For a model "M1" this yields the base route followed by "M1/latest/".
            string queryBiosByModel = $"{GetLatestBIOSFromModelUrl}{model}/latest/";

            string latestBIOS = client.Get(queryBiosByModel, "", token);

            return GetBIOSFromDetails(latestBIOS);
        }

        /// <summary>
        /// Same query as GetDriverDetailResponses but with every category, used only for the
        /// per-category presence flags.
        /// </summary>
        private Dictionary<string, List<int>> GetAllTypeLatestDrivers(SupportedOS os, string model)
        {
            string queryParams = "?os=" + os.GetDescriptionText();
            string concatCategory = ConcatAllCategory();
            string concateSeverity = ConcatSeverity();
            string model_query = "&model=" + Uri.EscapeDataString(model);
            string allQueryParams = queryParams + model_query + concatCategory + concateSeverity;

            return GetLatestDriversDetails(allQueryParams);
        }

        /// <summary>
        /// Returns a map from category name, as the server spells it, to the ids of the latest
        /// drivers in that category.
        /// </summary>
        private Dictionary<string, List<int>> GetLatestDriversDetails(string queryParams)
        {
            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;

            string latestDrivers = client.Get(GetLatestDriversListUrl, queryParams, token);

            // A JSON null body deserialises to null, which GetDriverLinksFromDetails treats as no
            // results.
            return JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(latestDrivers);
        }

        /// <summary>
        /// Walks each category key, skips keys that do not name a DriverCategory and categories
        /// with no ids, and issues one detail request per remaining category, concatenating the
        /// results in key order.
        /// </summary>
        private List<DriverDetailResponse> GetDriverLinksFromDetails(Dictionary<string, List<int>> idsByCategory)
        {
            List<DriverDetailResponse> wantedResponses = new List<DriverDetailResponse>();
            List<DriverDetailResponse> finalResponses = new List<DriverDetailResponse>();

            if (idsByCategory != null)
            {
                foreach (string key in idsByCategory.Keys)
                {
                    // Server names may contain spaces while enum names cannot, so "a b" is tried
                    // as "a_b"; Enum.TryParse here matches names and numbers, not descriptions.
                    string category = key.Replace(' ', '_');
                    if (Enum.TryParse(category, out DriverCategory result))
                    {
                        int[] ids = idsByCategory[key].ToArray();
                        CertainIdsQuery certainIdsQuery = new CertainIdsQuery();
                        // Empty id lists are skipped so no detail request is sent without ids.
                        if (ids.Length > 0)
                        {
                            certainIdsQuery.ids = ids;
                            List<DriverDetailResponse> detailResponses = GetDriversWithCertainIds(certainIdsQuery);
                            wantedResponses.AddRange(detailResponses);
                        }
                        wantedResponses.AddRange(finalResponses);
                    }
                    else
                    {
                        LogTool.Log("Cannot parse category [" + category + "] to enum correctly.");
                    }
                }
            }

            return wantedResponses;
        }

        /// <summary>
        /// Fetches driver details for a set of ids with its own token request.
        /// </summary>
        private List<DriverDetailResponse> GetDriversWithCertainIds(CertainIdsQuery certainIdsQuery)
        {
            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;

            // ConcateIds produces the whole query, leading "?" included.
            string queryParams = ConcateIds(certainIdsQuery);

            string driverDetails = client.Get(GetDriverDetailsUrl, queryParams, token);
            return JsonConvert.DeserializeObject<List<DriverDetailResponse>>(driverDetails);
        }

        /// <summary>
        /// Projects details to their Link values, keeping order and count.
        /// </summary>
        private List<string> ConvertFromDetails(List<DriverDetailResponse> driverDetails)
        {
            return driverDetails.ConvertAll(x => x.Link);
        }

        /// <summary>
        /// Adds one severity parameter per DriverSeverity name, in the order Enum.GetNames returns
        /// them, which is by underlying value.
        /// </summary>
        private string ConcatSeverity()
        {
            string detail = "";
            string[] names = Enum.GetNames(typeof(DriverCommand.Core.Kernel.Enumeration.DriverSeverity));
            foreach (string name in names)
            {
                detail = detail + "&severity=" + name;
            }

            return detail;
        }

        /// <summary>
        /// Same pattern as ConcatSeverity but using each category's description text, the form the
        /// server expects.
        /// </summary>
        private string ConcatAllCategory()
        {
            string detail = "";
            foreach (DriverCategory driverCategory in Enum.GetValues(typeof(DriverCategory)))
            {
                detail = detail + "&category=" + driverCategory.GetDescriptionText();
            }

            return detail;
        }

        /// <summary>
        /// Maps a server category string back to the enum: an exact DescriptionAttribute match is
        /// tried first, then Enum.TryParse on the raw string; null means neither matched.
        /// </summary>
        private static DriverCategory? ConvertToCategory(string key)
        {
            foreach (FieldInfo field in typeof(DriverCategory).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute descriptionAttribute
                 && descriptionAttribute.Description == key)
                {
                    return (DriverCategory?)field.GetValue(null);
                }
            }

            // Fallback when no description matched; TryParse is case-sensitive here and also
            // accepts numeric strings.
            if (Enum.TryParse(key, out DriverCategory category))
            {
                return category;
            }

            return null;
        }

        /// <summary>
        /// Repeats the parameter for each list entry, duplicates included; an empty list yields an
        /// empty string.
        /// </summary>
        private string ConcatCategory(List<DriverCategory> category)
        {
            string detail = "";
            foreach (DriverCategory driverCategory in category)
            {
                detail = detail + "&category=" + driverCategory.GetDescriptionText();
            }

            return detail;
        }

        /// <summary>
        /// For ids 7 and 9 this returns "?&amp;ids=7&amp;ids=9": the loop always prefixes "&amp;",
        /// even for the first id.
        /// </summary>
        private string ConcateIds(CertainIdsQuery certainIdsQuery)
        {
            string detail = "?";
            foreach (int id in certainIdsQuery.ids)
            {
                detail = detail + "&ids=" + id.ToString();
            }

            return detail;
        }

        /// <summary>
        /// Turns the BIOS JSON into a response with version, download link and a reformatted
        /// release date; a null body gives an empty response.
        /// </summary>
        private BiosDetailResponse GetBIOSFromDetails(string latestBIOS)
        {
            if (latestBIOS != null)
            {
                LogTool.Log("BIOS: [" + latestBIOS + "].");
                BiosFiles biosFiles = JsonConvert.DeserializeObject<BiosFiles>(latestBIOS);
                LogTool.Log($"BIOS: [{biosFiles}].");
                // Only files whose Bios_type is the string "1" qualify; when none do, the
                // response's Link is null while Version and date are still filled.
                BiosFilesDetails filesDetails = biosFiles.Bios_files.FirstOrDefault(b => b.Bios_type == "1");
                // Parse the date
                var parsedDate = DateTime.Parse(biosFiles.Release_date);

                // Format the date into the desired format
                string formattedDate = parsedDate.ToString("yyyy-MM-dd HH:mm");

                // DateTime.Parse above uses the current culture and throws on an unparseable date,
                // so no response is built in that case.
                return new BiosDetailResponse
                {
                    Version = biosFiles.Version,
                    Link = filesDetails?.Link,
                    Release_date = formattedDate
                };
            }

            // Reached only when the body was null; the returned object has all properties unset.
            LogTool.Log("No BIOS exists.");
            return new BiosDetailResponse();
        }

        /// <summary>
        /// Same request as GetSupportedOS but returns the raw server list instead of a per-enum
        /// map.
        /// </summary>
        private List<string> GetSupportedOSList(string model)
        {

            string Query = "?model=" + Uri.EscapeDataString(model);

            // 1、发送POST获取TOKEN
            string body = client.Post(GetTokenUrl, dataSCCM);

            // 将 JSON 字符串转换为 AuthenticationResponse 对象
            var response = JsonConvert.DeserializeObject<AuthenticationResponse>(body);

            string token = response.Access;

            string supportListBody = client.Get(GetSupportedOSListUrl, Query, token);
            List<string> supportList = JsonConvert.DeserializeObject<List<string>>(supportListBody);

            return supportList;
        }

        /// <summary>
        /// Flattens the grouped model list; a model listed under two keys yields two entries, one
        /// per category.
        /// </summary>
        private List<ModelDetailResponse> ConvertToModelDetailResponse(Dictionary<string, List<string>> modelList)
        {
            var results = new List<ModelDetailResponse>();
            foreach (var kvp in modelList)
            {
                string category = kvp.Key;
                foreach (var model in kvp.Value)
                {
                    ModelDetailResponse modelDetailResponse = new ModelDetailResponse
                    {
                        Category = ConvertToModelCategory(category),
                        Name = model
                    };
                    results.Add(modelDetailResponse);
                }
            }

            return results;
        }

        /// <summary>
        /// One entry per model; the chassis string chooses the category through the
        /// case-insensitive chassis map.
        /// </summary>
        private List<ModelDetailResponse> ConvertChassisToModelDetailResponse(Dictionary<string, string> modelWithType)
        {
            var results = new List<ModelDetailResponse>();
            foreach (var kvp in modelWithType)
            {
                string model = kvp.Key;
                string category = kvp.Value;
                ModelDetailResponse modelDetailResponse = new ModelDetailResponse
                {
                    Category = ConvertActToModelCategory(category),
                    Name = model
                };
                results.Add(modelDetailResponse);

            }

            return results;
        }

        /// <summary>
        /// An unknown key returns All; a null key makes TryGetValue throw, which is logged and
        /// rethrown to the caller.
        /// </summary>
        private ModelCategory ConvertToModelCategory(string key)
        {
            try
            {
                if (keyToCategoryMap.TryGetValue(key, out ModelCategory category))
                {
                    return category;
                }

                return ModelCategory.All;
            }
            catch (Exception ex)
            {
                LogTool.Log("ConvertToModelCategory error: " + ex.ToString());
                throw ex;
            }

        }

        /// <summary>
        /// Same contract as ConvertToModelCategory but against the chassis map; unknown chassis
        /// strings become All.
        /// </summary>
        private ModelCategory ConvertActToModelCategory(string key)
        {
            try
            {
                if (keyActToCategoryMap.TryGetValue(key, out ModelCategory category))
                {
                    return category;
                }

                return ModelCategory.All;
            }
            catch (Exception ex)
            {
                LogTool.Log("ConvertActToModelCategory error: " + ex.ToString());
                // The exception still propagates, so one null chassis value aborts the whole list
                // conversion.
                throw ex;
            }

        }
    }
}
