using System;
using System.Linq;
using Plugin.Connectivity;
using Xunit;

namespace EmergencyAlert.Tests
{
	/// <summary>
	/// BusinessLogic through LoopbackSDK and the local store, as the launched App joins them.
	/// </summary>
	public class DataTests : Harness
	{
		static BusinessLogic Logic => BusinessLogic.SharedInstance();

		DateTime Installed()
		{
			// The install time is stored in local time, so it is turned to UTC before it is
			// compared with the UTC send times.
			return Run(() => App.Database.GetInstallationDetailsAsync()).created.ToUniversalTime();
		}

		[Fact]
		public void FetchAsksOnlyForAlertsSentAfterTheInstallationAndStoresNewOnes()
		{
			// On a phone ahead of UTC, as in France: the install time is kept in local time.
			string zone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
			// TimeZoneInfo caches the local zone, so without this the new TZ would not take
			// effect.
			TimeZoneInfo.ClearCachedData();
			try {
				Launch();
				var installed = Installed();
				// Send times are one minute on either side of the install, so only alert 2 should
				// be fetched.
				PostAlert(1, "Before install", installed.AddMinutes(-1));
				PostAlert(2, "After install", installed.AddMinutes(1));

				var fetched = Run(() => Logic.FetchAlertsAsync());
				Assert.Equal("After install", Assert.Single(fetched).headline);
				Assert.Equal("After install", Assert.Single(Run(() => Logic.GetAlertsAsync())).headline);
				Assert.Equal(1, Run(() => Logic.GetNotificationsCount()));
			} finally {
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void FetchUpdatesAStoredAlertOnlyWhenItsLastUpdatedIsNewer()
		{
			Launch();
			var sent = Installed().AddMinutes(1);
			PostAlert(1, "Flood", sent, ",\"expires\":\"2030-01-01T00:00:00Z\"");
			Run(() => Logic.FetchAlertsAsync());
			var stored = Run(() => Logic.GetAlertByIdAsync(1));
			stored.isRead = true;
			Logic.UpdateAnAlert(stored);
			System.Threading.Thread.Sleep(200); // UpdateAnAlert is not awaited
			Assert.Equal(0, Run(() => Logic.GetNotificationsCount()));

			// This has the same lastUpdated as the stored copy, so the stored 2030 expiry is
			// expected to stay.
			PostAlert(1, "Flood", sent, ",\"expires\":\"2031-01-01T00:00:00Z\"", "PUT");
			Run(() => Logic.FetchAlertsAsync());
			Assert.Equal(2030, Run(() => Logic.GetAlertByIdAsync(1)).expires.Value.Year);

			// Moving lastUpdated one minute later lets the 2032 expiry replace the stored one.
			PostAlert(1, "Flood", sent.AddMinutes(1), ",\"expires\":\"2032-01-01T00:00:00Z\"", "PUT");
			Run(() => Logic.FetchAlertsAsync());
			Assert.Equal(2032, Run(() => Logic.GetAlertByIdAsync(1)).expires.Value.Year);
			Assert.Equal(1, Run(() => Logic.GetNotificationsCount())); // a changed alert is unread again
		}

		[Fact]
		public void FetchGivesTheLocalStoreWhenOfflineOrTheServerIsDown()
		{
			Launch();
			PostAlert(1, "Stored", Installed().AddMinutes(1));
			Run(() => Logic.FetchAlertsAsync());
			// Alert 2 is never fetched, so getting only "Stored" back shows that the local store
			// answered.
			PostAlert(2, "Not fetched", Installed().AddMinutes(1));

			CrossConnectivity.Current.IsConnected = false;
			try {
				Assert.Equal("Stored", Assert.Single(Run(() => Logic.FetchAlertsAsync())).headline);
			} finally {
				CrossConnectivity.Current.IsConnected = true;
			}

			// With the server stopped, requests fail and the local store is expected to answer
			// instead.
			Server.StopAsync().GetAwaiter().GetResult();
			Assert.Equal("Stored", Assert.Single(Run(() => Logic.FetchAlertsAsync())).headline);
		}

		[Fact]
		public void NewsComesFromTheServerAndFromTheLocalCopyWhenItCannot()
		{
			PostNews(3);
			Launch();
			Assert.Equal(3, Run(() => Logic.GetAllNews()).Count());
			Post("NewsViews", "{\"Id\":9,\"NewsTitle\":\"Only on the server\",\"NewsContent\":\"x\",\"LastUpdate\":\"2026-11-20T10:00:00Z\"}");
			System.Threading.Thread.Sleep(500); // the local copy is written after GetAllNews returns

			CrossConnectivity.Current.IsConnected = false;
			try {
				Assert.Equal(3, Run(() => Logic.GetAllNews()).Count());
			} finally {
				CrossConnectivity.Current.IsConnected = true;
			}

			// A non-success answer gives null, and null gives the local copy.
			string api = Constant.API_URL;
			// This path has no API, so the server gives a non-success answer.
			Constant.API_URL = ServerUrl + "/missing/";
			try {
				Assert.Equal(3, Run(() => Logic.GetAllNews()).Count());
			} finally {
				Constant.API_URL = api;
			}

			// Four items now, because the item with Id 9 posted above comes from the restored
			// server.
			Assert.Equal(4, Run(() => Logic.GetAllNews()).Count());
			System.Threading.Thread.Sleep(500);
			Server.StopAsync().GetAwaiter().GetResult();
			Assert.Equal(4, Run(() => Logic.GetAllNews()).Count());
		}

		[Fact]
		public void RegisteringKeepsTheFirstInstallTimeAndSendsTheTokenToTheServer()
		{
			// The token sent at launch is expected to be 32 lowercase hex characters.
			Assert.Matches("registerDevice Android [0-9a-f]{32}", ServerLog(() => Launch()));
			var first = Run(() => App.Database.GetInstallationDetailsAsync());

			var registered = Run(() => Logic.RegisterDevice("token-2"));
			Assert.Equal("token-2", registered.deviceToken);
			Assert.Equal("Android", registered.deviceType);
			Assert.True(registered.id > 0);
			Assert.Equal(first.created.ToUniversalTime(), registered.created.ToUniversalTime());
			System.Threading.Thread.Sleep(200); // the local row is saved without waiting
			var stored = Run(() => App.Database.GetInstallationDetailsAsync());
			Assert.Equal("token-2", stored.deviceToken);
			Assert.Equal(first.created, stored.created);
		}
	}
}
