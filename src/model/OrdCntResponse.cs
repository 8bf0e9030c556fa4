namespace milaZa.model
{
    // 주문 탭별 건수 (신규/진행, 완료, 취소)
    public class OrdCntResponse
    {
        public int newAndStartCount { get; set; }
        public int completeCount { get; set; }
        public int cancelCount { get; set; }
    }
}
