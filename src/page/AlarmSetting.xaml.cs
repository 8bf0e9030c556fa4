/*
 * Edits alarm settings kept in the current user's registry: an on/off flag and a volume, plus, for
 * shop type 1 only, the sub-shops to alert on. The constructor fills the controls from both keys;
 * saving writes the flag and volume, writes shop ids only while that panel is visible, then has
 * NotiSound reread its settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using milaZa.model;
using milaZa.Network;

namespace milaZa.page
{
    /// <summary>
    /// AlarmSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AlarmSetting : Page
    {
        // NotiSound.SetVolume 이 읽는 키
        private const string AlarmKey = @"milaZa\AlarmSetting";
        // OrdListViewModel, Main.IsAlarmShop, MainApi 가 읽는 알림 매장 (ShopIds: 매장 id 를 쉼표로)
        private const string AlarmShopKey = @"milaZa\AlarmShopReg";

        public AlarmSetting()
        {
            InitializeComponent();

            // 설정이 없으면 NotiSound 와 같이 알림 사용, 최대 음량
            RegistryKey alarmKey = Registry.CurrentUser.OpenSubKey(AlarmKey);
            // A bool stored by SetValue comes back as the string "True" or "False", which
            // Convert.ToBoolean parses.
            IsUseAlarmCheck.IsChecked = Convert.ToBoolean(alarmKey?.GetValue("IsUseAlarm") ?? true);
            VolumeSlider.Value = Convert.ToInt32(alarmKey?.GetValue("volume") ?? 100);

            // 본점은 알림 받을 하위 매장을 고른다
            if ((Application.Current.Properties["shopInfo"] as ShopInfo).shopType == 1)
            {
                // A missing key or value gives "", which splits into one empty entry that matches
                // no shop; e.g. "3,7" preselects shops 3 and 7.
                string[] shopIds = (Registry.CurrentUser.OpenSubKey(AlarmShopKey)?.GetValue("ShopIds") as string ?? "").Split(',');
                AlarmShopList.ItemsSource = new MainApi().getBottomShopList();
                foreach (BottomShopItem shop in AlarmShopList.Items)
                {
                    if (shopIds.Contains(shop.id.ToString()))
                    {
                        AlarmShopList.SelectedItems.Add(shop);
                    }
                }
                AlarmShopPanel.Visibility = Visibility.Visible;
            }
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            RegistryKey alarmKey = Registry.CurrentUser.CreateSubKey(AlarmKey);
            alarmKey.SetValue("IsUseAlarm", IsUseAlarmCheck.IsChecked == true);
            alarmKey.SetValue("volume", (int)VolumeSlider.Value);
            if (AlarmShopPanel.Visibility == Visibility.Visible)
            {
                // Writes selected ids joined by commas, e.g. shops 3 and 7 give "3,7", the form
                // the constructor splits; with none selected an empty string is stored.
                Registry.CurrentUser.CreateSubKey(AlarmShopKey).SetValue("ShopIds", string.Join(",", AlarmShopList.SelectedItems.Cast<BottomShopItem>().Select(x => x.id)));
            }
            // Comes after the registry writes so NotiSound reads the values just saved.
            NotiSound.Instance().SetVolume();
        }

        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            NotiSound.Instance().VolumeTest();
        }
    }
}
