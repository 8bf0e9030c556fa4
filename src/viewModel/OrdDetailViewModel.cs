/*
 * Fills an order detail page from one MainApi fetch, then handles status pushes from both Mqtt and
 * InnerEvent. When this page's order becomes complete (5 or 6) or cancelled (7), both handlers are
 * removed and the parent moves to the matching tab on the UI thread. In every other case the
 * handlers stay attached until UnSubscribeEvent is called.
 */
using System;
using System.Linq;
using System.Windows;
using milaZa.Network;
using milaZa.model;

namespace milaZa.viewModel
{
    class OrdDetailViewModel : BaseViewModel
    {
        public MainApi mainApi = new MainApi();
        public Window window { get; set; }
        public OrdDetailData OrdInfo { get; set; }
        private string ordId;
        private page.OrdDetail page;

        public OrdDetailViewModel(string ordId, page.OrdDetail page)
        {
            this.ordId = ordId;
            this.page = page;
            // This is read once; later status pushes do not refresh OrdInfo or the page fields
            // filled below.
            OrdInfo = mainApi.getOrdDetail(ordId);

            // 상품명, 수량, 가격
            if (OrdInfo.productList != null)
            {
                // This makes one line per product across all groups. For example, name 치킨, count 2
                // and price 18000 give "치킨  2개  18,000원", and the N0 group separator follows the
                // current culture.
                page.ItemTable.ItemsSource = OrdInfo.productList.SelectMany(x => x.product)
                    .Select(x => string.Format("{0}  {1}개  {2:N0}원", x.name, x.count, x.price)).ToList();
            }
            page.AddrRoad.Text = OrdInfo.roadAddress + " " + OrdInfo.addressDetail;
            page.AddrJibun.Text = OrdInfo.jibunAddress;
            page.CustomerTel.Text = OrdInfo.customerTel;
            // 포장 주문은 주소가 없다
            if (OrdInfo.deliveryType == 2)
            {
                page.AddrRoad.Visibility = Visibility.Collapsed;
                page.AddrJibun.Visibility = Visibility.Collapsed;
            }
            page.NewControl.Visibility = OrdInfo.orderStatus == 1 ? Visibility.Visible : Visibility.Collapsed;

            Mqtt.Instance().SetOrdStaSubscribe += SetOrdStaAction;
            InnerEvent.Instance().OrdEvent += SetOrdStaAction;
        }

        public void SetOrdStaAction(Object sender, Object data)
        {
            var mqttDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // The payload is round-tripped through JSON to read its "Data" property, which is
            // matched case-sensitively. Without that property, ToObject is called on null and
            // throws.
            var mqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(mqttDataStr)["Data"];
            SetOrderStatusMessage OrdData = mqttData_Data.ToObject<SetOrderStatusMessage>();
            if (OrdData.orderId != ordId)
            {
                return;
            }
            // 완료(5, 6)는 완료 탭, 취소(7)는 취소 탭으로 이동
            if (OrdData.orderStatus == 5 || OrdData.orderStatus == 6)
            {
                UnSubscribeEvent();
                // MoveParentTab touches WPF controls, and the event may be raised off the UI
                // thread, so the call goes through DispatcherService.
                DispatcherService.Invoke(() => page.MoveParentTab(1));
            }
            else if (OrdData.orderStatus == 7)
            {
                UnSubscribeEvent();
                DispatcherService.Invoke(() => page.MoveParentTab(2));
            }
        }

        public void UnSubscribeEvent()
        {
            Mqtt.Instance().SetOrdStaSubscribe -= SetOrdStaAction;
            InnerEvent.Instance().OrdEvent -= SetOrdStaAction;
        }
    }
}
