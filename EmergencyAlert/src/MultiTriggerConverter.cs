using System;
using System.Globalization;

using Xamarin.Forms;

namespace EmergencyAlert {
    public class MultiTriggerConverter : IValueConverter {
        /// <summary>
        /// Gives true while the date is still in the future and false once it has passed, using
        /// device-local time; any non-DateTime value throws on the cast.
        /// </summary>
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
			
            /*
             * If the value is a null it is not a multitrigger
             */
            if (value != null) {
                // If the dateFrom is same or less than current date, then disable event.
                return (((DateTime)value) > DateTime.Now);
            }

            // Null in gives null out, not false.
            return null;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException ();
        }
    }
}
