/*
 * Mall order line; null options are treated as none by PrintForm's menu lines.
 */
namespace milaZa.model
{
    public class MallProduct
    {
        public string name { get; set; }
        public int count { get; set; }
        public int price { get; set; }
        public string[] options { get; set; }
    }
}
