// Stand-in for the Plugin.FirebasePushNotification NuGet plugin and the push service behind it
// (not served): Initialize issues a new device token, delivered on the main thread once the app
// runs; Deliver raises a notification, as the phone's `push` command does.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Plugin.FirebasePushNotification
{
	public class PushTokenEventArgs : EventArgs
	{
		public string Token { get; set; }
	}

	public class PushDataEventArgs : EventArgs
	{
		public IDictionary<string, object> Data { get; set; }
	}

	public static class CrossFirebasePushNotification
	{
		public static FirebasePushNotificationManager Current { get; private set; } = new FirebasePushNotificationManager();

		/// <summary>
		/// Starts a new push session, as an app launch does: handlers of an earlier launch are dropped.
		/// </summary>
		public static void Initialize()
		{
			var manager = Current = new FirebasePushNotificationManager();
			string token = Guid.NewGuid().ToString("N");
			Device.BeginInvokeOnMainThread(() => manager.IssueToken(token));
		}
	}

	public class FirebasePushNotificationManager
	{
		public event EventHandler<PushTokenEventArgs> OnTokenRefresh;
		public event EventHandler<PushDataEventArgs> OnNotificationReceived;

		internal void IssueToken(string token)
		{
			OnTokenRefresh?.Invoke(this, new PushTokenEventArgs { Token = token });
		}

		public void Deliver(IDictionary<string, object> data)
		{
			OnNotificationReceived?.Invoke(this, new PushDataEventArgs { Data = data });
		}
	}
}
