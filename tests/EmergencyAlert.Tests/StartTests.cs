/*
 * Checks start-up: the disclaimer and how accepting or cancelling it behaves, the menu's tab
 * switching, and how the language is chosen. Launch keeps the data folder within a test, so a
 * second Launch counts as a later launch. The French checks run the head as a separate process
 * with a chosen LANG.
 */
using System.Diagnostics;
using System.IO;
using EmergencyAlert.Droid;
using Xunit;

namespace EmergencyAlert.Tests
{
	public class StartTests : Harness
	{
		[Fact]
		public void FirstLaunchShowsTheDisclaimerAndLaterLaunchesOpenTheAlertsTab()
		{
			Launch(accept: false);
			Assert.Contains("[Accept disclaimer]", Screen);
			Assert.StartsWith("Menu | *ALERT* | News", Do("tap Accept"));

			// The acceptance persists in the data folder, so this launch opens straight on the
			// alerts tab.
			Launch(accept: false);
			Assert.StartsWith("Menu | *ALERT* | News", Screen);
		}

		[Fact]
		public void DisclaimerCancelAsksFirstAndOnlyOkClosesTheApp()
		{
			Launch(accept: false);
			Assert.Contains("The Application will now close.", Do("tap Cancel"));

			// Cancelling the close prompt returns to the disclaimer and leaves the app open.
			Assert.DoesNotContain("will now close", Do("tap Cancel"));
			Assert.Contains("[Accept disclaimer]", Screen);
			Assert.False(Phone.Closed);

			Do("tap Cancel");
			Do("tap OK");
			Assert.True(Phone.Closed);
		}

		[Fact]
		public void MenuOpensOnTheLastTabAndItsButtonsSwitchOrCloseBackToIt()
		{
			Launch();
			string menu = Do("tap Menu");
			Assert.Contains("[CLOSE]", menu);
			Assert.Contains("*[ALERT]*", menu);

			Assert.StartsWith("Menu | ALERT | *News*", Do("tap News"));
			Assert.Contains("*[News]*", Do("tap Menu"));
			// Close returns to the tab that was open, here News.
			Assert.StartsWith("Menu | ALERT | *News*", Do("tap Close"));

			Do("tap Menu");
			Assert.StartsWith("Menu | *ALERT* | News", Do("tap ALERT"));
		}

		[Fact]
		public void TheDeviceLanguageOrTheStoredPreferenceGivesFrench()
		{
			Assert.Contains("Menu | *Avertissement* | NOUVELLES", StartHead("fr_FR.UTF-8", "tap Accepter"));

			// A language stored with OverrideLanguage wins over the device's at the next launch.
			Directory.CreateDirectory(DataFolder);
			// The file is written before the process starts; its PREFERRED_LANGUAGE must beat the
			// en_US LANG.
			File.WriteAllText(Path.Combine(DataFolder, "settings.json"), "{\"launch_key\":\"False\",\"PREFERRED_LANGUAGE\":\"fr\"}");
			string screen = StartHead("en_US.UTF-8", "");
			Assert.Contains("Résultats", screen);
			Assert.DoesNotContain("Results", screen);
		}

		/// <summary>
		/// Runs the head as its own program, as the README starts it, so the language is chosen afresh.
		/// </summary>
		string StartHead(string language, string input)
		{
			var start = new ProcessStartInfo("dotnet", $"{typeof(MainActivity).Assembly.Location} {ServerUrl}") { RedirectStandardInput = true, RedirectStandardOutput = true };
			start.Environment["LANG"] = language;
			// LC_ALL would take precedence over LANG, so it is removed.
			start.Environment.Remove("LC_ALL");
			start.Environment["EMERGENCY_ALERT_DATA"] = DataFolder;
			using var head = Process.Start(start);
			// Closing stdin after the single command lets the head finish, which ReadToEnd waits
			// for.
			head.StandardInput.WriteLine(input);
			head.StandardInput.Close();
			string screen = head.StandardOutput.ReadToEnd();
			head.WaitForExit();
			return screen;
		}
	}
}
