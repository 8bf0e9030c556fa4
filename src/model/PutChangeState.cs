/*
 * Pairs an order id and a uuid with an integer completeTime value.
 */
namespace milaZa.model
{
    public class PutChangeState
    {
        public string orderId { get; set; }
        public int completeTime { get; set; }
        public string uuid { get; set; }
    }
}
