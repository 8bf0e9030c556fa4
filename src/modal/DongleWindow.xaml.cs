using System.Windows;

namespace milaZa.modal
{
    /// <summary>
    /// 처리중 표시 창. 백그라운드 스레드에서도 불리므로 모든 일을 UI 스레드에서 한다.
    /// 로그인 창(StartupUri)이 먼저 만들어진 뒤에 처음 만들어지므로 MainWindow가 되지 않는다.
    /// </summary>
    public partial class DongleWindow : Window
    {
        private static DongleWindow singleTon;

        public DongleWindow()
        {
            InitializeComponent();
        }

        public static DongleWindow Instance()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (singleTon == null)
                {
                    singleTon = new DongleWindow();
                }
            });
            return singleTon;
        }

        public void Visible()
        {
            Application.Current.Dispatcher.Invoke(() => Show());
        }

        public void InVisible()
        {
            Application.Current.Dispatcher.Invoke(() => Hide());
        }

        public new void Close()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                base.Close();
                singleTon = null;
            });
        }
    }
}
