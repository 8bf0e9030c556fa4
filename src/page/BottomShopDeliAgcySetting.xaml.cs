/*
 * Shows the list of partner shops from MainApi.getBottomShopList and lets staff open a dialog for
 * one shop from its button. The list is fetched again on page load, whenever the Mqtt singleton
 * raises SetShopSubscribe while the page is shown, and after each dialog closes. Each refresh assigns a new collection and
 * raises PropertyChanged, which is how the ItemsControl, bound by ElementName to this page, picks
 * up the new list. The two arrow buttons scroll the list by a fixed step.
 */
using milaZa.model;
using milaZa.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace milaZa.page
{
    /// <summary>
    /// BottomShopDeliAgcySetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BottomShopDeliAgcySetting : System.Windows.Controls.Page, INotifyPropertyChanged
    {

        [Obsolete]
        private ShopInfo shopInfo;
        public ObservableCollection<BottomShopItem> BottomShopList { get; set; }

        public MainApi mainApi = new MainApi();

        public BottomShopDeliAgcySetting()
        {
            InitializeComponent();
            Loaded += Page_Loaded;
            Unloaded += (sender, e) => Mqtt.Instance().SetShopSubscribe -= ShopInfoAction;
        }

        private void ShopInfoAction(object sender, Object data)
        {
           DispatcherService.Invoke(() =>
           {
               // This replaces the collection instance rather than editing it, so without the
               // notification on the next line the view would keep showing the old list.
               BottomShopList = mainApi.getBottomShopList();
               OnPropertyChanged(nameof(this.BottomShopList));

           });
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The "as" cast leaves shopInfo null when the property is absent or holds another
            // type.
            shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;
            BottomShopList = mainApi.getBottomShopList();

            // ShopInfoAction runs the refresh through DispatcherService, so the bound property is
            // replaced via the dispatcher and not directly in the Mqtt callback.
            Mqtt.Instance().SetShopSubscribe += ShopInfoAction;

            OnPropertyChanged(nameof(this.BottomShopList));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
      
        private void scrollUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each click moves the view 130 units up. The Down handler below moves it by the same
            // amount the other way.
            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset - 130);
        }

        private void scrollDownBtn_Click(object sender, RoutedEventArgs e)
        {
            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset + 130);
        }
        private void SetDeliAgcy(object sender, RoutedEventArgs e)
        {

            // The clicked button's DataContext is the BottomShopItem that the item template
            // rendered it for.
            BottomShopItem targetBottomShop = ((System.Windows.Controls.Button)sender).DataContext as BottomShopItem;
            modal.ModalWindow alert = new modal.ModalWindow(Window.GetWindow(this))
            {
                ModalType = 29,
                TargetBottomShop = targetBottomShop,
            };
            // ShowDialog blocks until the modal closes, so the list below is always fetched after
            // the dialog, whatever its result.
            alert.ShowDialog();
           
         BottomShopList.Clear();
         BottomShopList = mainApi.getBottomShopList();
         OnPropertyChanged(nameof(this.BottomShopList));
        }
    }
}
