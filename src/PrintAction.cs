/*
 * Prints order receipts to the printers set up for the current Windows user, reading both the
 * printer list and the per-item slip layouts from the registry. The click handlers call
 * SettingReload first, which fills PrintInfoList and leaves OutputReg open. They then walk the
 * printer entries, sending serial ones through the shared _serialPort field and ConnectType "3"
 * ones through a PrintDocument drawn with GDI+. On the serial path the layout JSON is loaded into
 * SetList, and the writer methods check each item's Active flag and font size before writing a
 * line straight to the port. Serial printing follows the order disconnect, connect, write,
 * disconnect; most failures are caught and shown in a message box or logged, and TestPrintDirect
 * swallows them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using milaZa.model;
using milaZa.page;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace milaZa {
    /// <summary>
    /// Instance() normally returns one shared object. Its fields carry state between calls, so the
    /// port, the registry key and the layout loaded by one print job are still there for the next.
    /// </summary>
    public class PrintAction {
        /// <summary>
        /// Used by every serial writer in this class except TestPrint_Click, which opens its own
        /// port. ConnectToSerialPort replaces it with a new object and SerialDisConnect closes it;
        /// the receipt writers assume it is open when they run.
        /// </summary>
        private SerialPort _serialPort;
        private PrintDocument _usbPort;

        /// <summary>
        /// Printer entries deserialized from the PrintSetting registry value on every SettingReload
        /// call. The print handlers iterate it and dispatch on ConnectType: "1" is serial, and "3"
        /// is a Windows print queue named by Port.
        /// </summary>
        public ObservableCollection<PrintInfo> PrintInfoList { get; set; }
        /// <summary>
        /// Overwritten with the entry being printed inside the print loops and by the test print
        /// handler.
        /// </summary>
        public PrintInfo printInfo { get; set; }
        public string PrinterName { get; set; }

        string IPadress;
        int PortNum;
        /// <summary>
        /// The OutputSetting subkey, opened writable by SettingReload or created by InitOption, and
        /// kept open after its parent key is closed. PerformPrintForSerial and PerformPrintForUsb
        /// read the layout JSON and the CustIsUse and CookIsUse flags from it, so SettingReload
        /// must have succeeded before they run.
        /// </summary>
        RegistryKey OutputReg;
        /// <summary>
        /// Backing field for Instance(); because it is public it can also be read or assigned
        /// directly.
        /// </summary>
        public static PrintAction singleTon;

        // 인쇄 요청 객체 생성
        private readonly PrintForm form = new PrintForm();
        /// <summary>
        /// form turns order fields into text lines or writes them to the port itself. command
        /// supplies the control strings named AlignCenter, InitializePrinter, ConvertFontSize and
        /// Cut, which are written around that text.
        /// </summary>
        private readonly PrintCommand command = new PrintCommand();

        // 초기화 위해 등록
        public List<OutputItem> InitSetList { get; set; } = new List<OutputItem>() {
            // key값들은 지우기 X
            new OutputItem() { Active = true, Fontsize = 0, Key = "Title", Name = "타이틀" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "Channel", Name = "주문번호" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "PayType", Name = "결제방식" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "OrdDateTime", Name = "주문일시" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "Tel", Name = "연락처" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "CusMemo", Name = "고객 요청" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "RiderMemo", Name = "배달 요청" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "AddrJibun", Name = "배달주소(지번)" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "AddrRoad", Name = "배달주소(도로명)" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "Menu", Name = "메뉴" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "AdditionalFee", Name = "쿠폰할인, 배달비" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "TotalCost", Name = "합계 금액" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "Shop", Name = "주문매장" },
            new OutputItem() { Active = true, Fontsize = 0, Key = "ShopTel", Name = "상점 연락처" }
        };

        // 인쇄 항목 설정 리스트
        List<OutputItem> SetList = new List<OutputItem>();

        public PrintAction() {
        }

        /// <summary>
        /// Creates the shared instance lazily on the first call and returns that same object on
        /// every later call. The public constructor still allows separate instances, each with its
        /// own port and settings state.
        /// </summary>
        public static PrintAction Instance() {
            if (singleTon == null) {
                singleTon = new PrintAction();
                return singleTon;
            } else {
                return singleTon;
            }
        }

        /*
         * 프린터 옵션을 가져오는 메서드
         * 
         */
        private bool SettingReload() {
            // Shows a message box and returns false when any of these is missing: the milaZa key,
            // its PrintSetting subkey, the setting value, or a non-empty printer list. Callers
            // then stop before printing. On success PrintInfoList is filled, OutputReg is open,
            // and the five layout values are sure to exist.
            var ddReg = Registry.CurrentUser.OpenSubKey("milaZa", true);
            if (ddReg == null) {
                MessageBox.Show("프린터 설정이 필요합니다");
                return false;
            }
            var ddpRegPrintSetting = ddReg.OpenSubKey("PrintSetting");
            if (ddpRegPrintSetting == null) {
                MessageBox.Show("프린터 설정이 필요합니다");
                return false;
            }

            object printSettingJson = ddpRegPrintSetting.GetValue("setting");
            // The setting value is already in memory, so this subkey can be closed before the JSON
            // is parsed.
            ddpRegPrintSetting.Close();
            if (printSettingJson == null) {
                MessageBox.Show("프린터 설정이 필요합니다");
                return false;
            }

            // The value is expected to be a JSON array of PrintInfo objects. An empty array "[]"
            // gives Count 0 and is handled the same way as having no settings.
            PrintInfoList = JsonConvert.DeserializeObject<ObservableCollection<PrintInfo>>((string)printSettingJson);
            if (PrintInfoList.Count < 1) {
                MessageBox.Show("프린터 설정이 필요합니다");
                return false;
            }

            // Opened writable because default layouts may be written below. When the subkey is
            // absent it is created, and OrdDeliRecipt, OrdWrapRecipt, CustRecipt, CookRecipt and
            // OriginRecipt are all seeded with the same InitSetList JSON.
            OutputReg = ddReg.OpenSubKey("OutputSetting", true); // 레지스트리 키 열기
            if (OutputReg == null) {
                OutputReg = ddReg.CreateSubKey("OutputSetting"); // 출력 설정 레지스트리 키 생성
                // InitSetList holds fourteen items, all Active with Fontsize 0. Its Key values
                // include every key this class looks up with Find, so the serialized defaults
                // carry all of them.
                string json = JsonConvert.SerializeObject(InitSetList); // 기본값 json화

                // 레지스트리에 기본값 설정
                OutputReg.SetValue("OrdDeliRecipt", json);
                OutputReg.SetValue("OrdWrapRecipt", json);
                OutputReg.SetValue("CustRecipt", json);
                OutputReg.SetValue("CookRecipt", json);
                OutputReg.SetValue("OriginRecipt", json);
            }
            // updateKey works as a one-time marker. When it is absent, the five layouts are
            // overwritten with defaults even if they already existed, and then the marker is
            // written. SetValue stores the bool as the string "True", so later calls find the
            // value and leave the layouts alone.
            var updateKey = OutputReg.GetValue("updateKey");
            if (updateKey == null) {
                // updateKey 값이 없으면 추가
                string json = JsonConvert.SerializeObject(InitSetList);
                OutputReg.SetValue("OrdDeliRecipt", json);
                OutputReg.SetValue("OrdWrapRecipt", json);
                OutputReg.SetValue("CustRecipt", json);
                OutputReg.SetValue("CookRecipt", json);
                OutputReg.SetValue("OriginRecipt", json);
                OutputReg.SetValue("updateKey", true); // updateKey 설정
            }
            // OutputReg is a separate handle, so it stays usable after the parent key is closed
            // here.
            ddReg.Close();

            return true;
        }

        /*
         * 프린터 옵션을 강제로 갱신 및 초기화 시키는 메서드
         * 
         */
        public void InitOption() {
            // Forces the five layout values back to the InitSetList defaults. If the milaZa root
            // key does not exist it returns without doing anything. CreateSubKey opens
            // OutputSetting when it already exists, and updateKey is left as it is.
            using (var ddReg = Registry.CurrentUser.OpenSubKey("milaZa", true)) {
                if (ddReg == null) { return; }

                OutputReg = ddReg.CreateSubKey("OutputSetting"); // 출력 설정 레지스트리 키 생성
                string json = JsonConvert.SerializeObject(InitSetList); // 기본값 json화

                // 레지스트리에 기본값 설정
                OutputReg.SetValue("OrdDeliRecipt", json);
                OutputReg.SetValue("OrdWrapRecipt", json);
                OutputReg.SetValue("CustRecipt", json);
                OutputReg.SetValue("CookRecipt", json);
                OutputReg.SetValue("OriginRecipt", json);
            }
        }

        private void ConnectToSerialPort(PrintInfo printInfo) {
            // A new SerialPort replaces whatever _serialPort held. Callers therefore run
            // SerialDisConnect before this, so the previous port is closed while it is still
            // reachable.
            _serialPort = new SerialPort();
            string port = printInfo.Port.ToString();
            int rate = printInfo.BaudRate;

            if (!_serialPort.IsOpen) {
                try {
                    // The port runs at 8 data bits, one stop bit, no parity and no handshake, at
                    // BaudRate from the entry. WriteLine appends Environment.NewLine to every
                    // line, and a write blocked for more than 5000 ms throws TimeoutException.
                    _serialPort.PortName = port;
                    _serialPort.BaudRate = rate;
                    _serialPort.DataBits = 8;
                    _serialPort.StopBits = StopBits.One;
                    _serialPort.Parity = Parity.None;
                    // Text passed to WriteLine is turned into bytes with Encoding.Default, so the
                    // Korean strings reach the printer in that encoding.
                    _serialPort.Encoding = Encoding.Default;
                    _serialPort.Handshake = Handshake.None;
                    _serialPort.DtrEnable = true;
                    _serialPort.NewLine = Environment.NewLine;
                    _serialPort.WriteTimeout = 5000;

                    _serialPort.Open();
                    LogUtil.Instance().Log("Serial Connection Success");
                } catch (UnauthorizedAccessException ex) {
                    // Connection failures are reported here and not rethrown. _serialPort stays
                    // assigned but closed, so in the print handlers the first write that follows
                    // throws InvalidOperationException, which lands in the handler's own catch.
                    string errorMessage = port + " 포트를 이미 사용 중입니다. \n(" + ex.Message + ")";
                    LogUtil.Instance().Log("Serial Connection Fail: " + errorMessage);
                    MessageBox.Show(errorMessage, "연결 오류", MessageBoxButton.OK, MessageBoxImage.Error);
                } catch (Exception ex) {
                    LogUtil.Instance().Log("Serial Connection Fail: " + ex.Message);
                    MessageBox.Show("시리얼 포트 연결 중 오류가 발생했습니다: " + ex.Message, "연결 오류", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } else {
                LogUtil.Instance().Log("Serial Connection Fail");
                MessageBox.Show("시리얼 포트가 이미 열려 있습니다.", "연결 오류", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /*
         * 포트 연결을 종료하는 메서드
         * 
         */
        public void SerialDisConnect() {
            // Can be called repeatedly, and before any connection exists: a null or already closed
            // port only produces a log line.
            if (_serialPort == null) {
                LogUtil.Instance().Log("Serial Not Open");
                return;
            }
            if (_serialPort.IsOpen) {
                _serialPort.Close();
                LogUtil.Instance().Log("Serial DisConnection Success");
            } else {
                LogUtil.Instance().Log("Serial Not Open");
            }
        }

        /// <summary>
        /// Prints a full order to the configured printers in turn. After SettingReload succeeds,
        /// serial entries with a port get a fresh connection around PerformPrintForSerial.
        /// ConnectType "3" entries print only when IsPrinterOnline finds the queue, and other
        /// connect types are skipped without a message.
        /// </summary>
        public void ReceiptPrintBtn_Click(OrdDetailData data) {
            if (!SettingReload()) {
                return;
            }
            foreach (var info in PrintInfoList) {
                // Each printer entry has its own try block, so an error on one shows a message and
                // the loop goes on with the next entry.
                try {
                    if (info.ConnectType == "1" && !string.IsNullOrEmpty(info.Port)) {
                        printInfo = info;
                        // Disconnecting first closes any port left open by an earlier job before
                        // ConnectToSerialPort replaces the object. Disconnecting afterwards
                        // releases the COM port before the next entry is handled.
                        SerialDisConnect();
                        ConnectToSerialPort(info);
                        PerformPrintForSerial(data, info);
                        SerialDisConnect();
                    } else if (info.ConnectType == "3") {
                        if (IsPrinterOnline(info.Port)) {
                            printInfo = info;
                            PerformPrintForUsb(data, info);
                        } else {
                            MessageBox.Show($"USB 프린터 {info.Port}가 연결되어 있지 않습니다.", "오류", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                } catch (UnauthorizedAccessException ex) {
                    MessageBox.Show($"{info.Port} 포트에 접근할 수 없습니다. 포트가 이미 사용 중일 수 있습니다.\n{ex.Message}", "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                } catch (Exception ex) {
                    // Closing the port here stops a half-finished serial job from leaving the COM
                    // port open for the next entry.
                    SerialDisConnect();
                    MessageBox.Show("프린터 출력 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes one order to _serialPort as several slips; the port must already be open and
        /// OutputReg loaded by SettingReload, and SetList is loaded here. The layout comes from
        /// OrdWrapRecipt when deliveryType is 2 and from OrdDeliRecipt otherwise. The title follows
        /// the same field, and any value other than 1 or 2 prints an error text as the title.
        /// </summary>
        private void PerformPrintForSerial(OrdDetailData data, PrintInfo printInfo)
        {
            // 주문서 출력 형식
            // Key값으로 대체    
            SetList = JsonConvert.DeserializeObject<List<OutputItem>>(OutputReg.GetValue(data.deliveryType == 2 ? "OrdWrapRecipt" : "OrdDeliRecipt") as string); // 출력 설정 목록 불러오기
            string title = string.Empty;    // 영수증 상단 제목 담을 변수

            // 주문 유형에 따른 제목 설정
            if (data.deliveryType == 1) {
                title = "[띵동 - 배달]";
            } else if (data.deliveryType == 2) {
                title = "[띵동 - 포장]";
            } else {
                title = "오류 : 주문유형(배달/포장)을 불러오는데 실패했습니다.";
            }
            // 고객용 영수증 출력, 영수증출력 등록 범위만큼 출력
            for (int i = 0; i < printInfo.ReciptDeliNum; i++) {
                // Convert.ToBoolean returns false when the value is missing (null) and parses
                // stored text such as "True". Text that is not a boolean throws FormatException,
                // which the caller's catch handles.
                if (Convert.ToBoolean(OutputReg.GetValue("CustIsUse"))) // 고객용 영수증 출력 여부
                {
                    PrintInitTitle2(title, 3); // 고객용 타이틀
                    // Expects productList to hold at least one element, and prints only the first
                    // element's product array. The coupon discount is negated so it prints as a
                    // deduction (2000 becomes -2000). The delivery fee is base plus additional
                    // cost (3000 + 500 = 3500).
                    CustomerPrintForm2(
                        data.paymentType, // 결제방식
                        data.deliveryType, // 주문유형(배달/포장)
                        data.jibunAddress, // 배달주소(지번)
                        data.roadAddress, // 배달주소(도로명)
                        data.addressDetail, // 배달주소(상세주소)
                        data.customerTel, // 고객 전화번호
                        data.shopMemo, // 고객 요청
                        data.riderMemo, // 배달 요청
                        data.productList[0].product, // 상품 목록
                        (data.couponDiscountCost * -1), // 쿠폰 할인
                        (data.deliveryCost + data.deliveryAdditionalCost), // 배달비 + 추가 배달비
                        data.totalCost, // 전체 가격
                        data.createDateTime, // 주문 생성 날짜/시간
                        data.shopName,
                        data.shopTel,
                        data.id,
                        data.countryOfOrigin // 원산지
                    );
                    _serialPort.WriteLine(command.Cut);
                }
                // The shop copy uses the same title call and the same CustomerPrintForm2 body as
                // the customer copy.
                PrintInitTitle2(title, 1); // 매장용 타이틀
                CustomerPrintForm2(
                    data.paymentType, data.deliveryType, data.jibunAddress, data.roadAddress,
                    data.addressDetail, data.customerTel, data.shopMemo, data.riderMemo,
                    data.productList[0].product, (data.couponDiscountCost * -1),
                    (data.deliveryCost + data.deliveryAdditionalCost), data.totalCost,
                    data.createDateTime, data.shopName, data.shopTel, data.id, data.countryOfOrigin);
                _serialPort.WriteLine(command.Cut);
            }
            // 조리실용 영수증 출력
            if (Convert.ToBoolean(OutputReg.GetValue("CookIsUse"))) {
                // 조리실 출력 등록 범위 만큼 출력
                for (int i = 0; i < printInfo.SlipDeliNum; i++) {
                    // Kitchen slips are printed SlipDeliNum times, and only when CookIsUse is
                    // true. They use PrintInitTitle, which writes a fixed heading picked by
                    // printType 2 and not the order-type title built above.
                    PrintInitTitle(title, 2); // 조리실 타이틀
                    KitchenPrintForm2(
                        data.shopMemo, data.productList[0].product, (data.couponDiscountCost * -1),
                        (data.deliveryCost + data.deliveryAdditionalCost), data.totalCost, data.createDateTime,
                        data.shopName, data.shopTel, data.id, data.countryOfOrigin);
                    _serialPort.WriteLine(command.Cut);
                }
            }
        }

        /// <summary>
        /// Prints one order to the Windows print queue named by printInfo.Port, drawing a fixed
        /// GulimChe 9pt layout from form's USB helpers. The drawing code never reads SetList, so
        /// the Active and Fontsize settings do not shape this output. Errors are caught and shown
        /// here, so the caller's catch does not see them.
        /// </summary>
        private void PerformPrintForUsb(OrdDetailData data, PrintInfo printInfo) {
            try {
                // 주문서 출력 형식
                // Key값으로 대체    
                SetList = JsonConvert.DeserializeObject<List<OutputItem>>(OutputReg.GetValue("OrdDeliRecipt") as string); // 출력 설정 목록 불러오기
                string title = string.Empty;    // 영수증 상단 제목 담을 변수

                // 주문 유형에 따른 제목 설정
                if (data.deliveryType == 1) {
                    title = "[띵동 - 배달]";
                } else if (data.deliveryType == 2) {
                    title = "[띵동 - 포장]";
                } else {
                    title = "오류 : 주문유형(배달/포장)을 불러오는데 실패했습니다.";
                }
                // Checked here as well because WrapPrintBtn_Click calls this method without
                // checking first. The InvalidOperationException is caught by the first catch
                // below.
                if (!IsPrinterOnline(printInfo.Port)) {
                    throw new InvalidOperationException("프린터가 온라인 상태가 아닙니다.");
                }
                // Print() raises PrintPage before it returns, so the lambda uses data and title
                // from this call. HasMorePages is never set, so exactly one page is produced.
                using (var printDocument = new PrintDocument()) {
                    printDocument.PrinterSettings.PrinterName = printInfo.Port;
                    printDocument.PrintPage += (sender, e) => {
                        using (Font font = new Font("GulimChe", 9)) {
                            StringBuilder result = new StringBuilder();

                            float pageWidth = e.PageBounds.Width;
                            SizeF titleSize = e.Graphics.MeasureString(title, font);
                            // Centres the title: with a page 300 units wide and a title 120 wide,
                            // titleX is (300 - 120) / 2 = 90.
                            float titleX = (pageWidth - titleSize.Width) / 2;

                            e.Graphics.DrawString(title, font, Brushes.Black, titleX, 0);

                            // The body starts with a 40-dash separator. All body lines are joined
                            // and drawn as one string, starting 10 units below the measured title
                            // height.
                            result.AppendLine(new string('-', 40));   // 구분선
                            result.AppendLine(form.OrderNumForm(data.id));   // 주문번호
                            result.AppendLine(form.PaymentForm(data.paymentType));   // 결제수단
                            result.AppendLine(form.OrderTsForm(data.createDateTime)); // 주문일시
                            result.AppendLine(form.TelForm(data.customerTel)); // 고객 연락처
                            result.AppendLine(form.ShopMemoForm(data.shopMemo)); // 매장 요청
                            result.AppendLine(form.RiderMemoForm(data.riderMemo)); // 라이더 요청
                            result.AppendLine(form.USBAddressForm(data.jibunAddress, data.roadAddress, data.addressDetail));     // 배달 주소
                            // 3 and false are passed to USBMenuPrintForm. The same coupon negation
                            // and fee sum as on the serial path apply.
                            result.AppendLine(form.USBMenuPrintForm(3, data.shopName, data.shopTel, data.productList[0].product, (data.couponDiscountCost * -1),
                              (data.deliveryCost + data.deliveryAdditionalCost), data.totalCost, data.countryOfOrigin, false));
                            // 우리가 데이터를 보낼 메뉴 조각

                            e.Graphics.DrawString(result.ToString(), font, Brushes.Black, 0f, titleSize.Height + 10);
                        }
                    };
                    printDocument.Print();
                }
            } catch (InvalidOperationException ex) {
                MessageBox.Show("USB 프린터가 온라인 상태가 아닙니다: " + ex.Message, "프린터 오류", MessageBoxButton.OK, MessageBoxImage.Warning);
            } catch (Exception ex) {
                MessageBox.Show("USB 프린터 출력 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prints like ReceiptPrintBtn_Click, but first skips entries that lack the data their
        /// connect type needs, before any connection is made. USB entries go straight to
        /// PerformPrintForUsb, which checks the queue itself.
        /// </summary>
        public void WrapPrintBtn_Click(OrdDetailData data) {
            if (!SettingReload()) {
                return;
            }
            foreach (var info in PrintInfoList) {
                // && binds tighter than ||, so an entry is skipped when it is serial ("1") with an
                // empty port or BaudRate 0, or any other type with an empty port. For example, a
                // serial entry on COM3 with baud 0 is skipped, and so is a type "3" entry with an
                // empty name.
                if (info.ConnectType == "1" && (string.IsNullOrEmpty(info.Port) || info.BaudRate == 0) || info.ConnectType != "1" && string.IsNullOrEmpty(info.Port)) {
                    continue; // Skip invalid entries
                }
                printInfo = info; // Assign to instance variable if needed for further actions
                try {
                    if (info.ConnectType == "1") { // Serial Port
                        SerialDisConnect();
                        ConnectToSerialPort(info);
                        PerformPrintForSerial(data, info); // Custom method for handling serial port printing
                        SerialDisConnect();
                    } else if (info.ConnectType == "3") { // USB Port
                        PerformPrintForUsb(data, info); // Custom method for handling USB port printing
                    }
                } catch (Exception ex) {
                    // Closes the serial port so that a failure partway through a slip does not
                    // leave it open for the next entry.
                    SerialDisConnect();
                    MessageBox.Show("프린터 출력 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes a centred heading whose label depends on printType: 1 shop, 2 kitchen, 3
        /// customer, 4 picker, 5 test print. Any other value leaves the label empty.
        /// InitializePrinter is sent afterwards so the centring does not carry into the body.
        /// </summary>
        private void PrintInitTitle(string title, int printType)    // 주문서 상단에 설정
        {
            string typeTitle = ""; // 프린터 타입에 따라 제목에 들어갈 텍스트 변수
            switch (printType) {
                case 1:
                    typeTitle = "매장용";  
                    break;
                case 2:
                    typeTitle = "주방";
                    break;
                case 3:
                    typeTitle = "고객용";
                    break;
                case 4:
                    typeTitle = "피커용";
                    break;
                case 5:
                    typeTitle = "테스트출력";
                    break;
            }
            _serialPort.WriteLine(command.AlignCenter);
            _serialPort.WriteLine("[띵동 - " + typeTitle + "]");
            _serialPort.WriteLine(command.InitializePrinter);
        }

        /// <summary>
        /// Writes the title only when the stored Title item is Active, prefixed by the string
        /// ConvertFontSize returns for its Fontsize. SetList must already hold a layout with a
        /// Title entry, because Find returns null when the key is absent.
        /// </summary>
        private void PrintInitTitle2(string title, int printType)    // 주문서 상단에 설정
        {
            OutputItem titleSet = SetList.Find(x => x.Key == "Title"); // 출력할 제목을 가저옴

            if (titleSet.Active == true) // 제목 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.AlignCenter);  // 타이틀 가운데
                _serialPort.WriteLine(command.ConvertFontSize(titleSet.Fontsize) + title); // 타이틀 

                _serialPort.WriteLine(command.InitializePrinter); // 기본 포맷으로 전환
            }
        }

        /// <summary>
        /// Builds the shop slip as one string instead of writing to a port. Order: number, payment,
        /// time, phone, shop memo; then rider memo and address unless deliveryType is 2; then the
        /// menu with type 1. Every field is included whatever the stored layout says.
        /// </summary>
        private string ShopPrintForm(int paymentType, int deliveryType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo, string riderMemo, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName, string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));	// 주문번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제수단
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 매장 요청

            if (deliveryType != 2)		// 포장은 제외
            {
                result.AppendLine(form.RiderMemoForm(riderMemo));		// 라이더 요청
                result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            }
            result.AppendLine(form.MenuPrintForm(1, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, false));		// 메뉴
            // AppendLine("\n\n") adds two line feeds plus a line break, which leaves blank lines
            // after the menu.
            result.AppendLine("\n\n");

            return result.ToString();
        }

        /// <summary>
        /// String version of the kitchen slip: number, time and memo, then the menu built with type
        /// 2. It has no payment, phone or address lines.
        /// </summary>
        private string KitchenPrintForm(string shopMemo, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName, string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));	// 주문번호
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 매장 요청 

            result.AppendLine(form.MenuPrintForm(2, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, false));
            result.AppendLine("\n\n");

            return result.ToString();
        }

        /// <summary>
        /// Writes the kitchen slip straight to _serialPort: one line for each Active layout item,
        /// prefixed with that item's font size. The Channel, OrdDateTime and CusMemo entries
        /// control the number, time and memo lines; the CusMemo entry governs the shopMemo text.
        /// MenuPrintForm3 then writes the menu itself, using the same layout, port and command
        /// objects.
        /// </summary>
        private void KitchenPrintForm2(string shopMemo, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName, string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();
            // Key값을 이용해 출력 항목을 읽음(주방용)
            OutputItem numItem = SetList.Find(x => x.Key == "Channel"); 		// 주문번호 항목
            OutputItem tsItem = SetList.Find(x => x.Key == "OrdDateTime");		// 주문일시 항목
            OutputItem memoItem = SetList.Find(x => x.Key == "CusMemo");		// 고객 요청 항목
            
            // 출력 항목 활성화 여부 확인후 출력
            if (numItem.Active == true)		// 주문번호 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(numItem.Fontsize) + form.OrderNumForm(orderNo));	}
            if (tsItem.Active == true)		// 주문일시 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(tsItem.Fontsize) + form.OrderTsForm(orderTs));		}
            if (memoItem.Active == true)            // 매장 요청 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(memoItem.Fontsize) + form.ShopMemoForm(shopMemo));		}

            // 메뉴 부분 출력
            form.MenuPrintForm3(printType: 3, shopName, shopTel, menuList, couponCost, deliCost, totalCost,
                cooInfo, SetList, _serialPort, command, false);
            // Trailing line feeds after the menu, before the caller sends command.Cut.
            _serialPort.WriteLine("\n\n");
        }

        /// <summary>
        /// String version of the customer slip: the same lines as ShopPrintForm, but the menu is
        /// built with type 3.
        /// </summary>
        private string CustomerPrintForm(int paymentType, int deliveryType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo, string riderMemo, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName, string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));	// 주문번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제방식
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 매장 요청

            if (deliveryType != 2)		// 포장은 제외
            {
                result.AppendLine(form.RiderMemoForm(riderMemo));		// 라이더 요청
                result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            }
            result.AppendLine(form.MenuPrintForm(3, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, false));		// 메뉴
            result.AppendLine("\n\n");
            return result.ToString();
        }

        /// <summary>
        /// Serial slip body used for both the customer and shop copies. Each line is written only
        /// if its layout item is Active, prefixed by ConvertFontSize for that item, in a fixed
        /// order: number, payment, time, phone, memo. Find returns null for a missing key, so the
        /// stored layout must contain every key looked up here, as InitSetList does.
        /// </summary>
        private void CustomerPrintForm2(int paymentType, int deliveryType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo, string riderMemo, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName, string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();


            OutputItem numItem = SetList.Find(x => x.Key == "Channel");     // 주문번호 항목
            OutputItem payItem = SetList.Find(x => x.Key == "PayType");     // 결제방식 항목
            OutputItem tsItem = SetList.Find(x => x.Key == "OrdDateTime");  // 주문일시 항목
            OutputItem telItem = SetList.Find(x => x.Key == "Tel");         // 연락처 항목
            OutputItem memoItem = SetList.Find(x => x.Key == "CusMemo");    // 고객 요청 항목

            if (numItem.Active == true)         // 주문번호 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(numItem.Fontsize) + form.OrderNumForm(orderNo)); 
            }

            if (payItem.Active == true)         // 결제방식 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(payItem.Fontsize) + form.PaymentForm(paymentType));
            }

            if (tsItem.Active == true)          // 주문일시 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(tsItem.Fontsize) + form.OrderTsForm(orderTs));
            }

            if (telItem.Active == true)         // 연락처 항목 출력 여부
            {
                _serialPort.WriteLine(command.ConvertFontSize(telItem.Fontsize) + form.TelForm(customerTel)); 
            }

            if (memoItem.Active == true)        // 매장 요청 항목 출력 여부 확인
            {
                _serialPort.WriteLine(command.ConvertFontSize(memoItem.Fontsize) + form.ShopMemoForm(shopMemo));
            }
            
            // deliveryType 2 skips the rider memo and the address. Any other value, including an
            // unexpected one, prints them.
            if (deliveryType != 2) // 포장은 제외
            {
                OutputItem riderItem = SetList.Find(x => x.Key == "RiderMemo");  // 라이더 요청 항목
                if (riderItem.Active == true)       // 라이더 요청 항목 출력 여부 확인
                {
                    _serialPort.WriteLine(command.ConvertFontSize(riderItem.Fontsize) + form.RiderMemoForm(riderMemo));
                }

                OutputItem jibunItem = SetList.Find(x => x.Key == "AddrJibun");  // 지번 주소 항목
                OutputItem roadItem = SetList.Find(x => x.Key == "AddrRoad");    // 도로명 주소 항목
                // AddressForm2 receives both address layout items along with the port and command,
                // and writes the address lines itself.
                form.AddressForm2(address, roadAddress, addressDetail, jibunItem, roadItem, _serialPort, command);  // 배달 주소
            }

            // MenuPrintForm2 writes the menu, fees and total to the port using SetList. printType
            // 3 is the same value the string-based customer form passes.
            form.MenuPrintForm2(printType: 3, shopName, shopTel, menuList, couponCost, deliCost, totalCost,
                cooInfo, SetList, _serialPort, command, false);
            _serialPort.WriteLine("\n\n");
        }

        /// <summary>
        /// Like CustomerPrintForm, but takes a list of MallProduct items, and MallMenuPrintForm
        /// produces the menu text.
        /// </summary>
        private string MallPrintForm(int paymentType, int deliveryType, string address, string roadAddress,
            string addressDetail, string customerTel, string shopMemo, string riderMemo, 
            List<MallProduct> menuList, int couponCost, int deliCost, int totalCost, string orderTs, string shopName,
            string shopTel, string orderNo, string cooInfo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));	// 주문번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제수단
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 매장 요청

            if (deliveryType != 2)		// 포장은 제외
            {
                result.AppendLine(form.RiderMemoForm(riderMemo));		// 라이더 요청
                result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            }
            result.AppendLine(form.MallMenuPrintForm(3, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, false));		// 메뉴
            result.AppendLine("\n\n");
            return result.ToString();
        }

        /// <summary>
        /// Bundle slip built as a string. The address is always included, there is no rider memo
        /// line, and BundleMenuPrintForm gets the market name and phone in place of a shop's.
        /// </summary>
        private string PickerPrintForm(int paymentType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo, List<PrintForm.BundleMenuParams> menuList, int couponCost, int deliCost, int totalCost, string orderTs, string marketName, string marketTel, string orderNo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));		// 마켓번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제방식
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 고객 요청 
            result.AppendLine(form.BundleMenuPrintForm(marketName, marketTel, menuList, couponCost, deliCost, totalCost));		// 메뉴
            result.AppendLine("\n\n");

            return result.ToString();
        }

        /// <summary>
        /// Same as PickerPrintForm, plus a rider memo line after the customer request.
        /// </summary>
        private string BundleCustomerPrintForm(int paymentType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo, string riderMemo,
            List<PrintForm.BundleMenuParams> menuList, int couponCost, int deliCost, int totalCost, string orderTs,
            string marketName, string marketTel, string orderNo) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));		// 마켓번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제방식
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 고객 요청 
            result.AppendLine(form.RiderMemoForm(riderMemo));	// 라이더 요청
            result.AppendLine(form.BundleMenuPrintForm(marketName, marketTel, menuList, couponCost, deliCost, totalCost));		// 메뉴
            result.AppendLine("\n\n");

            return result.ToString();
        }

        /// <summary>
        /// Bundle slip for a shop. It always prints the address, and builds the menu with type 1
        /// and a fixed origin text defined here instead of a cooInfo parameter.
        /// </summary>
        private string BundleShopPrintForm(int paymentType, string address, string roadAddress, string addressDetail, string customerTel, string shopMemo,
            ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string orderTs,
            string shopName, string shopTel, string orderNo) {
            string cooInfo = // 원산지
                "핫도그 반죽:쌀가루(미국산), 명량/체다치즈/반반모짜/모짜체다 핫도그: 돼지고기(소시지)";

            StringBuilder result = new StringBuilder();

            result.AppendLine(form.OrderNumForm(orderNo));		// 번들번호
            result.AppendLine(form.PaymentForm(paymentType));	// 결제방식
            result.AppendLine(form.OrderTsForm(orderTs));		// 주문일시
            result.AppendLine(form.TelForm(customerTel));		// 고객 연락처
            result.AppendLine(form.AddressForm(address, roadAddress, addressDetail));		// 배달 주소
            result.AppendLine(form.ShopMemoForm(shopMemo));		// 매장 요청

            result.AppendLine(form.MenuPrintForm(1, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, false));		// 메뉴
            result.AppendLine("\n\n");

            return result.ToString();
        }

        /// <summary>
        /// Describes the printer under test between two dashed lines. Serial entries ("1") show the
        /// port and baud rate; any other type shows Port as a printer name.
        /// </summary>
        private string TestPrintForm(PrintInfo printInfo) {
            StringBuilder result = new StringBuilder();
            result.AppendLine("------------------------------");
            if (printInfo.ConnectType == "1") {
                result.AppendLine("포트 이름: " + printInfo.Port);
                result.AppendLine($"보드레이트: {printInfo.BaudRate}");
            } else {
                result.AppendLine("USB 프린터 이름: " + printInfo.Port);
            }
            result.AppendLine("------------------------------");
            result.AppendLine("\n\n");

            return result.ToString();
        }


        /*
         * 프린터 설정 화면에서 테스트 출력 클릭 시 실행되는 메서드
         * 
         */
        public void TestPrint_Click(PrintInfo printInfo) {
            // Runs when the test button on the settings screen is clicked. It needs SettingReload
            // to succeed, even though it prints from the printInfo passed in, not from
            // PrintInfoList. The serial branch opens its own SerialPort inside a using block and
            // leaves _serialPort untouched, and the USB branch checks IsPrinterOnline first.
            // Connect types other than "1" and "3" do nothing.
            LogUtil.Instance().Log("TestPrint_Click 진입: " + printInfo.Port + ", ConnectType: " + printInfo.ConnectType);
            try {
                if (printInfo.ConnectType == "1") // Serial mode
                {
                    if (!SettingReload()) {
                        return;
                    }

                    try {
                        if (!string.IsNullOrEmpty(printInfo.Port)) {
                            this.printInfo = printInfo;

                            // Uses the same port settings as ConnectToSerialPort. The using block
                            // closes and disposes the port even when a write throws. An empty Port
                            // skips the test without a message.
                            using (SerialPort serialPort = new SerialPort {
                                PortName = printInfo.Port,
                                BaudRate = printInfo.BaudRate,
                                DataBits = 8,
                                StopBits = StopBits.One,
                                Parity = Parity.None,
                                Encoding = Encoding.Default,
                                Handshake = Handshake.None,
                                DtrEnable = true,
                                NewLine = Environment.NewLine,
                                WriteTimeout = 5000 // 5 seconds timeout
                            }) {
                                // Open the serial port
                                serialPort.Open();

                                // Send test print commands
                                serialPort.WriteLine(command.AlignCenter);
                                serialPort.WriteLine("[띵동 - 테스트출력]");
                                serialPort.WriteLine(command.InitializePrinter);
                                serialPort.WriteLine(TestPrintForm(printInfo));
                                serialPort.WriteLine(command.Cut);
                                serialPort.WriteLine(command.Cut);
                            }
                        }
                    } catch (TimeoutException ex) {
                        MessageBox.Show("시리얼 프린터 테스트 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                    } catch (UnauthorizedAccessException ex) {
                        MessageBox.Show(printInfo.Port + " 포트에 접근할 수 없습니다. 포트가 이미 사용 중일 수 있습니다.\n" + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                    } catch (Exception ex) {
                        MessageBox.Show("시리얼 프린터 테스트 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                } else if (printInfo.ConnectType == "3") // USB mode
                {
                    if (!SettingReload()) {
                        return;
                    }

                    try {
                        if (IsPrinterOnline(printInfo.Port)) {
                            this.printInfo = printInfo;

                            // Draws the TestPrintForm text at the top-left corner in Dotum 9pt, on
                            // a single page.
                            using (var printDocument = new PrintDocument()) {
                                printDocument.PrinterSettings.PrinterName = printInfo.Port;
                                printDocument.PrintPage += (sender, e) =>
                                {
                                    string stOut = TestPrintForm(printInfo);
                                    using (Font font = new Font("Dotum", 9)) {
                                        e.Graphics.DrawString(stOut, font, Brushes.Black, 0, 0);
                                    }
                                };
                                printDocument.Print(); // 테스트 출력 실행
                            }
                        } else {
                            MessageBox.Show($"USB 프린터 {printInfo.Port}가 연결되어 있지 않습니다.", "오류", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    } catch (Exception ex) {
                        MessageBox.Show("USB 프린터 테스트 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show("예상치 못한 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /*
        * 설치된 프린터 중 이름이 일치하고 사용 가능한지 확인하는 메서드
        * 
        */
        private bool IsPrinterOnline(string printerName) {
            // Returns true only when an installed printer's name matches printerName ignoring
            // case, and a PrinterSettings for that name reports IsValid and not IsPlotter. A name
            // that matches no installed printer returns false. For example, "Receipt" matches an
            // installed "RECEIPT".
            foreach (string installedPrinter in PrinterSettings.InstalledPrinters) {
                if (installedPrinter.Equals(printerName, StringComparison.OrdinalIgnoreCase)) {
                    var printer = new PrinterSettings { PrinterName = printerName };
                    return printer.IsValid && !printer.IsPlotter;
                }
            }
            return false;
        }

        /// <summary>
        /// Test print used when scanning printers. It does not call SettingReload, shows no
        /// messages of its own, and swallows every exception. Unlike TestPrint_Click it goes
        /// through the shared _serialPort and closes it when done; ConnectToSerialPort can still
        /// show its connection error box.
        /// </summary>
        public void TestPrintDirect(PrintInfo printInfo) { 
            try {
                if (printInfo.ConnectType == "1") {
                    try {
                        // 시리얼 포트 연결
                        ConnectToSerialPort(printInfo);

                        // ConnectToSerialPort reports failures without throwing, so a port that
                        // did not open is caught here and the test ends.
                        if (_serialPort == null || !_serialPort.IsOpen) {
                            return;
                        }

                        // 테스트 인쇄 명령
                        PrintInitTitle("프린터 스캔", 5);
                        _serialPort.WriteLine(TestPrintForm(printInfo));
                        _serialPort.WriteLine(command.Cut);

                        // Each catch below also closes the port, so _serialPort is not left open
                        // after a failed write.
                        SerialDisConnect();
                    } catch (TimeoutException) {
                        SerialDisConnect();
                    } catch (UnauthorizedAccessException) {
                        SerialDisConnect();
                    } catch (Exception) {
                        SerialDisConnect();
                    }


                }
                // This is a separate if, not an else-if; ConnectType holds a single value, so at
                // most one of the two branches runs.
                if (printInfo.ConnectType == "3") // USB
                {
                    if (!IsPrinterOnline(printInfo.Port)) {
                        return;
                    }

                    using (var printDocument = new PrintDocument()) {
                        printDocument.PrinterSettings.PrinterName = printInfo.Port;
                        printDocument.PrintPage += (sender, e) => {
                            string receiptText = TestPrintForm(printInfo);
                            using (Font font = new Font("Dotum", 9)) {
                                e.Graphics.DrawString(receiptText, font, Brushes.Black, 0, 0);
                            }
                        };
                        printDocument.Print();
                    }
                }
            } catch (Exception) {
            }
        }
    }
}
