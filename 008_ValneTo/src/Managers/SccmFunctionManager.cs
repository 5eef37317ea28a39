/*
 * Wraps one SnippetClass instance, built in the constructor for the local machine name, behind
 * ISccmFunctionManager so callers reach task sequences, collections, distribution points and
 * configuration baselines through one object. Most members pass straight through to that instance.
 * The two script methods instead fetch a baseline's configuration items, look for script settings
 * among each item's simple settings and split the discovery script into lines.
 * GetEnrollBaseLineInfo hands those lines to BriveriaScriptParser to rebuild a BaselineInfo, while
 * PrintConfigItemScript writes them to the log with passwords masked.
 */
using ValneTo.Interfaces;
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

namespace ValneTo.Managers
{
    public class SccmFunctionManager : ISccmFunctionManager
    {
        private SnippetClass _basicSnippets;

        public SccmFunctionManager()
        {
            // Every method below shares this one instance, so the progress subscription and the
            // Utility.HandleShareFolder call happen once per manager.
            _basicSnippets = new SnippetClass(Environment.MachineName, "", "");
            _basicSnippets.PackageGenerateProgress += BasicSnippets_PackageGenerateProgress;
            Utility.HandleShareFolder();
        }

        private void BasicSnippets_PackageGenerateProgress(int progressFiles, int totalFiles)
        {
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

        public List<DistributionPointInfo> GetDistributionPoints()
        {
            return _basicSnippets.GetDistributionPoints();
        }

        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            return _basicSnippets.GetAllConfigurationBaselines();
        }

        // create an enroll biosSetting baseline with biosSetting json file.
        public bool CreateBriveriaEnrollBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            return _basicSnippets.CreateBriveriaEnrollBaseline(baselineName, setBaselineInfo, isDeploy, collections);
        }

        // change an enroll bios baselines.
        public bool ChangeBriveriaEnrollBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            return _basicSnippets.ChangeBriveriaEnrollBaseline(baseline, setBaselineInfo, isDeploy, collections);
        }

        // get an enroll baseline and parse the script from it.
        public BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline)
        {
            // This object is returned unchanged when no script setting is found or an exception is
            // logged, so callers get an empty BaselineInfo rather than null.
            BaselineInfo baselineInfo = new BaselineInfo();
            try
            {
                _basicSnippets.GetConfigurationItemListFromBaseline(baseline, out List<ConfigurationItem> configItemList);

                // Only the first ScriptSetting across all items is parsed, because the return
                // inside the loops ends the search and later script settings are ignored.
                foreach (ConfigurationItem configItem in configItemList)
                {
                    foreach (SimpleSetting setting in configItem.Settings.ChildSimpleSettings)
                    {
                        if (setting is ScriptSetting scriptSetting)
                        {
                            // StringSplitOptions.None keeps empty lines, so each line keeps its
                            // position in the stored script.
                            string[] lines = scriptSetting.DiscoveryScript.Script.Split(new string[] { "\n" }, StringSplitOptions.None);
                            return new BriveriaScriptParser().GetEnrollBaseLineInfo(lines);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure from the lookup or the parser is logged with this method's name and
                // then falls through to the empty result.
                LogTool.Log(ex, MethodBase.GetCurrentMethod().Name);
            }

            return baselineInfo;
        }

        // print config item script
        public void PrintConfigItemScript(BaselineConfigurationItem baseline)
        {
            // Unlike GetEnrollBaseLineInfo, nothing here catches exceptions, so a failed lookup
            // reaches the caller.
            _basicSnippets.GetConfigurationItemListFromBaseline(baseline, out List<ConfigurationItem> configItemList);

            foreach (ConfigurationItem configItem in configItemList)
            {
                foreach (SimpleSetting setting in configItem.Settings.ChildSimpleSettings)
                {
                    // Every script setting in every item is printed, not just the first, each one
                    // between start and end markers.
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
                            // A value is logged as "***" when its variable name is in
                            // PasswordVariables; all other values are logged as parsed.
                            LogTool.Log("variable:" + variable.Key + ", value:" + (BriveriaScriptParser.PasswordVariables.Contains(variable.Key) ? "***" : variable.Value));
                        }
                    }
                }
            }
        }

        public void PrintDeployPolicy(BaselineConfigurationItem baseline)
        {
            _basicSnippets.PrintDeployPolicy(baseline);
        }
    }
}
