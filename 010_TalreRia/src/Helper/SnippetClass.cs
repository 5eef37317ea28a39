/*
 * Wraps one Configuration Manager SMS Provider connection and uses it to create and change
 * packages, programs, drivers, driver packages, task sequences, distribution-point assignments and
 * configuration baselines. The constructor opens _wmiConnection once and most members go through
 * it, while a few take a connection argument instead. Driver packages are built by importing INF
 * files under given folders, resolving each to a CI_ID, then attaching their content to a new
 * SMS_DriverPackage while reporting progress per file. Task-sequence steps are added by reading a
 * package's sequence, appending to Steps and saving it with SetSequence; baselines are stored
 * through a DCM console connection and deployed as SMS_BaselineAssignment objects per collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Xml;
using Microsoft.Win32;
using System.Threading.Channels;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

using TalreRia;
using TalreRia.Model;
using TalreRia.SMSClass;
using System.Threading.Tasks;

namespace TalreRia.Helper
{
    /// <summary>
    /// Keeps no server data between calls beyond the connection and the progress event; lookups
    /// such as finding a task-sequence package by name are repeated on each call, so successive
    /// calls see each other's changes through the provider.
    /// </summary>
    public class SnippetClass
    {

        /// <summary>
        /// Set once by the constructor and null when Connect returns null or throws; members that
        /// use it then fail with NullReferenceException, which members catching only SmsException
        /// let propagate to their caller.
        /// </summary>
        private WqlConnectionManager _wmiConnection;

        /// <summary>
        /// Arguments are the number of INF files handled so far, counted from 1, and the total
        /// found across all source folders.
        /// </summary>
        public delegate void PackageGenerateProgressHandler(int progressFiles, int totalFiles);

        /// <summary>
        /// Raised synchronously by the folder-based CreateDriverPackage after each INF is resolved;
        /// with no subscribers the call is skipped, and an exception thrown by a handler leaves
        /// that method because it is not an SmsException.
        /// </summary>
        public event PackageGenerateProgressHandler PackageGenerateProgress;

        public SnippetClass(string serverName, string userName, string userPassword)
        {
            // Any exception from Connect, including a NullReferenceException for a null
            // serverName, is logged and swallowed, so the object is still constructed and
            // _wmiConnection may be null.
            try
            {
                _wmiConnection = Connect(serverName, userName, userPassword);

                LogTool.Log("Initializing the ApplicationFactory.");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }
        }

        /// <summary>
        ///     Connect to SCCM provider with provided site server name and credential
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="userPassword"></param>
        public WqlConnectionManager Connect(string serverName, string userName, string userPassword)
        {
            // Returns a connected manager or null; exceptions other than SmsException and
            // UnauthorizedAccessException leave the method.
            try
            {
                var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
                // Compares the local DNS host name with serverName after upper-casing both, so
                // SITE01 and site01 match; the comparison is on the whole string, so any other
                // spelling of the same machine takes the credential branch.
                if (System.Net.Dns.GetHostName().ToUpper() == (serverName.ToUpper()))
                {
                    // On the machine named by serverName the connection uses the current process
                    // identity, and the supplied user name and password are ignored.
                    connection.Connect(serverName);
                }
                else
                {
                    // Remote servers get the explicit credentials; an SmsException here leads to
                    // the MRU fallback below.
                    connection.Connect(serverName, userName, userPassword);
                }

                return connection;
            }
            catch (SmsException ex)
            {
                // Fallback path: an SmsException from either branch above lands here, and the
                // requested server name is not retried.
                LogTool.Log("Failed to connect. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
                var mruServerNames = GetAllSccmMruServerNames();
                // A single manager object is reused for the MRU attempts; after a failed Connect
                // the next name is tried on the same object.
                var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
                var isConnected = false;
                // Names are tried in the order GetAllSccmMruServerNames returns them, and the loop
                // stops at the first one that connects.
                foreach (var mruServerName in mruServerNames)
                {
                    LogTool.Log("Try to register sccm by MRU recorded server name: "+ mruServerName);
                    try {
                        // MRU attempts connect without the supplied credentials, using the current
                        // identity as the local branch does.
                        connection.Connect(mruServerName);
                        // GlobalVariable.RemoteServerPath changes only when an MRU server accepts
                        // the connection; the originally requested name is not recorded here.
                        GlobalVariable.RemoteServerPath = mruServerName;
                    }
                    catch (SmsException refEx)
                    {
                        LogTool.Log("[MRU] Failed to connect. Error: " + refEx.Message);
                        LogTool.Log("[MRU] Error detail: " + refEx.Details);
                        continue;
                    }
                    isConnected = true;
                    LogTool.Log("Connected successfully.");
                    break;
                }

                if (isConnected)
                {
                    return connection;
                }
                // With no MRU entries, or with all of them failing, the caller receives null, and
                // the constructor stores that null in _wmiConnection.
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Credential rejection skips the MRU fallback and ends with null straight away.
                LogTool.Log("Failed to authenticate. Error:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Collects distinct, non-blank ServerName values from the per-user console MRU subkeys
        /// under HKEY_CURRENT_USER, in the order the registry enumerates those subkeys; an absent
        /// parent key yields an empty list.
        /// </summary>
        private List<string> GetAllSccmMruServerNames() {
            var mruServerNames = new List<string>();
            // A registry error is logged and the names gathered before it are still returned,
            // since the list lives outside the try.
            try
            {
                // 打开 MRU 的父键
                using (var mruParentKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU"))
                {
                    if (mruParentKey != null)
                    {
                        // 遍历所有 MRU 子键（如 MRU00000001, MRU00000002）
                        foreach (var mruSubKeyName in mruParentKey.GetSubKeyNames())
                        {
                            // OpenSubKey gives null for a subkey that cannot be opened, and the
                            // null-conditional chain below turns that, or a missing ServerName
                            // value, into a skipped entry.
                            using (var mruSubKey = mruParentKey.OpenSubKey(mruSubKeyName))
                            {
                                var serverName = mruSubKey?.GetValue("ServerName")?.ToString();
                                // List.Contains compares ordinally and case-sensitively, so SITE01
                                // and site01 would both be kept and both be tried by Connect.
                                if (!string.IsNullOrWhiteSpace(serverName) && !mruServerNames.Contains(serverName))
                                {
                                    mruServerNames.Add(serverName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to enumerate SCCM MRU server names: " + ex.Message);
            }
            return mruServerNames;
        }

        /// <summary>
        /// Prepares a value for a single-quoted WQL string literal, where backslash is the escape
        /// character: backslashes are doubled first, then each quote gets a backslash, so
        /// C:\Drv\a'b becomes C:\\Drv\\a\'b. Swapping the two steps would double the backslash
        /// added before the quote and leave the quote unescaped. A null value yields null because
        /// the null-conditional operator skips the whole chain.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value?.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        /// <summary>
        ///     Performs querying on SMS_Package class and lists the packages accroding to package id and name
        /// </summary>
        /// <param name="connection"></param>
        public void ListPackages(WqlConnectionManager connection)
        {
            try
            {
                // Lists all packages with no filter; the header goes to the console while each
                // package's ID and name go to LogTool.
                var wqlQuery = "SELECT * FROM SMS_Package";    
                var queryResults = connection.QueryProcessor.ExecuteQuery(wqlQuery);

                Console.WriteLine(" ");
                Console.WriteLine("List of packages:  ");
                Console.WriteLine("-------------------");
                
                foreach (IResultObject package in queryResults)
                    LogTool.Log("Package ID: " + package["PackageID"].StringValue + " Package Name: " +
                                            package["Name"].StringValue);
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to list packages. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
        }


        /// <summary>
        ///     This function creates an SMS_Package object and populates the name, description, source directory flag, 
        ///     source path and package flag. The package is committed with Put() and read back with Get()
        ///     to obtain the package ID.
        /// </summary>
        /// <param name="newPackageName"></param>
        /// <param name="newPackageDescription"></param>
        /// <param name="newPackageSourcePath"></param>
        /// <param name="packageID"></param>
        public bool CreatePackage(string newPackageName, string newPackageDescription, string newPackageSourcePath, out string packageID)
        {
            // Returns true and the server-assigned PackageID on success; on SmsException it
            // returns false with packageID left empty. Other exceptions, such as a
            // NullReferenceException for a null connection, reach the caller.
            bool bSucc = false;
            packageID = "";
            try
            {
                // Retrieve SMS_Package WMI Class
                var newPackage = _wmiConnection.CreateInstance( "SMS_Package");

                // Set the properties of the new package
                newPackage["Name"].StringValue = newPackageName;
                newPackage["Description"].StringValue = newPackageDescription;
                // PkgSourceFlag and PkgFlags get the fixed values 2 and 128; callers cannot choose
                // other source or package flags through this method.
                newPackage["PkgSourceFlag"].IntegerValue = 2;
                newPackage["PkgSourcePath"].StringValue = newPackageSourcePath;
                newPackage["PkgFlags"].IntegerValue = 128;

                // do not use put/getlazy  

                // Commit the new package
                newPackage.Put();

                // Retrieve package ID
                newPackage.Get();
                Console.WriteLine("Created Package ID: {0} Package Name: {1}",
                    newPackage["PackageID"].StringValue, newPackage["Name"].StringValue);

                packageID = newPackage["PackageID"].StringValue;
                LogTool.Log("Created package: " + newPackageName + ", ID: " + packageID);
                bSucc = true;
            }
            catch (SmsException ex)
            { 
                LogTool.Log("Failed to create package. Error: " + ex.Message);          

            }

            return bSucc;
        }

        /// <summary>
        /// Adds a program to an existing package identified by existingPackageID; newMaxRunTime is
        /// written to Duration unchanged and ProgramFlags is a fixed value the caller cannot
        /// override. SmsException gives false, other exceptions propagate.
        /// </summary>
        public bool CreateProgram(string existingPackageID, string newProgramName, string newProgramComment,
            string newProgramCommandLine, int newMaxRunTime)
        {
            bool bSucc = false;
            try
            {
                // Retrieve SMS_Program WMI Class
                var newProgram = _wmiConnection.CreateInstance("SMS_Program");

                newProgram["PackageID"].StringValue = existingPackageID;
                newProgram["ProgramName"].StringValue = newProgramName;
                newProgram["Comment"].StringValue = newProgramComment;
                newProgram["CommandLine"].StringValue = newProgramCommandLine;
                newProgram["Duration"].IntegerValue = newMaxRunTime;
                newProgram["ProgramFlags"].IntegerValue = 135307264;

                // Commit the new Package's properties to the new package
                newProgram.Put();
                // Success means Put returned without an SmsException; the program is not read back
                // from the server.
                bSucc = true;
                LogTool.Log("Created program: " + newProgramName);
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to create program. Error: " + ex.Message);
            }

            return bSucc;
        }

        /// <summary>
        ///     This method takes an SMSWmiconnection object and modifies the package description
        ///     and manufacturer by retrieving the SMS_Package object, modifying it and calling Put().
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="existingPackageID"></param>
        public void ModifyPackage(WqlConnectionManager connection, string existingPackageID)
        {
            // Prepends a fixed sentence to the current Description, so repeated calls stack it: a
            // description X becomes the sentence followed by X after one call and two copies
            // followed by X after two. Manufacturer is overwritten with a constant.
            try
            {
                // return the sms_package instance that was requested by a query.
                var package = connection.GetInstance("SMS_Package.PackageID='" + EscapeWql(existingPackageID) + "'");

                // modify the objects properties
                package["Description"].StringValue = "This package has been modified. " +
                                                     package["Description"].StringValue;
                package["Manufacturer"].StringValue = "BRIVERIA";

                // issue the change on the management point
                package.Put();
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to delete package. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
        }


        /// <summary>
        ///     Delete the sms_package instance with the specified packageID.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="existingPackageID"></param>
        public void DeletePackage(WqlConnectionManager connection, string existingPackageID)
        {
            // The instance is fetched before deleting so its ID and name can be logged; an
            // SmsException from the lookup or the delete is logged and not rethrown.
            try
            {
                var package = connection.GetInstance("SMS_Package.PackageID='" +
                                    EscapeWql(existingPackageID) + "'");
                LogTool.Log("Deleting Package ID: " + package["PackageID"].StringValue + 
                    " Package Name: " + package["Name"].StringValue);

                package.Delete();
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to delete package. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
        }

        /// <summary>
        /// Imports one INF through SMS_Driver.CreateFromINF, enables it, adds a display name and
        /// returns its CI_ID, or 0 on SmsException; other exceptions, such as an XmlException from
        /// GetDriverName, propagate. path is the folder and name the INF file inside it.
        /// </summary>
        public int ImportInfDriver(string path, string name) 
        {
            int driverCiID = 0;
            try
            {
                // get driver information (SMS_Driver class)
                var inParameters = new Dictionary<string, object>();
                inParameters.Add("DriverPath", path);
                inParameters.Add("INFFile", name);
                // CreateFromINF is called as a class method with DriverPath and INFFile; its
                // Driver output value is turned into a writable instance on the next line and
                // saved by Put below.
                var createFromInfResults = _wmiConnection.ExecuteMethod("SMS_Driver", "CreateFromINF", inParameters);
                var driverWmiObject = _wmiConnection.CreateInstance(createFromInfResults["Driver"].ObjectValue);
                driverWmiObject["IsEnabled"].BooleanValue = true;
                // The existing LocalizedInformation array is read, extended with one entry and
                // written back with SetArrayItems, which sets the array property as a whole.
                var localizedInformations = driverWmiObject.GetArrayItems("LocalizedInformation");
                var localizedInformation = _wmiConnection.CreateEmbeddedObjectInstance("SMS_CI_LocalizedProperties");
                localizedInformation["DisplayName"].StringValue = GetDriverName(driverWmiObject);
                // The locale ID and the empty description are fixed; the display name is the first
                // non-empty DisplayName Text in the driver's SDM XML, or its CI_UniqueID when
                // there is none.
                localizedInformation["LocaleID"].IntegerValue = 1033;
                localizedInformation["Description"].StringValue = "";
                localizedInformations.Add(localizedInformation);
                driverWmiObject.SetArrayItems("LocalizedInformation", localizedInformations);
                driverWmiObject.Put();
                // Get after Put reloads the stored object so that GetDriverCI_ID reads the CI_ID
                // as saved on the server.
                driverWmiObject.Get();
                driverCiID = GetDriverCI_ID(driverWmiObject);
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to import driver: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }

            return driverCiID;

        }

        // 导入驱动程序，并获取driver在configmanager中的唯一ID
        private bool ImportInfDriver(string path, string name, out string duplicateObjectId)
        {
            // Variant used by the folder-based CreateDriverPackage: it saves the driver but does
            // not read back its CI_ID, which the caller then looks up by folder and file name. On
            // SmsException it returns false and tries to extract the conflicting object's
            // identifier from the error details for the caller's fallback lookup.
            bool bSucc = false;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Cleared up front so failure paths without a parsed identifier hand back an empty
            // string.
            duplicateObjectId = "";
            try
            {
                // get driver information (SMS_Driver class)
                var inParameters = new Dictionary<string, object>();
                inParameters.Add("DriverPath", path);
                inParameters.Add("INFFile", name);
                var createFromInfResults = _wmiConnection.ExecuteMethod("SMS_Driver", "CreateFromINF", inParameters);
                var driverWmiObject = _wmiConnection.CreateInstance(createFromInfResults["Driver"].ObjectValue);
                driverWmiObject["IsEnabled"].BooleanValue = true;
                var localizedInformations = driverWmiObject.GetArrayItems("LocalizedInformation");
                var localizedInformation = _wmiConnection.CreateEmbeddedObjectInstance("SMS_CI_LocalizedProperties");
                localizedInformation["DisplayName"].StringValue = GetDriverName(driverWmiObject);
                localizedInformation["LocaleID"].IntegerValue = 1033;
                localizedInformation["Description"].StringValue = "";
                localizedInformations.Add(localizedInformation);
                driverWmiObject.SetArrayItems("LocalizedInformation", localizedInformations);                
                driverWmiObject.Put();
                // True is set only after Put succeeds; the elapsed time is logged on success,
                // while on SmsException the stopwatch is stopped but its time is not logged.
                bSucc = true;

                sw.Stop();
                LogTool.Log($"ImportInfDriver {name} cost time:{sw.Elapsed}");
            }
            catch (SmsException ex)
            {
                sw.Stop();
                LogTool.Log("Failed to import driver path:" + path + " , name:" + name);
                LogTool.Log("message: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);

                // Matches ObjectInfo, optional spaces, an equals sign, optional spaces, then a
                // double-quoted value, capturing everything up to the next quote; details
                // containing ObjectInfo = "ABC/DEF" yield ABC/DEF. Only the first occurrence is
                // used.
                var regex = new Regex(@"ObjectInfo\s*=\s*""([^""]*)""");
                var match = regex.Match(ex.Details);
                if (match.Success)
                {
                    // The captured text goes back as duplicateObjectId, and the caller uses it as
                    // a CI_UniqueID for GetDriverCI_IDFromCIUniqueID.
                    duplicateObjectId = match.Groups[1].Value;
                }
                else
                {
                    LogTool.Log("未找到 ObjectInfo 的值。");
                }
              
            }
            catch (Exception ex)
            {
                // Other exceptions, including an XmlException from GetDriverName, are logged and
                // give false with an empty duplicateObjectId.
                LogTool.Log(ex);
            }

            return bSucc;
        }

        /// <summary>
        /// Parses the driver's SDMPackageXML and returns the Text attribute of the first
        /// DisplayName element, in document order, whose Text is present and non-empty; with none
        /// it falls back to CI_UniqueID. Invalid XML makes LoadXml throw an XmlException, which
        /// this method does not catch.
        /// </summary>
        public string GetDriverName(IResultObject driver)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(driver.Properties["SDMPackageXML"].StringValue);
            XmlNodeList nodes = doc.GetElementsByTagName("DisplayName");
            foreach (XmlNode node in nodes)
            {
                // GetElementsByTagName yields elements, whose Attributes collection is not null,
                // so a missing Text attribute just makes the indexer return null and the element
                // is skipped.
                if (node != null &&
                    node.Attributes["Text"] != null &&
                    !string.IsNullOrEmpty(node.Attributes["Text"].Value))
                {
                    return node.Attributes["Text"].Value;
                }
            }

            return driver["CI_UniqueID"].StringValue;
        }

        /// <summary>
        /// ImportInfDriver calls this after Put and Get, so the value read is the CI_ID saved on
        /// the server.
        /// </summary>
        public int GetDriverCI_ID(IResultObject driver)
        {
            return driver["CI_ID"].IntegerValue;
        }

        /// <summary>
        ///     This method enables the driver give a driver ID. Note this driver
        ///     is already added to the driver repository.
        /// </summary>
        /// <param name="driverID"></param>
        /// <param name="enableDriver">set this to true to enable the driver</param>
        public void EnableDriver(WqlConnectionManager connection,int driverID, bool enableDriver)
        {
            try
            {
                // Uses the connection argument rather than _wmiConnection; CI_ID is a numeric key,
                // so it is appended without quotes or escaping.
                IResultObject wmiDriver = connection.GetInstance(
                    "SMS_Driver.CI_ID=" + driverID);
                wmiDriver["IsEnabled"].BooleanValue = enableDriver;
                wmiDriver.Put();                      
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed: " + ex.Message);
                // A failure is logged and rethrown here, so callers see the SmsException, whereas
                // DeleteDriver swallows it.
                throw;
            }
         }

        /// <summary>
        ///     This method deletes a driver give its driver id.
        /// </summary>
        /// <param name="driverID"></param>
        public void DeleteDriver(WqlConnectionManager connection, int driverID)
        {
            try
            {
                // An SmsException from the lookup or the delete is logged and swallowed, so the
                // caller gets no sign of failure.
                IResultObject wmiDriver = connection.GetInstance(
                    "SMS_Driver.CI_ID=" + driverID);
                wmiDriver.Delete();
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to delete driver: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
        }

        /// <summary>
        ///     This method creates a driver package give driver ID.
        /// </summary>
        /// <param name="driverId"></param>
        /// <param name="newPackageName"></param>
        /// <param name="newPackageDescription"></param>
        /// <param name="newPackageSourcePath"></param>
        public bool CreateDriverPackage(int driverId, string newPackageName, string newPackageDescription, string newPackageSourcePath)
        {
            // Builds a driver package holding one driver's content. The source-path check runs on
            // the local file system and its DirectoryNotFoundException is not caught, since only
            // SmsException is handled; an SmsException gives false, possibly after the package has
            // already been saved.
            bool bSucc = false;
            try
            {
                if (!Directory.Exists(newPackageSourcePath))
                {
                    throw new DirectoryNotFoundException("Package source path does not exist");
                }

                var package = _wmiConnection.CreateInstance("SMS_DriverPackage");
                // The driver is fetched before the package is saved; only its ContentSourcePath is
                // used, as the single source path passed to AddDriverContent.
                var driver = _wmiConnection.GetInstance("SMS_Driver.CI_ID=" + driverId);
                package["Name"].StringValue = newPackageName;
                package["Description"].StringValue = newPackageDescription;
                package["PkgSourceFlag"].IntegerValue = 2;
                package["PkgSourcePath"].StringValue = newPackageSourcePath;
                package.Put();
                package.Get();

                var contentIds = new List<int>();
                // SMS_CIToContent links a driver CI to zero or more content IDs; all of them are
                // sent, together with the driver's one source path.
                var query = "Select * from SMS_CIToContent where CI_ID=" + driverId;
                // execute the query and obtain the results into object collection
                var driverQueryResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject driverInstance in driverQueryResults)
                {
                    contentIds.Add(driverInstance["ContentID"].IntegerValue);
                }

                var packageSources = new List<string> {driver["ContentSourcePath"].StringValue};

                Dictionary<string, object> inParams = new Dictionary<string, object>();

                // Specify the needed input parameters
                inParams.Add("bRefreshDPs", true);
                inParams.Add("ContentIDs", contentIds.ToArray());
                inParams.Add("ContentSourcePath", packageSources.ToArray());

                package.ExecuteMethod("AddDriverContent", inParams);
                bSucc = true;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to create package. Error: " + ex.Details);           
            }

            return bSucc;
        }

        // 创建驱动包
        public bool CreateDriverPackage(List<string> driverSrcFolderPathList, string newPackageName, 
            string newPackageDescription, string newPackageSourcePath,
            CancellationToken cancellationToken, out string packageID)
        {
            // Imports the *.inf files found recursively under each folder, resolves each to a
            // driver CI_ID, creates one SMS_DriverPackage and adds the resolved drivers' content
            // to it. Returns true with packageID set on success; SmsException gives false, while
            // DirectoryNotFoundException, TaskCanceledException, the unresolved-driver Exception
            // and handler exceptions propagate. Nothing here removes drivers or a package created
            // before a later failure.
            bool bSucc = false;
            packageID = "";
            try
            {
                // Checked on the local file system before any import, so a missing package folder
                // fails before the server is touched.
                if (!Directory.Exists(newPackageSourcePath))
                {
                    throw new DirectoryNotFoundException("Package source path does not exist");
                }

                List<FileInfo> infFileInfoList = new List<FileInfo>();
                // Maps each resolved CI_ID to the content folder later passed to AddDriverContent;
                // the first folder seen for a CI_ID is kept.
                var driverDic = new Dictionary<int, string>();
                foreach (var driverSrcFolderPath in driverSrcFolderPathList)
                {
                    LogTool.Log("Find inf filess in "+ driverSrcFolderPath);
                    var dir = new DirectoryInfo(driverSrcFolderPath);
                    // AllDirectories searches every subfolder; a missing source folder makes
                    // GetFiles throw DirectoryNotFoundException, which propagates to the caller.
                    FileInfo[] files = dir.GetFiles("*.inf", SearchOption.AllDirectories);
                    infFileInfoList.AddRange(files);
                }
                // The total is fixed before the loop, so with two folders holding 3 and 2 INF
                // files the progress reports run from (1, 5) to (5, 5).
                var totalFiles = infFileInfoList.Count();
                for (var i = 0; i < infFileInfoList.Count(); i++)
                {
                    // Cancellation is checked before each INF, so an import already in progress
                    // when cancellation is requested still completes.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    FileInfo fileInfo = infFileInfoList[i];
                    var fullName = fileInfo.FullName;
                    var directoryName = fileInfo.Directory.FullName;
                    var name = fileInfo.Name;
                    int driverId = 0;

                    string tmpCIUniqueID = "";
                    // Normal path: the import succeeded, so the new driver is found by its content
                    // folder and INF file name.
                    if (ImportInfDriver(directoryName, name, out tmpCIUniqueID))
                    {
                        // The lookup compares ContentSourcePath exactly, so directoryName has to
                        // equal the path the provider stored for this import.
                        driverId = GetDriverCI_IDFromDriverContentSource(directoryName, name);
                    }
                    else
                    {
                        // 如果导入失败，再尝试根据DriverCIUniqeID查询出该驱动的driverId，并使用sccm中已经存在了的驱动内容所在的路径
                        var contentSourcePathInSCCM = "";
                        // Fallback for an import the provider rejected: tmpCIUniqueID holds the
                        // ObjectInfo value parsed from the error, or an empty string, and the
                        // existing driver's CI_ID and server-side content path are looked up by
                        // it.
                        driverId = GetDriverCI_IDFromCIUniqueID(tmpCIUniqueID, out contentSourcePathInSCCM);
                        // The local folder is replaced by the path the provider already holds for
                        // that driver, so AddDriverContent points at the stored content rather
                        // than this local copy.
                        directoryName = contentSourcePathInSCCM;
                    }

                    
                    // A CI_ID of 0 means neither the post-import lookup nor the fallback found a
                    // driver; that aborts the whole run with a plain Exception, which the
                    // SmsException catch below does not handle.
                    if (driverId != 0)
                    {
                        // The same driver can be reached from several INF files or folders; only
                        // the first pairing is kept, so its content IDs are queried once.
                        if (!driverDic.ContainsKey(driverId)) {
                            driverDic.Add(driverId, directoryName);
                        }  
                    }
                    else
                    {
                        Console.WriteLine("Failed to import driver: " + fullName);
                        throw new Exception("Failed to import driver: " + fullName);
                    }

                    // Progress is reported after each INF resolves, whether it was newly imported
                    // or matched a driver that already existed.
                    if (PackageGenerateProgress != null) {
                        PackageGenerateProgress(i+1, totalFiles);
                    }
                }

                // Checked again before the package is created, so cancelling during the last
                // import leaves no new package.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Same package setup as the single-driver overload: Put saves it and Get reloads
                // it so PackageID can be read.
                var package = _wmiConnection.CreateInstance("SMS_DriverPackage");
                package["Name"].StringValue = newPackageName;
                package["Description"].StringValue = newPackageDescription;
                package["PkgSourceFlag"].IntegerValue = 2;
                package["PkgSourcePath"].StringValue = newPackageSourcePath;
                package.Put();
                package.Get();
                sw.Stop();
                Console.WriteLine("Created Driver Package ID: {0} Package Name: {1}",
                    package["PackageID"].StringValue, package["Name"].StringValue);
                // packageID is set before content is added, so the caller still receives the ID
                // when a later SmsException makes the method return false.
                packageID = package["PackageID"].StringValue;
                LogTool.Log("Created package: " + newPackageName + ", ID: " + packageID);

                var contentIDs = new List<int>();
                var packageSources = new List<string>();


                //查询出所有导入的驱动的ContentID
                driverDic.Keys.ToList().ForEach(driverId => 
                {
                    var driver = _wmiConnection.GetInstance("SMS_Driver.CI_ID=" + driverId);
                    //查询出所有驱动对应的ContentID
                    var query = "Select * from SMS_CIToContent where CI_ID=" + driverId;
                 
                    // execute the query and obtain the results into object collection
                    var driverQueryResults =
                        _wmiConnection.QueryProcessor.ExecuteQuery(query);

                    // Content IDs are gathered per driver in the key order of driverDic; each
                    // driver contributes zero or more IDs but exactly one entry in packageSources.
                    foreach (IResultObject driverInstance in driverQueryResults)
                    {
                        // A cancellation here comes after the package was saved, so that package
                        // remains on the server without the drivers' content.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            throw new TaskCanceledException();
                        }
                        contentIDs.Add(driverInstance["ContentID"].IntegerValue);
                    }
                    packageSources.Add(driverDic[driverId]);
                });

                // Restart reuses the stopwatch to time only the AddDriverContent call; the earlier
                // package-creation timing is measured but not logged.
                sw.Restart();
                Dictionary<string, object> inParams = new Dictionary<string, object>();

                // Specify the needed input parameters
                inParams.Add("bRefreshDPs", true);
                inParams.Add("ContentIDs", contentIDs.ToArray());
                inParams.Add("ContentSourcePath", packageSources.ToArray());

                // Last cancellation check; once ExecuteMethod has started, cancellation is no
                // longer observed.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                package.ExecuteMethod("AddDriverContent", inParams);
                sw.Stop();
                LogTool.Log($"AddDriverContent to SMS_DriverPackage cost time:{sw.Elapsed}");
                bSucc = true;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }

            return bSucc;
        }

        /// <summary>
        /// Returns the CI_ID of the first driver whose DriverVersion equals version, or 0 when none
        /// matches or the query fails; with several matches, the result order of the provider
        /// decides which one is returned.
        /// </summary>
        private int GetDriverCI_IDFromDriverVersion(string version)
        {
            int driverId = 0;
            try
            {
                string query = string.Format("Select * from SMS_Driver where DriverVersion='{0}'", EscapeWql(version));

                // execute the query and obtain the results into object collection
                var driverQuery =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);


                Console.WriteLine(" ");
                Console.WriteLine("Update Content Is Downloaded.");
                Console.WriteLine("Query: " + query);
                Console.WriteLine("--------------------------------------------------------");

                foreach (IResultObject driver in driverQuery)
                {
                    Console.WriteLine();
                    Console.WriteLine("CI_ID:      " + driver["CI_ID"].IntegerValue);
                    Console.WriteLine("DriverVersion:      " + driver["DriverVersion"].StringValue);

                    driverId = driver["CI_ID"].IntegerValue;
                    break;
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
            }

            return driverId;
        }

        /// <summary>
        /// Scans all driver packages and returns the PackageID of the first whose Name equals
        /// driverPackageName exactly and case-sensitively, or an empty string; every package seen
        /// before the match is printed to the console.
        /// </summary>
        public string GetDriverPackageID(string driverPackageName)
        {
            string packageID = "";
            try
            {

                // specify what to query. Note that the language is SQL-like
                string query = "SELECT * FROM SMS_DriverPackage";

                // execute the query and obtain the results into object collection
                var queryResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);


                // Output the properties. Note that the results contain 
                // objects that represent the WMI class requested
                foreach (IResultObject gotSMSPackage in queryResults)
                {
                    Console.WriteLine("Driver Package ID: " + gotSMSPackage["PackageID"].StringValue);
                    Console.WriteLine("Name: " + gotSMSPackage["Name"].StringValue);
                    Console.WriteLine("Description: " + gotSMSPackage["Description"].StringValue);
                    Console.WriteLine("Manufacturer: " + gotSMSPackage["Manufacturer"].StringValue);
                    Console.WriteLine();

                    if (gotSMSPackage["Name"].StringValue == driverPackageName)
                    {
                        packageID = gotSMSPackage["PackageID"].StringValue;
                        break;
                    }
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
            }


            return packageID;
        }


        /// <summary>
        /// Finds a task-sequence package by exact, case-sensitive Name among all
        /// SMS_TaskSequencePackage instances and returns the first match or null; an exception is
        /// logged and also yields null.
        /// </summary>
        private IResultObject GetTaskSequencePackage(string name)
        {
            IResultObject result = null;
            try
            {
                var collection = _wmiConnection.QueryProcessor.ExecuteQuery("select * from SMS_TaskSequencePackage");
                // Get reloads each result in full before Name and Sequence are printed, which
                // costs one extra provider round trip per package scanned.
                foreach (IResultObject  package in collection)
                {
                    package.Get();
                    Console.WriteLine(package["Name"].StringValue);
                    Console.WriteLine(package["Sequence"].StringValue);
                    Console.WriteLine();
                    if (package["Name"].StringValue == name)
                    {
                        result = package;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to create Task Sequence: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Calls the class method GetSequence with the package and returns the TaskSequence
        /// embedded object, the editable form of the package's steps; an exception is logged and
        /// yields null.
        /// </summary>
        private IResultObject ReadTaskSequence(IResultObject taskSequencePackage)
        {
            try
            {
                var parameters = new Dictionary<string, object>();
                     
                parameters.Add("TaskSequencePackage", taskSequencePackage);
                var result = _wmiConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters);
                return result.GetSingleItem("TaskSequence");
            }
            catch (Exception ex)
            {
                LogTool.Log("failed to hydrate: " + ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Saves taskSequence into taskSequencePackage through the class method SetSequence and
        /// returns that method's output, whose SavedTaskSequencePackagePath is logged. SmsException
        /// yields null and other exceptions propagate; callers treat null as failure.
        /// </summary>
        private IResultObject SetTaskSequence(IResultObject taskSequencePackage, IResultObject taskSequence)
        {
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("TaskSequence", taskSequence);
                parameters.Add("TaskSequencePackage", taskSequencePackage);
                IResultObject response = _wmiConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);
                LogTool.Log(response["SavedTaskSequencePackagePath"].StringValue);
                return response;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to Set TaskSequence: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }

            return null;
        }

        /// <summary>
        /// Returns the Name of all task-sequence packages in provider order, reloading each object
        /// with Get first; an error is logged and the names gathered so far are returned.
        /// </summary>
        public List<string> GetTaskSequenceNameList()
        {
            List<string> result = new List<string>();
            try
            {
                var collection = _wmiConnection.QueryProcessor.ExecuteQuery("select * from SMS_TaskSequencePackage");
                foreach (IResultObject package in collection)
                {
                    package.Get();
                    result.Add(package["Name"].StringValue);

                }
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to GetTaskSequenceNameList: " + ex.Message);
            }

            return result;
        }
        /// <summary>
        /// Creates a package holding an empty SMS_TaskSequence; the package is saved through
        /// SetSequence rather than Put, and the returned object is the local instance, so
        /// provider-assigned values such as PackageID are not read back here.
        /// </summary>
        public IResultObject CreateTaskSequencePackage(string name, string description)
        {
            try
            {
                var sequence = _wmiConnection.CreateInstance("SMS_TaskSequence");

                var parameters = new Dictionary<string, object>();
                
                var taskSequencePackage = _wmiConnection.CreateInstance("SMS_TaskSequencePackage");
                taskSequencePackage["Name"].StringValue = name;
                taskSequencePackage["Description"].StringValue = description;
                // Category is a fixed text, while name and description come from the caller.
                taskSequencePackage["Category"].StringValue = "A custom category";
 
                if (SetTaskSequence(taskSequencePackage, sequence) == null)
                {
                    return null;
                }
                return taskSequencePackage;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to create Task Sequence: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }

            return null;
        }

        /// <summary>
        /// Appends an apply-driver-package step to the end of the named task sequence and returns
        /// true only when SetSequence returns output. If ReadTaskSequence returns null,
        /// GetArrayItems throws NullReferenceException, which the general catch logs, giving false.
        /// </summary>
        public bool AddTaskSequenceActionApplyDriverPackage(string taskSequencePackageName, string name, string description, string driverPackageID)
        {
            bool bSucc = false;
            try
            {
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                var taskSequence = ReadTaskSequence(taskSequencePackage);

                // The step is an embedded object: it reaches the server only as part of the
                // sequence saved by SetTaskSequence.
                var action = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyDriverPackageAction");
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["DriverPackageID"].StringValue = driverPackageID;
                action["ContinueOnError"].BooleanValue = false;

                // Steps is rewritten as a whole, so the new action lands after the existing
                // top-level steps; this method offers no way to insert it elsewhere or inside a
                // group.
                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(action);

                taskSequence.SetArrayItems("Steps", steps);
                bSucc = SetTaskSequence(taskSequencePackage, taskSequence) != null;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }

            return bSucc;
        }


        /// <summary>
        /// Same read, append and save pattern as the driver-package step, here adding an
        /// install-package step for programName in packageID; returns the local action object on
        /// success or null on failure.
        /// </summary>
        public IResultObject AddTaskSequenceActionInstallPackage(string taskSequencePackageName, string name, string description, string packageID, string programName)
        {
            try
            {
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                var taskSequence = ReadTaskSequence(taskSequencePackage);

                var action = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["ProgramName"].StringValue = programName;
                action["PackageID"].StringValue = packageID;
                action["ContinueOnError"].BooleanValue = false;

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(action);

                taskSequence.SetArrayItems("Steps", steps);
                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }
                return action;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                LogTool.Log(ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }
            return null;
        }

        /// <summary>
        /// Appends an enabled restart step with a fixed Target value using the same read, append
        /// and save pattern; returns null on failure.
        /// </summary>
        public IResultObject AddTaskSequenceActionReboot(string taskSequencePackageName, string name, string description)
        {
            try
            {
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                var taskSequence = ReadTaskSequence(taskSequencePackage);

                var action = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RebootAction");
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["Enabled"].BooleanValue = true;
                action["ContinueOnError"].BooleanValue = false;
                action["Target"].StringValue = "HD";

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(action);

                taskSequence.SetArrayItems("Steps", steps);
                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }

                return action;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }
            return null;
        }

        /// <summary>
        /// Appends a command-line step whose output is stored in outputVariableName. Here an
        /// SmsException is rethrown and a NullReferenceException from a missing sequence is not
        /// caught; only a SetSequence failure, reported as null by SetTaskSequence, returns null.
        /// </summary>
        public IResultObject AddTaskSequenceActionCommandLine(string taskSequencePackageName, string name, string description, string commandLine, string outputVariableName)
        {
            try
            {
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                var taskSequence = ReadTaskSequence(taskSequencePackage);

                var action = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");
                action["CommandLine"].StringValue = commandLine;
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["Enabled"].BooleanValue = true;
                action["ContinueOnError"].BooleanValue = false;
                action["OutputVariableName"].StringValue = outputVariableName;

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(action);

                taskSequence.SetArrayItems("Steps", steps);
                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }

                return action;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Appends a step setting variableName to variableValue; as in the command-line variant, an
        /// SmsException is logged with its details and rethrown, and other exceptions propagate.
        /// </summary>
        public IResultObject AddTaskSequenceActionSetVariable(string taskSequencePackageName, string name, string description, string variableName, string variableValue)
        {
            try
            {
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                var taskSequence = ReadTaskSequence(taskSequencePackage);

                var action = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetVariableAction");
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["Enabled"].BooleanValue = true;
                action["ContinueOnError"].BooleanValue = false;
                action["VariableName"].StringValue = variableName;
                action["VariableValue"].StringValue = variableValue;

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(action);

                taskSequence.SetArrayItems("Steps", steps);
                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }

                return action;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                LogTool.Log(ex.Details);
                throw;
            }
        }

        /// <summary>
        /// Finds the driver whose ContentSourcePath and DriverINFFile both equal the given values
        /// and returns its CI_ID, or 0. Both values are escaped because Windows paths contain
        /// backslashes, which WQL treats as escapes: a folder C:\Drv\Net is sent as C:\\Drv\\Net.
        /// </summary>
        private int GetDriverCI_IDFromDriverContentSource(string contentSource, string infName)
        {
            int driverId = 0;
            try
            {
                var strEscapeContentSourcePath = EscapeWql(contentSource);
                string query = string.Format("Select * from SMS_Driver where ContentSourcePath='{0}' and DriverINFFile = '{1}'",strEscapeContentSourcePath,EscapeWql(infName));

                // execute the query and obtain the results into object collection
                var driverQuery =
                     _wmiConnection.QueryProcessor.ExecuteQuery(query);


                Console.WriteLine(" ");
                Console.WriteLine("Update Content Is Downloaded.");
                Console.WriteLine("Query: " + query);
                Console.WriteLine("--------------------------------------------------------");

                // Only the first result is used; if the same folder and INF name were imported
                // more than once, the provider's result order decides which CI_ID is returned.
                foreach (IResultObject driver in driverQuery)
                {
                    Console.WriteLine();
                    Console.WriteLine("CI_ID:      " + driver["CI_ID"].IntegerValue);
                    Console.WriteLine("DriverVersion:      " + driver["DriverVersion"].StringValue);

                    driverId = driver["CI_ID"].IntegerValue;
                    break;
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
            }

            return driverId;
            
        }

        /// <summary>
        /// Looks up an existing driver by CI_UniqueID and returns its CI_ID and ContentSourcePath,
        /// or 0 and an empty path. The folder-based CreateDriverPackage calls it with the
        /// identifier parsed from a failed import, which is empty when nothing was parsed.
        /// </summary>
        private int GetDriverCI_IDFromCIUniqueID(string uniqueID,out string contentSourcePath)
        {
            int driverId = 0;
            contentSourcePath = "";
            try
            {
                string query = string.Format("Select * from SMS_Driver where CI_UniqueID='{0}' ", EscapeWql(uniqueID));

                // execute the query and obtain the results into object collection
                var driverQuery =
                     _wmiConnection.QueryProcessor.ExecuteQuery(query);


                Console.WriteLine(" ");
                Console.WriteLine("Update Content Is Downloaded.");
                Console.WriteLine("Query: " + query);
                Console.WriteLine("--------------------------------------------------------");

                foreach (IResultObject driver in driverQuery)
                {
                    Console.WriteLine();
                    Console.WriteLine("CI_ID:      " + driver["CI_ID"].IntegerValue);
                    Console.WriteLine("DriverVersion:      " + driver["DriverVersion"].StringValue);

                    driverId = driver["CI_ID"].IntegerValue;
                    // contentSourcePath is read from the same row as the CI_ID, so the caller
                    // pairs the driver with the content folder the provider holds for it.
                    contentSourcePath = driver["ContentSourcePath"].StringValue;
                    break;
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log("Failed to run queries. Error: " + ex.Message);
            }

            return driverId;

        }

        /// <summary>
        /// Returns Name, CollectionID and MemberCount for all collections of the given type; the
        /// enum is cast to its integer, so a member with value 2 produces CollectionType = 2 in the
        /// query. SmsException yields the list built so far and other exceptions propagate.
        /// </summary>
        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            List<SMSCollection> Groups = new List<SMSCollection>();

            try
            {
                var query = $"SELECT * FROM SMS_Collection WHERE CollectionType = {(int)collectionType}";

                // execute the query and obtain the results into object collection
                var queryResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);

                // Output the properties. Note that the results contain 
                // objects that represent the WMI class that was requested 
                foreach (IResultObject group in queryResults)
                {
                    string name = group["Name"].StringValue;
                    string collectionId = group["CollectionID"].StringValue;
                    int memberCount = group["MemberCount"].IntegerValue;

                    Groups.Add(new SMSCollection
                    {
                        Name = name,
                        CollectionID = collectionId,
                        MemberCount = memberCount
                    });
               }
               
            }
            catch (SmsException ex)
            {
                LogTool.Log("Error querying device groups: " + ex.Message);
            }

            return Groups;
        }

        /// <summary>
        /// Lists all servers holding the distribution point role together with their site codes,
        /// matching the role by its literal name. Errors are logged and the entries read before
        /// them are still returned.
        /// </summary>
        public List<DistributionPointInfo> GetDistributionPoints()
        {
            List<DistributionPointInfo> dps = new List<DistributionPointInfo>();

            try
            {
                var query = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' ";

                // execute the query and obtain the results into object collection
                var queryResults =
                   _wmiConnection.QueryProcessor.ExecuteQuery(query);


                // Output the properties. Note that the results contain 
                // objects that represent the WMI class that was requested 

                try
                {
                    foreach (IResultObject distributionPoint in queryResults)
                    {
                        DistributionPointInfo instance = new DistributionPointInfo
                        {
                            ServerName = distributionPoint["ServerName"].StringValue,
                            SiteCode = distributionPoint["SiteCode"].StringValue
                        };
                        dps.Add(instance);
                    }
                }
                catch (SmsException ex)
                {
                    LogTool.Log("Error querying Distribution Point: " + ex.Message);
                    LogTool.Log(ex.Details);
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Error querying Distribution Point: " + ex.Message);
                LogTool.Log(ex.Details);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }

            return dps;
        }

        /// <summary>
        /// Advertises the named task-sequence package to one collection, returning false when the
        /// package is not found or on SmsException. Each call that finds the package creates a new
        /// advertisement, and all of them share the same fixed AdvertisementName.
        /// </summary>
        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess)
        {
            bool bSucc = false;
            try
            {
                var packageID = "";
                var taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                if (taskSequencePackage == null)
                {
                    return bSucc;
                }

                packageID = taskSequencePackage["PackageID"].StringValue;
                var advertisement = _wmiConnection.CreateInstance("SMS_Advertisement");
                advertisement["PackageID"].StringValue = packageID;
                advertisement["AdvertisementName"].StringValue = "Deploy Task Sequence";
                advertisement["CollectionID"].StringValue = collectionId;
                // The program name is the literal * instead of a named program of the package.
                advertisement["ProgramName"].StringValue = "*";
                advertisement["OfferType"].IntegerValue = 0;
                advertisement["Comment"].StringValue = "Deploying task sequence";
                // Availability starts one minute after the current local time, so a call at
                // 10:00:00 gives 10:01:00.
                advertisement["PresentTime"].DateTimeValue = DateTime.Now.AddMinutes(1);
                advertisement["RemoteClientFlags"].IntegerValue = 41728;
                // isHideInstallProcess only switches between two fixed AdvertFlags values;
                // RemoteClientFlags and the other fields are the same for both.
                advertisement["AdvertFlags"].IntegerValue = isHideInstallProcess ? 35192864 : 43581472;
                advertisement["AssignedScheduleEnabled"].BooleanValue = true;

                advertisement.Put();
                bSucc = true;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Error deploying task sequence: " + ex.Message);
                LogTool.Log(ex.Details);
            }

            return bSucc;
        }
        /// <summary>
        /// Assigns a package to the distribution point identified by siteCode and serverName. An
        /// empty or null package ID returns false without contacting the server; SmsException
        /// yields false and other exceptions propagate.
        /// </summary>
        public bool AssignPackageToDistributionPoint(string existingPackageID, string siteCode,string serverName)
        {
            bool bSucc = false;
            if (string.IsNullOrEmpty(existingPackageID))
            {
                return bSucc;
            }

            try
            {
                // Create DistributionPoint object with the only two properties needed
                var distpoint = _wmiConnection.CreateInstance("SMS_DistributionPoint");

                distpoint["PackageID"].StringValue = existingPackageID;

                //get the rest of the properties by query
                var query = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND SiteCode='"+ EscapeWql(siteCode) + "' AND ServerName='"+ EscapeWql(serverName) + "'";

                // If no distribution point matches, the loop does nothing and the assignment is
                // still saved with only PackageID set; with several matches, the last one's NAL
                // path and site code are kept.
                var queryResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);

                // Output the properties. Note that the results contain 
                // objects that represent the WMI class that was requested 
                foreach (IResultObject distributionPoint in queryResults)
                {
                    Console.WriteLine(distributionPoint["SiteCode"].StringValue);
                    // ServerNALPath is copied from the role record's NALPath, which is what ties
                    // this assignment to that particular server.
                    distpoint["ServerNALPath"].StringValue = distributionPoint["NALPath"].StringValue;
                    distpoint["SiteCode"].StringValue = distributionPoint["SiteCode"].StringValue;
                    distpoint["RefreshNow"].BooleanValue = true;
                }

                // Commit the new package's properties to the new package
                distpoint.Put();

                LogTool.Log("Assigned package: " + distpoint["PackageID"].StringValue);
                bSucc = true;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to create package. Error: " + ex.Message);
                LogTool.Log(ex.Details);
            }

            return bSucc;
        }


        #region Configuration Baseline

        /// <summary>
        /// Creates an BRIVERIA Enroll BaseLine
        /// </summary>
        /// <param name="baselineName"></param> The name need to input by user
        /// <param name="setBaselineInfo"></param>
        /// <param name="isDeploy"></param>
        /// <param name="collections"></param>
        /// <returns></returns>
        public bool CreateBriveriaEnrollBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            // Builds a script from setBaselineInfo, stores a new baseline, creates a script
            // configuration item from it, adds that item to the baseline, stores the baseline
            // again and, when isDeploy is true, deploys it to each collection. An exception is
            // logged and gives false, and objects stored before the failure stay on the server.
            bool bSucc = false;
            string configurationItemName = $"Authentication for Baseline - {baselineName}";
            string configurationItemDescription = $"BRIVERIA BIOS Authentication";
            try
            {
                // The parser returns the script as lines; AppendLine joins them with
                // Environment.NewLine and ends the last line with one as well.
                List<string> scriptLines = new BriveriaScriptParser().CreateNewBaseLineScirpt(setBaselineInfo);
                StringBuilder sb = new StringBuilder();
                foreach (string line in scriptLines)
                {
                    sb.AppendLine(line);
                }

                BaselineConfigurationItem configurationBaseline = null;
                    #region 创建认证项目 & 基准

                    // The baseline is stored empty here and stored again below once the item
                    // reference is added; if this step fails nothing else runs and false is
                    // returned.
                    if (CreateConfigurationBaseline(baselineName, ref configurationBaseline))
                    {
                        var dcmConnection = new Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement.ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope
                        // CreateConfigurationItem returns null on failure; the next line then
                        // throws NullReferenceException, handled by the general catch after the
                        // empty baseline was already stored.
                        ConfigurationItem configurationItem = CreateConfigurationItem(configurationItemName, configurationItemDescription, sb.ToString());
                        // The reference uses the item's authoring scope and logical name with
                        // version 0 and marks it as a Setting-type item.
                        var crReference = new ConfigurationItemReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, 0, ConfigurationItemType.Setting);
                        configurationBaseline.RequiredItems.Add(crReference);
                        // StoreNewItem runs a second time on the same baseline object, now
                        // carrying the required item.
                        dcmConnection.StoreNewItem(configurationBaseline); // Store ConfigurationBaseline

                        LogTool.Log("Configuration Item and Baseline created successfully.");

                        // With isDeploy false an empty list is iterated, so nothing is deployed
                        // and collections may be null; with isDeploy true a null collections
                        // throws and ends in false through the catch.
                        foreach (SMSCollection collection in isDeploy ? collections : new List<SMSCollection>())
                        {
                            // 部署
                            if (!DeployPolicy(configurationBaseline, collection.CollectionID))
                            {
                                // The first failed deployment stops the loop and returns false;
                                // collections deployed before it keep their assignments.
                                bSucc = false;
                                return bSucc;
                            }
                        }
                        bSucc = true;
                    }
                    #endregion
            }
            catch (Exception e)
            {

                LogTool.Log("Error: " + e.Message);
            }
            return bSucc;
        }

        /// <summary>
        /// 修改基准项目
        /// </summary>
        /// <param name="baseline"></param>
        /// <param name="setBaselineInfo"></param>
        /// <param name="isDeploy"></param>
        /// <param name="collections"></param>
        /// <returns></returns>
        public bool ChangeBriveriaEnrollBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo,bool isDeploy, List<SMSCollection> collections)
        {
            // Replaces the discovery script of the baseline's script setting with one generated
            // from setBaselineInfo, stores the changed item and the baseline, then optionally
            // deploys. Returns false when no item has a ScriptSetting, on a failed deployment or
            // on an exception.
            bool bSucc = false;
            try
            {
                var items = new List<ConfigurationItem>();
                // The boolean result is not checked; on false, items stays empty and the
                // changeItem == null exit below returns false.
                GetConfigurationItemListFromBaseline(baseline, out items);
                ConfigurationItem changeItem = null;
                // items can hold null entries where GetConfigurationItem failed; such an entry
                // throws NullReferenceException at Settings, which the catch logs.
                foreach (ConfigurationItem configurationItem in items)
                {
                    foreach (var setting in configurationItem.Settings.ChildSimpleSettings)
                    {
                        // Only the first ScriptSetting of each item is rewritten; the break leaves
                        // the settings loop but not the items loop, so each item with a script
                        // setting is changed in memory and changeItem ends up as the last of them.
                        if (setting is ScriptSetting script)
                        {
                            LogTool.Log("==========origin Script===========");
                            // Passwords are masked by HidePasswords before the old and new scripts
                            // are written to the log.
                            LogTool.Log(BriveriaScriptParser.HidePasswords(script.DiscoveryScript.Script));


                            List<string> scriptLines = new BriveriaScriptParser().CreateNewBaseLineScirpt(setBaselineInfo);
                            StringBuilder sb = new StringBuilder();
                            foreach (string line in scriptLines)
                            {
                                sb.AppendLine(line);
                            }

                            script.DiscoveryScript.Script = sb.ToString();
                            LogTool.Log("==========new Script===========");
                            LogTool.Log(BriveriaScriptParser.HidePasswords(script.DiscoveryScript.Script));
                            changeItem = configurationItem;
                            break;
                        }
                    }

                }

                if (changeItem == null)
                {
                    return bSucc;
                }

                var dcmConnection = new ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope
                //store
                dcmConnection.StoreNewItem(changeItem);
                // The changed item is stored before the baseline that references it, both through
                // StoreNewItem.
                dcmConnection.StoreNewItem(baseline); // Store ConfigurationBaseline

                LogTool.Log("Configuration Item and Baseline changed successfully.");

                // Deployment works as in the create method above: skipped when isDeploy is false,
                // stopped with false at the first collection that fails.
                foreach (SMSCollection collection in isDeploy ? collections : new List<SMSCollection>())
                {
                    if (!DeployPolicy(baseline, collection.CollectionID))
                    {
                        bSucc = false;
                        return bSucc;
                    }
                }
                bSucc = true;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }

            return bSucc;

        }

        /// <summary>
        /// Creates and stores a baseline applicable on all operating systems and hands it back
        /// through the ref argument only on success; on an exception it logs and returns false,
        /// leaving the argument unchanged.
        /// </summary>
        public bool CreateConfigurationBaseline(string configurationBaselineName, ref BaselineConfigurationItem baselineConfigurationItem)
        {
            
            try
            {
                var dcmConnection = new Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement.ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope
                // CreateNew returns the base ConfigurationItem type, so the cast to
                // BaselineConfigurationItem is needed to reach baseline members.
                BaselineConfigurationItem configurationBaseline = (BaselineConfigurationItem)ConfigurationItem.CreateNew(dcmConnection, ConfigurationItemType.Baseline); // 创建基准
                configurationBaseline.Name = configurationBaselineName;
                configurationBaseline.ApplicableOnAllOperatingSystems = true;
                dcmConnection.StoreNewItem(configurationBaseline);
                baselineConfigurationItem = configurationBaseline;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Logs one SMS_BaselineAssignment whose AssignmentName equals the baseline's name. The
        /// argument is classified by its runtime type's short name: a string is used as the name, a
        /// BaselineConfigurationItem supplies Name, ConfigurationBaselineProperties only logs a
        /// placeholder, and other types are rejected.
        /// </summary>
        public void PrintDeployPolicy(dynamic configurationBaseline)
        {
            string configurationBaselineName = null;
            if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                LogTool.Log("todo...");
                return;
            }
            else if (configurationBaseline.GetType().Name.Equals("String"))
            {
                configurationBaselineName = configurationBaseline;
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
            }
            else
            {
                LogTool.Log("Invalid Configuration Baseline passed as a parameter");
                return;
            }

            try
            {
                LogTool.Log("▼▼▼Baseline:" + configurationBaselineName + ", depoly policy▼▼▼▼");
                // Assignments are matched by name only, so when the baseline is assigned to
                // several collections just the first row is logged because the loop breaks after
                // it.
                string query = "select * from SMS_BaselineAssignment where AssignmentName = '" + EscapeWql(configurationBaselineName) + "'";
                var dcmAssignments = _wmiConnection.QueryProcessor.ExecuteQuery(query);
                foreach(IResultObject assignment  in dcmAssignments)
                {
                    LogTool.Log("==================================");
                    LogTool.Log("TargetCollectionID : " + assignment["TargetCollectionID"].StringValue);
                    LogTool.Log("ApplyToSubTargets : " + assignment["ApplyToSubTargets"].BooleanValue);
                    LogTool.Log("AssignmentAction : " + assignment["AssignmentAction"].IntegerValue);
                    LogTool.Log("AssignmentName : " + assignment["AssignmentName"].StringValue);
                    LogTool.Log("AssignmentDescription : " + assignment["AssignmentDescription"].StringValue);
                    LogTool.Log("AssignmentType : " + assignment["AssignmentType"].IntegerValue);
                    LogTool.Log("DesiredConfigType : " + assignment["DesiredConfigType"].IntegerValue);
                    LogTool.Log("DPLocality : " + assignment["DPLocality"].IntegerValue);
                    LogTool.Log("EvaluationSchedule : " + assignment["EvaluationSchedule"].StringValue);
                    LogTool.Log("LogComplianceToWinEvent : " + assignment["LogComplianceToWinEvent"].BooleanValue);
                    LogTool.Log("NotifyUser : " + assignment["NotifyUser"].BooleanValue);
                    LogTool.Log("SendDetailedNonComplianceStatus : " + assignment["SendDetailedNonComplianceStatus"].BooleanValue);
                    LogTool.Log("StartTime : " + assignment["StartTime"].StringValue);
                    LogTool.Log("SuppressReboot : " + assignment["SuppressReboot"].IntegerValue);
                    LogTool.Log("AssignedCIs : " + string.Join(",", assignment["AssignedCIs"].IntegerArrayValue));
                    LogTool.Log("UseGMTTimes : " + assignment["UseGMTTimes"].BooleanValue);
                    LogTool.Log("EnforcementEnabled : " + assignment["EnforcementEnabled"].BooleanValue);
                    LogTool.Log("Enabled : " + assignment["Enabled"].BooleanValue);
                    LogTool.Log("OverrideServiceWindows : " + assignment["OverrideServiceWindows"].BooleanValue);
                    LogTool.Log("==================================");
                    break;
                }

            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }
        }


        /// <summary>
        /// Creates a sample baseline with one script configuration item and deploys it to a collection
        /// </summary>
        public void CreateBaseLineSample()
        {
            #region
            // Demonstration with fixed names and a fixed collection ID; the script returns the
            // first four characters of the system's model.
            string configurationBaselineName = $"Test - Check Manufactor Name - Deploy";
            string configurationItemName = $"Test - CheckManufactor";

            string description = $"Checks the manufactor name of the system";
            // The rule built by CreateConfigurationItem compares the script output with Done, so
            // this sample's output is evaluated against that value.
            string script = @"
                $system = Get-WmiObject Win32_ComputerSystem
                $manufactor = $system.model.Substring(0,4)
                return $manufactor
            ";
            #endregion
            try
            {

                BaselineConfigurationItem configurationBaseline = null;
                // The return value is ignored; if creation failed the baseline stays null and the
                // Add below throws, which the catch logs.
                CreateConfigurationBaseline(configurationBaselineName, ref configurationBaseline);



                var dcmConnection = new ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope


                // Create SMS CI
                ConfigurationItem configurationItem = CreateConfigurationItem(configurationItemName, description, script);


                var crReference = new ConfigurationItemReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, 0, ConfigurationItemType.Setting);

            

                configurationBaseline.RequiredItems.Add(crReference);
                dcmConnection.StoreNewItem(configurationBaseline); // store the baseline

                LogTool.Log("Configuration Item and Baseline created successfully.");

                // The DeployPolicy result is not checked, and the target collection ID is a
                // literal.
                DeployPolicy(configurationBaseline, "CSW00014");

            }
            catch (Exception ex)
            {
            
                LogTool.Log("Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Creates and stores a Setting-type configuration item with one PowerShell ScriptSetting
        /// whose discovery script is script, plus a rule that is compliant when the script's string
        /// output equals Done. Returns null on an exception, so callers have to check the result
        /// before using the item.
        /// </summary>
        public ConfigurationItem CreateConfigurationItem(string configurationItemName, string description, string script)
        {
            ConfigurationItem configurationItem = null;
            try
            {
                var dcmConnection = new Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement.ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope


                // Create SMS CI
                configurationItem = ConfigurationItem.CreateNew(dcmConnection, ConfigurationItemType.Setting);

                configurationItem.Name = configurationItemName;

                // The setting name is fixed regardless of configurationItemName and is reused as
                // the rule name and the annotation's display name.
                var settingName = "BIOS Authentication";
                var scriptSetting = new ScriptSetting(configurationItem);

                scriptSetting.SettingDataType = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String;
                scriptSetting.Name = settingName; 


                var scriptDefinition = new ScriptDefinition();
                scriptDefinition.ScriptLanguage = ScriptingLanguage.PowerShell;
                scriptDefinition.Script = script;
                scriptSetting.DiscoveryScript = scriptDefinition;

                configurationItem.Settings.ChildSimpleSettings.Add(scriptSetting);

                // The reference points back to this same item's scope, logical name, version and
                // setting, so the rule evaluates the value this item's own discovery script
                // returns.
                var settingReference = new SettingReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, configurationItem.Version, scriptSetting.LogicalName, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, ConfigurationItemSettingSourceType.Discovery, false);

                var constantValue = new ConstantValue("Done", Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String);

                var list = new CustomCollection<ExpressionBase>();
                list.Add(settingReference);
                list.Add(constantValue);
                // IsEquals over the pair of setting value and the constant Done makes compliance
                // an exact string comparison with Done.
                var expression = new Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.Expression(ExpressionOperator.IsEquals, list);

                // Annotation and rule identifiers come from new GUIDs, so two calls with the same
                // name still produce distinct rule IDs.
                var annotation = new Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.Annotation(settingName, "ID-" + Guid.NewGuid().ToString(), null, null);
                var rule = new Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.Rule("Rule_" + Guid.NewGuid().ToString(), Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules.NoncomplianceSeverity.Warning, annotation, expression);
                rule.Name = settingName;
                // A missing setting value is treated as noncompliant, reported with Warning
                // severity.
                rule.MarkRuleNonCompliantWhenSettingIsMissing = true;
                configurationItem.Rules.Add(rule);

                // Applicability is the single all-Windows client and server platform condition
                // built by GeneratePlatformApplicabilityConditionRule.
                var platformApplicabilityConditionRule = GeneratePlatformApplicabilityConditionRule();
                configurationItem.PlatformApplicabilityCondition = platformApplicabilityConditionRule;

                // The item is stored before being returned, so a baseline reference built from it
                // points at an item already on the server.
                dcmConnection.StoreNewItem(configurationItem);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return null;
            }


            return configurationItem;
        }
         

        /// <summary>
        /// Loads the configuration items referenced by a baseline. Accepts a
        /// BaselineConfigurationItem directly or a ConfigurationBaselineProperties, which is first
        /// resolved through its UniqueID; returns false for other types or when the resolved object
        /// is not a baseline, and true otherwise. Entries can be null where GetConfigurationItem
        /// failed.
        /// </summary>
        public bool GetConfigurationItemListFromBaseline(dynamic configurationBaseline, out List<ConfigurationItem> configurationItemList)
        {
            string configurationBaselineName = null;
            configurationItemList = new List<ConfigurationItem>();
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
            }
            else if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                configurationBaselineName = configurationBaseline.Name;
                // UniqueID is split at '/' into authoring scope and logical name, so
                // Scope_A/Baseline_B gives Scope_A and Baseline_B; a value without '/' throws
                // IndexOutOfRangeException, which is not caught here.
                string[] uniqueIDs = configurationBaseline.UniqueID.Split('/');
                var authoringScopeID =uniqueIDs[0];
                
                var logicalName = uniqueIDs[1];
                // Version 0 is requested regardless of the baseline's recorded version.
                var packageVersion = 0;
                configurationBaseline = GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
            }
            else
            {
                LogTool.Log("Invalid Configuration Baseline passed as a parameter");
                return false;
            }
            // configurationBaseline is dynamic, so Type is resolved at run time; the null test
            // covers a failed GetConfigurationItem.
            if (configurationBaseline == null || configurationBaseline.Type != ConfigurationItemType.Baseline)
            {
                LogTool.Log("Invalid Configuration Baseline Received");
                return false;
            }
            // Each reference carries its own scope, logical name and PackageVersion, so the exact
            // referenced version of each item is loaded.
            foreach (var ci in configurationBaseline.ConfigurationItemReferences)
            {
                // retrieve the configuration item from the identifier
                ConfigurationItem configurationItem = this.GetConfigurationItem(ci.AuthoringScopeId, ci.LogicalName, ci.PackageVersion);
                configurationItemList.Add(configurationItem);
            }
            return true;
        }

        /// <summary>
        /// Deploys a baseline to one collection unless an assignment with the same AssignmentName
        /// and TargetCollectionID already exists, in which case it returns true without creating
        /// another. Accepts a name string or a BaselineConfigurationItem;
        /// ConfigurationBaselineProperties and other types return false.
        /// </summary>
        private bool DeployPolicy(dynamic configurationBaseline, string sCollectionID)
        {
            string configurationBaselineName = null;
            if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                LogTool.Log("todo...");
                return false;
            }
            else if (configurationBaseline.GetType().Name.Equals("String"))
            {
                configurationBaselineName = configurationBaseline;
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
            }
            else
            {
                LogTool.Log("Invalid Configuration Baseline passed as a parameter");
                return false;
            }

            //已存在CI和CI策略
            try
            {
                // AssignConfigurationBaseline names each assignment after the baseline, which is
                // what lets this name and collection query detect an earlier deployment.
                string query = "select * from SMS_BaselineAssignment where AssignmentName = '" + EscapeWql(configurationBaselineName) + "' and TargetCollectionID = '" + EscapeWql(sCollectionID) + "'";
                var dcmAssignments = _wmiConnection.QueryProcessor.ExecuteQuery(query);
                // Any row at all counts as already deployed; its settings are not compared with
                // those AssignConfigurationBaseline would write.
                foreach (IResultObject assignment in dcmAssignments)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                // A query failure returns false before any assignment is attempted.
                return false;
            }


            //
            // Assign the configuration baseline and deploy it
            //
            
            bool assigned =  AssignConfigurationBaseline(configurationBaseline, sCollectionID);
            if (!assigned)
            { 
                LogTool.Log("Error occurred while assigning Configuration Baseline");
            }

            return assigned;
        }
        /// <summary>
        /// Creates one SMS_BaselineAssignment targeting sCollectionID for the baseline's CI_ID. A
        /// string is resolved by display name alone and a BaselineConfigurationItem by name plus
        /// ModelName; an unresolved ID of 0 returns false. Only an SmsException while building and
        /// saving the assignment is caught.
        /// </summary>
        private bool AssignConfigurationBaseline(dynamic configurationBaseline, string sCollectionID)
        {
            string configurationBaselineName = null;
            int configurationBaselineID = 0;
            if (configurationBaseline.GetType().Name.Equals("String"))
            {
                configurationBaselineName = configurationBaseline;
                configurationBaselineID = GetConfigurationItemID( configurationBaselineName);
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
                // Adding ModelName narrows the lookup when items of different models share a
                // display name, such as a baseline and a configuration item with equal names.
                configurationBaselineID = GetConfigurationItemID(configurationBaselineName, configurationBaseline.ModelName);
            }
            else
            {
                LogTool.Log("Invalid Configuration Baseline passed as a parameter");
                return false;
            }

            if (configurationBaselineID == 0)
            {
                LogTool.Log("Unable to retrieve the configuration baseline's ID");
                return false;
            }

            // The assignment carries exactly one CI, the baseline itself.
            int[] assignedCIs = new int[1] { configurationBaselineID };
          
            try
            {
                var assignment = _wmiConnection.CreateInstance("SMS_BaselineAssignment");

                assignment["ApplyToSubTargets"].BooleanValue = false;
                assignment["AssignmentAction"].IntegerValue = 2;
                // The assignment is named after the baseline, which DeployPolicy and
                // PrintDeployPolicy depend on to find it again.
                assignment["AssignmentName"].StringValue = configurationBaselineName;
                assignment["AssignmentDescription"].StringValue = "MIK CI Deployment";
                assignment["DesiredConfigType"].IntegerValue = 1;
                // DPLocality, EvaluationSchedule and the other numeric values are fixed; they are
                // written as given and not derived from any argument.
                assignment["DPLocality"].IntegerValue = 80;
                assignment["EvaluationSchedule"].StringValue = "0001200000100008";
                assignment["LogComplianceToWinEvent"].BooleanValue = true;
                assignment["NotifyUser"].BooleanValue = true;
                assignment["SendDetailedNonComplianceStatus"].BooleanValue = true;
                // StartTime is the current local time in DMTF form, consistent with UseGMTTimes
                // being false below.
                assignment["StartTime"].StringValue = ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Now);
                assignment["SuppressReboot"].IntegerValue = 0;
                assignment["TargetCollectionID"].StringValue = sCollectionID;
                assignment["AssignedCIs"].IntegerArrayValue = assignedCIs;
                assignment["UseGMTTimes"].BooleanValue = false;
                assignment["EnforcementEnabled"].BooleanValue = false;
                assignment["Enabled"].BooleanValue = true;
                assignment["OverrideServiceWindows"].BooleanValue = true;

                assignment.Put();
                return true;
            }
            catch (SmsException e)
            {
                LogTool.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the CI_ID of the first configuration item whose LocalizedDisplayName equals the
        /// name, or 0 when none matches or the query call throws; an exception raised while
        /// enumerating the results is not caught.
        /// </summary>
        public int GetConfigurationItemID(string configurationItemName)
        {
            IResultObject dcmConfigItems;
            try
            {
                string query = "select * from SMS_ConfigurationItem where LocalizedDisplayName = '" + EscapeWql(configurationItemName) + "'";
                dcmConfigItems = _wmiConnection.QueryProcessor.ExecuteQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }

            foreach (IResultObject configurationItem in dcmConfigItems)
            {
                return configurationItem["CI_ID"].IntegerValue;
            }

            return 0;
        }

        /// <summary>
        /// Same lookup restricted to one ModelName, so items of other models with the same display
        /// name are ignored.
        /// </summary>
        public int GetConfigurationItemID(string configurationItemName, string modelName)
        {
            IResultObject dcmConfigItems;
            try
            {
                string query = "select * from SMS_ConfigurationItem where LocalizedDisplayName = '" + EscapeWql(configurationItemName) + "' and ModelName = '"+ EscapeWql(modelName) + "'";
                dcmConfigItems = _wmiConnection.QueryProcessor.ExecuteQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }

            foreach (IResultObject configurationItem in dcmConfigItems)
            {
                return configurationItem["CI_ID"].IntegerValue;
            }

            return 0;
        }

        /// <summary>
        /// To Display all Baseline
        /// </summary>
        /// <returns></returns>
        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {

            // Loads the configuration items with CIType_ID 2 through the DCM connection and keeps
            // those whose runtime type is BaselineConfigurationItem. An error at any step is
            // logged and the baselines loaded before it are returned.
            List<BaselineConfigurationItem> configurationBaselines = new List<BaselineConfigurationItem>();


            IDcmStoreConnection dcmConnection = null;
            try
            {
                dcmConnection = new ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return configurationBaselines;
            }


            //获取所有基准
            IResultObject ciResult;
            try
            {
                string query = "select * from SMS_ConfigurationItem where CIType_ID = 2";
                ciResult = _wmiConnection.QueryProcessor.ExecuteQuery(query);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return configurationBaselines;
            }
            

            try
            {
                foreach (IResultObject configurationItem in ciResult)
                {
                    // CI_UniqueID has the form scope/logicalName; a value without '/' throws and
                    // ends the scan through the outer catch with a partial list.
                    var uniqueIDs = configurationItem["CI_UniqueID"].StringValue.Split('/');
                    var authoringScopeID = uniqueIDs[0];
                    var logicalName = uniqueIDs[1];
                    // CIVersion is used so each baseline loads at the version recorded on the
                    // server, unlike the fixed 0 in GetConfigurationItemListFromBaseline.
                    var packageVersion = configurationItem["CIVersion"].IntegerValue;

                    var item = dcmConnection.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
                    LogTool.Log("Retrieved ConfigurationItem: Id= " + item.LogicalName + " Name = " + item.Name + " Type=" + item.Type + " ");
                    BaselineConfigurationItem baseline = null;
                    // GetType() == typeof compares exact types, so a subclass of
                    // BaselineConfigurationItem would be skipped as a mismatch.
                    if (item.GetType() == typeof(BaselineConfigurationItem))
                        baseline = (BaselineConfigurationItem)item;
                    else
                        LogTool.Log("Configuration item type mismatch");
                    if (baseline != null)
                        configurationBaselines.Add(baseline);
                    else
                        LogTool.Log(MethodBase.GetCurrentMethod().Name + ": Unable to get a valid configuration item ");

                    
                }
                
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return configurationBaselines;
            }
            return configurationBaselines;

        }
        /// <summary>
        /// Opens a new console DCM connection per call and returns the requested item at the given
        /// version, or null after logging an exception.
        /// </summary>
        private ConfigurationItem GetConfigurationItem(string authoringScopeID, string logicalName, int packageVersion)
        {
            try
            {
                IDcmStoreConnection dcmConnection = new ConsoleDcmConnection(_wmiConnection, null); // the source scope. Set to null to indicate use local authoring scope
                return dcmConnection.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return null;
            }
        }
        /// <summary>
        /// Builds a condition using OneOf over a single rule expression naming all Windows client
        /// and server platforms, so the item applies wherever that platform ID matches.
        /// </summary>
        private PlatformApplicabilityConditionRule GeneratePlatformApplicabilityConditionRule()
        {
            ExpressionOperator operatorType = ExpressionOperator.OneOf;
            var ruleExpressions = new CustomCollection<RuleExpression>();
            var ruleExpression = new RuleExpression("Windows/All_Windows_Client_Server");
            ruleExpressions.Add(ruleExpression);
            var fullexpr = new OperatingSystemExpression(operatorType, ruleExpressions);
            return new PlatformApplicabilityConditionRule(fullexpr);
        }
        #endregion
    }
}
