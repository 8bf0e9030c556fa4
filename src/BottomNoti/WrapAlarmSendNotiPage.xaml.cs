/*
 * Backs a page saying a wrap-up alarm was sent for an order; the constructor stores the given
 * order id and raises one change notification for it.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace milaZa.BottomNoti
{
    public partial class WrapAlarmSendNotiPage : Page, INotifyPropertyChanged
    {
        public string OrdId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A call with no name passes null, which WPF bindings read as every property having
        /// changed.
        /// </summary>
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public WrapAlarmSendNotiPage(string ordId)
        {
            InitializeComponent();
            OrdId = ordId;
            OnPropertyChanged("OrdId");
        }

        
    }
}
