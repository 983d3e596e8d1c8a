/*
 * Stand-in for the backend's parser (the part of the app's backend that reads railway pages): it hands the form
 * fields of a page-parsing mode= post to the app's own parser, RailApp.Services.RailApi, as the backend does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Servers
{
	internal static class AppParser
	{
		/// <summary>Runs RailApi on the fields (values as posted, html= still encoded) and returns its reply text.</summary>
		public static async Task<string> Run(Dictionary<string, string> fields, string apiCaptchaUrl)
		{
			// RailApi fetches its pages synchronously: it runs on its own thread, not on a pool thread the proxy needs.
			var response = await Task.Factory.StartNew(() => new RailApp.Services.RailApi(fields) { apiCaptchaUrl = apiCaptchaUrl }.ProcessRequest().GetAwaiter().GetResult(),
				TaskCreationOptions.LongRunning).ConfigureAwait(false);
			return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
		}
	}
}
