/*
 * Holds one order for list display. Identity, shop, address, product and cost fields are plain
 * properties, while the status, agency, timing, wrap-alarm and cancel fields raise PropertyChanged
 * through OnPropertyChanged, so a bound view follows those when they change in place.
 */
using System.ComponentModel;

namespace milaZa.model
{
    public class OrdItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing; the name passed must match
        /// the property name exactly, because bindings match by that string.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// These auto-properties raise no notification, so changing one after the item is bound
        /// leaves the view showing the old value.
        /// </summary>
        public string id { get; set; }
        public int shopId { get; set; }
        public int topShopId { get; set; }
        public string shopName { get; set; }
        public string shopMemo { get; set; }
        public string roadAddress { get; set; }
        public string createDateTime { get; set; }
        public string[] productName { get; set; }
        public int paymentType { get; set; }
        public int deliveryType { get; set; }
        public int totalCost { get; set; }

        /// <summary>
        /// Every notifying setter raises even when the value is unchanged; e.g. setting
        /// addressDetail from "101" to "101" still notifies.
        /// </summary>
        private string _addressDetail;
        public string addressDetail
        {
            get { return _addressDetail; }
            set
            {
                _addressDetail = value;
                // The string literal has to follow the property on a rename, or bound views stop
                // updating.
                OnPropertyChanged("addressDetail");
            }
        }

        private int _orderStatus;
        public int orderStatus
        {
            get { return _orderStatus; }
            set
            {
                // orderStatus, completeTime, cancelReason and cancelType are also the fields
                // SetOrderStatusMessage carries.
                _orderStatus = value;
                OnPropertyChanged("orderStatus");
            }
        }

        private int _agencyType;
        public int agencyType
        {
            get { return _agencyType; }
            set
            {
                _agencyType = value;
                OnPropertyChanged("agencyType");
            }
        }

        private int _agencyAllocateType;
        public int agencyAllocateType
        {
            get { return _agencyAllocateType; }
            set
            {
                _agencyAllocateType = value;
                OnPropertyChanged("agencyAllocateType");
            }
        }

        private int _completeTime;
        public int completeTime
        {
            get { return _completeTime; }
            set
            {
                _completeTime = value;
                OnPropertyChanged("completeTime");
            }
        }

        private string _cookStartDateTime;
        public string cookStartDateTime
        {
            get { return _cookStartDateTime; }
            set
            {
                _cookStartDateTime = value;
                OnPropertyChanged("cookStartDateTime");
            }
        }

        private int _wrapAlarmPushCount;
        public int wrapAlarmPushCount
        {
            get { return _wrapAlarmPushCount; }
            set
            {
                _wrapAlarmPushCount = value;
                OnPropertyChanged("wrapAlarmPushCount");
            }
        }

        private string _wrapCompleteDateTime;
        public string wrapCompleteDateTime
        {
            get { return _wrapCompleteDateTime; }
            set
            {
                _wrapCompleteDateTime = value;
                OnPropertyChanged("wrapCompleteDateTime");
            }
        }

        private string _cancelReason;
        public string cancelReason
        {
            get { return _cancelReason; }
            set
            {
                _cancelReason = value;
                OnPropertyChanged("cancelReason");
            }
        }

        private int _cancelType;
        public int cancelType
        {
            get { return _cancelType; }
            set
            {
                _cancelType = value;
                OnPropertyChanged("cancelType");
            }
        }
    }
}
