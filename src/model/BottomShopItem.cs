/*
 * ToString returns shopName, so list controls bound directly to these items display the shop name.
 */
namespace milaZa.model
{
    // 하위 매장
    public class BottomShopItem
    {
        public int id { get; set; }
        public string shopName { get; set; }

        public override string ToString()
        {
            return shopName;
        }
    }
}
