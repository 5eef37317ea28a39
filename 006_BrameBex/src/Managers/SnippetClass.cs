using System;
using System.Collections.Generic;
using System.Linq;
using TalreRia;
using TalreRia.Extentions;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;
using Console = System.Console;
using SMSClass = TalreRia.SMSClass;

namespace BrameBex.Managers
{
    class SnippetClass
    {
        private WqlConnectionManager _wmiConnection;

        public SnippetClass(string serverName, string userName, string userPassword)
        {
            try
            {
                _wmiConnection = Connect(serverName, userName, userPassword);
                LogTool.Log("Initializing the ApplicationFactory.");
            }
            catch (Exception e)
            {
                LogTool.Log(e);
            }
        }

        public WqlConnectionManager Connect(string serverName, string userName, string userPassword)
        {
            try
            {
                var sms = new WqlConnectionManager(new SmsNamedValuesDictionary());
                var localHostName = System.Net.Dns.GetHostName();
                if (localHostName.ToUpper() == serverName.ToUpper())
                {
                    sms.Connect(serverName);
                }
                else
                {
                    sms.Connect(serverName, userName, userPassword);
                }
                
                return sms;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to connect. Error: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);

                // check alternative solution
                List<string> mruServerNames = GetAllSccmMruServerNames();

                var alternativeServerConnectionManager = new WqlConnectionManager(new SmsNamedValuesDictionary());
                bool hasConnected = false;
                foreach (var mruServerName in mruServerNames)
                {
                    LogTool.Log("Try to register sccm by MRU recorded server name: " + mruServerName);
                    try
                    {
                        alternativeServerConnectionManager.Connect(mruServerName);
                        GlobalVariable.RemoteServerPath = mruServerName;
                    }
                    catch (SmsException mruEx)
                    {
                        LogTool.Log("[MRU] Failed to connect. Error: " + mruEx.Message);
                        LogTool.Log("[MRU] Error detail: " + mruEx.Details);
                        continue;
                    }

                    hasConnected = true;
                    LogTool.Log("Connected successfully.");
                    break;
                }

             
                if (hasConnected)
                {
                    return alternativeServerConnectionManager;
                }
                else
                {
                    return null;
                }
            }
            catch (UnauthorizedAccessException unauthEx)
            {
                LogTool.Log("Failed to authenticate. Error:" + unauthEx.Message);
                return null;
            }
        }

