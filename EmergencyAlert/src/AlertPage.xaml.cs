using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EmergencyAlert.i18n;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EmergencyAlert
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertPage : ContentPage
	{
		/// <summary>
		/// AllAlerts holds the active alerts, FilteredAlerts the ones the search bar lets through.
		/// </summary>
		AlertsViewModel ViewModel;
		EventHandler<PushDataEventArgs> NotificationReceived;

		public AlertPage ()
		{
			InitializeComponent ();
			TitleBar.Init (this, AppResources.ALERT, false);
			NavigationPage.SetHasNavigationBar (this, false);
			ViewModel = new AlertsViewModel ();
			BindingContext = ViewModel;
			// While the page is shown, a push notice reloads the list as well as the title bar's count.
			NotificationReceived = async (s, p) => {
				try {
					await LoadAlerts ();
				} catch (Exception) {
				}
			};
		}

		protected async override void OnAppearing ()
		{
			CrossFirebasePushNotification.Current.OnNotificationReceived += NotificationReceived;
			await LoadAlerts ();
			base.OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			CrossFirebasePushNotification.Current.OnNotificationReceived -= NotificationReceived;
			base.OnDisappearing ();
		}

		/// <summary>
		/// Fetches the alerts from the server, then lists the active ones, newest first.
		/// </summary>
		async Task LoadAlerts ()
		{
			XHUD.SharedInstance ().Show (null);
			await BusinessLogic.SharedInstance ().FetchAlertsAsync ();
			TitleBar.Refresh ().DoNotWait ();
			var alerts = await BusinessLogic.SharedInstance ().GetAlertsAsync ();
			ViewModel.AllAlerts = alerts == null ? new List<Alert> () : alerts.OrderByDescending (a => a.sent).ToList ();
			FilterAlerts (alertSearchBar, null);
			XHUD.SharedInstance ().Hide ();
		}

		/// <summary>
		/// Matches headline, event and description without regard to case; an empty query lists all.
		/// </summary>
		public void FilterAlerts (object sender, TextChangedEventArgs e)
		{
			string text = (alertSearchBar.Text ?? "").ToLower ();
			var found = ViewModel.AllAlerts.Where (a => text.Trim () == ""
				|| (a.headline ?? "").ToLower ().Contains (text)
				|| (a.Event ?? "").ToLower ().Contains (text)
				|| (a.description ?? "").ToLower ().Contains (text)).ToList ();
			ViewModel.FilteredAlerts = new ObservableCollection<Alert> (found);
			resultAmountLabel.Text = found.Count.ToString ();
			ViewModel.ShowNoResult = found.Count == 0;
		}
	}
}
