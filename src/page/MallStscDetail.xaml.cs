/*
 * Shows one mall order's detail, fetched by ShipmentId into DataContext, with a close button that
 * closes the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using milaZa.Network;

namespace milaZa.page
{
    /// <summary>
    /// MallStscDetail.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MallStscDetail : Page
    {
        public MainApi mainApi = new MainApi();

        // MallStatistics.GetDetail 에서 생성 후 설정
        public int ShipmentId { get; set; }

        public MallStscDetail()
        {
            InitializeComponent();
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor, because ShipmentId is assigned after
            // construction.
            DataContext = mainApi.getMallOrdDetail(ShipmentId);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
