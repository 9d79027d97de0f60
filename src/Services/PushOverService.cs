using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelnoTor.Services
{
	public class PushOverService : IPushOverService
	{
		public PushOverService() { }

		// push message with pushover
		public async Task PushMessageAsync(string message, string userKey = null, string api_Token = null)
		{
			// A null or empty argument falls back to the built-in token and user key.
			string api_token = (string.IsNullOrEmpty(api_Token)) ? "<PUSHOVER_API_TOKEN>" : api_Token;
			var user_key = (string.IsNullOrEmpty(userKey)) ? "<PUSHOVER_USER_KEY>" : userKey;
			// The token, user and message all go in the query string, the message escaped. The POST
			// body is empty.
			var url = $"https://api.pushover.net/1/messages.json?token={api_token}&user={user_key}&message={Uri.EscapeDataString(message)}";

			using var client = new HttpClient();
			await client.PostAsync(url, null);
		}
	}
}
