/*
 * Holds one order's full detail as plain settable properties: status and type codes, address
 * parts, phone numbers, memos, the product list and the cost figures.
 */
namespace milaZa.model
{
    public class OrdDetailData
    {
        public string id { get; set; }
        public int shopId { get; set; }
        public int orderStatus { get; set; }
        public int deliveryType { get; set; }
        public int agencyType { get; set; }
        public int paymentType { get; set; }
        /// <summary>
        /// The creation time stays a string and is not parsed here.
        /// </summary>
        public string createDateTime { get; set; }
        public string jibunAddress { get; set; }
        public string roadAddress { get; set; }
        public string addressDetail { get; set; }
        public string customerTel { get; set; }
        public string shopMemo { get; set; }
        public string riderMemo { get; set; }
        /// <summary>
        /// Each OrdProduct wraps its own ProductItem array, so products nest two levels deep.
        /// </summary>
        public OrdProduct[] productList { get; set; }
        public int couponDiscountCost { get; set; }
        public int deliveryCost { get; set; }
        public int deliveryAdditionalCost { get; set; }
        public int totalCost { get; set; }
        public string shopName { get; set; }
        public string shopTel { get; set; }
        public string countryOfOrigin { get; set; }
        public int wrapAlarmPushCount { get; set; }
    }
}
