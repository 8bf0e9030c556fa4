/*
 * Shows one order's details on a WPF page, bound to an OrdDetailViewModel built from the order id.
 * Once loaded, it gives the view model its host window and walks up the visual tree to find the
 * enclosing ShopOrder, which then handles tab navigation. The tab index selected when the page was
 * built is kept so going back returns there.
 */
using milaZa.modal;
using milaZa.viewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace milaZa.page
{
     /// <summary>
     /// OrdDetail.xaml에 대한 상호 작용 논리
     /// </summary>
    public partial class OrdDetail : Page
    {
        public TabControl OrdTabs;
        public OrdListView PrevPage;
        /// <summary>
        /// Taken from ordTabs in the constructor, before any navigation from this page changes the
        /// selection.
        /// </summary>
        private int _originTabIndex;
        private ShopOrder _shopOrder;
 
        public OrdDetail(string ordId, TabControl ordTabs, OrdListView prevPage = null)
        {
            InitializeComponent();
            this.DataContext = new viewModel.OrdDetailViewModel(ordId, this);
            this.Loaded += OrdDetail_Loaded;
            OrdTabs = ordTabs;
            PrevPage = prevPage;
            _originTabIndex = ordTabs.SelectedIndex;
        }

        private ShopOrder FindShopOrder()
        {
            // The search starts at this page itself and returns null when no ShopOrder ancestor
            // exists, which is why callers use the null-conditional call.
            DependencyObject parent = this;
            while (parent != null)
            {
                if (parent is ShopOrder shopOrder) return shopOrder;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        private void OrdDetail_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as OrdDetailViewModel).window = Window.GetWindow(this);
            // Run on Loaded rather than in the constructor, because the page has no visual parent
            // until it is attached to a tree.
            _shopOrder = FindShopOrder();
        }

        //주문알림 클릭시 100% size Modal expand
        [Obsolete]
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ModalWindow dialog = new ModalWindow(Window.GetWindow(this));
            dialog.ShowDialog();
        }
        private void scrollUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // ScrollViewer clamps the offset, so repeated clicks at the top stop at zero.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 60);
        }        
        private void scrollDownBtn_Click(object sender, RoutedEventArgs e)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 60);
        }

        private void BackToList(object sender, RoutedEventArgs e)
        {
            (this.DataContext as OrdDetailViewModel).UnSubscribeEvent();
            _shopOrder?.NavigateToTab(_originTabIndex);
        }

        public void MoveParentTab(int index)
        {
            // The tab selection changes even when no ShopOrder was found.
            OrdTabs.SelectedIndex = index;
            _shopOrder?.NavigateToTab(index);
        }

        private void NOrdNotiBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(NOrdNotiBox.Visibility == Visibility.Visible)
            {
                NOrdNotiBox.Visibility = Visibility.Collapsed;
                return;
            }
            NOrdNotiBox.Visibility = Visibility.Visible;
        }

        private void DeliTimeToolTipShow(object sender, RoutedEventArgs e)
        {
            DeliTimeToolTip.Visibility = DeliTimeToolTip.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
