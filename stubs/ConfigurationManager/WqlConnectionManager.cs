// Stand-in for the Configuration Manager SDK's WMI connection (Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine).
// The real one talks to the SMS provider of a site server, which commands the site's clients; this one opens an in-memory
// site per server name instead, with any account. A new site holds the built-in user and device collections and the site
// server as its distribution point (site code PS1). It keeps what is put, answers "SELECT * FROM Class [WHERE p = v AND ...]"
// and runs the provider methods the programs call: SMS_Driver.CreateFromINF, SMS_TaskSequencePackage.GetSequence and
// SetSequence, and AddDriverContent on a driver package. Nothing is written to disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager
    {
        private static readonly Dictionary<string, SmsSite> Sites = new Dictionary<string, SmsSite>(StringComparer.OrdinalIgnoreCase);

        private SmsSite _site;

        public WqlConnectionManager(SmsNamedValuesDictionary namedValues)
        {
        }

        public QueryProcessorBase QueryProcessor => Connected();

        public bool Connect(string serverName)
        {
            if (string.IsNullOrWhiteSpace(serverName))
            {
                throw new SmsException("Failed to connect", "No site server name was given.");
            }
            lock (Sites)
            {
                if (!Sites.TryGetValue(serverName, out _site))
                {
                    _site = new SmsSite(serverName);
                    Sites.Add(serverName, _site);
                }
            }
            return true;
        }

        public bool Connect(string serverName, string userName, string password) => Connect(serverName);

        public IResultObject CreateInstance(string className) => new WqlResultObject(Connected(), className);

        public IResultObject CreateInstance(object source) => ((WqlResultObject)source).Copy();

        public IResultObject CreateEmbeddedObjectInstance(string className) => new WqlResultObject(Connected(), className);

        public IResultObject GetInstance(string objectPath) => Connected().GetInstance(objectPath);

        public IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> inParameters) => Connected().ExecuteMethod(className, methodName, inParameters, null);

        internal SmsSite Connected()
        {
            if (_site == null)
            {
                throw new SmsException("Not connected", "Connect to a site server first.");
            }
            return _site;
        }
    }

    internal class SmsSite : QueryProcessorBase
    {
        public const string SiteCode = "PS1";

        // Key properties by class; a single key is given out by the site on the first Put.
        private static readonly Dictionary<string, string[]> Keys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SMS_Package", new[] { "PackageID" } },
            { "SMS_DriverPackage", new[] { "PackageID" } },
            { "SMS_TaskSequencePackage", new[] { "PackageID" } },
            { "SMS_Advertisement", new[] { "AdvertisementID" } },
            { "SMS_Driver", new[] { "CI_ID" } },
            { "SMS_ConfigurationItem", new[] { "CI_ID" } },
            { "SMS_CIToContent", new[] { "ContentID" } },
            { "SMS_BaselineAssignment", new[] { "AssignmentID" } },
            { "SMS_Program", new[] { "PackageID", "ProgramName" } },
            { "SMS_DistributionPoint", new[] { "PackageID", "ServerNALPath" } },
            { "SMS_PackageToContent", new[] { "PackageID", "ContentID" } }
        };

        private static readonly string[] IntegerKeys = { "CI_ID", "ContentID", "AssignmentID" };

        private static readonly Regex Condition = new Regex(@"\G\s*(\w+)\s*=\s*(?:'((?:[^'\\]|\\.)*)'|([^\s,']+))\s*(?:and\s+|,\s*|$)", RegexOptions.IgnoreCase);

        private readonly Dictionary<string, List<WqlResultObject>> _tables = new Dictionary<string, List<WqlResultObject>>(StringComparer.OrdinalIgnoreCase);
        private int _lastId;

        public SmsSite(string serverName)
        {
            ServerName = serverName;
            AuthoringScopeId = "ScopeId_" + Guid.NewGuid().ToString().ToUpperInvariant();
            Insert("SMS_Collection", "CollectionID", "SMS00001", "Name", "All Systems", "CollectionType", 2, "MemberCount", 1);
            Insert("SMS_Collection", "CollectionID", "SMSDM003", "Name", "All Desktop and Server Clients", "CollectionType", 2, "MemberCount", 0);
            Insert("SMS_Collection", "CollectionID", "SMSDM001", "Name", "All Mobile Devices", "CollectionType", 2, "MemberCount", 0);
            Insert("SMS_Collection", "CollectionID", "SMS000US", "Name", "All Unknown Computers", "CollectionType", 2, "MemberCount", 2);
            Insert("SMS_Collection", "CollectionID", "SMS00002", "Name", "All Users", "CollectionType", 1, "MemberCount", 0);
            Insert("SMS_Collection", "CollectionID", "SMS00003", "Name", "All User Groups", "CollectionType", 1, "MemberCount", 0);
            Insert("SMS_Collection", "CollectionID", "SMS00004", "Name", "All Users and User Groups", "CollectionType", 1, "MemberCount", 0);
            Insert("SMS_SystemResourceList", "RoleName", "SMS Distribution Point", "ServerName", serverName, "SiteCode", SiteCode,
                "NALPath", $@"[""Display=\\{serverName}\""]MSWNET:[""SMS_SITE={SiteCode}""]\\{serverName}\");
        }

        public string ServerName { get; }

        public string AuthoringScopeId { get; }

        public Dictionary<string, ConfigurationItem> ConfigurationItems { get; } = new Dictionary<string, ConfigurationItem>(StringComparer.OrdinalIgnoreCase);

        public override IResultObject ExecuteQuery(string query)
        {
            Match match = Regex.Match(query ?? "", @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new SmsException("Invalid query", query);
            }
            lock (_tables)
            {
                return new WqlResultObject(this, Find(match.Groups[1].Value, Parse(match.Groups[2].Value, query)).Select(row => row.Copy()));
            }
        }

        public IResultObject GetInstance(string objectPath)
        {
            Match match = Regex.Match(objectPath ?? "", @"^(\w+)\.(.+)$");
            if (!match.Success)
            {
                throw new SmsException("Invalid object path", objectPath);
            }
            lock (_tables)
            {
                WqlResultObject row = Find(match.Groups[1].Value, Parse(match.Groups[2].Value, objectPath)).FirstOrDefault();
                if (row == null)
                {
                    throw new SmsException("Not found", "No instance " + objectPath);
                }
                return row.Copy();
            }
        }

        public void Save(WqlResultObject item)
        {
            lock (_tables)
            {
                string[] keys = KeysOf(item.ClassName);
                if (keys.Length == 1 && IsEmpty(item.GetValue(keys[0])))
                {
                    _lastId++;
                    item.SetValue(keys[0], IntegerKeys.Contains(keys[0]) ? _lastId : (object)(SiteCode + _lastId.ToString("X5")));
                }
                string missing = keys.FirstOrDefault(key => IsEmpty(item.GetValue(key)));
                if (missing != null)
                {
                    throw new SmsException("Generic failure", $"The key property {missing} of {item.ClassName} is not set.");
                }
                List<WqlResultObject> table = Table(item.ClassName);
                int index = table.IndexOf(Stored(item));
                if (index >= 0)
                {
                    table[index] = item.Copy();
                    return;
                }
                table.Add(item.Copy());
                if (item.ClassName.Equals("SMS_Driver", StringComparison.OrdinalIgnoreCase))
                {
                    // The provider keeps the files of a new driver as one content.
                    var content = new WqlResultObject(this, "SMS_CIToContent");
                    content.SetValue("CI_ID", item.GetValue("CI_ID"));
                    Save(content);
                }
            }
        }

        public void Reload(WqlResultObject item)
        {
            lock (_tables)
            {
                item.CopyFrom(Stored(item) ?? throw new SmsException("Not found", "The " + item.ClassName + " instance is not stored."));
            }
        }

        public void Remove(WqlResultObject item)
        {
            lock (_tables)
            {
                if (!Table(item.ClassName).Remove(Stored(item)))
                {
                    throw new SmsException("Not found", "The " + item.ClassName + " instance is not stored.");
                }
            }
        }

        public IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> inParameters, WqlResultObject instance)
        {
            var result = new WqlResultObject(this, "__PARAMETERS");
            switch (className + "." + methodName)
            {
                case "SMS_Driver.CreateFromINF":
                    result.SetValue("Driver", CreateFromInf(Convert.ToString(inParameters["DriverPath"]), Convert.ToString(inParameters["INFFile"])));
                    break;
                case "SMS_TaskSequencePackage.GetSequence":
                    var sequence = Argument(inParameters, "TaskSequencePackage").GetValue("Sequence") as WqlResultObject;
                    result.SetValue("TaskSequence", sequence == null ? new WqlResultObject(this, "SMS_TaskSequence") : sequence.Copy());
                    break;
                case "SMS_TaskSequencePackage.SetSequence":
                    WqlResultObject package = Argument(inParameters, "TaskSequencePackage");
                    package.SetValue("Sequence", Argument(inParameters, "TaskSequence").Copy());
                    Save(package);
                    result.SetValue("SavedTaskSequencePackagePath", $@"\\{ServerName}\root\sms\site_{SiteCode}:SMS_TaskSequencePackage.PackageID=""{package.Text("PackageID")}""");
                    break;
                case "SMS_DriverPackage.AddDriverContent":
                    AddDriverContent(instance, (int[])inParameters["ContentIDs"]);
                    break;
                default:
                    throw new SmsException("Invalid method", $"{className}.{methodName} is not provided by this site.");
            }
            return result;
        }

        private WqlResultObject CreateFromInf(string driverPath, string infFile)
        {
            string file = Path.Combine(driverPath, infFile);
            if (!File.Exists(file))
            {
                throw new SmsException("Generic failure", "The INF file " + file + " cannot be read.");
            }
            string uniqueId = Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(file)));
            lock (_tables)
            {
                if (Find("SMS_Driver", Where("CI_UniqueID", uniqueId)).Any())
                {
                    throw new SmsException("Generic failure", "instance of SMS_ExtendedStatus\n{\n\tDescription = \"The driver is already in the driver catalog\";\n\tErrorCode = 183;\n\tObjectInfo = \"" + uniqueId + "\";\n};");
                }
            }
            string text = File.ReadAllText(file);
            string provider = InfValue(text, "Provider");
            string driverClass = InfValue(text, "Class");
            string version = InfValue(text, "DriverVer");
            string displayName = (provider + " " + driverClass).Trim();
            var driver = new WqlResultObject(this, "SMS_Driver");
            driver.SetValue("CI_UniqueID", uniqueId);
            driver.SetValue("ContentSourcePath", driverPath);
            driver.SetValue("DriverINFFile", infFile);
            driver.SetValue("DriverVersion", version.Substring(version.IndexOf(',') + 1).Trim());
            driver.SetValue("SDMPackageXML", new XElement("DesiredConfigurationDigest",
                new XElement("Driver", new XAttribute("AuthoringScopeId", AuthoringScopeId), new XAttribute("LogicalName", "Driver_" + uniqueId),
                    new XElement("DisplayName", new XAttribute("Text", displayName == "" ? infFile : displayName)))).ToString());
            return driver;
        }

        // A value of the INF's [Version] section; a %key% is looked up in [Strings].
        private static string InfValue(string text, string name)
        {
            Match match = Regex.Match(text, @"^[ \t]*" + name + @"[ \t]*=[ \t]*([^;\r\n]*)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            string value = match.Success ? match.Groups[1].Value.Trim().Trim('"') : "";
            Match key = Regex.Match(value, @"^%(\w+)%$");
            int strings = text.IndexOf("[Strings]", StringComparison.OrdinalIgnoreCase);
            return key.Success && strings >= 0 ? InfValue(text.Substring(strings + 9), key.Groups[1].Value) : value;
        }

        private void AddDriverContent(WqlResultObject package, int[] contentIds)
        {
            lock (_tables)
            {
                if (Stored(package) == null)
                {
                    throw new SmsException("Generic failure", "The driver package is not stored.");
                }
                foreach (int contentId in contentIds)
                {
                    if (!Find("SMS_CIToContent", Where("ContentID", contentId)).Any())
                    {
                        throw new SmsException("Generic failure", "The content " + contentId + " does not exist.");
                    }
                    var link = new WqlResultObject(this, "SMS_PackageToContent");
                    link.SetValue("PackageID", package.GetValue("PackageID"));
                    link.SetValue("ContentID", contentId);
                    Save(link);
                }
            }
        }

        private static WqlResultObject Argument(Dictionary<string, object> inParameters, string name)
        {
            return inParameters.TryGetValue(name, out object value) && value is WqlResultObject item ? item : throw new SmsException("Generic failure", "The parameter " + name + " is not set.");
        }

        private static List<(string Name, string Value)> Parse(string conditions, string source)
        {
            var result = new List<(string Name, string Value)>();
            for (int at = 0; at < conditions.Length;)
            {
                Match match = Condition.Match(conditions, at);
                if (!match.Success || match.Length == 0)
                {
                    throw new SmsException("Invalid query", source);
                }
                string value = match.Groups[3].Success ? match.Groups[3].Value : Regex.Replace(match.Groups[2].Value, @"\\(.)", "$1");
                result.Add((match.Groups[1].Value, value));
                at += match.Length;
            }
            return result;
        }

        private static List<(string Name, string Value)> Where(string name, object value) => new List<(string Name, string Value)> { (name, WqlResultObject.Format(value)) };

        private IEnumerable<WqlResultObject> Find(string className, List<(string Name, string Value)> conditions) => Table(className).Where(row => conditions.All(c => string.Equals(row.Text(c.Name), c.Value, StringComparison.OrdinalIgnoreCase))).ToList();

        private WqlResultObject Stored(WqlResultObject item)
        {
            string[] keys = KeysOf(item.ClassName);
            if (keys.Length == 0 || keys.Any(key => IsEmpty(item.GetValue(key))))
            {
                return null;
            }
            return Find(item.ClassName, keys.Select(key => (key, item.Text(key))).ToList()).FirstOrDefault();
        }

        private List<WqlResultObject> Table(string className)
        {
            if (!_tables.TryGetValue(className, out List<WqlResultObject> table))
            {
                _tables.Add(className, table = new List<WqlResultObject>());
            }
            return table;
        }

        private void Insert(string className, params object[] namesAndValues)
        {
            var row = new WqlResultObject(this, className);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                row.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
            }
            Table(className).Add(row);
        }

        private static string[] KeysOf(string className) => Keys.TryGetValue(className, out string[] keys) ? keys : new string[0];

        private static bool IsEmpty(object value) => value == null || value is "" || value is 0;
    }

    // An instance of a class, an embedded object, a method's parameters, or the rows of a query.
    internal class WqlResultObject : IResultObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IResultObject> _rows;

        public WqlResultObject(SmsSite site, string className)
        {
            Site = site;
            ClassName = className;
        }

        public WqlResultObject(SmsSite site, IEnumerable<WqlResultObject> rows) : this(site, "__QueryResults") => _rows = new List<IResultObject>(rows);

        public SmsSite Site { get; }

        public string ClassName { get; }

        public IQueryPropertyItem this[string name] => new PropertyItem(this, name);

        public IResultObject Properties => this;

        public void Get() => Site.Reload(this);

        public void Put() => Site.Save(this);

        public void Delete() => Site.Remove(this);

        public List<IResultObject> GetArrayItems(string name) => new List<IResultObject>(GetValue(name) as List<IResultObject> ?? new List<IResultObject>());

        public void SetArrayItems(string name, List<IResultObject> items) => SetValue(name, new List<IResultObject>(items));

        public IResultObject GetSingleItem(string name) => GetValue(name) as IResultObject;

        public void SetSingleItem(string name, IResultObject item) => SetValue(name, item);

        public IResultObject ExecuteMethod(string methodName, Dictionary<string, object> inParameters) => Site.ExecuteMethod(ClassName, methodName, inParameters, this);

        public IEnumerator GetEnumerator() => (_rows ?? new List<IResultObject> { this }).GetEnumerator();

        public object GetValue(string name) => _values.TryGetValue(name, out object value) ? value : null;

        public void SetValue(string name, object value) => _values[name] = value;

        public string Text(string name) => Format(GetValue(name));

        public WqlResultObject Copy()
        {
            var copy = new WqlResultObject(Site, ClassName);
            copy.CopyFrom(this);
            return copy;
        }

        public void CopyFrom(WqlResultObject source)
        {
            _values.Clear();
            foreach (KeyValuePair<string, object> pair in source._values)
            {
                _values[pair.Key] = pair.Value switch
                {
                    WqlResultObject item => item.Copy(),
                    List<IResultObject> items => items.Select(item => (IResultObject)((WqlResultObject)item).Copy()).ToList(),
                    int[] numbers => numbers.Clone(),
                    _ => pair.Value
                };
            }
        }

        public static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
    }

    internal class PropertyItem : IQueryPropertyItem
    {
        private readonly WqlResultObject _owner;
        private readonly string _name;

        public PropertyItem(WqlResultObject owner, string name)
        {
            _owner = owner;
            _name = name;
        }

        public string StringValue { get => _owner.Text(_name); set => _owner.SetValue(_name, value); }

        public int IntegerValue { get => Convert.ToInt32(_owner.GetValue(_name) ?? 0, CultureInfo.InvariantCulture); set => _owner.SetValue(_name, value); }

        public bool BooleanValue { get => Convert.ToBoolean(_owner.GetValue(_name) ?? false, CultureInfo.InvariantCulture); set => _owner.SetValue(_name, value); }

        public DateTime DateTimeValue { get => _owner.GetValue(_name) is DateTime time ? time : DateTime.MinValue; set => _owner.SetValue(_name, value); }

        public int[] IntegerArrayValue { get => _owner.GetValue(_name) as int[] ?? new int[0]; set => _owner.SetValue(_name, value); }

        public object ObjectValue => _owner.GetValue(_name);
    }
}
