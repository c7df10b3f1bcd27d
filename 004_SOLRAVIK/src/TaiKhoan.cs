/*
 * Builds a two-column account page: the left column fetches the signed-in account from the server
 * and renders read-only fields, HWID editors and a row of payment-method buttons, while the right
 * column, pnlBankContent, is cleared and refilled by whichever payment view a button selects.
 * BuildUI runs from the constructor and again after a successful HWID add, rebuilding the whole
 * page each time. The QR recharge path runs from amount form to create request to code panel to
 * finish request to support dialog, then back to a fresh form. Exchange rates are cached in shared
 * fields once loaded and drive the linked USD, CNY and VND boxes. Payment and HWID calls turn
 * every failure into a JSON object whose success or ok flag is false, so callers test only that
 * flag, while the account fetch signals failure with null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;
using Newtonsoft.Json.Linq;

namespace SOLRAVIK
{
    public class TaiKhoan : UserControl
    {
        /// <summary>
        /// Called as Lang(key, fallback); its result is used directly as display text, and
        /// ApiMessage falls back to its own default when the result is blank.
        /// </summary>
        private Func<string, string, string> Lang;
        /// <summary>
        /// Called with true to get the font for section titles painted by AccountSectionPanel.
        /// </summary>
        private Func<bool, Font> GetCurrentFont;
        /// <summary>
        /// Created in BuildUI and used as the single swap area for payment views: each Show method
        /// clears its controls and adds its own. Methods that check it return early while it is
        /// still null, before the first BuildUI has run.
        /// </summary>
        private Panel pnlBankContent;
        /// <summary>
        /// Overwritten from the eighth field of the account reply on every successful render; it
        /// holds "0" until that happens.
        /// </summary>
        private string accountId = "0";
        /// <summary>
        /// Caps the QR recharge form width in GetPaymentFormWidth and also sets the width of the
        /// support dialog, so both come out 320 pixels wide at most.
        /// </summary>
        private const int paymentFormMaxWidth = 320;
        /// <summary>
        /// Subtracted from the bank panel width when sizing the recharge form; the support dialog
        /// also uses it as the top offset of its QR picture.
        /// </summary>
        private const int paymentFormSidePadding = 48;
        /// <summary>
        /// Incremented for each rate request; a reply is applied only when no later request has
        /// started since, so its value identifies the newest request.
        /// </summary>
        private int qrRateRequestSeq = 0;
        /// <summary>
        /// Units of CNY per one USD: SyncQrRechargeAmounts multiplies a USD amount by it. Zero
        /// means no rate has been loaded yet.
        /// </summary>
        private decimal qrCnyRate = 0;
        /// <summary>
        /// Units of VND per one USD, used the same way as qrCnyRate; zero means not loaded.
        /// </summary>
        private decimal qrVndRate = 0;
        /// <summary>
        /// True only after both rates parsed as positive; once set it stays set for the life of
        /// this control, so later forms reuse the cached rates without a request.
        /// </summary>
        private bool qrRatesLoaded = false;
        /// <summary>
        /// Set while a rate request is in flight so a second form shown meanwhile does not start
        /// another request.
        /// </summary>
        private bool qrRatesLoading = false;
        /// <summary>
        /// Re-entrancy guard: while SyncQrRechargeAmounts writes into the other boxes, their
        /// TextChanged handlers call it again, and this flag makes those calls return at once.
        /// </summary>
        private bool syncingQrRechargeAmounts = false;
        /// <summary>
        /// Used only to format the amount shown in the HWID 2 confirmation text; the add request
        /// does not send it.
        /// </summary>
        private static readonly decimal AddHwid2Price = 20;
        private static readonly Color AccountPageBackColor = Color.FromArgb(248, 249, 252);
        private static readonly Color AccountAccentColor = Color.DarkRed;

        /// <summary>
        /// Stores both callbacks before BuildUI because BuildUI uses them immediately. BuildUI is
        /// async void, so the constructor returns as soon as the page skeleton exists and the
        /// account data fills in later.
        /// </summary>
        public TaiKhoan(Func<string, string, string> lang, Func<bool, Font> getCurrentFont)
        {
            Lang = lang;
            GetCurrentFont = getCurrentFont;
            EnableBufferedPainting(this);
            Dock = DockStyle.Fill;
            BuildUI();
        }

        /// <summary>
        /// Turns on double buffering and full user painting so the custom-painted sections and the
        /// many controls redraw with less flicker.
        /// </summary>
        private void EnableBufferedPainting(TaiKhoan view)
        {
            view.DoubleBuffered = true;
            view.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            view.UpdateStyles();
        }

        private Image GetPayIcon(string name)
        {
            return GetPayIcon(name, AccountAccentColor);
        }

        /// <summary>
        /// Returns null for an unknown name and for ALIPAY when its embedded image is missing; the
        /// SEPAY branch loads its own SVG and ignores the color argument.
        /// </summary>
        private Image GetPayIcon(string name, Color color)
        {
            if (name == "SEPAY")
                return BootstrapIcon("sepay");

            if (name == "WECHAT")
            {
                return BootstrapIcon("Wechat", color);
            }

            if (name == "ALIPAY")
            {
                var img = LoadEmbeddedImage("SOLRAVIK.images.Alipay_logo.png");

                if (img != null)
                    return ResizeImageWithOffset(img, 20, 20, 0, 0);
                return null;
            }

            if (name == "PAYPAL")
                return BootstrapIcon("Paypal", color);

            return null;
        }

        /// <summary>
        /// Draws img into a w-4 by h-4 area at the given offset on a transparent canvas: for
        /// example, ALIPAY's 20x20 canvas with offset 0,0 gets a 16x16 logo and a 4-pixel
        /// transparent strip on the right and bottom. The caller owns the returned bitmap.
        /// </summary>
        private Image ResizeImageWithOffset(Image img, int w, int h, int offsetX, int offsetY)
        {
            var b = new Bitmap(w, h);

            using (var g = Graphics.FromImage(b))
            {
                g.Clear(Color.Transparent);
                g.DrawImage(img, offsetX, offsetY, w - 4, h - 4);
            }

            return b;
        }

        /// <summary>
        /// Returns null when no manifest resource has that name; otherwise returns an independent
        /// Bitmap copy, so the stream and the decoded image can both be disposed here.
        /// </summary>
        private Image LoadEmbeddedImage(string resourceName)
        {
            var assembly = Assembly.GetExecutingAssembly();

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return null;

                using (var img = Image.FromStream(stream))
                {
                    return new Bitmap(img);
                }
            }
        }

        private Image BootstrapIcon(string name)
        {
            return BootstrapIcon(name, AccountAccentColor);
        }

        /// <summary>
        /// Names are matched case-sensitively exactly as the callers spell them. "sepay" renders an
        /// embedded SVG at 25x25, the two "-light" names build 18x18 stroke icons, and every other
        /// known name fills a 16-unit path at 20x20. The last if chain starts fresh, so the earlier
        /// names still fall through to the fill rendering at the end.
        /// </summary>
        private Image BootstrapIcon(string name, Color color)
        {
            string path = "";
            if (name == "sepay")
                return LoadSvgFromResource("SOLRAVIK.images.logo-sepay.svg", 25, 25);
            if (name == "Paypal")
                path = "<path d=\"M14.06 3.713c.12-1.071-.093-1.832-.702-2.526C12.628.356 11.312 0 9.626 0H4.734a.7.7 0 0 0-.691.59L2.005 13.509a.42.42 0 0 0 .415.486h2.756l-.202 1.28a.628.628 0 0 0 .62.726H8.14c.429 0 .793-.31.862-.731l.025-.13.48-3.043.03-.164.001-.007a.35.35 0 0 1 .348-.297h.38c1.266 0 2.425-.256 3.345-.91q.57-.403.993-1.005a4.94 4.94 0 0 0 .88-2.195c.242-1.246.13-2.356-.57-3.154a2.7 2.7 0 0 0-.76-.59l-.094-.061ZM6.543 8.82a.7.7 0 0 1 .321-.079H8.3c2.82 0 5.027-1.144 5.672-4.456l.003-.016q.326.186.548.438c.546.623.679 1.535.45 2.71-.272 1.397-.866 2.307-1.663 2.874-.802.57-1.842.815-3.043.815h-.38a.87.87 0 0 0-.863.734l-.03.164-.48 3.043-.024.13-.001.004a.35.35 0 0 1-.348.296H5.595a.106.106 0 0 1-.105-.123l.208-1.32z\"/>";
            if (name == "tencent-qq")
                path = "<path d=\"M11.727 6.719c0-.022.01-.375.01-.557 0-3.07-1.45-6.156-5.015-6.156S1.708 3.092 1.708 6.162c0 .182.01.535.01.557l-.72 1.795a26 26 0 0 0-.534 1.508c-.68 2.187-.46 3.093-.292 3.113.36.044 1.401-1.647 1.401-1.647 0 .979.504 2.256 1.594 3.179-.408.126-.907.319-1.228.556-.29.213-.253.43-.201.518.228.386 3.92.246 4.985.126 1.065.12 4.756.26 4.984-.126.052-.088.088-.305-.2-.518-.322-.237-.822-.43-1.230-.557 1.09-.922 1.594-2.2 1.594-3.178 0 0 1.041 1.69 1.401 1.647.168-.02.388-.926-.292-3.113a26 26 0 0 0-.534-1.508l-.72-1.795ZM9.773 5.53a.1.1 0 0 1-.009.096c-.109.159-1.554.943-3.033.943h-.017c-1.48 0-2.925-.784-3.034-.943a.1.1 0 0 1-.018-.055q0-.022.01-.04c.13-.287 1.43-.606 3.042-.606h.017c1.611 0 2.912.319 3.042.605m-4.32-.989c-.483.022-.896-.529-.922-1.229s.344-1.286.828-1.308c.483-.022.896.529.922 1.23.027.7-.344 1.286-.827 1.307Zm2.538 0c-.484-.022-.854-.607-.828-1.308.027-.7.44-1.25.923-1.23.483.023.853.608.827 1.309-.026.7-.439 1.251-.922 1.230ZM2.928 8.99q.32.063.639.117v2.336s1.104.222 2.21.068V9.363q.49.027.937.023h.017c1.117.013 2.474-.136 3.786-.396.097.622.151 1.386.097 2.284-.146 2.450-1.600 3.990-3.846 4.012h-.091c-2.245-.023-3.700-1.562-3.846-4.011-.054-.900 0-1.663.097-2.285\"/>";
            if (name == "Wechat")
                path = "<path d=\"M11.176 14.429c-2.665 0-4.826-1.8-4.826-4.018 0-2.22 2.159-4.02 4.824-4.02S16 8.191 16 10.411c0 1.21-.65 2.301-1.666 3.036a.32.32 0 0 0-.12.366l.218.81a.6.6 0 0 1 .029.117.166.166 0 0 1-.162.162.2.2 0 0 1-.092-.03l-1.057-.61a.5.5 0 0 0-.256-.074.5.5 0 0 0-.142.021 5.7 5.7 0 0 1-1.576.22M9.064 9.542a.647.647 0 1 0 .557-1 .645.645 0 0 0-.646.647.6.6 0 0 0 .09.353Zm3.232.001a.646.646 0 1 0 .546-1 .645.645 0 0 0-.644.644.63.63 0 0 0 .098.356\"/><path d=\"M0 6.826c0 1.455.781 2.765 2.001 3.656a.385.385 0 0 1 .143.439l-.161.6-.1.373a.5.5 0 0 0-.032.14.19.19 0 0 0 .193.193q.06 0 .111-.029l1.268-.733a.6.6 0 0 1 .308-.088q.088 0 .171.025a6.8 6.8 0 0 0 1.625.26 4.5 4.5 0 0 1-.177-1.251c0-2.936 2.785-5.02 5.824-5.02l.15.002C10.587 3.429 8.392 2 5.796 2 2.596 2 0 4.16 0 6.826m4.632-1.555a.77.77 0 1 1-1.54 0 .77.77 0 0 1 1.54 0m3.875 0a.77.77 0 1 1-1.54 0 .77.77 0 0 1 1.54 0\"/>";
            if (name == "copy")
                path = "<path d='M10 1.5v1h-6a1.5 1.5 0 0 0-1.5 1.5v8h-1A1.5 1.5 0 0 1 0 10.5v-6A1.5 1.5 0 0 1 1.5 3h6A1.5 1.5 0 0 1 9 4.5v1z'/><path d='M3.5 4A1.5 1.5 0 0 0 2 5.5v6A1.5 1.5 0 0 0 3.5 13h6A1.5 1.5 0 0 0 11 11.5v-6A1.5 1.5 0 0 0 9.5 4h-6z'/>";
            else if (name == "check")
                path = "<path d='M13.485 1.929a.75.75 0 0 1 0 1.06l-7.5 7.5a.75.75 0 0 1-1.06 0l-3-3a.75.75 0 1 1 1.06-1.06L5.5 8.939l6.97-6.97a.75.75 0 0 1 1.015-.04z'/>";
            else if (name == "copy-light")
                return SvgStrokeIconToImage("<rect x='6' y='5' width='8' height='10' rx='1.6'/><path d='M3 11V3.8C3 2.8 3.8 2 4.8 2H11'/>", color, 18, 18);
            else if (name == "check-light")
                return SvgStrokeIconToImage("<path d='M4 9.2 7.1 12 14 5'/>", color, 18, 18);

            // An empty path means no name matched, and callers receive null instead of an image.
            if (string.IsNullOrEmpty(path)) return null;
            return SvgIconToImage(path, color, 20, 20);
        }

        /// <summary>
        /// Shows a message box naming the missing resource and returns null when the stream is
        /// absent; otherwise the Svg library parses the stream and rasterizes the document to w by
        /// h pixels.
        /// </summary>
        private Image LoadSvgFromResource(string resourceName, int w, int h)
        {
            var assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    MessageBox.Show("Không tìm thấy: " + resourceName);
                    return null;
                }
                var svgDoc = Svg.SvgDocument.Open<Svg.SvgDocument>(stream);
                return svgDoc.Draw(w, h);
            }
        }

        /// <summary>
        /// Wraps the path markup in an svg root whose fill is the given color converted with
        /// ColorTranslator.ToHtml, on a 0-16 viewBox; a 20x20 request therefore scales the path by
        /// 1.25.
        /// </summary>
        private Image SvgIconToImage(string innerPath, Color color, int width, int height)
        {
            string fillColor = ColorTranslator.ToHtml(color);
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='" + width + "' height='" + height + "' fill='" + fillColor + "' viewBox='0 0 16 16'>" +
                         innerPath +
                         "</svg>";

            Svg.SvgDocument doc = Svg.SvgDocument.FromSvg<Svg.SvgDocument>(svg);
            doc.Width = width;
            doc.Height = height;

            return doc.Draw(width, height);
        }

        /// <summary>
        /// Same wrapping as SvgIconToImage but for outline icons: fill is none, the outline is
        /// drawn in the given color at stroke width 1.4 with rounded ends, and the viewBox spans 18
        /// units, so an 18x18 request renders at scale 1.
        /// </summary>
        private Image SvgStrokeIconToImage(string innerPath, Color color, int width, int height)
        {
            string strokeColor = ColorTranslator.ToHtml(color);
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='" + width + "' height='" + height + "' viewBox='0 0 18 18' fill='none' stroke='" + strokeColor + "' stroke-width='1.4' stroke-linecap='round' stroke-linejoin='round'>" +
                         innerPath +
                         "</svg>";

            Svg.SvgDocument doc = Svg.SvgDocument.FromSvg<Svg.SvgDocument>(svg);
            doc.Width = width;
            doc.Height = height;

            return doc.Draw(width, height);
        }

        /// <summary>
        /// Top padding of 24 keeps docked content clear of the title strip, which
        /// AccountSectionPanel paints across the top 22 pixels, and of the border that starts 14
        /// pixels down.
        /// </summary>
        private AccountSectionPanel CreateAccountSection(string title, ContentAlignment titleAlignment = ContentAlignment.TopLeft)
        {
            return new AccountSectionPanel
            {
                TitleText = title,
                TitleAlignment = titleAlignment,
                BorderColor = Color.FromArgb(13, 110, 253),
                TitleColor = Color.FromArgb(13, 110, 253),
                TitleFont = GetCurrentFont(true),
                Dock = DockStyle.Fill,
                Padding = new Padding(15, 24, 15, 12),
                BackColor = AccountPageBackColor
            };
        }

        /// <summary>
        /// Clears every control first, so a rebuild after a HWID change replaces the old page
        /// instead of stacking on it. The skeleton is built synchronously; the await on
        /// GetAccountInfo then resumes on the UI thread through the WinForms synchronization
        /// context, so the rest can touch controls directly.
        /// </summary>
        private async void BuildUI()
        {
            Controls.Clear();

            TableLayoutPanel tableLayout = new TableLayoutPanel();
            tableLayout.Dock = DockStyle.Fill;
            tableLayout.BackColor = AccountPageBackColor;
            tableLayout.ColumnCount = 2;
            tableLayout.RowCount = 1;

            // Account details take 60 percent of the width and the recharge area 40 percent, with
            // one row filling the height.
            tableLayout.ColumnStyles.Add(
                new ColumnStyle(SizeType.Percent, 60f)
            );

            tableLayout.ColumnStyles.Add(
                new ColumnStyle(SizeType.Percent, 40f)
            );

            tableLayout.RowStyles.Add(
                new RowStyle(SizeType.Percent, 100f)
            );

            tableLayout.Padding = new Padding(12, 10, 12, 8);

            AccountSectionPanel groupAccount = CreateAccountSection(Lang("STR_ACCOUNT", "ACCOUNT"));

            Panel accountBody = new Panel();
            accountBody.Dock = DockStyle.Fill;
            accountBody.BackColor = AccountPageBackColor;

            // Placeholder shown during the request; it is removed by the Controls.Clear that
            // follows the await.
            Label lblLoading = new Label
            {
                Text = Lang("STR_ACC_LOAD_ERR", "Loading account information..."),
                AutoSize = true,
                Location = new Point(20, 25),
                ForeColor = Color.Gray,
                Font = new Font("Segoe UI", 9, FontStyle.Italic)
            };

            accountBody.Controls.Add(lblLoading);
            groupAccount.Controls.Add(accountBody);

            AccountSectionPanel groupBanking = CreateAccountSection(Lang("STR_RECHARGE", "NẠP TIỀN"), ContentAlignment.TopCenter);
            groupBanking.TitleAlignment = ContentAlignment.TopCenter;

            pnlBankContent = new Panel();
            pnlBankContent.Dock = DockStyle.Fill;
            pnlBankContent.BackColor = AccountPageBackColor;

            groupBanking.Controls.Add(pnlBankContent);

            tableLayout.Controls.Add(groupAccount, 0, 0);
            tableLayout.Controls.Add(groupBanking, 1, 0);

            Controls.Add(tableLayout);

            // Null means the request threw, returned a non-success status, or the body did not
            // start with "OK|".
            string[] data = await GetAccountInfo();
            var renderTimer = PerformanceLog.StartTimer();
            accountBody.Controls.Clear();
            // Layout is suspended while the rows are added so the panel lays out once at
            // ResumeLayout instead of after each control.
            accountBody.SuspendLayout();
            // Indexes 0 to 7 are read unconditionally, so at least eight fields are required;
            // index 0 is the "OK" marker. Fields 8 to 10 are optional and default below.
            if (data == null || data.Length < 8)
            {
                accountBody.Controls.Add(new Label
                {
                    Text = data == null ? Lang("STR_ACC_LOAD_ERR", "Failed to load account information.") : Lang("STR_ACC_INVALID", "Invalid account data returned from server."),
                    AutoSize = true,
                    Location = new Point(20, 25),
                    ForeColor = Color.Firebrick,
                    Font = new Font("Segoe UI", 9, FontStyle.Bold)
                });

                accountBody.ResumeLayout();
                PerformanceLog.Write("event=account_render elapsed_ms=" + renderTimer.ElapsedMilliseconds + " delay_ms=0 valid=0 fields=0 controls=" + PerformanceLog.CountControls(this));
                return;
            }

            // Field order in the reply: 1 name, 2 email, 3 balance, 4 trangthai, 5 block, 6 HWID,
            // 7 account id, then optional 8 HWID 2, 9 role code and 10 hethan.
            string hoten = data[1].Trim();
            string email = data[2].Trim();
            string money = data[3].Trim();
            string trangthai = data[4].Trim();
            string block = data[5].Trim();
            string hwid = data[6].Trim();
            accountId = data[7].Trim();
            string hwid2 = data.Length > 8 ? data[8].Trim() : "";
            // A missing or non-numeric role field falls back to RuntimeState.PhanQuyen inside
            // ParseAccountRole.
            int phanQuyen = ParseAccountRole(data.Length > 9 ? data[9].Trim() : "");
            string hethan = data.Length > 10 ? data[10].Trim() : "";

            string statusText = Lang("STR_ACC_ACTIVE", "Active");
            Color statusColor = Color.SeaGreen;

            // block takes precedence over trangthai: block "1" shows Locked whatever trangthai is,
            // otherwise any trangthai other than "1" shows Inactive, and only trangthai "1" with
            // block not "1" shows Active.
            if (block == "1")
            {
                statusText = Lang("STR_ACC_LOCKED", "Locked");
                statusColor = Color.Firebrick;
            }
            else if (trangthai != "1")
            {
                statusText = Lang("STR_ACC_INACTIVE", "Inactive");
                statusColor = Color.DarkOrange;
            }

            int leftTitleX = 20;
            // Value column starts at a quarter of the body width with a 150-pixel minimum; an
            // 800-pixel-wide body gives 200. The value is fixed at render time and later resizes
            // rely on anchoring.
            int leftValueX = GetAccountInputX(accountBody);

            // Each row helper returns the next y, 41 pixels lower (a 35-pixel box plus 6 of gap).
            // Starting at 18, the six rows end at 264.
            int y = 18;
            y = CreateAccountInputRow(accountBody, Lang("STR_ACC_FULLNAME", "Full Name"), hoten, leftTitleX, leftValueX, y, Color.Black, true);
            y = CreateAccountInputRow(accountBody, Lang("STR_ACC_EMAIL", "Email"), email, leftTitleX, leftValueX, y, Color.FromArgb(33, 37, 41), false);
            y = CreateAccountInputRow(accountBody, Lang("STR_ACC_BALANCE", "Balance"), money + " $", leftTitleX, leftValueX, y, Color.DarkGreen, true);
            y = RenderAccountRoleRow(accountBody, leftTitleX, leftValueX, y, phanQuyen);
            y = RenderAccountExpireRow(accountBody, leftTitleX, leftValueX, y, phanQuyen, hethan);
            y = CreateAccountInputRow(accountBody, Lang("STR_ACC_STATUS", "Status"), statusText, leftTitleX, leftValueX, y, statusColor, true);

            // Extra gap before the HWID block, so the HWID row sits at 270 in the example above.
            y += 6;

            RenderHwidControls(accountBody, leftTitleX, leftValueX, y, hwid);

            // RenderHwidControls returns nothing, so y is advanced by hand with the same 41-pixel
            // step; HWID 2 then sits at 311.
            y += 41;

            RenderHwid2Controls(accountBody, leftTitleX, leftValueX, y, hwid2);


            // Initial size only; LayoutPaymentButtonPanel sets the real width, height and position
            // right after the buttons are added.
            FlowLayoutPanel flowSupport = new FlowLayoutPanel();
            flowSupport.Size = new Size(Math.Max(380, accountBody.ClientSize.Width - 35), 36);
            flowSupport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            flowSupport.BackColor = AccountPageBackColor;

            // Order matters: the block at the end highlights buttons[0] and calls ShowWechat
            // directly, so WECHAT must stay first for the highlighted button and the shown view to
            // match.
            string[] apps = new string[]
            {
                "WECHAT",
                "ALIPAY",
                "PAYPAL",
                "SEPAY",
            };
            List<Button> buttons = new List<Button>();

            foreach (string app in apps)
            {
                Button btn = new Button();
                btn.Text = app;
                // LayoutPaymentButtons later gives every button the same width, so these starting
                // widths apply only until the first layout pass.
                btn.Size = new Size(app == "WECHAT" ? 95 : 84, 34);
                btn.BackColor = Color.White;
                btn.ForeColor = AccountAccentColor;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 1;
                btn.FlatAppearance.BorderColor = AccountAccentColor;
                btn.UseVisualStyleBackColor = false;
                btn.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                btn.Cursor = Cursors.Hand;

                btn.Image = GetPayIcon(app);
                btn.ImageAlign = ContentAlignment.MiddleLeft;
                btn.TextAlign = ContentAlignment.MiddleCenter;
                btn.TextImageRelation = TextImageRelation.ImageBeforeText;
                btn.Padding = new Padding(6, 0, 6, 0);

                // Resets every button to the unselected colors and then highlights this one. The
                // lambda reads the buttons list at click time, so by then it holds all four
                // buttons.
                btn.Click += (s, e) =>
                {
                    foreach (Button b in buttons)
                    {
                        b.BackColor = Color.White;
                        b.ForeColor = AccountAccentColor;
                        b.FlatAppearance.BorderColor = AccountAccentColor;
                    }
                    btn.BackColor = Color.FromArgb(0, 120, 215);
                    btn.ForeColor = Color.White;
                    btn.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);

                    if (app == "SEPAY")
                        ShowSeaPay();
                    else if (app == "WECHAT")
                        ShowWechat();
                    else if (app == "ALIPAY")
                        ShowAlipay();
                    else if (app == "PAYPAL")
                        ShowPaypal();
                };
                buttons.Add(btn);
                flowSupport.Controls.Add(btn);
            }

            // Keeps the buttons on one row; their widths are recomputed to share the row instead
            // of wrapping.
            flowSupport.WrapContents = false;
            // Two separate handlers: the body's resize moves and resizes the row panel, and that
            // panel's own resize recomputes the button widths.
            flowSupport.Resize += (s, e) => LayoutPaymentButtons(flowSupport);
            accountBody.Resize += (s, e) => LayoutPaymentButtonPanel(flowSupport);

            accountBody.Controls.Add(flowSupport);
            // Positions the panel first so the button widths are computed from its final width;
            // the explicit second call covers the case where the width did not change and no
            // Resize fired.
            LayoutPaymentButtonPanel(flowSupport);
            LayoutPaymentButtons(flowSupport);

            accountBody.ResumeLayout();
            PerformanceLog.Write("event=account_render elapsed_ms=" + renderTimer.ElapsedMilliseconds + " delay_ms=0 valid=1 fields=" + data.Length + " controls=" + PerformanceLog.CountControls(this));

            // Selects the first button by default and opens its view, so the recharge column is
            // never empty after a successful load.
            if (buttons.Count > 0)
            {
                buttons[0].BackColor = Color.FromArgb(0, 120, 215);
                buttons[0].ForeColor = Color.White;
                buttons[0].FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
                ShowWechat();
            }
        }

        /// <summary>
        /// Centers the label over the group box's client width with a floor of zero and lifts it 5
        /// pixels above the top edge.
        /// </summary>
        private void LayoutRechargeTitle(GroupBox groupBanking, Label lblRechargeTitle)
        {
            if (groupBanking == null || lblRechargeTitle == null)
                return;

            int rechargeX = Math.Max(0, (groupBanking.ClientSize.Width - lblRechargeTitle.Width) / 2);
            lblRechargeTitle.Location = new Point(rechargeX, -5);
        }

        /// <summary>
        /// Width is the body width minus 15 on each side, at least 380 but never wider than the
        /// body. With a 400-pixel body: max(380, 370) = 380, x = 10. The gap to the bottom is 20
        /// minus the section's bottom padding, which is 12 for sections from CreateAccountSection,
        /// leaving 8; a 500-pixel-tall body then puts the row at y = 458.
        /// </summary>
        private void LayoutPaymentButtonPanel(FlowLayoutPanel flowSupport)
        {
            if (flowSupport == null || flowSupport.Parent == null)
                return;

            int side = 15;
            int width = Math.Max(380, flowSupport.Parent.ClientSize.Width - side * 2);
            width = Math.Min(width, Math.Max(0, flowSupport.Parent.ClientSize.Width));
            int parentBottomPadding = flowSupport.Parent.Parent != null ? flowSupport.Parent.Parent.Padding.Bottom : 0;
            int bottom = Math.Max(0, 20 - parentBottomPadding);

            flowSupport.Width = width;
            flowSupport.Height = 34;
            flowSupport.Location = new Point(
                Math.Max(0, (flowSupport.Parent.ClientSize.Width - width) / 2),
                Math.Max(0, flowSupport.Parent.ClientSize.Height - flowSupport.Height - bottom)
            );
        }

        /// <summary>
        /// Splits the panel width evenly after removing the 8-pixel gaps between buttons, with a
        /// 72-pixel floor: a 470-pixel panel with four buttons gives (470 - 24) / 4 = 111 each,
        /// integer division dropping the remainder.
        /// </summary>
        private void LayoutPaymentButtons(FlowLayoutPanel flowSupport)
        {
            if (flowSupport == null || flowSupport.Controls.Count == 0)
                return;

            int gap = 8;
            int buttonWidth = Math.Max(72, (flowSupport.ClientSize.Width - gap * (flowSupport.Controls.Count - 1)) / flowSupport.Controls.Count);

            foreach (Control child in flowSupport.Controls)
            {
                child.Width = buttonWidth;
                child.Height = 34;
                child.Margin = new Padding(0, 0, gap, 0);
            }
        }

        /// <summary>
        /// Passes showOpenApp false and no QR resource, so ShowPaymentBox adds just the title label
        /// to the recharge column.
        /// </summary>
        private void ShowSeaPay()
        {
            ShowPaymentBox(
                "SEPAY",
                "SEPAY recharge information",
                "Account: SOLRAVIK\nContent: Your email\nStatus: Auto processing",
                false
            );
        }


        /// <summary>
        /// Clears the recharge column and shows a server-hosted QR image at the top with an amount
        /// entry panel pinned near the bottom.
        /// </summary>
        private void ShowPaypal()
        {
            pnlBankContent.Controls.Clear();

            PictureBox picPaypalQr = new PictureBox();
            // QR size follows the panel width through GetPaymentQrSize and is centered
            // horizontally, 24 pixels from the top.
            int paypalQrSize = GetPaymentQrSize();
            picPaypalQr.Size = new Size(paypalQrSize, paypalQrSize);
            picPaypalQr.Location = new Point(Math.Max(0, (pnlBankContent.ClientSize.Width - paypalQrSize) / 2), 24);
            picPaypalQr.SizeMode = PictureBoxSizeMode.Zoom;
            picPaypalQr.BackColor = Color.White;

            string paypalQr = DomainHelper.BuildUrl("/images/payment-qrcode.png");

            try
            {
                // LoadAsync returns at once and downloads in the background; the catch only covers
                // exceptions raised while starting the load.
                picPaypalQr.LoadAsync(paypalQr);
            }
            catch
            {
            }

            pnlBankContent.Controls.Add(picPaypalQr);

            Panel paypalPanel = new Panel();
            paypalPanel.BackColor = AccountPageBackColor;
            paypalPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Label lblAmount = new Label();
            lblAmount.Text = Lang("STR_PAYPAL_AMOUNT", "Enter amount (USD)");
            lblAmount.AutoSize = true;
            lblAmount.Location = new Point(0, 0);
            lblAmount.ForeColor = Color.DarkRed;
            lblAmount.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);

            Guna2TextBox txtAmount = CreatePaymentAmountTextBox("10");
            txtAmount.Location = new Point(0, 24);
            txtAmount.Width = 180;

            Button btnPay = new Button();
            btnPay.Text = Lang("STR_PAYPAL_PAY", "Pay with PayPal");
            btnPay.Size = new Size(180, 35);
            btnPay.Location = new Point(0, 66);
            btnPay.BackColor = Color.FromArgb(0, 112, 186);
            btnPay.FlatStyle = FlatStyle.Flat;
            btnPay.FlatAppearance.BorderSize = 0;
            btnPay.ForeColor = Color.White;
            btnPay.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
            btnPay.Cursor = Cursors.Hand;
            btnPay.UseVisualStyleBackColor = false;

            // Accepts a comma as the decimal separator by replacing it with a dot before an
            // invariant-culture parse, so "12,5" becomes 12.5; zero, negatives and text show a
            // message and stop.
            btnPay.Click += (s, e) =>
            {
                string raw = txtAmount.Text.Trim().Replace(",", ".");

                decimal amount;

                if (!decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                {
                    MessageBox.Show(Lang("STR_PAYPAL_AMOUNT_INVALID", "Please enter a valid amount"));
                    return;
                }

                try
                {
                    // The button is disabled and relabeled while the browser launch runs;
                    // OpenPaypalDepositPage is synchronous, so the finally block restores it as
                    // soon as the launch returns or fails.
                    btnPay.Enabled = false;
                    btnPay.Text = Lang("STR_PAYPAL_OPENING", "Opening PayPal...");

                    OpenPaypalDepositPage(amount);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Lang("STR_PAYPAL_OPEN_ERROR", "PayPal open error: ") + ex.Message);
                }
                finally
                {
                    btnPay.Enabled = true;
                    btnPay.Text = Lang("STR_PAYPAL_PAY", "Pay with PayPal");
                }
            };

            paypalPanel.Controls.Add(lblAmount);
            paypalPanel.Controls.Add(txtAmount);
            paypalPanel.Controls.Add(btnPay);
            pnlBankContent.Controls.Add(paypalPanel);
            // Keeps the QR centered and re-sized and the amount panel re-pinned whenever the
            // recharge column changes size.
            pnlBankContent.Resize += (s, e) =>
            {
                picPaypalQr.Size = new Size(GetPaymentQrSize(), GetPaymentQrSize());
                picPaypalQr.Location = new Point(Math.Max(0, (pnlBankContent.ClientSize.Width - picPaypalQr.Width) / 2), 24);
                LayoutPaypalPanel(paypalPanel);
            };

            LayoutPaypalPanel(paypalPanel);
        }

        /// <summary>
        /// Editable version of the account text box, 35 pixels high, used for the PayPal amount.
        /// </summary>
        private Guna2TextBox CreatePaymentAmountTextBox(string text)
        {
            Guna2TextBox txt = CreateAccountInfoTextBox(text, false);
            txt.Height = 35;
            txt.Font = new Font("Segoe UI", 10.5f, FontStyle.Regular);
            return txt;
        }

        /// <summary>
        /// The 180x101 size matches the children exactly: label at y 0, text box at 24, button at
        /// 66 with height 35, ending at 101. The panel is centered horizontally and kept 20 pixels
        /// above the parent's bottom, never above y 0.
        /// </summary>
        private void LayoutPaypalPanel(Panel paypalPanel)
        {
            if (paypalPanel == null || paypalPanel.Parent == null)
                return;

            int width = 180;
            int height = 101;

            paypalPanel.Size = new Size(width, height);
            paypalPanel.Location = new Point(
                Math.Max(0, (paypalPanel.Parent.ClientSize.Width - paypalPanel.Width) / 2),
                Math.Max(0, paypalPanel.Parent.ClientSize.Height - paypalPanel.Height - 20)
            );
        }

        /// <summary>
        /// Sends amount, email and token as a POST by writing a temporary HTML page whose form
        /// submits itself on load, then opening that page with the shell. Amount is formatted with
        /// two decimals in the invariant culture, so 12.5 is sent as "12.50"; email and token are
        /// HTML-encoded for the attribute values.
        /// </summary>
        private void OpenPaypalDepositPage(decimal amount)
        {
            // The current language code is upper-cased, and "VI" is sent to the server as "VN";
            // any other code is passed through unchanged.
            string langVal = RuntimeState.CurrentLanguage.ToUpper();
            if (langVal == "VI") langVal = "VN";
            string url = DomainHelper.BuildUrl("/paypaldeposit?setlang=" + langVal);

            string html = @"
<!doctype html>
<html>
<head>
  <meta charset=""utf-8"">
  <title>PayPal</title>
</head>
<body onload='document.getElementById(""f"").submit();'>
  <form id='f' method='post' action='" + url + @"'>
    <input type='hidden' name='amount' value='" + amount.ToString("0.00", CultureInfo.InvariantCulture) + @"'>
    <input type='hidden' name='email' value='" + WebUtility.HtmlEncode(RuntimeState.Email) + @"'>
    <input type='hidden' name='toolstoken' value='" + WebUtility.HtmlEncode(RuntimeState.ToolToken) + @"'>
  </form>
</body>
</html>";

            // A GUID in N format gives each request its own file name in the user's temp folder,
            // so repeated payments never overwrite an open page.
            string file = Path.Combine(
                Path.GetTempPath(),
                "paypaldeposit_" + Guid.NewGuid().ToString("N") + ".html"
            );

            File.WriteAllText(file, html, Encoding.UTF8);

            // UseShellExecute lets the operating system open the .html file with its associated
            // program instead of trying to run it as an executable.
            Process.Start(new ProcessStartInfo
            {
                FileName = file,
                UseShellExecute = true
            });
        }

        private void ShowWechat()
        {
            // The embedded resource is only a fallback image; the code panel prefers the qr_url
            // the server returns when creating the recharge.
            ShowQrRechargeForm("WECHAT", "SOLRAVIK.images.wechat.jpg");
        }

        private void ShowAlipay()
        {
            ShowQrRechargeForm("ALIPAY", "SOLRAVIK.images.Alipay_logo.png");
        }

        /// <summary>
        /// Panel width minus 40, clamped: widths under 190 are raised to at least 120, larger ones
        /// capped at 290. Examples: panel 250 gives 210, panel 150 gives 120, panel 400 gives 290.
        /// Before the panel exists the size is 190.
        /// </summary>
        private int GetPaymentQrSize()
        {
            if (pnlBankContent == null)
                return 190;

            int size = Math.Max(0, pnlBankContent.ClientSize.Width - 40);
            if (size < 190)
                return Math.Max(120, size);

            return Math.Min(290, size);
        }

        /// <summary>
        /// Panel width minus 48, at least 220 and at most 320: panel 300 gives 252, panel 500 gives
        /// 320, panel 200 gives 220 even though that is wider than the panel.
        /// </summary>
        private int GetPaymentFormWidth()
        {
            int width = pnlBankContent == null ? paymentFormMaxWidth : Math.Max(220, pnlBankContent.ClientSize.Width - paymentFormSidePadding);
            return Math.Min(paymentFormMaxWidth, width);
        }

        /// <summary>
        /// Fixed 34-pixel height matches the text boxes so the centered label text lines up with
        /// the input text.
        /// </summary>
        private Label CreatePaymentFormLabel(string text, int x, int y, int labelWidth)
        {
            return new Label
            {
                Text = text,
                AutoSize = false,
                Location = new Point(x, y),
                Size = new Size(labelWidth, 34),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(33, 37, 41),
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold)
            };
        }

        private Guna2TextBox CreatePaymentTextBox(string text, bool readOnly)
        {
            Guna2TextBox txt = CreateAccountInfoTextBox(text, readOnly);
            txt.Size = new Size(240, 34);
            txt.TextAlign = HorizontalAlignment.Center;
            txt.Font = new Font("Segoe UI", 10F, FontStyle.Regular);
            return txt;
        }

        /// <summary>
        /// Adds a label and an input side by side straight into pnlBankContent: the label occupies
        /// labelWidth from x and the input starts right after it. The input is returned so the
        /// caller can wire events.
        /// </summary>
        private Guna2TextBox CreatePaymentFieldRow(string label, string text, bool readOnly, int x, int y, int labelWidth, int inputWidth)
        {
            pnlBankContent.Controls.Add(CreatePaymentFormLabel(label, x, y, labelWidth));
            Guna2TextBox txt = CreatePaymentTextBox(text, readOnly);
            txt.Size = new Size(inputWidth, 34);
            txt.Location = new Point(x + labelWidth, y);
            pnlBankContent.Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// Clears the recharge column and builds the amount form. The label column is 30 percent of
        /// the form width: a 320-pixel form gives a 96-pixel label and a 224-pixel input, and left
        /// centers the form in the panel.
        /// </summary>
        private void ShowQrRechargeForm(string method, string qrResource)
        {
            if (pnlBankContent == null)
                return;

            pnlBankContent.SuspendLayout();
            pnlBankContent.Controls.Clear();

            string emailLabel = Lang("STR_EMAIL", "Email");
            int formWidth = GetPaymentFormWidth();
            int labelWidth = formWidth * 30 / 100;
            int inputWidth = formWidth - labelWidth;
            int left = Math.Max(0, (pnlBankContent.ClientSize.Width - formWidth) / 2);
            // Rows are laid out downward from here: title at 20, then USD at 56, CNY at 99, VND at
            // 142 and email at 185, leaving y at 229.
            int y = 20;

            Label lblTitle = new Label
            {
                Text = method,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(0, y),
                Size = new Size(pnlBankContent.ClientSize.Width, 24),
                ForeColor = Color.DarkRed,
                Font = new Font("Segoe UI", 12F, FontStyle.Bold)
            };
            pnlBankContent.Controls.Add(lblTitle);
            y += 36;

            // USD starts at 10; the CNY and VND boxes hold placeholders until rates arrive and the
            // onLoaded callback converts the USD value.
            Guna2TextBox txtUsd = CreatePaymentFieldRow("USD", "10", false, left, y, labelWidth, inputWidth);
            y += 43;
            // CNY and VND are editable so the user can type an amount in either currency and have
            // USD and the other currency derived from it.
            Guna2TextBox txtCny = CreatePaymentFieldRow("CNY", "0.00", false, left, y, labelWidth, inputWidth);
            txtCny.ReadOnly = false;
            y += 43;
            Guna2TextBox txtVnd = CreatePaymentFieldRow("VNĐ", "0", false, left, y, labelWidth, inputWidth);
            txtVnd.ReadOnly = false;
            y += 43;

            // Email comes from the runtime state and is read-only; a null email shows as an empty
            // box.
            Guna2TextBox txtEmail = CreatePaymentFieldRow(emailLabel, RuntimeState.Email ?? "", true, left, y, labelWidth, inputWidth);
            y += 44;

            int btnWidth = inputWidth;
            // The button sits at least 12 pixels below the fields but otherwise is pinned 56
            // pixels above the panel bottom: a 500-pixel-tall panel puts it at 444.
            int btnY = Math.Max(y + 12, pnlBankContent.ClientSize.Height - 56);

            Guna2Button btnNext = new Guna2Button();
            btnNext.Text = Lang("STR_NEXT", "TIẾP THEO");
            btnNext.Size = new Size(btnWidth, 36);
            btnNext.Location = new Point(Math.Max(0, (pnlBankContent.ClientSize.Width - btnWidth) / 2), btnY);
            btnNext.BorderRadius = 5;
            btnNext.FillColor = AccountAccentColor;
            btnNext.ForeColor = Color.White;
            btnNext.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            btnNext.TextAlign = HorizontalAlignment.Center;
            btnNext.Cursor = Cursors.Hand;
            pnlBankContent.Controls.Add(btnNext);

            // Status line under the button; EnsureQrRechargeRatesLoadedAsync writes rate errors
            // here and clears it on success.
            Label lblStatus = new Label
            {
                Text = "",
                AutoSize = false,
                Location = new Point(left, btnY + 42),
                Size = new Size(formWidth, 34),
                TextAlign = ContentAlignment.TopCenter,
                ForeColor = Color.DarkRed,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Regular)
            };
            pnlBankContent.Controls.Add(lblStatus);

            // Each box converts from its own value; the shared syncingQrRechargeAmounts flag stops
            // the writes into the other boxes from triggering further conversions.
            txtUsd.TextChanged += (s, e) => SyncQrRechargeAmounts("USD", txtUsd, txtCny, txtVnd);
            txtCny.TextChanged += (s, e) => SyncQrRechargeAmounts("CNY", txtUsd, txtCny, txtVnd);
            txtVnd.TextChanged += (s, e) => SyncQrRechargeAmounts("VND", txtUsd, txtCny, txtVnd);
            // Not awaited, so the form appears at once. If rates are already cached the USD sync
            // runs immediately; otherwise it runs when the request succeeds.
            EnsureQrRechargeRatesLoadedAsync(lblStatus, () => SyncQrRechargeAmounts("USD", txtUsd, txtCny, txtVnd));

            // Only the USD box is validated and sent, so the amount must lie above 0 and at most
            // 1000; CNY and VND matter only as a way to derive USD.
            btnNext.Click += async (s, e) =>
            {
                decimal amount;
                if (!TryParseUsdAmount(txtUsd.Text, out amount))
                {
                    MessageBox.Show(Lang("STR_PAYPAL_AMOUNT_INVALID", "Please enter a valid amount"));
                    return;
                }

                btnNext.Enabled = false;
                btnNext.Text = "...";

                // On any transport or parse failure the result carries success false, so the
                // single IsApiSuccess check below covers every failure.
                JObject createResult = await CreateQrRechargeAsync(method, amount);
                btnNext.Enabled = true;
                btnNext.Text = Lang("STR_NEXT", "TIẾP THEO");

                if (!IsApiSuccess(createResult))
                {
                    MessageBox.Show(BuildApiErrorMessage(createResult, Lang("STR_RECHARGE_CREATE_FAIL", "Recharge create failed.")));
                    return;
                }

                // Replaces the form with the QR and code panel for the recharge just created.
                ShowQrRechargeCodePanel(method, qrResource, createResult, amount);
            };

            pnlBankContent.ResumeLayout();
        }

        /// <summary>
        /// Reads code and qr_url from the create reply; a missing key yields an empty string. A
        /// blank qr_url falls back to the embedded resource. method is passed both as the title and
        /// as the method used to rebuild the form after finishing.
        /// </summary>
        private void ShowQrRechargeCodePanel(string method, string qrResource, JObject result, decimal amount)
        {
            string code = (result["code"] ?? "").ToString();
            string qrUrl = (result["qr_url"] ?? "").ToString();

            ShowPaymentBox(
                method,
                "",
                "",
                true,
                "",
                string.IsNullOrWhiteSpace(qrUrl) ? qrResource : qrUrl,
                code,
                method,
                amount
            );
        }

        /// <summary>
        /// Amount must parse and satisfy 0 &lt; amount &lt;= 1000: "1000" passes, "1000.01" and "0"
        /// fail. A comma is accepted as the decimal separator.
        /// </summary>
        private bool TryParseUsdAmount(string raw, out decimal amount)
        {
            return decimal.TryParse(
                (raw ?? "").Trim().Replace(",", "."),
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out amount) && amount > 0 && amount <= 1000;
        }

        /// <summary>
        /// Unlike TryParseUsdAmount, zero is accepted so clearing a box to 0 still updates the
        /// others; negatives and text fail, which leaves the other boxes unchanged.
        /// </summary>
        private bool TryParsePaymentAmount(string raw, out decimal amount)
        {
            return decimal.TryParse(
                (raw ?? "").Trim().Replace(",", "."),
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out amount) && amount >= 0;
        }

        /// <summary>
        /// decimals 2 builds the format "0.00" and 0 builds "0", so 7.2 with two decimals becomes
        /// "7.20"; invariant culture keeps a dot separator whatever the system locale.
        /// </summary>
        private string FormatDecimalAmount(decimal amount, int decimals)
        {
            string format = decimals <= 0 ? "0" : "0." + new string('0', decimals);
            return amount.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes only when the text differs, so a box whose text already matches is left untouched
        /// during a sync.
        /// </summary>
        private void SetQrAmountText(Guna2TextBox input, string text)
        {
            if (input.Text != text)
                input.Text = text;
        }

        /// <summary>
        /// With example rates of 7.2 CNY and 25000 VND per USD: USD "10" writes CNY "72.00" and VND
        /// "250000"; CNY "36" gives 5 USD, written "5.00", and VND "125000". The VND value is
        /// computed from the unrounded USD figure, not from the rounded text.
        /// </summary>
        private void SyncQrRechargeAmounts(string source, Guna2TextBox txtUsd, Guna2TextBox txtCny, Guna2TextBox txtVnd)
        {
            // Nothing is converted until both rates are loaded and positive, which also rules out
            // division by zero below.
            if (syncingQrRechargeAmounts || !qrRatesLoaded || qrCnyRate <= 0 || qrVndRate <= 0)
                return;

            // Set before any write so the TextChanged events raised by those writes hit the guard;
            // the finally block clears it on every return path.
            syncingQrRechargeAmounts = true;
            try
            {
                decimal usd;
                if (source == "USD")
                {
                    if (!TryParsePaymentAmount(txtUsd.Text, out usd))
                        return;
                    SetQrAmountText(txtCny, FormatDecimalAmount(usd * qrCnyRate, 2));
                    SetQrAmountText(txtVnd, FormatDecimalAmount(usd * qrVndRate, 0));
                    return;
                }

                decimal input;
                if (source == "CNY")
                {
                    if (!TryParsePaymentAmount(txtCny.Text, out input))
                        return;
                    decimal usdFromCny = input / qrCnyRate;
                    SetQrAmountText(txtUsd, FormatDecimalAmount(usdFromCny, 2));
                    SetQrAmountText(txtVnd, FormatDecimalAmount(usdFromCny * qrVndRate, 0));
                    return;
                }

                if (source == "VND")
                {
                    if (!TryParsePaymentAmount(txtVnd.Text, out input))
                        return;
                    decimal usdFromVnd = input / qrVndRate;
                    SetQrAmountText(txtUsd, FormatDecimalAmount(usdFromVnd, 2));
                    SetQrAmountText(txtCny, FormatDecimalAmount(usdFromVnd * qrCnyRate, 2));
                }
            }
            finally
            {
                syncingQrRechargeAmounts = false;
            }
        }

        /// <summary>
        /// Returns fallback when the key is missing, the text does not parse in the invariant
        /// culture, or the value is not positive, so a bad rate in a reply keeps the previous rate.
        /// </summary>
        private decimal ParseMoneyToken(JObject result, string key, decimal fallback)
        {
            string raw = result == null ? "" : (result[key] ?? "").ToString();
            decimal parsed;
            return decimal.TryParse(
                (raw ?? "").Trim().Replace(",", "."),
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out parsed) && parsed > 0 ? parsed : fallback;
        }

        /// <summary>
        /// Three cases: rates already cached, so onLoaded runs at once; a request already in
        /// flight, so this call returns without registering its callback; otherwise it requests
        /// rates for 1 USD and stores them.
        /// </summary>
        private async Task EnsureQrRechargeRatesLoadedAsync(Label lblStatus, Action onLoaded)
        {
            if (qrRatesLoaded)
            {
                if (onLoaded != null)
                    onLoaded();
                return;
            }

            if (qrRatesLoading)
                return;

            int seq = ++qrRateRequestSeq;
            qrRatesLoading = true;
            JObject result = await LoadQrRechargeRatesAsync(1M);
            // Cleared before the sequence check so a discarded reply cannot leave the loading flag
            // stuck on.
            qrRatesLoading = false;

            if (seq != qrRateRequestSeq)
                return;

            if (IsApiSuccess(result))
            {
                qrCnyRate = ParseMoneyToken(result, "rate_cny", qrCnyRate);
                qrVndRate = ParseMoneyToken(result, "rate_vnd", qrVndRate);
                // Marked loaded only when both rates are positive; otherwise the next form shown
                // tries again.
                qrRatesLoaded = qrCnyRate > 0 && qrVndRate > 0;
                if (lblStatus != null)
                    lblStatus.Text = "";
                if (onLoaded != null)
                    onLoaded();
                return;
            }

            // On failure the message goes to the form's status line and the rates stay unloaded,
            // so showing the form again retries.
            if (lblStatus != null)
                lblStatus.Text = BuildApiErrorMessage(result, Lang("STR_RATE_ERROR", "Rate error"));
        }

        /// <summary>
        /// Posts the amount as "1.00" to the primary rates endpoint. On any non-success reply it
        /// logs the primary message (truncated to 120 characters) and repeats the same request on
        /// the admin endpoint, returning that second result whatever it is.
        /// </summary>
        private async Task<JObject> LoadQrRechargeRatesAsync(decimal amount)
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "amount", amount.ToString("0.00", CultureInfo.InvariantCulture) }
            };

            JObject result = await PostPaymentJsonAsync("/dataload-ajax/payment/qqwechatrates", values);
            if (IsApiSuccess(result))
                return result;

            string primaryMessage = result == null ? "" : (result["message"] ?? "").ToString();
            WritePaymentLog("RATES_FALLBACK amount=" + amount.ToString("0.00", CultureInfo.InvariantCulture) + " primary_message=" + SafePaymentLogValue(primaryMessage, 120));

            return await PostPaymentJsonAsync("/admin/dataload-ajax/dataadd/qqwechatrates", values);
        }

        /// <summary>
        /// The API expects "QQPAY" where this UI says ALIPAY; every other method name is sent as it
        /// stands.
        /// </summary>
        private async Task<JObject> CreateQrRechargeAsync(string method, decimal amount)
        {
            string apiMethod = method == "ALIPAY" ? "QQPAY" : method;
            return await PostPaymentJsonAsync("/dataload-ajax/payment/createqqwechatrecharge", new Dictionary<string, string>
            {
                { "method", apiMethod },
                { "amount", amount.ToString("0.00", CultureInfo.InvariantCulture) }
            });
        }

        /// <summary>
        /// code is the text of the read-only code box on the QR panel, and amount is the USD amount
        /// validated on the form, sent with two decimals.
        /// </summary>
        private async Task<JObject> FinishQrRechargeAsync(string code, decimal amount)
        {
            return await PostPaymentJsonAsync("/dataload-ajax/payment/finishqqwechatrecharge", new Dictionary<string, string>
            {
                { "code", code },
                { "amount", amount.ToString("0.00", CultureInfo.InvariantCulture) }
            });
        }

        /// <summary>
        /// Each call builds a new HttpClient with a 20-second timeout and the X-Requested-With
        /// header. Base fields email, toolstoken and hwid, each null turned into "", are merged
        /// with extraValues, where an extra key overwrites a base key of the same name. A 2xx
        /// non-empty JSON body is returned as parsed; every other outcome becomes an object with
        /// success false, message STR_API_ERROR and the details in api_raw.
        /// </summary>
        private async Task<JObject> PostPaymentJsonAsync(string path, Dictionary<string, string> extraValues)
        {
            string url = DomainHelper.BuildUrl(path);
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);
                    client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");

                    var values = new Dictionary<string, string>();
                    values.Add("email", RuntimeState.Email ?? "");
                    values.Add("toolstoken", RuntimeState.ToolToken ?? "");
                    values.Add("hwid", RuntimeState.HWID ?? "");
                    foreach (var item in extraValues)
                        values[item.Key] = item.Value;

                    // BuildPaymentLogValues masks the token, HWID and email, so only their lengths
                    // and presence reach the log file.
                    WritePaymentLog("BEGIN path=" + path + " url=" + url + " values=" + BuildPaymentLogValues(values));
                    var response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string result = ((await response.Content.ReadAsStringAsync()) ?? "").Trim();
                    WritePaymentLog("END path=" + path + " status=" + (int)response.StatusCode + " body_len=" + result.Length.ToString() + " body_preview=" + SafePaymentLogValue(result, 500));

                    // A non-success status or blank body yields a failure object whose api_raw
                    // holds the status code, URL and body; BuildApiErrorMessage shows that text to
                    // the user.
                    if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(result))
                        return JObject.FromObject(new { success = false, message = "STR_API_ERROR", api_raw = "HTTP " + (int)response.StatusCode + " " + url + Environment.NewLine + result });

                    // A 2xx response whose body is not valid JSON is logged as PARSE_FAIL and
                    // returned as a failure object with the raw body.
                    try
                    {
                        return JObject.Parse(result);
                    }
                    catch (Exception ex)
                    {
                        WritePaymentLog("PARSE_FAIL path=" + path + " error=" + SafePaymentLogValue(ex.GetType().Name + ": " + ex.Message, 300));
                        return JObject.FromObject(new { success = false, message = "STR_API_ERROR", api_raw = url + Environment.NewLine + result });
                    }
                }
            }
            catch (Exception ex)
            {
                WritePaymentLog("EX path=" + path + " error=" + SafePaymentLogValue(ex.GetType().Name + ": " + ex.Message, 500));
                return JObject.FromObject(new { success = false, message = "STR_API_ERROR", api_raw = url + Environment.NewLine + ex.Message });
            }
        }

        /// <summary>
        /// Appends to a log file in the startup folder, or the app domain base folder when that is
        /// blank. Every exception is swallowed so logging can never break a payment call.
        /// </summary>
        private void WritePaymentLog(string message)
        {
            try
            {
                string baseDir = Application.StartupPath;
                if (string.IsNullOrWhiteSpace(baseDir))
                    baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string file = Path.Combine(baseDir, "solravik_payment_log.txt");

                // Millisecond timestamps in the invariant culture; one entry per line because the
                // messages pass through SafePaymentLogValue.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message + Environment.NewLine;
                File.AppendAllText(file, line, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces entries like
        /// "email_present=1,email_len=17;toolstoken_len=32;hwid_len=40;amount=10.00" joined by
        /// semicolons. Key matching is case-insensitive, and any other value is escaped and cut at
        /// 160 characters.
        /// </summary>
        private string BuildPaymentLogValues(Dictionary<string, string> values)
        {
            List<string> parts = new List<string>();
            foreach (var item in values)
            {
                string key = item.Key ?? "";
                string value = item.Value ?? "";
                if (string.Equals(key, "toolstoken", StringComparison.OrdinalIgnoreCase))
                    parts.Add("toolstoken_len=" + value.Length.ToString());
                else if (string.Equals(key, "hwid", StringComparison.OrdinalIgnoreCase))
                    parts.Add("hwid_len=" + value.Length.ToString());
                else if (string.Equals(key, "email", StringComparison.OrdinalIgnoreCase))
                    parts.Add("email_present=" + (string.IsNullOrWhiteSpace(value) ? "0" : "1") + ",email_len=" + value.Length.ToString());
                else
                    parts.Add(key + "=" + SafePaymentLogValue(value, 160));
            }
            return string.Join(";", parts.ToArray());
        }

        /// <summary>
        /// Escapes CR and LF into the literal text \r and \n so each log entry stays on one line,
        /// and turns tabs into spaces. Longer text is cut to maxLength and gets "..." appended: a
        /// 600-character body with a maximum of 500 becomes 503 characters. Null becomes "".
        /// </summary>
        private string SafePaymentLogValue(string value, int maxLength)
        {
            if (value == null)
                return "";
            string compact = value.Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", " ");
            if (compact.Length <= maxLength)
                return compact;
            return compact.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// A JSON boolean true prints as "True" through JToken.ToString, so the comparison ignores
        /// case; a string "true" is accepted too. A null result or missing key counts as failure.
        /// </summary>
        private bool IsApiSuccess(JObject result)
        {
            return result != null && string.Equals((result["success"] ?? "").ToString(), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the token's text as is, or fallback when the key is missing or blank.
        /// </summary>
        private string FormatMoneyToken(JObject result, string key, string fallback)
        {
            string raw = result == null ? "" : (result[key] ?? "").ToString();
            return string.IsNullOrWhiteSpace(raw) ? fallback : raw;
        }

        /// <summary>
        /// The message key is translated through ApiMessage and the api_raw details follow on a new
        /// line, so a transport failure shows the STR_API_ERROR text followed by the status line,
        /// URL and body built in PostPaymentJsonAsync.
        /// </summary>
        private string BuildApiErrorMessage(JObject result, string fallback)
        {
            string key = result == null ? "" : (result["message"] ?? "").ToString();
            string message = ApiMessage(key, fallback);

            string raw = result == null ? "" : (result["api_raw"] ?? "").ToString();
            if (!string.IsNullOrWhiteSpace(raw))
                message += Environment.NewLine + raw;

            return message;
        }

        /// <summary>
        /// Clears the recharge column and adds a title. A QR picture is added only when qrResource
        /// is non-empty, and the code box, note and finish button only when showOpenApp is true and
        /// the QR exists. The stack runs QR at y 20, code box 5 below it, note 4 below that, button
        /// 6 below the note; a 290-pixel QR puts the code box at 315, the note at 351 and the
        /// button at 385.
        /// </summary>
        private void ShowPaymentBox(
    string title,
    string subtitle,
    string body,
    bool showOpenApp = false,
    string appUrl = "",
    string qrResource = "",
    string payContent = "",
    string method = "",
    decimal amount = 0)
        {
            if (pnlBankContent == null)
                return;

            // Layout is suspended for the rebuild, and the finally block resumes it even if
            // building a control throws.
            pnlBankContent.SuspendLayout();
            try
            {
                pnlBankContent.Controls.Clear();

                Label lblTitle = new Label();
                lblTitle.Text = title;
                lblTitle.AutoSize = false;
                lblTitle.TextAlign = ContentAlignment.MiddleCenter;
                lblTitle.Location = new Point(0, 5);
                lblTitle.Size = new Size(pnlBankContent.Width, 24);
                lblTitle.ForeColor = Color.DarkRed;
                lblTitle.Font = new Font("Segoe UI", 12, FontStyle.Bold);
                pnlBankContent.Controls.Add(lblTitle);

                PictureBox picQR = null;

                if (!string.IsNullOrEmpty(qrResource))
                {
                    picQR = new PictureBox();

                    int qrSizeValue = GetPaymentQrSize();
                    picQR.Size = new Size(qrSizeValue, qrSizeValue);

                    picQR.Location = new Point(
                        (pnlBankContent.Width - picQR.Width) / 2,
                        20
                    );

                    picQR.SizeMode = PictureBoxSizeMode.Zoom;

                    // Loads from a URL asynchronously or from an embedded resource synchronously,
                    // depending on the string's prefix.
                    LoadPaymentQrImage(picQR, qrResource);

                    pnlBankContent.Controls.Add(picQR);
                }

                // With showOpenApp but no QR nothing else is added, since the controls below are
                // positioned from picQR.Bottom.
                if (showOpenApp && picQR != null)
                {
                    Guna2TextBox txtContent = new Guna2TextBox();
                    // payContent is the recharge code from the create reply; the finish request
                    // later sends whatever text this box holds.
                    txtContent.Text = payContent;
                    txtContent.ReadOnly = true;
                    txtContent.Size = new Size(240, 32);
                    txtContent.BorderRadius = 6;
                    txtContent.BorderThickness = 1;
                    txtContent.BorderColor = Color.FromArgb(206, 212, 218);
                    txtContent.FillColor = Color.White;
                    txtContent.BackColor = Color.White;
                    txtContent.ForeColor = Color.FromArgb(33, 37, 41);
                    txtContent.Font = new Font("Segoe UI", 9f, FontStyle.Regular);
                    txtContent.TextAlign = HorizontalAlignment.Left;
                    txtContent.TextOffset = new Point(8, 0);
                    txtContent.IconRight = BootstrapIcon("copy-light", Color.DarkRed);
                    txtContent.IconRightSize = new Size(14, 14);
                    txtContent.IconRightOffset = new Point(8, 0);
                    txtContent.IconRightCursor = Cursors.Hand;
                    txtContent.Margin = new Padding(0);
                    txtContent.Cursor = Cursors.Default;
                    txtContent.Location = new Point(
                        (pnlBankContent.Width - txtContent.Width) / 2,
                        picQR.Bottom + 5
                    );
                    // Copies the code to the clipboard and swaps the copy icon for a green check
                    // for one second.
                    txtContent.IconRightClick += (s, e) =>
                    {
                        Clipboard.SetText(txtContent.Text);
                        txtContent.IconRight = BootstrapIcon("check-light", Color.SeaGreen);

                        // This is the WinForms timer, which ticks on the UI thread, so the tick
                        // handler can change the icon directly; it stops and disposes itself after
                        // the first tick.
                        Timer t = new Timer();
                        t.Interval = 1000;
                        t.Tick += (s2, e2) =>
                        {
                            txtContent.IconRight = BootstrapIcon("copy-light", Color.DarkRed);
                            t.Stop();
                            t.Dispose();
                        };
                        t.Start();
                    };
                    pnlBankContent.Controls.Add(txtContent);

                    Label lblNote = new Label();
                    lblNote.Text = Lang("STR_QR_PAY_INSTRUCTION", "Hãy quét mã thanh toán. Sau khi thanh toán thành công hãy ấn nút hoàn tất.");
                    lblNote.AutoSize = false;
                    lblNote.Size = new Size(260, 28);
                    lblNote.Location = new Point(
                        (pnlBankContent.Width - lblNote.Width) / 2,
                        txtContent.Bottom + 4
                    );
                    lblNote.TextAlign = ContentAlignment.MiddleCenter;
                    lblNote.ForeColor = Color.FromArgb(90, 90, 90);
                    lblNote.Font = new Font("Segoe UI", 8f, FontStyle.Regular);
                    pnlBankContent.Controls.Add(lblNote);

                    Button btnFinish = new Button();
                    btnFinish.Text = Lang("STR_COMPLETE", "Hoàn thành");
                    btnFinish.Size = new Size(150, 36);
                    btnFinish.Location = new Point(
                        (pnlBankContent.Width - btnFinish.Width) / 2,
                        lblNote.Bottom + 6
                    );
                    btnFinish.FlatStyle = FlatStyle.Flat;
                    btnFinish.FlatAppearance.BorderSize = 0;
                    btnFinish.BackColor = Color.FromArgb(33, 37, 41);
                    btnFinish.ForeColor = Color.White;
                    btnFinish.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                    btnFinish.UseVisualStyleBackColor = false;
                    btnFinish.Cursor = Cursors.Hand;

                    // Disables the button during the request and re-enables it before checking the
                    // result. On success the support dialog is modal, so the form is rebuilt only
                    // after the dialog closes.
                    btnFinish.Click += async (s, e) =>
                    {
                        btnFinish.Enabled = false;
                        btnFinish.Text = "...";

                        JObject result = await FinishQrRechargeAsync(txtContent.Text, amount);

                        btnFinish.Enabled = true;
                        btnFinish.Text = Lang("STR_COMPLETE", "Hoàn thành");

                        if (IsApiSuccess(result))
                        {
                            ShowQrRechargeCompleteDialog("WECHAT", result);
                            ShowQrRechargeForm(method, qrResource);
                        }
                        else
                        {
                            MessageBox.Show(BuildApiErrorMessage(result, Lang("STR_RECHARGE_FINISH_FAIL", "Failed to finish recharge request.")));
                        }
                    };

                    pnlBankContent.Controls.Add(btnFinish);
                }
            }
            finally
            {
                pnlBankContent.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Modal dialog showing one of two support QR codes from the finish reply, preferring
        /// support_qr_1. In the 320x380 client area the 260-pixel QR sits at x 30 and y 48, and the
        /// two 110-pixel buttons at x 44 and 166 leave 44 pixels on each side. The using block
        /// disposes the form after ShowDialog returns.
        /// </summary>
        private void ShowQrRechargeCompleteDialog(string title, JObject result)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = Lang("STR_SUPPORT_1", "Hỗ trợ 1");
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;
                dialog.ClientSize = new Size(paymentFormMaxWidth, 380);
                dialog.BackColor = Color.White;

                Label lblTitle = new Label();
                lblTitle.Text = title;
                lblTitle.AutoSize = false;
                lblTitle.TextAlign = ContentAlignment.MiddleCenter;
                lblTitle.Location = new Point(0, 12);
                lblTitle.Size = new Size(dialog.ClientSize.Width, 24);
                lblTitle.ForeColor = AccountAccentColor;
                lblTitle.Font = new Font("Segoe UI", 11, FontStyle.Bold);
                dialog.Controls.Add(lblTitle);

                // result is non-null here because the caller only reaches this after IsApiSuccess
                // returned true.
                string supportQr1 = (result["support_qr_1"] ?? "").ToString();
                string supportQr2 = (result["support_qr_2"] ?? "").ToString();
                string previewQr = !string.IsNullOrWhiteSpace(supportQr1) ? supportQr1 : supportQr2;
                // The caption follows whichever QR is previewed; when both values are blank the
                // caption shows the second label and LoadPaymentQrImage leaves the picture empty.
                dialog.Text = !string.IsNullOrWhiteSpace(supportQr1) ? Lang("STR_SUPPORT_1", "Hỗ trợ 1") : Lang("STR_SUPPORT_2", "Hỗ trợ 2");
                PictureBox picQR = new PictureBox
                {
                    Size = new Size(260, 260),
                    Location = new Point((dialog.ClientSize.Width - 260) / 2, paymentFormSidePadding),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    BackColor = Color.White
                };
                LoadPaymentQrImage(picQR, previewQr);
                dialog.Controls.Add(picQR);

                Button btnSupport1 = new Button();
                btnSupport1.Text = Lang("STR_SUPPORT_1", "Hỗ trợ 1");
                btnSupport1.Size = new Size(110, 30);
                btnSupport1.Location = new Point(44, 316);
                btnSupport1.BackColor = AccountAccentColor;
                btnSupport1.ForeColor = Color.White;
                btnSupport1.FlatStyle = FlatStyle.Flat;
                btnSupport1.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                // Each button is enabled only when its QR value is non-blank, so a click always
                // has an image source to load.
                btnSupport1.Enabled = !string.IsNullOrWhiteSpace(supportQr1);
                btnSupport1.FlatAppearance.BorderSize = 0;
                btnSupport1.Click += (s, e) =>
                {
                    dialog.Text = Lang("STR_SUPPORT_1", "Hỗ trợ 1");
                    LoadPaymentQrImage(picQR, supportQr1);
                };
                dialog.Controls.Add(btnSupport1);

                Button btnSupport2 = new Button();
                btnSupport2.Text = Lang("STR_SUPPORT_2", "Hỗ trợ 2");
                btnSupport2.Size = new Size(110, 30);
                btnSupport2.Location = new Point(166, 316);
                btnSupport2.BackColor = AccountAccentColor;
                btnSupport2.ForeColor = Color.White;
                btnSupport2.FlatStyle = FlatStyle.Flat;
                btnSupport2.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                btnSupport2.Enabled = !string.IsNullOrWhiteSpace(supportQr2);
                btnSupport2.FlatAppearance.BorderSize = 0;
                btnSupport2.Click += (s, e) =>
                {
                    dialog.Text = Lang("STR_SUPPORT_2", "Hỗ trợ 2");
                    LoadPaymentQrImage(picQR, supportQr2);
                };
                dialog.Controls.Add(btnSupport2);

                dialog.ShowDialog(this);
            }
        }

        private void LoadPaymentQrImage(PictureBox picQR, string qrResource)
        {
            if (picQR == null || string.IsNullOrWhiteSpace(qrResource))
                return;

            if (qrResource.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                qrResource.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    picQR.LoadAsync(qrResource);
                }
                catch
                {
                }
                return;
            }

            Assembly assembly = Assembly.GetExecutingAssembly();
            // The image is copied into a bitmap before the stream closes, since GDI+ images need
            // their stream for their lifetime.
            using (Stream stream = assembly.GetManifestResourceStream(qrResource))
            {
                if (stream != null)
                {
                    using (Image img = Image.FromStream(stream))
                    {
                        picQR.Image = new Bitmap(img);
                    }
                }
            }
        }

        /// <summary>
        /// The label sits 7 pixels lower than the 35-pixel box so their text lines up vertically.
        /// The box is read-only and anchored left and right so it stretches with the panel; the
        /// return value is y plus 41.
        /// </summary>
        private int CreateAccountInputRow(Panel accountBody, string label, string value, int leftTitleX, int leftValueX, int y, Color valueColor, bool bold)
        {
            accountBody.Controls.Add(CreateInfoTitleLabel(label, leftTitleX, y + 7));

            Guna2TextBox txt = CreateAccountInfoTextBox(value, true);
            txt.ForeColor = valueColor;
            txt.Font = new Font("Segoe UI", 10.5f, bold ? FontStyle.Bold : FontStyle.Regular);
            txt.Location = new Point(leftValueX, y);
            txt.Size = new Size(GetAccountInputWidth(accountBody, leftValueX), 35);
            txt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            accountBody.Controls.Add(txt);

            return y + 41;
        }

        private int GetAccountInputX(Panel accountBody)
        {
            if (accountBody == null)
                return 150;
            return Math.Max(150, accountBody.ClientSize.Width / 4);
        }

        /// <summary>
        /// Fills the body up to 25 pixels from its right edge with a 260-pixel minimum: an
        /// 800-pixel body with the value column at 200 gives 575.
        /// </summary>
        private int GetAccountInputWidth(Panel accountBody, int leftValueX)
        {
            if (accountBody == null)
                return 360;
            return Math.Max(260, accountBody.ClientSize.Width - leftValueX - 25);
        }

        private int RenderAccountRoleRow(Panel accountBody, int leftTitleX, int leftValueX, int y, int phanQuyen)
        {
            AccountRoleInfo roleInfo = GetRoleInfo(phanQuyen);
            return CreateAccountInputRow(accountBody, Lang("STR_ACC_ROLE", "Role"), roleInfo.Text, leftTitleX, leftValueX, y, roleInfo.Color, true);
        }

        private int RenderAccountExpireRow(Panel accountBody, int leftTitleX, int leftValueX, int y, int phanQuyen, string hethan)
        {
            string expireText = FormatAccountExpire(phanQuyen, hethan);
            return CreateAccountInputRow(accountBody, Lang("STR_ACC_EXPIRE", "Expire Date"), expireText, leftTitleX, leftValueX, y, Color.FromArgb(33, 37, 41), false);
        }

        /// <summary>
        /// Returns the parsed code when the field is an integer; otherwise, including an empty
        /// field, falls back to the role held in RuntimeState.
        /// </summary>
        private int ParseAccountRole(string value)
        {
            int parsed;
            if (int.TryParse((value ?? "").Trim(), out parsed))
                return parsed;
            return RuntimeState.PhanQuyen;
        }

        /// <summary>
        /// Exact matches only: 15, 20, 30, 40 and 50 each get their own label and color, and every
        /// other value, zero and negatives included, shows the member label.
        /// </summary>
        private AccountRoleInfo GetRoleInfo(int phanQuyen)
        {
            if (phanQuyen == 15)
                return new AccountRoleInfo(Lang("STR_ROLE_TEST", "Game Tester"), Color.FromArgb(111, 66, 193));
            if (phanQuyen == 20)
                return new AccountRoleInfo(Lang("STR_ROLE_REGULAR_CUSTOMER", "Regular customer"), Color.FromArgb(0, 177, 7));
            if (phanQuyen == 30)
                return new AccountRoleInfo(Lang("STR_ROLE_SUPPORT", "Support"), Color.FromArgb(0, 166, 195));
            if (phanQuyen == 40)
                return new AccountRoleInfo(Lang("STR_ROLE_MANAGER", "Manager"), Color.Red);
            if (phanQuyen == 50)
                return new AccountRoleInfo(Lang("STR_ROLE_ADMIN", "Administrator"), Color.FromArgb(235, 121, 0));
            return new AccountRoleInfo(Lang("STR_ROLE_MEMBER", "Member"), Color.FromArgb(33, 37, 41));
        }

        private struct AccountRoleInfo
        {
            public readonly string Text;
            public readonly Color Color;

            public AccountRoleInfo(string text, Color color)
            {
                Text = text;
                Color = color;
            }
        }

        /// <summary>
        /// Any role code above 10, or a blank hethan, shows the permanent label. Otherwise hethan
        /// is parsed with the current culture and shown as hours:minutes day/month/year; a value
        /// that does not parse is shown as received.
        /// </summary>
        private string FormatAccountExpire(int phanQuyen, string hethan)
        {
            if (phanQuyen > 10 || string.IsNullOrWhiteSpace(hethan))
                return Lang("STR_PERMANENT", "Permanent");

            DateTime parsed;
            if (DateTime.TryParse(hethan, out parsed))
                return parsed.ToString("HH:mm dd/MM/yyyy");

            return hethan;
        }

        /// <summary>
        /// Shared base for every text box on the page; callers override the size, font or colors
        /// they need. Read-only boxes get the default cursor instead of the text cursor.
        /// </summary>
        private Guna2TextBox CreateAccountInfoTextBox(string text, bool readOnly)
        {
            return new Guna2TextBox
            {
                Text = text,
                ReadOnly = readOnly,
                Size = new Size(260, 35),
                BorderRadius = 4,
                BorderThickness = 1,
                BorderColor = Color.FromArgb(118, 118, 118),
                BackColor = Color.White,
                FillColor = Color.White,
                ForeColor = Color.FromArgb(33, 37, 41),
                Font = new Font("Segoe UI", 10.5f, FontStyle.Regular),
                Margin = new Padding(0),
                Cursor = readOnly ? Cursors.Default : Cursors.IBeam
            };
        }

        /// <summary>
        /// An existing HWID is shown read-only at full width with no buttons, and the method stops
        /// there. Without one the box is editable and narrowed by 110 pixels, room for the 64-pixel
        /// fill button, the 32-pixel add button and two 5-pixel gaps, which total 106.
        /// </summary>
        private void RenderHwidControls(Panel accountBody, int leftTitleX, int leftValueX, int y, string hwid)
        {
            accountBody.Controls.Add(CreateInfoTitleLabel(Lang("STR_ACC_HWID", "HWID"), leftTitleX, y + 7));

            bool hasHwid = !string.IsNullOrWhiteSpace(hwid);
            Guna2TextBox txtHwid = CreateAccountInfoTextBox(hwid, hasHwid);
            txtHwid.Location = new Point(leftValueX, y);
            int inputWidth = GetAccountInputWidth(accountBody, leftValueX);
            txtHwid.Size = hasHwid ? new Size(GetAccountInputWidth(accountBody, leftValueX), 35) : new Size(Math.Max(125, inputWidth - 110), 35);
            txtHwid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            accountBody.Controls.Add(txtHwid);

            if (hasHwid)
                return;

            Guna2Button btnFill = CreateHwidFillButton();
            btnFill.Location = new Point(txtHwid.Right + 5, y);
            btnFill.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnFill.Click += (s, e) =>
            {
                // Copies this machine's HWID from the runtime state into the box; the user still
                // confirms with the add button.
                txtHwid.Text = RuntimeState.HWID ?? "";
            };
            accountBody.Controls.Add(btnFill);

            Guna2Button btnAdd = CreateHwidAddButton();
            btnAdd.Location = new Point(btnFill.Right + 5, y);
            btnAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Requires a non-blank value and an OK in the confirmation. This endpoint reports
            // success through an "ok" flag rather than "success", so the check is done inline
            // instead of with IsApiSuccess. On success BuildUI re-fetches the account, which now
            // shows the HWID read-only.
            btnAdd.Click += async (s, e) =>
            {
                string newHwid = (txtHwid.Text ?? "").Trim();
                if (string.IsNullOrWhiteSpace(newHwid))
                {
                    MessageBox.Show(Lang("STR_HWID_EMPTY", "Please enter HWID."));
                    return;
                }

                string confirm = Lang("STR_HWID_ADD_CONFIRM", "Are you sure you want to use this HWID as the default? This HWID cannot be changed in the future. Please confirm.");
                if (MessageBox.Show(confirm, Lang("STR_CONFIRM", "Confirm"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    return;

                btnAdd.Enabled = false;
                btnAdd.Text = "...";

                JObject result = await AddHwidAsync(newHwid);
                bool ok = result != null && string.Equals((result["ok"] ?? "").ToString(), "true", StringComparison.OrdinalIgnoreCase);
                if (ok)
                {
                    MessageBox.Show(Lang("STR_HWID_ADD_SUCCESS", "HWID updated successfully."));
                    BuildUI();
                    return;
                }

                MessageBox.Show(BuildHwidErrorMessage(result));
                // Re-enabled only after a failure; on success the whole page, this button
                // included, is replaced by BuildUI.
                btnAdd.Enabled = true;
                btnAdd.Text = "+";
            };
            accountBody.Controls.Add(btnAdd);
        }

        private Guna2Button CreateHwidFillButton()
        {
            return new Guna2Button
            {
                Text = "HWID",
                Size = new Size(64, 35),
                BorderRadius = 5,
                BorderThickness = 1,
                BorderColor = AccountAccentColor,
                FillColor = AccountAccentColor,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 8, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center,
                Cursor = Cursors.Hand
            };
        }

        private Guna2Button CreateHwidAddButton()
        {
            return new Guna2Button
            {
                Text = "+",
                Size = new Size(32, 35),
                BorderRadius = 5,
                BorderThickness = 1,
                BorderColor = Color.SeaGreen,
                FillColor = Color.SeaGreen,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center,
                Padding = new Padding(0),
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Unlike the first HWID, this row is always editable and always has both buttons, even
        /// when a HWID 2 is already set.
        /// </summary>
        private void RenderHwid2Controls(Panel accountBody, int leftTitleX, int leftValueX, int y, string hwid2)
        {
            accountBody.Controls.Add(CreateInfoTitleLabel(Lang("STR_ACC_HWID2", "HWID 2"), leftTitleX, y + 7));

            Guna2TextBox txtHwid2 = CreateAccountInfoTextBox(hwid2, false);
            txtHwid2.Location = new Point(leftValueX, y);
            int inputWidth = GetAccountInputWidth(accountBody, leftValueX);
            txtHwid2.Size = new Size(Math.Max(125, inputWidth - 110), 35);
            txtHwid2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            accountBody.Controls.Add(txtHwid2);

            Guna2Button btnFill = CreateHwidFillButton();
            btnFill.Location = new Point(txtHwid2.Right + 5, y);
            btnFill.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnFill.Click += (s, e) =>
            {
                txtHwid2.Text = RuntimeState.HWID ?? "";
            };
            accountBody.Controls.Add(btnFill);

            Guna2Button btnAdd = CreateHwidAddButton();
            btnAdd.Location = new Point(btnFill.Right + 5, y);
            btnAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnAdd.Click += async (s, e) =>
            {
                string newHwid2 = (txtHwid2.Text ?? "").Trim();
                if (string.IsNullOrWhiteSpace(newHwid2))
                {
                    MessageBox.Show(Lang("STR_HWID2_EMPTY", "Please enter HWID 2."));
                    return;
                }

                // The price is formatted with "0.##" in the invariant culture, so 20 appears as
                // "20" and a price such as 20.5 would show as "20.5".
                string confirm = string.Format(
                    Lang("STR_HWID2_ADD_CONFIRM", "Adding HWID 2 costs {0} USD. Continue?"),
                    AddHwid2Price.ToString("0.##", CultureInfo.InvariantCulture)
                );
                if (MessageBox.Show(confirm, Lang("STR_CONFIRM", "Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                btnAdd.Enabled = false;
                btnAdd.Text = "...";

                JObject result = await AddHwid2Async(newHwid2);
                bool ok = result != null && string.Equals((result["ok"] ?? "").ToString(), "true", StringComparison.OrdinalIgnoreCase);
                if (ok)
                {
                    MessageBox.Show(Lang("STR_HWID2_ADD_SUCCESS", "HWID 2 added successfully."));
                    BuildUI();
                    return;
                }

                MessageBox.Show(BuildHwid2ErrorMessage(result));
                btnAdd.Enabled = true;
                btnAdd.Text = "+";
            };
            accountBody.Controls.Add(btnAdd);
        }

        /// <summary>
        /// Posts the action name with email and token. The body must start with "OK|", ignoring
        /// case, and is split on '|', so element 0 is the marker: a reply
        /// "OK|name|mail|5|1|0|hw|12" yields eight fields. Any exception, non-success status or
        /// other prefix returns null.
        /// </summary>
        private async Task<string[]> GetAccountInfo()
        {
            var apiTimer = PerformanceLog.StartTimer();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);

                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("action", "gettoolsaccountinfo");
                    values.Add("email", RuntimeState.Email);
                    values.Add("toolstoken", RuntimeState.ToolToken);

                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/register/gettoolsaccountinfo");
                    var response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string result = ((await response.Content.ReadAsStringAsync()) ?? "").Trim();
                    // Logs elapsed time, status code and body length after the body is read and
                    // before either check, so failed responses are logged too.
                    PerformanceLog.Write("event=account_api elapsed_ms=" + apiTimer.ElapsedMilliseconds + " delay_ms=0 status_code=" + (int)response.StatusCode + " body_bytes=" + result.Length + " controls=" + PerformanceLog.CountControls(this));

                    if (!response.IsSuccessStatusCode)
                        return null;

                    if (!result.StartsWith("OK|", StringComparison.OrdinalIgnoreCase))
                        return null;

                    return result.Split('|');
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same request pattern as PostPaymentJsonAsync but with its own endpoint, no logging, no
        /// hwid base field, and failure objects that use "ok" false to match this endpoint's
        /// success flag.
        /// </summary>
        private async Task<JObject> AddHwidAsync(string hwid)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);

                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("email", RuntimeState.Email);
                    values.Add("toolstoken", RuntimeState.ToolToken);
                    values.Add("hwid", hwid);

                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/register/addtoolshwid");
                    var response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string result = ((await response.Content.ReadAsStringAsync()) ?? "").Trim();
                    if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(result))
                        return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = result });

                    try
                    {
                        return JObject.Parse(result);
                    }
                    catch
                    {
                        return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = result });
                    }
                }
            }
            catch (Exception ex)
            {
                return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = ex.Message });
            }
        }

        /// <summary>
        /// Mirrors AddHwidAsync with the field name hwid2 and the HWID 2 endpoint; failures
        /// likewise become objects with ok false and details in api_raw.
        /// </summary>
        private async Task<JObject> AddHwid2Async(string hwid2)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);

                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("email", RuntimeState.Email);
                    values.Add("toolstoken", RuntimeState.ToolToken);
                    values.Add("hwid2", hwid2);

                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/register/addtoolshwid2");
                    var response = await client.PostAsync(url, new FormUrlEncodedContent(values));
                    string result = ((await response.Content.ReadAsStringAsync()) ?? "").Trim();
                    if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(result))
                        return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = result });

                    try
                    {
                        return JObject.Parse(result);
                    }
                    catch
                    {
                        return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = result });
                    }
                }
            }
            catch (Exception ex)
            {
                return JObject.FromObject(new { ok = false, message = "STR_API_ERROR", api_raw = ex.Message });
            }
        }

        /// <summary>
        /// Same shape as BuildApiErrorMessage with a fixed HWID fallback: translated message key,
        /// then api_raw on a new line when present.
        /// </summary>
        private string BuildHwidErrorMessage(JObject result)
        {
            string fallback = Lang("STR_HWID_ADD_FAIL", "Failed to update HWID.");
            string key = result == null ? "" : (result["message"] ?? "").ToString();
            string message = ApiMessage(key, fallback);

            string raw = result == null ? "" : (result["api_raw"] ?? "").ToString();
            if (!string.IsNullOrWhiteSpace(raw))
                message += Environment.NewLine + raw;

            return message;
        }

        private string BuildHwid2ErrorMessage(JObject result)
        {
            string fallback = Lang("STR_HWID2_ADD_FAIL", "Failed to add HWID 2.");
            string key = result == null ? "" : (result["message"] ?? "").ToString();
            string message = ApiMessage(key, fallback);

            string raw = result == null ? "" : (result["api_raw"] ?? "").ToString();
            if (!string.IsNullOrWhiteSpace(raw))
                message += Environment.NewLine + raw;

            return message;
        }

        /// <summary>
        /// A blank key returns the fallback without calling Lang; otherwise the key is translated
        /// with the fallback as default, and a blank translation also returns the fallback.
        /// </summary>
        private string ApiMessage(string key, string fallback)
        {
            if (string.IsNullOrWhiteSpace(key))
                return fallback;

            string message = Lang(key, fallback);
            return string.IsNullOrWhiteSpace(message) ? fallback : message;
        }

        private Label CreateInfoTitleLabel(string text, int x, int y)
        {
            return new Label
            {
                Text = text,
                AutoSize = true,
                Location = new Point(x, y),
                ForeColor = Color.FromArgb(33, 37, 41),
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold)
            };
        }

        /// <summary>
        /// Color defaults to black when none is given; bold text is drawn at 10 points and regular
        /// text at 9.
        /// </summary>
        private Label CreateInfoValueLabel(string text, int x, int y, Color? color = null, bool bold = false)
        {
            return new Label
            {
                Text = text,
                AutoSize = true,
                Location = new Point(x, y),
                ForeColor = color ?? Color.Black,
                Font = new Font("Segoe UI", bold ? 10 : 9, bold ? FontStyle.Bold : FontStyle.Regular)
            };
        }

        /// <summary>
        /// A 130x18 colored strip whose docked label fills it, so the white bold text stays
        /// centered in the strip.
        /// </summary>
        private Panel CreateStatusBadge(string text, Color backColor)
        {
            Panel panel = new Panel();
            panel.Size = new Size(130, 18);
            panel.BackColor = backColor;

            Label lbl = new Label();
            lbl.Text = text;
            lbl.Dock = DockStyle.Fill;
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            lbl.ForeColor = Color.White;
            lbl.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);

            panel.Controls.Add(lbl);

            return panel;
        }

        /// <summary>
        /// Sets the control name and attaches the Load handler, which has an empty body.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // TaiKhoan
            Name = "TaiKhoan";
            Load += TaiKhoan_Load;
            ResumeLayout(false);
        }

        private void TaiKhoan_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Panel that paints its own titled frame: a rounded border starting 14 pixels down and a
        /// title drawn over the border line. Content stays clear of both only through the Padding
        /// its creator sets.
        /// </summary>
        private class AccountSectionPanel : Panel
        {
            public Font TitleFont { get; set; }

            public string TitleText { get; set; } = "";

            public ContentAlignment TitleAlignment { get; set; } = ContentAlignment.TopLeft;

            public Color BorderColor { get; set; } = Color.FromArgb(13, 110, 253);

            public Color TitleColor { get; set; } = Color.FromArgb(13, 110, 253);

            public AccountSectionPanel()
            {
                DoubleBuffered = true;
                BackColor = Color.White;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // The border starts 14 pixels down so its top line passes behind the title text,
                // and width and height are reduced by one so the 1-pixel pen stays inside the
                // control: a 400x300 panel gives the rectangle (0, 14, 399, 285).
                Rectangle borderRect = new Rectangle(0, 14, this.Width - 1, this.Height - 14 - 1);
                using (GraphicsPath path = RoundedRectangle(borderRect, 8))
                using (Pen pen = new Pen(BorderColor, 1))
                {
                    e.Graphics.DrawPath(pen, path);
                }

                if (string.IsNullOrWhiteSpace(TitleText))
                    return;

                Font titleFont = TitleFont ?? this.Font;
                Size textSize = TextRenderer.MeasureText(TitleText, titleFont);
                // Centered titles keep at least 22 pixels from the left edge: a 300-pixel panel
                // with 100-pixel text puts the title at x 100; left-aligned titles always start at
                // 22.
                int titleX = TitleAlignment == ContentAlignment.TopCenter
                    ? Math.Max(22, (this.Width - textSize.Width) / 2)
                    : 22;
                // The strip extends 8 pixels past the text on each side and covers the top 22
                // pixels, hiding the border line that runs under the title at y 14.
                Rectangle titleRect = new Rectangle(titleX - 8, 0, textSize.Width + 16, 22);

                using (SolidBrush backBrush = new SolidBrush(this.BackColor))
                {
                    e.Graphics.FillRectangle(backBrush, titleRect);
                }

                TextRenderer.DrawText(
                    e.Graphics,
                    TitleText,
                    titleFont,
                    new Rectangle(titleX, 0, textSize.Width, 22),
                    TitleColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding
                );
            }

            /// <summary>
            /// Builds a closed path from four 90-degree arcs, clockwise from the top-left corner;
            /// CloseFigure adds the straight edges. A radius of 8 gives 16-pixel corner arcs, and
            /// the caller disposes the returned path.
            /// </summary>
            private static GraphicsPath RoundedRectangle(Rectangle rect, int radius)
            {
                int diameter = radius * 2;
                GraphicsPath path = new GraphicsPath();

                path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
                path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270, 90);
                path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);
                path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();

                return path;
            }
        }
    }
}
