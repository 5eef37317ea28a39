/*
 * Implements ISccmFunctionManager with simulated behaviour. CreateDriverPackage is the only method
 * that does timed work: it runs 30 steps with random sleeps, raises PackageGenerateProgress after
 * each step and checks a CancellationToken. Both driver task-sequence methods go through it. The
 * two methods that create new task sequences append the name to _fakeTaskSequence.
 * GetTaskSequenceNameList returns that same list, so later listings on the same instance include
 * names added earlier. The remaining queries return fixed lists, and the remaining actions just
 * return true.
 */
using IxveTix.Interfaces;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace IxveTix.Fake
{
    public class FakeSccmFunctionManager : ISccmFunctionManager
    {
        public event PackageGenerateProgressHandler PackageGenerateProgress;

        /// <summary>
        /// Runs the simulated package build and returns true. The packageID it produces is dropped,
        /// and taskSequenceName is not added to the name list.
        /// </summary>
        public bool AddApplyDrvierPackageAction2TaskSequence(List<string> driverSrcFolderPathList, string packageName, string packageDescription, string packageSourcePath, string taskSequenceName, CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos)
        {
            string packageID = "";
            CreateDriverPackage(driverSrcFolderPathList, packageName, packageDescription, packageSourcePath, cancellationToken, distributionPointInfos, out packageID);
            return true;
        }

        /// <summary>
        /// Runs 30 steps, each sleeping 100 to 1000 ms, so a full run lasts roughly 3 to 30 seconds
        /// and blocks the calling thread throughout. It returns true with an empty packageID unless
        /// cancellation throws first.
        /// </summary>
        public bool CreateDriverPackage(List<string> driverSrcFolderPathList, string newPackageName, string newPackageDescription, string newPackageSourcePath, CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos, out string packageID)
        {
            packageID = "";
            int max = 30;
            for (int i = 1; i <= max; i++)
            {
                // Cancellation is checked at the start of each step and raised as
                // TaskCanceledException rather than a false return. A request made during the last
                // sleep is not seen, and the method still returns true.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }
                // A new Random is created at each step. Next(100, 1001) excludes its upper bound,
                // so the sleep lasts 100 to 1000 ms.
                Thread.Sleep(new Random().Next(100, 1001));
                // With no subscriber, the sleeps still happen; only the reporting is skipped.
                if (PackageGenerateProgress != null)
                {
                    // The division is done on integers before the cast, so Math.Round has nothing
                    // left to round. For example, i = 10 gives 1000 / 30 = 33, and i = 30 gives
                    // 100.
                    int progress = (int)Math.Round((decimal)((i * 100) / max));
                    string progressStr = string.Format("{0}% ({1} / {2}) generating package..", progress, i, max);
                    PackageGenerateProgress(progressStr, progress);
                }
            }
            return true;
        }

        public bool CreateNewDrvierPackageTaskSequence(List<string> driverSrcFolderPathList, string packageName, string packageDescription, string packageSourcePath, string taskSequenceName, string taskSequenceDescription,
           CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos)
        {
            string packageID = "";
            CreateDriverPackage(driverSrcFolderPathList, packageName, packageDescription, packageSourcePath, cancellationToken, distributionPointInfos, out packageID);
            // This runs only if the package step did not throw, so a cancelled run adds no name.
            this._fakeTaskSequence.Add(taskSequenceName);
            return true;
        }

        /// <summary>
        /// Returns true with empty packageID and programName, with no delay and no progress events.
        /// </summary>
        public bool CreateInstallPackage(string packageName, string packageDescription, string packageSourcePath, string programCommentLine, List<DistributionPointInfo> distributionPointInfos, out string packageID, out string programName)
        {
            packageID = "";
            programName = "";
            return true;
        }

        /// <summary>
        /// Records taskSequenceName, as the driver variant does. List.Add keeps duplicates, so
        /// repeating a name lists it twice.
        /// </summary>
        public bool CreateInstallPackageTaskSequence(string packageName, string packageDescription, string packageSourcePath, string taskSequenceName, string taskSequenceDescription, string programCommentLine, List<DistributionPointInfo> distributionPointInfos, bool isAutoRestartPC)
        {
            string packageID;
            string programName;
            CreateInstallPackage(packageName, packageDescription, packageSourcePath, programCommentLine, distributionPointInfos, out packageID, out programName);
            this._fakeTaskSequence.Add(taskSequenceName);
            return true;
        }

        /// <summary>
        /// Unlike CreateInstallPackageTaskSequence, this adds nothing to the name list.
        /// </summary>
        public bool AddInstallPackageAction2TaskSequence(string packageName, string packageDescription, string packageSourcePath, string taskSequenceName, string programCommentLine, List<DistributionPointInfo> distributionPointInfos, bool isAutoRestartPC)
        {
            string packageID;
            string programName;
            CreateInstallPackage(packageName, packageDescription, packageSourcePath, programCommentLine, distributionPointInfos, out packageID, out programName);
            return true;
        }

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes the returned list changes
        /// what later calls return.
        /// </summary>
        public List<string> GetTaskSequenceNameList()
        {
            return _fakeTaskSequence;
        }

        /// <summary>
        /// Starts with three names and grows with each successful create call. It is an instance
        /// field, so every FakeSccmFunctionManager keeps its own list.
        /// </summary>
        private List<string> _fakeTaskSequence = new List<string>
        {
            "TaskSequenceTest1",
            "TaskSequenceTest2",
            "TaskSequenceTest3",
        };

        /// <summary>
        /// Only CollectionType.Device selects the device list; every other value gets the user
        /// list. Both lists use CollectionIDs 1 to 3, so an ID alone does not show which kind a
        /// group is.
        /// </summary>
        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            if (collectionType == CollectionType.Device)
            {
                return new List<SMSCollection>()
                {
                    new SMSCollection()
                    {
                        Name = "Device Group1",MemberCount = 10,CollectionID = "1",
                    },
                    new SMSCollection()
                    {
                        Name = "Device Group2",MemberCount = 20,CollectionID = "2",
                    },
                    new SMSCollection()
                    {
                        Name = "Device Group3",MemberCount = 30,CollectionID = "3",
                    }
                };
            }
            else
            {
                return new List<SMSCollection>()
                {
                    new SMSCollection()
                    {
                        Name = "User Group1",MemberCount = 10,CollectionID = "1",
                    },
                    new SMSCollection()
                    {
                        Name = "User Group2",MemberCount = 20,CollectionID = "2",
                    },
                    new SMSCollection()
                    {
                        Name = "User Group3",MemberCount = 30,CollectionID = "3",
                    }
                };
            }
        }

        /// <summary>
        /// Two fixed entries, each with only ServerName and SiteCode set.
        /// </summary>
        public List<DistributionPointInfo> GetDistributionPoints()
        {
            return new List<DistributionPointInfo>()
            {
                new DistributionPointInfo()
                {
                    ServerName = "Distribution Point1",SiteCode = "ccsw",
                },
                new DistributionPointInfo()
                {
                    ServerName = "Distribution Point2",SiteCode = "assucc",
                },
            };
        }

        /// <summary>
        /// Returns true for any arguments and records nothing.
        /// </summary>
        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess)
        {
            return true;
        }
    }
}
