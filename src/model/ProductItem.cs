/*
 * Holds one product line: id, name, count, price and option strings.
 */
namespace milaZa.model
{
    public class ProductItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int count { get; set; }
        public int price { get; set; }
        public string[] options { get; set; }
    }
}
