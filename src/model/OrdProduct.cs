/*
 * Wraps one array of ProductItem entries; OrdDetailData holds an array of these.
 */
namespace milaZa.model
{
    public class OrdProduct
    {
        public ProductItem[] product { get; set; }
    }
}
