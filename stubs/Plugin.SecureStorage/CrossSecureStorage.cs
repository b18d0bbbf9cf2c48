// Stand-in for Plugin.SecureStorage: GetValue/SetValue/DeleteKey over a file of the stand-ins' store.
using LanraTec.StandIns;

namespace Plugin.SecureStorage
{
    public interface ISecureStorage
    {
        string GetValue(string key, string defaultValue = null);
        bool SetValue(string key, string value);
        bool DeleteKey(string key);
    }

    public static class CrossSecureStorage
    {
        public static ISecureStorage Current { get; } = new FileSecureStorage();
    }

    public class FileSecureStorage : ISecureStorage
    {
        /// <summary>
        /// Values are kept through StandInStore rather than in the platform keychain or keystore
        /// that Plugin.SecureStorage uses.
        /// </summary>
        private readonly StandInStore _store = new StandInStore("securestorage");

        public string GetValue(string key, string defaultValue = null) => _store.Get(key) ?? defaultValue;

        public bool SetValue(string key, string value)
        {
            _store.Set(key, value);
            return true;
        }

        public bool DeleteKey(string key)
        {
            _store.Set(key, null);
            return true;
        }
    }
}
