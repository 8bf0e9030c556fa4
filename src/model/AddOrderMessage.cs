/*
 * New-order message payload; Main.AddOrdAction uses serviceType (only 1 continues), shopId for the
 * alarm-shop filter, and orderId and deliveryType for sound and detail lookup.
 */
namespace milaZa.model
{
    public class AddOrderMessage
    {
        public string orderId { get; set; }
        public int shopId { get; set; }
        public int topShopId { get; set; }
        public string shopName { get; set; }
        public string shopMemo { get; set; }
        public string address { get; set; }
        public string productTitle { get; set; }
        public int paymentType { get; set; }
        public int deliveryType { get; set; }
        public int totalCost { get; set; }
        public int serviceType { get; set; }
    }
}
