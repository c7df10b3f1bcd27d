using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// Lists the given clients; showPid adds the process id column.
    /// </summary>
    internal class frmPlayerList : Form
    {
        private readonly UC_Connect owner;

        public frmPlayerList(UC_Connect owner, string title, List<ClientMonitor> clients, bool showPid)
        {
            this.owner = owner;
            Text = title;
            Icon = Properties.Resources.logo;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(720, 380);
            Font = Lang.UiFont(9f);

            DataGridView grid = CreateClientGrid("grid", showPid);
            foreach (ClientMonitor client in clients ?? new List<ClientMonitor>())
            {
                if (showPid) grid.Rows.Add(client.AccountName, client.CharacterName, client.IP, client.HWID, client.PID);
                else grid.Rows.Add(client.AccountName, client.CharacterName, client.IP, client.HWID);
            }
            Controls.Add(grid);
        }

        /// <summary>
        /// The read-only client grid the connect page and this list share.
        /// </summary>
        internal static DataGridView CreateClientGrid(string name, bool showPid)
        {
            var grid = new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            grid.Columns.Add("Account", Lang.T("Account"));
            grid.Columns.Add("Character", Lang.T("Character"));
            grid.Columns.Add("IP", Lang.T("VipIp"));
            grid.Columns.Add("HWID", Lang.T("HardwareCode"));
            if (showPid) grid.Columns.Add("PID", "PID");
            return grid;
        }
    }
}
