/*
 * A one-way WPF converter that reformats a year-to-seconds timestamp string into a shorter
 * month/day hour:minute display form.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace milaZa.page
{
    public class ListDateToString: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ParseExact requires this exact pattern under the invariant culture. A mismatched or
            // null string throws instead of falling back to another format.
            return DateTime.ParseExact((string)value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("MM/dd HH:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
