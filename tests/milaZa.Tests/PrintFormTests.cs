/*
 * Tests the receipt text from PrintForm and the character-size command from PrintCommand. The menu
 * form is split into lines and checked for items, options and shop details. Discount, delivery fee
 * and total must appear for printType 3 and be absent for printType 2.
 */
using System;
using milaZa.model;
using Xunit;

namespace milaZa.Tests
{
    public class PrintFormTests
    {
        private readonly PrintForm form = new PrintForm();

        [Theory]
        [InlineData(3, true)]   // 고객용: 가격까지
        [InlineData(2, false)]  // 주방: 가격 제외
        public void MenuPrintForm_ListsMenuAndPricesExceptOnKitchenSlip(int printType, bool priced)
        {
            var menuList = new[] {
                new ProductItem { name = "후라이드치킨", count = 2, price = 18000, options = new[] { "순살", "양념소스 추가" } },
                new ProductItem { name = "콜라", count = 1, price = 2500 }
            };

            // The total is passed in, not computed: 2 × 18,000 + 2,500 − 1,000 + 3,000 gives the
            // 41,500 given here.
            string[] lines = form.MenuPrintForm(printType, "밀라자 치킨", "02-123-4567", menuList, -1000, 3000, 41500, "닭고기: 국내산", false)
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // On the kitchen slip the item line must end at its count, so no price follows it.
            Assert.Contains(lines, x => x.StartsWith("후라이드치킨 x2") && x.EndsWith(priced ? "36,000원" : "x2"));
            Assert.Contains("  + 순살", lines);
            Assert.Contains("  + 양념소스 추가", lines);
            Assert.Contains(lines, x => x.StartsWith("콜라 x1") && x.EndsWith(priced ? "2,500원" : "x1"));
            // Comparing with priced checks both that the line is present on the customer slip and
            // that it is missing from the kitchen slip.
            Assert.Equal(priced, Array.Exists(lines, x => x.StartsWith("쿠폰할인") && x.EndsWith("-1,000원")));
            Assert.Equal(priced, Array.Exists(lines, x => x.StartsWith("배달비") && x.EndsWith("3,000원")));
            Assert.Equal(priced, Array.Exists(lines, x => x.StartsWith("합계") && x.EndsWith("41,500원")));
            Assert.Contains("주문매장: 밀라자 치킨", lines);
            Assert.Contains("매장 연락처: 02-123-4567", lines);
            Assert.Contains("원산지: 닭고기: 국내산", lines);
        }

        [Theory]
        [InlineData(1, "만나서 현금")]
        [InlineData(2, "만나서 카드")]
        [InlineData(6, "결제완료(카드)")]
        [InlineData(7, "결제완료(제로페이)")]
        public void PaymentForm_NamesPaymentType(int paymentType, string payName)
        {
            Assert.Equal("결제방식: " + payName, form.PaymentForm(paymentType));
        }

        [Fact]
        public void ConvertFontSize_GivesNormalThenEnlargedCharacterSize()
        {
            var command = new PrintCommand();

            Assert.Equal("\u001D!\u0000", command.ConvertFontSize(0));   // GS ! 0 : 기본
            // In GS ! the upper four bits set the width and the lower four the height, each as the
            // factor minus one.
            Assert.Equal("\u001D!\u0011", command.ConvertFontSize(1));   // GS ! 0x11 : 가로, 세로 두 배
        }
    }
}
