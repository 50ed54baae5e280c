/*
 * Tests the HTTP tunnel dialog through the running program. Each test starts Main with Ui.RunMain,
 * opens the dialog from the main window's menu, types values into its controls and answers it. It
 * then checks the static TunnelCfg fields and the line VncEngine writes to standard output when it
 * receives settings. The tests share TunnelCfg's static state, so the refusal test sets known
 * values first and compares against those.
 */
namespace VNCWindowApp.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class HttpTunnelCfgFormTests
    {
        /// <summary>
        /// Opens the tunnel dialog from the main window, fills it in and takes the answer steps.
        /// Returns what reached standard output.
        /// </summary>
        private static string Configure(bool enable, string ip, string port, string inPort, string outPort, params Func<bool>[] answer)
        {
            // The previous writer is restored in finally, so a failing step does not leave later
            // tests writing into this StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Returns false until the dialog shows with no message box over it, so RunMain
                // retries it on a later tick.
                Func<bool> fill = () =>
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
                    return true;
                };
                // Steps run in order: open the menu, fill the boxes, the caller's answers, then
                // Closed, which waits for the dialog to go and closes the main window so Main
                // returns; the OK test thus runs four steps.
                Ui.RunMain(new string[0], new Func<bool>[] { () => Ui.Menu("httpTunnelCfgMenuItem"), fill }
                    .Concat(answer).Concat(new Func<bool>[] { Ui.Closed<HttpTunnelCfgForm> }).ToArray());
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static string Settings()
        {
            return string.Join(" ", TunnelCfg.enableTunneling, TunnelCfg.tunnelIp, TunnelCfg.tunnelPort, TunnelCfg.bypassInPort, TunnelCfg.bypassOutPort);
        }

        [Fact]
        public void OkKeepsSettingsAndHandsThemToEngine()
        {
            string output = Configure(true, "127.0.0.1", "8888", "5901", "5902", () => Ui.Click<HttpTunnelCfgForm>("ok_btn"));
            Assert.Equal("True 127.0.0.1 8888 5901 5902", Settings());
            Assert.Contains("enableTunneling=True, tunnelIp=127.0.0.1, tunnelPort=8888, bypassInPort=5901, bypassOutPort=5902", output);
        }

        [Fact]
        public void PortThatIsNoNumberIsRefusedAndCancelKeepsSettings()
        {
            TunnelCfg.enableTunneling = false;
            TunnelCfg.tunnelIp = "127.0.0.2";
            string before = Settings();
            // Only the last port fails: were the boxes before it written first, the settings would
            // change.
            string output = Configure(true, "127.0.0.1", "9000", "6901", "x",
                () => Ui.Click<HttpTunnelCfgForm>("ok_btn"),
                () => Ui.Answer("Ports must be numbers"),
                () => Ui.Click<HttpTunnelCfgForm>("cancel_btn"));
            Assert.Equal(before, Settings());
            // Empty output shows the engine was never called.
            Assert.Equal("", output);
        }
    }
}
