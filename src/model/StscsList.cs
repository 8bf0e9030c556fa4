/*
 * One page of statistics rows; pages derive LastPage as totalCount divided by 7, rounded up.
 */
using System.Collections.Generic;

namespace milaZa.model
{
    public class StscsList
    {
        public int totalCount { get; set; }
        public List<StscItem> list { get; set; }
    }
}
