/*
 * Binding converter that turns an alert into a bool, true only for error-type messages or
 * exercise-status alerts.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace EmergencyAlert {
    public class IsNoteVisibleConverter : IValueConverter {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
            // A direct cast, so a non-null value of another type throws InvalidCastException.
            var alert = (Alert)value;

            /*
             * A missing alert never shows the note
             */
            return alert != null && (alert.msgType == "Error" || alert.status == "Exercise");
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
            // One-way only; a two-way binding reaching this throws.
            throw new NotImplementedException ();
        }
    }
}
