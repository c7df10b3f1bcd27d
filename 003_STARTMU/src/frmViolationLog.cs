/*
 * Shows the summarized violation records that ViolationLogStore reads from one log file in a
 * read-only grid, filtered by account, character and a date range, and lets the user delete one
 * record at a time. The constructor builds the controls and then loads once, and Search reloads
 * using the current filter values. Each grid row keeps its record in Tag. Delete reads that record
 * back and passes it to DeleteSummary, and the grid reloads only when the call returns true.
 * Alt+click on a row deletes that row at once, just as the Delete button does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// Violation log form showing the summarized violation records.
    /// </summary>
    public sealed class frmViolationLog : Form
    {
        private readonly UC_Connect owner;
        /// <summary>
        /// Passed unchanged to every read and delete call, so all the form's operations act on the
        /// same log file.
        /// </summary>
        private readonly string logPath;
        private TextBox txtAccount;
        private TextBox txtCharacter;
        private DateTimePicker dtFrom;
        private DateTimePicker dtTo;
        /// <summary>
        /// Each row's Tag holds the ViolationLogRecord it was built from, and DeleteSelected
        /// depends on that.
        /// </summary>
        private DataGridView grid;

        public frmViolationLog(UC_Connect owner, string logPath)
        {
            this.owner = owner;
            this.logPath = logPath;
            // BuildUi must run first because LoadData reads the filter controls and fills the grid
            // that BuildUi creates.
            BuildUi();
            LoadData();
        }

        private void BuildUi()
        {
            Text       = Lang.T("ViolationLog");
            Icon       = Properties.Resources.logo;
            ShowIcon   = true;
            StartPosition = FormStartPosition.CenterParent;
            Size       = new Size(960, 470);
            MinimumSize = new Size(960, 420);
            Font       = Lang.UiFont(9f, FontStyle.Regular);

            var top = new Panel { Dock = DockStyle.Top, Height = 48, Padding = new Padding(0, 10, 10, 6) };

            txtAccount   = new TextBox { Width = 120 };
            txtCharacter = new TextBox { Width = 120 };
            // The default range runs from seven days before today up to today.
            dtFrom = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd", Value = DateTime.Today.AddDays(-7) };
            dtTo   = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd", Value = DateTime.Today };

            var btnSearch = new Button { Text = Lang.T("Search"), Width = 80, Height = 25 };
            btnSearch.Click += (s, e) => LoadData();

            var btnDelete = new Button { Text = Lang.T("Delete"), Width = 70, Height = 25, BackColor = Color.MistyRose, FlatStyle = FlatStyle.Flat };
            btnDelete.Click += (s, e) => DeleteSelected();

            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            panel.Controls.Add(new Label { Text = Lang.T("Account"),   AutoSize = true, Margin = new Padding(0, 6, 5, 0) });
            panel.Controls.Add(txtAccount);
            panel.Controls.Add(new Label { Text = Lang.T("Character"), AutoSize = true, Margin = new Padding(15, 6, 5, 0) });
            panel.Controls.Add(txtCharacter);
            panel.Controls.Add(new Label { Text = Lang.T("FromDate"),  AutoSize = true, Margin = new Padding(15, 6, 5, 0) });
            panel.Controls.Add(dtFrom);
            panel.Controls.Add(new Label { Text = Lang.T("ToDate"),    AutoSize = true, Margin = new Padding(15, 6, 5, 0) });
            panel.Controls.Add(dtTo);
            panel.Controls.Add(btnSearch);
            panel.Controls.Add(btnDelete);
            top.Controls.Add(panel);

            grid = new DataGridView
            {
                Dock                 = DockStyle.Fill,
                AllowUserToAddRows   = false,
                RowHeadersVisible    = false,
                ReadOnly             = true,
                SelectionMode        = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode  = DataGridViewAutoSizeColumnsMode.None,
                BackgroundColor      = Color.White
            };
            // These column names are the keys ApplyColumnLayout looks up. Their order must match
            // the order of the values in LoadData's Rows.Add call.
            grid.Columns.Add("STT",           Lang.T("OrderNumber"));
            grid.Columns.Add("Account",       Lang.T("Account"));
            grid.Columns.Add("Character",     Lang.T("Character"));
            grid.Columns.Add("ViolationType", Lang.T("ViolationType"));
            grid.Columns.Add("Software",      Lang.T("ViolationSoftware"));
            grid.Columns.Add("Time",          Lang.T("DetectedTime"));
            grid.Columns.Add("Total",         Lang.T("Violation"));

            ApplyColumnLayout();

            grid.CellMouseClick += Grid_CellMouseClick;

            // The Fill grid is added before the Top panel so the panel takes its strip first and
            // the grid fills the space that remains.
            Controls.Add(grid);
            Controls.Add(top);
        }

        /// <summary>
        /// The default widths add up to 930, which fits inside the form's 960-pixel width and
        /// minimum width.
        /// </summary>
        private void ApplyColumnLayout()
        {
            grid.Columns["STT"].Width           = 48;
            grid.Columns["Account"].Width       = 95;
            grid.Columns["Character"].Width     = 115;
            grid.Columns["ViolationType"].Width = 92;
            grid.Columns["Software"].Width      = 373;
            grid.Columns["Time"].Width          = 122;
            grid.Columns["Total"].Width         = 85;
            grid.Columns["STT"].MinimumWidth           = 42;
            grid.Columns["Account"].MinimumWidth       = 60;
            grid.Columns["Character"].MinimumWidth     = 100;
            grid.Columns["ViolationType"].MinimumWidth = 85;
            grid.Columns["Software"].MinimumWidth      = 260;
            grid.Columns["Time"].MinimumWidth          = 125;
            grid.Columns["Total"].MinimumWidth         = 65;
        }

        private void LoadData()
        {
            // Clearing first makes a reload replace the rows instead of appending to them.
            grid.Rows.Clear();

            List<ViolationLogRecord> records = ViolationLogStore.ReadSummary(logPath, txtAccount.Text, txtCharacter.Text, dtFrom.Value, dtTo.Value);

            // The order numbers restart at 1 on every load, so they follow the returned order and
            // not any stored identifier.
            int i = 1;
            foreach (var record in records)
            {
                grid.Rows.Add(i++, record.AccountName, record.CharacterName, TranslateViolationType(record.ViolationType), record.SoftwareName, record.DetectedAt.ToString("yyyy-MM-dd HH:mm"), record.Total);
                // The new row is always the last one, so the record is attached to the row just
                // added.
                grid.Rows[grid.Rows.Count - 1].Tag = record;
            }
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A click on the column header reports row index -1 and is ignored.
            if (e.RowIndex < 0) return;
            if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
            {
                // Math.Max maps a header column index of -1 to 0. Setting CurrentCell makes the
                // clicked row the one that DeleteSelected reads, whatever was selected before.
                grid.CurrentCell = grid.Rows[e.RowIndex].Cells[Math.Max(0, e.ColumnIndex)];
                DeleteSelected();
            }
        }

        private void DeleteSelected()
        {
            // Does nothing when no row is current, for example when the grid is empty.
            if (grid.CurrentRow == null) return;
            var row = grid.CurrentRow.Tag as ViolationLogRecord;
            if (row == null) return;
            // On success the grid reloads with the current filters. On false it is left as it is.
            if (ViolationLogStore.DeleteSummary(logPath, row))
                LoadData();
        }

        /// <summary>
        /// Only "Hardware", in any letter case, gets the hardware label. Any other value, including
        /// null or empty, gets the software label, so "hardware" maps to hardware and "Unknown"
        /// maps to software.
        /// </summary>
        private string TranslateViolationType(string value)
        {
            if (string.Equals(value, "Hardware", StringComparison.OrdinalIgnoreCase))
                return Lang.T("AntihackVirtualMachineHardware");
            return Lang.T("AntihackVirtualMachineSoftware");
        }
    }
}
