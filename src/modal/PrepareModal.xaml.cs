/*
 * Page with a single OK button; clicking it closes the entire window currently hosting the page,
 * not just the page.
 */
using System.Windows;
using System.Windows.Controls;

namespace milaZa.modal
{
    /// <summary>
    /// PrepareModal.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PrepareModal : Page
    {
        public PrepareModal()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
