/*
 * Implements ISccmFunctionManager with fixed in-memory data and makes no external calls. Query
 * methods build fresh lists on each call, except GetTaskSequenceNameList, which returns the one
 * list held in a field. Creating or changing a baseline blocks the calling thread for one second
 * and then reports success. Deployment reports success without checking its arguments, and both
 * print methods do nothing. The task sequence list is the only state kept between calls, and none
 * of the methods depend on call order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using ValneTo.Interfaces;
using TalreRia.SMSClass;
using TalreRia.Model;
using System.Threading;

namespace ValneTo.Fake
{
    public class FakeSccmFunctionManager : ISccmFunctionManager
    {

        #region -- Fake Task Sequence --

        /// <summary>
        /// GetTaskSequenceNameList hands out this same instance, so items a caller adds or removes
        /// stay changed for every later call on this object.
        /// </summary>
        private List<string> _fakeTaskSequence = new List<string>() { "TaskSequenceTest1", "TaskSequenceTest2", "TaskSequenceTest3"};

        public List<string> GetTaskSequenceNameList()
        {
            return _fakeTaskSequence;
        }

        #endregion

        #region -- Fake SMSCollection --
        
        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            // Any value other than Device gets the user list. Both lists use collection IDs 1 to
            // 3, so an ID alone does not tell a device group from a user group.
            if (collectionType == CollectionType.Device)
                return new List<SMSCollection>() { new SMSCollection() { Name = "Device Group1", MemberCount = 10 , CollectionID="1" }, new SMSCollection() { Name = "Device Group2", MemberCount = 20 , CollectionID="2" }, new SMSCollection() { Name = "Device Group3", MemberCount = 30 , CollectionID="3" } };

            return new List<SMSCollection>() { new SMSCollection() { Name = "User Group1", MemberCount = 10 , CollectionID="1" }, new SMSCollection() { Name = "User Group2", MemberCount = 20 , CollectionID="2" }, new SMSCollection() { Name = "User Group3", MemberCount = 30 , CollectionID="3" } };
        }

        #endregion

        #region -- Fake Distribution Point --

        public List<DistributionPointInfo> GetDistributionPoints()
        {
            // Builds two entries anew on each call, so callers may change the returned list
            // freely.
            return new List<DistributionPointInfo>() { new DistributionPointInfo() { ServerName = "Distribution Point1", SiteCode = "ccsw" }, new DistributionPointInfo() { ServerName = "Distribution Point2", SiteCode = "assucc" } };
        }

        #endregion

        #region -- Fake Deploy Task Sequence --

        /// <summary>
        /// Ignores both arguments and returns true, even for null or empty names and IDs.
        /// </summary>
        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId)
        {
            return true;
        }
        #endregion

        #region -- Fake Configuration Baseline --

        /// <summary>
        /// Name and LogicalName match for each item, so a lookup by either field finds the same
        /// entry.
        /// </summary>
        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            List<BaselineConfigurationItem> baselines = new List<BaselineConfigurationItem>();
            baselines.Add(new BaselineConfigurationItem() { Name ="Baseline1", LogicalName = "Baseline1" });
            baselines.Add(new BaselineConfigurationItem() { Name = "Baseline2", LogicalName = "Baseline2" });
            baselines.Add(new BaselineConfigurationItem() { Name = "Baseline3", LogicalName = "Baseline3" });
            return baselines;
        }

        /// <summary>
        /// Empty body: no output is produced for any baseline.
        /// </summary>
        public void PrintConfigItemScript(BaselineConfigurationItem baseline)
        {
            
        }

        public bool CreateBriveriaEnrollBaseline(string baselineName , BaselineInfo setBaselineInfo, bool isDeploy,List<SMSCollection> collections)
        {
            // Sleeps one second before returning true, whatever name, info, deploy flag or
            // collections are passed; a call from a UI thread holds that thread for the whole
            // second.
            Thread.Sleep(1000);
            return true;
        }

        public bool ChangeBriveriaEnrollBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collections)
        {
            // Has the same one-second block and unconditional success as the create method; the
            // baseline argument is never read.
            Thread.Sleep(1000);
            return true;
        }

        public BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline)
        {
            // Ignores the baseline and returns a new object with the same fixed values on every
            // call, using the New password type and the Enroll signing key type.
            return new BaselineInfo
            {
                SelectedPasswordType = TalreRia.Enums.PasswordType.New,
                CurrentPassword = "2222222",
                NewPassword = "33333333",
                SelectedSignKeyType = TalreRia.Enums.SigningKeyType.Enroll,
                SignPassword = "33333333",
                SignKeyFile = @"D:\privateKey.pem"
            };
        }

        /// <summary>
        /// Empty body: nothing happens for any baseline.
        /// </summary>
        public void PrintDeployPolicy(BaselineConfigurationItem baseline)
        {
            
        }
        #endregion
    }
}
