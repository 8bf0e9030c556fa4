/*
 * Code-behind for the login window. It first makes sure only one instance runs. On load it creates
 * a LoginViewModel, starts a one-second clock, and reads HKCU\milaZa\Login either to sign in with
 * a stored token or to prefill a stored ID. Some input is passed to the view model by hand: Enter
 * runs the DoLogin command, and each password change is copied into Pwd. Other handlers drag the
 * window from its top area, switch the password-visibility icon, open web pages through the shell
 * and show a setup page in a modal window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Microsoft.Win32;
using milaZa.viewModel;
using milaZa.modal;
using System.Windows.Threading;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;

namespace milaZa.login
{
    /// <summary>
    /// login.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Win32 imports that find another window by title and bring it to the front.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int FindWindow(string clsName, string wndName);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(int hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(int hWnd, int nCmdShow);

        /// <summary>
        /// Base address for the account-recovery pages; FindId and FindPw append their own paths to
        /// it.
        /// </summary>
        private readonly string CeoWebSite = "https://ceo.possvc.example";

        public Login()
        {
            InitializeComponent();
            Title = "milaZa_PROGRAM";
            // The title is set before the search so that every instance uses the same one. This
            // window has not been shown yet and has no native handle, so a match must be some
            // other window with that title.
            int id = FindWindow(null, Title);

            // On a match, the other window is restored (1 is the normal show command) and brought
            // forward, and this process shuts down. Shutdown returns normally, so the Loaded
            // handler below is still attached.
            if (id > 1)
            {
                ShowWindowAsync(id, 1);
                SetForegroundWindow(id);
                Application.Current.Shutdown();
            }
            // Work that needs the view model or the registry waits until the window has loaded.
            this.Loaded += new RoutedEventHandler(window_Loaded);
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LoginViewModel vm = (this.DataContext as LoginViewModel);
                // Enter runs DoLogin only when its CanExecute allows it. The window itself is
                // passed so the view model can close it after a successful login.
                if (vm != null && vm.DoLogin.CanExecute(this)) // Enterkey에 연결할 Command
                    vm.DoLogin.Execute(this);
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied in. The cast assumes DataContext is already a LoginViewModel, which window_Loaded
        /// sets.
        /// </summary>
        private void LoginPwdTxt_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)DataContext).Pwd = LoginPwdTxt.Password;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Gives text such as "03.05 (Tue) 14:07"; the day name comes from the current culture.
            CurrentTimeTxt.Text = DateTime.Now.ToString("MM.dd (ddd) HH:mm");
        }

        private void TopArea_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove needs the left button held down, so the window moves only while it is
            // pressed.
            if (e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }
        private void RemoteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed web address with the shell's default handler.
            Process.Start("https://helpu.kr/");
        }

        private void PwdExposeBtn_Click(object sender, RoutedEventArgs e)
        {
            // ExposeCheckBox holds whether the password is visible. The new state is worked out
            // first, the button's icon and height are switched to match it, and only then is the
            // state written back.
            bool? newState = !ExposeCheckBox.IsChecked;

            // Visible state uses the "expose" icon at height 16; hidden state uses the "unexpose"
            // icon at height 20.
            if ((bool)newState)
            {
                PwdExposeBtn.Height = 16.0;
                PwdExposeBtn.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/image/ic_pwd_expose.png")));
            }
            else
            {
                PwdExposeBtn.Height = 20.0;
                PwdExposeBtn.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/image/ic_pwd_unexpose.png")));
            }
            ExposeCheckBox.IsChecked = newState;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // Creating the view model here means its constructor runs only after the window has
            // loaded.
            this.DataContext = new LoginViewModel();

            CurrentTimeTxt.Text = DateTime.Now.ToString("MM.dd (ddd) HH:mm");

            DispatcherTimer timer = new DispatcherTimer();
            // A one-second interval keeps the displayed minute at most about a second behind the
            // system clock.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += Timer_Tick;
            timer.Start();

            try
            {
                // If the milaZa key or its Login subkey is missing, nothing is restored and the
                // form keeps the view model's defaults.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa");
                if (regKey == null)
                {
                    return;
                }
                RegistryKey loginKey = regKey.OpenSubKey("Login");
                // Closing the parent key does not close the Login subkey handle that was already
                // opened.
                regKey.Close();
                if (loginKey == null)
                {
                    return;
                }
                var viewModel = ((LoginViewModel)this.DataContext);
                if (loginKey.GetValue(@"AutoLogin") != null)
                {
                    // AutoLogin is written from a bool, which the registry API stores as the text
                    // "True" or "False", so Convert.ToBoolean turns it back into a bool.
                    viewModel.IsAutoLogin = Convert.ToBoolean(loginKey.GetValue(@"AutoLogin"));
                    viewModel.OnPropertyChanged("IsAutoLogin");
                }
                // A saved token takes priority over a saved ID. The token path signs in without
                // any input, while the ID path only fills the field and sets the remember-ID flag.
                if (loginKey.GetValue(@"loginToken") != null)
                {
                    string token = (string)loginKey.GetValue(@"loginToken");
                    // userId is saved as an int (a DWORD value), so a direct cast works. A token
                    // stored without a userId makes this line throw, and the catch below logs it.
                    int userId = (int)loginKey.GetValue(@"userId");
                    loginKey.Close();
                    // The indicator is hidden first because LoginByToken shows it again itself.
                    DongleWindow.Instance().InVisible();
                    viewModel.LoginByToken(token, userId, this);
                }
                else if (loginKey.GetValue(@"loginId") != null)
                {
                    string id = (string)loginKey.GetValue(@"loginId");
                    loginKey.Close();
                    viewModel.Id = id;
                    viewModel.OnPropertyChanged("Id");
                    viewModel.IsStoreId = true;
                    viewModel.OnPropertyChanged("IsStoreId");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any registry or token-login error is only logged; the window stays open so the
                // user can log in by hand.
                LogUtil.Instance().Log(string.Format("error in Login_Loaded {0}", ex));
            }
        }

        #region 점주님을 위한 환경설정
        private void ReadyAction(object sender, MouseButtonEventArgs e)
        {
            // Shows PrepareModal inside a new NewModalWindow owned by this window and blocks until
            // that dialog closes.
            NewModalWindow modal = new NewModalWindow(Window.GetWindow(this));
            modal.ModalArea.NavigationService.Navigate(new PrepareModal());
            modal.ShowDialog();
        }

        #endregion

        #region 아이디/비밀번호 찾기
        private void FindId(object sender, MouseButtonEventArgs e)
        {
            string url = this.CeoWebSite + "/v2/findId";
            try
            {
                // UseShellExecute lets a URL be started as if it were a file, so it opens in the
                // default browser. Any failure shows an error box instead of escaping the handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("링크를 여는 데 실패했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        private void FindPw(object sender, MouseButtonEventArgs e)
        {
            // Works the same way as FindId, but opens the password-reset page.
            string url = this.CeoWebSite + "/v2/resetPassword";
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("링크를 여는 데 실패했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
    /// <summary>
    /// Returns true only when the value is a boxed int equal to 0; for example, 0 gives true and 3
    /// gives false. Values of any other type fail the cast. It works one way only: ConvertBack
    /// always throws.
    /// </summary>
    [Obsolete]
    public class LoginTextIsEmpty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int result = (int)value;
            if (result == 0)
                return true;
            else
                return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
