/*
 * Keeps the order tab counts current. The shop comes from application properties once and the
 * counts come from MainApi. Every AddOrdSubscribe or SetOrdStaSubscribe push and every InnerEvent
 * order event triggers a refetch, followed by OnPropertyChanged("OrdCnt").
 */
using System;
using System.Windows;
using milaZa.Network;
using milaZa.model;

namespace milaZa.viewModel
{
    class ShopOrderViewModel : BaseViewModel
    {
        public MainApi mainApi = new MainApi();
        public ShopInfo shopInfo { get; set; }
        // 신규/진행, 완료, 취소 탭의 주문 건수
        public OrdCntResponse OrdCnt { get; set; }

        public ShopOrderViewModel()
        {
            // This is null when "shopInfo" is absent or is not a ShopInfo, and ReloadOrdCnt then
            // throws on shopInfo.shopType.
            shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;
        }

        // 주문관리 화면이 보일 때마다 (ShopOrder Loaded) 건수를 다시 읽고 구독, Unloaded 에서 UnSubscribeEvent
        public void SubscribeEvent()
        {
            ReloadOrdCnt();

            // Calling SubscribeEvent again without UnSubscribeEvent attaches each handler twice,
            // so every push then triggers two fetches.
            Mqtt.Instance().AddOrdSubscribe += ReloadOrdCntAction;
            Mqtt.Instance().SetOrdStaSubscribe += ReloadOrdCntAction;
            InnerEvent.Instance().OrdEvent += ReloadOrdCntAction;
        }

        void ReloadOrdCntAction(object sender, Object data)
        {
            ReloadOrdCnt();
        }

        public void ReloadOrdCnt()
        {
            if (shopInfo.shopType == 4)
            {
                OrdCnt = mainApi.getOrdCnt();
            }
            else
            {
                OrdCnt = mainApi.getStoreOrdCnt();
            }
            OnPropertyChanged("OrdCnt");
        }

        public void UnSubscribeEvent()
        {
            Mqtt.Instance().AddOrdSubscribe -= ReloadOrdCntAction;
            Mqtt.Instance().SetOrdStaSubscribe -= ReloadOrdCntAction;
            InnerEvent.Instance().OrdEvent -= ReloadOrdCntAction;
        }
    }
}
