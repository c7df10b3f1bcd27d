/*
 * Shows a dialog that fetches a list of update articles from a server, lists them on the left and
 * renders the selected one as HTML on the right. It also lets the user save the file attached to
 * an article. When the form is shown, LoadUpdatesAsync posts form fields and fills the shared
 * items list. Picking a ListBox row runs ShowSelectedItem, which sets selectedItem and decides
 * whether the download button is enabled. A click then asks for a target path, and
 * DownloadFileAsync streams the response into that file while driving the custom ProgressButton.
 * On success the downloaded item's id goes into LatestDownloadedUpdateId and is raised through
 * UpdateDownloaded, while the isDownloading flag blocks a second download from starting
 * mid-transfer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Svg;
using SOLRAVIK.Properties;

namespace SOLRAVIK
{
    public class ClientUpdateListForm : Form
    {
        private readonly ListBox list;
        private readonly WebBrowser content;
        private readonly ProgressButton downloadButton;
        private readonly Button closeButton;
        private readonly int companyId;
        private readonly string companyName;
        /// <summary>
        /// Parsed updates from the last load. The ListBox holds either these same objects or a
        /// single status string, which is why readers of list items cast with "as
        /// ClientUpdateItem".
        /// </summary>
        private readonly List<ClientUpdateItem> items = new List<ClientUpdateItem>();
        /// <summary>
        /// Mirrors the ListBox selection; it is null whenever the selected row is a status string
        /// or nothing is selected.
        /// </summary>
        private ClientUpdateItem selectedItem;
        /// <summary>
        /// Captured when a download starts, so the id that gets recorded belongs to the file
        /// actually downloaded even if the user selects another row during the await.
        /// </summary>
        private ClientUpdateItem downloadingItem;
        private bool isDownloading;
        /// <summary>
        /// Shared by both action buttons; StyleActionButton pins minimum and maximum size to it so
        /// the FlowLayoutPanel cannot stretch or shrink them.
        /// </summary>
        private static readonly Size ActionButtonSize = new Size(140, 34);

        /// <summary>
        /// Only ever raised, never lowered: the highest positive id among successful downloads in
        /// this form instance, or 0 if there were none.
        /// </summary>
        public int LatestDownloadedUpdateId { get; private set; }
        /// <summary>
        /// Raised after every successful download with a positive id, including one lower than
        /// LatestDownloadedUpdateId.
        /// </summary>
        public event Action<int> UpdateDownloaded;

        /// <summary>
        /// Parameterless form: companyId 0 is sent as "loai", and the empty name leaves the window
        /// title without a suffix.
        /// </summary>
        public ClientUpdateListForm() : this(0, "")
        {
        }

        public ClientUpdateListForm(int companyId, string companyName)
        {
            this.companyId = companyId;
            this.companyName = companyName ?? "";

            // With companyName "X" the title becomes the translated "Client Updates" text followed
            // by " X"; a blank name gives the bare text.
            Text = string.IsNullOrWhiteSpace(this.companyName)
                ? Lang("STR_CLIENT_UPDATE_ARTICLES", "Client Updates")
                : Lang("STR_CLIENT_UPDATE_ARTICLES", "Client Updates") + " " + this.companyName;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(760, 480);
            MinimumSize = new Size(680, 420);
            BackColor = Color.White;
            Font = AppFontHelper.CreateUiFont(RuntimeState.CurrentLanguage, 9f, FontStyle.Regular);
            Icon = Resources.logo;

            var borderPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Padding = new Padding(5)
            };
            // The border is drawn at Width-1 and Height-1 because DrawRectangle covers one pixel
            // past its size; without the subtraction the right and bottom edges would fall outside
            // the client area.
            borderPanel.Paint += (s, e) =>
            {
                using (var pen = new Pen(Color.FromArgb(135, 190, 245)))
                    e.Graphics.DrawRectangle(pen, 0, 0, borderPanel.ClientSize.Width - 1, borderPanel.ClientSize.Height - 1);
            };

            // Grid of 2×2: a fixed 235 px list column, a browser column taking the remaining
            // width, and a 50 px bottom row whose button bar spans both columns.
            var root = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 2,
                Padding = new Padding(10)
            };
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 235));
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));

            // Owner-drawn with a fixed 24 px row height so DrawUpdateListItem paints every row.
            // IntegralHeight false lets the list fill its cell exactly instead of snapping to
            // whole rows.
            list = new ListBox
            {
                Dock = DockStyle.Fill,
                IntegralHeight = false,
                DrawMode = DrawMode.OwnerDrawFixed,
                ItemHeight = 24,
                BorderStyle = BorderStyle.FixedSingle
            };
            list.DrawItem += DrawUpdateListItem;
            // Also fires when LoadUpdatesAsync sets SelectedIndex to 0, so the first article
            // appears without a click.
            list.SelectedIndexChanged += (s, e) => ShowSelectedItem();
            root.Controls.Add(list, 0, 0);

            content = new WebBrowser
            {
                Dock = DockStyle.Fill,
                AllowWebBrowserDrop = false,
                IsWebBrowserContextMenuEnabled = true,
                WebBrowserShortcutsEnabled = true
            };
            root.Controls.Add(content, 1, 0);

            // Right-to-left flow puts the first added control at the far right, so Close ends up
            // rightmost with Download to its left.
            var buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.RightToLeft,
                WrapContents = false,
                Padding = new Padding(0, 6, 2, 0)
            };

            // Starts disabled; ShowSelectedItem enables it only for an article with a non-blank
            // download_url.
            downloadButton = new ProgressButton
            {
                Text = Lang("STR_DOWNLOAD_FILE", "DOWNLOAD"),
                Size = ActionButtonSize,
                Icon = BootstrapDownloadIcon(),
                Enabled = false
            };
            StyleActionButton(downloadButton);
            downloadButton.Click += async (s, e) => await DownloadSelectedFileAsync();

            closeButton = new Button { Text = Lang("STR_CLOSE", "CLOSE"), Size = ActionButtonSize };
            StyleActionButton(closeButton);
            closeButton.Click += (s, e) => Close();

            buttons.Controls.Add(closeButton);
            buttons.Controls.Add(downloadButton);
            root.Controls.Add(buttons, 0, 1);
            root.SetColumnSpan(buttons, 2);

            borderPanel.Controls.Add(root);
            Controls.Add(borderPanel);
            // Loading on Shown rather than in the constructor lets the window appear first with
            // the loading text in the list.
            Shown += async (s, e) => await LoadUpdatesAsync();
            AppFontHelper.ApplyChineseFont(this);
        }

        /// <summary>
        /// Also applied to ProgressButton, whose OnPaint draws everything without calling the base
        /// painter. For that button, size and margin matter while the flat colours are not visible.
        /// </summary>
        private static void StyleActionButton(Button button)
        {
            button.Size = ActionButtonSize;
            button.MinimumSize = ActionButtonSize;
            button.MaximumSize = ActionButtonSize;
            button.Margin = new Padding(4, 0, 0, 0);
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.BorderColor = Color.FromArgb(126, 177, 231);
            button.FlatAppearance.MouseOverBackColor = Color.FromArgb(208, 231, 255);
            button.FlatAppearance.MouseDownBackColor = Color.FromArgb(186, 218, 252);
            button.BackColor = Color.FromArgb(232, 244, 255);
            button.ForeColor = Color.Black;
            button.UseVisualStyleBackColor = false;
            button.TextAlign = ContentAlignment.MiddleCenter;
        }

        private string Lang(string key, string fallback)
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        /// <summary>
        /// Moves the list through three states: a disabled placeholder while waiting, the fetched
        /// items with the first one selected, or a disabled message row. Any exception (timeout,
        /// network failure, bad JSON) ends in the error row.
        /// </summary>
        private async Task LoadUpdatesAsync()
        {
            try
            {
                list.Items.Clear();
                list.Items.Add(Lang("STR_LOADING", "Loading data..."));
                list.Enabled = false;
                using (var client = new HttpClient())
                {
                    // A request taking longer than 20 seconds throws, which lands in the catch
                    // below.
                    client.Timeout = TimeSpan.FromSeconds(20);
                    var url = DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/capnhat");
                    // Language falls back to "vi" when none is set, and "loai" carries companyId.
                    var values = new Dictionary<string, string>
                    {
                        {"lang", RuntimeState.CurrentLanguage ?? "vi"},
                        {"server", DomainHelper.GetSubDomain()},
                        {"loai", companyId.ToString()}
                    };
                    using (var response = await client.PostAsync(url, new FormUrlEncodedContent(values)))
                    {
                        // The status code is not checked: the body is parsed either way, and a
                        // response without ok and data simply leaves items empty, which leads to
                        // the empty-list message.
                        var json = await response.Content.ReadAsStringAsync();
                        var result = JsonConvert.DeserializeObject<ClientUpdateResponse>(json);
                        // Cleared before adding, so a repeated load cannot duplicate entries.
                        items.Clear();
                        list.Items.Clear();
                        if (result != null && result.ok && result.data != null)
                        {
                            items.AddRange(result.data);
                        }
                    }
                }

                list.Enabled = true;
                list.Items.Clear();
                if (items.Count > 0)
                {
                    foreach (var item in items) list.Items.Add(item);
                    list.SelectedIndex = 0;
                }
                else
                {
                    // The empty-message row is a plain string, and the list is disabled so that
                    // row cannot be selected.
                    list.Items.Add(Lang("STR_CLIENT_UPDATE_EMPTY", "No client updates."));
                    list.Enabled = false;
                }
            }
            catch
            {
                list.Items.Clear();
                list.Items.Add(Lang("STR_CONNECT_ERR", "Server connection error!"));
                list.Enabled = false;
            }
        }

        private void ShowSelectedItem()
        {
            selectedItem = list.SelectedItem as ClientUpdateItem;
            // Download is allowed only when no download runs, the selection is a real article and
            // it has a non-blank download_url.
            downloadButton.Enabled = !isDownloading && selectedItem != null && !string.IsNullOrWhiteSpace(selectedItem.download_url);
            if (selectedItem == null)
            {
                // A status-string selection blanks the browser instead of showing stale content.
                content.DocumentText = "";
                return;
            }

            // Title and date are HTML-encoded. The body goes through NormalizeContentHtml, which
            // passes markup through unchanged and encodes plain text.
            var body = "<html><head><meta charset=\"utf-8\"><style>" +
                       "body{font-family:Segoe UI,Arial,sans-serif;font-size:14px;color:#222;margin:14px;}" +
                       "h2{font-size:20px;color:#1677ff;margin:0 0 8px;} .date{color:#777;margin-bottom:12px;} img{max-width:100%;height:auto;} a{color:#1677ff;}" +
                       "</style></head><body>" +
                       "<h2>" + HtmlEncode(selectedItem.title) + "</h2>" +
                       "<div class=\"date\">" + HtmlEncode(selectedItem.ngaytao) + "</div>" +
                       NormalizeContentHtml(selectedItem.content) +
                       "</body></html>";
            content.DocumentText = body;
        }

        private async Task DownloadSelectedFileAsync()
        {
            // Repeats the button's enable rule, so a click arriving in any other state does
            // nothing.
            if (isDownloading || selectedItem == null || string.IsNullOrWhiteSpace(selectedItem.download_url))
                return;

            var fileName = GetDownloadFileName(selectedItem);
            using (var dialog = new SaveFileDialog())
            {
                dialog.FileName = fileName;
                dialog.Filter = "Update files (*.zip;*.rar;*.7z)|*.zip;*.rar;*.7z|All files (*.*)|*.*";
                dialog.Title = Lang("STR_DOWNLOAD_FILE", "DOWNLOAD");
                // Cancelling the dialog leaves everything untouched and starts no request.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                await DownloadFileAsync(selectedItem.download_url, dialog.FileName);
            }
        }

        private async Task DownloadFileAsync(string url, string targetPath)
        {
            isDownloading = true;
            // Freezes which item this download belongs to, for MarkFetchedUpdateDownloaded.
            downloadingItem = selectedItem;
            downloadButton.Enabled = false;
            downloadButton.Progress = 0;
            downloadButton.Text = Lang("STR_DOWNLOAD_FILE", "DOWNLOAD");
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-success status throws before the file is opened, so no target file is
                    // created in that case.
                    response.EnsureSuccessStatusCode();
                    // A missing Content-Length gives 0, and the percentage then stays at 0 until
                    // it is forced to 100 after the loop.
                    long total = response.Content.Headers.ContentLength ?? 0;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var buffer = new byte[81920];
                        long readTotal = 0;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            readTotal += read;
                            if (total > 0)
                            {
                                // The percentage is computed in long arithmetic, so large files
                                // cannot overflow, and it is clamped to 0–100. For example, 40960
                                // of 163840 bytes gives 40960*100/163840 = 25.
                                downloadButton.Progress = (int)Math.Max(0, Math.Min(100, readTotal * 100 / total));
                            }
                        }
                    }
                }
                downloadButton.Progress = 100;
                MarkFetchedUpdateDownloaded();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Lang("STR_NOTIFY", "THÔNG BÁO"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The 350 ms pause keeps the final percentage visible before the button resets.
                // Enabling is then recomputed from the current selection, which may differ from
                // the item just downloaded.
                isDownloading = false;
                await Task.Delay(350);
                downloadButton.Progress = 0;
                downloadButton.Enabled = selectedItem != null && !string.IsNullOrWhiteSpace(selectedItem.download_url);
            }
        }

        private void MarkFetchedUpdateDownloaded()
        {
            var item = downloadingItem;
            // Items with a non-positive id are neither recorded nor announced.
            if (item == null || item.id <= 0) return;
            // For example, if the latest id is 12 and item 9 finishes, the property stays 12 but
            // the event still fires with 9.
            if (LatestDownloadedUpdateId < item.id)
                LatestDownloadedUpdateId = item.id;

            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot cause a null invocation.
            var handler = UpdateDownloaded;
            if (handler != null)
                handler(item.id);
        }

        private void DrawUpdateListItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is nothing to draw, so the row painting is skipped.
            if (e.Index < 0) return;

            e.DrawBackground();
            var item = list.Items[e.Index] as ClientUpdateItem;
            // Articles are numbered from 1, so index 0 shows "1. title" and a blank title becomes
            // "Update". Status strings are drawn as they are.
            var title = item == null ? list.Items[e.Index].ToString() : (e.Index + 1) + ". " + (string.IsNullOrWhiteSpace(item.title) ? "Update" : item.title);
            var date = item == null ? "" : FormatListDate(item.ngaytao);
            var selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            var textColor = selected ? Color.White : Color.Black;
            // The title takes the row width minus 94 px, with a 20 px floor, and the date sits in
            // an 84 px box at the right edge. A 233 px row gives a 139 px title box.
            var titleRect = new Rectangle(e.Bounds.Left + 4, e.Bounds.Top + 3, Math.Max(20, e.Bounds.Width - 94), e.Bounds.Height - 4);
            var dateRect = new Rectangle(e.Bounds.Right - 88, e.Bounds.Top + 3, 84, e.Bounds.Height - 4);
            TextRenderer.DrawText(e.Graphics, title, e.Font, titleRect, textColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(e.Graphics, date, e.Font, dateRect, textColor, TextFormatFlags.EndEllipsis | TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Parses with the current culture and reformats as dd/MM/yyyy. An unparseable value is
        /// shown unchanged, and null becomes an empty string.
        /// </summary>
        private static string FormatListDate(string value)
        {
            DateTime date;
            if (DateTime.TryParse(value, out date))
                return date.ToString("dd/MM/yyyy");
            return value ?? "";
        }

        /// <summary>
        /// Takes link when it is not blank and download_url otherwise. For an absolute URI only
        /// LocalPath is kept, so the query string is dropped: a path of /files/pack.zip yields
        /// "pack.zip". An empty result, as for a URI ending in "/", falls back to
        /// "client-update.zip".
        /// </summary>
        private static string GetDownloadFileName(ClientUpdateItem item)
        {
            var source = item == null ? "" : (string.IsNullOrWhiteSpace(item.link) ? item.download_url : item.link);
            try
            {
                Uri uri;
                if (Uri.TryCreate(source, UriKind.Absolute, out uri))
                    source = uri.LocalPath;
            }
            catch
            {
            }
            var name = Path.GetFileName((source ?? "").Replace('\\', '/'));
            return string.IsNullOrWhiteSpace(name) ? "client-update.zip" : name;
        }

        /// <summary>
        /// Content containing both "&lt;" and "&gt;" is treated as HTML and returned trimmed.
        /// Otherwise it is encoded and wrapped in a paragraph, so "a\nb" becomes
        /// "&lt;p&gt;a&lt;br&gt;b&lt;/p&gt;". CRLF is replaced before LF so that no stray carriage
        /// return is left behind.
        /// </summary>
        private static string NormalizeContentHtml(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";
            var content = value.Trim();
            if (content.IndexOf("<", StringComparison.Ordinal) >= 0 && content.IndexOf(">", StringComparison.Ordinal) >= 0)
                return content;
            return "<p>" + HtmlEncode(content).Replace("\r\n", "<br>").Replace("\n", "<br>") + "</p>";
        }

        /// <summary>
        /// Null becomes an empty string before encoding, so callers can pass missing JSON fields
        /// directly.
        /// </summary>
        private static string HtmlEncode(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value ?? "");
        }

        /// <summary>
        /// Fully custom-painted button made of a dark 40 px icon segment on the left and a coloured
        /// text segment that can show a progress fill. Colours switch to grey when the button is
        /// disabled.
        /// </summary>
        private sealed class ProgressButton : Button
        {
            private const int IconSegmentWidth = 40;
            private const int IconSize = 18;
            private const int CornerRadius = 6;
            private static readonly Color IconBgAvailable = Color.FromArgb(13, 121, 68);
            private static readonly Color TextBgAvailable = Color.FromArgb(35, 196, 102);
            private static readonly Color IconBgUnavailable = Color.FromArgb(58, 58, 58);
            private static readonly Color TextBgUnavailable = Color.FromArgb(105, 105, 105);
            private static readonly Color ProgressBg = Color.FromArgb(83, 218, 130);
            private static readonly Color SeparatorAvailable = Color.FromArgb(175, 244, 199);
            private static readonly Color SeparatorUnavailable = Color.FromArgb(150, 150, 150);
            private int progress;

            public Image Icon { get; set; }
            public int Progress
            {
                get { return progress; }
                set
                {
                    // Values are clamped, so 130 is stored as 100 and -5 as 0. Every set
                    // invalidates the button so the label and fill repaint.
                    progress = Math.Max(0, Math.Min(100, value));
                    Invalidate();
                }
            }

            protected override void OnPaint(PaintEventArgs pevent)
            {
                pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                pevent.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // Clearing to the parent's colour first makes the corners outside the rounded path
                // match the surrounding panel.
                pevent.Graphics.Clear(Parent == null ? Color.White : Parent.BackColor);

                var iconRect = new Rectangle(0, 0, IconSegmentWidth, Height);
                var textRect = new Rectangle(IconSegmentWidth, 0, Width - IconSegmentWidth, Height);
                var iconColor = Enabled ? IconBgAvailable : IconBgUnavailable;
                var textColor = Enabled ? TextBgAvailable : TextBgUnavailable;
                var separatorColor = Enabled ? SeparatorAvailable : SeparatorUnavailable;
                var textForeColor = Color.White;

                using (var buttonPath = RoundedRectangle(new Rectangle(0, 0, Width - 1, Height - 1), CornerRadius))
                using (var iconPath = LeftRoundedRectangle(new Rectangle(0, 0, 46, Height - 1), CornerRadius))
                using (var clip = pevent.Graphics.Clip.Clone())
                using (var iconBrush = new SolidBrush(iconColor))
                using (var textBrush = new SolidBrush(textColor))
                using (var separatorPen = new Pen(separatorColor, 1))
                {
                    pevent.Graphics.FillPath(textBrush, buttonPath);
                    // The fill is drawn only while the button is enabled and progress is above 0,
                    // whereas the percentage in the label appears whenever progress is above 0.
                    if (Enabled && progress > 0)
                    {
                        // The fill width is a share of the text segment. On a 140 px button that
                        // segment is 100 px wide, so 25% fills 25 px, and Max keeps at least 1 px
                        // visible.
                        var progressRect = new Rectangle(IconSegmentWidth, 0, Math.Max(1, textRect.Width * progress / 100), Height);
                        // Clipping to the rounded outline keeps the square fill from covering the
                        // rounded right corners. The saved clip is restored right after.
                        pevent.Graphics.SetClip(buttonPath);
                        using (var progressBrush = new SolidBrush(ProgressBg))
                            pevent.Graphics.FillRectangle(progressBrush, progressRect);
                        pevent.Graphics.SetClip(clip, CombineMode.Replace);
                    }

                    pevent.Graphics.FillPath(iconBrush, iconPath);
                    pevent.Graphics.DrawLine(separatorPen, IconSegmentWidth, 5, IconSegmentWidth, Height - 6);
                }

                if (Icon != null)
                {
                    // The 18 px icon sits at x=11 and is centred vertically; a 34 px tall button
                    // gives y=8.
                    var iconDrawRect = new Rectangle(11, (Height - IconSize) / 2, IconSize, IconSize);
                    pevent.Graphics.DrawImage(Icon, iconDrawRect);
                }

                var label = progress > 0 ? Text + " " + progress + "%" : Text;
                var textDrawRect = new Rectangle(45, -1, Width - IconSegmentWidth - 8, Height + 1);
                TextRenderer.DrawText(
                    pevent.Graphics,
                    label,
                    Font,
                    textDrawRect,
                    textForeColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }

            /// <summary>
            /// Builds four arcs of diameter 2×radius, clockwise from the top-left corner, and
            /// CloseFigure joins them with straight edges; radius 6 gives 12 px corner arcs.
            /// </summary>
            private static GraphicsPath RoundedRectangle(Rectangle rect, int radius)
            {
                var diameter = radius * 2;
                var path = new GraphicsPath();
                path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
                path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270, 90);
                path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);
                path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                return path;
            }

            /// <summary>
            /// Only the left corners are rounded, so the square right edge meets the text segment
            /// flush.
            /// </summary>
            private static GraphicsPath LeftRoundedRectangle(Rectangle rect, int radius)
            {
                var diameter = radius * 2;
                var path = new GraphicsPath();
                path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
                path.AddLine(rect.Left + radius, rect.Top, rect.Right, rect.Top);
                path.AddLine(rect.Right, rect.Top, rect.Right, rect.Bottom);
                path.AddLine(rect.Right, rect.Bottom, rect.Left + radius, rect.Bottom);
                path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                return path;
            }
        }

        /// <summary>
        /// Property names match the JSON keys by name for Json.NET; message is not read in this
        /// form.
        /// </summary>
        private class ClientUpdateResponse
        {
            public bool ok { get; set; }
            public string message { get; set; }
            public List<ClientUpdateItem> data { get; set; }
        }

        /// <summary>
        /// Wire shape of one article. ngaytao is shown as the date line and in the list column;
        /// image is not read here.
        /// </summary>
        private class ClientUpdateItem
        {
            public int id { get; set; }
            public string title { get; set; }
            public string content { get; set; }
            public string link { get; set; }
            public string download_url { get; set; }
            public string image { get; set; }
            public string ngaytao { get; set; }

            /// <summary>
            /// Fallback text for the ListBox. Visible rows come from DrawUpdateListItem instead.
            /// </summary>
            public override string ToString()
            {
                return string.IsNullOrWhiteSpace(title) ? "Update" : title;
            }
        }

        /// <summary>
        /// Builds an 18×18 white bitmap from two path elements drawn on a 16-unit viewBox.
        /// </summary>
        private static Image BootstrapDownloadIcon()
        {
            return SvgIconToImage(
                "<path d='M.5 9.9a.5.5 0 0 1 .5.5v2.5a1 1 0 0 0 1 1h12a1 1 0 0 0 1-1v-2.5a.5.5 0 0 1 1 0v2.5a2 2 0 0 1-2 2H2a2 2 0 0 1-2-2v-2.5a.5.5 0 0 1 .5-.5z'/>" +
                "<path d='M7.646 11.854a.5.5 0 0 0 .708 0l3-3a.5.5 0 0 0-.708-.708L8.5 10.293V1.5a.5.5 0 0 0-1 0v8.793L5.354 8.146a.5.5 0 1 0-.708.708l3 3z'/>",
                Color.White,
                18,
                18);
        }

        /// <summary>
        /// Wraps the path markup in an svg root whose fill is the colour as an HTML colour string.
        /// The 0–16 viewBox scales to width×height; Width and Height are set again on the parsed
        /// document before it is rasterised.
        /// </summary>
        private static Image SvgIconToImage(string innerPath, Color color, int width, int height)
        {
            var colorText = ColorTranslator.ToHtml(color);
            var svg = "<svg xmlns='http://www.w3.org/2000/svg' width='" + width + "' height='" + height +
                      "' fill='" + colorText + "' viewBox='0 0 16 16'>" + innerPath + "</svg>";
            var document = SvgDocument.FromSvg<SvgDocument>(svg);
            document.Width = new SvgUnit(width);
            document.Height = new SvgUnit(height);
            return document.Draw(width, height);
        }
    }
}
