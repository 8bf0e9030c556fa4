/*
 * Request to connect or disconnect a shop and delivery agency; connectionStatus fits the 1 connect
 * / 0 disconnect tags ModalWindow passes on.
 */
namespace milaZa.model
{
    public class DeliAgcyConnRequest
    {
        public string uuid { get; set; }
        public string connectionKey { get; set; }
        public int modifierId { get; set; }
        public int modifierType { get; set; }
        public int shopId { get; set; }
        public int agencyType { get; set; }
        public int connectionStatus { get; set; }
        public string authKey { get; set; }
    }
}
