/*
 * Runs a bottom tab bar whose menu tab opens a modal menu rather than a page. Leaving any other
 * tab records it as the last page, so the menu can highlight it and return to it. Menu choices
 * come back as an index (0 return, 1 search, 2 news) through the view model's event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EmergencyAlert
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmergencyAlertPage : BottomBarPage
	{
		private Page lastPage;

		public EmergencyAlertPage()
		{
			InitializeComponent();
			// Subscribed before CurrentPage is set, so the handler can also record the first tab
			// selected here.
			CurrentPageChanged += OnCurrentPageChanged;
			CurrentPage = Children[1];

			if (Device.RuntimePlatform == Device.Android) {
				BarTextColor = Color.White;
				BarTheme = BarThemeTypes.DarkWithAlpha;
			}
		}

		void OnCurrentPageChanged (object sender, EventArgs e)
		{
			try {
			if (CurrentPage == MenuTab) {

				// Highlights the menu entry of the tab that was open before the menu tab.
				var menuVm = new MenuViewModel () {
					CurrentMenuIndex = getCurrentMenuIndex (lastPage)
				};
						
				menuVm.MenuItemClicked += OnMenuItemClicked;

				MenuPage menuPage = new MenuPage ();
				menuPage.BindingContext = menuVm;
				// Navigation calls here are not awaited, and any exception thrown in this handler
				// is caught and discarded.
				Navigation.PushModalAsync (menuPage);

			} else {
				// Any pages pushed inside the newly selected tab are popped back to its root.
				CurrentPage.Navigation.PopToRootAsync ();
				lastPage = CurrentPage;
			}
			} catch (Exception) {
			}
		}

		void OnMenuItemClicked (object sender, int e)
		{
			switch (e) {
			case 0:
				// Index 0 returns to the last tab. If none was recorded, the current tab stays.
				// Indexes other than 0 to 2 change no tab.
				if (lastPage != null) {
					CurrentPage = lastPage;
				}
				break;
			case 1:
				CurrentPage = SearchTab;
				break;
			case 2:
				CurrentPage = NewsTab;
				break;
			}
			// Runs for every index, so the menu always closes.
			Navigation.PopModalAsync ();

		}

		/// <summary>
		/// Matches the menu's button indexes: search is 1, news is 2, and any other page (including
		/// null) is 0.
		/// </summary>
		int getCurrentMenuIndex (Page page)
		{
			if (page == SearchTab) {
				return 1;
			} else if (page == NewsTab) {
				return 2;
			} 
			return 0;
		}
	}
}
