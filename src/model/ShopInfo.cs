/*
 * Holds shop settings read from Application.Current.Properties["shopInfo"]; pages branch on
 * shopType, using id when it is 1 and topShopId otherwise.
 */
namespace milaZa.model
{
    public class ShopInfo
    {
        public int id { get; set; }
        public int shopType { get; set; }
        public int topShopId { get; set; }
        public int shopStatus { get; set; }
        public int deliveryCompleteTime { get; set; }
        public int wrapCompleteTime { get; set; }
        public int bundleCompleteTime { get; set; }
    }
}
