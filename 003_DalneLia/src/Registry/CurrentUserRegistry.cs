namespace DalneLia.Registry
{
    /// <summary>Reads values from the current user's hive (HKEY_CURRENT_USER).</summary>
    public class CurrentUserRegistry : IRegistry
    {
        public string GetValue(string path, string key)
        {
            using (var subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path))
            {
                return subKey?.GetValue(key)?.ToString();
            }
        }
    }
}
