/*
 * Simulates SCCM task sequence and deployment calls in memory without contacting a server. The
 * only shared state is the task sequence name list: CreateCapsuleupdateTaskSequence appends to it,
 * GetTaskSequenceNameList exposes it, and AddCapsuleupdateTaskActions2TaskSequence succeeds only
 * for names already in it. A name must therefore be created, or be one of the three seed names,
 * before actions can be added. Collection queries return fixed data and deployment returns true.
 */
using BrameBex.Interfaces;
using BrameBex.Model;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Collections.Generic;

namespace BrameBex.Fake
{
    public class FakeSccmFunctionManager: ISccmFunctionManager
    {
        /// <summary>
        /// Seeded with three names; the field is per instance, so separate fake instances do not
        /// see each other's additions.
        /// </summary>
        private List<string> _fakeTaskSequence = new List<string>() { "TaskSequenceTest1", "TaskSequenceTest2", "TaskSequenceTest3" };

        public List<string> GetTaskSequenceNameList()
        {
            // Returns the live list rather than a copy, so callers that modify it change what
            // later calls and the add-actions check see.
            return _fakeTaskSequence;
        }

        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            // Any value other than Device gets the user-group list; both lists reuse CollectionID
            // values 1 to 3, so an ID alone does not tell which list it came from.
            if(collectionType == CollectionType.Device)
            {
                return new List<SMSCollection>()
                {
                    new SMSCollection() { Name="Device Group1", MemberCount=10, CollectionID="1" },
                    new SMSCollection() { Name="Device Group2", MemberCount=20, CollectionID="2" },
                    new SMSCollection() { Name="Device Group3", MemberCount=30, CollectionID="3" }
                };
            }
            else
            {
                return new List<SMSCollection>()
                {
                    new SMSCollection() { Name="User Group1", MemberCount=10, CollectionID="1" },
                    new SMSCollection() { Name="User Group2", MemberCount=20, CollectionID="2" },
                    new SMSCollection() { Name="User Group3", MemberCount=30, CollectionID="3" }
                };
            }
        }

        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess)
        {
            // Returns true for any package name, collection ID and flag, including IDs that
            // GetGroups never returned.
            return true;
        }

        public bool CreateCapsuleupdateTaskSequence(string taskSequenceName, string taskSequenceDescription, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC)
        {
            // No duplicate check: creating the same name twice stores it twice, and the call still
            // returns true.
            _fakeTaskSequence.Add(taskSequenceName);
            return true;
        }

        public bool AddCapsuleupdateTaskActions2TaskSequence(string taskSequenceName, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC)
        {
            // Adds nothing; the result is an exact, case-sensitive match against stored names,
            // e.g. TaskSequenceTest1 is found but tasksequencetest1 is not.
            return _fakeTaskSequence.Contains(taskSequenceName);
        }
    }
}
