/*
 * Persists objects in the platform's secure storage as JSON strings keyed by the KeyStoreEnum
 * member's name. GetValue reads back what Create wrote under the same member, and Delete removes
 * that entry.
 */
using Newtonsoft.Json;
using Plugin.SecureStorage;
using LanraTec.Core.Configurations.Enumerations;
using System;

namespace LanraTec.Core.Helpers
{
    public class KeystoreHelper
    {
        public static T GetValue<T>(KeyStoreEnum keyStoreEnum) where T : class
        {
            try
            {
                var json = CrossSecureStorage.Current.GetValue(keyStoreEnum.ToString());
                // A missing key yields null, and any storage or JSON error is also turned into
                // null, so callers cannot tell the two cases apart.
                return json == null ? null : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void Create<T>(KeyStoreEnum keyStoreEnum, T model) where T : class
        {
            // Failures while serializing or saving are swallowed, so the caller gets no sign that
            // nothing was stored.
            try
            {
                var json = JsonConvert.SerializeObject(model);
                CrossSecureStorage.Current.SetValue(keyStoreEnum.ToString(), json);
            }
            catch (Exception)
            {
            }
        }

        public static void Delete(KeyStoreEnum keyStoreEnum)
        {
            try
            {
                CrossSecureStorage.Current.DeleteKey(keyStoreEnum.ToString());
            }
            catch (Exception)
            {
            }
        }
    }
}
