using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Polly;

namespace MelnoTor.Helpers
{
	public class JsonHelpers<T> where T : class

	{
		public T GetInstance()
		{
			return Activator.CreateInstance(typeof(T)) as T;
		}

		/// <summary>
		/// Same settings as PrinozoApi: nulls are left out and DateTimes are written as UTC.
		/// </summary>
		public string JsonSerializer(T CSharpObject)
		{
			return JsonConvert.SerializeObject(CSharpObject, Formatting.Indented,
						new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateTimeZoneHandling = DateTimeZoneHandling.Utc });
		}

		/// <summary>
		/// Malformed JSON gives a new T. A JSON literal null gives null.
		/// </summary>
		public T JsonDeserializer(string jsonString)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(jsonString);
			}
			catch (Exception)
			{
				return GetInstance();
			}

		}
	}
}
