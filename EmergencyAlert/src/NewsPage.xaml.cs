/*
 * Lists news in pages of Constant.Limit items, newest first, with a text search and with more
 * items loaded on scroll. GetAllNews pulls the full list through BusinessLogic into AllNews and
 * fills FilteredNews with the first page. OnItemAppearing calls LoadMore when the last row shows,
 * and LoadMore appends the next page, starting from the count already shown. FilterNews rebinds
 * the list either to a copy of the shown pages or to every matching item in AllNews, and
 * IsSearching stops paging while search results are shown. NewsViewModel wraps a stored NewsView
 * for binding, and Constant holds the server URLs and the page size.
 */
using System;
using System.Collections.Generic;
using EmergencyAlert.i18n;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using LoopbackSDK;
using Plugin.FirebasePushNotification;
namespace EmergencyAlert
{
    public partial class NewsPage : ContentPage
    {
        AllNewsViewModel ViewModel;
        /// <summary>
        /// Number of items to skip when taking the next page; it is reset to 0 before a full reload
        /// and set to the shown count by LoadMore.
        /// </summary>
        int RecordCount;
        /// <summary>
        /// True while search results are shown, which turns off loading more; an empty search box
        /// or a reload clears it.
        /// </summary>
        bool IsSearching;
        EventHandler<PushDataEventArgs> NotificationReceived;
        public NewsPage()
        {
            InitializeComponent();
            TitleBar.Init(this, AppResources.NEWS_TITLE, false);
            NavigationPage.SetHasNavigationBar(this, false);
			ViewModel = new AllNewsViewModel();
			BindingContext = ViewModel;
            ViewModel.ShowNoResult = false;
            newsListView.RefreshCommand = new Command(() =>
            {
                // IsRefreshing is set back to false right after GetAllNews starts, not after it
                // finishes; GetAllNews shows and hides its own XHUD over the wait.
                newsListView.IsRefreshing = true;
                RecordCount = 0;
                GetAllNews().DoNotWait();
                newsListView.IsRefreshing = false;
            });
            // The handler is on the push service only while the page is shown, so one push notice
            // runs the alert fetch once for the page on screen; any exception is dropped so that it
            // cannot escape the async void handler.
            NotificationReceived = async (s, p) =>
            {
                try
                {
                    await BusinessLogic.SharedInstance().FetchAlertsAsync();
                    TitleBar.Refresh().DoNotWait();
                }
                catch (Exception)
                {
                }
            };
        }
		protected async override void OnAppearing()
		{
            CrossFirebasePushNotification.Current.OnNotificationReceived += NotificationReceived;
            await BusinessLogic.SharedInstance().FetchAlertsAsync();
            TitleBar.Refresh().DoNotWait();
            // News is loaded only when nothing is shown yet, so coming back from the detail page
            // keeps the current list, while alerts are synced on every appearance.
            if (ViewModel.FilteredNews.Count() == 0)
            {
                RecordCount = 0;
                GetAllNews().DoNotWait();
            }
			base.OnAppearing();
		}
		protected override void OnDisappearing()
		{
            CrossFirebasePushNotification.Current.OnNotificationReceived -= NotificationReceived;
			base.OnDisappearing();
		}
        /// <summary>
        /// Replaces AllNews with the full result and FilteredNews with the page that starts at
        /// RecordCount; a null result is reported as a connection problem.
        /// </summary>
        async Task GetAllNews()
        {
            XHUD.SharedInstance().Show(null);
            try
            {
                IsSearching = false;
                var all = await BusinessLogic.SharedInstance().GetAllNews();
                if (all == null)
                {
                    XHUD.SharedInstance().Hide();
                    await DisplayAlert(AppResources.WARNING, AppResources.CHECK_CONNECTION, AppResources.OK);
                    return;
                }
                ViewModel.AllNews = new List<NewsView>(all);
                ViewModel.FilteredNews.Clear();
                // Items are sorted newest first, the page at RecordCount is taken, and the page is
                // sorted again; with 25 items, Limit 10 and RecordCount 0 this adds the newest 10.
                foreach (NewsViewModel news in all.Select(n => new NewsViewModel(n)).OrderByDescending(n => n.LastUpdate).Skip(RecordCount).Take(Constant.Limit).ToList().Distinct().OrderByDescending(n => n.LastUpdate))
                {
                    ViewModel.FilteredNews.Add(news);
                }
                // The list is pointed back at FilteredNews, because FilterNews may have bound it
                // to another collection.
                newsListView.ItemsSource = ViewModel.FilteredNews;
                SetResultValue(ViewModel.FilteredNews.Count());
                // ShowNoResult is true only when the page came back empty.
                if (ViewModel.FilteredNews.Count == 0 || ViewModel == null)
                {
                    ViewModel.ShowNoResult = true;
                }
                else
                {
                    ViewModel.ShowNoResult = false;
                }
                XHUD.SharedInstance().Hide();
            }
            catch (Exception)
            {
                XHUD.SharedInstance().Hide();
                await DisplayAlert(AppResources.ERROR, AppResources.ERROR_OCCURRED, AppResources.OK);
            }
        }
        void SetResultValue(int numberOfResults)
        {
            resultAmountLabel.Text = numberOfResults.ToString();
        }
        public async void DidSelectNews(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection below raises this handler again with a null item, which
                // this check ignores; clearing it also lets the same row be tapped again.
                if (e.SelectedItem == null)
                {
                    return;
                }
                ((ListView)sender).SelectedItem = null;
                XHUD.SharedInstance().Show(null);
                var newsDetailPage = new NewsDetailPage((NewsViewModel)e.SelectedItem);
                XHUD.SharedInstance().Hide();
                await Navigation.PushAsync(newsDetailPage);
            }
            catch (Exception)
            {
            }
        }
        public void FilterNews(object sender, TextChangedEventArgs e)
        {
            // The old binding is removed first, so the new source fully replaces whatever the list
            // showed.
            newsListView.RemoveBinding(ItemsView<Cell>.ItemsSourceProperty);
            if (string.IsNullOrWhiteSpace(newsSearchBar.Text))
            {
                IsSearching = false;
                // An empty search box shows a copy of the pages already loaded, not every item in
                // AllNews.
                var newsList = new ObservableCollection<NewsViewModel>();

                foreach (NewsViewModel news in ViewModel.FilteredNews)
                {
                    newsList.Add(news);

                }
                SetResultValue(newsList.Count());
                Binding itemSourceBinding = new Binding();
                itemSourceBinding.Source = newsList;
                newsListView.SetBinding(ListView.ItemsSourceProperty, itemSourceBinding);
                ViewModel.ShowNoResult = false;
            }
            else
            {
                IsSearching = true;
                // Search covers all of AllNews, not just the loaded pages, and both sides are
                // lowered, so "Flood" matches "flood warning".
                var newsFilteredBySearch = ViewModel.AllNews.Select(n => new NewsViewModel(n)).Where(
                    
                  res => res.NewsContent.ToLower().Contains(newsSearchBar.Text.ToLower())

                || res.NewsTitle.ToLower().Contains(newsSearchBar.Text.ToLower()));

                // Search results are sorted oldest first, the reverse of the paged list; ToList
                // runs the query once, so the counts below do not repeat the search.
                newsFilteredBySearch = newsFilteredBySearch.OrderBy(n => n.LastUpdate).ToList();
                var newsList = new ObservableCollection<NewsViewModel>(newsFilteredBySearch);
                SetResultValue(newsList.Count());
                Binding itemSourceBinding = new Binding();
                itemSourceBinding.Source = newsList;
                newsListView.SetBinding(ListView.ItemsSourceProperty, itemSourceBinding);
                ViewModel.ShowNoResult = newsFilteredBySearch.Count() == 0;
            }
        }
        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // No paging while search results are shown.
                if (IsSearching)
                    return;

