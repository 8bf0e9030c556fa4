/*
 * Builds the settings menu: three entries, each holding a newly created page instance as its
 * MenuContent, so each view model gets its own pages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace milaZa.viewModel
{
    public class ShopSettingViewModel : BaseViewModel
    {
        public ObservableCollection<SettingMenu> Items { get; set; } = new ObservableCollection<SettingMenu>();

        public ShopSettingViewModel(List<int> badge)
        {
            Items.Add(new SettingMenu() { Name = "배달대행 설정", MenuContent = new page.BottomShopDeliAgcySetting() });
            Items.Add(new SettingMenu() { Name = "프린터 설정", MenuContent = new page.PrintSetting() });
            Items.Add(new SettingMenu() { Name = "알림 설정", MenuContent = new page.AlarmSetting() });
        }
    }
}
