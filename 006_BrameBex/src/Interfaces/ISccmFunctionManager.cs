/*
 * Declares SCCM operations: listing task sequence names, creating a capsule update task sequence
 * or adding its actions to an existing one, listing device or user collections, and deploying a
 * task sequence to a collection by ID. The create, add and deploy calls report success as a bool.
 */
using BrameBex.Model;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Collections.Generic;

namespace BrameBex.Interfaces
{
    public interface ISccmFunctionManager
    {
        List<string> GetTaskSequenceNameList();
        bool CreateCapsuleupdateTaskSequence(string taskSequenceName, string taskSequenceDescription, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC);
        bool AddCapsuleupdateTaskActions2TaskSequence(string taskSequenceName, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC);
        List<SMSCollection> GetGroups(CollectionType collectionType);
        bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess);
    }

}
