/*
 * Shows order statistics for a date range and a set of payment types: per-entry delivery, wrapping
 * and bundle figures are summed into bindable totals, and the order list is loaded seven rows per
 * page. InitData does the full load in a fixed order: reset to page one, fetch the list, derive
 * LastPage from its total, then refresh the totals, the page bar and the date display. Paging
 * handlers change PageIdx, rebuild the bar and reload only the list, while the search dialog
 * replaces the filters and reruns InitData. Bound members are plain properties, so every change is
 * announced by name through OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using milaZa.model;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using Newtonsoft.Json;
using milaZa.Network;
using System.Windows.Navigation;
using System.Security.Cryptography;
using milaZa.modal;

namespace milaZa.page
{
    /// <summary>
    /// mallStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class MallStatistics : Page, INotifyPropertyChanged
    {
        public MallStatistics()
        {
            this.InitializeComponent();
            // Read before InitData, because LoadList uses the shop type and ids to choose which
            // shop to query.
            this.shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;

            InitData();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A change reaches the view only when this is raised with the property's name; null
        /// announces that all properties changed.
        /// </summary>
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // METHOD_测试API 
        public MainApi mainApi = new MainApi();

        //设置时间段(起始)
        public DateTime StartTime { get; set; } = DateTime.Now.AddDays(-1);

        //设置时间段(结束)
        public DateTime EndTime { get; set; } = DateTime.Now.AddDays(-1);

        //条件过滤，查询支付类型  1.微信小程序 2.微信公众号 6.ios 7.android
        public List<int> PayType { get; set; } = new List<int>() { 1, 2, 6, 7 };

        //当前订单分页页码
        public int PageIdx { get; set; } = 1;

        //最后一页页码,用于判断下一页是否可以实现
        private int LastPage = 1;

        //分页切换条
        public ObservableCollection<int> Paginations { get; set; } = new ObservableCollection<int>();

        // 获取用户信息配送店
        private ShopInfo shopInfo { get; set; }

        // 订单统计数据 - 配送
        public int DeliCnt { get; set; }
        public int DeliCost { get; set; }

        // 订单统计数据 - 包起来
        public int WrapCnt { get; set; }
        public int WrapCost { get; set; }

        /// <summary>
        /// These totals include bundle figures, which have no property of their own.
        /// </summary>
        public int TotalCnt { get; set; }
        public int TotalCost { get; set; }

        //订单列表的数据
        public MallStscsList OrdList { get; set; }


        //------------------------屏蔽抖动无用按钮begin------------------
        [Obsolete]
        private void scrollUpBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        [Obsolete]
        private void scrollDownBtn_Click(object sender, RoutedEventArgs e)
        {
        }


        //---------------------------事件方法
        //下一页
        private void pageUp(object sender, RoutedEventArgs e)
        {
            //判断是否超出最大页码
            if (this.PageIdx < LastPage)
            {
                this.PageIdx += 1;
                OnPropertyChanged("PageIdx");       // 页码加一
                setPaginations();                   // 更改页码切换栏
                LoadList();                         // 重新加载数据列表
            }
        }

        //上一页
        private void pageDown(object sender, RoutedEventArgs e)
        {
            //判断是否超出最小页码
            if (this.PageIdx > 1)
            {
                this.PageIdx -= 1;
                OnPropertyChanged("PageIdx");       // 页码减一
                setPaginations();                   // 更改页码切换栏
                LoadList();                         // 重新加载数据列表
            }
        }


        //分页切换条
        private void setPaginations()
        {
            // The bar shows at most five numbers, ending two past the current page but not below 5
            // or above LastPage: with LastPage 10, PageIdx 1 gives 1–5 and PageIdx 8 or 9 gives
            // 6–10; with LastPage 3 it is 1–3.
            var page = Math.Max(5, (this.PageIdx + 2));     // 保证后方页码最小不小于5
            page = Math.Min(page, this.LastPage);             // 控制后方页码最大不大于总页数

            var forward = Math.Max(page - 4, 1);            // 控制前方页码最小不小于第一页

            // With no orders LastPage is 0, so the loop adds nothing and the bar stays empty.
            Paginations.Clear();
            for (int i = forward; i <= page; i++)
            {
                Paginations.Add(i);
            }

            OnPropertyChanged("Paginations");
        }

        // 控制开始和结束时间
        private string startTimeString()
        {
            return this.StartTime.ToString("yyyy-MM-dd 00:00:00");
        }
        private string endTimeString()
        {
            // Ends at midnight after EndTime, so a range whose two dates are equal still covers
            // that whole day.
            return this.EndTime.AddDays(1).ToString("yyyy-MM-dd 00:00:00");
        }

        // 重载订单列表
        private void LoadList()
        {
            // Shop type 1 queries by its own id, any other by topShopId; pay types go comma-joined
            // (the default list becomes "1,2,6,7"), and the page size 7 must match the divisor in
            // InitData.
            OrdList=mainApi.getMallOrdListStat(shopInfo.shopType==1? shopInfo.id : shopInfo.topShopId, startTimeString(), endTimeString(), string.Join(",", PayType.Select(x => x.ToString())), this.PageIdx, 7);
            OnPropertyChanged("OrdList");
        }



        /// <summary>
        /// 加载数据
        /// </summary>
        private void InitData()
        {
            this.PageIdx = 1;
            OnPropertyChanged("PageIdx");
            this.LoadList();
            // Must come after LoadList, which supplies the total, and before setPaginations, which
            // caps the bar at this value; e.g. 15 orders give ceil(15 / 7.0) = 3 pages.
            this.LastPage = (int)Math.Ceiling(OrdList.totalCount / 7.0);
            SetAmountData();
            setPaginations();
            CheckDateShow();
        }

        private void SetAmountData()
        {
            // Shop type 1 uses getStoreStscs and any other getShopStscs, both with yyyy-MM-dd
            // dates, the end being the day after EndTime.
            ObservableCollection<StcsData> data = this.shopInfo.shopType != 1 ? this.mainApi.getShopStscs(this.StartTime.ToString("yyyy-MM-dd"), this.EndTime.AddDays(1).ToString("yyyy-MM-dd"), string.Join(",", PayType.Select(x => x.ToString())), "4") : this.mainApi.getStoreStscs(this.StartTime.ToString("yyyy-MM-dd"), this.EndTime.AddDays(1).ToString("yyyy-MM-dd"), string.Join(",", PayType.Select(x => x.ToString())), "4");

            int DeliCnt = 0;
            int DeliCost = 0;
            int WrapCnt = 0;
            int WrapCost = 0;
            int BundleCnt = 0;
            int BundleCost = 0;

            for (int i = 0; i < data.Count; i++)
            {
                DeliCnt += data[i].deliveryCount;
                DeliCost += data[i].deliveryCost;

                WrapCnt += data[i].wrapCount;
                WrapCost += data[i].wrapCost;

                BundleCnt += data[i].bundleCount;
                BundleCost += data[i].bundleCost;
            }

            // The loop sums into same-named locals, so an empty result gives zeros and the
            // properties are set once, here.
            this.DeliCost = DeliCost;
            this.DeliCnt = DeliCnt;
            this.WrapCnt = WrapCnt;
            this.WrapCost = WrapCost;
            // E.g. delivery counts 3 and 1, wrap counts 2 and 0, bundle counts 1 and 1 give
            // TotalCnt 4 + 2 + 2 = 8.
            this.TotalCnt = DeliCnt + WrapCnt + BundleCnt;
            this.TotalCost = DeliCost + WrapCost + BundleCost;

            OnPropertyChanged("DeliCost");
            OnPropertyChanged("DeliCnt");
            OnPropertyChanged("WrapCnt");
            OnPropertyChanged("WrapCost");
            OnPropertyChanged("TotalCnt");
            OnPropertyChanged("TotalCost");
        }


        private void ChangePageIdx(object sender, RoutedEventArgs e)
        {
            // Page buttons are bound to the ints in Paginations, so the clicked number becomes the
            // current page.
            this.PageIdx = (int)(sender as Button).DataContext;

            OnPropertyChanged("PageIdx");  
            setPaginations();
            LoadList();
        }

        public Visibility DateShow { get; set; }
        private void CheckDateShow()
        {
            if (this.StartTime == this.EndTime)
            {
                DateShow = Visibility.Collapsed;
            }
            else
            {
                DateShow = Visibility.Visible;
            }

            OnPropertyChanged("DateShow");
        }


        private void OpenSearchModal(object sender, RoutedEventArgs e)
        {
            ModalWindow window = new ModalWindow(System.Windows.Window.GetWindow(this))
            {
                ModalType = 30
            };

            bool? res = window.ShowDialog();
            // Filters change only when the dialog returns true; cancelling keeps the current
            // results.
            if (res == true)
            {
                // 刷新数据
                this.StartTime = window.startTime;
                this.EndTime = window.endTime;
                this.PayType = window.payType;

                // 刷新绑定的数据
                OnPropertyChanged("StartTime");
                OnPropertyChanged("EndTime");
                OnPropertyChanged("PayType");
                // The full reload returns the list to page one and brings the totals and page bar
                // in line with the new filters.
                InitData();
            }
        }

        private void GetDetail(object sender, RoutedEventArgs e)
        {
            Int32 shipmentId = ((sender as Button).DataContext as MallStscItem).shipmentId;

            var modalContent = new MallStscDetail();

            modalContent.ShipmentId = shipmentId;

            //设置modal
            var modalWindow = new NewModalWindow(System.Windows.Window.GetWindow(this));

            // 跳转到页面，并设置data
            modalWindow.ModalArea.NavigationService.Navigate(modalContent);
            // The detail page is navigated into the dialog's ModalArea first; ShowDialog then
            // blocks until the dialog closes.
            modalWindow.ShowDialog();
        }
    }
}
