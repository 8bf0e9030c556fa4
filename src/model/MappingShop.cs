namespace milaZa.model
{
    // 배달대행사 쪽 매장과 그 연결 코드
    public class MappingShop
    {
        public string shopName { get; set; }
        public string code { get; set; }
    }
}
