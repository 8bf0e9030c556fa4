/*
 * Draws a countdown ring and a minute label for an order, measured from CookStartTime against the
 * Minute budget. When the control loads visible, or later turns visible, DoTicking computes
 * elapsed seconds once from the clock, draws the arc and label, and starts a one-second
 * DispatcherTimer. Becoming hidden stops that timer. Each tick advances the elapsed count by one,
 * redraws the arc, refreshes the label on whole-minute boundaries and recolours the stroke near
 * the end. Once time is used up or OrdTpcd exceeds 2, the control collapses itself and shows the
 * Button held in its Tag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace milaZa.element
{
    /// <summary>
    /// CircularProgress.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CircularProgress : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Elapsed seconds since CookStartTime, read from the clock only in DoTicking and
        /// afterwards counted up by ticks rather than re-read.
        /// </summary>
        private int duringTime;
        private DispatcherTimer timer;

        public CircularProgress()
        {
            InitializeComponent();
            this.Loaded += CircularProgress_Loaded;
        }

        void CircularProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // Ticking starts on load only if the control is already visible; any earlier timer is
            // stopped first so it does not run alongside the new one.
            if (this.IsVisible)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
                DoTicking();
            }

            // Visibility changes are handled only after the first Loaded, and from then on they
            // start or stop the countdown.
            this.IsVisibleChanged += CircularProgress_IsVisibleChanged;
        }

    
        void CircularProgress_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A hidden-to-visible change restarts the count from the clock through DoTicking; any
            // other change stops a running timer and drops it.
            if ((bool)e.OldValue == false && (bool)e.NewValue == true)
            {
                // Visible 을 TRUE로 
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
                            
                DoTicking();
            }
            else
            {
                // Visible 을 FALSE로
                if (timer != null && timer.IsEnabled)
                {
                    timer.Stop();
                    timer = null;
                }              
            }
        }

  

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        // 퍼센트 값 int 형으로 저장
        public int ProgressPercent { get; set; }

        public static DependencyProperty minuteProperty = DependencyProperty.Register("Minute", typeof(string), typeof(CircularProgress) 
                                                            , new UIPropertyMetadata("1"));

        [System.ComponentModel.Category("Minute")]
        [System.ComponentModel.Description("주문 준비 시간")]
        public string Minute {
            get {
                return (string)GetValue(minuteProperty);
            }
            // Raises PropertyChanged as well as writing the value, unlike the other setters here;
            // a binding that sets Minute calls SetValue directly and skips this setter.
            set {
                SetValue(minuteProperty, value);
                OnPropertyChanged("Minute");
            }
        }

        public static DependencyProperty OrdTpcdProperty = DependencyProperty.Register("OrdTpcd", typeof(int), typeof(CircularProgress)
                                                            , new UIPropertyMetadata(0));
        [System.ComponentModel.Category("OrdTpcd")]
        [System.ComponentModel.Description("주문 상태")]
        public int OrdTpcd {
            get {
                return (int)GetValue(OrdTpcdProperty);
            }
            set {
                SetValue(OrdTpcdProperty, value);
            }
        }

        public static readonly DependencyProperty cookStartTimeProperty = DependencyProperty.Register("CookStartTime", typeof(string), typeof(CircularProgress)
                                                            , new UIPropertyMetadata(""));
        [System.ComponentModel.Category("CookStartTime")]
        [System.ComponentModel.Description("주문 시작 시간")]
        public string CookStartTime {
            get {
                return (string)GetValue(cookStartTimeProperty);
            }
            set {
                SetValue(cookStartTimeProperty, value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty shopIdProperty = DependencyProperty.Register("ShopId", typeof(string), typeof(CircularProgress)
                                                            , new UIPropertyMetadata(string.Empty));

        [System.ComponentModel.Category("ShopId")]
        [System.ComponentModel.Description("상점 아이디")]
        public string ShopId {
            get {
                return (string)GetValue(shopIdProperty);
            }
            set {
                SetValue(shopIdProperty, value);
            }
        }

        /// <summary>
        /// Requires CookStartTime in yyyy-MM-dd HH:mm:ss form and Minute as an integer string, or
        /// ParseExact or int.Parse throws. Example: Minute "30" with a start 125 seconds ago gives
        /// duringTime 125 and a label of 30 - 125/60 = 28분.
        /// </summary>
        public void DoTicking()
        {
            CultureInfo provider = new CultureInfo("ko-KR");
            DateTime parseDateTime = DateTime.ParseExact(CookStartTime, "yyyy-MM-dd HH:mm:ss", provider);
            duringTime = (int)(DateTime.Now - parseDateTime).TotalSeconds;
            
            // Elapsed minutes come from integer division, so the order counts as finished once
            // Minute minus whole elapsed minutes reaches zero; Tag is expected to hold the Button
            // shown in its place.
            if(int.Parse(Minute) - (duringTime / 60) <= 0 || this.OrdTpcd > 2)
            {
                this.Visibility = Visibility.Collapsed;
                (this.Tag as Button).Visibility = Visibility.Visible;
            }

            UpdateProgressArc();
            LeftTime.Text = string.Format("{0}분", int.Parse(Minute) - (duringTime / 60));

            // A new timer is created and started even when the control was just collapsed above.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // This end check runs before the increment, so the tick that stops the timer still
            // advances the count and redraws once more.
            if (duringTime >= int.Parse(Minute) * 60 || this.OrdTpcd > 2)
            {
                timer.Stop();                             

                this.Visibility = Visibility.Collapsed;
                (this.Tag as Button).Visibility = Visibility.Visible;
            }

            duringTime++;
            UpdateProgressArc();

            // True only when the remaining seconds are a whole number of minutes, so the label
            // changes once per minute; with Minute 30 it updates at duringTime 60, 120 and so on.
            if (((int.Parse(Minute) * 60) - duringTime) % 60 == 0)
            {
                LeftTime.Text = string.Format("{0}분", int.Parse(Minute) - (duringTime / 60));
            }

            // With Minute 30 this first holds at duringTime 1200, since 30 - 20 = 10, and the
            // brush is then set again on every later tick.
            if(int.Parse(Minute) - (duringTime / 60) <= 10)
            {
                this.Percent.Stroke = (SolidColorBrush)new BrushConverter().ConvertFromString("#EA4335");
            }
        }


        /// <summary>
        /// Maps the elapsed fraction to an end point on a circle of radius 38.75 centred at (47.5,
        /// 47.5). Subtracting 90 degrees puts zero at the top, which matches the figure's
        /// StartPoint of 47.5, 8.75. Example: 125 of 1800 seconds gives 0.069, an angle of -65
        /// degrees, and a point near (63.9, 12.4).
        /// </summary>
        private void UpdateProgressArc()
        {
            double percent = (double)duringTime / (int.Parse(Minute) * 60);

            double angle = (360 * percent - 90) * (Math.PI / 180);
            double x = 47.5 + 38.75 * Math.Cos(angle);
            double y = 47.5 + 38.75 * Math.Sin(angle);
            ProgressArcSegment.Point = new Point(x, y);
            // IsLargeArc must switch on from the halfway point, or ArcSegment would draw the
            // shorter arc to the same end point.
            ProgressArcSegment.IsLargeArc = percent >= 0.5;
        }
    }
}
