/*
 * Carries an order id with riderStatus, agencyType and riderCallMinutes as integers.
 */
namespace milaZa.model
{
    public class SetRiderMessage
    {
        public string orderId { get; set; }
        public int riderStatus { get; set; }
        public int agencyType { get; set; }
        public int riderCallMinutes { get; set; }
    }
}
