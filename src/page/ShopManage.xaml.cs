/*
 * Code-behind for a page that opens external web pages carrying the signed-in user's token and
 * shop identifiers. For menus without a URL it shows a placeholder modal instead. The constructor
 * builds the query string once from userInfo and shopInfo in Application.Current.Properties, so
 * both must be stored before the page is created. The click handlers append that query to each URL
 * they open.
 */
using milaZa.modal;
using milaZa.viewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using milaZa.model;

namespace milaZa.page
{
    /// <summary>
    /// ShopManage.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShopManage : Page
    {
        /// <summary>
        /// This is the query string, starting with "?", that is appended to every URL the page
        /// opens.
        /// </summary>
        private string param;

        private readonly String CeoWebSite = "https://ceo.example";

        public ShopManage()
        {
            InitializeComponent();

            DataContext = new ShopManageViewModel();

            var userInfo = Application.Current.Properties["userInfo"] as UserInfo;
            var shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;

            // If either property is missing, the as-cast yields null and this line throws
            // NullReferenceException.
            param = String.Format("?token={0}&channelType=2&userType={1}&userId={2}", userInfo.token, shopInfo.shopType, shopInfo.id);
        }

        private void CeoWebSiteBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(CeoWebSite + "/v2" + param);
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            var menu = (milaZa.viewModel.Menu)((Button) sender).DataContext;

            // An empty Url marks a menu with no page to open, so the PrepareModal dialog is shown
            // instead. A null Url is not equal to string.Empty and falls through to the else
            // branch.
            if (menu.Url == string.Empty)
            {
                NewModalWindow modal = new NewModalWindow(Window.GetWindow(this));

                modal.ModalArea.NavigationService.Navigate(new PrepareModal()); ;
                // ShowDialog blocks until the modal window closes.
                modal.ShowDialog();
            }
            else
            {
                System.Diagnostics.Process.Start(menu.Url + param);
            }
        }

        private void scrollUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls up by 130 units per click, the same step scrollDownBtn_Click uses downward.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 130);
        }

        private void scrollDownBtn_Click(object sender, RoutedEventArgs e)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 130);
        }
    }
}
