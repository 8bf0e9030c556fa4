/*
 * Main window that switches pages in MainPageFrame and turns new-order, order-status, rider and
 * wrap-alarm events into sounds, popups and notification pages. The constructor reads ShopInfo
 * from Application.Current.Properties, so it must be stored there before this window is built. It
 * then subscribes the handlers to both the Mqtt and InnerEvent singletons. Handlers may run off
 * the UI thread, so they unwrap the payload with ParseData and pass any window work through
 * DispatcherService. Main_Closed removes every subscription and then calls Mqtt.UnSubscribe.
 */
using milaZa.BottomNoti;
using milaZa.model;
using milaZa.Network;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;

namespace milaZa
{
    /// <summary>
    /// Main.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Built once and reused whenever the order tab is chosen, so its state survives tab
        /// switches; the other tabs get a new page on every visit.
        /// </summary>
        public page.ShopOrder ShopOrderPage { get; set; }

        private MainApi mainApi = new MainApi();
        private ShopInfo shopInfo;

        public Main()
        {
            InitializeComponent();
            // 로그인 창이 닫혀도 프로그램이 이 창으로 계속 돌도록 (ShutdownMode OnMainWindowClose)
            Application.Current.MainWindow = this;
            // The as cast leaves shopInfo null if the property is missing or of another type, and
            // AddOrdAction then fails on shopInfo.shopType.
            shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;

            ShopOrderPage = new page.ShopOrder();
            // The page is created first because checking this button navigates to ShopOrderPage
            // through ShopOrder_Checked.
            ShopOrder.IsChecked = true;

            // Every subscription added here needs a matching removal in Main_Closed, or the
            // singletons keep calling into a closed window.
            Mqtt.Instance().AddOrdSubscribe += AddOrdAction;
            Mqtt.Instance().SetOrdStaSubscribe += SetOrdStaAction;
            Mqtt.Instance().SetRiderSubscribe += SetRiderAction;
            Mqtt.Instance().WrapAlarmSendSubscribe += WrapSendAction;
            InnerEvent.Instance().OrdEvent += SetOrdStaAction;
            InnerEvent.Instance().SetRidrEvent += SetRiderAction;
            InnerEvent.Instance().WrapSendEvent += WrapSendAction;
        }

        private void ShopOrder_Checked(object sender, RoutedEventArgs e)
        {
            MainPageFrame.NavigationService.Navigate(ShopOrderPage);
        }

        private void ShopManage_Checked(object sender, RoutedEventArgs e)
        {
            MainPageFrame.NavigationService.Navigate(new page.ShopManage());
        }

        private void MallStatistics_Checked(object sender, RoutedEventArgs e)
        {
            MainPageFrame.NavigationService.Navigate(new page.MallStatistics());
        }

        private void ShopSetting_Checked(object sender, RoutedEventArgs e)
        {
            MainPageFrame.NavigationService.Navigate(new page.ShopSetting());
        }

        // MqttEventArgs와 CustomEventArgs 모두 Data에 메시지를 담는다
        private T ParseData<T>(object data)
        {
            // Both event-args types are serialized to JSON and their Data member is converted to
            // T; a payload without Data makes this line throw.
            return JObject.Parse(JsonConvert.SerializeObject(data))["Data"].ToObject<T>();
        }

        // 신규 주문: 알림음 + 주문 팝업
        private void AddOrdAction(object sender, object data)
        {
            AddOrderMessage ord = ParseData<AddOrderMessage>(data);
            if (ord.serviceType != 1) return;
            // Shops of type 1 only ring for shop ids listed in the registry, as decided by
            // IsAlarmShop.
            if (shopInfo.shopType == 1 && !IsAlarmShop(ord.shopId)) return;

            NotiSound.Instance().PlayListChange(ord.orderId, ord.deliveryType, 1);
            // The detail request runs on the event's thread; only the popup is created on the UI
            // thread.
            OrdDetailData detail = mainApi.getOrdDetail(ord.orderId);
            DispatcherService.Invoke(() =>
            {
                new page.DeliOrdPopup(this, detail, shopInfo).Show();
            });
        }

        // 알림 설정된 매장인지 (설정이 없으면 모든 매장)
        private bool IsAlarmShop(int shopId)
        {
            string ids = Registry.CurrentUser.OpenSubKey(@"milaZa\AlarmShopReg")?.GetValue("ShopIds") as string;
            if (string.IsNullOrEmpty(ids)) return true;
            // Ids are compared as exact strings: "12, 34" matches shopId 34, but "034" would not.
            return ids.Split(',').Select(x => x.Trim()).Contains(shopId.ToString());
        }

        // 주문 상태 변경: 해당 주문의 알림음을 멈추고 상태음을 낸다 (배달유형은 NotiSound가 주문으로 찾는다)
        private void SetOrdStaAction(object sender, object data)
        {
            SetOrderStatusMessage ord = ParseData<SetOrderStatusMessage>(data);
            NotiSound.Instance().PlayListChange(ord.orderId, 0, ord.orderStatus);
        }

        // 라이더 배차(2) / 배차 취소(3) 알림
        private void SetRiderAction(object sender, object data)
        {
            SetRiderMessage ridr = ParseData<SetRiderMessage>(data);
            DispatcherService.Invoke(() =>
            {
                // Any other riderStatus value shows nothing.
                if (ridr.riderStatus == 2)
                {
                    NotiFrame.NavigationService.Navigate(new RidrCallAccept(ridr));
                }
                else if (ridr.riderStatus == 3)
                {
                    NotiFrame.NavigationService.Navigate(new RidrCallCnel(ridr));
                }
            });
        }

        // 포장 완료 알림 발송 알림
        private void WrapSendAction(object sender, object data)
        {
            SendWrapCmplAlarmMessage msg = ParseData<SendWrapCmplAlarmMessage>(data);
            DispatcherService.Invoke(() =>
            {
                NotiFrame.NavigationService.Navigate(new WrapAlarmSendNotiPage(msg.orderId));
            });
        }

        private void Main_Closed(object sender, EventArgs e)
        {
            Mqtt.Instance().AddOrdSubscribe -= AddOrdAction;
            Mqtt.Instance().SetOrdStaSubscribe -= SetOrdStaAction;
            Mqtt.Instance().SetRiderSubscribe -= SetRiderAction;
            Mqtt.Instance().WrapAlarmSendSubscribe -= WrapSendAction;
            InnerEvent.Instance().OrdEvent -= SetOrdStaAction;
            InnerEvent.Instance().SetRidrEvent -= SetRiderAction;
            InnerEvent.Instance().WrapSendEvent -= WrapSendAction;
            Mqtt.UnSubscribe();
        }
    }
}
