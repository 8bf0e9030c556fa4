/*
 * Holds the fixed shop management menu that a view binds through Items. The last entry's empty Url
 * marks it as not ready, as Menu describes.
 */
using System.Collections.ObjectModel;

namespace milaZa.viewModel
{
    public class ShopManageViewModel : BaseViewModel
    {
        public ObservableCollection<Menu> Items { get; set; } = new ObservableCollection<Menu>()
        {
            new Menu() { Name = "메뉴 관리", Url = "https://ceo.example/v2/menu" },
            new Menu() { Name = "매장 정보", Url = "https://ceo.example/v2/shop" },
            new Menu() { Name = "리뷰 관리", Url = "https://ceo.example/v2/review" },
            new Menu() { Name = "정산 내역", Url = string.Empty }
        };
    }
}
