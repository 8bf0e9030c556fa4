/*
 * Plain data holder with settable properties, so a reader can fill one row per shipment.
 */
namespace milaZa.modal
{
    // 엑셀에서 읽은 송장 한 줄
    public class ShipmentListItem
    {
        public string id { get; set; }
        public int shipmentId { get; set; }
        public int courierType { get; set; }
        public string transportDocumentNumber { get; set; }
    }
}
