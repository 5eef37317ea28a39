using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace TalreRia
{
    public class IniControl
    {
        /// <summary>
        /// 寫入INI檔案
        /// </summary>
        /// <param name="section">要寫入的段落名稱</param>
        /// <param name="key">要寫入的KEY值</param>
        /// <param name="val">要寫入的資料內容</param>
        /// <param name="filePath">INI實體檔案路徑名稱</param>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// 讀取INI檔的字串部分。
        /// </summary>
        /// <param name="section">要讀取的段落名稱(Section不區分大小寫)</param>
        /// <param name="key">要讀取的KEY值(Key不區分大小寫)</param>
        /// <param name="def">讀取值預設內容</param>
        /// <param name="retVal">取得資料的內容</param>
        /// <param name="size">資料長度</param>
        /// <param name="filePath">檔案路徑名稱</param>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// 讀取INI檔的整數部分。
        /// </summary>
        /// <param name="section">要讀取的段落名稱(Section不區分大小寫)</param>
        /// <param name="key">要讀取的KEY值(Key不區分大小寫)</param>
        /// <param name="def">讀取值預設內容</param>
        /// <param name="filePath">檔案路徑名稱</param>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);


        public string path;
        /// <summary>
        /// INIControl的建構式
        /// </summary>
        /// <param name="iniPath">INI實體檔案路徑名稱</param>
        public IniControl(string iniPath)
        {
            path = iniPath;
            //不存在時則建立檔案
            if (!File.Exists(path))
            {
                //取得整個路徑
                string CheckDirPath = path.Substring(0, path.LastIndexOf("\\"));
                //目錄不存在時則建立目錄
                if (!Directory.Exists(CheckDirPath))
                {
                    Directory.CreateDirectory(CheckDirPath);  //如果目錄不存在，先創建目錄
                }
                //檔案不存在時則建立檔案
                new StreamWriter(path, false, Encoding.Unicode).Close();
            }
        }
        /// <summary> 
        /// 寫INI檔的字串部分
        /// </summary>
        /// <param name="Section">要寫入的段落名稱</param>
        /// <param name="Key">要寫入的KEY值</param>
        /// <param name="Value">要寫入的資料內容</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }
        /// <summary> 
        /// 讀INI檔的字串部分
        /// </summary>
        /// <param name="Section">要讀取的段落名稱</param>
        /// <param name="Key">要讀取的KEY值</param>
        public string IniReadStringValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
        /// <summary> 
        /// 讀取INI只讀取整數部分
        /// </summary>
        /// <param name="Section">要讀取的段落</param>
        /// <param name="Key">要讀取的KEY值</param>
        public int IniReadIntValue(string Section, string Key)
        {
            return GetPrivateProfileInt(Section, Key, 0, path);
        }
        /// <summary>
        /// 清除某個Section區段
        /// </summary>
        /// <param name="Section">要寫入的段落</param>
        public bool CleanSection(string Section)
        {
            if (WritePrivateProfileString(Section, null, null, path))
                return true;
            else
                return false;
        }

    }
}
