using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EmergencyAlert.Droid;
using Microsoft.AspNetCore.Builder;
using PhoneStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmergencyAlert.Tests
{
	/// <summary>
	/// Each test gets its own stand-in server on a free loopback port and its own data folder, and
	/// starts the app through the head's own start code.
	/// </summary>
	public abstract class Harness : IDisposable
	{
		protected readonly WebApplication Server = AlertsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
		protected readonly string ServerUrl;
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ea-test-" + Guid.NewGuid().ToString("N"));
		protected Phone Phone;
		protected string Screen;
		static readonly HttpClient http = new HttpClient();

		protected Harness()
		{
			Server.StartAsync().GetAwaiter().GetResult();
			ServerUrl = Server.Urls.First();
		}

		/// <summary>
		/// Starts the app; with accept, a first launch also accepts the disclaimer.
		/// </summary>
		protected void Launch(bool accept = true)
		{
			var screen = new StringWriter();
			Phone = MainActivity.Start(ServerUrl, DataFolder, screen);
			Screen = screen.ToString();
			if (accept && Screen.Contains("[Accept disclaimer]"))
				Do("tap Accept");
		}

		protected string Do(string command)
		{
			return Screen = Phone.Do(command);
		}

		/// <summary>
		/// Runs the action and gives what the stand-in server logged meanwhile.
		/// </summary>
		protected static string ServerLog(Action action)
		{
			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut(log);
			try {
				action();
			} finally {
				Console.SetOut(console);
			}
			return log.ToString();
		}

		protected static T Run<T>(Func<Task<T>> call)
		{
			return Task.Run(call).GetAwaiter().GetResult();
		}

		protected void Post(string path, string json, string method = "POST")
		{
			var request = new HttpRequestMessage(new HttpMethod(method), ServerUrl + "/api/" + path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
			Assert.True(http.SendAsync(request).GetAwaiter().GetResult().IsSuccessStatusCode);
		}

		/// <summary>
		/// Posts an alert sent and last updated at the given time, in UTC.
		/// </summary>
		protected void PostAlert(int id, string headline, DateTime time, string extra = "", string method = "POST")
		{
			string at = time.ToUniversalTime().ToString("o");
			Post("Alerts", $"{{\"id\":{id},\"headline\":\"{headline}\",\"sender\":\"Met Office\",\"sent\":\"{at}\",\"lastUpdated\":\"{at}\",\"Event\":\"Weather\"{extra}}}", method);
		}

		protected void PostNews(int count)
		{
			for (int i = 1; i <= count; i++)
				Post("NewsViews", $"{{\"Id\":{i},\"NewsTitle\":\"Headline {i:00}\",\"NewsContent\":\"Story number {i:00}\",\"LastUpdate\":\"2026-11-{i:00}T10:00:00Z\",\"NewsCategoryName\":\"Safety\",\"ImageUrl\":\"{(i == 1 ? "img/one.png" : "")}\"}}");
		}

		protected static int Rows(string screen)
		{
			return screen.Split('\n').Count(line => line.StartsWith("- "));
		}

		public void Dispose()
		{
			Server.StopAsync().GetAwaiter().GetResult();
		}
	}
}
