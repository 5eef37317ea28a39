/*
 * Wraps one SnippetClass instance, created for the local machine, behind ISccmFunctionManager and
 * chains its calls into package, task sequence and distribution point workflows. Each create
 * method first builds a package and then assigns it to the given distribution points in list
 * order. The task sequence variants then add a step that refers to the new package by ID. A step
 * that reports failure stops the chain and the method returns false, and nothing made by earlier
 * steps is removed here. Generation progress from the snippet object is turned into a percentage
 * string and raised again through PackageGenerateProgress, while lookups and deployment are passed
 * straight through.
 */
using TalreRia.Helper;
using TalreRia.SMSClass;
using IxveTix.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Collections.Generic;
using System.Threading;
using TalreRia;


namespace IxveTix.Managers
{
    /// <summary>
    /// Workflow methods return false rather than throwing when a step reports failure. The
    /// driver-package workflows and CreateInstallPackage also catch exceptions, but the two install
    /// task sequence methods do not catch exceptions of their own.
    /// </summary>
    public class SccmFunctionManager : ISccmFunctionManager
    {        
        /// <summary>
        /// Every method goes through this one instance, so all calls run against the same
        /// SnippetClass object for the manager's lifetime.
        /// </summary>
        private SnippetClass _basicSnippets;
        /// <summary>
        /// Raised with a ready-made display string and an integer percentage each time the snippet
        /// object reports progress; see BasicSnippets_PackageGenerateProgress.
        /// </summary>
        public event PackageGenerateProgressHandler PackageGenerateProgress;

        public SccmFunctionManager()
        {
            // Built with the local machine name and two empty strings, once per manager.
            _basicSnippets = new SnippetClass(System.Environment.MachineName, "", "");

            // Subscribed in the constructor so progress the snippet object reports during any
            // later call is forwarded to PackageGenerateProgress.
            _basicSnippets.PackageGenerateProgress += BasicSnippets_PackageGenerateProgress;
            TalreRia.Utility.HandleShareFolder();
        }

        private void BasicSnippets_PackageGenerateProgress(int progressFiles, int totalFiles)
        {
            // Nothing is computed when no one has subscribed.
            if (PackageGenerateProgress != null)
            {
                // The multiplication and division are integer operations, so the percentage is
                // already truncated before Math.Round sees it: 3 of 8 files gives 300 / 8 = 37.
                var percentageProgress = (int)System.Math.Round((decimal)(progressFiles * 100 / totalFiles));
                // With those numbers the text is "37% (3 / 8) generating package..".
                var displayString = string.Format("{0}% ({1} / {2}) generating package..", percentageProgress, progressFiles, totalFiles);
                PackageGenerateProgress(displayString, percentageProgress);
            }
        }

        public List<string> GetTaskSequenceNameList()
        {
            // Passed straight through with no logging or exception handling here.
            return _basicSnippets.GetTaskSequenceNameList();
        }

        #region Driver Packages

