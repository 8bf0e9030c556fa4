/*
 * Edits printer entries and two output flags stored under the current user's registry. The
 * constructor deserializes the JSON printer list and reads the flags before the view is built; add
 * and remove change only the in-memory list, and nothing is written until save, which serializes
 * the whole list and stores both flags. Test, search and reset buttons hand their work to
 * PrintAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using milaZa.model;
using Newtonsoft.Json;

namespace milaZa.page
{
    /// <summary>
    /// PrintSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PrintSetting : Page
    {
        // PrintAction.SettingReload 가 읽는 키
        private const string PrintKey = @"milaZa\PrintSetting";
        private const string OutputKey = @"milaZa\OutputSetting";

        public ObservableCollection<PrintInfo> PrintInfoList { get; set; } = new ObservableCollection<PrintInfo>();

        public string[] SerialPorts { get; set; } = SerialPort.GetPortNames();
        /// <summary>
        /// Ports and printer names are captured once at construction, so a device connected later
        /// appears only when the page is created again.
        /// </summary>
        public List<string> UsbPrinters { get; set; } = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
        public int[] BaudRates { get; set; } = { 9600, 19200, 38400, 57600, 115200 };

        // 고객용 영수증, 주방용 주문서 출력 여부
        public bool CustIsUse { get; set; }
        public bool CookIsUse { get; set; }

        public PrintSetting()
        {
            var json = Registry.CurrentUser.OpenSubKey(PrintKey)?.GetValue("setting") as string;
            if (json != null)
            {
                // Replaces the empty default list only when a stored value exists.
                PrintInfoList = JsonConvert.DeserializeObject<ObservableCollection<PrintInfo>>(json);
            }
            RegistryKey outputKey = Registry.CurrentUser.OpenSubKey(OutputKey);
            // A missing key or value gives null, which Convert.ToBoolean turns into false; a saved
            // bool comes back as "True" or "False".
            CustIsUse = Convert.ToBoolean(outputKey?.GetValue("CustIsUse"));
            CookIsUse = Convert.ToBoolean(outputKey?.GetValue("CookIsUse"));

            // The properties raise no change notifications, so they are filled before
            // InitializeComponent builds the view.
            InitializeComponent();
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            // BaudRate 가 0 인 시리얼 프린터는 포장 주문서 출력에서 빠지므로 기본값 9600
            PrintInfoList.Add(new PrintInfo() { ConnectType = "1", BaudRate = 9600, ReciptDeliNum = 1, SlipDeliNum = 1 });
        }

        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintInfoList.Remove((sender as Button).DataContext as PrintInfo);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stores the full list in the same JSON shape the constructor deserializes, replacing
            // any earlier value.
            Registry.CurrentUser.CreateSubKey(PrintKey).SetValue("setting", JsonConvert.SerializeObject(PrintInfoList));
            RegistryKey outputKey = Registry.CurrentUser.CreateSubKey(OutputKey);
            outputKey.SetValue("CustIsUse", CustIsUse);
            outputKey.SetValue("CookIsUse", CookIsUse);
            MessageBox.Show("저장되었습니다");
        }

        private void TestPrintBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintAction.Instance().TestPrint_Click((sender as Button).DataContext as PrintInfo);
        }

        // 모든 시리얼 포트에 보드레이트별로 테스트 출력, 출력된 종이의 포트/보드레이트로 설정
        private void FindPrinterBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (string port in SerialPorts)
            {
                foreach (int baudRate in BaudRates)
                {
                    // Every port is tried at every listed rate, e.g. two ports give 2 × 5 = 10
                    // test prints.
                    PrintAction.Instance().TestPrintDirect(new PrintInfo() { ConnectType = "1", Port = port, BaudRate = baudRate });
                }
            }
        }

        private void InitOptionBtn_Click(object sender, RoutedEventArgs e)
        {
            PrintAction.Instance().InitOption();
            MessageBox.Show("출력 설정이 초기화되었습니다");
        }
    }
}
