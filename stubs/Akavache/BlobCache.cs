// Stand-in for Akavache: BlobCache.LocalMachine keeps objects as JSON in a file of the stand-ins' store,
// one file per application name; reads of a missing key fail with KeyNotFoundException, as Akavache's do.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using LanraTec.StandIns;
using Newtonsoft.Json;

namespace Akavache
{
    public static class Registrations
    {
        public static void Start(string applicationName)
        {
            BlobCache.ApplicationName = applicationName;
        }
    }

    /// <summary>
    /// This interface declares only InsertObject and GetObject. Akavache's IBlobCache instead
    /// declares byte-array Get and Insert, Invalidate, Flush and more, and it gets the object
    /// methods from extensions.
    /// </summary>
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value);
        IObservable<T> GetObject<T>(string key);
    }

    public static class BlobCache
    {
        private static IBlobCache _localMachine;

        public static string ApplicationName { get; set; } = "Akavache";
        public static DateTimeKind? ForcedDateTimeKind { get; set; }
        public static IBlobCache LocalMachine => _localMachine ?? (_localMachine = new FileBlobCache(new StandInStore("blobcache-" + ApplicationName)));
    }

    public class FileBlobCache : IBlobCache
    {
        private readonly StandInStore _store;

        public FileBlobCache(StandInStore store)
        {
            _store = store;
        }

        private static JsonSerializerSettings Settings => new JsonSerializerSettings
        {
            DateTimeZoneHandling = BlobCache.ForcedDateTimeKind == DateTimeKind.Utc ? DateTimeZoneHandling.Utc
                : BlobCache.ForcedDateTimeKind == DateTimeKind.Local ? DateTimeZoneHandling.Local : DateTimeZoneHandling.RoundtripKind
        };

        public IObservable<Unit> InsertObject<T>(string key, T value)
        {
            _store.Set(key, JsonConvert.SerializeObject(value, Settings));
            return Observable.Return(Unit.Default);
        }

        public IObservable<T> GetObject<T>(string key)
        {
            var json = _store.Get(key);
            return json == null
                ? Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."))
                : Observable.Return(JsonConvert.DeserializeObject<T>(json, Settings));
        }
    }
}
