/*
 * Implements ISccmFunctionManager with canned task sequences, device and user collections,
 * distribution points, baselines and a fixed BaselineInfo. Deploy, create and change operations
 * return true without acting on their arguments; create and change first sleep for one second. The
 * only state is the task-sequence list, which one instance returns on every call. Construction
 * writes a line through LogTool.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TalreRia;
using TalreRia.Model;
using TalreRia.SMSClass;
using MelnoLio.Interfaces;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using TalreRia.Enums;

namespace MelnoLio.Fake
{
    public class FakeSccmFunctionManager : ISccmFunctionManager
    {
        /// <summary>
        /// The same list instance goes out on every GetTaskSequenceNameList call, so a caller that
        /// adds or removes names changes what later calls see.
        /// </summary>
        private List<string> _fakeTaskSequence = new List<string>
        {
            "TaskSequenceTest1",
            "TaskSequenceTest2",
            "TaskSequenceTest3"
        };

        public FakeSccmFunctionManager()
        {
            LogTool.Log($"FakeSccmFunctionManager construct");
        }

        public List<string> GetTaskSequenceNameList()
        {
            return _fakeTaskSequence;
        }

        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            // Only CollectionType.Device selects the device groups; every other value gets the
            // user groups.
            if (collectionType == CollectionType.Device)
            {
                return new List<SMSCollection>
                {
                    new SMSCollection() {Name = "Device Group1", MemberCount = 10, CollectionID = "1"},
                    new SMSCollection() {Name = "Device Group2", MemberCount = 20, CollectionID = "2"},
                    new SMSCollection() {Name = "Device Group3", MemberCount = 30, CollectionID = "3"},
                };
            }
            // CollectionIDs "1" to "3" repeat across the device and user lists, so an ID alone
            // does not say which kind of group it names.
            return new List<SMSCollection>
            {
                new SMSCollection() {Name = "User Group1", MemberCount = 10, CollectionID = "1"},
                new SMSCollection() {Name = "User Group2", MemberCount = 20, CollectionID = "2"},
                new SMSCollection() {Name = "User Group3", MemberCount = 30, CollectionID = "3"},
            };
        }
        
        /// <summary>
        /// Not declared in ISccmFunctionManager, so it is reachable only through the concrete type.
        /// </summary>
        public List<DistributionPointInfo> GetDistributionPoints()
        {
            return new List<DistributionPointInfo>
            {
                new DistributionPointInfo()
                {
                    ServerName = "Distribution Point1",
                    SiteCode = "ccsw"
                },
                new DistributionPointInfo()
                {
                    ServerName = "Distribution Point2",
                    SiteCode = "demosite"
                }
            };
        }

        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId)
        {
            // Succeeds for any names, including null or unknown ones.
            return true;
        }

        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            // Each baseline has the same Name and LogicalName.
            List<BaselineConfigurationItem> result = new List<BaselineConfigurationItem>();
            result.Add(new BaselineConfigurationItem()
            {
                Name = "Baseline1",
                LogicalName = "Baseline1"
            });
            result.Add(new BaselineConfigurationItem()
            {
                Name = "Baseline2",
                LogicalName = "Baseline2"
            });
            result.Add(new BaselineConfigurationItem()
            {
                Name = "Baseline3",
                LogicalName = "Baseline3"
            });
            
            return result;
        }

        /// <summary>
        /// No-op.
        /// </summary>
        public void PrintConfigItemScript(BaselineConfigurationItem baseline)
        {

        }

        public BaselineInfo GetEnrollBaseLineInfo(BaselineConfigurationItem baseline)
        {
            // The argument is never read, so every baseline, null included, yields identical
            // values. The password and signing-key types are Skip while the password and key
            // fields still hold values.
            return new BaselineInfo()
            {
                SelectedPasswordType = PasswordType.Skip,
                CurrentPassword = "2222222",
                NewPassword = "33333333",
                SelectedSignKeyType = SigningKeyType.Skip,
                SignPassword = "33333333",
                SignKeyFile = @"D:\privateKey.pem",
                IsSetBIOSSetting = true,
                SelectBiosSettingType = BiosSettingType.SetKey,
                SettingFile = Path.Combine(GlobalVariable.AppFolder, "testplan.json"),
                BiosSettingModel = "B9403CVA",
                ShareFolderPath = @"C:\FakeShareFolder"
            };
        }

        public bool CreateBriveriaBiosSettingBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy,
            List<SMSCollection> collections)
        {
            // Blocks the calling thread for one second; isDeploy and collections are ignored, and
            // the result is always true.
            Thread.Sleep(1000);
            return true;
        }
        
        public bool ChangeBriveriaBiosSettingBaseline(BaselineConfigurationItem baseline, BaselineInfo setBaselineInfo, bool isDeploy,
            List<SMSCollection> collections)
        {
            // Like the create method: a one-second block, then true, whatever baseline is passed.
            Thread.Sleep(1000);
            return true;
        }
    }
}
