/*
 * Carries only an order id string and has no other members.
 */
namespace milaZa.model
{
    public class SendWrapCmplAlarmMessage
    {
        public string orderId { get; set; }
    }
}
