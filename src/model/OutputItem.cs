/*
 * Holds one output entry: active flag, font size, key and display name.
 */
namespace milaZa.model
{
    // 영수증 출력 항목 설정
    public class OutputItem
    {
        public bool Active { get; set; }
        public int Fontsize { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
    }
}
