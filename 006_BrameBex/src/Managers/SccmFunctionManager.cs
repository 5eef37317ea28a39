/*
 * Connects to the local machine through one SnippetClass and uses it to list task sequences and
 * collections, deploy a task sequence to a collection, and build a BIOS capsule-update task
 * sequence. The builder runs in a fixed order. It first stages the update file and the ACT folder
 * into a source folder. It then appends steps in turn: turn off client log collection, start a
 * trace, copy files to c:\ccmtemp, run act.exe with the serialized BiosUpdateInfo, delete the
 * files, exit with a fault on failure, stop the trace, and optionally restart. Each call's result
 * is checked, and the first failure returns false without undoing any step already added.
 */
using BrameBex.Interfaces;
using BrameBex.Model;
using TalreRia;
using TalreRia.SMSClass;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TalreRia.Managers;

namespace BrameBex.Managers
{
    public class SccmFunctionManager : ISccmFunctionManager
    {
        /// <summary>
        /// Shared by every method here; it is created once in the constructor with the local
        /// machine name.
        /// </summary>
        SnippetClass _basicSnippets;
        public SccmFunctionManager()
        {
            _basicSnippets = new SnippetClass(Environment.MachineName, "", "");
            // Runs once for each instance of this manager, right after the snippet object is
            // created.
            Utility.HandleShareFolder();
        }

        public List<string> GetTaskSequenceNameList()
        {
            return _basicSnippets.GetTaskSequenceNameList();
        }

        public List<SMSCollection> GetGroups(CollectionType collectionType)
        {
            return _basicSnippets.GetGroups(collectionType);
        }

        public bool DeployTaskSequence(string taskSequencePackageName, string collectionId, bool isHideInstallProcess)
        {
            return _basicSnippets.DeployTaskSequence(taskSequencePackageName, collectionId, isHideInstallProcess);
        }

        /// <summary>
        /// Creates the package first, then fills it. Only the name is passed on, so the steps are
        /// added to the sequence just created under that name.
        /// </summary>
        public bool CreateCapsuleupdateTaskSequence(string taskSequenceName, string taskSequenceDescription, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC)
        {
            IResultObject tsp;
            tsp = _basicSnippets.CreateTaskSequencePackage(taskSequenceName, taskSequenceDescription);

            if (tsp == null)
            {
                return false;
            }

            return AddCapsuleupdateTaskActions2TaskSequence(taskSequenceName, biosInfo, biosPw, biosUpdateFilePath, actionSourceFolderPath, isAutoRestartPC);
        }

