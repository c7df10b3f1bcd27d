/*
 * Fetches the account balance and a list of season service options from the server when the form
 * loads, then lets the user narrow them through three chained combo boxes and buy the chosen
 * option. The fetched list is kept in options. Each combo's SelectedIndexChanged handler refills
 * the next combo from that list and selects its first entry, so one pick of congty runs on through
 * season and ver until a price shows and Buy is enabled. BuySelectedAsync posts the chosen
 * option's congty, season and ver along with the RuntimeState credentials. On success the dialog
 * closes with DialogResult.OK; otherwise the server message is shown and the button is restored.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace SOLRAVIK
{
    public class BuySeasonServiceForm : Form
    {
        /// <summary>
        /// Optional lookup that takes a key and a fallback text; when it is null, Lang uses
        /// RuntimeState.GetLanguageString instead.
        /// </summary>
        private readonly Func<string, string, string> lang;
        private ComboBox cboCompany;
        private ComboBox cboSeason;
        private ComboBox cboVersion;
        private Label lblPriceValue;
        private Label lblMoneyValue;
        private Button btnBuy;
        /// <summary>
        /// Holds the full list from the last successful load; every combo is filled by filtering
        /// it, so it must be assigned before PopulateCompanies runs.
        /// </summary>
        private System.Collections.Generic.List<SeasonServiceOption> options = new System.Collections.Generic.List<SeasonServiceOption>();

        public BuySeasonServiceForm(Func<string, string, string> lang)
        {
            this.lang = lang;
            BuildUI();
        }

        private string Lang(string key, string fallback)
        {
            return lang != null ? lang(key, fallback) : RuntimeState.GetLanguageString(key, fallback);
        }

        /// <summary>
        /// Places every control at fixed pixel positions and wires the chain of handlers (company
        /// to seasons to versions to price). Buy starts disabled and only ShowSelectedPrice turns
        /// it on. The options request is started from Load, not from the constructor, so it runs
        /// once the form is shown.
        /// </summary>
        private void BuildUI()
        {
            Text = Lang("STR_BUY_SERVICE", "MUA DỊCH VỤ");
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 310);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            BackColor = Color.White;
            Font = new Font("Segoe UI", 9F);
            Icon = Properties.Resources.logo;

            GroupBox groupMain = new GroupBox()
            {
                Location = new Point(12, 10),
                Size = new Size(390, 285),
                BackColor = Color.White
            };

            // The negative Y puts the title across the group box's top edge, where a caption would
            // normally sit.
            Label lblTitle = new Label()
            {
                Text = Lang("STR_BUY_SERVICE", "MUA DỊCH VỤ"),
                Font = new Font("Segoe UI", 15F, FontStyle.Bold),
                ForeColor = Color.RoyalBlue,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(85, -12),
                Size = new Size(220, 38),
                BackColor = Color.White
            };

            Label lblCompany = CreateLabel(Lang("STR_PUBLISHER", "Công ty:"), 22, 48);
            cboCompany = CreateCombo(150, 45);
            // Changing the company refills seasons; that auto-selects a season, which in turn
            // refills versions and updates the price.
            cboCompany.SelectedIndexChanged += (s, e) => PopulateSeasons();

            Label lblSeason = CreateLabel(Lang("STR_SELECT_SEASON", "Season:"), 22, 88);
            cboSeason = CreateCombo(150, 85);
            cboSeason.SelectedIndexChanged += (s, e) => PopulateVersions();

            Label lblVersion = CreateLabel(Lang("STR_VERSION_LABEL", "Phiên bản:"), 22, 128);
            cboVersion = CreateCombo(150, 125);
            cboVersion.SelectedIndexChanged += (s, e) => ShowSelectedPrice();

            Label lblPrice = CreateLabel(Lang("STR_UNIT_PRICE", "Don gia:"), 22, 168);
            lblPriceValue = new Label()
            {
                Text = "...",
                Location = new Point(150, 168),
                Size = new Size(210, 24),
                ForeColor = Color.DarkGreen,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            Label lblMoney = CreateLabel(Lang("STR_BALANCE", "Số dư:"), 22, 200);
            lblMoneyValue = new Label()
            {
                Text = "...",
                Location = new Point(150, 200),
                Size = new Size(210, 24),
                ForeColor = Color.FromArgb(80, 80, 80),
                Font = new Font("Segoe UI", 9.5F, FontStyle.Bold)
            };

            btnBuy = new Button()
            {
                Text = Lang("STR_BUY", "Mua"),
                Location = new Point(70, 238),
                Size = new Size(120, 34),
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Enabled = false
            };
            btnBuy.FlatAppearance.BorderSize = 0;
            // Any failure inside the request is caught within BuySelectedAsync, so nothing escapes
            // this async handler.
            btnBuy.Click += async (s, e) => await BuySelectedAsync();

            Button btnClose = new Button()
            {
                Text = Lang("STR_CLOSE", "ĐÓNG"),
                Location = new Point(205, 238),
                Size = new Size(120, 34),
                BackColor = Color.Gainsboro,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnClose.Click += (s, e) => Close();

            groupMain.Controls.AddRange(new Control[]
            {
                lblTitle,
                lblCompany, cboCompany,
                lblSeason, cboSeason,
                lblVersion, cboVersion,
                lblPrice, lblPriceValue,
                lblMoney, lblMoneyValue,
                btnBuy, btnClose
            });

            Controls.Add(groupMain);
            AppFontHelper.ApplyChineseFont(this);
            // The request starts only after the form has loaded, so the result can be written
            // straight into the created labels and combos.
            Load += async (s, e) => await LoadOptionsAsync();
        }

        /// <summary>
        /// Shifts the label up by 3 pixels to line its text up with a combo placed at the same y.
        /// Right alignment in a 115-wide box ends the text at x 137 when x is 22, just left of the
        /// combos at 150.
        /// </summary>
        private Label CreateLabel(string text, int x, int y)
        {
            return new Label()
            {
                Text = text,
                Location = new Point(x, y - 3),
                Size = new Size(115, 24),
                TextAlign = ContentAlignment.MiddleRight
            };
        }

        /// <summary>
        /// DropDownList blocks typed text, so SelectedItem is only ever one of the added ComboItems
        /// or null.
        /// </summary>
        private ComboBox CreateCombo(int x, int y)
        {
            return new ComboBox()
            {
                Location = new Point(x, y),
                Size = new Size(210, 26),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
        }

        /// <summary>
        /// Resets the price, balance and Buy state, then posts email and toolstoken as form fields.
        /// The body is parsed before the status is checked, so an error response with a JSON body
        /// can still report its message. An early return leaves the options list and combos as they
        /// were.
        /// </summary>
        private async Task LoadOptionsAsync()
        {
            btnBuy.Enabled = false;
            lblPriceValue.Text = "...";
            lblMoneyValue.Text = "...";

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);
                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/getseasonserviceoptions");
                    var values = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "email", RuntimeState.Email ?? "" },
                        { "toolstoken", RuntimeState.ToolToken ?? "" }
                    };

                    HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string json = await response.Content.ReadAsStringAsync();
                    SeasonServiceResponse result = JsonConvert.DeserializeObject<SeasonServiceResponse>(json);

                    // The load counts as successful only with a 2xx status, a parsed body and ok
                    // set to true.
                    if (!response.IsSuccessStatusCode || result == null || !result.ok)
                    {
                        MessageBox.Show(ApiError(result), Lang("STR_NOTIFY", "THONG BAO"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The "0.##" format drops trailing zeros: 10 shows as "10 USD", 12.5 as "12.5
                    // USD", and 3.456 rounds to "3.46 USD".
                    lblMoneyValue.Text = result.money.ToString("0.##") + " USD";
                    // A missing data field becomes an empty list, so PopulateCompanies falls
                    // through to the no-data message.
                    options = result.data ?? new System.Collections.Generic.List<SeasonServiceOption>();
                    PopulateCompanies();
                }
            }
            catch
            {
                // A timeout, a network failure or a body that is not valid JSON all land here with
                // the same generic message.
                MessageBox.Show(Lang("STR_API_ERROR", "Loi ket noi may chu."));
            }
        }

        /// <summary>
        /// Uses the server message, or the localized connection error if it is blank, and adds any
        /// sql_error on a new line. A body that parses to null gives only the connection error.
        /// </summary>
        private string ApiError(SeasonServiceResponse result)
        {
            if (result == null) return Lang("STR_API_ERROR", "Loi ket noi may chu.");
            string text = string.IsNullOrWhiteSpace(result.message) ? Lang("STR_API_ERROR", "Loi ket noi may chu.") : result.message;
            if (!string.IsNullOrWhiteSpace(result.sql_error)) text += Environment.NewLine + result.sql_error;
            return text;
        }

        /// <summary>
        /// Same layout as the load version, but a blank message falls back to the failure text
        /// instead of the connection error.
        /// </summary>
        private string ApiError(BuySeasonServiceResponse result)
        {
            if (result == null) return Lang("STR_API_ERROR", "Loi ket noi may chu.");
            string text = string.IsNullOrWhiteSpace(result.message) ? Lang("STR_UPDATE_FAIL", "That bai.") : result.message;
            if (!string.IsNullOrWhiteSpace(result.sql_error)) text += Environment.NewLine + result.sql_error;
            return text;
        }

        /// <summary>
        /// Adds one entry for each distinct congty, ordered by that number and labelled from the
        /// first option in its group. For example, options with congty 3, 1 and 3 give two entries,
        /// 1 and then 3. Setting SelectedIndex to 0 starts the chain of refills.
        /// </summary>
        private void PopulateCompanies()
        {
            cboCompany.Items.Clear();
            foreach (var group in options.GroupBy(x => x.congty).OrderBy(x => x.Key))
            {
                SeasonServiceOption first = group.First();
                cboCompany.Items.Add(new ComboItem
                {
                    Text = first.CompanyText(),
                    Value = group.Key
                });
            }

            if (cboCompany.Items.Count > 0)
            {
                cboCompany.SelectedIndex = 0;
            }
            else
            {
                // With no options, only the price label and Buy are updated; the season and
                // version combos are left as they are.
                lblPriceValue.Text = Lang("STR_NO_DATA", "Khong co du lieu.");
                btnBuy.Enabled = false;
            }
        }

        private void PopulateSeasons()
        {
            cboSeason.Items.Clear();
            ComboItem selectedCompany = cboCompany.SelectedItem as ComboItem;
            if (selectedCompany == null) return;

            // Value holds the int key boxed in PopulateCompanies, so this unboxing cast matches
            // its type.
            int company = (int)selectedCompany.Value;
            // Seasons are sorted by numeric value, highest first, so "10" comes above "9", which
            // plain string order would reverse. Keys that do not parse count as 0, so "S3" ends up
            // below both.
            foreach (var group in options.Where(x => x.congty == company).GroupBy(x => x.season).OrderByDescending(x => SafeInt(x.Key)))
            {
                SeasonServiceOption first = group.First();
                cboSeason.Items.Add(new ComboItem
                {
                    Text = first.season_title,
                    Value = group.Key
                });
            }

            if (cboSeason.Items.Count > 0) cboSeason.SelectedIndex = 0;
        }

        private void PopulateVersions()
        {
            cboVersion.Items.Clear();
            ComboItem selectedCompany = cboCompany.SelectedItem as ComboItem;
            ComboItem selectedSeason = cboSeason.SelectedItem as ComboItem;
            if (selectedCompany == null || selectedSeason == null) return;

            int company = (int)selectedCompany.Value;
            string season = selectedSeason.Value.ToString();
            // Versions sort as strings, highest first, so "9" is listed above "10" because the
            // comparison goes character by character. The first entry becomes the default choice.
            foreach (SeasonServiceOption item in options.Where(x => x.congty == company && x.season == season).OrderByDescending(x => x.ver))
            {
                cboVersion.Items.Add(new ComboItem
                {
                    Text = item.ver,
                    Value = item
                });
            }

            if (cboVersion.Items.Count > 0) cboVersion.SelectedIndex = 0;
        }

        /// <summary>
        /// This is the one place that decides whether Buy is enabled. It runs on every version
        /// change and again after each purchase attempt.
        /// </summary>
        private void ShowSelectedPrice()
        {
            SeasonServiceOption selected = SelectedOption();
            if (selected == null)
            {
                lblPriceValue.Text = "...";
                btnBuy.Enabled = false;
                return;
            }

            lblPriceValue.Text = selected.price.ToString("0.##") + " USD";
            btnBuy.Enabled = true;
        }

        private SeasonServiceOption SelectedOption()
        {
            ComboItem selected = cboVersion.SelectedItem as ComboItem;
            return selected == null ? null : selected.Value as SeasonServiceOption;
        }

        /// <summary>
        /// Disables Buy and swaps its text while the request is in flight, so a second click cannot
        /// start another purchase. The option is read before any change, so the request uses the
        /// selection made at the moment of the click.
        /// </summary>
        private async Task BuySelectedAsync()
        {
            SeasonServiceOption option = SelectedOption();
            if (option == null) return;

            btnBuy.Enabled = false;
            string oldText = btnBuy.Text;
            btnBuy.Text = Lang("STR_BUY_LOADING", "Dang xu ly...");

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);
                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/buyseasonservice");
                    var values = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "email", RuntimeState.Email ?? "" },
                        { "toolstoken", RuntimeState.ToolToken ?? "" },
                        { "congty", option.congty.ToString() },
                        { "season", option.season ?? "" },
                        { "ver", option.ver ?? "" }
                    };

                    HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string json = await response.Content.ReadAsStringAsync();
                    BuySeasonServiceResponse result = JsonConvert.DeserializeObject<BuySeasonServiceResponse>(json);

                    // Like the load, a purchase needs a 2xx status, a parsed body and ok set to
                    // true.
                    if (response.IsSuccessStatusCode && result != null && result.ok)
                    {
                        MessageBox.Show(Lang("STR_BUY_SUCCESS", "Mua thanh cong!"), Lang("STR_NOTIFY", "THONG BAO"));
                        // Setting DialogResult before Close lets the code that called ShowDialog
                        // see OK; on every other path DialogResult keeps its default.
                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }

                    MessageBox.Show(ApiError(result), Lang("STR_NOTIFY", "THONG BAO"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch
            {
                MessageBox.Show(Lang("STR_API_ERROR", "Loi ket noi may chu."));
            }
            finally
            {
                // This also runs after a successful return: the old caption comes back, and Buy is
                // re-enabled from the current selection rather than set unconditionally.
                btnBuy.Text = oldText;
                ShowSelectedPrice();
            }
        }

        /// <summary>
        /// Returns 0 for null or non-numeric text, so "12" gives 12 and "S3" gives 0; it is used
        /// only as a sort key.
        /// </summary>
        private static int SafeInt(string value)
        {
            int number;
            return int.TryParse(value, out number) ? number : 0;
        }

        /// <summary>
        /// Property names match the server's JSON keys so Json.NET can fill them; money is the
        /// balance shown in the form.
        /// </summary>
        private class SeasonServiceResponse
        {
            public bool ok { get; set; }
            public string message { get; set; }
            public string sql_error { get; set; }
            public decimal money { get; set; }
            public System.Collections.Generic.List<SeasonServiceOption> data { get; set; }
        }

        /// <summary>
        /// Only ok, message and sql_error are read here; price and money are parsed but not
        /// displayed.
        /// </summary>
        private class BuySeasonServiceResponse
        {
            public bool ok { get; set; }
            public string message { get; set; }
            public string sql_error { get; set; }
            public decimal price { get; set; }
            public decimal money { get; set; }
        }

        /// <summary>
        /// The congty, season and ver values of an option are what the buy request sends to name
        /// it.
        /// </summary>
        private class SeasonServiceOption
        {
            public int congty { get; set; }
            public string company_name { get; set; }
            public string season { get; set; }
            public string season_title { get; set; }
            public string ver { get; set; }
            public string title { get; set; }
            public decimal price { get; set; }
            /// <summary>
            /// Falls back to the congty number when the name is blank, so a combo entry never shows
            /// empty text.
            /// </summary>
            public string CompanyText()
            {
                return string.IsNullOrWhiteSpace(company_name) ? congty.ToString() : company_name;
            }
        }

        /// <summary>
        /// ToString returns Text, which is what the ComboBox displays. Value holds an int, a season
        /// string or a SeasonServiceOption, depending on which combo the item is in.
        /// </summary>
        private sealed class ComboItem
        {
            public string Text { get; set; }
            public object Value { get; set; }
            public override string ToString()
            {
                return Text;
            }
        }
    }
}
