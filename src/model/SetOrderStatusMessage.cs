/*
 * Carries an order id with orderStatus, completeTime, cancelReason and cancelType, matching
 * OrdItem's notifying properties.
 */
namespace milaZa.model
{
    public class SetOrderStatusMessage
    {
        public string orderId { get; set; }
        public int orderStatus { get; set; }
        public int completeTime { get; set; }
        public string cancelReason { get; set; }
        public int cancelType { get; set; }
    }
}
