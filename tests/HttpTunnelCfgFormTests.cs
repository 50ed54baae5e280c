namespace VNCWindowApp.Tests
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    public class HttpTunnelCfgFormTests
    {
        /// <summary>
        /// Opens the tunnel dialog from the main window, fills it in and runs answer on it. Returns
        /// what reached standard output.
        /// </summary>
        private static string Configure(bool enable, string ip, string port, string inPort, string outPort, Action<HttpTunnelCfgForm> answer)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Ui.RunMain(new string[0],
                    () => Ui.Menu("httpTunnelCfgMenuItem"),
                    () =>
                    {
                        HttpTunnelCfgForm form = Ui.Dialog<HttpTunnelCfgForm>();
                        if (form == null)
                        {
                            return false;
                        }
                        ((CheckBox)form.Controls["http_enable"]).Checked = enable;
                        form.Controls["http_srv_ip"].Text = ip;
                        form.Controls["http_srv_port"].Text = port;
                        form.Controls["local_in_port"].Text = inPort;
                        form.Controls["local_out_port"].Text = outPort;
                        answer(form);
                        return true;
                    },
                    Ui.Closed<HttpTunnelCfgForm>);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        private static string Settings()
        {
            return string.Join(" ", TunnelCfg.enableTunneling, TunnelCfg.tunnelIp, TunnelCfg.tunnelPort, TunnelCfg.bypassInPort, TunnelCfg.bypassOutPort);
        }

        [Fact]
        public void OkKeepsSettingsAndHandsThemToEngine()
        {
            string output = Configure(true, "127.0.0.1", "8888", "5901", "5902", form => Click(form, "ok_btn"));
            Assert.Equal("True 127.0.0.1 8888 5901 5902", Settings());
            Assert.Contains("enableTunneling=True, tunnelIp=127.0.0.1, tunnelPort=8888, bypassInPort=5901, bypassOutPort=5902", output);
        }

        [Fact]
        public void PortThatIsNoNumberStopsBeforeEngineAndCancelKeepsSettings()
        {
            TunnelCfg.enableTunneling = false;
            TunnelCfg.tunnelIp = "127.0.0.2";
            TunnelCfg.bypassOutPort = 5902;
            string output = Configure(true, "127.0.0.1", "9000", "6901", "x", form =>
            {
                Assert.Throws<FormatException>(() => Click(form, "ok_btn"));
                Click(form, "cancel_btn");
            });
            // The fields are written in order up to the port that fails.
            Assert.Equal("True 127.0.0.1 9000 6901 5902", Settings());
            Assert.Equal("", output);

            string before = Settings();
            output = Configure(false, "127.0.0.3", "1", "2", "3", form => Click(form, "cancel_btn"));
            Assert.Equal(before, Settings());
            Assert.Equal("", output);
        }
    }
}
