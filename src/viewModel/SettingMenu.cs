namespace milaZa.viewModel
{
    // 설정 메뉴, MenuContent 가 null 이면 준비중 안내
    public class SettingMenu
    {
        public string Name { get; set; }
        public object MenuContent { get; set; }
    }
}
