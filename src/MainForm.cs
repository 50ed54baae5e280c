namespace VNCWindowApp
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MainForm : Form
    {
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
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1b5, 0xae);
            base.Name = "MainForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VNCWindowApp";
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
    }
}
