/*
 * Shows one news item bound to its NewsViewModel, hides the image when its URL is only the server
 * prefix, and shares the item when the share control is tapped. While the page is on screen it
 * listens for push notices; on each notice and on each appearance it syncs alerts through
 * BusinessLogic and then refreshes the title bar.
 */
using System;
using Xamarin.Forms;
using Plugin.Connectivity;
using LoopbackSDK;
using Plugin.FirebasePushNotification;
using Plugin.Share.Abstractions;
using Plugin.Share;

namespace EmergencyAlert
{
    public partial class NewsDetailPage : ContentPage
    {
        NewsViewModel CurrentNewsVm;
        EventHandler<PushDataEventArgs> NotificationReceived;
        public NewsDetailPage(NewsViewModel news)
        {
            InitializeComponent();
            // init runs before BindingContext is set, and it only sets up the navigation bar and
            // the title bar.
            init();
            CurrentNewsVm = news;
            BindingContext = CurrentNewsVm;
            // The view model builds ImageUrl as the server prefix plus the item's own path, so a
            // null path leaves exactly the prefix, and the image is hidden.
            CurrentNewsVm.ImageVisible = CurrentNewsVm.ImageUrl != Constant.SERVER_URL;
            ShareClicked.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ShareBtnClicked();
                })
            });
            // Like the list page, the handler is on the push service only while the page is shown,
            // so a closed page is not kept alive and fetches nothing.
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
            // The handler is attached before this fetch, so a notice that arrives during the fetch
            // also runs one; the refresh waits for the sync, and base.OnAppearing runs only after
            // it.
            await BusinessLogic.SharedInstance().FetchAlertsAsync();
            TitleBar.Refresh().DoNotWait();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Removal works because the same delegate instance stored in the field is passed; a
            // new lambda here would not match the attached one.
            CrossFirebasePushNotification.Current.OnNotificationReceived -= NotificationReceived;
            base.OnDisappearing();
        }

        void init()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            TitleBar.Init(this, i18n.AppResources.NEWS_DETAIL, true);

        }

        /// <summary>
        /// Shares the item's title, content and link through the platform's share sheet.
        /// </summary>
        void ShareBtnClicked()
        {
            // Url takes the full image address, the only URL the view model holds; the share task
            // is not awaited.
            CrossShare.Current.Share(new ShareMessage
            {
                Title = CurrentNewsVm.NewsTitle,
                Text = CurrentNewsVm.NewsContent,
                Url = CurrentNewsVm.ImageUrl
            }).DoNotWait();
        }

    }
}
