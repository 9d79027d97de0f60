/*
 * Sends GET, POST, PUT and DELETE requests to a per-store JSON API through one HttpClient kept in
 * App.httpClient, which is built from values in SecureStorage the first time one is needed. The
 * constructor starts that setup when no client exists, and every request method awaits it, checks
 * connectivity, sends through a Polly retry that handles only HttpRequestException, and then reads
 * the body. GET and DELETE turn the body into T and return GetInstance() on a null result, when
 * offline, or on any exception. POST and PUT return the response text, and most of their failures
 * are marked with a "::::" prefix. Endpoints are relative paths resolved against the base address.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Polly;
using MelnoTor.Services;

namespace MelnoTor.Helpers
{
	/// <summary>
	/// JSON client over the shared App.httpClient. T needs a public parameterless constructor, or is
	/// string, because most failure paths return GetInstance().
	/// </summary>
	public class PrinozoApi<T> where T : class
	{
		#region


		/// <summary>
		/// Uses default settings, so GET parsing does not apply the null-skipping and UTC settings
		/// that POST and PUT use when they serialize.
		/// </summary>
		private JsonSerializer _serializer;
		private string responseString;
		/// <summary>
		/// Already completed by default, so an instance made after the client exists awaits nothing
		/// before each request.
		/// </summary>
		private Task initialization = Task.CompletedTask;

		public string ErrorMessage { get; set; }

		public PrinozoApi()
		{
			_serializer = new JsonSerializer();

			// The client is built only when none exists, so every instance shares one. Each request
			// waits for this setup to finish.
			if (App.httpClient == null)
			{
				initialization = InitializeBaseAddress();
			}
		}

		/// <summary>
		/// Runs at most once per instance, from the constructor, and stores the server, store and
		/// POS values on App.StoreSetting even when no client is built.
		/// </summary>
		private async Task InitializeBaseAddress()
		{
			App.StoreSetting.Server = await SecureStorage.GetAsync("HostServer");
			App.StoreSetting.StoreId = await SecureStorage.GetAsync("StoreId");
			App.StoreSetting.PosId = await SecureStorage.GetAsync("PosId");

			// Checked again after the awaits because another instance may have built the client in
			// the meantime. If Server or StoreId is empty, no client is made and later requests
			// fall into their catch blocks.
			if (App.httpClient == null
				&& !string.IsNullOrEmpty(App.StoreSetting.Server)
				&& !string.IsNullOrEmpty(App.StoreSetting.StoreId))
			{
				App.httpClient =
					new System.Net.Http.HttpClient();
				App.httpClient.BaseAddress = new Uri($"https://{App.StoreSetting.Server}.storecloud.example/{App.StoreSetting.StoreId}/api/");
				App.httpClient.DefaultRequestHeaders.Accept.Clear();
				App.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				// Set as a default header, so every request from every instance sends the same
				// Basic authorization.
				App.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

			}
		}

		public T GetInstance()
		{
			return typeof(T) == typeof(string) ? string.Empty as T : Activator.CreateInstance(typeof(T)) as T;
		}

		/// <summary>
		/// GetAsync
		/// </summary>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		public async Task<T> GetAsync(string endpoint)
		{
			try
			{
				await initialization;
				// Only full Internet access counts. Constrained or local-only access takes the
				// offline branch.
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					// Two retries 2 seconds apart give at most three attempts. Error statuses such
					// as 404 do not throw, so the body is parsed whatever the status.
					using (HttpResponseMessage response = await Policy.Handle<HttpRequestException>().
						WaitAndRetryAsync(2,
						retryCount => TimeSpan.FromSeconds(2)).ExecuteAsync(async () =>
						await App.httpClient.GetAsync(endpoint)))
					{
						using var stream = await response.Content.ReadAsStreamAsync();
						using (StreamReader reader = new StreamReader(stream))
						using (JsonTextReader jsonResponse = new JsonTextReader(reader))
						{
							// An empty body gives null. Malformed JSON throws into the catch,
							// which returns GetInstance() without a push notice.
							var resultObject = _serializer.Deserialize<T>(jsonResponse);
							if (resultObject != null)
							{
								return resultObject;
							}
							else
							{
								var pushOverService = DependencyService.Get<IPushOverService>();
								if (pushOverService is not null)
								{
									await pushOverService.PushMessageAsync($"{App.httpClient.BaseAddress}: [GET] return object is null");
								}
								return GetInstance();
							}
						}
					}
				}
				else
				{
					var pushOverService = DependencyService.Get<IPushOverService>();
					if (pushOverService is not null)
					{
						// If no client was built, reading BaseAddress here throws, and the catch
						// below supplies the result.
						await pushOverService.PushMessageAsync($"{App.httpClient.BaseAddress}: [GET] Not connected to internet");
					}
					return GetInstance();
				}
			}
			catch (Exception)
			{
				// Timeouts, a missing client and parse errors all end here with no notice and no
				// error text.
				return GetInstance();
			}
		}

		/// <summary>
		/// PostAsync
		/// </summary>
		/// <param name="endpoint"></param>
		/// <param name="postObject"></param>
		/// <returns></returns>
		public async Task<string> PostAsync(string endpoint, T postObject)
		{
			// Serialization runs outside the try, so an exception here reaches the caller instead
			// of becoming a "::::" string.
			var myContent = JsonConvert.SerializeObject(postObject, Formatting.Indented,
						new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Utc });
			HttpContent content = new StringContent(myContent, Encoding.UTF8, "application/json");
			try
			{
				await initialization;
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					responseString = string.Empty;
					// Three retries give at most four attempts, 2 seconds apart, and each attempt
					// sends the same content object.
					using (HttpResponseMessage responseMessage = await Policy.Handle<HttpRequestException>().
						WaitAndRetryAsync(3,
						retryCount => TimeSpan.FromSeconds(2)).ExecuteAsync(async () =>
						await App.httpClient.PostAsync(endpoint, content)))
					{
						responseString = await responseMessage.Content.ReadAsStringAsync();
						// Only 201 Created counts as success. For example, a 200 response with
						// body "{}" returns "::::{}".
						if (responseMessage.StatusCode == HttpStatusCode.Created)
						{
							return responseString;
						}
						return "::::" + responseString;
					}
				}
				else
				{
					return $"::::" + $" PRINOZO couldn't connect to the internet";
				}
			}
			catch (Exception ex)
			{
				return "::::" + ex.Message;
			}
		}

		/// <summary>
		/// PutAsync
		/// </summary>
		/// <param name="endpoint"></param>
		/// <param name="postObject"></param>
		/// <returns></returns>
		public async Task<string> PutAsync(string endpoint, T postObject)
		{
			var myContent = JsonConvert.SerializeObject(postObject, Formatting.Indented,
						new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Utc });
			HttpContent content = new StringContent(myContent, Encoding.UTF8, "application/json");
			try
			{
				await initialization;
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					responseString = string.Empty;
					// The body is returned whatever the status, so an error response is told apart
					// from success only by its content.
					using (HttpResponseMessage responseMessage = await Policy.Handle<HttpRequestException>().
						WaitAndRetryAsync(3,
						retryCount => TimeSpan.FromSeconds(2)).ExecuteAsync(async () =>
						await App.httpClient.PutAsync(endpoint, content)))
					{
						responseString = await responseMessage.Content.ReadAsStringAsync();
						return responseString;
					}
				}
				else
				{
					return $"::::" + $" PRINOZO couldn't connect to the internet";
				}
			}
			catch (Exception ex)
			{
				return "::::" + ex.Message;
			}
		}

		/// <summary>
		/// PutAsync
		/// </summary>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		public async Task<string> PutAsync(string endpoint)
		{
			try
			{
				await initialization;
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					responseString = string.Empty;
					using (HttpResponseMessage responseMessage = await Policy.Handle<HttpRequestException>().
						WaitAndRetryAsync(3,
						retryCount => TimeSpan.FromSeconds(2)).ExecuteAsync(async () =>
						await App.httpClient.PutAsync(endpoint, null)))
					{
						responseString = await responseMessage.Content.ReadAsStringAsync();
						return responseString;
					}
				}
				else
				{
					// Unlike the other PUT, the offline and exception messages here carry no
					// "::::" prefix.
					return $"PRINOZO couldn't connect to the internet";
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// DeleteAsync
		/// </summary>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		public Task<T> DeleteAsync(string endpoint)
		{
			// Task.Run runs the whole request on the thread pool, so the caller's synchronization
			// context is not used.
			return Task.Run(async () =>
			{
				string stringResult = string.Empty;
				try
				{
					await initialization;
					if (Connectivity.NetworkAccess == NetworkAccess.Internet)
					{
						stringResult = string.Empty;
						using (HttpResponseMessage response = await Policy.Handle<HttpRequestException>().
							WaitAndRetryAsync(3,
							retryCount => TimeSpan.FromSeconds(2)).ExecuteAsync(async () =>
							await App.httpClient.DeleteAsync(endpoint)))
						{
							stringResult = await response.Content.ReadAsStringAsync();
							// Uses JsonConvert with default settings. An empty body deserializes
							// to null and falls through to GetInstance().
							var obj = JsonConvert.DeserializeObject<T>(stringResult);
							if (obj != null)
							{
								return obj;
							}
							else
							{
								return GetInstance();
							}
						}
					}
					else
					{
						// Offline here returns GetInstance() without the push notice that GET
						// sends.
						return GetInstance();
					}
				}
				catch (Exception)
				{
					return GetInstance();
				}
			});
		}
		#endregion
	}
}
