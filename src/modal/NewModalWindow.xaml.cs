using System.Windows;

namespace milaZa.modal
{
    /// <summary>
    /// ModalArea로 페이지를 띄우는 모달 창
    /// </summary>
    public partial class NewModalWindow : Window
    {
        public NewModalWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }
    }
}
