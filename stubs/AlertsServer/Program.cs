// Stand-in for the app's LoopBack REST server, which cannot be had: an in-memory store of the
// collections the app calls, started on a loopback address (--urls http://127.0.0.1:3008).
// GET/POST /api/NewsViews; GET (filter where FIELD gt VALUE), POST and PUT (upsert by id)
// /api/Alerts; POST /api/installations/registerDevice. One log line per request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AlertsServer
{
	public class Program
	{
		public static void Main(string[] args)
		{
			Build(args).Run();
		}

		public static WebApplication Build(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.ClearProviders();
			var app = builder.Build();
			var store = new Store();
			app.Use(async (context, next) => {
				await next();
				Console.WriteLine($"{context.Request.Method} {context.Request.Path}{Uri.UnescapeDataString(context.Request.QueryString.Value ?? "")} -> {context.Response.StatusCode}");
			});
			app.MapGet("/api/NewsViews", () => store.Find("NewsViews", null));
			app.MapPost("/api/NewsViews", (JsonObject item) => store.Save("NewsViews", "Id", item));
			app.MapGet("/api/Alerts", (string filter) => store.Find("Alerts", filter));
			app.MapPost("/api/Alerts", (JsonObject item) => store.Save("Alerts", "id", item));
			app.MapPut("/api/Alerts", (JsonObject item) => store.Save("Alerts", "id", item));
			app.MapPost("/api/installations/registerDevice", (JsonObject device) => {
				Console.WriteLine($"registerDevice {device["deviceType"]} {device["deviceToken"]}");
				return store.Save("installations", "id", device);
			});
			return app;
		}
	}

	/// <summary>
	/// The collections, each a list of JSON objects.
	/// </summary>
	class Store
	{
		readonly Dictionary<string, List<JsonObject>> collections = new Dictionary<string, List<JsonObject>>();

		List<JsonObject> Collection(string name)
		{
			if (!collections.TryGetValue(name, out var items))
				collections[name] = items = new List<JsonObject>();
			return items;
		}

		/// <summary>
		/// Adds the item, or replaces the one with its id; an item without an id (or id 0) gets the
		/// next one.
		/// </summary>
		public JsonObject Save(string name, string idField, JsonObject item)
		{
			lock (collections) {
				var items = Collection(name);
				if (item[idField] == null || (int)item[idField] == 0)
					item[idField] = items.Count == 0 ? 1 : items.Max(i => (int)i[idField]) + 1;
				items.RemoveAll(i => (int)i[idField] == (int)item[idField]);
				items.Add(item);
				return item;
			}
		}

		/// <summary>
		/// Lists the collection, keeping only the items whose fields are after the filter's gt values.
		/// </summary>
		public JsonArray Find(string name, string filter)
		{
			var where = filter == null ? null : JsonNode.Parse(filter)["where"]?.AsObject();
			lock (collections) {
				var found = Collection(name).Where(item => where == null || where.All(condition => IsAfter(item[condition.Key], condition.Value["gt"])));
				return new JsonArray(found.Select(item => item.DeepClone()).ToArray());
			}
		}

		static bool IsAfter(JsonNode value, JsonNode bound)
		{
			if (value == null || bound == null)
				return false;
			string a = value.ToString(), b = bound.ToString();
			if (DateTimeOffset.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var da)
				&& DateTimeOffset.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var db))
				return da > db;
			if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var na) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var nb))
				return na > nb;
			return string.CompareOrdinal(a, b) > 0;
		}
	}
}
