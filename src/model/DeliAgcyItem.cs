/*
 * Delivery agency entry; ModalWindow uses agencyType 0 for direct delivery.
 */
namespace milaZa.model
{
    public class DeliAgcyItem
    {
        public int agencyType { get; set; }
        public string agencyName { get; set; }
        public int ConnectionStatus { get; set; }
    }
}
