using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace milaZa.viewModel
{
    public class ShopSettingViewModel : BaseViewModel
    {
        public ObservableCollection<SettingMenu> Items { get; set; } = new ObservableCollection<SettingMenu>();

        // badge[i] 는 i 번째 메뉴의 알림 수, 0 보다 크면 이름 옆에 표시
        public ShopSettingViewModel(List<int> badge)
        {
            Items.Add(new SettingMenu() { Name = "배달대행 설정", MenuContent = new page.BottomShopDeliAgcySetting() });
            Items.Add(new SettingMenu() { Name = "프린터 설정", MenuContent = new page.PrintSetting() });
            Items.Add(new SettingMenu() { Name = "알림 설정", MenuContent = new page.AlarmSetting() });

            for (int i = 0; i < badge.Count && i < Items.Count; i++)
            {
                if (badge[i] > 0)
                {
                    Items[i].Name += $" ({badge[i]})";
                }
            }
        }
    }
}
