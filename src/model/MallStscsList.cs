/*
 * Statistics rows together with a separate totalCount value.
 */
using System.Collections.Generic;

namespace milaZa.model
{
    public class MallStscsList
    {
        public int totalCount { get; set; }
        public List<MallStscItem> list { get; set; }
    }
}
