namespace milaZa.model
{
    // 품절로 취소할 때 보내는 상품
    public class OutOfProduct
    {
        public int productId { get; set; }
    }
}
