/*
 * Builds the text blocks of a receipt: order number, payment, contact, memos, address and menu
 * sections. Address and menu sections are first built as (Key, Text) lines, where Key names an
 * OutputItem print setting and null marks a line printed unconditionally. The string methods join
 * the texts with line breaks and ignore Key. The methods ending in 2 or 3 send each line to a
 * SerialPort with its setting's font size and skip inactive items. The USB methods return the same
 * strings as their plain counterparts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using milaZa.model;

namespace milaZa {
    // 영수증 각 항목의 출력 내용
    public class PrintForm {
        // 묶음 주문의 상점별 메뉴
        public class BundleMenuParams {
            /// <summary>
            /// Null for single-shop menus, which then get no bracketed shop header.
            /// </summary>
            public string shopName { get; set; }
            public ProductItem[] menuList { get; set; }
        }

        /// <summary>
        /// PriceLine pads each price line to this width, counting ASCII characters as one column
        /// and all others as two.
        /// </summary>
        private const int LineWidth = 40;   // 한 줄 폭(한글은 두 칸)
        private static readonly string Divider = new string('-', LineWidth);

        public string OrderNumForm(string orderNo) {
            return "주문번호: " + orderNo;
        }

        /// <summary>
        /// Codes other than 1, 2, 6 and 7 print the label with an empty name.
        /// </summary>
        public string PaymentForm(int paymentType) {
            string payName = "";
            switch (paymentType) {
                case 1:
                    payName = "만나서 현금";
                    break;
                case 2:
                    payName = "만나서 카드";
                    break;
                case 6:
                    payName = "결제완료(카드)";
                    break;
                case 7:
                    payName = "결제완료(제로페이)";
                    break;
            }
            return "결제방식: " + payName;
        }

        public string OrderTsForm(string orderTs) {
            return "주문일시: " + orderTs;
        }

        public string TelForm(string customerTel) {
            return "연락처: " + customerTel;
        }

        public string ShopMemoForm(string shopMemo) {
            return "고객 요청: " + shopMemo;
        }

        public string RiderMemoForm(string riderMemo) {
            return "배달 요청: " + riderMemo;
        }

        public string AddressForm(string address, string roadAddress, string addressDetail) {
            // Gives two lines, jibun address then road address, each followed by addressDetail.
            return Text(AddressLines(address, roadAddress, addressDetail));
        }

        public string USBAddressForm(string address, string roadAddress, string addressDetail) {
            return AddressForm(address, roadAddress, addressDetail);
        }

        // 지번/도로명 주소를 각 출력 항목 설정에 따라 시리얼 프린터로 출력
        public void AddressForm2(string address, string roadAddress, string addressDetail, OutputItem jibunItem, OutputItem roadItem, SerialPort port, PrintCommand command) {
            // The two items must carry the keys AddrJibun and AddrRoad, because WriteLines looks
            // settings up by Key.
            WriteLines(AddressLines(address, roadAddress, addressDetail), new List<OutputItem> { jibunItem, roadItem }, port, command);
        }

        // printType 2(주방)는 가격 제외, withoutOrigin이면 원산지 생략
        public string MenuPrintForm(int printType, string shopName, string shopTel, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string cooInfo, bool withoutOrigin) {
            // The single list becomes one group with no shopName, so no shop header is printed.
            return Text(MenuLines(printType, false, shopName, shopTel, new[] { new BundleMenuParams { menuList = menuList } }, couponCost, deliCost, totalCost, cooInfo, withoutOrigin));
        }

        public string USBMenuPrintForm(int printType, string shopName, string shopTel, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string cooInfo, bool withoutOrigin) {
            return MenuPrintForm(printType, shopName, shopTel, menuList, couponCost, deliCost, totalCost, cooInfo, withoutOrigin);
        }

        public void MenuPrintForm2(int printType, string shopName, string shopTel, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string cooInfo, List<OutputItem> setList, SerialPort port, PrintCommand command, bool withoutOrigin) {
            WriteLines(MenuLines(printType, false, shopName, shopTel, new[] { new BundleMenuParams { menuList = menuList } }, couponCost, deliCost, totalCost, cooInfo, withoutOrigin), setList, port, command);
        }

        // 주방용: printType과 상관없이 가격 제외 (주방 영수증만 호출)
        public void MenuPrintForm3(int printType, string shopName, string shopTel, ProductItem[] menuList, int couponCost, int deliCost, int totalCost, string cooInfo, List<OutputItem> setList, SerialPort port, PrintCommand command, bool withoutOrigin) {
            // Passing isKitchen true drops prices even when printType is 1.
            WriteLines(MenuLines(printType, true, shopName, shopTel, new[] { new BundleMenuParams { menuList = menuList } }, couponCost, deliCost, totalCost, cooInfo, withoutOrigin), setList, port, command);
        }

        public string MallMenuPrintForm(int printType, string shopName, string shopTel, List<MallProduct> menuList, int couponCost, int deliCost, int totalCost, string cooInfo, bool withoutOrigin) {
            // Only name, count, price and options are copied; id stays unset.
            ProductItem[] products = menuList.Select(x => new ProductItem { name = x.name, count = x.count, price = x.price, options = x.options }).ToArray();
            return MenuPrintForm(printType, shopName, shopTel, products, couponCost, deliCost, totalCost, cooInfo, withoutOrigin);
        }

        // 묶음 주문: 상점별로 메뉴를 나눠 출력 (원산지 없음)
        public string BundleMenuPrintForm(string marketName, string marketTel, List<BundleMenuParams> menuList, int couponCost, int deliCost, int totalCost) {
            // Uses printType 1 so prices show, and withoutOrigin true so cooInfo is never read.
            return Text(MenuLines(1, false, marketName, marketTel, menuList, couponCost, deliCost, totalCost, null, true));
        }

        private List<(string Key, string Text)> AddressLines(string address, string roadAddress, string addressDetail) {
            return new List<(string Key, string Text)> {
                ("AddrJibun", "지번: " + address + " " + addressDetail),
                ("AddrRoad", "도로명: " + roadAddress + " " + addressDetail)
            };
        }

        // 메뉴 블록의 줄들 (출력 항목 Key, 내용): 상품(수량, 옵션, 단가 x 수량), 쿠폰할인, 배달비, 합계, 주문매장, 원산지
        private List<(string Key, string Text)> MenuLines(int printType, bool isKitchen, string shopName, string shopTel, IEnumerable<BundleMenuParams> menuGroups,
            int couponCost, int deliCost, int totalCost, string cooInfo, bool withoutOrigin) {
            // When false, the item prices, the coupon, delivery and total lines, and the divider
            // after them are all omitted.
            bool showPrice = printType != 2 && !isKitchen;
            // Null-keyed lines such as dividers are always printed at default size by WriteLines.
            var lines = new List<(string Key, string Text)> { (null, Divider) };

            foreach (BundleMenuParams group in menuGroups) {
                if (group.shopName != null) {
                    lines.Add(("Menu", "[" + group.shopName + "]"));
                }
                foreach (ProductItem menu in group.menuList) {
                    string nameCnt = menu.name + " x" + menu.count;
                    // The shown amount is unit price times count, e.g. price 8000 with count 2
                    // prints 16,000원.
                    lines.Add(("Menu", showPrice ? PriceLine(nameCnt, menu.price * menu.count) : nameCnt));
                    foreach (string option in menu.options ?? new string[0]) {   // 옵션 없는 상품은 options가 빠져 옴
                        // Options use the Menu key, so they follow the same print setting as their
                        // product.
                        lines.Add(("Menu", "  + " + option));
                    }
                }
            }
            lines.Add((null, Divider));

            if (showPrice) {
                lines.Add(("AdditionalFee", PriceLine("쿠폰할인", couponCost)));
                lines.Add(("AdditionalFee", PriceLine("배달비", deliCost)));
                lines.Add(("TotalCost", PriceLine("합계", totalCost)));
                lines.Add((null, Divider));
            }
            // Shop name and phone are printed on kitchen receipts too.
            lines.Add(("Shop", "주문매장: " + shopName));
            lines.Add(("ShopTel", "매장 연락처: " + shopTel));
            if (!withoutOrigin) {
                // The origin line has no key, so the serial path prints it whenever withoutOrigin
                // is false.
                lines.Add((null, "원산지: " + cooInfo));
            }
            return lines;
        }

        // "이름 ..... 가격" 한 줄
        private static string PriceLine(string name, int price) {
            // Invariant culture fixes the comma separator, e.g. 3000 gives "3,000원".
            string priceText = price.ToString("#,0", CultureInfo.InvariantCulture) + "원";
            // e.g. "배달비" plus "3,000원" counts 6 + 7 = 13 columns, since each Korean character
            // counts two.
            int width = (name + priceText).Sum(c => c < 128 ? 1 : 2);
            // The dots fill the 40 columns minus two spaces: 40 - 2 - 13 = 25 dots for the
            // example, giving exactly 40. When name and price already need 38 or more columns, one
            // dot is kept and the line runs past the width.
            return name + " " + new string('.', Math.Max(1, LineWidth - 2 - width)) + " " + priceText;
        }

        private static string Text(List<(string Key, string Text)> lines) {
            // Keys are dropped here, so the string forms include every line regardless of print
            // settings.
            return string.Join(Environment.NewLine, lines.Select(x => x.Text));
        }

        // 출력 항목이 켜진 줄만 그 글자 크기로 출력, 항목이 없는 줄(구분선, 원산지)은 기본 크기
        private static void WriteLines(List<(string Key, string Text)> lines, List<OutputItem> setList, SerialPort port, PrintCommand command) {
            foreach (var line in lines) {
                if (line.Key == null) {
                    // Size 0 resets the font before each unkeyed line so an earlier enlarged line
                    // does not carry over.
                    port.WriteLine(command.ConvertFontSize(0) + line.Text);
                    continue;
                }
                // setList needs an entry for every key the lines use, which for menus means Menu,
                // AdditionalFee, TotalCost, Shop and ShopTel.
                OutputItem item = setList.Find(x => x.Key == line.Key);
                if (item.Active) {
                    // The size command prefixes the line, e.g. Fontsize 1 sends GS ! 0x11 for
                    // double width and height.
                    port.WriteLine(command.ConvertFontSize(item.Fontsize) + line.Text);
                }
            }
        }
    }
}
