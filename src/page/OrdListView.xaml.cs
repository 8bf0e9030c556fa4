/*
 * Hosts an order list bound to an OrdListViewModel built from the given order type codes. Every
 * load hands the model the owning window and reloads the list; scrolling down to the bottom
 * requests the next page, and clicking an item navigates to its detail with the tab control and
 * this view. Dispose unsubscribes the model's events.
 */
using milaZa.model;
using milaZa.viewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace milaZa.page
{
    /// <summary>
    /// OrdListView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OrdListView : Page, IDisposable
    {
        private TabControl OrdTabs;

        public OrdListView(int[] ordTpcd, TabControl ordTabs)
        {
            InitializeComponent();
            this.DataContext = new OrdListViewModel(ordTpcd);
            this.Loaded += OrdListView_Loaded;
            OrdTabs = ordTabs;
        }

        // 탭을 고를 때마다 (TabControl 이 내용을 다시 Load) 목록을 새로 불러온다
        private void OrdListView_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as OrdListViewModel).window = Window.GetWindow(this);
            (this.DataContext as OrdListViewModel).ReloadOrdList();
        }

        public void Reload()
        {
            (this.DataContext as OrdListViewModel).ReloadOrdList();
        }

        // 스크롤이 끝에 닿으면 다음 페이지를 불러온다
        private void OrdList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Only a downward scroll that reaches the end loads more; e.g. offset 400 plus
            // viewport 200 against extent 600 triggers it, while a resize with VerticalChange 0
            // does not.
            if (e.VerticalChange > 0 && scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= scrollViewer.ExtentHeight)
            {
                (this.DataContext as OrdListViewModel).LoadAdditOrdList();
            }
        }

        private void OrdItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OrdItem item = (sender as FrameworkElement).DataContext as OrdItem;
            NavigationService.Navigate(new OrdDetail(item.id, OrdTabs, this));
        }

        public void Dispose()
        {
            (this.DataContext as OrdListViewModel).UnSubscribeEvent();
        }
    }
}
