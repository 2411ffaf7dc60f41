/*
 * Backs the modal menu: each button has a fixed index (close 0, search 1, news 2), and tapping one
 * sets it as current and raises MenuItemClicked with it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace EmergencyAlert
{
	public class MenuViewModel : INotifyPropertyChanged
	{
		public event EventHandler<int> MenuItemClicked;
		public event PropertyChangedEventHandler PropertyChanged;
		ICommand tapCommand;

		public int CloseButtonIndex { get; private set; }
		public int SearchButtonIndex { get; private set; }
		public int NewsButtonIndex { get; private set; }

		int  _currentMenuIndex;
		public int  CurrentMenuIndex {
			get {
				return _currentMenuIndex;
			}
			set {
				// Raises a change only when the value really differs, so setting the same index
				// fires nothing.
				if (_currentMenuIndex != value) {
					_currentMenuIndex = value;
					OnPropertyChanged ("CurrentMenuIndex");
				}
			}
		}

		private App app;
		public MenuViewModel()
		{
			CloseButtonIndex = 0;
			SearchButtonIndex = 1;
			NewsButtonIndex = 2;

			tapCommand = new Command (OnTapped);
			app = Application.Current as App;
		}

		public ICommand TapCommand {
			get {
				return tapCommand;
			}
		}

		void OnTapped(object obj)
		{
			// The command parameter must be a boxed int, or this cast throws.
			CurrentMenuIndex = (int)obj;
			MenuItemClicked?.Invoke(this, (int)obj);
		}

		void OnPropertyChanged ([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
