/*
 * Shows a product shop inside a WinForms user control: four filter combo boxes above a
 * custom-scrolled grid of product cards. The constructor builds the controls and starts
 * LoadShopItemsAsync. That method posts the filters to the shop list endpoint, refills the combos
 * from the reply, filters and sorts the items on the client, and replaces every card. Any combo
 * change reloads, except while suppressFilterEvents is set during the code's own refills.
 * Scrolling moves one tall content panel up by shopScrollOffset under a hand-drawn thumb, and a
 * successful purchase through a second endpoint removes that item's card.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Drawing.Drawing2D;

namespace SOLRAVIK
{
    /// <summary>
    /// The load, layout and scroll methods share the fields below. The awaits here use no
    /// ConfigureAwait, so continuations return to the WinForms context that started them and can
    /// touch controls directly.
    /// </summary>
    public class ShopView : UserControl
    {
        public string logocongty { get; set; }

        /// <summary>
        /// Panel that paints off-screen and repaints whole on every resize, so the card grid and
        /// scroll rail do not flicker when they move or change size.
        /// </summary>
        private class DoubleBufferedPanel : Panel
        {
            public DoubleBufferedPanel()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
                // UpdateStyles makes the style flags set just above take effect at once.
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();
            }
        }

        /// <summary>
        /// Panel with a transparent back colour whose background pass is skipped, so whatever its
        /// parent draws shows through around its own painting.
        /// </summary>
        private class TransparentLogoPanel : Panel
        {
            public TransparentLogoPanel()
            {
                DoubleBuffered = true;
                BackColor = Color.Transparent;
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();
            }

            /// <summary>
            /// Empty body: no background is filled, so the parent's pixels behind the panel stay
            /// visible.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
        }

        /// <summary>
        /// Flat button drawn by hand as a rounded rectangle with centred text instead of the system
        /// button look.
        /// </summary>
        private class ShopActionButton : Button
        {
            public ShopActionButton()
            {
                FlatStyle = FlatStyle.Flat;
                FlatAppearance.BorderSize = 0;
                UseVisualStyleBackColor = false;
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // A disabled button is filled with a fixed grey whatever its BackColor is, so the
                // disabled state shows without changing the caller's colour.
                Color fill = Enabled ? BackColor : Color.FromArgb(145, 150, 156);
                // The rectangle is one pixel smaller than the control so the antialiased right and
                // bottom edges stay inside the client area; Math.Max keeps a zero-size button from
                // producing a negative size.
                Rectangle fillRect = new Rectangle(0, 0, Math.Max(0, Width - 1), Math.Max(0, Height - 1));
                using (var path = CreateRoundRectPath(fillRect, 4))
                using (var brush = new SolidBrush(fill))
                {
                    e.Graphics.FillPath(brush, path);
                }
                // EndEllipsis cuts text wider than the button with an ellipsis instead of wrapping
                // it.
                TextRenderer.DrawText(e.Graphics, Text, Font, fillRect, ForeColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Shape of the shop list JSON: ok must be true and data non-null for the items to be used,
        /// and the three option lists refill the filter combos.
        /// </summary>
        private class ShopApiResponse
        {
            public bool ok { get; set; }
            public List<ShopFilterOption> publishers { get; set; }
            public List<ShopFilterOption> groups { get; set; }
            public List<ShopFilterOption> seasons { get; set; }
            public List<ShopItemData> data { get; set; }
        }

        /// <summary>
        /// One entry of a server filter list; entries with id 0 or below are dropped when the
        /// combos are rebuilt, and tieude becomes the option text.
        /// </summary>
        private class ShopFilterOption
        {
            public int id { get; set; }
            public string tieude { get; set; }
        }

        /// <summary>
        /// Item stored in the filter combos: Value is the key sent to the server and compared on
        /// the client, Text is what the list shows.
        /// </summary>
        private class ComboOption
        {
            public string Value { get; private set; }
            public string Text { get; private set; }

            public ComboOption(string value, string text)
            {
                Value = value;
                Text = text;
            }

            /// <summary>
            /// With no DisplayMember set, the ComboBox shows each item's ToString, so this is what
            /// the user sees; a null Text shows as blank.
            /// </summary>
            public override string ToString()
            {
                return Text ?? "";
            }
        }

        /// <summary>
        /// Reply of the purchase endpoint; message is used as a language key for the message box
        /// text.
        /// </summary>
        private class BuyApiResponse
        {
            public bool ok { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// One product row from the shop list JSON. This class reads id, loai, tieude, tomtat,
        /// noidung, anhdaidien, logocongty, gia, gianguoiquen, khuyenmai, nhomshop, season,
        /// trangthai and isOwned; the remaining properties are only filled by deserialization.
        /// </summary>
        private class ShopItemData
        {
            public int id { get; set; }
            public int loai { get; set; }
            public string tieude { get; set; }
            public string tomtat { get; set; }
            public string noidung { get; set; }
            public string anhdaidien { get; set; }
            public string logocongty { get; set; }
            public decimal gia { get; set; }
            public decimal giacapnhat { get; set; }
            public decimal gianguoiquen { get; set; }
            public decimal effective_price { get; set; }
            public int khuyenmai { get; set; }
            public int nhomshop { get; set; }
            public int season { get; set; }
            public int capnhat { get; set; }
            public int same_group_owned { get; set; }
            public int isUpdatePurchase { get; set; }
            public int trangthai { get; set; }
            public int isOwned { get; set; }
        }

        /// <summary>
        /// Cards in display order. UpdateGridLayout places them by index, so this list, not
        /// shopContentPanel.Controls, decides each card's grid position.
        /// </summary>
        List<Panel> cardList = new List<Panel>();
        /// <summary>
        /// Viewport that clips the content panel; its client height is the visible height behind
        /// every scroll limit.
        /// </summary>
        private Panel gridContainer;
        private Panel filterPanel;
        private Panel filterFrame;
        private Panel productFrame;
        private Panel frameGap;
        private Panel shopScrollBar;
        /// <summary>
        /// Single tall panel holding all cards; scrolling moves it to a negative Y inside
        /// gridContainer.
        /// </summary>
        private Panel shopContentPanel;
        private ComboBox cboPublisher;
        private ComboBox cboShopGroup;
        private ComboBox cboSeason;
        private ComboBox cboSort;
        /// <summary>
        /// Season id to title map, rebuilt from each server response and read when a card's season
        /// line is formatted.
        /// </summary>
        private readonly Dictionary<int, string> shopSeasonTitles = new Dictionary<int, string>();
        /// <summary>
        /// Ids of groups whose titles contain a hidden phrase; their items are left out of the grid
        /// and the groups out of the combo.
        /// </summary>
        private readonly HashSet<int> hiddenShopGroupIds = new HashSet<int>();
        /// <summary>
        /// Set while the code fills the combos itself, so the SelectedIndexChanged this raises does
        /// not start another load.
        /// </summary>
        private bool suppressFilterEvents;
        /// <summary>
        /// How many pixels the content is moved up; kept between 0 and GetShopMaxScrollOffset.
        /// </summary>
        private int shopScrollOffset;
        /// <summary>
        /// Height in pixels of the laid-out card grid, gaps included; 0 when there are no cards.
        /// </summary>
        private int shopContentHeight;
        /// <summary>
        /// Drag state for the scroll thumb: set on mouse down, read on move, cleared on mouse up.
        /// </summary>
        private bool shopScrollDragging;
        private int shopScrollDragStartY;
        private int shopScrollDragStartOffset;
        /// <summary>
        /// Last height given to shopContentPanel, so PositionShopContent resizes it only when the
        /// value changes.
        /// </summary>
        private int shopContentPanelHeight;
        /// <summary>
        /// Incremented by each load; a load whose number is no longer current drops its results.
        /// </summary>
        private int shopLoadGeneration;
        private const int ShopColumns = 5;
        /// <summary>
        /// Number of cards added between yields to the message loop while the grid is rebuilt.
        /// </summary>
        private const int ShopRenderBatchSize = 8;
        /// <summary>
        /// Thumb width and minimum height in pixels; the minimum keeps the thumb large enough to
        /// grab when the content is very tall.
        /// </summary>
        private const int ShopScrollThumbWidth = 4;
        private const int ShopScrollThumbMinHeight = 36;
        private System.ComponentModel.IContainer components;

        public ShopView()
        {
            EnableBufferedPainting(this);
            // RuntimeState is initialised before BuildUI because the labels and fonts built there
            // read language settings from it.
            RuntimeState.Initialize();
            BuildUI();
            // The load is started without being awaited; GetShopItemsAsync catches its own errors
            // and returns an empty list, so a failed request leaves an empty grid.
            _ = LoadShopItemsAsync();
        }

        /// <summary>
        /// Turns on double buffering for the view itself; SetStyle is protected, and this instance
        /// method may call it on an object of its own class.
        /// </summary>
        private void EnableBufferedPainting(ShopView view)
        {
            view.DoubleBuffered = true;
            view.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            view.UpdateStyles();
        }

        /// <summary>
        /// Largest centred square inside the image, for cropping: a 300x200 image gives size 200, x
        /// 50, y 0.
        /// </summary>
        private Rectangle GetCenterCropRect(Image img)
        {
            int size = Math.Min(img.Width, img.Height);
            int x = (img.Width - size) / 2;
            int y = (img.Height - size) / 2;
            return new Rectangle(x, y, size, size);
        }

        /// <summary>
        /// Works out where a Zoom-mode PictureBox actually draws its image: scale to fit the
        /// tighter side, then centre. For a 200x100 client and a 400x400 image the scale is 0.25,
        /// giving a 100x100 rectangle at (50, 0). Without an image or with an empty client area the
        /// whole client rectangle is returned, or Rectangle.Empty for a null box.
        /// </summary>
        private static Rectangle GetZoomedImageBounds(PictureBox pictureBox)
        {
            if (pictureBox == null || pictureBox.Image == null || pictureBox.ClientSize.Width <= 0 || pictureBox.ClientSize.Height <= 0)
            {
                return pictureBox == null ? Rectangle.Empty : pictureBox.ClientRectangle;
            }

            float scale = Math.Min((float)pictureBox.ClientSize.Width / pictureBox.Image.Width, (float)pictureBox.ClientSize.Height / pictureBox.Image.Height);
            // Math.Max keeps each side at least one pixel for very thin images.
            int drawWidth = Math.Max(1, (int)Math.Round(pictureBox.Image.Width * scale));
            int drawHeight = Math.Max(1, (int)Math.Round(pictureBox.Image.Height * scale));
            int x = (pictureBox.ClientSize.Width - drawWidth) / 2;
            int y = (pictureBox.ClientSize.Height - drawHeight) / 2;
            return new Rectangle(x, y, drawWidth, drawHeight);
        }

        /// <summary>
        /// Places the logo panel 8 pixels in from the bottom-right corner of the drawn image, not
        /// of the PictureBox, so it sits on the picture even when Zoom leaves bars. Negative
        /// positions are clamped to 0, and the panel is brought above the image.
        /// </summary>
        private static void PositionCompanyLogo(PictureBox productImage, Control logoPanel)
        {
            if (productImage == null || logoPanel == null)
            {
                return;
            }

            Rectangle imageBounds = GetZoomedImageBounds(productImage);
            int logoX = imageBounds.Right - logoPanel.Width - 8;
            int logoY = imageBounds.Bottom - logoPanel.Height - 8;
            logoPanel.Location = new Point(Math.Max(0, logoX), Math.Max(0, logoY));
            logoPanel.BringToFront();
        }

        /// <summary>
        /// Looks up a localised string by key, passing the fallback through to RuntimeState.
        /// </summary>
        private string GetLang(string key, string fallback = "")
        {
            return RuntimeState.GetLanguageString(key, fallback);
        }

        /// <summary>
        /// Maps the UI language to the code the server expects: "en" stays, "cn" and "zh" become
        /// "cn", and anything else, including null, becomes "vi". The result also picks the font of
        /// the detail HTML.
        /// </summary>
        private string GetApiLang()
        {
            switch ((RuntimeState.CurrentLanguage ?? "vi").Trim().ToLowerInvariant())
            {
                case "en":
                    return "en";
                case "cn":
                case "zh":
                    return "cn";
                default:
                    return "vi";
            }
        }

        /// <summary>
        /// Fonts come from AppFontHelper with the current language, so each label's font follows
        /// the language setting; every call creates a new Font.
        /// </summary>
        private Font GetUiFont(float size, FontStyle style = FontStyle.Regular)
        {
            return AppFontHelper.CreateUiFont(RuntimeState.CurrentLanguage, size, style);
        }

        /// <summary>
        /// Scales a 96-DPI pixel value to the control's DPI and never shrinks it. At 144 DPI
        /// ScaleInt(10) gives 15; below 96 DPI, or when reading the DPI throws, the value is
        /// returned unchanged.
        /// </summary>
        private int ScaleInt(int value)
        {
            float scale = 1f;
            try
            {
                scale = Math.Max(1f, ReadDeviceDpi() / 96f);
            }
            catch
            {
                scale = 1f;
            }
            return (int)Math.Round(value * scale);
        }

        // Mono has no DeviceDpi: the read sits in its own method so that the MissingMethodException
        // it raises there is caught in ScaleInt.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadDeviceDpi()
        {
            return DeviceDpi;
        }

        /// <summary>
        /// Takes discountPercent off the price and never returns below zero. 20 with 15 gives 20 -
        /// 3 = 17; a percent of 0 or less only clamps the price, and above 100 the result is
        /// clamped to 0.
        /// </summary>
        private static decimal ApplyDiscount(decimal price, int discountPercent)
        {
            if (discountPercent <= 0)
                return Math.Max(0m, price);

            decimal discounted = price - (price * discountPercent / 100m);
            return Math.Max(0m, discounted);
        }

        /// <summary>
        /// Whole amounts print without decimals and others with up to two, in invariant culture,
        /// followed by a dollar sign: 17 gives "17 $" and 12.5 gives "12.5 $".
        /// </summary>
        private static string FormatPrice(decimal price)
        {
            return price.ToString(price % 1m == 0 ? "0" : "0.##", CultureInfo.InvariantCulture) + " $";
        }

        /// <summary>
        /// Chooses the base price from RuntimeState.PhanQuyen: 30 or above gives 0, exactly 20
        /// gives gianguoiquen, any other value gives gia, each clamped at 0. A null item costs 0.
        /// </summary>
        private static decimal GetShopPriceForPermission(ShopItemData item)
        {
            if (item == null)
            {
                return 0m;
            }

            int permission = RuntimeState.PhanQuyen;
            if (permission >= 30)
            {
                return 0m;
            }

            if (permission == 20)
            {
                return Math.Max(0m, item.gianguoiquen);
            }

            return Math.Max(0m, item.gia);
        }

        /// <summary>
        /// Clips a control to a rounded rectangle by setting its Region; the right and bottom arcs
        /// are moved one pixel in so they stay inside the bounds. Skipped while the control has no
        /// size.
        /// </summary>
        private static void ApplyRoundedRegion(Control control, int radius)
        {
            if (control.Width <= 0 || control.Height <= 0) return;
            int d = Math.Max(1, radius * 2);
            Rectangle bounds = new Rectangle(0, 0, control.Width, control.Height);
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(bounds.Left, bounds.Top, d, d, 180, 90);
                path.AddArc(bounds.Right - d - 1, bounds.Top, d, d, 270, 90);
                path.AddArc(bounds.Right - d - 1, bounds.Bottom - d - 1, d, d, 0, 90);
                path.AddArc(bounds.Left, bounds.Bottom - d - 1, d, d, 90, 90);
                path.CloseFigure();
                control.Region = new Region(path);
            }
        }

        // --- Giao diện ---
        private void BuildUI()
        {
            // Builds the fixed control tree once: a bordered filter strip, a gap, and a bordered
            // product area holding the custom-scrolled grid.
            this.Dock = DockStyle.Fill;
            this.BackColor = Color.White;
            this.Padding = new Padding(ScaleInt(10));

            // Panel lọc
            filterPanel = new Panel();
            // filterPanel fills filterFrame, whose 1-pixel padding over a grey background shows as
            // a thin border; docking overrides the Height set here.
            filterPanel.Dock = DockStyle.Fill;
            filterPanel.Height = ScaleInt(62);
            filterPanel.Padding = new Padding(ScaleInt(12), ScaleInt(6), ScaleInt(12), ScaleInt(6));
            filterPanel.BackColor = Color.White;
            // Filter blocks are placed by hand on each resize, not by docking.
            filterPanel.Resize += (a, b) => LayoutFilterControls();

            cboPublisher = CreateFilterCombo();
            cboShopGroup = CreateFilterCombo();
            cboSeason = CreateFilterCombo();
            cboSort = CreateFilterCombo();

            // Each block adds a label and then its combo; the label's Tag points to the combo so
            // LayoutFilterControls can pair them.
            AddFilterBlock(cboPublisher, GetLang("STR_PUBLISHER_FILTER", "Publisher"));
            AddFilterBlock(cboShopGroup, GetLang("STR_SHOP_GROUP_FILTER", "Software group"));
            AddFilterBlock(cboSeason, GetLang("STR_SEASON_FILTER", "Season group"));
            AddFilterBlock(cboSort, GetLang("STR_SORT_FILTER", "Sort"));

            // All four combos share one handler, so any change reloads the whole list from the
            // server.
            cboPublisher.SelectedIndexChanged += Filter_SelectedIndexChanged;
            cboShopGroup.SelectedIndexChanged += Filter_SelectedIndexChanged;
            cboSeason.SelectedIndexChanged += Filter_SelectedIndexChanged;
            cboSort.SelectedIndexChanged += Filter_SelectedIndexChanged;

            // Container chứa sản phẩm
            gridContainer = new DoubleBufferedPanel();
            gridContainer.Dock = DockStyle.Fill;
            // AutoScroll stays off: scrolling works by moving shopContentPanel and drawing
            // shopScrollBar, not through the panel's own scroll bars.
            gridContainer.AutoScroll = false;
            gridContainer.BackColor = Color.White;
            gridContainer.TabStop = true;
            gridContainer.Resize += GridContainer_Resize;
            gridContainer.MouseWheel += ShopScrollable_MouseWheel;
            // Focusing the grid on hover lets it receive mouse wheel messages without a click
            // first.
            gridContainer.MouseEnter += (a, b) => gridContainer.Focus();

            shopContentPanel = new DoubleBufferedPanel();
            shopContentPanel.Location = Point.Empty;
            shopContentPanel.BackColor = Color.White;
            shopContentPanel.MouseWheel += ShopScrollable_MouseWheel;
            shopContentPanel.MouseEnter += (a, b) => gridContainer.Focus();
            gridContainer.Controls.Add(shopContentPanel);

            // The rail stays hidden until the content is taller than the viewport;
            // UpdateGridLayout toggles it.
            shopScrollBar = new DoubleBufferedPanel();
            shopScrollBar.Dock = DockStyle.Right;
            shopScrollBar.Width = 8;
            shopScrollBar.BackColor = Color.White;
            shopScrollBar.Cursor = Cursors.Hand;
            shopScrollBar.Paint += ShopScrollBar_Paint;
            shopScrollBar.MouseDown += ShopScrollBar_MouseDown;
            shopScrollBar.MouseMove += ShopScrollBar_MouseMove;
            shopScrollBar.MouseUp += ShopScrollBar_MouseUp;
            shopScrollBar.MouseWheel += ShopScrollable_MouseWheel;
            shopScrollBar.Visible = false;

            Panel gridHost = new Panel();
            gridHost.Dock = DockStyle.Fill;
            gridHost.BackColor = Color.White;
            gridHost.Padding = new Padding(0);
            gridHost.MouseWheel += ShopScrollable_MouseWheel;
            // The Fill grid is added before the Right-docked rail. WinForms docks later-added
            // controls first, so the rail takes its strip and the grid fills the rest.
            gridHost.Controls.Add(gridContainer);
            gridHost.Controls.Add(shopScrollBar);

            filterFrame = new Panel();
            filterFrame.Dock = DockStyle.Top;
            filterFrame.Height = ScaleInt(64);
            filterFrame.BackColor = Color.FromArgb(214, 214, 214);
            filterFrame.Padding = new Padding(1);
            filterFrame.Controls.Add(filterPanel);

            frameGap = new Panel();
            frameGap.Dock = DockStyle.Top;
            frameGap.Height = ScaleInt(12);
            frameGap.BackColor = Color.White;

            productFrame = new Panel();
            productFrame.Dock = DockStyle.Fill;
            productFrame.BackColor = Color.FromArgb(214, 214, 214);
            productFrame.Padding = new Padding(1);
            productFrame.Controls.Add(gridHost);

            // Same docking rule: the Fill product frame is added first, so the gap and filter
            // frame, added later, claim their top strips before it fills what is left.
            this.Controls.Add(productFrame);
            this.Controls.Add(frameGap);
            this.Controls.Add(filterFrame);

            // Static options are set only once the combos exist; the publisher combo holds just
            // "All" until a response supplies the rest.
            InitializeStaticFilterOptions();
            AppFontHelper.ApplyChineseFont(this);
        }

        /// <summary>
        /// DropDownList stops free typing, so the selection is always one of the ComboOption items.
        /// </summary>
        private ComboBox CreateFilterCombo()
        {
            return new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = GetUiFont(10f, FontStyle.Regular)
            };
        }

        private void AddFilterBlock(ComboBox combo, string labelText)
        {
            Label lbl = new Label();
            lbl.Text = labelText;
            lbl.Font = GetUiFont(9f, FontStyle.Bold);
            lbl.ForeColor = Color.FromArgb(0, 102, 204);
            // The label is sized by LayoutFilterControls, so AutoSize is off.
            lbl.AutoSize = false;
            lbl.Tag = combo;
            filterPanel.Controls.Add(lbl);
            filterPanel.Controls.Add(combo);
        }

        /// <summary>
        /// Splits the panel width into four equal blocks, each a label over its combo. At 96 DPI
        /// and a 1000-pixel client width, available = 1000 - 24 - 30 = 946, so each block is 236
        /// wide, starting at x 12 and stepping 246.
        /// </summary>
        private void LayoutFilterControls()
        {
            if (filterPanel == null || filterPanel.Controls.Count == 0)
            {
                return;
            }

            int startX = ScaleInt(12);
            int gap = ScaleInt(10);
            int columns = 4;
            int available = Math.Max(1, filterPanel.ClientSize.Width - startX * 2 - gap * (columns - 1));
            int blockWidth = Math.Max(1, available / columns);
            int labelHeight = ScaleInt(18);
            int comboHeight = ScaleInt(32);
            int x = startX;

            // Only labels with a ComboBox Tag start a block, and combos are reached through their
            // label, so blocks follow the order of the AddFilterBlock calls.
            foreach (Control c in filterPanel.Controls)
            {
                Label lbl = c as Label;
                ComboBox combo = lbl != null ? lbl.Tag as ComboBox : null;
                if (lbl != null && combo != null)
                {
                    lbl.SetBounds(x, ScaleInt(4), blockWidth, labelHeight);
                    combo.SetBounds(x, lbl.Bottom + ScaleInt(3), blockWidth, comboHeight);
                    x += blockWidth + gap;
                }
            }
        }

        /// <summary>
        /// Filling the combos raises SelectedIndexChanged, so events are suppressed around it; this
        /// keeps these fills from starting loads of their own.
        /// </summary>
        private void InitializeStaticFilterOptions()
        {
            suppressFilterEvents = true;
            SetComboOptions(cboPublisher, new List<ComboOption> { new ComboOption("all", GetLang("STR_SHOP_FILTER_ALL", "All")) }, "all");
            SetComboOptions(cboSort, new List<ComboOption>
            {
                new ComboOption("newest", GetLang("STR_SORT_NEWEST", "Newest")),
                new ComboOption("oldest", GetLang("STR_SORT_OLDEST", "Oldest"))
            }, "newest");
            suppressFilterEvents = false;
        }

        /// <summary>
        /// Replaces all items and reselects the item whose Value equals selectedValue, or the first
        /// item if none does; an empty list leaves nothing selected. Callers set
        /// suppressFilterEvents around it, because setting SelectedIndex fires
        /// SelectedIndexChanged.
        /// </summary>
        private void SetComboOptions(ComboBox combo, List<ComboOption> options, string selectedValue)
        {
            if (combo == null) return;
            combo.BeginUpdate();
            combo.Items.Clear();
            foreach (ComboOption option in options)
            {
                combo.Items.Add(option);
            }

            int selectedIndex = 0;
            for (int i = 0; i < combo.Items.Count; i++)
            {
                ComboOption option = combo.Items[i] as ComboOption;
                if (option != null && option.Value == selectedValue)
                {
                    selectedIndex = i;
                    break;
                }
            }

            if (combo.Items.Count > 0)
            {
                combo.SelectedIndex = selectedIndex;
            }
            combo.EndUpdate();
        }

        /// <summary>
        /// No combo or no selection reads as "all", which every filter treats as no filter.
        /// </summary>
        private string GetComboValue(ComboBox combo)
        {
            ComboOption option = combo == null ? null : combo.SelectedItem as ComboOption;
            return option == null ? "all" : option.Value;
        }

        /// <summary>
        /// Each change starts a new load; loads still running are dropped by the generation check
        /// in LoadShopItemsAsync.
        /// </summary>
        private void Filter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suppressFilterEvents) return;
            _ = LoadShopItemsAsync();
        }

        // --- Lấy dữ liệu Shop ---
        private async Task<List<ShopItemData>> GetShopItemsAsync()
        {
            // Posts the filters and session fields to the shop list endpoint and returns the
            // filtered, sorted items. Each failure is logged and yields an empty list: HTTP error,
            // empty body, bad JSON, ok false, missing data or any exception. In those cases the
            // filter combos keep their old options.
            Stopwatch apiTimer = PerformanceLog.StartTimer();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // A new client is made per call with a 20-second limit; when it runs out,
                    // PostAsync throws and the outer catch returns an empty list.
                    client.Timeout = TimeSpan.FromSeconds(20);
                    // hide_owned is always sent as "1". The sort order is not part of the request;
                    // SortShopItems sorts the items after the reply.
                    var values = new Dictionary<string, string>
                    {
                        { "lang", GetApiLang() },
                        { "email", RuntimeState.Email ?? "" },
                        { "toolstoken", RuntimeState.ToolToken ?? "" },
                        { "publisher_filter", GetComboValue(cboPublisher) },
                        { "shop_group_filter", GetComboValue(cboShopGroup) },
                        { "season_filter", GetComboValue(cboSeason) },
                        { "hide_owned", "1" }
                    };
                    var content = new FormUrlEncodedContent(values);
                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/getshoplist");
                    // Email and token go through ShopDiagnostics.Mask before they are logged.
                    ShopDiagnostics.Info("getshoplist request", new Dictionary<string, string>
                    {
                        { "url", url },
                        { "email", ShopDiagnostics.Mask(RuntimeState.Email) },
                        { "toolstoken", ShopDiagnostics.Mask(RuntimeState.ToolToken) },
                        { "lang", GetApiLang() },
                        { "publisher_filter", GetComboValue(cboPublisher) },
                        { "shop_group_filter", GetComboValue(cboShopGroup) },
                        { "season_filter", GetComboValue(cboSeason) },
                        { "sort_order", GetComboValue(cboSort) },
                        { "hide_owned", "1" },
                        { "server", DomainHelper.GetSubDomain() }
                    });

                    var response = await client.PostAsync(url, content);
                    string json = await response.Content.ReadAsStringAsync();
                    PerformanceLog.Write("event=shop_api elapsed_ms=" + apiTimer.ElapsedMilliseconds + " delay_ms=0 status_code=" + (int)response.StatusCode + " body_bytes=" + (json == null ? 0 : json.Length) + " controls=" + PerformanceLog.CountControls(this));
                    ShopDiagnostics.Info("getshoplist response", new Dictionary<string, string>
                    {
                        { "status", ((int)response.StatusCode).ToString() },
                        { "reason", response.ReasonPhrase },
                        { "body_length", json == null ? "0" : json.Length.ToString(CultureInfo.InvariantCulture) }
                    });

                    if (!response.IsSuccessStatusCode)
                    {
                        return new List<ShopItemData>();
                    }

                    if (string.IsNullOrWhiteSpace(json))
                    {
                        return new List<ShopItemData>();
                    }

                    // Leading byte-order marks and whitespace are trimmed before parsing.
                    json = CleanApiJson(json);

                    ShopApiResponse result;
                    try
                    {
                        result = JsonConvert.DeserializeObject<ShopApiResponse>(json);
                    }
                    catch (Exception ex)
                    {
                        // When parsing fails, the whole body goes into the log as body_preview.
                        ShopDiagnostics.Error("getshoplist parse failed", ex, new Dictionary<string, string>
                        {
                            { "body_preview", json ?? "" }
                        });
                        return new List<ShopItemData>();
                    }

                    if (result == null || !result.ok || result.data == null)
                    {
                        ShopDiagnostics.Info("getshoplist rejected", new Dictionary<string, string>
                        {
                            { "result_null", (result == null).ToString() },
                            { "ok", result == null ? "" : result.ok.ToString() },
                            { "data_null", (result == null || result.data == null).ToString() }
                        });
                        return new List<ShopItemData>();
                    }

                    // The combos are refilled first, so the client-side filter below reads the
                    // restored selections. A selection whose option vanished from the new lists
                    // has already fallen back to "all".
                    UpdateDynamicFilters(result.publishers, result.groups, result.seasons);
                    // The server also receives the filters; this client pass drops any item that
                    // still does not match them.
                    List<ShopItemData> filteredItems = ApplyClientShopFilters(result.data);
                    SortShopItems(filteredItems);
                    PerformanceLog.Write("event=shop_api_parse elapsed_ms=" + apiTimer.ElapsedMilliseconds + " delay_ms=0 items=" + filteredItems.Count + " controls=" + PerformanceLog.CountControls(this));
                    return filteredItems;
                }
            }
            catch (Exception ex)
            {
                ShopDiagnostics.Error("getshoplist exception", ex, null);
                return new List<ShopItemData>();
            }
        }

        /// <summary>
        /// Removes byte-order marks, spaces, tabs and line breaks from the start only; null or
        /// blank input is returned as it is.
        /// </summary>
        private static string CleanApiJson(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return raw;
            }

            return raw.TrimStart('\uFEFF', '\uFEFF', ' ', '\r', '\n', '\t');
        }

        /// <summary>
        /// True when the filter is blank, "all" in any case, not an integer, or 0 or less;
        /// otherwise the item value must equal it. So "7" keeps only items with value 7, while
        /// "abc" keeps all.
        /// </summary>
        private static bool MatchesFilter(string filterValue, int itemValue)
        {
            if (string.IsNullOrWhiteSpace(filterValue) || string.Equals(filterValue, "all", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            int expected;
            if (!int.TryParse(filterValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out expected))
            {
                return true;
            }

            return expected <= 0 || itemValue == expected;
        }

        /// <summary>
        /// Keeps non-null items whose loai matches the publisher combo, nhomshop the group combo
        /// and season the season combo; a null list becomes an empty one.
        /// </summary>
        private List<ShopItemData> ApplyClientShopFilters(List<ShopItemData> items)
        {
            if (items == null)
            {
                return new List<ShopItemData>();
            }

            return items.FindAll(item =>
                item != null &&
                MatchesFilter(GetComboValue(cboPublisher), item.loai) &&
                MatchesFilter(GetComboValue(cboShopGroup), item.nhomshop) &&
                MatchesFilter(GetComboValue(cboSeason), item.season));
        }

        /// <summary>
        /// Sorts in place by id: ascending for "oldest", descending for any other value, so "all"
        /// or no selection also gives newest first.
        /// </summary>
        private void SortShopItems(List<ShopItemData> items)
        {
            if (items == null)
            {
                return;
            }

            if (string.Equals(GetComboValue(cboSort), "oldest", StringComparison.OrdinalIgnoreCase))
            {
                items.Sort((a, b) => a.id.CompareTo(b.id));
            }
            else
            {
                items.Sort((a, b) => b.id.CompareTo(a.id));
            }
        }

        /// <summary>
        /// Rebuilds the three server-driven combos. Each starts with an "All" option, and null
        /// entries and ids of 0 or below are skipped. Old selections are read first and restored by
        /// value afterwards.
        /// </summary>
        private void UpdateDynamicFilters(List<ShopFilterOption> publishers, List<ShopFilterOption> groups, List<ShopFilterOption> seasons)
        {
            string oldPublisher = GetComboValue(cboPublisher);
            string oldGroup = GetComboValue(cboShopGroup);
            string oldSeason = GetComboValue(cboSeason);

            List<ComboOption> publisherOptions = new List<ComboOption>();
            publisherOptions.Add(new ComboOption("all", GetLang("STR_SHOP_FILTER_ALL", "All")));
            if (publishers != null)
            {
                foreach (ShopFilterOption item in publishers)
                {
                    if (item != null && item.id > 0)
                    {
                        publisherOptions.Add(new ComboOption(item.id.ToString(CultureInfo.InvariantCulture), item.tieude ?? ""));
                    }
                }
            }

            List<ComboOption> groupOptions = new List<ComboOption>();
            groupOptions.Add(new ComboOption("all", GetLang("STR_SHOP_FILTER_ALL", "All")));
            // The hidden group set and the season title map are cleared and refilled from this
            // response alone, so ids from an earlier response do not linger.
            hiddenShopGroupIds.Clear();
            if (groups != null)
            {
                foreach (ShopFilterOption item in groups)
                {
                    if (item != null && item.id > 0)
                    {
                        // Groups with a hidden title never become options, and their ids are kept
                        // so IsHiddenShopItem can drop their items.
                        if (IsHiddenShopGroup(item))
                        {
                            hiddenShopGroupIds.Add(item.id);
                        }
                        else
                        {
                            groupOptions.Add(new ComboOption(item.id.ToString(CultureInfo.InvariantCulture), item.tieude ?? ""));
                        }
                    }
                }
            }

            List<ComboOption> seasonOptions = new List<ComboOption>();
            seasonOptions.Add(new ComboOption("all", GetLang("STR_SHOP_FILTER_ALL", "All")));
            shopSeasonTitles.Clear();
            if (seasons != null)
            {
                foreach (ShopFilterOption item in seasons)
                {
                    if (item != null && item.id > 0)
                    {
                        // A repeated season id overwrites the title in the map but still adds
                        // another combo option.
                        shopSeasonTitles[item.id] = item.tieude ?? "";
                        seasonOptions.Add(new ComboOption(item.id.ToString(CultureInfo.InvariantCulture), item.tieude ?? ""));
                    }
                }
            }

            // Suppression stops each of the three refills from starting another load.
            suppressFilterEvents = true;
            SetComboOptions(cboPublisher, publisherOptions, oldPublisher);
            SetComboOptions(cboShopGroup, groupOptions, oldGroup);
            SetComboOptions(cboSeason, seasonOptions, oldSeason);
            suppressFilterEvents = false;
        }

        /// <summary>
        /// Trims and lower-cases the text, then reports whether it contains either listed phrase,
        /// in accented or plain letters; null or blank text is never hidden.
        /// </summary>
        private static bool IsHiddenShopText(string text)
        {
            string normalized = (text ?? "").Trim().ToLowerInvariant();
            if (normalized.Length == 0) return false;
            return normalized.Contains("chưa rõ") || normalized.Contains("chua ro");
        }

        private static bool IsHiddenShopGroup(ShopFilterOption group)
        {
            return group != null && IsHiddenShopText(group.tieude);
        }

        /// <summary>
        /// An item is hidden when it is null, owned (isOwned 1), in a hidden group, or when its
        /// title, summary or content contains a hidden phrase.
        /// </summary>
        private bool IsHiddenShopItem(ShopItemData item)
        {
            if (item == null) return true;
            if (item.isOwned == 1) return true;
            if (hiddenShopGroupIds.Contains(item.nhomshop)) return true;
            return IsHiddenShopText(item.tieude) || IsHiddenShopText(item.tomtat) || IsHiddenShopText(item.noidung);
        }

        // --- Hiển thị Shop ---
        private async Task LoadShopItemsAsync()
        {
            // Rebuilds the card grid from a fresh server call. The generation number taken here is
            // compared after every await. When filters change twice quickly, the first load then
            // sees a newer number and discards its results instead of overwriting the second.
            Stopwatch renderTimer = PerformanceLog.StartTimer();
            int loadGeneration = ++shopLoadGeneration;
            var items = await GetShopItemsAsync();
            if (loadGeneration != shopLoadGeneration || IsDisposed)
            {
                return;
            }

            // Layout is suspended while old cards are removed and new ones added, so the panels do
            // not lay out again for every control.
            gridContainer.SuspendLayout();
            shopContentPanel.SuspendLayout();
            // Disposing a child also removes it from its parent's collection, so the loop runs
            // backward to keep the remaining indexes valid.
            for (int i = shopContentPanel.Controls.Count - 1; i >= 0; i--)
            {
                shopContentPanel.Controls[i].Dispose();
            }
            shopContentPanel.Controls.Clear();
            cardList.Clear();
            // Offset and height are reset before rendering, so a new list always starts at the
            // top.
            shopContentHeight = 0;
            shopScrollOffset = 0;
            PositionShopContent();

            int renderedCount = 0;
            foreach (var item in items)
            {
                // Only items with trangthai 1 that are not hidden get a card.
                if (item.trangthai != 1 || IsHiddenShopItem(item))
                {
                    continue;
                }

                try
                {
                    // The shown price is the permission-based base price less the khuyenmai
                    // percent; for example, gianguoiquen 40 at permission 20 with khuyenmai 25
                    // shows "30 $".
                    decimal basePrice = GetShopPriceForPermission(item);
                    decimal price = ApplyDiscount(basePrice, item.khuyenmai);
                    Panel card = CreateShopItem(item.id, item.tieude, item.tomtat, item.noidung, price, item.anhdaidien, item.logocongty, GetShopSeasonDisplay(item.season), item.isOwned == 1, false);
                    cardList.Add(card);
                    shopContentPanel.Controls.Add(card);
                    renderedCount++;

                    // Every eighth card the method yields to the message loop, so input and
                    // painting are not held up by a long list. After resuming it checks the
                    // generation again. If a newer load has started, it resumes layout without
                    // performing it and stops.
                    if (renderedCount % ShopRenderBatchSize == 0)
                    {
                        await Task.Yield();
                        if (loadGeneration != shopLoadGeneration || IsDisposed)
                        {
                            shopContentPanel.ResumeLayout(false);
                            gridContainer.ResumeLayout(false);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A card that fails to build is logged and skipped; the rest of the list still
                    // renders.
                    ShopDiagnostics.Error("create shop card failed", ex, new Dictionary<string, string>
                    {
                        { "idshop", item.id.ToString(CultureInfo.InvariantCulture) },
                        { "title", item.tieude ?? "" }
                    });
                }
            }

            // Cards get their bounds only here, after all are added; setting Bounds fires each
            // card's Resize, which lays out its children.
            UpdateGridLayout();
            shopContentPanel.ResumeLayout(true);
            gridContainer.ResumeLayout(true);
            gridContainer.Invalidate();
            shopScrollBar.Invalidate();
            PerformanceLog.Write("event=shop_render elapsed_ms=" + renderTimer.ElapsedMilliseconds + " delay_ms=0 items=" + (items == null ? 0 : items.Count) + " rendered=" + renderedCount + " controls=" + PerformanceLog.CountControls(this));
        }

        /// <summary>
        /// Text for a card's season line: the normalised title from shopSeasonTitles when present
        /// and not blank, else the id as digits, else the literal "21" for ids of 0 or below.
        /// </summary>
        private string GetShopSeasonDisplay(int seasonId)
        {
            string seasonTitle;
            if (seasonId > 0 && shopSeasonTitles.TryGetValue(seasonId, out seasonTitle))
            {
                string normalized = NormalizeShopSeasonTitle(seasonTitle);
                if (!string.IsNullOrWhiteSpace(normalized))
                {
                    return normalized;
                }
            }

            return seasonId > 0 ? seasonId.ToString(CultureInfo.InvariantCulture) : "21";
        }

        /// <summary>
        /// Blank titles give "21". A title with a number, spaces, then a dotted number joins the
        /// two with a dot, so "Season 24 1.0" gives "24.1.0". Otherwise one of the listed season
        /// prefixes, with an optional colon or dash, is stripped from the start, so "Season: 25"
        /// gives "25".
        /// </summary>
        private static string NormalizeShopSeasonTitle(string seasonTitle)
        {
            string raw = (seasonTitle ?? "").Trim();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "21";
            }

            Match standaloneVersion = Regex.Match(raw, @"(\d+)\s+(\d+\.\d+)");
            if (standaloneVersion.Success)
            {
                return standaloneVersion.Groups[1].Value + "." + standaloneVersion.Groups[2].Value;
            }

            return Regex.Replace(raw, @"^\s*(Season|Seasson|Nhóm\s*Season|Nhom\s*Season|赛季分组|赛季)\s*[:：-]?\s*", "", RegexOptions.IgnoreCase).Trim();
        }

        //update lưới
        private void GridContainer_Resize(object sender, EventArgs e)
        {
            UpdateGridLayout();
        }

        /// <summary>
        /// Lays out the cards in rows of one to five columns, with 8-pixel gaps and a fixed
        /// 270-pixel height. It then updates the content height, the scroll clamp and the rail
        /// visibility. With 12 cards in an 800-pixel client at 96 DPI: columns = min(5, 792 / 108 =
        /// 7) = 5. Card width is 752 / 5 = 150, plus 3 = 153, with a margin of 8. That gives 3 rows
        /// and a content height of 8 + 3 x 278 = 842.
        /// </summary>
        private void UpdateGridLayout()
        {
            // With no cards the content collapses to zero height and the rail hides.
            if (cardList.Count == 0)
            {
                shopContentHeight = 0;
                shopScrollOffset = 0;
                PositionShopContent();
                shopScrollBar.Visible = false;
                shopScrollBar.Invalidate();
                return;
            }

            int gap = 8;
            int clientWidth = Math.Max(1, gridContainer.ClientSize.Width);
            int minCardWidth = ScaleInt(100);
            int columnCount = Math.Max(1, Math.Min(5, (clientWidth - gap) / (minCardWidth + gap)));
            int shopAreaWidth = clientWidth - gap * (columnCount + 1);
            int cardWidth = shopAreaWidth / columnCount;
            // When the columns cannot reach the minimum width, the card takes the whole area
            // between the gaps.
            if (cardWidth < minCardWidth)
            {
                cardWidth = Math.Max(1, shopAreaWidth);
            }
            int extraWidthPerItem = ScaleInt(3);
            // The small extra width is capped so the cards never exceed the width between the two
            // outer gaps.
            cardWidth = Math.Min(cardWidth + extraWidthPerItem, Math.Max(1, (clientWidth - gap * 2) / columnCount));
            int used = columnCount * cardWidth + gap * (columnCount - 1);
            int remain = Math.Max(gap, clientWidth - used);
            // Leftover width is split evenly on both sides, but never below one gap, so the grid
            // stays centred.
            int marginX = Math.Max(gap, remain / 2);
            int cardHeight = 270;
            int rowCount = (int)Math.Ceiling((double)cardList.Count / columnCount);
            shopContentHeight = gap + rowCount * (cardHeight + gap);
            // Clamping after the height changes keeps the offset valid when the content got
            // shorter, for example after a card is removed.
            ClampShopScrollOffset();

            for (int i = 0; i < cardList.Count; i++)
            {
                // Cards fill rows left to right in cardList order: with 5 columns, index 7 lands
                // in row 1, column 2.
                int col = i % columnCount;
                int row = i / columnCount;
                int left = marginX + col * (cardWidth + gap);
                int top = gap + row * (cardHeight + gap);
                cardList[i].Bounds = new Rectangle(left, top, cardWidth, cardHeight);
            }
            
            shopScrollBar.Visible = GetShopMaxScrollOffset() > 0;
            PositionShopContent();
            shopScrollBar.Invalidate();
        }

        /// <summary>
        /// How far the content can move up: content height minus viewport height, or 0 when
        /// everything fits.
        /// </summary>
        private int GetShopMaxScrollOffset()
        {
            if (gridContainer == null) return 0;
            return Math.Max(0, shopContentHeight - gridContainer.ClientSize.Height);
        }

        private void ClampShopScrollOffset()
        {
            int maxOffset = GetShopMaxScrollOffset();
            if (shopScrollOffset < 0) shopScrollOffset = 0;
            if (shopScrollOffset > maxOffset) shopScrollOffset = maxOffset;
        }

        /// <summary>
        /// Clamps the requested offset to 0..max and moves the content only when the value actually
        /// changes, so repeated wheel or drag events at an end do no work.
        /// </summary>
        private void SetShopScrollOffset(int value)
        {
            int maxOffset = GetShopMaxScrollOffset();
            int next = Math.Max(0, Math.Min(value, maxOffset));
            if (next == shopScrollOffset) return;

            shopScrollOffset = next;
            PositionShopContent();
            shopScrollBar.Invalidate();
        }

        /// <summary>
        /// Keeps the content panel as wide as the viewport and at least as tall, and places it at Y
        /// = -offset. Size and Location are set only when they differ, which avoids extra layout
        /// passes and repaints.
        /// </summary>
        private void PositionShopContent()
        {
            if (shopContentPanel == null || gridContainer == null) return;
            int contentHeight = Math.Max(gridContainer.ClientSize.Height, shopContentHeight);
            if (shopContentPanel.Width != gridContainer.ClientSize.Width || shopContentPanelHeight != contentHeight)
            {
                shopContentPanel.Size = new Size(gridContainer.ClientSize.Width, contentHeight);
                shopContentPanelHeight = contentHeight;
            }

            Point next = new Point(0, -shopScrollOffset);
            if (shopContentPanel.Location != next) shopContentPanel.Location = next;
        }

        /// <summary>
        /// Each wheel notch moves 42 scaled pixels, up for a positive Delta and down otherwise;
        /// nothing happens when the content fits.
        /// </summary>
        private void ShopScrollable_MouseWheel(object sender, MouseEventArgs e)
        {
            if (GetShopMaxScrollOffset() <= 0) return;
            int step = e.Delta > 0 ? -ScaleInt(42) : ScaleInt(42);
            SetShopScrollOffset(shopScrollOffset + step);
        }

        /// <summary>
        /// Draws only the rounded thumb on the white rail, and nothing while the content fits; the
        /// paint time is recorded only when the thumb is drawn.
        /// </summary>
        private void ShopScrollBar_Paint(object sender, PaintEventArgs e)
        {
            Stopwatch paintTimer = PerformanceLog.StartTimer();
            if (GetShopMaxScrollOffset() <= 0) return;

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle thumb = GetShopScrollThumbRect();
            using (GraphicsPath path = CreateRoundRectPath(thumb, 4))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(0, 145, 230)))
            {
                e.Graphics.FillPath(brush, path);
            }
            PerformanceLog.RecordPaint("shop_scrollbar", paintTimer.ElapsedMilliseconds);
        }

        /// <summary>
        /// Thumb height is the rail height times the visible fraction, at least
        /// ShopScrollThumbMinHeight and at most the rail; its top follows the offset
        /// proportionally. For a 400-pixel rail and viewport with 1600 pixels of content: height
        /// 100, max offset 1200, free travel 300, so offset 600 puts the thumb at 150. It is
        /// centred across the 8-pixel rail at x = 2.
        /// </summary>
        private Rectangle GetShopScrollThumbRect()
        {
            int railHeight = Math.Max(1, shopScrollBar.ClientSize.Height);
            int viewportHeight = Math.Max(1, gridContainer.ClientSize.Height);
            int thumbHeight = Math.Max(ShopScrollThumbMinHeight, railHeight * viewportHeight / Math.Max(viewportHeight, shopContentHeight));
            thumbHeight = Math.Min(railHeight, thumbHeight);
            int maxOffset = GetShopMaxScrollOffset();
            int maxThumbY = Math.Max(0, railHeight - thumbHeight);
            int thumbY = maxOffset == 0 ? 0 : (maxThumbY * shopScrollOffset / maxOffset);
            return new Rectangle(Math.Max(0, (shopScrollBar.Width - ShopScrollThumbWidth) / 2), thumbY, ShopScrollThumbWidth, thumbHeight);
        }

        /// <summary>
        /// Builds a closed rounded-rectangle path from four corner arcs. The diameter is limited to
        /// the shorter side and kept at least 1, so a 4-pixel-wide thumb with radius 4 gets
        /// diameter 4 and fully round ends. The caller owns and disposes the path.
        /// </summary>
        private static GraphicsPath CreateRoundRectPath(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int diameter = Math.Max(1, Math.Min(radius * 2, Math.Min(rect.Width, rect.Height)));
            path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
            path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270, 90);
            path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// A left click on the rail outside the thumb first jumps so the thumb centres on the
        /// pointer, then starts a drag from the new position. A click on the thumb starts the drag
        /// directly. Capture keeps move events coming after the pointer leaves the rail.
        /// </summary>
        private void ShopScrollBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (GetShopMaxScrollOffset() <= 0 || e.Button != MouseButtons.Left) return;

            Rectangle thumb = GetShopScrollThumbRect();
            if (!thumb.Contains(e.Location))
            {
                int targetY = e.Y - thumb.Height / 2;
                int maxThumbY = Math.Max(1, shopScrollBar.ClientSize.Height - thumb.Height);
                // Example: a 400-pixel rail with a 100-pixel thumb and max offset 1200, clicked at
                // y 250, gives a target of 200 and an offset of 200 x 1200 / 300 = 800. A click
                // near the top gives a negative value, which SetShopScrollOffset clamps to 0.
                SetShopScrollOffset(targetY * GetShopMaxScrollOffset() / maxThumbY);
                thumb = GetShopScrollThumbRect();
            }

            shopScrollDragging = true;
            shopScrollDragStartY = e.Y;
            shopScrollDragStartOffset = shopScrollOffset;
            shopScrollBar.Capture = true;
        }

        /// <summary>
        /// Converts pointer travel since mouse down into content travel at the thumb's ratio: with
        /// 300 pixels of free thumb travel and max offset 1200, a 30-pixel drag moves the content
        /// 120. Measuring from the drag start keeps rounding from adding up over many move events.
        /// </summary>
        private void ShopScrollBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (!shopScrollDragging) return;

            Rectangle thumb = GetShopScrollThumbRect();
            int maxThumbY = Math.Max(1, shopScrollBar.ClientSize.Height - thumb.Height);
            int dragDelta = e.Y - shopScrollDragStartY;
            int offsetDelta = dragDelta * GetShopMaxScrollOffset() / maxThumbY;
            SetShopScrollOffset(shopScrollDragStartOffset + offsetDelta);
        }

        private void ShopScrollBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the drag and gives up mouse capture.
            shopScrollDragging = false;
            shopScrollBar.Capture = false;
        }

        //Mẫu sản phẩm
        private Panel CreateShopItem(int id, string title, string summary, string content, decimal price, string imageUrl, string logoUrl, string seasonDisplay, bool isOwned, bool isUpdatePurchase)
        {
            // Builds one product card: image with a circular logo overlay, title, season line,
            // price and buy button. Child positions are set in the card's Resize handler, so they
            // have no layout until UpdateGridLayout gives the card bounds. Both URLs are
            // normalised first.
            imageUrl = NormalizeImageUrl(imageUrl);
            logoUrl = NormalizeImageUrl(logoUrl);
            Panel card = new Panel();
            card.BackColor = Color.White;
            // The border is drawn one pixel in from the right and bottom so it falls inside the
            // client area.
            card.Paint += (s, e) =>
            {
                Stopwatch paintTimer = PerformanceLog.StartTimer();
                Rectangle borderRect = card.ClientRectangle;
                borderRect.Width = Math.Max(0, borderRect.Width - 1);
                borderRect.Height = Math.Max(0, borderRect.Height - 1);
                ControlPaint.DrawBorder(e.Graphics, borderRect, Color.FromArgb(220, 220, 220), ButtonBorderStyle.Solid);
                PerformanceLog.RecordPaint("shop_card", paintTimer.ElapsedMilliseconds);
            };
            // Captured by the logo callback and the picture's Paint handler; it stays null until
            // the logo arrives, and the ring is drawn either way.
            Image logoImage = null;

            // Hình sản phẩm
            PictureBox pic = new PictureBox();
            pic.BackColor = Color.White;
            pic.SizeMode = PictureBoxSizeMode.Zoom;
            SharedImageCache.LoadPictureBox(pic, imageUrl);
            // The logo is loaded through the same cache with a callback that stores the image and
            // repaints the picture, which then draws it over the product image.
            SharedImageCache.LoadControlImage(pic, logoUrl, image =>
            {
                logoImage = image;
                pic.Invalidate();
            });
            pic.Paint += (s, e) =>
            {
                Stopwatch paintTimer = PerformanceLog.StartTimer();
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

                // The logo box is 52 pixels, 8 pixels in from the picture's bottom-right corner.
                // The image is clipped to an ellipse 2 pixels inside that box and 5 pixels
                // smaller, and the orange ring is drawn on the same ellipse.
                int logoSize = 52;
                Rectangle outer = new Rectangle(pic.Width - logoSize - 8, pic.Height - logoSize - 8, logoSize, logoSize);
                Rectangle inner = new Rectangle(Math.Max(0, outer.X + 2), Math.Max(0, outer.Y + 2), outer.Width - 5, outer.Height - 5);
                if (logoImage != null)
                {
                    using (var path = new GraphicsPath())
                    {
                        path.AddEllipse(inner);
                        // The clip is reset right after drawing, so the ring and later painting
                        // are not confined to the ellipse.
                        e.Graphics.SetClip(path);
                        e.Graphics.DrawImage(logoImage, inner);
                        e.Graphics.ResetClip();
                    }
                }

                using (Pen orangeRing = new Pen(Color.FromArgb(255, 140, 0), 2))
                {
                    e.Graphics.DrawEllipse(orangeRing, inner);
                }
                PerformanceLog.RecordPaint("shop_logo", paintTimer.ElapsedMilliseconds);
            };

            // Tiêu đề
            Label lblTitle = new Label();
            lblTitle.Text = title;
            lblTitle.TextAlign = ContentAlignment.TopCenter;
            lblTitle.Font = GetUiFont(10, FontStyle.Bold);
            lblTitle.ForeColor = Color.DeepSkyBlue;

            // The season labels are hidden when there is no season text; the title then sits
            // directly above the price row.
            bool showSeasonLine = !string.IsNullOrWhiteSpace(seasonDisplay);
            Label lblSeasonText = new Label();
            lblSeasonText.Text = "SEASON";
            lblSeasonText.TextAlign = ContentAlignment.MiddleLeft;
            lblSeasonText.Font = GetUiFont(8.5f, FontStyle.Bold);
            lblSeasonText.ForeColor = Color.DarkRed;
            lblSeasonText.Visible = showSeasonLine;

            Label lblSeasonValue = new Label();
            lblSeasonValue.Text = (seasonDisplay ?? "").Trim();
            lblSeasonValue.TextAlign = ContentAlignment.MiddleRight;
            lblSeasonValue.Font = GetUiFont(9, FontStyle.Bold);
            lblSeasonValue.ForeColor = Color.DarkRed;
            lblSeasonValue.Visible = showSeasonLine;

            // Giá
            Label lblPrice = new Label();
            lblPrice.Text = FormatPrice(price);
            lblPrice.TextAlign = ContentAlignment.MiddleLeft;
            lblPrice.ForeColor = Color.DarkOrange;
            lblPrice.Font = GetUiFont(11, FontStyle.Bold);

            Guna.UI2.WinForms.Guna2Button btnCart = new Guna.UI2.WinForms.Guna2Button();
            btnCart.Text = GetLang("STR_BUY", "BUY");
            btnCart.FillColor = Color.DarkOrange;
            btnCart.HoverState.FillColor = Color.FromArgb(255, 150, 18);
            btnCart.PressedColor = Color.FromArgb(220, 105, 0);
            btnCart.BorderRadius = 8;
            btnCart.BorderThickness = 0;
            btnCart.ForeColor = Color.White;
            btnCart.Font = GetUiFont(8.5f, FontStyle.Bold);
            btnCart.Cursor = Cursors.Hand;
            btnCart.Enabled = true;
            // While the request runs, the button is disabled and shows "...", so a second click
            // cannot post twice. On success the captured isOwned flag is set and the card is
            // removed from the grid. Otherwise the button comes back, unless the card was disposed
            // in the meantime.
            btnCart.Click += async (a, b) =>
            {
                btnCart.Enabled = false;
                btnCart.Text = "...";
                bool ownedAfterBuy = await BuyProductAsync(id);
                if (ownedAfterBuy)
                {
                    isOwned = true;
                    RemoveShopCard(card);
                    return;
                }
                if (!card.IsDisposed)
                {
                    btnCart.Enabled = true;
                    btnCart.Text = GetLang("STR_BUY", "BUY");
                }
            };

            int cardPadding = 10;
            int actionGap = 4;
            // Lays out children bottom-up from the card size. For a 153x270 card: button 66x30 at
            // (74, 228), price at (10, 231) and 58 wide, season line at y 206, title at y 184,
            // picture at (10, 10) sized 131x170. The picture keeps at least 55 pixels of height
            // however small the card is.
            card.Resize += (a, b) =>
            {
                btnCart.Size = new Size((card.Width / 2) - cardPadding, 30);
                btnCart.Location = new Point(card.Width - btnCart.Width - cardPadding - 3, card.Height - btnCart.Height - 12);
                int priceWidth = btnCart.Left - cardPadding - 6;
                lblPrice.Location = new Point(cardPadding, btnCart.Top + 3);
                lblPrice.Size = new Size(priceWidth, 24);
                int actionTop = btnCart.Top;
                int innerWidth = card.Width - (cardPadding * 2);
                lblSeasonText.Width = innerWidth / 2;
                lblSeasonText.Height = 18;
                lblSeasonText.Location = new Point(cardPadding, actionTop - lblSeasonText.Height - actionGap);
                lblSeasonValue.Width = innerWidth - lblSeasonText.Width;
                lblSeasonValue.Height = 18;
                lblSeasonValue.Location = new Point(lblSeasonText.Right, lblSeasonText.Top);

                lblTitle.Width = innerWidth;
                lblTitle.Height = 20;
                // Without a season line, the title's bottom moves down to just above the button
                // row.
                int titleBottom = showSeasonLine ? lblSeasonText.Top : actionTop - actionGap;
                lblTitle.Location = new Point(cardPadding, titleBottom - lblTitle.Height - 2);

                pic.Location = new Point(cardPadding, cardPadding);
                pic.Width = card.Width - (cardPadding * 2) - 2;
                pic.Height = Math.Max(55, lblTitle.Top - cardPadding - actionGap);
                card.Invalidate();
                pic.Invalidate();
            };

            card.Controls.Add(pic);
            card.Controls.Add(lblTitle);
            card.Controls.Add(lblSeasonText);
            card.Controls.Add(lblSeasonValue);
            card.Controls.Add(lblPrice);
            card.Controls.Add(btnCart);

            // Sự kiện click mở thông tin sản phẩm
            EventHandler openDetail = (a, b) =>
            {
                // Opens the detail dialog. It is wired to the picture, title and season labels but
                // not to the price or the button, so clicking Buy never opens it.
                ShowProductDetail(id, title, summary, content, imageUrl, logoUrl, isOwned);
            };

            pic.Click += openDetail;
            lblTitle.Click += openDetail;
            lblSeasonText.Click += openDetail;
            lblSeasonValue.Click += openDetail;
            // Attached after all children are added, because AttachShopMouseWheel walks the child
            // tree as it stands.
            AttachShopMouseWheel(card);

            return card;
        }

        /// <summary>
        /// Removes the card from cardList before disposing it, so UpdateGridLayout reflows the
        /// remaining cards into the gap and shrinks the scroll range; a null card is ignored.
        /// </summary>
        private void RemoveShopCard(Panel card)
        {
            if (card == null) return;
            cardList.Remove(card);
            if (shopContentPanel != null && shopContentPanel.Controls.Contains(card))
            {
                shopContentPanel.Controls.Remove(card);
            }
            card.Dispose();
            UpdateGridLayout();
            gridContainer.Invalidate();
            shopScrollBar.Invalidate();
        }

        /// <summary>
        /// Recursively hooks the wheel handler and hover focus onto a control and all its current
        /// children, so the wheel scrolls the grid wherever the pointer is over a card.
        /// </summary>
        private void AttachShopMouseWheel(Control control)
        {
            control.MouseWheel += ShopScrollable_MouseWheel;
            control.MouseEnter += (a, b) => gridContainer.Focus();
            foreach (Control child in control.Controls)
            {
                AttachShopMouseWheel(child);
            }
        }

        /// <summary>
        /// Turns a stored image path into a full URL. Blank input gives "", and backslashes become
        /// slashes. An absolute URL whose host runs straight into "images/" without a slash gets
        /// one inserted, and other http or https URLs are kept. Anything else becomes a path on the
        /// app's domain via DomainHelper.BuildUrl, with leading slashes removed.
        /// </summary>
        private string NormalizeImageUrl(string imageUrl)
        {
            string trimmed = (imageUrl ?? "").Trim();
            if (string.IsNullOrWhiteSpace(trimmed)) return "";

            trimmed = trimmed.Replace("\\", "/");

            var absoluteMatch = Regex.Match(trimmed, @"^(https?://[^/]+)(images/.*)$", RegexOptions.IgnoreCase);
            if (absoluteMatch.Success)
            {
                return absoluteMatch.Groups[1].Value + "/" + absoluteMatch.Groups[2].Value;
            }

            if (trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return trimmed;
            }

            return DomainHelper.BuildUrl(trimmed.TrimStart('/'));
        }

        // Form chi tiết sản phẩm
        private void ShowProductDetail(int id, string title, string summary, string content, string imageUrl, string logoUrl, bool isOwned)
        {
            // Shows a fixed-size modal dialog: the product image on the left, and on the right the
            // title, a scrolling summary, HTML content and a close button. The call blocks until
            // the dialog closes.
            Form frm = new Form();
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.Size = new Size(800, 500);
            frm.BackColor = Color.FromArgb(245, 247, 251);
            frm.FormBorderStyle = FormBorderStyle.FixedDialog;
            frm.MaximizeBox = false;
            frm.MinimizeBox = false;
            frm.Text = GetLang("STR_SHOP", "Shop");

            // Header / Breadcrumbs
            Panel pnlHeader = new Panel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(20, 0, 20, 0) };
            // The home label shows one glyph from the Segoe MDL2 Assets symbol font, followed by
            // the breadcrumb text.
            Label lblHome = new Label { Text = "\uE80F", Font = new Font("Segoe MDL2 Assets", 12), ForeColor = Color.FromArgb(100, 100, 100), AutoSize = true, Location = new Point(15, 17) };
            Label lblBread = new Label { Text = "  >   " + frm.Text, AutoSize = true, Font = GetUiFont(10, FontStyle.Regular), ForeColor = Color.DimGray, Location = new Point(35, 16) };
            pnlHeader.Controls.Add(lblHome);
            pnlHeader.Controls.Add(lblBread);

            // Main bounding panel
            Panel pnlMainBounds = new Panel { Location = new Point(20, 60), Size = new Size(frm.ClientSize.Width - 40, frm.ClientSize.Height - 80), BackColor = Color.White };
            // Sized from the form's client area with 20-pixel margins and anchored on all sides,
            // so it keeps those margins if the client area changes.
            pnlMainBounds.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Left Inner Panel (White background wrapper for image)
            Panel pnlImageArea = new Panel { Dock = DockStyle.Left, Width = 260, Padding = new Padding(15) };

            Panel imgContainer = new Panel { Dock = DockStyle.Fill };
            PictureBox detailPic = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            SharedImageCache.LoadPictureBox(detailPic, imageUrl);
            imgContainer.Controls.Add(detailPic);
            pnlImageArea.Controls.Add(imgContainer);

            // Right Inner Panel (Details & Buttons)
            Panel pnlDetailsArea = new Panel { Dock = DockStyle.Fill, Padding = new Padding(20, 25, 30, 15) };

            Label lblTitle = new Label { Dock = DockStyle.Top, Height = 40, Text = title ?? "", Font = GetUiFont(18, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };

            // Label hiển thị tóm tắt sản phẩm bên phải
            Panel summaryPanel = new Panel { Dock = DockStyle.Top, Height = 49, BackColor = Color.White };
            // AutoSize lets the summary grow wider than its panel on one line, and the timer then
            // scrolls it sideways; UseMnemonic off keeps ampersands literal.
            Label lblSummary = new Label { AutoSize = true, Text = summary ?? "", Font = GetUiFont(10, FontStyle.Regular), ForeColor = Color.FromArgb(100, 100, 100), Location = new Point(0, 7), UseMnemonic = false };
            summaryPanel.Controls.Add(lblSummary);

            // Pause counter for the marquee: 30 ticks at 45 ms hold the text still for about 1.35
            // seconds at the start and after each pass.
            int summaryPauseTicks = 0;
            Timer summaryTimer = new Timer { Interval = 45 };
            summaryPanel.Resize += (a, b) =>
            {
                lblSummary.Location = new Point(0, 7);
                summaryPauseTicks = 30;
            };
            // Once the pause is over, each tick moves the summary one pixel left; when its right
            // edge reaches the panel's right edge it jumps back and pauses again. Text that fits,
            // or a hidden panel, is held at the left edge.
            summaryTimer.Tick += (a, b) =>
            {
                if (!summaryPanel.Visible || lblSummary.Width <= summaryPanel.Width)
                {
                    lblSummary.Left = 0;
                    return;
                }

                if (summaryPauseTicks > 0)
                {
                    summaryPauseTicks--;
                    return;
                }

                lblSummary.Left--;
                if (lblSummary.Right <= summaryPanel.Width)
                {
                    lblSummary.Left = 0;
                    summaryPauseTicks = 30;
                }
            };
            // The timer starts only once the form is shown, and it is stopped and disposed on
            // close, so it never ticks against a closed form.
            frm.Shown += (a, b) =>
            {
                lblSummary.Left = 0;
                summaryPauseTicks = 30;
                summaryTimer.Start();
            };
            frm.FormClosed += (a, b) =>
            {
                summaryTimer.Stop();
                summaryTimer.Dispose();
            };

            // Detail HTML Content Box
            WebBrowser wb = new WebBrowser { Dock = DockStyle.Fill, IsWebBrowserContextMenuEnabled = false, ScriptErrorsSuppressed = true };
            string htmlFont = GetApiLang() == "cn" ? "Noto Sans SC" : "Segoe UI";
            // The content string is placed inside a body element with a base font; Noto Sans SC is
            // chosen when the API language is "cn".
            wb.DocumentText = "<html><body style='font-family:" + htmlFont + "; font-size:14px; color:#444; margin:0;'>" + content + "</body></html>";

            // Action Panel (Bottom Right)
            Panel pnlActions = new Panel { Dock = DockStyle.Bottom, Height = 49, BackColor = Color.White };

            Guna.UI2.WinForms.Guna2Button btnClose = new Guna.UI2.WinForms.Guna2Button
            {
                Size = new Size(90, 34),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Text = GetLang("STR_EXIT", "THOÁT"),
                BorderRadius = 8,
                FillColor = Color.White,
                ForeColor = Color.DarkRed,
                BorderThickness = 1,
                BorderColor = Color.DarkRed,
                Font = GetUiFont(8.5f, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnClose.HoverState.FillColor = Color.FromArgb(220, 240, 255);
            btnClose.HoverState.BorderColor = Color.DeepSkyBlue;
            btnClose.Click += (a, b) => frm.Close();

            pnlActions.Resize += (a, b) =>
            {
                btnClose.Location = new Point(pnlActions.Width - btnClose.Width, 15);
            };

            pnlActions.Controls.Add(btnClose);

            // Assembling Layout
            pnlDetailsArea.Controls.Add(wb);
            pnlDetailsArea.Controls.Add(pnlActions);
            pnlDetailsArea.Controls.Add(summaryPanel);
            pnlDetailsArea.Controls.Add(lblTitle);

            pnlMainBounds.Controls.Add(pnlDetailsArea);
            pnlMainBounds.Controls.Add(pnlImageArea);

            frm.Controls.Add(pnlMainBounds);
            frm.Controls.Add(pnlHeader);

            // Uses the hosting form as owner when there is one, so the dialog centres on it and
            // stays above it.
            if (this.FindForm() != null)
                frm.ShowDialog(this.FindForm());
            else
                frm.ShowDialog();
        }

        // Mua sản phẩm
        private async Task<bool> BuyProductAsync(int productId)
        {
            // Posts a purchase for productId and returns true only when the reply parses with ok
            // true. Each outcome shows exactly one message box. HTTP failure, an empty body, bad
            // JSON or an exception show the generic API error. Otherwise the server's message is
            // used as a language key, with success or failure text as fallback.
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20);
                    string url = DomainHelper.BuildUrl("/admin/dataload-ajax/datatable/buyshop");
                    var content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "email", RuntimeState.Email ?? "" },
                        { "toolstoken", RuntimeState.ToolToken ?? "" },
                        { "idshop", productId.ToString() },
                        { "lang", GetApiLang() }
                    });

                    ShopDiagnostics.Info("buyshop request", new Dictionary<string, string>
                    {
                        { "url", url },
                        { "email", ShopDiagnostics.Mask(RuntimeState.Email) },
                        { "toolstoken", ShopDiagnostics.Mask(RuntimeState.ToolToken) },
                        { "idshop", productId.ToString() },
                        { "lang", GetApiLang() },
                        { "server", DomainHelper.GetSubDomain() }
                    });

                    var response = await client.PostAsync(url, content);
                    string json = await response.Content.ReadAsStringAsync();
                    ShopDiagnostics.Info("buyshop response", new Dictionary<string, string>
                    {
                        { "status", ((int)response.StatusCode).ToString() },
                        { "reason", response.ReasonPhrase },
                        { "body_length", json == null ? "0" : json.Length.ToString(CultureInfo.InvariantCulture) }
                    });

                    // A non-success status or a blank body is reported before any parse is
                    // attempted.
                    if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(json))
                    {
                        MessageBox.Show(GetLang("STR_API_ERROR", "API Error"));
                        return false;
                    }

                    BuyApiResponse result;
                    try
                    {
                        result = JsonConvert.DeserializeObject<BuyApiResponse>(json);
                    }
                    catch (Exception ex)
                    {
                        ShopDiagnostics.Error("buyshop parse failed", ex, new Dictionary<string, string>
                        {
                            { "idshop", productId.ToString() },
                            { "body_preview", json ?? "" }
                        });
                        MessageBox.Show(GetLang("STR_API_ERROR", "API Error"));
                        return false;
                    }

                    if (result != null && result.ok)
                    {
                        ShopDiagnostics.Info("buyshop success", new Dictionary<string, string>
                        {
                            { "idshop", productId.ToString() },
                            { "message", result.message }
                        });
                        // result.message is passed as the language key, with the localised success
                        // text as its fallback.
                        MessageBox.Show(GetLang(result.message, GetLang("STR_BUY_SUCCESS", "Purchase successful")));
                        return true;
                    }
                    else
                    {
                        ShopDiagnostics.Info("buyshop failed", new Dictionary<string, string>
                        {
                            { "idshop", productId.ToString() },
                            { "result_null", (result == null).ToString() },
                            { "ok", result == null ? "" : result.ok.ToString() },
                            { "message", result == null ? "" : result.message }
                        });
                        MessageBox.Show(result != null ? GetLang(result.message, GetLang("STR_BUY_FAIL", "Purchase failed")) : GetLang("STR_BUY_FAIL", "Purchase failed"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ShopDiagnostics.Error("buyshop exception", ex, new Dictionary<string, string>
                {
                    { "idshop", productId.ToString() }
                });
                MessageBox.Show(GetLang("STR_API_ERROR", "API Error"));
                return false;
            }
        }

        /// <summary>
        /// Load handler hooked up in InitializeComponent; its body is empty.
        /// </summary>
        private void ShopView_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Disposes the components container when disposing, then lets the base control dispose its
        /// children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: font-based autoscaling and the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ShopView";
            this.Load += new EventHandler(this.ShopView_Load);
            this.ResumeLayout(false);
        }
    }
}
