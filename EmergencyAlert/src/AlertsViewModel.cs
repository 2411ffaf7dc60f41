/*
 * Holds the full alert list beside a bound, filtered collection and a no-results flag for the
 * view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EmergencyAlert
{
	public class AlertsViewModel : BaseViewModel
	{
		public AlertsViewModel ()
		{
			ShowNoResult = false;
		}

		/// <summary>
		/// A plain field with no change notification, so bindings don't update when it is
		/// reassigned.
		/// </summary>
		public List<Alert> AllAlerts = new List<Alert>();
		ObservableCollection<Alert> filteredAlerts = new ObservableCollection<Alert>();
		public ObservableCollection<Alert> FilteredAlerts { 
			get { return filteredAlerts; }
			// Replacing the collection raises a change so bindings re-read it.
			set { 
				filteredAlerts = value;
				RaiseChange ("FilteredAlerts");
			}
		}

		private bool showNoResult;
		public bool ShowNoResult {
			get { return showNoResult; } 
			set { 
				showNoResult = value; 
				RaiseChange ("ShowNoResult"); 
			}
		}
	}
}
