/*
 * Shows a topmost popup for one incoming order, with no taskbar entry, in the bottom-right corner
 * of the work area. Staff set a preparation time in steps of 5 before accepting. Several paths can
 * close it: a status message for this order over Mqtt, the main window becoming active, the X
 * button, or the end of a deny. SafeClose makes sure only the first of these closes the window.
 * Accepting reports the cook status, broadcasts it through InnerEvent, opens the order in the main
 * window and queues printing. Denying collects a reason in a modal before reporting the cancel.
 */
using milaZa.model;
using milaZa.modal;
using milaZa.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace milaZa.page
{
    public partial class DeliOrdPopup : Window, INotifyPropertyChanged
    {
        private Main mainWindow;
        private bool _isClosed;
        MainApi mainApi = new MainApi();
        /// <summary>
        /// Starts at 30 and is replaced on load by the shop's time for the order's delivery type.
        /// </summary>
        public int Time { get; set; } = 30;
        public OrdDetailData OrdInfo{ get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public DeliOrdPopup(Main main, OrdDetailData ordItem, ShopInfo shopInfo)
        {
            this.InitializeComponent();
            this.Topmost = true;
            ShowInTaskbar = false;
            mainWindow = main;
            OrdInfo = ordItem;
            OnPropertyChanged(nameof(OrdInfo));
            this.Loaded += DeliOrdPopup_Loaded;
            // This subscription is removed in DeliOrdPopup_Closed, so a closed popup stops
            // reacting to status messages.
            Mqtt.Instance().SetOrdStaSubscribe += SetOrdStaAction;
            this.Closed += DeliOrdPopup_Closed;
        }

        private void DeliOrdPopup_Closed(object sender, System.EventArgs e)
        {
            Mqtt.Instance().SetOrdStaSubscribe -= SetOrdStaAction;
            // Removing a handler that was never added does nothing, so this is harmless if the
            // popup closed before OwnerActivatedDelay ran.
            mainWindow.Activated -= Owner_Activated;
        }
        private void SetOrdStaAction(object sender, Object data)
        {
            // The payload is serialized back to JSON and its "Data" member is parsed as a
            // SetOrderStatusMessage. If "Data" is missing, the indexer returns null and ToString
            // throws.
            SetOrderStatusMessage setOrderStatus = JsonConvert.DeserializeObject<SetOrderStatusMessage>(JObject.Parse(JsonConvert.SerializeObject(data))["Data"].ToString());
            if(setOrderStatus.orderId == OrdInfo.id )
            {
                // Messages for other orders are ignored. For this order, any status other than 1
                // closes the popup.
                if(setOrderStatus.orderStatus != 1) 
                {
                    DispatcherService.Invoke(() =>
                    {
                        this.SafeClose();
                    });
                }
            }
           
        }


        private void DeliOrdPopup_Loaded(object sender, RoutedEventArgs e)
        { this.UpdateLayout();
            Rect workArea = SystemParameters.WorkArea;
            this.Left = workArea.Right - ActualWidth;
            this.Top = workArea.Bottom - ActualHeight;
            // Type 1 uses deliveryCompleteTime, type 2 uses wrapCompleteTime, and any other value
            // uses bundleCompleteTime.
            if (OrdInfo.deliveryType == 1)
            {
                Time = mainApi.getShopInfo(OrdInfo.shopId).deliveryCompleteTime;
            }
            else if (OrdInfo.deliveryType == 2)
            {
                Time = mainApi.getShopInfo(OrdInfo.shopId).wrapCompleteTime;
            }
            else
            {
                Time = mainApi.getShopInfo(OrdInfo.shopId).bundleCompleteTime;
            }
            // A shop time of 0 falls back to the 30 default.
            if (Time == 0)
            {
                Time = 30;
            }
            this.OnPropertyChanged(nameof(Time));
            OwnerActivatedDelay();
        }
        private void SafeClose()
        {
            // Closing can be requested from several paths, possibly more than once. The flag lets
            // only the first call reach Close.
            if (_isClosed) return;

            _isClosed = true;
            this.Close();
        }
        void OwnerActivatedDelay()
        {
            // The subscription is queued at Loaded priority rather than made at once, so it only
            // takes effect after dispatcher work already queued at higher priority has run.
            this.Dispatcher.BeginInvoke(
                      System.Windows.Threading.DispatcherPriority.Loaded,
                      new System.Action(() =>
                      {
                          this.mainWindow.Activated += Owner_Activated;
                      }));
        }

        void Owner_Activated(object sender, System.EventArgs e)
        {
            // The handler is one-shot: it unsubscribes before closing the popup.
            this.mainWindow.Activated -= Owner_Activated;
            this.SafeClose();
        }
        private void TimeUp(object sender, RoutedEventArgs e)
        {
            // The bound is checked before adding, so 95 goes to 100 and then stops. A loaded time
            // that is not a multiple of 5, such as 98, becomes 103.
            if (Time < 100)
            {
                this.Time += 5;
                this.OnPropertyChanged(nameof(Time));

            }
        }

        private void TimeDown(object sender, RoutedEventArgs e)
        {
            // Going down, 10 becomes 5 and stops there. A value such as 7 becomes 2.
            if (Time > 5)
            {
                this.Time -= 5;
                this.OnPropertyChanged(nameof(Time));

            }
        }


        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.SafeClose();
        }

        private void AcceptOrd(object sender, RoutedEventArgs e)
        {
            // Everything below runs only when PutOrdStaCook succeeds. On failure the popup stays
            // open unchanged.
            if (mainApi.PutOrdStaCook(OrdInfo.id, Time))
            {
                Dictionary<string, Object> dic = new Dictionary<string, object>()
                {
                    { "orderId", OrdInfo.id},
                    { "completeTime", Time},
                    { "orderStatus", 2}
                };
                // Other views receive the new status 2 and the chosen completeTime through this
                // dictionary.
                InnerEvent.Instance().TriggerOrdEvent(dic);

                GoOrdDetail();
                try
                {
                    // The detail is fetched on this thread, and only the printing runs on the
                    // thread pool. Delivery types other than 1 and 2 print nothing.
                    var orderDetail = mainApi.getOrdDetail(OrdInfo.id);
                    if (OrdInfo.deliveryType == 1)
                    {
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            PrintAction.Instance().ReceiptPrintBtn_Click(orderDetail);
                        });
                    }
                    else if (OrdInfo.deliveryType == 2) 
                    {
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            PrintAction.Instance().WrapPrintBtn_Click(orderDetail);
                        });
                    }
                    
                }
                catch(System.Exception e2)
                {
                    MessageBox.Show("주문 정보를 불러오지 못해 출력하지 못했습니다: " + e2.Message);
                }

                                
            }

         
        }

        private void DenyOrd(object sender, RoutedEventArgs e)
        {
            int modalType = 4; 
// The default modal type is 4. It becomes 7 only for delivery type 1 with a nonzero agencyType.
if (OrdInfo.deliveryType == 1 && OrdInfo.agencyType != 0) 
{
modalType = 7; 
}
            // Once detached, activating the main window while denying no longer closes the popup.
            // SafeClose at the end closes it instead.
            mainWindow.Activated -= Owner_Activated;
            modal.ModalWindow activeAlert = new modal.ModalWindow(mainWindow)
            {
                ModalType = modalType,
                deliTpcd = OrdInfo.deliveryType,
                OrdId = OrdInfo.id,
                IsTransparent = true
            };
            activeAlert.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The cancel is sent only when the dialog returns true, and it uses the reason, type
            // and outproduct read from the dialog.
            if (activeAlert.ShowDialog() == true)
            {
                if (mainApi.PutOrdStaCnel(OrdInfo.id, OrdInfo.orderStatus, activeAlert.CancelReason, activeAlert.CancelTpcd, activeAlert.outproduct))
                {
                    Dictionary<string, Object> dic = new Dictionary<string, Object>()
                    {
                        { "orderId", OrdInfo.id },
                        { "orderStatus", 7 },
                        { "cancelType", activeAlert.CancelTpcd },
                        { "cancelReason", activeAlert.CancelReason }
                    };
                    InnerEvent.Instance().TriggerOrdEvent(dic);
                    // After broadcasting status 7, the main window is switched to tab 2.
                    InnerEvent.Instance().TriggerNavigateTab(2);
                }
            }
            // The popup closes whether the dialog was dismissed, the cancel failed, or the cancel
            // succeeded.
            SafeClose();
        }

        private void GoOrdDetail()
        {

            // A minimized main window is restored and shown. Otherwise it is only activated.
            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
                mainWindow.Show();
            }
            else
            {
                mainWindow.Activate();
            }
            // The main window is first put on the shop order page, then switched to tab 0, then
            // opened on this order's detail.
            mainWindow.ShopOrder.IsChecked = true;
            mainWindow.MainPageFrame.NavigationService.Navigate(mainWindow.ShopOrderPage);
            InnerEvent.Instance().TriggerNavigateTab(0);
            InnerEvent.Instance().TriggerNavigateOrdDetail(OrdInfo.id);
        }

        private void GoDetail(object sender, RoutedEventArgs e)
        {
            GoOrdDetail();
        }
    }
}
