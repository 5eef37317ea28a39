/*
 * Contract for the Configuration Manager operations the app uses: listing task sequences, device
 * or user collections and configuration baselines; deploying a task sequence to a collection;
 * reading a baseline's BaselineInfo; and creating or changing a BIOS-setting baseline, optionally
 * deploying it to the given collections. FakeSccmFunctionManager implements it with canned
 * results.
 */
using System.Collections.Generic;
using TalreRia.Model;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace MelnoLio.Interfaces
{
    public interface ISccmFunctionManager
    {
        List<string> GetTaskSequenceNameList();
        List<SMSCollection> GetGroups(CollectionType collectionType);
        bool DeployTaskSequence(string taskSequencePackageName, string collectionId);
        List<BaselineConfigurationItem> GetAllConfigurationBaselines();
        void PrintConfigItemScript(BaselineConfigurationItem baseline);
        bool CreateBriveriaBiosSettingBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy,
            List<SMSCollection> collections);
        bool ChangeBriveriaBiosSettingBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy,
            List<SMSCollection> collections);
        BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline);

    }
}
