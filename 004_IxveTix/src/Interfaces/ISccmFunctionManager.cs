/*
 * Declares the package, task-sequence, group, distribution-point and deployment operations that
 * the program calls, along with a progress event. Only the driver-package methods take a
 * CancellationToken. The install-package methods instead take a program command line and a restart
 * flag.
 */
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Collections.Generic;
using System.Threading;

namespace IxveTix.Interfaces
{
    /// <summary>
    /// In FakeSccmFunctionManager, progressValue runs from 0 to 100 and progressStr is a status
    /// line built from the same step counts.
    /// </summary>
    public delegate void PackageGenerateProgressHandler(string progressStr, int progressValue);
    public interface ISccmFunctionManager
    {
        event PackageGenerateProgressHandler PackageGenerateProgress;

        List<string> GetTaskSequenceNameList();
        /// <summary>
        /// Reports the created package's identifier through packageID, separately from the bool
        /// result.
        /// </summary>
        bool CreateDriverPackage(List<string> driverSrcFolderPathList, string newPackageName, string newPackageDescription, string newPackageSourcePath, CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos, out string packageID);
        /// <summary>
        /// Takes a taskSequenceDescription, which the Add variant below does not.
        /// </summary>
        bool CreateNewDrvierPackageTaskSequence(List<string> driverSrcFolderPathList, string packageName,
            string packageDescription, string packageSourcePath, string taskSequenceName, string taskSequenceDescription,
            CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos
            );
        /// <summary>
        /// Takes the same package arguments as the New variant but no task-sequence description.
        /// </summary>
        bool AddApplyDrvierPackageAction2TaskSequence(List<string> driverSrcFolderPathList, string packageName,
            string packageDescription, string packageSourcePath, string taskSequenceName,
            CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos
            );
        /// <summary>
        /// Returns both the package identifier and the program name through out parameters.
        /// </summary>
        bool CreateInstallPackage(string packageName, string packageDescription,
           string packageSourcePath, string programCommentLine, List<DistributionPointInfo> distributionPointInfos,
           out string packageID, out string programName);
        /// <summary>
        /// Same inputs as the Add variant below, plus a taskSequenceDescription.
        /// </summary>
        bool CreateInstallPackageTaskSequence(string packageName, string packageDescription,
            string packageSourcePath, string taskSequenceName, string taskSequenceDescription, string programCommentLine, List<DistributionPointInfo> distributionPointInfos, bool isAutoRestartPC);
        bool AddInstallPackageAction2TaskSequence(string packageName, string packageDescription,
            string packageSourcePath, string taskSequenceName, string programCommentLine, List<DistributionPointInfo> distributionPointInfos, bool isAutoRestartPC);
        /// <summary>
        /// The CollectionType argument chooses which kind of collections come back.
        /// </summary>
        List<SMSCollection> GetGroups(CollectionType collectionType);
        List<DistributionPointInfo> GetDistributionPoints();
        bool DeployTaskSequence(string taskSequencePackageName,
            string collectionId, bool isHideInstallProcess);
    }
}
