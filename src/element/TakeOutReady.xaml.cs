/*
 * Holds an alert count and an ICommand as dependency properties so that XAML can bind them. It
 * also offers a helper that raises PropertyChanged by name. The property setters only write the
 * dependency values, so nothing here raises PropertyChanged on its own. The helper is internal and
 * has to be called explicitly from within the assembly.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace milaZa.element {
    /// <summary>
    /// TakeOutReady.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TakeOutReady : UserControl, System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registered under the CLR name WrapCmplAlarmCnt with a default of 0, so a control that is
        /// never set reports zero.
        /// </summary>
        public static readonly DependencyProperty wrapCmplAlarmCntProperty =
            DependencyProperty.Register("WrapCmplAlarmCnt", typeof(int), typeof(TakeOutReady) 
                , new PropertyMetadata(0));  
        
        [System.ComponentModel.Category("WrapCmplAlarmCnt")]
        [System.ComponentModel.Description("알람 전송 횟수")]
        public int WrapCmplAlarmCnt {
            get {
                return (int)GetValue(wrapCmplAlarmCntProperty);
            }
            set {
                SetValue(wrapCmplAlarmCntProperty, value);
            }
        }


        /// <summary>
        /// Defaults to null, so a control with no command assigned has nothing to invoke.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(TakeOutReady), new PropertyMetadata(null));
        [System.ComponentModel.Category("Command")]
        [System.ComponentModel.Description("커맨드")]
        public System.Windows.Input.ICommand Command {
            get {
                return (System.Windows.Input.ICommand)GetValue(CommandProperty);
            }
            set {
                SetValue(CommandProperty, value);
            }
        }

        public TakeOutReady() {
            InitializeComponent();
        }

        internal void OnPropertyChanged(string name) {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot turn into a null invocation.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
