using SOLRAVIK;
using Xunit;

namespace SOLRAVIK.Tests
{
    public class PaymentCurrencyHelperTests
    {
        [Fact]
        public void Format_ClampsNegativeAndFormatsPerCurrency()
        {
            // VND rounds 1234567.8 to 1.234.568 with dot grouping. Negatives clamp to 0, codes are
            // trimmed and case-insensitive, and EUR falls back to the USD style.
            Assert.Equal("1.234.568 VN\u0110", PaymentCurrencyHelper.Format(1234567.8m, "vnd"));
            Assert.Equal("1,234.57 USD", PaymentCurrencyHelper.Format(1234.567m, "USD"));
            Assert.Equal("0 CNY", PaymentCurrencyHelper.Format(-5m, " cny "));
            Assert.Equal("12.5 USD", PaymentCurrencyHelper.Format(12.5m, "EUR"));
        }
    }
}
