namespace milaZa.viewModel
{
    // CEO 사이트 관리 메뉴, Url 이 비어 있으면 준비중 안내
    public class Menu
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
