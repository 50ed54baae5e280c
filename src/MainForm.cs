/*
 * Builds the main window, whose menu opens two modal dialogs, one for the licence and one for the
 * HTTP tunnel settings. InitializeComponent wires each menu item's Click to a handler that shows
 * its dialog over this window and disposes it once the dialog closes. The two static methods pass
 * licence and tunnel values unchanged to VncEngine and return its ErrorCode. When
 * Program.isService is set, the constructor starts the window minimized and out of the taskbar.
 */
namespace VNCWindowApp
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MainForm : Form
    {
        private MenuStrip menuStrip;
        private ToolStripMenuItem updateLicenseMenuItem;
        private ToolStripMenuItem httpTunnelCfgMenuItem;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.updateLicenseMenuItem = new ToolStripMenuItem();
            this.httpTunnelCfgMenuItem = new ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            base.SuspendLayout();
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.updateLicenseMenuItem, this.httpTunnelCfgMenuItem });
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(0x1b5, 0x18);
            this.menuStrip.TabIndex = 0;
            this.updateLicenseMenuItem.Name = "updateLicenseMenuItem";
            this.updateLicenseMenuItem.Text = "Update License...";
            this.updateLicenseMenuItem.Click += new EventHandler(this.updateLicenseMenuItem_Click);
            this.httpTunnelCfgMenuItem.Name = "httpTunnelCfgMenuItem";
            this.httpTunnelCfgMenuItem.Text = "HTTP Tunnel Configuration...";
            this.httpTunnelCfgMenuItem.Click += new EventHandler(this.httpTunnelCfgMenuItem_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1b5, 0xae);
            base.Controls.Add(this.menuStrip);
            base.MainMenuStrip = this.menuStrip;
            base.Name = "MainForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VNCWindowApp";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public MainForm()
        {
            this.InitializeComponent();
            // Started with -service, the window runs in the background: minimized and out of the
            // taskbar.
            if (Program.isService)
            {
                base.WindowState = FormWindowState.Minimized;
                base.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Hands the username and key to the VNC engine, which checks the licence.
        /// </summary>
        internal static ErrorCode CheckRegistration(string username, string key)
        {
            return VncEngine.CheckRegistration(username, key);
        }

        /// <summary>
        /// Hands the tunnel settings to the VNC engine.
        /// </summary>
        internal static ErrorCode HttpTunnelConfiguration(bool enableTunneling, string tunnelIp, int tunnelPort, int bypassInPort, int bypassOutPort)
        {
            return VncEngine.HttpTunnelConfiguration(enableTunneling, tunnelIp, tunnelPort, bypassInPort, bypassOutPort);
        }

        private void updateLicenseMenuItem_Click(object sender, EventArgs e)
        {
            // ShowDialog does not dispose a modal form when it closes, so the using block frees
            // the dialog after it returns.
            using (UpdateLicenseForm form = new UpdateLicenseForm())
            {
                // With this window as owner, the main window stays disabled until the dialog
                // closes.
                form.ShowDialog(this);
            }
        }

        private void httpTunnelCfgMenuItem_Click(object sender, EventArgs e)
        {
            using (HttpTunnelCfgForm form = new HttpTunnelCfgForm())
            {
                form.ShowDialog(this);
            }
        }
    }
}
