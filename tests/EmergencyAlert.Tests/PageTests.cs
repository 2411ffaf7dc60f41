/*
 * Drives the app's pages through the phone's text commands and checks the rendered screen: the
 * order, notes and expiry of alert rows, search on alerts and news, news paging and detail,
 * fetches on push, and the loading overlay. Data is posted to the server before Launch, so the
 * first load already sees it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Xunit;

namespace EmergencyAlert.Tests
{
	public class PageTests : Harness
	{
		[Fact]
		public void AlertsTabListsActiveAlertsWithNotesAndExpiryWhereDue()
		{
			// Sent times are a minute apart, which fixes the row order: the latest-sent alert
			// comes first, so rows[0] is alert 3 and rows[2] is alert 1.
			var later = DateTime.UtcNow.AddMinutes(5);
			PostAlert(1, "Flood warning", later, ",\"status\":\"Exercise\",\"note\":\"Only an exercise\",\"expires\":\"2099-01-01T00:00:00Z\"");
			// Alert 2 has a past expiry and no exercise status or error type; it still counts
			// among the 3 results, but its note and expiry are expected to stay hidden.
			PostAlert(2, "Storm alert", later.AddMinutes(1), ",\"note\":\"Not shown\",\"expires\":\"2001-01-01T00:00:00Z\"");
			PostAlert(3, "Wrong alert", later.AddMinutes(2), ",\"msgType\":\"Error\",\"note\":\"Sent in error\"");
			Launch();

			Assert.Contains("Results  3", Screen);
			string[] rows = Screen.Split('\n').Where(line => line.StartsWith("- ")).ToArray();
			Assert.StartsWith("- *Wrong alert*", rows[0]);
			Assert.Contains("Sent in error", rows[0]);
			Assert.Contains("Only an exercise", rows[2]);
			Assert.Contains("| To ", rows[2]);
			Assert.DoesNotContain("Not shown", rows[1]);
			Assert.DoesNotContain("| To ", rows[1]);
		}

		[Fact]
		public void AlertSearchFiltersAndSaysWhenNothingMatches()
		{
			PostAlert(1, "Flood warning", DateTime.UtcNow.AddMinutes(5));
			PostAlert(2, "Storm alert", DateTime.UtcNow.AddMinutes(5));
			Launch();

			// Upper-case STORM still matches "Storm alert", so the search ignores case.
			Do("type STORM");
			Assert.Equal(1, Rows(Screen));
			Assert.Contains("Results  1", Screen);
			Do("type tsunami");
			Assert.Equal(0, Rows(Screen));
			Assert.Contains("no results found", Screen);
			// An empty "type" clears the query and brings both rows back.
			Do("type");
			Assert.Equal(2, Rows(Screen));
			Assert.DoesNotContain("no results found", Screen);
		}

		[Fact]
		public void NewsShowsTenNewestThenPagesToTheEndAndSearchesContent()
		{
			// LastUpdate rises with the number, so the first page of ten starts with Headline 12,
			// and items 01 and 02 wait for a scroll.
			PostNews(12);
			Launch();
			Do("tap News");
			Assert.Equal(10, Rows(Screen));
			Assert.StartsWith("- *Headline 12*", Screen.Split('\n').First(line => line.StartsWith("- ")));

			// The first scroll loads the last two items; the second finds nothing more and leaves
			// 12 rows.
			Do("scroll");
			Assert.Equal(12, Rows(Screen));
			Assert.Contains("Results  12", Screen);
			Do("scroll");
			Assert.Equal(12, Rows(Screen));

			// "number 07" appears only in the story text, so the search covers content as well as
			// titles.
			Do("type number 07");
			Assert.Equal(1, Rows(Screen));
			Assert.Contains("Headline 07", Screen);
			Do("type nothing like it");
			Assert.Contains("no results found", Screen);

			Do("type");
			Do("refresh");
			Assert.Equal(10, Rows(Screen));
		}

		[Fact]
		public void NewsRowOpensItsDetailWhichSharesTheItem()
		{
			PostNews(2);
			Launch();
			Do("tap News");
			// Item 2 has an empty ImageUrl and shows no image line; item 1's relative path is
			// shown prefixed with the server URL.
			string detail = Do("tap Headline 02");
			Assert.Contains("[<]  *News Detail*", detail);
			Assert.Contains("CATEGORY /  Safety", detail);
			Assert.Contains("Story number 02", detail);
			Assert.DoesNotContain("image:", detail);

			Do("tap Share");
			// Share output goes to the phone's screen writer rather than the returned page: title,
			// content, then the server URL with a trailing slash.
			Assert.Contains($"== share ==\nHeadline 02\nStory number 02\n{ServerUrl}/\n", Phone.Screen.ToString());

			Do("tap <");
			Assert.Contains($"image: {ServerUrl}/img/one.png", Do("tap Headline 01"));
		}

		[Fact]
		public void PushFetchesNewAlertsIntoTheListAndTheTitleBarCount()
		{
			PostNews(1);
			Launch();
			Assert.StartsWith("Menu | *ALERT* | News\n*ALERT*\n", Screen);
			PostAlert(1, "Flood warning", DateTime.UtcNow.AddSeconds(1));

			// After a push, the page on screen fetches again; the alert count then appears beside
			// the active tab's title.
			Assert.Contains("*ALERT*  1\n", Do("push"));
			Assert.Contains("- *Flood warning*", Screen);
			Do("tap News");
			Assert.Contains("*News*  1\n", Screen);
			PostAlert(2, "Storm alert", DateTime.UtcNow.AddSeconds(1));
			Assert.Contains("*News*  2\n", Do("push"));

			// Only the page on screen fetches: not the alerts tab behind it, nor a closed detail page.
			Do("tap Headline 01");
			Do("tap <");
			string log = ServerLog(() => {
				Do("push");
				System.Threading.Thread.Sleep(200); // the server logs a request after answering it
			});
			// Any second alerts request would come from the alerts tab behind the page or from the
			// closed detail page.
			Assert.Single(Regex.Matches(log, "GET /api/Alerts"));
		}

		[Fact]
		public void LoadingOverlayShowsWhileUpAndLoadsTakeItDown()
		{
			PostNews(3);
			Launch();
			Do("tap News");
			Assert.False(UserDialogs.Instance.IsLoading);
			// Show and Hide are checked through the shared UserDialogs instance's IsLoading flag,
			// which the news load left false.
			XHUD.SharedInstance().Show();
			Assert.True(UserDialogs.Instance.IsLoading);
			XHUD.SharedInstance().Hide();
			Assert.False(UserDialogs.Instance.IsLoading);
		}
	}
}
