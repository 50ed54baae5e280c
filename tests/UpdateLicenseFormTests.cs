namespace VNCWindowApp.Tests
{
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    public class UpdateLicenseFormTests
    {
        /// <summary>
        /// The licence dialog once it is up and no message box covers it, else null.
        /// </summary>
        private static UpdateLicenseForm Dialog()
        {
            UpdateLicenseForm form = Ui.Open<UpdateLicenseForm>();
            return form != null && form.Visible && Ui.MessageText() == null ? form : null;
        }

        private static bool Enter(string username, string key)
        {
            UpdateLicenseForm form = Dialog();
            if (form == null)
            {
                return false;
            }
            Ui.Type(form, "mUsername", username);
            Ui.Type(form, "mKey", key);
            Ui.Click(form, "buttonOK");
            return true;
        }

        private static bool Click(string button)
        {
            UpdateLicenseForm form = Dialog();
            if (form == null)
            {
                return false;
            }
            Ui.Click(form, button);
            return true;
        }

        private static bool Shows(string username, string key)
        {
            UpdateLicenseForm form = Dialog();
            if (form == null)
            {
                return false;
            }
            Assert.Equal(username, form.Controls["mUsername"].Text);
            Assert.Equal(key, form.Controls["mKey"].Text);
            return true;
        }

        /// <summary>
        /// Waits for the dialog to close, then closes the main window.
        /// </summary>
        private static bool Closed()
        {
            if (Ui.Open<UpdateLicenseForm>() != null)
            {
                return false;
            }
            Ui.Open<MainForm>().Close();
            return true;
        }

        [Fact]
        public void EngineRefusesLicenceAndDialogStaysOpenUntilCancel()
        {
            Ui.RunMain(new string[0],
                () => Ui.Menu("updateLicenseMenuItem"),
                () => Enter("alice", "K1"),
                () => Ui.Answer("License check failed"),
                () =>
                {
                    UpdateLicenseForm form = Dialog();
                    if (form == null)
                    {
                        return false;
                    }
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    Ui.Click(form, "buttonCancel");
                    return true;
                },
                Closed);
        }

        [Fact]
        public void EmptyUsernameOrKeyIsRefusedBeforeTheCheck()
        {
            // Were the check reached, its message would follow the first one and the next step
            // would never find the dialog uncovered.
            Ui.RunMain(new string[0],
                () => Ui.Menu("updateLicenseMenuItem"),
                () => Enter("", "K1"),
                () => Ui.Answer("Username can't be empty"),
                () => Enter("alice", ""),
                () => Ui.Answer("Key can't be empty"),
                () => Click("buttonCancel"),
                Closed);
        }

        [Fact]
        public void ReadFromFileFillsBoxesOnlyFromTwoTokens()
        {
            string good = Path.Combine(Path.GetTempPath(), "vncwindowapp-test.lic");
            string bad = Path.Combine(Path.GetTempPath(), "vncwindowapp-test.txt");
            File.WriteAllText(good, "{user, K1}\nnext line\n");
            File.WriteAllText(bad, "{user K1 extra}\n");
            try
            {
                Ui.RunMain(new string[0],
                    () => Ui.Menu("updateLicenseMenuItem"),
                    () => Click("buttonRead"),
                    () => Ui.Pick(good),
                    () => Shows("user", "K1"),
                    () => Click("buttonRead"),
                    () => Ui.Pick(bad),
                    () => Ui.Answer("Username can't be empty"),
                    () => Shows("user", "K1"),
                    () => Click("buttonCancel"),
                    Closed);
            }
            finally
            {
                File.Delete(good);
                File.Delete(bad);
            }
        }
    }
}
