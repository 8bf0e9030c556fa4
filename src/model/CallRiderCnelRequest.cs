/*
 * Request body for cancelling a rider call for one order, shop and agency.
 */
namespace milaZa.model
{
    public class CallRiderCnelRequest
    {
        public string uuid { get; set; }
        public int shopId { get; set; }
        public string orderId { get; set; }
        public int agencyType { get; set; }
    }
}
