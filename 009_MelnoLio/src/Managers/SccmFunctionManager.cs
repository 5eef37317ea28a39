using MelnoLio.Interfaces;
using TalreRia;
using TalreRia.Helper;
using TalreRia.Model;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MelnoLio.Managers
{
    public class SccmFunctionManager : ISccmFunctionManager
    {
        private SnippetClass _basicSnippets;

        public SccmFunctionManager()
        {
            _basicSnippets = new SnippetClass(Environment.MachineName, "", "");
            Utility.HandleShareFolder();
        }

        public List<string> GetTaskSequenceNameList()
        {
            return _basicSnippets.GetTaskSequenceNameList();
        }

        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            return _basicSnippets.GetGroups(collectionType);
        }

        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId)
        {
            return _basicSnippets.DeployTaskSequence(taskSequencePackageName, collectionId, true);
        }

        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            return _basicSnippets.GetAllConfigurationBaselines();
        }

        // create a biosSetting baseline with biosSetting json file.
        public bool CreateBriveriaBiosSettingBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            return _basicSnippets.CreateBriveriaEnrollBaseline(baselineName, setBaselineInfo, isDeploy, collections);
        }

        // change a biosSetting baseline.
        public bool ChangeBriveriaBiosSettingBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            return _basicSnippets.ChangeBriveriaEnrollBaseline(baseline, setBaselineInfo, isDeploy, collections);
        }

        // get an enroll baseline and parse the script from it.
        public BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline)
        {
            BaselineInfo baselineInfo = new BaselineInfo();
            try
            {
                List<ConfigurationItem> configItemList = new List<ConfigurationItem>();
                _basicSnippets.GetConfigurationItemListFromBaseline(baseline, out configItemList);

                foreach (ConfigurationItem item in configItemList)
                {
                    foreach (SimpleSetting setting in item.Settings.ChildSimpleSettings)
                    {
                        if (setting is ScriptSetting scriptSetting)
                        {
                            string[] lines = scriptSetting.DiscoveryScript.Script.Split(new string[] { "\n" }, StringSplitOptions.None);
                            return new BriveriaScriptParser().GetEnrollBaseLineInfo(lines);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, MethodBase.GetCurrentMethod().Name);
            }

            return baselineInfo;
        }

        // print config item script
        public void PrintConfigItemScript(BaselineConfigurationItem baseline)
        {
            List<ConfigurationItem> configItemList = new List<ConfigurationItem>();
            _basicSnippets.GetConfigurationItemListFromBaseline(baseline, out configItemList);

            foreach (ConfigurationItem item in configItemList)
            {
                foreach (SimpleSetting setting in item.Settings.ChildSimpleSettings)
                {
                    if (setting is ScriptSetting scriptSetting)
                    {
                        LogTool.Log("==========Script start===========");

                        string[] lines = scriptSetting.DiscoveryScript.Script.Split(new string[] { "\n" }, StringSplitOptions.None);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            LogTool.Log($"line {i}:{BriveriaScriptParser.HidePasswords(lines[i])}");
                        }

                        LogTool.Log("==========Script end===========");

                        Dictionary<string, string> variables = new BriveriaScriptParser().ParseVariables(lines);
                        foreach (var variable in variables)
                        {
                            LogTool.Log("variable:" + variable.Key + ", value:" + (BriveriaScriptParser.PasswordVariables.Contains(variable.Key) ? "***" : variable.Value));
                        }
                    }
                }
            }
        }
    }
}
