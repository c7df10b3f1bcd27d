/*
 * Chooses and formats amounts in one of three currencies: VND, CNY or USD. The default follows the
 * current subdomain. A combo box is filled with the three codes and preset to that default. Its
 * choice or typed text is read back upper-cased and checked.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace SOLRAVIK
{
    internal static class PaymentCurrencyHelper
    {
        public static string DefaultCurrency()
        {
            if (DomainHelper.GetSubDomain() == "vn") return "VND";
            if (DomainHelper.GetSubDomain() == "cn") return "CNY";
            return "USD";
        }

        public static void PopulateCurrencyCombo(ComboBox comboBox)
        {
            if (comboBox == null) return;

            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            comboBox.Items.Add("VND");
            comboBox.Items.Add("CNY");
            comboBox.Items.Add("USD");
            comboBox.EndUpdate();

            string defaultCurrency = DefaultCurrency();
            int idx = comboBox.Items.IndexOf(defaultCurrency);
            comboBox.SelectedIndex = idx >= 0 ? idx : 0;
        }

        public static string SelectedCurrency(ComboBox comboBox)
        {
            // Without a combo box the subdomain default is returned, whereas Normalize falls back
            // to USD.
            if (comboBox == null) return DefaultCurrency();

            // SelectedItem is null when text was typed instead, so the text is read.
            string value = comboBox.SelectedItem as string ?? comboBox.Text;
            value = (value ?? "").Trim().ToUpperInvariant();
            return value == "VND" || value == "CNY" || value == "USD" ? value : DefaultCurrency();
        }

        public static string DisplayName(string currency)
        {
            currency = Normalize(currency);
            if (currency == "VND") return "VN\u0110";
            if (currency == "CNY") return "CNY";
            return "USD";
        }

        public static string Format(decimal amount, string currency)
        {
            currency = Normalize(currency);
            // Negative amounts print as zero.
            amount = amount < 0 ? 0 : amount;
            if (currency == "VND")
            {
                // VND drops fractions: 1234567 prints as 1.234.567 with vi-VN grouping.
                return amount.ToString("N0", new CultureInfo("vi-VN")) + " " + DisplayName(currency);
            }
            // Others keep up to two decimals: 1234.5 prints 1,234.5 USD.
            return amount.ToString("#,0.##", CultureInfo.InvariantCulture) + " " + currency;
        }

        public static string Normalize(string currency)
        {
            currency = (currency ?? "").Trim().ToUpperInvariant();
            return currency == "VND" || currency == "CNY" ? currency : "USD";
        }
    }
}
