/*
 * Mall order detail; MallProduct items fit PrintForm.MallMenuPrintForm and the address fields fit
 * PrintForm's address forms.
 */
using System.Collections.Generic;

namespace milaZa.model
{
    public class MallOrdDetailData
    {
        public List<MallProduct> productList { get; set; }
        public string jibunAddress { get; set; }
        public string roadAddress { get; set; }
        public string addressDetail { get; set; }
        public string customerTel { get; set; }
        public int deliveryCost { get; set; }
        public int totalCost { get; set; }
    }
}
