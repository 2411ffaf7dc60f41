using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EmergencyAlert
{
	/// <summary>
	/// Its BindingContext is the MenuViewModel that the tab page hands it.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		public MenuPage ()
		{
			InitializeComponent ();
		}
	}
}
