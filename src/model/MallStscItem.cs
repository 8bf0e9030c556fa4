/*
 * One statistics row: shipment id, creation time text and total cost.
 */
namespace milaZa.model
{
    public class MallStscItem
    {
        public int shipmentId { get; set; }
        public string createDateTime { get; set; }
        public int totalCost { get; set; }
    }
}
