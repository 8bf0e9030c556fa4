/*
 * Dialog window whose Loaded handler shows one panel chosen by ModalType and fills it, often with
 * MainApi data. Callers set ModalType and that type's input properties before showing the window.
 * After a true DialogResult they read DeliWayCode for riders, CancelTpcd, CancelReason and
 * outproduct for cancellations, or startTime, endTime and payType for searches. The OK handlers
 * set DialogResult, which closes the window when it is shown with ShowDialog. The type 29 agency
 * panel calls the server itself and stays open after each change.
 */
using milaZa.model;
using milaZa.Network;
using milaZa.viewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace milaZa.modal
{
    /// <summary>
    /// ModalType에 따라 한 가지 내용을 보여주는 대화상자.
    /// 1 주문 접수, 2 포장 완료 알림, 3 라이더 호출, 4/7 거부·취소 사유, 29 배달대행 연결, 30 통계 검색, 31 주문 상세
    /// </summary>
    public partial class ModalWindow : Window
    {
        private MainApi mainApi = new MainApi();

        public int ModalType { get; set; }
        /// <summary>
        /// Input for types 1 and 3, passed to the view model constructors.
        /// </summary>
        public int shopId { get; set; }
        public int deliTpcd { get; set; }
        /// <summary>
        /// Order id used by types 4 and 7 to list sold-out products and by type 31 to load the
        /// detail.
        /// </summary>
        public string OrdId { get; set; }

        // 1 : 조리 시간
        public int DuringTime { get; set; }
        public int WrapDuringTime { get; set; }
        public bool IsCancel { get; set; }

        // 3 : 배달 방법(0 직접 배달), 도착 요청 시간
        public int DeliWayCode { get; set; }
        public int DeliArriveTime { get; set; }

        // 4, 7 : 취소 사유
        public int CancelTpcd { get; set; }
        public string CancelReason { get; set; }
        /// <summary>
        /// Stays empty unless the sold-out reason is confirmed in CnelOk_Click.
        /// </summary>
        public ObservableCollection<OutOfProduct> outproduct { get; set; } = new ObservableCollection<OutOfProduct>();

        // 29 : 배달대행을 설정할 하위 매장
        public BottomShopItem TargetBottomShop { get; set; }

        // 30 : 검색 조건
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public List<int> payType { get; set; }

        // 창을 띄우기 전에 설정해야 한다
        public bool IsTransparent
        {
            get { return AllowsTransparency; }
            set
            {
                // Only true takes effect; false leaves the window as it is, so transparency cannot
                // be switched off through this property.
                if (value)
                {
                    WindowStyle = WindowStyle.None;
                    AllowsTransparency = true;
                    Background = Brushes.Transparent;
                }
            }
        }

        public ModalWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void ModalWindow_Loaded(object sender, RoutedEventArgs e)
        {
            switch (ModalType)
            {
                case 1:
                    DeliverTimeModalViewModel deliverTime = new DeliverTimeModalViewModel(shopId) { window = this };
                    // Wrap orders (deliTpcd 2) preset the wrap time and others the cooking time,
                    // e.g. deliTpcd 2 with WrapDuringTime 15 shows 15.
                    int time = (deliTpcd == 2) ? WrapDuringTime : DuringTime;
                    // Zero keeps the view model's own default.
                    if (time != 0)
                    {
                        deliverTime.DuringTime = time;
                        deliverTime.OnPropertyChanged("DuringTime");
                    }
                    AcceptPanel.DataContext = deliverTime;
                    AcceptPanel.Visibility = Visibility.Visible;
                    break;
                case 2:
                    WrapAlarmPanel.Visibility = Visibility.Visible;
                    break;
                case 3:
                    // 연결된 대행사와 직접 배달
                    ObservableCollection<DeliAgcyItem> deliWays = mainApi.getUseDeliAgcy(shopId);
                    // Direct delivery is appended last with agencyType 0, after the connected
                    // agencies.
                    deliWays.Add(new DeliAgcyItem { agencyType = 0, agencyName = "직접 배달" });
                    DeliWayList.ItemsSource = deliWays;
                    // Selects the first agency, or direct delivery when none is connected;
                    // DeliWayList_SelectionChanged then records its agencyType.
                    DeliWayList.SelectedIndex = 0;
                    CallRiderPanel.DataContext = new DeliTimeModalViewModel(shopId) { window = this };
                    CallRiderPanel.Visibility = Visibility.Visible;
                    break;
                case 4:
                case 7:
                    // Both types share the cancel panel; only type 7 shows the rider cancel text.
                    RidrCnelTxt.Visibility = (ModalType == 7) ? Visibility.Visible : Visibility.Collapsed;
                    CnelPanel.Visibility = Visibility.Visible;
                    break;
                case 29:
                    // TargetBottomShop must be set before a type 29 window is shown.
                    AgcyTitleTxt.Text = TargetBottomShop.shopName + " 배달대행 설정";
                    LoadAllAgcy();
                    AgcyPanel.Visibility = Visibility.Visible;
                    break;
                case 30:
                    // Both dates default to yesterday.
                    StartDatePicker.SelectedDate = DateTime.Today.AddDays(-1);
                    EndDatePicker.SelectedDate = DateTime.Today.AddDays(-1);
                    SearchPanel.Visibility = Visibility.Visible;
                    break;
                case 31:
                    OrdDetailPanel.DataContext = mainApi.getOrdDetail(OrdId);
                    OrdDetailPanel.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void DeliWayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeliAgcyItem deliWay = DeliWayList.SelectedItem as DeliAgcyItem;
            if (deliWay != null)
            {
                DeliWayCode = deliWay.agencyType;
            }
        }

        private void CnelReasonList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool isSoldOut = CnelReasonList.SelectedItem == SoldOutReason;
            if (isSoldOut && SoldOutList.ItemsSource == null)
            {
                // Products are fetched once, on the first sold-out selection, and flattened from
                // all groups into one list.
                SoldOutList.ItemsSource = mainApi.getOrdProduct(OrdId).SelectMany(x => x.product).ToList();
            }
            SoldOutList.Visibility = isSoldOut ? Visibility.Visible : Visibility.Collapsed;
            // The free-text box appears only for the other-reason item.
            EtcReasonTxt.Visibility = (CnelReasonList.SelectedItem == EtcReason) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CnelOk_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem reason = CnelReasonList.SelectedItem as ListBoxItem;
            // Nothing happens until a reason is selected.
            if (reason == null) return;

            // The reason code comes from the list item's Tag.
            CancelTpcd = Convert.ToInt32(reason.Tag);
            CancelReason = (reason == EtcReason) ? EtcReasonTxt.Text : reason.Content.ToString();
            if (reason == SoldOutReason)
            {
                // Each selected product's id becomes one OutOfProduct entry.
                outproduct = new ObservableCollection<OutOfProduct>(
                    SoldOutList.SelectedItems.Cast<ProductItem>().Select(x => new OutOfProduct { productId = x.id }));
            }
            DialogResult = true;
        }

        private void LoadAllAgcy()
        {
            AllAgcyList.ItemsSource = mainApi.getAllDeliAgcy(TargetBottomShop.id);
        }

        private void AllAgcyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeliAgcyItem agcy = AllAgcyList.SelectedItem as DeliAgcyItem;
            if (agcy == null) return;
            // 대행사에 등록된 매장 코드가 있으면 연결키로 고른다
            ConnKeyBox.ItemsSource = mainApi.getUseDeliAgcyFind(TargetBottomShop.id, agcy.agencyType);
        }

        // 연결(Tag 1) / 해제(Tag 0)
        private void AgcyConn_Click(object sender, RoutedEventArgs e)
        {
            DeliAgcyItem agcy = AllAgcyList.SelectedItem as DeliAgcyItem;
            if (agcy == null) return;

            ShopInfo shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;
            // The button's Tag gives the connection status; ConnKeyBox.Text is sent whether it was
            // typed or picked from the list.
            int connSta = Convert.ToInt32(((Button)sender).Tag);
            mainApi.PostDeliAgcy(shopInfo.shopType, connSta, agcy.agencyType, AuthCodeTxt.Text, ConnKeyBox.Text, TargetBottomShop.id);
            // Reloads the agency list so the new connection state shows.
            LoadAllAgcy();
        }

        private void SearchOk_Click(object sender, RoutedEventArgs e)
        {
            // With either date empty the dialog stays open.
            if (StartDatePicker.SelectedDate == null || EndDatePicker.SelectedDate == null) return;

            startTime = StartDatePicker.SelectedDate.Value;
            endTime = EndDatePicker.SelectedDate.Value;
            ComboBoxItem pay = (ComboBoxItem)PayTypeBox.SelectedItem;
            // An item without a Tag means all payment types 1, 2, 6 and 7; otherwise only that
            // item's code.
            payType = (pay.Tag == null) ? new List<int> { 1, 2, 6, 7 } : new List<int> { Convert.ToInt32(pay.Tag) };
            DialogResult = true;
        }
    }
}
