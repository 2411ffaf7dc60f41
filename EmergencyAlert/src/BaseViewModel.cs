/*
 * Gives view models one way to raise property-changed events for data binding.
 */
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EmergencyAlert
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		public BaseViewModel ()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Called with no argument, the caller's member name fills in the property name.
		/// </summary>
		public void RaiseChange ([CallerMemberName] string propertyName = "")
		{
			// With no subscribers the event is null, and the call is skipped.
			if (PropertyChanged != null)
				PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
