using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EmergencyAlert
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TitleBar : ContentView
	{
		Page page;

		public TitleBar ()
		{
			InitializeComponent ();
		}

		public void Init (Page page, string title, bool showBack)
		{
			this.page = page;
			titleLabel.Text = title;
			backButton.IsVisible = showBack;
		}

		/// <summary>
		/// Shows the count of new alerts as a badge, hidden while there are none.
		/// </summary>
		public async Task Refresh ()
		{
			int count = await BusinessLogic.SharedInstance ().GetNotificationsCount ();
			badgeLabel.Text = count.ToString ();
			badgeLabel.IsVisible = count > 0;
		}

		async void OnBack (object sender, EventArgs e)
		{
			await page.Navigation.PopAsync ();
		}
	}
}
