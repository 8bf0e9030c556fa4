/*
 * Order cancellation request; cancelType, cancelReason and productList fit the CancelTpcd,
 * CancelReason and outproduct values ModalWindow collects.
 */
using System.Collections.ObjectModel;

namespace milaZa.model
{
    public class CancelOrdRequest
    {
        public string orderId { get; set; }
        public int cancelType { get; set; }
        public string cancelReason { get; set; }
        public int prevOrderStatus { get; set; }
        public ObservableCollection<OutOfProduct> productList { get; set; }
        public int channelType { get; set; }
        public string uuid { get; set; }
    }
}
