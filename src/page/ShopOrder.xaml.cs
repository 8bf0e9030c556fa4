/*
 * WPF control that hosts three order list views and a statistics page in frames, and shows the app
 * and launcher versions. On Loaded it subscribes the view model and the global InnerEvent tab and
 * detail events, then builds fresh list views, which Unloaded unsubscribes and disposes. Incoming
 * events are marshalled to the UI thread through the Dispatcher. The launcher update check runs
 * once per process through static state, and its stored status later decides which version popup
 * the button opens.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using milaZa.Service;

namespace milaZa.page
{
    public partial class ShopOrder : UserControl
    {
        /// <summary>
        /// Each list is built with its own set of order status codes and shares the OrdTabs
        /// control.
        /// </summary>
        public OrdListView newAndStartOrdList;
        public OrdListView cmplOrdList;
        public OrdListView cnelOrdList;
        private Statistics statisticsPage;
        private bool isNewProgram { get; set; } = true;
        /// <summary>
        /// These are static, so the service, last status and check flag are shared by every
        /// ShopOrder instance for the life of the process.
        /// </summary>
        private static readonly LauncherUpdateService _launcherUpdateService = new LauncherUpdateService();
        private static LauncherUpdateStatus _launcherStatus = LauncherUpdateStatus.UpToDate;
        private static bool _launcherCheckDone = false;

        public ShopOrder()
        {
            InitializeComponent();
            DataContext = new viewModel.ShopOrderViewModel();
            Unloaded += ShopOrder_Unloaded;
        }

        /// <summary>
        /// This runs on every load, so lists are recreated each time because Unloaded disposes the
        /// previous ones.
        /// </summary>
        private async void shopOrder_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as milaZa.viewModel.ShopOrderViewModel)?.SubscribeEvent();
            InnerEvent.Instance().NavigateTabEvent += ShopOrder_NavigateTab;
            InnerEvent.Instance().NavigateOrdDetailEvent += ShopOrder_NavigateOrdDetail;

            newAndStartOrdList = new OrdListView(new int[] { 1, 2, 3, 4 }, OrdTabs);
            cmplOrdList = new OrdListView(new int[] { 5, 6 }, OrdTabs);
            cnelOrdList = new OrdListView(new int[] { 7 }, OrdTabs);
            statisticsPage = new Statistics();

            newAndStartFrame.NavigationService.Navigate(newAndStartOrdList);
            cmplFrame.NavigationService.Navigate(cmplOrdList);
            cnelFrame.NavigationService.Navigate(cnelOrdList);
            statistics.NavigationService.Navigate(statisticsPage);

            // 메인 앱 버전
            VersionText.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // 런처는 최초 1회만 체크 (탭 재로드 시 스킵 → 폴링 스킵 방지)
            if (_launcherCheckDone) return;
            // Set before the await, so a reload while the check is still running returns early
            // instead of starting a second check.
            _launcherCheckDone = true;

            var localLauncherVersion = _launcherUpdateService.GetLocalVersion();
            // A null local version falls back to the unknown-launcher text.
            LauncherCurrentVersionText.Text = localLauncherVersion != null
                ? $"런처 버전 {localLauncherVersion}"
                : "런처 : 알 수 없음";

            await CheckLauncherUpdateAsync();
        }

        private void ShopOrder_Unloaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as milaZa.viewModel.ShopOrderViewModel)?.UnSubscribeEvent();
            InnerEvent.Instance().NavigateTabEvent -= ShopOrder_NavigateTab;
            InnerEvent.Instance().NavigateOrdDetailEvent -= ShopOrder_NavigateOrdDetail;
            newAndStartOrdList?.Dispose();
            cmplOrdList?.Dispose();
            cnelOrdList?.Dispose();
        }

        private void ShopOrder_NavigateTab(object sender, int tabIndex)
        {
            // Dispatcher.Invoke runs the navigation on the UI thread and blocks the raising thread
            // until it finishes.
            Dispatcher.Invoke(() => NavigateToTab(tabIndex));
        }

        private void ShopOrder_NavigateOrdDetail(object sender, string orderId)
        {
            Dispatcher.Invoke(() =>
            {
                // The detail page replaces the new/in-progress list in the same frame, and
                // selecting tab 0 navigates back to the list.
                newAndStartFrame.NavigationService.Navigate(new page.OrdDetail(orderId, OrdTabs));
            });
        }

        private async Task CheckLauncherUpdateAsync()
        {
            var result = await _launcherUpdateService.CheckAndDownloadAsync();
            // Stored statically so VersionInfo_Click and later instances see this result.
            _launcherStatus = result.Status;

            switch (result.Status)
            {
                case LauncherUpdateStatus.UpToDate:
                    VersionIconText.Text = "✓"; // 체크: 최신
                    break;
                case LauncherUpdateStatus.UpdateReady:
                    VersionIconText.Text = "！"; // 느낌표: 업데이트 필요
                    LauncherUpdateVersionText.Text = result.RemoteVersion != null
                        ? $"{result.LocalVersion} → {result.RemoteVersion}"
                        : $"현재: {result.LocalVersion}";
                    // An available update opens the update popup without a click.
                    oldVersion.IsOpen = true;
                    break;
                default:
                    // Any other status shows a question mark and opens no popup.
                    VersionIconText.Text = "？";
                    break;
            }
        }

        private async void VersionInfo_Click(object sender, RoutedEventArgs e)
        {
            // 기본 팝업 표시
            if (_launcherStatus == LauncherUpdateStatus.UpdateReady)
            {
                oldVersion.IsOpen = true;
            }
            else
            {
                newVersion.IsOpen = true;
            }
        }

        public void NavigateToTab(int index)
        {
            // Changing SelectedIndex raises OrdTabs_SelectionChanged, which for index 0 also
            // navigates the first frame.
            OrdTabs.SelectedIndex = index;
            switch (index)
            {
                case 0:
                    newAndStartFrame.NavigationService.Navigate(newAndStartOrdList);
                    break;
                case 1:
                    cmplFrame.NavigationService.Navigate(cmplOrdList);
                    // Only the completed list is reloaded on each visit to its tab; the other
                    // lists are shown as they are.
                    cmplOrdList.Reload();
                    break;
                case 2:
                    cnelFrame.NavigationService.Navigate(cnelOrdList);
                    break;
                // Index 3 and any other value only change the selected tab.
                default:
                    break;
            }
        }

        private void OrdTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire before shopOrder_Loaded has created the lists.
            if (newAndStartOrdList == null) return;
            if (OrdTabs.SelectedIndex == 0)
            {
                // Navigating again restores the list if a detail page had replaced it in this
                // frame.
                newAndStartFrame.NavigationService.Navigate(newAndStartOrdList);
            }
        }
    }
}
