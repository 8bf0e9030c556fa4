using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace milaZa.page
{
    /// <summary>
    /// AlarmSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AlarmSetting : Page
    {
        // NotiSound.SetVolume 이 읽는 키
        private const string AlarmKey = @"HKEY_CURRENT_USER\milaZa\AlarmSetting";

        public AlarmSetting()
        {
            InitializeComponent();

            // 설정이 없으면 NotiSound 와 같이 알림 사용, 최대 음량
            IsUseAlarmCheck.IsChecked = Convert.ToBoolean(Registry.GetValue(AlarmKey, "IsUseAlarm", null) ?? true);
            VolumeSlider.Value = Convert.ToInt32(Registry.GetValue(AlarmKey, "volume", null) ?? 100);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            Registry.SetValue(AlarmKey, "IsUseAlarm", IsUseAlarmCheck.IsChecked == true);
            Registry.SetValue(AlarmKey, "volume", (int)VolumeSlider.Value);
            NotiSound.Instance().SetVolume();
        }

        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            NotiSound.Instance().VolumeTest();
        }
    }
}