        /// <summary>
        ///     从注册表的 MRU 举例中提取所有 ServerName 适合解决SCCM specified系统报错问题
        /// </summary>
        /// <returns></returns>
        private List<string> GetAllSccmMruServerNames()
        {
            List<string> serverNames = new List<string>();

            try
            {

                // 打开注册表键 HKEY_CURRENT_USER\Software\Microsoft\ConfigMgr10\AdminUI\MRU
                using(RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU"))
                {

                    // 检查是否存在该注册表键
                    if (key != null)
                    {
                        // 枚举 MRU 表的子项（通常每个对应不同的数字命名）
                        string[] subKeyNames = key.GetSubKeyNames();
                        foreach (string subKey in subKeyNames)
                        {
                            using (RegistryKey mruItem = key.OpenSubKey(subKey))
                            {
                                string serverName = mruItem?.GetValue("ServerName")?.ToString();
                                if (!string.IsNullOrWhiteSpace(serverName) && !serverNames.Contains(serverName))
                                {
                                    serverNames.Add(serverName);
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

            return serverNames;
        }

        private IResultObject GetTaskSequencePackage(string name)
        {
            IResultObject taskSequencePackage = null;
            try
            {
                var taskSequencePackages = _wmiConnection.QueryProcessor.ExecuteQuery("select * from SMS_TaskSequencePackage");
                foreach (IResultObject result in taskSequencePackages)
                {
                    result.Get();
                    Console.WriteLine(result["Name"].StringValue);
                    Console.WriteLine(result["Sequence"].StringValue);
                    Console.WriteLine();
                    if (result["Name"].StringValue == name)
                    {
                        taskSequencePackage = result;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogTool.Log("Failed to create Task Sequence: " + e.Message);
            }
            return taskSequencePackage;
        }

        private IResultObject ReadTaskSequence(IResultObject taskSequencePackage)
        {
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "TaskSequencePackage", taskSequencePackage}
                };
                return _wmiConnection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters).GetSingleItem("TaskSequence");
            }
            catch (Exception e)
            {
                LogTool.Log("failed to hydrate: " + e.Message);
            }
            return null;
        }

        private IResultObject SetTaskSequence(IResultObject taskSequencePackage, IResultObject taskSequence)
        {
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "TaskSequence", taskSequence},
                    { "TaskSequencePackage", taskSequencePackage}
                };
                var ret = _wmiConnection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", parameters);
                LogTool.Log(ret["SavedTaskSequencePackagePath"].StringValue);
                return ret;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to Set TaskSequence: " + ex.Message);
                LogTool.Log("Error detail: " + ex.Details);
            }
            return null;
        }

        public List<string> GetTaskSequenceNameList()
        {
            List<string> taskSequenceNameList = new List<string>();

            try
            {
                var taskSequencePackages = _wmiConnection.QueryProcessor.ExecuteQuery("select * from SMS_TaskSequencePackage");
                foreach (IResultObject result in taskSequencePackages)
                {
                    result.Get();
                    taskSequenceNameList.Add(result["Name"].StringValue);
                }
            }
            catch (Exception e)
            {
                LogTool.Log("Failed to GetTaskSequenceNameList: " + e.Message);
            }

            return taskSequenceNameList;
        }

        public IResultObject CreateTaskSequencePackage(string name, string description)
        {
            try
            {
                var taskSequence = _wmiConnection.CreateInstance("SMS_TaskSequence");
                var taskSequencePackage = _wmiConnection.CreateInstance("SMS_TaskSequencePackage");
                taskSequencePackage["Name"].StringValue = name;
                taskSequencePackage["Description"].StringValue = description;
                taskSequencePackage["Category"].StringValue = "A custom category";
                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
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

        public IResultObject AddTaskSequenceActionReboot(
            string taskSequencePackageName,
            string name, string description)
        {
            try
            {
                IResultObject taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                IResultObject taskSequence = ReadTaskSequence(taskSequencePackage);

                var taskSequenceRebootStep = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RebootAction");
                taskSequenceRebootStep["Name"].StringValue = name;
                taskSequenceRebootStep["Description"].StringValue = description;
                taskSequenceRebootStep["Enabled"].BooleanValue = true;
                taskSequenceRebootStep["ContinueOnError"].BooleanValue = false;
                taskSequenceRebootStep["Target"].StringValue = "HD";

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(taskSequenceRebootStep);
                taskSequence.SetArrayItems("Steps", steps);

                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }
                return taskSequenceRebootStep;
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

        public IResultObject AddTaskSequenceActionCommandLine(
            string taskSequencePackageName, string name, string description, string commandLine,
            string outputVariableName, bool continueOnError, string workingDirectory = "")
        {
            try
            {
                IResultObject taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                IResultObject taskSequence = ReadTaskSequence(taskSequencePackage);

                var commandLineStep = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");
                commandLineStep["CommandLine"].StringValue = commandLine;
                commandLineStep["Name"].StringValue = name;
                commandLineStep["Description"].StringValue = description;
                commandLineStep["Enabled"].BooleanValue = true;
                commandLineStep["ContinueOnError"].BooleanValue = continueOnError;
                commandLineStep["OutputVariableName"].StringValue = outputVariableName;
                commandLineStep["WorkingDirectory"].StringValue = workingDirectory;

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(commandLineStep);
                taskSequence.SetArrayItems("Steps", steps);

                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }
                return commandLineStep;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                throw;
            }
        }

        public IResultObject AddTaskSequenceActionSetVariable(
            string taskSequencePackageName, string name, string description,
            string variableName, string variableValue)
        {
            try
            {
                IResultObject taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                IResultObject taskSequence = ReadTaskSequence(taskSequencePackage);

                var setVariableStep = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetVariableAction");
                setVariableStep["Name"].StringValue = name;
                setVariableStep["Description"].StringValue = description;
                setVariableStep["Enabled"].BooleanValue = true;
                setVariableStep["ContinueOnError"].BooleanValue = false;
                setVariableStep["VariableName"].StringValue = variableName;
                setVariableStep["VariableValue"].StringValue = variableValue;

                var steps = taskSequence.GetArrayItems("Steps");
                steps.Add(setVariableStep);
                taskSequence.SetArrayItems("Steps", steps);

                if (SetTaskSequence(taskSequencePackage, taskSequence) == null)
                {
                    return null;
                }
                return setVariableStep;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to add action: " + ex.Message);
                LogTool.Log(ex.Details);
                throw;
            }
        }

        public bool AddVariableCondition2LastStep(
            string taskSequencePackageName, string variable,
            SMSClass.VariableConditionOperator conditionOperator, string value)
        {
            bool ret = false;

            IResultObject lastStep = null;
            List<IResultObject> steps = null;
            IResultObject taskSequencePackage = null;
            IResultObject taskSequence = null;
            try
            {
                taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);
                taskSequence = ReadTaskSequence(taskSequencePackage);
                steps = taskSequence.GetArrayItems("Steps");
                lastStep = steps.Last();
                
            }
            catch (SmsException ex)
            {
                LogTool.Log(ex.Details);
                return ret;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
                return ret;
            }

            try
            {
                IResultObject taskSequenceCondition;
                if (lastStep["Condition"].ObjectValue == null)
                {
                    LogTool.Log("Create a new condition");
                    taskSequenceCondition = _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
                }
                else
                {
                    LogTool.Log("Get the existing condition");
                    taskSequenceCondition = lastStep.GetSingleItem("Condition");
                }

                var taskSequenceVariableCondition =
                    _wmiConnection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");

                taskSequenceVariableCondition["Operator"].StringValue = conditionOperator.GetDescriptionText();
                taskSequenceVariableCondition["Value"].StringValue = value;
                taskSequenceVariableCondition["Variable"].StringValue = variable;
                var taskSequenceConditionOperands = taskSequenceCondition.GetArrayItems("Operands");
                taskSequenceConditionOperands.Add(taskSequenceVariableCondition);
                taskSequenceCondition.SetArrayItems("Operands", taskSequenceConditionOperands);
                lastStep.SetSingleItem("Condition", taskSequenceCondition);
                taskSequence.SetArrayItems("Steps", steps);
                ret = SetTaskSequence(taskSequencePackage, taskSequence) != null;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Failed to Add Variable Condition to Last Step: " + ex.Message);
                return ret;
            }

            return ret;
        }

        private static string EscapeWqlString(string value)
        {
            return value?.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        private int GetDriverCI_IDFromDriverContentSource(string contentSource,string infName)
        {
            int currentDriverContentID = 0;
            try
            {
                var driverContentSourcePath = EscapeWqlString(contentSource);
                
                string query = string.Format("Select * from SMS_Driver where ContentSourcePath='{0}' and DriverINFFile = '{1}'", driverContentSourcePath, EscapeWqlString(infName));
                IResultObject driverPackageResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);
                Console.WriteLine(" ");
                Console.WriteLine("Update Content Is Downloaded.");
                Console.WriteLine("Query: " + query);
                Console.WriteLine("--------------------------------------------------------");
                foreach (IResultObject result in driverPackageResults)
                {
               
                    Console.WriteLine();
                    Console.WriteLine("CI_ID:      " + result["CI_ID"].IntegerValue.ToString());
                    Console.WriteLine("DriverVersion:      " + result["DriverVersion"].StringValue);
                    currentDriverContentID= result["CI_ID"].IntegerValue;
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

            return currentDriverContentID;
        }


        private int GetDriverCI_IDFromCIUniqueID(string uniqueID, out string contentSourcePath)
        {
            int currentDriverContentID = 0;
            contentSourcePath = "";
            try
            {
                string query =
                    $"Select * from SMS_Driver where CI_UniqueID='{EscapeWqlString(uniqueID)}' ";
                IResultObject driverPackageResults =
                    _wmiConnection.QueryProcessor.ExecuteQuery(query);
                Console.WriteLine(" ");
                Console.WriteLine("Update Content Is Downloaded.");
                Console.WriteLine("Query: " + query);
                Console.WriteLine("--------------------------------------------------------");
                foreach (IResultObject result in driverPackageResults)
                {

                    Console.WriteLine();
                    Console.WriteLine("CI_ID:      " + result["CI_ID"].IntegerValue.ToString());
                    Console.WriteLine("DriverVersion:      " + result["DriverVersion"].StringValue);
                    currentDriverContentID = result["CI_ID"].IntegerValue;
                    contentSourcePath = result["ContentSourcePath"].StringValue;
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

            return currentDriverContentID;
        }

        public List<SMSClass.SMSCollection> GetGroups(CollectionType collectionType)
        {
            List<SMSClass.SMSCollection> smsCollectionList = new List<SMSClass.SMSCollection>();
            try
            {
                string query;
                query = $"SELECT * FROM SMS_Collection WHERE CollectionType = {(int)collectionType}";
                var collections = _wmiConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject result in collections)
                {
                    var name = result["Name"].StringValue;
                    var collectionID = result["CollectionID"].StringValue;
                    var memberCount = result["MemberCount"].IntegerValue;
                    smsCollectionList.Add(new SMSClass.SMSCollection()
                    {
                        Name = name,
                        CollectionID = collectionID,
                        MemberCount = memberCount,
                    });
                }
            }
            catch (SmsException ex)
            {
                LogTool.Log("Error querying device groups: " + ex.Message);
            }
            return smsCollectionList;
        }

        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess)
        {
            bool ret = false;
            try
            {
                string advertisementName = "";
                string pkgId = "";
                IResultObject taskSequencePackage = GetTaskSequencePackage(taskSequencePackageName);

                if (taskSequencePackage == null)
                {
                    return ret;
                }

                pkgId = taskSequencePackage["PackageID"].StringValue;
                advertisementName = "Deploy Task Sequence";
                
                IResultObject wmiAdvert = _wmiConnection.CreateInstance("SMS_Advertisement");
                wmiAdvert["PackageID"].StringValue = pkgId;
                wmiAdvert["AdvertisementName"].StringValue = advertisementName;
                wmiAdvert["CollectionID"].StringValue = collectionId;
                wmiAdvert["ProgramName"].StringValue = "*";
                wmiAdvert["OfferType"].IntegerValue = 0; // Required

                wmiAdvert["Comment"].StringValue = "Deploying task sequence";
                wmiAdvert["PresentTime"].DateTimeValue = DateTime.Now.AddMinutes(1.0d);
                wmiAdvert["RemoteClientFlags"].IntegerValue = 41728;
                wmiAdvert["AdvertFlags"].IntegerValue = isHideInstallProcess ? 35192864 : 43581472;
                wmiAdvert["AssignedScheduleEnabled"].BooleanValue = true;
                wmiAdvert.Put();

                ret = true;
            }
            catch (SmsException ex)
            {
                LogTool.Log("Error deploying task sequence: " + ex.Message);
                LogTool.Log(ex.Details);
            }
            return ret;
        }
    }
}
