/*
 * An empty WinForms form that stores a normalized tool version and has a Load handler wired up by
 * InitializeComponent, with no controls or behavior beyond that.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRAVIK.Tools
{
    public class tools_6 : Form
    {
        private string selectedToolVersion = "1.1";
        private System.ComponentModel.IContainer components = null;
        public tools_6()
        {
            InitializeComponent();
        }

        public tools_6(string lang)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor changes selectedToolVersion, turning blank or "0" into "1.1".
        /// </summary>
        public tools_6(string lang, string toolVersion)
        {
            selectedToolVersion = NormalizeToolVersion(toolVersion);
            InitializeComponent();
        }

        private string NormalizeToolVersion(string value)
        {
            string v = (value ?? "").Trim();
            if (string.IsNullOrWhiteSpace(v) || v == "0") return "1.1";
            return v;
        }

        /// <summary>
        /// Attached in InitializeComponent; it has no body, so loading the form does nothing.
        /// </summary>
        private void tools_6_Load(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "tools_6";
            this.Text = "tools_6";
            this.Load += new EventHandler(this.tools_6_Load);
            this.ResumeLayout(false);
        }
    }
}
