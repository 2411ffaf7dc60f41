/*
 * An alert view model that adds nothing to the base change notification.
 */
namespace EmergencyAlert
{
	public class AlertViewModel : BaseViewModel
	{
		public AlertViewModel ()
		{
		}
	}
}
