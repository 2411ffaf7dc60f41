/*
 * Shows a disclaimer on first launch and acts on the user's reply. The text is inline HTML in a
 * web view. Accepting clears the first-launch setting and replaces the root page with the tabbed
 * main page. Cancelling asks once more and, if confirmed, closes the app through a platform
 * service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EmergencyAlert
{
	public partial class DisclaimerPage : ContentPage
	{
		public DisclaimerPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			var source = new HtmlWebViewSource ();
			// The style rule justifies every paragraph in the web view.
			source.Html = @"<html>
			<style type=""text/css"">p { text-align: justify}</style>
			<body>
			<p>The content of this application is provided as an information source only.</p>
			<p>In view of the dynamic nature of the information being provided, this mobile application makes no statements, representations, or warranties about the accuracy or completeness of its information with time, and you should not rely solely on, any information contained in this application for any future actions you might take.</p>
			<p>The Emergency Alert mobile application disclaims all responsibility and all liability(including without limitation, liability in negligence) for all expenses, losses, damages and costs you might incur as a result of the information being inaccurate or incomplete in any way, and for any reason.</p>
			<p>Despite our best efforts, Emergency Alert mobile application makes no warranties that the information in this publication is free of infection by computer viruses or other contamination.</p>
			</body>
			</html>";
			browser.Source = source;
		}

		public void AcceptDisclaimer(object sender, EventArgs e)
		{
			// Cleared first, so the disclaimer won't be treated as pending on the next launch.
			Helpers.Settings.FirstTimeLaunch = false;
			// Swapping MainPage replaces the whole stack, so the disclaimer can't be navigated
			// back to.
			Application.Current.MainPage = new EmergencyAlertPage ();
		}

		public async void OnCancel(object sender, EventArgs e)
		{
			// DisplayAlert returns true for the first button (OK) and false for CANCEL, so only OK
			// goes on to close the app.
			bool close = await DisplayAlert("Warning", "The Application will now close.", i18n.AppResources.OK, i18n.AppResources.CANCEL);
			if (close) {
				DependencyService.Get<ICloseApp> ().CloseApplication ();
			}
		}
	}
}
