/*
 * Holds the HTTP tunnel settings in static fields of TunnelCfg and provides a fixed-size dialog
 * for editing them. The text boxes start from literal texts equal to TunnelCfg's initial values,
 * not from the fields themselves. OK validates the three port boxes, then writes every setting
 * into TunnelCfg and passes the same values to MainForm.HttpTunnelConfiguration before closing.
 * Cancel closes without touching TunnelCfg.
 */
namespace VNCWindowApp
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shared by the whole process; the dialog's OK handler is where these fields are written.
    /// </summary>
    internal static class TunnelCfg
    {
        public static bool enableTunneling = false;
        public static string tunnelIp = "192.168.0.250";
        public static int tunnelPort = 8888;
        public static int bypassInPort = 5901;
        public static int bypassOutPort = 5902;
    }

    public class HttpTunnelCfgForm : Form
    {
        private Button ok_btn;
        private Button cancel_btn;
        private CheckBox http_enable;
        private TextBox http_srv_ip;
        private TextBox http_srv_port;
        private TextBox local_in_port;
        private TextBox local_out_port;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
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
            this.ok_btn = new Button();
            this.cancel_btn = new Button();
            this.http_enable = new CheckBox();
            this.http_srv_ip = new TextBox();
            this.http_srv_port = new TextBox();
            this.local_in_port = new TextBox();
            this.local_out_port = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            base.SuspendLayout();
            this.ok_btn.Location = new Point(0x17, 0x8d);
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.Size = new Size(0x4b, 0x17);
            this.ok_btn.TabIndex = 0;
            this.ok_btn.Text = "OK";
            this.ok_btn.UseVisualStyleBackColor = true;
            this.ok_btn.Click += new EventHandler(this.ok_btn_Click);
            this.cancel_btn.Location = new Point(0xa1, 0x8d);
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.Size = new Size(0x4b, 0x17);
            this.cancel_btn.TabIndex = 1;
            this.cancel_btn.Text = "Cancel";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new EventHandler(this.cancel_btn_Click);
            this.http_enable.AutoSize = true;
            this.http_enable.Location = new Point(12, 12);
            this.http_enable.Name = "http_enable";
            this.http_enable.Size = new Size(0x89, 0x11);
            this.http_enable.TabIndex = 2;
            this.http_enable.Text = "Enable HTTP tunneling";
            this.http_enable.UseVisualStyleBackColor = false;
            this.http_srv_ip.Location = new Point(0x93, 0x22);
            this.http_srv_ip.Name = "http_srv_ip";
            this.http_srv_ip.Size = new Size(100, 20);
            this.http_srv_ip.TabIndex = 3;
            this.http_srv_ip.Text = "192.168.0.250";
            this.http_srv_port.Location = new Point(0x93, 0x3a);
            this.http_srv_port.Name = "http_srv_port";
            this.http_srv_port.Size = new Size(100, 20);
            this.http_srv_port.TabIndex = 4;
            this.http_srv_port.Text = "8888";
            this.local_in_port.Location = new Point(0x93, 0x54);
            this.local_in_port.Name = "local_in_port";
            this.local_in_port.Size = new Size(100, 20);
            this.local_in_port.TabIndex = 5;
            this.local_in_port.Text = "5901";
            this.local_out_port.Location = new Point(0x93, 110);
            this.local_out_port.Name = "local_out_port";
            this.local_out_port.Size = new Size(100, 20);
            this.local_out_port.TabIndex = 6;
            this.local_out_port.Text = "5902";
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 0x25);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x77, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "HTTP Tunnel Server IP";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(9, 0x3d);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x80, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "HTTP Tunnel Server Port";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(9, 0x57);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x65, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Local bypass in port";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(9, 0x71);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x6c, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Local bypass out port";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x102, 0xae);
            base.ControlBox = false;
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.local_out_port);
            base.Controls.Add(this.local_in_port);
            base.Controls.Add(this.http_srv_port);
            base.Controls.Add(this.http_srv_ip);
            base.Controls.Add(this.http_enable);
            base.Controls.Add(this.cancel_btn);
            base.Controls.Add(this.ok_btn);
            base.MaximizeBox = false;
            this.MaximumSize = new Size(0x112, 0xd4);
            base.MinimizeBox = false;
            this.MinimumSize = new Size(0x112, 0xd4);
            base.Name = "HttpTunnelCfgForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "HTTP Tunnel Configuration";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public HttpTunnelCfgForm()
        {
            this.InitializeComponent();
        }

        private void cancel_btn_Click(object sender, EventArgs e)
        {
            // Closes without reading any control, so TunnelCfg keeps its previous values.
            base.Close();
        }

        /// <summary>
        /// The ports are read first. If a port box is empty or not a number, the user is told and
        /// the dialog stays open with TunnelCfg untouched.
        /// </summary>
        private void ok_btn_Click(object sender, EventArgs e)
        {
            int tunnelPort, bypassInPort, bypassOutPort;
            if (!int.TryParse(this.http_srv_port.Text, out tunnelPort) || !int.TryParse(this.local_in_port.Text, out bypassInPort) || !int.TryParse(this.local_out_port.Text, out bypassOutPort))
            {
                MessageBox.Show("Ports must be numbers");
                return;
            }
            // Reached only after all three ports parsed, so TunnelCfg never gets a partial update.
            TunnelCfg.enableTunneling = this.http_enable.Checked;
            // The IP text is stored exactly as typed, without any format check.
            TunnelCfg.tunnelIp = this.http_srv_ip.Text;
            TunnelCfg.tunnelPort = tunnelPort;
            TunnelCfg.bypassInPort = bypassInPort;
            TunnelCfg.bypassOutPort = bypassOutPort;
            // Passes the values just stored, so MainForm sees the same settings TunnelCfg now
            // holds.
            MainForm.HttpTunnelConfiguration(TunnelCfg.enableTunneling, TunnelCfg.tunnelIp, TunnelCfg.tunnelPort, TunnelCfg.bypassInPort, TunnelCfg.bypassOutPort);
            base.Close();
        }
    }
}
