/*
 * Looks up an event registration by CPF from an external events service. The constructor changes
 * Flurl's global configuration, which applies to Flurl calls across the process unless a client or
 * request overrides it. Creating this service therefore also changes JSON handling, timeout,
 * cookies and error logging for the other services.
 */
using System;
using System.Threading.Tasks;
using Flurl.Http;
using Flurl.Http.Content;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;

using Newtonsoft.Json;
using Flurl.Http.Configuration;
using System.Xml.Serialization;

namespace LanraTec.Core.Services
{
    public class UserEventService : IUserEventService
    {
        public UserEventService()
        {
            FlurlHttp.Configure(settings =>
            {
                // Null values are omitted when writing, reference loops are skipped, unknown JSON
                // members are ignored when reading, and property names are camel-cased.
                var jsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                };
                jsonSettings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();

                settings.JsonSerializer = new NewtonsoftJsonSerializer(jsonSettings);
                // A call that takes longer than 20 seconds is cancelled and ends in GetByCpf's
                // catch.
                settings.Timeout = TimeSpan.FromSeconds(20);
                settings.OnErrorAsync = HandleFlurlErrorAsync;
                settings.CookiesEnabled = false;
            });
        }


        #region API

        /// <summary>
        /// The address is read from the LANRATEC_EVENTS_URL environment variable on each access and
        /// falls back to a fixed address when the variable is unset.
        /// </summary>
        private static string BASE_URL => Environment.GetEnvironmentVariable("LANRATEC_EVENTS_URL") ?? "https://www.events.example/inovacao2019";
        public async Task<UserEventModel> GetByCpf(string cpf)
        {
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // The CPF is added to the query string as given, and any failure returns null.
                return await client.Request("/getezvida.php?cpf=" + cpf).GetJsonAsync<UserEventModel>();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Logs the exception message and, when a response exists, its body; with no response, the
        /// content is logged as empty.
        /// </summary>
        private async Task HandleFlurlErrorAsync(HttpCall call)
        {
            Console.WriteLine($"mCare Totem - Caltavex: {call.Exception.Message}");

            var content = call.Response == null ? null : await call.Response.Content.ReadAsStringAsync();
            Console.WriteLine($"mCare Totem - Caltavex Content: {content}");

            // Leaving ExceptionHandled false lets the exception propagate to the caller after
            // logging.
            call.ExceptionHandled = false;
        }
        #endregion
    }
}
