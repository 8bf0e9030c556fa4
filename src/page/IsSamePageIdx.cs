/*
 * A WPF multi-binding converter that returns whether two bound integers are equal. It converts one
 * way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace milaZa.page
{
    public class IsSamePageIdx : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both entries are unboxed straight to int, so the binding must supply at least two
            // int values. A missing or null entry throws here.
            var totalPage = (int)values[0];
            var currentPage = (int)values[1];

            return totalPage == currentPage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
