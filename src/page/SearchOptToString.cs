/*
 * A one-way WPF converter that turns a list of payment-method codes into a display label. A
 * specific label appears only when the list holds exactly one of the codes 1, 2, 6 or 7. Any other
 * list, including an empty list or one with several codes, gets the catch-all label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace milaZa.page
{
    public class SearchOptToString : IValueConverter
    {

        public object Convert(object values, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast requires a List<int>. A null value passes the cast but makes SequenceEqual
            // throw.
            var payMeanCd = (List<int>)values;
            var result = "";

            if (payMeanCd.SequenceEqual(new List<int> { 1 }))
            {
                result = "만나서 현금";
            } else if (payMeanCd.SequenceEqual(new List<int> { 2 }))
            {
                result = "만나서 카드";
            }
            else if (payMeanCd.SequenceEqual(new List<int> { 6 }))
            {
                result = "결제완료(카드)";
            }
            else if (payMeanCd.SequenceEqual(new List<int> { 7 }))
            {
                result = "결제완료(제로페이)";
            } else
            {
                // This label is reached for every combination not matched above, such as { 1, 2 }.
                result = "전체";
            }

            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
