/*
 * Backs a page announcing that a courier agency cancelled a delivery call. The constructor takes
 * the order id from the rider message, turns the agency type code into a display name with
 * GetRidrName, and then raises change notifications for both values.
 */
using milaZa.model;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace milaZa.BottomNoti
{
    public partial class RidrCallCnel : Page, INotifyPropertyChanged
    {
        public string OrdId { get; set; }

        public string RidrName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public RidrCallCnel(SetRiderMessage RidrData)
        {
            InitializeComponent();
            OrdId = RidrData.orderId;
            RidrName = GetRidrName(RidrData.agencyType);
            // The property setters raise nothing, so these calls after InitializeComponent are the
            // only notifications; setting OrdId or RidrName later will not refresh bindings.
            OnPropertyChanged("RidrName");
            OnPropertyChanged("OrdId");
        }

        /// <summary>
        /// Codes 1 to 18 and 99 each map to a fixed name, and any other code, such as 0 or 19,
        /// gives an empty string, so no agency is shown. RidrCallAccept holds the same table, so a
        /// new code must be added to both.
        /// </summary>
        private string GetRidrName(int agcyTpcd)
        {
            switch (agcyTpcd)
            {
                case 1: return "딜버";
                case 2: return "생각대로";
                case 3: return "배달고수";
                case 4: return "모아콜";
                case 5: return "부릉";
                case 6: return "스파이더";
                case 7: return "만나플래닛";
                case 8: return "베스트";
                case 9: return "슈퍼히어로";
                case 10: return "바로고";
                case 11: return "하나로플랫폼";
                case 12: return "안심콜";
                case 13: return "딜리온";
                case 14: return "대신맨";
                case 15: return "공유다";
                case 16: return "온나플러스";
                case 17: return "리드콜";
                case 18: return "젠딜리";
                case 99: return "직접배달";
                default: return "";
            }
        }

    }
}
