/*
 * Pairs an order id with a uuid, both as strings.
 */
namespace milaZa.model
{
    public class PostWrapPushRequest
    {
        public string orderId { get; set; }
        public string uuid { get; set; }
    }
}
