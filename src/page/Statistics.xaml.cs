/*
 * Shows delivery and wrapping statistics for a date range and a set of payment types, beside an
 * order list paged seven rows at a time. InitData runs the full load: reset to page one, fetch the
 * list, derive LastPage from its total, then refresh the totals, the page bar and the date
 * display. Page buttons and the previous/next handlers only move PageIdx, rebuild the bar and
 * reload the list; a confirmed search dialog swaps the filters and reruns InitData. Every bound
 * member is a plain property, so changes reach the view only through OnPropertyChanged.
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
using System.Security.Cryptography;
using milaZa.modal;

namespace milaZa.page
{
    /// <summary>
    /// Statistics.xaml 的交互逻辑
    /// </summary>
    public partial class Statistics : Page, INotifyPropertyChanged
    {
        public Statistics()
        {
            this.InitializeComponent();
            // Must be set before InitData, since LoadList and SetAmountData both read the shop
            // type.
            this.shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;

            InitData();
        }

        public event PropertyChangedEventHandler PropertyChanged;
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

        public int TotalCnt { get; set; }
        public int TotalCost { get; set; }

        //订单列表的数据
        public StscsList OrdList { get; set; }

        private void scrollUpBtn_Click(object sender, RoutedEventArgs e)
        {
        }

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
                // Only moves while below LastPage, so with no orders (LastPage 0) the button does
                // nothing.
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
            // Window of up to five numbers ending at PageIdx + 2, raised to at least 5 and capped
            // at LastPage: with LastPage 10, PageIdx 2 gives 1–5 and PageIdx 9 gives 6–10; with
            // LastPage 2 it is 1–2.
            var page = Math.Max(5, (this.PageIdx + 2));     // 保证后方页码最小不小于5
            page = Math.Min(page, this.LastPage);             // 控制后方页码最大不大于总页数

            var forward = Math.Max(page - 4, 1);            // 控制前方页码最小不小于第一页

            // If LastPage is 0 the loop adds nothing and the bar is empty.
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
            // Exclusive end at the next midnight, so the list covers every hour of EndTime's day.
            return this.EndTime.AddDays(1).ToString("yyyy-MM-dd 00:00:00");
        }

        // 重载订单列表
        private void LoadList()
        {
            // Shop type 1 sends its own id, others send topShopId; the page size 7 has to match
            // the divisor used for LastPage.
            this.OrdList = mainApi.getOrdListStat(shopInfo.shopType==1? shopInfo.id : shopInfo.topShopId, startTimeString(), endTimeString(), string.Join(",", PayType.Select(p => p.ToString()).ToArray()), this.PageIdx, 7);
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
            // Depends on the total that LoadList just fetched and must precede setPaginations;
            // e.g. 14 orders give 2 pages and 15 give 3.
            this.LastPage = (int)Math.Ceiling(OrdList.totalCount / 7.0);
            SetAmountData();
            setPaginations();
            CheckDateShow();
        }

        private void SetAmountData()
        {
            // Any shop type other than 4 uses getStoreStscs and type 4 uses getShopStscs; both get
            // plain yyyy-MM-dd dates with EndTime itself as the end, the comma-joined pay types
            // and "1,2".
            ObservableCollection<StcsData> data = this.shopInfo.shopType != 4 ? this.mainApi.getStoreStscs(this.StartTime.ToString("yyyy-MM-dd"), this.EndTime.ToString("yyyy-MM-dd"), string.Join(",", PayType.Select(x => x.ToString()).ToArray()), "1,2") : this.mainApi.getShopStscs(this.StartTime.ToString("yyyy-MM-dd"), this.EndTime.ToString("yyyy-MM-dd"), string.Join(",", PayType.Select(p => p.ToString()).ToArray()), "1,2");

            int DeliCnt = 0;
            int DeliCost = 0;
            int WrapCnt = 0;
            int WrapCost = 0;

            // Each entry adds its counts and costs to locals that shadow the properties; an empty
            // result leaves them all 0.
            for (int i = 0; i < data.Count; i++)
            {
                DeliCnt += data[i].deliveryCount;
                DeliCost += data[i].deliveryCost;

                WrapCnt += data[i].wrapCount;
                WrapCost += data[i].wrapCost;
            }

            this.DeliCost = DeliCost;
            this.DeliCnt = DeliCnt;
            this.WrapCnt = WrapCnt;
            this.WrapCost = WrapCost;
            // Totals are the delivery and wrapping sums only, e.g. 5 deliveries and 3 wraps give
            // TotalCnt 8.
            this.TotalCnt = DeliCnt + WrapCnt;
            this.TotalCost = DeliCost + WrapCost;

            OnPropertyChanged("DeliCost");
            OnPropertyChanged("DeliCnt");
            OnPropertyChanged("WrapCnt");
            OnPropertyChanged("WrapCost");
            OnPropertyChanged("TotalCnt");
            OnPropertyChanged("TotalCost");
        }


        private void ChangePageIdx(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the page number it shows, taken from Paginations.
            this.PageIdx = (int)(sender as Button).DataContext;

            OnPropertyChanged("PageIdx");  
            setPaginations();
            LoadList();
        }

        public Visibility DateShow { get; set; }
        private void CheckDateShow()
        {
            // The range label is collapsed when both values fall on the same day and shown otherwise.
            if(this.StartTime.Date == this.EndTime.Date)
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
            // Only a true result applies the filters; a cancelled dialog leaves the page as it is.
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
                // Reruns the full load so the list, totals and page bar all match the new filters,
                // starting from page one.
                InitData();
            }
        }

        private void GetDetail(object sender, RoutedEventArgs e)
        {
            // The clicked row's StscItem supplies the order id handed to the dialog.
            string ordId = ((sender as Button).DataContext as StscItem).id;

            ModalWindow window = new ModalWindow(System.Windows.Window.GetWindow(this))
            {
                ModalType = 31,
                OrdId = ordId
            };
            // Blocks until the detail dialog closes.
            window.ShowDialog();
        }

    }
}