                // The cast fits both the ObservableCollection and the List set by LoadMore; an
                // empty or non-list source throws here, and the catch below swallows it.
                IList<NewsViewModel> source = ((ListView)sender).ItemsSource as IList<NewsViewModel>;
                var finalObject = source[source.Count - 1];
                var finalObjectID = finalObject.Id;
                if (((NewsViewModel)e.Item).Id == finalObjectID)
                {
                    // Loads more only when there is more than one page in total and not every item
                    // is shown yet; for example, 25 items with 20 shown loads the last 5, and with
                    // 25 shown it stops.
                    if (ViewModel.AllNews.Count() > Constant.Limit && ViewModel.AllNews.Count() != ViewModel.FilteredNews.Count())
                    {
                        LoadMore();
                    }
                }
            }
            catch (Exception)
            {
                
            }

        }
        void LoadMore()
        {
            XHUD.SharedInstance().Show(null);
            // The next page starts after the items already shown; with 10 shown, it takes items 11
            // to 20.
            RecordCount = ViewModel.FilteredNews.Count();
            foreach (NewsViewModel news in ViewModel.AllNews.Select(n => new NewsViewModel(n)).OrderByDescending(n => n.LastUpdate).Skip(RecordCount).Take(Constant.Limit).ToList().Distinct().OrderByDescending(n => n.LastUpdate))
            {
                ViewModel.FilteredNews.Add(news);
            }
            // ItemsSource becomes a new sorted List rather than FilteredNews itself, and
            // OnItemAppearing still finds the last row through its IList cast.
            newsListView.ItemsSource = ViewModel.FilteredNews.Distinct().OrderByDescending(n=>n.LastUpdate).ToList();
            SetResultValue(ViewModel.FilteredNews.Count());
            if (ViewModel.FilteredNews.Count == 0 || ViewModel == null)
            {
                ViewModel.ShowNoResult = true;
            }
            else
            {
                ViewModel.ShowNoResult = false;
            }
            // The HUD is hidden by a continuation two seconds later, not when the items are added.
            Task.Delay(2000).ContinueWith(t =>
            {
                XHUD.SharedInstance().Hide();
            });
        }
    }

	/// <summary>
	/// Page state: AllNews holds every item from the last load and FilteredNews the rows shown so
	/// far; setting FilteredNews or ShowNoResult raises a change notice, while AllNews is a plain
	/// field.
	/// </summary>
	public class AllNewsViewModel : BaseViewModel
	{
   
		bool showNoResult;

        public ObservableCollection<NewsViewModel> FilteredNews
		{
			get { return filteredNews; }
			set
			{
				filteredNews = value;
				RaiseChange("FilteredNews");
			}
		}

		public List<NewsView> AllNews = new List<NewsView>();

		ObservableCollection<NewsViewModel> filteredNews = new ObservableCollection<NewsViewModel>();

		public AllNewsViewModel()
		{
			ShowNoResult = false;
		}

		public bool ShowNoResult
		{
			get { return showNoResult; }
			set { showNoResult = value; RaiseChange("ShowNoResult"); }
		}
	}

    public class NewsViewModel : BaseViewModel
    {
        /// <summary>
        /// A plain field with no change notice; OnItemAppearing matches rows by it to find the last
        /// one.
        /// </summary>
        public int Id;
        string newsTitle, imageUrl, newsContent, newsCategory;
        DateTime lastUpdate; NewsView news;
        bool isDeleted;
        bool imageVisible;
        /// <summary>
        /// With a NewsView it copies the fields, prefixes ImageUrl with the server URL and turns
        /// LastUpdate into local time; with null every field keeps its default, and News is never
        /// set here.
        /// </summary>
        public NewsViewModel(NewsView news = null)
		{
			if (news != null)
			{
                Id = news.Id;
                NewsTitle = news.NewsTitle;
                ImageUrl = Constant.SERVER_URL + news.ImageUrl;
                NewsContent = news.NewsContent;
                LastUpdate = news.LastUpdate.ToLocalTime();
                NewsCategory = news.NewsCategoryName;
                ImageVisible = true;
			}
        }

        public bool ImageVisible
        {
            get { return imageVisible; }
            set { imageVisible = value; RaiseChange("ImageVisible"); }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            set { isDeleted = value; RaiseChange("IsDeleted"); }
        }
        public string NewsCategory
        {
            get { return newsCategory; }
            set { newsCategory = value; RaiseChange("NewsCategory"); }
        }

        public NewsView News
		{
			get { return news; }
			set { news = value; RaiseChange("News"); }
		}

		public string NewsTitle
		{
			get { return newsTitle; }
			set { newsTitle = value; RaiseChange("NewsTitle"); }
		}

		public string ImageUrl
		{
			get { return imageUrl; }
			set { imageUrl = value; RaiseChange("ImageUrl"); }
		}

		public string NewsContent
		{
			get { return newsContent; }
			set { newsContent = value; RaiseChange("NewsContent"); }
		}

		public DateTime LastUpdate
		{
			get { return lastUpdate; }
			set { lastUpdate = value; RaiseChange("LastUpdate"); }
		}
    }

    /// <summary>
    /// The stored form of a news item, keyed by Id in the local SQLite table, from which
    /// NewsViewModel is built.
    /// </summary>
    public class NewsView
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string NewsTitle { get; set; }
        public string ImageUrl { get; set; }
        public string ImageName { get; set; }
        public string NewsContent { get; set; }
        public DateTime LastUpdate { get; set; }
        public string NewsCategoryName { get; set; }       
    }

    /// <summary>
    /// Shared settings: the server base URL, the API URL built from it, and Limit, the page size
    /// NewsPage uses.
    /// </summary>
    public class Constant
	{
		public Constant()
		{
		}
        public static String SERVER_URL = "https://alerts-server.example:3008/";
        /// <summary>
        /// Computed once from SERVER_URL when the type is set up, so a later change to SERVER_URL
        /// does not change it.
        /// </summary>
        public static String API_URL = SERVER_URL + "api/";
        public static int Limit = 10;
    }

}
