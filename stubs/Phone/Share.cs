// Stand-in for the Plugin.Share NuGet plugin (not served): prints the shared item on the phone's
// screen, as the share sheet would show it.
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
	public class ShareMessage
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string Url { get; set; }
	}
}

namespace Plugin.Share
{
	public static class CrossShare
	{
		public static ShareSheet Current { get; } = new ShareSheet();
	}

	public class ShareSheet
	{
		public Task<bool> Share(ShareMessage message)
		{
			PhoneStandIn.Phone.Current.Screen.WriteLine($"== share ==\n{message.Title}\n{message.Text}\n{message.Url}");
			return Task.FromResult(true);
		}
	}
}
