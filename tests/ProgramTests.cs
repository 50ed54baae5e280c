using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VNCWindowApp.Tests
{
    using System.Windows.Forms;

    public class ProgramTests
    {
        /// <summary>
        /// Checks the main window once it is up and closes it. Mono's X11 driver doesn't iconify a
        /// window and reads its state back from X, so the state the window asks for is read from a
        /// new one, before it is shown.
        /// </summary>
        private static bool Shows(FormWindowState state, bool inTaskbar)
        {
            MainForm main = Ui.Dialog<MainForm>();
            if (main == null)
            {
                return false;
            }
            Assert.Equal(inTaskbar, main.ShowInTaskbar);
            using (MainForm form = new MainForm())
            {
                Assert.Equal(state, form.WindowState);
            }
            main.Close();
            return true;
        }

        [Fact]
        public void StartOpensMainWindowNormallyOrMinimizedAsService()
        {
            try
            {
                Ui.RunMain(new string[0], () => Shows(FormWindowState.Normal, true));
                Assert.False(Program.isService);
                Ui.RunMain(new string[] { "-service" }, () => Shows(FormWindowState.Minimized, false));
                Assert.True(Program.isService);
            }
            finally
            {
                Program.isService = false;
            }
        }

        [Fact]
        public void SecondInstanceIsRefused()
        {
            Ui.OnThread(() =>
            {
                using (SingleProgramInstance first = new SingleProgramInstance("sadf23424sdfsdf"))
                {
                    Assert.True(first.IsSingleInstance);
                    using (SingleProgramInstance second = new SingleProgramInstance("sadf23424sdfsdf"))
                    {
                        Assert.False(second.IsSingleInstance);
                    }
                    Ui.RunMain(new string[0], () => Ui.Dialog<MainForm>() == null && Ui.Answer("Another instance of the program running"));
                }
            });
            Ui.RunMain(new string[0], () => Shows(FormWindowState.Normal, true));
        }
    }
}
