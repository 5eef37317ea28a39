/*
 * Appends timestamped lines to one log file under the user's application data folder, creating the
 * folder and file on first use. The string overload does all the writing, and the exception and
 * array overloads format their input and pass it to it. The string overload catches write
 * failures, prints them to the console and reports them through its return value instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace TalreRia
{
    public static class LogTool
    {
        static private string _folder = Path.Combine( new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName, "ASUSSCCM");
        static private string _file = Path.Combine(_folder, "ASUSSCCM.log");
        /// <summary>
        /// Starts true and is only ever set to true, so every call to Log attempts a write.
        /// </summary>
        static private bool _isWriteLog = true;
        public static void SetForceWrite()
        {
            _isWriteLog = true;
        }

        public static string GetCurrLogFile()
        {
            return _file;
        }

        public static bool Log(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            bool isWriteResult = false;
            try
            {
                // Each line has the form [time][member][source line]: message, where the member
                // and line come from the caller unless passed explicitly.
                string txt = string.Format("[{0}][{1}][{2}]: {3}",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    memberName,
                    sourceLineNumber,
                    message);

                if (_isWriteLog)
                {
                    if (!Directory.Exists(_folder))
                    {
                        Directory.CreateDirectory(_folder);
                    }

                    // The first entry creates the file and later ones append to it, so earlier
                    // entries are kept across runs.
                    if (!File.Exists(_file))
                    {
                        using (StreamWriter sw = File.CreateText(_file))
                        {
                            sw.WriteLine(txt);
                            sw.Close();
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(_file))
                        {
                            sw.WriteLine(txt);
                            sw.Close();
                        }
                    }

                    isWriteResult = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message); 
            }

            return isWriteResult;
        }

        /// <summary>
        /// Writes the message and the stack trace as two entries, then recurses into inner
        /// exceptions with the same caller info; an exception with one inner exception produces
        /// four entries.
        /// </summary>
        public static void Log(Exception exception, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Log("ERROR: [" + exception.Message + "] ", memberName, sourceLineNumber);
            Log("Stack: [" + exception.StackTrace + "]", memberName, sourceLineNumber);

            if (exception.InnerException != null)
            {
                Log(exception.InnerException, memberName, sourceLineNumber);
            }
        }

        public static void Log(string[] strArr)
        {
            if(strArr == null)
            {
                return;
            }

            string logStr = "";
            for (var i = 0; i < strArr.Length; i++)
            {
                logStr += strArr[i];
                if (i != strArr.Length - 1)
                {
                    logStr += " ";
                }
            }

            Log(logStr, "Log");
        }
    }
}
