/*
 * Backs a page announcing that a courier agency accepted a delivery call. The constructor copies
 * the order id, maps the agency type code to a name with GetRidrName, turns the call's minutes
 * into an expected arrival clock time, and then notifies bindings of all three values.
 */
using milaZa.model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace milaZa.BottomNoti
{
    public partial class RidrCallAccept : Page, INotifyPropertyChanged
    {
        public string OrdId { get; set; }

        public string RidrName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// The constructor body overwrites this, so the initializer's value holds only while
        /// InitializeComponent runs.
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;
        
        public RidrCallAccept(SetRiderMessage RidrData)
        {
            InitializeComponent();
            OrdId = RidrData.orderId;
            RidrName = GetRidrName(RidrData.agencyType);
            // The time is counted from when the page is built: at 12:00 with riderCallMinutes 25,
            // Time is 12:25, and a negative value gives a time before now.
            Time = DateTime.Now.AddMinutes(RidrData.riderCallMinutes);
            OnPropertyChanged("Time");
            OnPropertyChanged("RidrName");
            OnPropertyChanged("OrdId");
        }

        /// <summary>
        /// This is the same table as in RidrCallCnel: codes 1 to 18 and 99 map to names, and
        /// anything else maps to an empty string.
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
