/*
 * Request body for calling a rider; the cancel request's fields plus riderCallTime.
 */
namespace milaZa.model
{
    public class CallRiderRequest
    {
        public string uuid { get; set; }
        public int shopId { get; set; }
        public string orderId { get; set; }
        public int agencyType { get; set; }
        public int riderCallTime { get; set; }
    }
}