        public bool AddCapsuleupdateTaskActions2TaskSequence(string taskSequenceName, BiosUpdateInfo biosInfo, string biosPw, string biosUpdateFilePath, string actionSourceFolderPath, bool isAutoRestartPC)
        {
            bool result = false;

            // Both the sequence name and the update description are required; if either is
            // missing, nothing is staged and no step is added.
            if (String.IsNullOrEmpty(taskSequenceName) || biosInfo == null)
            {
                return result;
            }

            try
            {
                if (!System.IO.Directory.Exists(actionSourceFolderPath))
                {
                    System.IO.Directory.CreateDirectory(actionSourceFolderPath);
                }
            }
            catch (Exception ex)
            {
                //log error
                LogTool.Log(ex);
                return result;
            }

            try
            {
                string fileName = System.IO.Path.GetFileName(biosUpdateFilePath);

                string targetFilePath = System.IO.Path.Combine(actionSourceFolderPath, fileName);

                // File.Copy without the overwrite flag throws if a file with the same name is
                // already in the source folder. That is logged and the method returns false before
                // any step is added.
                System.IO.File.Copy(biosUpdateFilePath, targetFilePath);
            }
            catch (Exception ex)
            {
                //log error
                LogTool.Log(ex);
                return result;
            }

            //0. Disable Client Log Collection
            IResultObject tsa;
            tsa = _basicSnippets.AddTaskSequenceActionSetVariable(taskSequenceName, "Disable Client Log Collection", "", "OSDDoNotLogCommand", "True");
            if (tsa == null)
                return result;

            //1. Update Bios
            string biosInfoUpdaterJSON = "";

            try
            {
                biosInfoUpdaterJSON = JsonConvert.SerializeObject(biosInfo, Formatting.Indented);
                // Escaping the quotes keeps the JSON as one argument inside the cmd line. For
                // example, a line break followed by a two-space indent before \"model\" is reduced
                // to a single space before it, and the next helper then handles the remaining
                // whitespace.
                biosInfoUpdaterJSON = biosInfoUpdaterJSON.Replace("\"", "\\\"").Replace("\r\n ", "");

                biosInfoUpdaterJSON = Utility.RemoveWhitespaceOutsideQuotes(biosInfoUpdaterJSON);
            }
            catch (Exception ex)
            {
                //log error
                LogTool.Log(ex);
                return result;
            }

            //for debug, DO NOT use space in arguments
            string commandStr = "cmd /c C:\\Windows\\System32\\logman.exe create trace act_cts_session -p {04C0D771-64A1-4B99-A671-CC05E48DA33C} 0xffffffff 0xff -o C:\\Windows\\TEMP\\BriveriaSccmBiosUpdate.etl & C:\\Windows\\System32\\logman.exe start act_cts_session";
            LogTool.Log("cmd str: " + commandStr);
            // The trace started here is stopped by either the fault step or the Stop ACT Log
            // Collection step further down.
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Start ACT Log Collection", "", commandStr, "", true, "");
            if (tsa == null)
                return result;

            // The ACT folder contents are placed in the same source folder as the update file, so
            // the xcopy below carries both to the client.
            Utility.CopyFolder(GlobalVariable.ActFolder, actionSourceFolderPath, true);

            // The trailing backslash tells xcopy that the destination is a folder. /Y skips
            // overwrite prompts, and without /S only files at the top level are copied.
            commandStr = "cmd /c xcopy \"" + actionSourceFolderPath + "\" \"c:\\ccmtemp\\\" /Y";
            LogTool.Log("cmd str: " + commandStr);
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Copy Files", "", commandStr, "", false, "");
            if (tsa == null)
                return result;

            //for debug, DO NOT use space in arguments
            commandStr = String.IsNullOrEmpty(biosPw) ? "cmd /c act.exe --update_bios " + biosInfoUpdaterJSON : "cmd /c act.exe --pwd " + biosPw + " --update_bios " + biosInfoUpdaterJSON;
            // The logged copy replaces the password with asterisks; the step itself still gets the
            // real password.
            LogTool.Log("cmd str: " + (String.IsNullOrEmpty(biosPw) ? commandStr : "cmd /c act.exe --pwd ****** --update_bios " + biosInfoUpdaterJSON));
            // This is the only step given EXECUTE_RESULT and the c:\ccmtemp folder. The two
            // conditions added below test that variable.
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Update Bios", "", commandStr, "EXECUTE_RESULT", true, @"c:\ccmtemp");
            if (tsa == null)
                return result;

            commandStr = @"cmd /c rmdir /S /Q c:\ccmtemp";
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Delete Files", "", commandStr, "", false, "");
            if (tsa == null)
                return result;

            // The trace is stopped and deleted before exit /b 1, so a failed update still ends the
            // session while the step returns 1.
            commandStr = "cmd /c C:\\Windows\\System32\\logman.exe stop act_cts_session & C:\\Windows\\System32\\logman.exe delete act_cts_session & exit /b 1";
            LogTool.Log("cmd str: " + commandStr);
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Exit with fault", "", commandStr, "", false, "");
            if (tsa == null)
                return result;

            // The condition applies to the last step added, so it must follow the fault step
            // directly. That step then runs only when EXECUTE_RESULT is not "0".
            if (!_basicSnippets.AddVariableCondition2LastStep(taskSequenceName, "EXECUTE_RESULT", VariableConditionOperator.NotEquals, "0"))
            {
                return false;
            }

            commandStr = "cmd /c C:\\Windows\\System32\\logman.exe stop act_cts_session & C:\\Windows\\System32\\logman.exe delete act_cts_session & del C:\\Windows\\TEMP\\BriveriaSccmBiosUpdate*";
            LogTool.Log("cmd str: " + commandStr);
            tsa = _basicSnippets.AddTaskSequenceActionCommandLine
                (taskSequenceName, "Stop ACT Log Collection", "", commandStr, "", true, "");
            if (tsa == null)
                return result;

            //2. Restart Computer
            if (isAutoRestartPC)
            {
                tsa = _basicSnippets.AddTaskSequenceActionReboot
                    (taskSequenceName, "Restart Computer", "");
                if (tsa == null)
                    return result;

                // This is the opposite test to the fault step, so the restart happens only when
                // the update reported 0.
                if (!_basicSnippets.AddVariableCondition2LastStep(taskSequenceName, "EXECUTE_RESULT", VariableConditionOperator.Equals, "0"))
                {
                    return false;
                }
            }

            result = true;

            return result;
        }
    }
}
