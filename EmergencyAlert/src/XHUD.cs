/*
 * Wraps the dialog library's loading overlay in one shared instance.
 */
using Acr.UserDialogs;

namespace EmergencyAlert
{
	public class XHUD
	{
		/// <summary>
		/// A private constructor, so only the static instance exists.
		/// </summary>
		private XHUD()
		{
		}

		private static readonly XHUD _singleton = new XHUD();
		public static XHUD SharedInstance()
		{
			return _singleton;
		}

		public void Show(string message = null)
		{
			// A null message becomes an empty string. The black mask covers the screen.
			UserDialogs.Instance.ShowLoading (message ?? "", MaskType.Black);
		}

		public void Hide()
		{
			UserDialogs.Instance.HideLoading ();
		}
	}
}
