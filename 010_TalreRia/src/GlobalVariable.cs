/*
 * Holds process-wide static settings and folder paths shared by the rest of the program. The
 * folder properties are recomputed from programDataPath on each read, while callers set AppFolder,
 * RemoteServerPath and LocalHostUNCPath. Setting either server path recomputes SccmServerShareRoot
 * from both current values and the share root lookup at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace TalreRia
{
    public static class GlobalVariable
    {
        public static string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static string _appFolder = "";
        private static string _remoteServerPath = "";
        private static string _localHostUNCPath = "";
        private static string _sccmServerShareRoot = "";
        public static string currentlanguageCode = "us";
        public static string currentWebsiteID = "1";
        public static int currentThemeID = 1;
        public static readonly System.Globalization.CultureInfo engCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        public static string previousLanguageCode = "";
        public static Dictionary<string, string> languageMapping = new Dictionary<string, string>();
        public static Dictionary<string, string> websiteIDMapping = new Dictionary<string, string>();
        /// <summary>
        /// Empty until a caller sets it. Paths derived from it, such as the base script path that
        /// BriveriaScriptParser reads, depend on it being set first.
        /// </summary>
        public static string AppFolder
        {
            get { return _appFolder; }
            set { _appFolder = value; }
        }

        public static string AppDataFolder
        {
            get { return Path.Combine(programDataPath, "BRIVERIA\\SCCMPlugins"); }
        }

        public static string RemoteServerPath
        {
            get { return _remoteServerPath; }
            set { 
                _remoteServerPath = value; 
                ResetSccmSeverShareRoot();
            }
        }

        public static string LocalHostUNCPath
        {
            get { return _localHostUNCPath; }
            set {
                _localHostUNCPath = value;
                ResetSccmSeverShareRoot();
            }
        }

        public static string SccmServerShareRoot
        {
            get { return _sccmServerShareRoot; }
        }

        /// <summary>
        /// If Utility.TryGetShareFolderRootPath fails, picks RemoteServerPath when it is non-empty
        /// and LocalHostUNCPath otherwise. If the lookup succeeds but the root is not a network
        /// path, picks LocalHostUNCPath; otherwise picks the root found. Example: a failing lookup
        /// with RemoteServerPath empty gives LocalHostUNCPath.
        /// </summary>
        static void ResetSccmSeverShareRoot()
        {
            try
            {
                string shareFolderRooth = "";

                if (!Utility.TryGetShareFolderRootPath(out shareFolderRooth))
                {
                    _sccmServerShareRoot = !string.IsNullOrEmpty(_remoteServerPath) ? _remoteServerPath : _localHostUNCPath;
                }
                else if (!Utility.IsNetworkPath(shareFolderRooth))
                {
                    _sccmServerShareRoot = _localHostUNCPath;
                }
                else
                {
                    _sccmServerShareRoot = shareFolderRooth;
                }

                LogTool.Log("ResetSccmSeverShareRoot:" + _sccmServerShareRoot);
            }
            catch (Exception ex)
            {
                // An exception is logged and leaves the previous root in place.
                LogTool.Log(ex.Message);
            }
        }

        /// <summary>
        /// Recomputed from AppDataFolder on every read; the parser copies key files into this
        /// folder and runs tools there.
        /// </summary>
        public static string BaselineToolFolder
        {
            get { return Path.Combine(GlobalVariable.AppDataFolder, "BRIVERIA_Baseline_Tool"); }
        }

        public static string ActFolder
        {
            get { return Path.Combine(GlobalVariable.AppDataFolder, "act"); }
        }
        

        public static string ActguiFolder
        {
            get { return Path.Combine(GlobalVariable.AppDataFolder, "actgui"); }
        }
        

    }
}
