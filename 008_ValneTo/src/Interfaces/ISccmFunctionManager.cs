/*
 * Defines what the program needs from the configuration manager: listing task sequence names and
 * collections, deploying a task sequence to a collection, and listing, printing, creating,
 * changing and reading configuration baselines. FakeSccmFunctionManager implements it with fixed
 * data and adds a distribution point query that this interface does not declare.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using TalreRia.SMSClass;
using TalreRia.Model;

namespace ValneTo.Interfaces
{
    public interface ISccmFunctionManager
    {
        #region -- Get Task Sequence --
        List<string> GetTaskSequenceNameList();
        #endregion

        #region -- Group --
        /// <summary>
        /// The collection type chooses which set of collections comes back.
        /// </summary>
        List<SMSCollection> GetGroups(CollectionType collectionType);
        #endregion

        #region -- Deploy Task Sequence --
        bool DeployTaskSequence(string taskSequencePackageName, string collectionId);
        #endregion

        #region -- Configuration Baseline --

        List<BaselineConfigurationItem> GetAllConfigurationBaselines();

        void PrintConfigItemScript(BaselineConfigurationItem baseline);

        /// <summary>
        /// The new baseline is named by a string, while ChangeBriveriaEnrollBaseline takes an
        /// existing item. Both take the same settings, deploy flag and target collections, and both
        /// report success as a bool.
        /// </summary>
        bool CreateBriveriaEnrollBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections);

        bool ChangeBriveriaEnrollBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections);

        BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline);

        void PrintDeployPolicy(BaselineConfigurationItem baseline);
        #endregion
    }
}
