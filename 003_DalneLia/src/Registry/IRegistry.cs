namespace DalneLia.Registry
{
    public interface IRegistry
    {
        /// <summary>Returns the value of key under path, or null when there is none.</summary>
        string GetValue(string path, string key);
    }
}
