/*
 * Pairs an order id with an addressDetail, the name of OrdItem's notifying property.
 */
namespace milaZa.model
{
    public class SetOrderMessage
    {
        public string orderId { get; set; }
        public string addressDetail { get; set; }
    }
}
