using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EmergencyAlert;
using Newtonsoft.Json;

namespace LoopbackSDK
{
	/// <summary>
	/// Client of the app's LoopBack REST server at Constant.API_URL. A non-success answer gives
	/// null; a failed connection throws.
	/// </summary>
	public class LoopbackManager
	{
		static readonly LoopbackManager _singleton = new LoopbackManager ();
		public static LoopbackManager SharedInstance ()
		{
			return _singleton;
		}

		readonly HttpClient client = new HttpClient ();

		// A model's collection is named after its class, as LoopBack does: Alert -> Alerts.
		public Task<IEnumerable<T>> FindAll<T> ()
		{
			return Send<IEnumerable<T>> (new HttpRequestMessage (HttpMethod.Get, Constant.API_URL + typeof(T).Name + "s"));
		}

		public Task<IEnumerable<T>> FindAll<T> (Filter filter)
		{
			string query = System.Uri.EscapeDataString (JsonConvert.SerializeObject (filter));
			return Send<IEnumerable<T>> (new HttpRequestMessage (HttpMethod.Get, Constant.API_URL + typeof(T).Name + "s?filter=" + query));
		}

		public Task<T> PostByUrl<T> (string url, object body)
		{
			return Send<T> (new HttpRequestMessage (HttpMethod.Post, Constant.API_URL + url) {
				Content = new StringContent (JsonConvert.SerializeObject (body), Encoding.UTF8, "application/json")
			});
		}

		async Task<T> Send<T> (HttpRequestMessage request)
		{
			using (var response = await client.SendAsync (request)) {
				if (!response.IsSuccessStatusCode) {
					return default(T);
				}
				return JsonConvert.DeserializeObject<T> (await response.Content.ReadAsStringAsync ());
			}
		}
	}
}
