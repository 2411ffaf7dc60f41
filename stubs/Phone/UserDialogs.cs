// Stand-in for the Acr.UserDialogs NuGet package (not served): keeps the loading overlay's state,
// which the phone shows on its screen while it is up.
namespace Acr.UserDialogs
{
	public enum MaskType { None, Clear, Black, Gradient }

	public class UserDialogs
	{
		public static UserDialogs Instance { get; } = new UserDialogs();

		public volatile bool IsLoading;
		public string LoadingTitle { get; private set; }

		public void ShowLoading(string title, MaskType maskType)
		{
			LoadingTitle = title;
			IsLoading = true;
		}

		public void HideLoading()
		{
			IsLoading = false;
		}
	}
}
