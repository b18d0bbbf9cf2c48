/*
 * Gives service classes a shared API base address and, when constructed, sets Flurl's global
 * settings: camel-case Newtonsoft JSON that drops nulls and ignores unknown members, a 20-second
 * timeout, no cookies, and an error hook that logs failures.
 */
using System;
using System.Threading.Tasks;

using Flurl.Http;
using Flurl.Http.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using LanraTec.Core.Models;

namespace LanraTec.Core.Services
{
    public class BaseService
	{
		/// <summary>
		/// Read on each access, so the environment variable is used whenever it is set.
		/// </summary>
		protected static string BASE_URL => Environment.GetEnvironmentVariable("LANRATEC_API_URL") ?? "http://203.0.113.10:32070/biometria/v1/api";

		public BaseService()
		{
			FlurlHttp.Configure(settings =>
			{
				var jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore, ContractResolver = new CamelCasePropertyNamesContractResolver() };

				settings.JsonSerializer = new NewtonsoftJsonSerializer(jsonSettings);
				settings.Timeout = TimeSpan.FromSeconds(20);
				settings.OnErrorAsync = HandleFlurlErrorAsync;
				settings.CookiesEnabled = false;
			});

		}

		private async Task HandleFlurlErrorAsync(HttpCall call)
		{
			Console.WriteLine($"braveNex Totem - Caltavex: {call.Exception.Message}");

            // Response is null when no reply arrived, such as on a timeout, so the body is read
            // only when one exists.
            var content = call.Response == null ? null : await call.Response.Content.ReadAsStringAsync();

            Console.WriteLine($"braveNex Totem - Caltavex Content: {content}");

			if (call.Exception is FlurlHttpException exception)
			{
                var error = await exception.GetResponseJsonAsync<ErrorModel>();

				Console.WriteLine($"braveNex Totem - Caltavex: {error?.Message}");
			}

            // Left false so Flurl still throws to the caller after logging.
            call.ExceptionHandled = false;
        }
	}
}
