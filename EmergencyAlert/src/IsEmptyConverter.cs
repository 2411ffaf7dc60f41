/*
 * A binding converter that reports whether a list has items.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace EmergencyAlert
{
	public class IsEmptyConverter : IValueConverter
	{
		public static IsEmptyConverter Instance = new IsEmptyConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returns true only for a list with at least one item. Anything that is not an IList,
			// null included, gives false, and so does an empty list.
			var list = value as IList;
			if (list == null)
				return false;

			return list.Count > 0;
		}

		/// <summary>
		/// Works the same as Convert.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var list = value as IList;
			if (list == null)
				return false;

			return list.Count > 0;
		}
	}
}
