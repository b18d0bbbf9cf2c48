// Shared by the Akavache and Plugin.SecureStorage stand-ins: a key/value store kept as one JSON file in
// the folder named by LANRATEC_STORE_DIR (default: LanraTec under the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LanraTec.StandIns
{
    public class StandInStore
    {
        private readonly string _name;

        public StandInStore(string name)
        {
            _name = name;
        }

        public static string Folder => Environment.GetEnvironmentVariable("LANRATEC_STORE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanraTec");

        private string FilePath => Path.Combine(Folder, _name + ".json");

        public string Get(string key)
        {
            lock (this)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public void Set(string key, string value)
        {
            lock (this)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Folder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        private Dictionary<string, string> Read()
            => File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
    }
}