        /// <summary>
        /// 建立 Driver Packages
        /// </summary>
        /// <param name="driverSrcFolderPathList"></param>
        /// <param name="newPackageName"></param>
        /// <param name="newPackageDescription"></param>
        /// <param name="newPackageSourcePath"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="distributionPointInfos"></param>
        /// <param name="packageID"></param>
        /// <returns></returns>
        public bool CreateDriverPackage(List<string> driverSrcFolderPathList, string newPackageName, string newPackageDescription,
            string newPackageSourcePath, CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos,
            out string packageID)
        {
            // Stays false on every path except a created package whose distribution point
            // assignments all succeed or that has none to make.
            var result = false;
            // The compiler requires the out value to be assigned on every path, including the
            // catch path. Callers see an empty ID unless the snippet call has written one.
            packageID = "";            

            try
            {                
                if (_basicSnippets.CreateDriverPackage(driverSrcFolderPathList, newPackageName, newPackageDescription, newPackageSourcePath, cancellationToken, out packageID))                
                {
                    // A null or empty list skips assignment and still counts as success.
                    if (distributionPointInfos != null && distributionPointInfos.Count > 0)
                    {
                        foreach (var dp in distributionPointInfos)
                        {
                            LogTool.Log("dp.SiteCode:" + dp.SiteCode, nameof(CreateDriverPackage));
                            LogTool.Log("dp.ServerName:" + dp.ServerName, nameof(CreateDriverPackage));
                            // Assignments run in list order, and later servers are not tried after
                            // a failure. On the first false result the server is logged and the
                            // method returns false, while packageID keeps the ID of the package
                            // that was already created.
                            if (_basicSnippets.AssignPackageToDistributionPoint(packageID, dp.SiteCode, dp.ServerName) == false)
                            {
                                LogTool.Log("Update to distribution point:" + dp.ServerName + " fail", nameof(CreateDriverPackage));
                                return result;
                            }
                        }
                        result = true;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (System.Exception err)
            {
                // Only the message is logged, unlike the task sequence workflows, which also log
                // the exception object. The method then returns false.
                LogTool.Log("Failed to Create Driver Package. Error:" + err.Message, nameof(CreateDriverPackage));
            }

            return result;
        }
        #endregion        

        #region Task Sequence Packages 
        /// <summary>
        /// Create New TS Package with Apply Driver Package
        /// </summary>
        /// <param name="driverSrcFolderPathList"></param>
        /// <param name="packageName"></param>
        /// <param name="packageDescription"></param>
        /// <param name="packageSourcePath"></param>
        /// <param name="taskSequenceName"></param>
        /// <param name="taskSequenceDescription"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="distributionPointInfos"></param>
        /// <returns></returns>
        public bool CreateNewDrvierPackageTaskSequence(List<string> driverSrcFolderPathList, string packageName, string packageDescription,
            string packageSourcePath, string taskSequenceName, string taskSequenceDescription,
            CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos)
        {
            var result = false;
            // Filled by CreateDriverPackage and used both for the distribution point assignments
            // and for the apply step.
            var packageID = "";

            try
            {
                // The task sequence is created first, and a null result counts as failure before
                // any driver package is made.
                if (_basicSnippets.CreateTaskSequencePackage(taskSequenceName, taskSequenceDescription) == null)
                    return result;

                // Runs only once the task sequence exists. A false result returns false and leaves
                // that task sequence in place.
                if (_basicSnippets.CreateDriverPackage(driverSrcFolderPathList, packageName, packageDescription, packageSourcePath, cancellationToken, out packageID) == false)
                    return result;

                // Same rule as CreateDriverPackage: a null or empty list means there is nothing to
                // assign.
                if (distributionPointInfos != null && distributionPointInfos.Count > 0)
                {
                    foreach (var dp in distributionPointInfos)
                    {
                        // Stops at the first failing server, so the apply step is not added in
                        // that case.
                        if (_basicSnippets.AssignPackageToDistributionPoint(packageID, dp.SiteCode, dp.ServerName) == false)
                        {
                            LogTool.Log("Update to distribution point:" + dp.ServerName + " fail", nameof(CreateNewDrvierPackageTaskSequence));
                            return result;
                        }
                    }
                }

                // Comes last because it needs the new package ID. The step name is built from the
                // package name, so packageName "Video" gives "ApplyDriverPackage_Video".
                if (_basicSnippets.AddTaskSequenceActionApplyDriverPackage(taskSequenceName, "ApplyDriverPackage_" + packageName, "", packageID) == false)
                    return result;
                result = true;
            }
            catch (System.Exception err)
            {
                // Any exception from the steps above is caught, logged both as a message and as
                // the full exception, and turned into a false result.
                LogTool.Log("Failed to CreateNewDrvierPackageTaskSequence. Error:" + err.Message, nameof(CreateNewDrvierPackageTaskSequence));
                LogTool.Log(err, nameof(CreateNewDrvierPackageTaskSequence));
            }

            return result;
        }

        /// <summary>
        /// Add Apply Driver Package Action Package to specific Task Sequence package        
        /// </summary>
        /// <param name="driverSrcFolderPathList"></param>
        /// <param name="packageName"></param>
        /// <param name="packageDescription"></param>
        /// <param name="packageSourcePath"></param>
        /// <param name="taskSequenceName"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="distributionPointInfos"></param>
        /// <returns></returns>
        public bool AddApplyDrvierPackageAction2TaskSequence(List<string> driverSrcFolderPathList, string packageName, string packageDescription,
            string packageSourcePath, string taskSequenceName, CancellationToken cancellationToken, List<DistributionPointInfo> distributionPointInfos)
        {
            var result = false;
            var driverPackageId = "";
            try
            {
                // Unlike CreateNewDrvierPackageTaskSequence, no task sequence is created here.
                // taskSequenceName is passed to the apply step as given.
                if (_basicSnippets.CreateDriverPackage(driverSrcFolderPathList, packageName, packageDescription, packageSourcePath, cancellationToken, out driverPackageId) == false)
                    return result;

                if (distributionPointInfos != null && distributionPointInfos.Count > 0)
                {
                    foreach (var dp in distributionPointInfos)
                    {
                        // Failure on any server ends the method before the step is added.
                        if (_basicSnippets.AssignPackageToDistributionPoint(driverPackageId, dp.SiteCode, dp.ServerName) == false)
                        {
                            LogTool.Log("Update to distribution point:" + dp.ServerName + " fail", nameof(AddApplyDrvierPackageAction2TaskSequence));
                            return result;
                        }
                    }
                }

                // The step is named the same way as in CreateNewDrvierPackageTaskSequence.
                if (_basicSnippets.AddTaskSequenceActionApplyDriverPackage(taskSequenceName, "ApplyDriverPackage_" + packageName, "", driverPackageId) == false)
                    return result;
                result = true;
            }
            catch(System.Exception err)
            {
                LogTool.Log("Failed to AddApplyDrvierPackageAction2TaskSequence. Error:" + err.Message, nameof(AddApplyDrvierPackageAction2TaskSequence));                                
                LogTool.Log(err, nameof(AddApplyDrvierPackageAction2TaskSequence));
            }

            return result;
        }
        #endregion

        #region Program Packages

        /// <summary>
        /// 建立 Normal Package
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageDescription"></param>
        /// <param name="packageSourcePath"></param>        
        /// <param name="programCommentLine">Install Command Line</param>
        /// <param name="distributionPointInfos"></param>
        /// <param name="packageID"></param>
        /// <param name="programName"></param>
        /// <returns></returns>
        public bool CreateInstallPackage(string packageName, string packageDescription, string packageSourcePath,
            string programCommentLine, List<DistributionPointInfo> distributionPointInfos,
            out string packageID, out string programName)
        {
            var result = false;
            // The program name is fixed and assigned before anything can fail, so callers receive
            // it on every path, including failures.
            programName = "auto run";
            packageID = "";

            try
            {
                // The && short-circuits, so the program is created only when the package was, and
                // under the ID the package call returned.
                if (_basicSnippets.CreatePackage(packageName, packageDescription, packageSourcePath, out packageID) &&
                    _basicSnippets.CreateProgram(packageID, programName, "", programCommentLine, 120))
                {
                    // Distribution point handling mirrors CreateDriverPackage, including success
                    // for a null or empty list.
                    if (distributionPointInfos != null && distributionPointInfos.Count > 0)
                    {
                        foreach (var dp in distributionPointInfos)
                        {
                            if (_basicSnippets.AssignPackageToDistributionPoint(packageID, dp.SiteCode, dp.ServerName) == false)
                            {
                                LogTool.Log("Update to distribution point:" + dp.ServerName + " fail", nameof(CreateInstallPackage));
                                return result;
                            }
                        }
                        result = true;
                    }
                    else
                        result = true;
                }
            }
            catch (System.Exception err)
            {
                // Logs only the message. packageID may already hold the created package's ID when
                // this runs.
                LogTool.Log("Failed to Create Install Package. Error:" + err.Message, nameof(CreateInstallPackage));
            }

            return result;
        }
        #endregion

        #region Install Packages Task Sequence

        /// <summary>
        /// 建立新的 Task Sequence 內含 INSTALL PACKAGE
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageDescription"></param>
        /// <param name="packageSourcePath"></param>
        /// <param name="taskSequenceName"></param>
        /// <param name="taskSequenceDescription"></param>
        /// <param name="programCommentLine"></param>
        /// <param name="distributionPointInfos"></param>
        /// <param name="isAutoRestartPC"></param>
        /// <returns></returns>
        public bool CreateInstallPackageTaskSequence(string packageName, string packageDescription, string packageSourcePath,
            string taskSequenceName, string taskSequenceDescription, string programCommentLine,
            List<DistributionPointInfo> distributionPointInfos, bool isAutoRestartPC)
        {

            var result = false;

            // There is no try/catch here, so exceptions from creating the task sequence or from
            // the step calls in AddInstallPackageAction2TaskSequence reach the caller.
            // CreateInstallPackage is the only part that catches its own exceptions.
            if (_basicSnippets.CreateTaskSequencePackage(taskSequenceName, taskSequenceDescription) == null)
                return result;
            // Runs only after the task sequence exists, since the steps it adds refer to it by
            // taskSequenceName.
            if (AddInstallPackageAction2TaskSequence(packageName, packageDescription, packageSourcePath, taskSequenceName, programCommentLine, distributionPointInfos, isAutoRestartPC) == false)
                return result;            

            result = true;
            return result;
        }

        /// <summary>
        /// 新增 Install Package Task Sequence
        /// </summary>
        /// <param name="programCommentLine"></param>
        /// <returns></returns>
        public bool AddInstallPackageAction2TaskSequence(string packageName, string packageDescription, string packageSourcePath,
            string taskSequenceName, string programCommentLine, List<DistributionPointInfo> distributionPointInfos,
            bool isAutoRestartPC)
        {
            var result = false;
            var installProgramName = "";
            var installPackageId = "";

            // Creates the package, its "auto run" program and the distribution point assignments
            // in one call. Its out values feed the install step below.
            if (CreateInstallPackage(packageName, packageDescription, packageSourcePath, programCommentLine, distributionPointInfos,
                out installPackageId, out installProgramName) == false)
            {
                return result;
            }

            // Adds the install step pointing at that package and program; a null return counts as
            // failure.
            if (_basicSnippets.AddTaskSequenceActionInstallPackage(taskSequenceName, "Install Package", "", installPackageId, installProgramName) == null)
            {
                return result;
            }

            // The restart step is requested only after the install step succeeds.
            if (isAutoRestartPC)
            {
                // A null return here makes the whole method return false even though the install
                // step was already added.
                if (_basicSnippets.AddTaskSequenceActionReboot(taskSequenceName, "Restart Computer", "") == null)
                {
                    return result;
                }
            }            

            result = true;
            return result;
        }
        #endregion

        #region Collections

        /// <summary>
        /// Get Specific type collections
        /// </summary>
        /// <param name="collectionType"></param>
        /// <returns></returns>
        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            // Delegates directly, so any exception from the snippet object reaches the caller.
            return _basicSnippets.GetGroups(collectionType);
        }
        #endregion

        #region Deployment

        /// <summary>
        /// Deploy Task Sequence Package to specific collection        
        /// </summary>
        /// <param name="taskSequencePackageName"></param>
        /// <param name="collectionId"></param>
        /// <param name="isHideInstallProcess"></param>
        /// <returns></returns>
        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, 
            bool isHideInstallProcess)
        {
            // Delegates directly with no logging or exception handling; the boolean comes from the
            // snippet object unchanged.
            return _basicSnippets.DeployTaskSequence(taskSequencePackageName, collectionId, isHideInstallProcess);
        }
        #endregion

        #region Distribution Point

        /// <summary>
        /// Get Distribution point names
        /// </summary>
        /// <returns></returns>
        public List<DistributionPointInfo> GetDistributionPoints()
        {
            // Delegates directly, so any exception from the snippet object reaches the caller.
            return _basicSnippets.GetDistributionPoints();
        }        
        #endregion

    }
}
