/*
 * Drives the licence dialog opened from the main window's menu and checks when it stays open and
 * what its boxes show. Enter and Shows are RunMain steps: each returns false until the dialog
 * shows with no message box over it, so the timer tries it again on a later tick. Enter types into
 * mUsername and mKey and clicks buttonOK, while Shows asserts that the dialog has no result yet
 * and still holds the expected text. Each test ends with Cancel and Ui.Closed so Main returns.
 */
namespace VNCWindowApp.Tests
{
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    public class UpdateLicenseFormTests
    {
        private static bool Enter(string username, string key)
        {
            UpdateLicenseForm form = Ui.Dialog<UpdateLicenseForm>();
            if (form == null)
            {
                return false;
            }
            form.Controls["mUsername"].Text = username;
            form.Controls["mKey"].Text = key;
            // Ui.Click posts the click, so this tick returns before any message box opened by the
            // OK handler starts its modal loop.
            Ui.Click(form, "buttonOK");
            return true;
        }

        /// <summary>
        /// Checks that the dialog is still open, not OK, and shows username and key.
        /// </summary>
        private static bool Shows(string username, string key)
        {
            UpdateLicenseForm form = Ui.Dialog<UpdateLicenseForm>();
            if (form == null)
            {
                return false;
            }
            // A result of None means a refused OK did not close the dialog.
            Assert.Equal(DialogResult.None, form.DialogResult);
            Assert.Equal(username, form.Controls["mUsername"].Text);
            Assert.Equal(key, form.Controls["mKey"].Text);
            return true;
        }

        [Fact]
        public void EngineRefusesLicenceAndDialogStaysOpenUntilCancel()
        {
            // The engine refuses every key, so after "License check failed" the dialog must still
            // be open with the typed values.
            Ui.RunMain(new string[0],
                () => Ui.Menu("updateLicenseMenuItem"),
                () => Enter("alice", "K1"),
                () => Ui.Answer("License check failed"),
                () => Shows("alice", "K1"),
                () => Ui.Click<UpdateLicenseForm>("buttonCancel"),
                Ui.Closed<UpdateLicenseForm>);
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
                () => Ui.Click<UpdateLicenseForm>("buttonCancel"),
                Ui.Closed<UpdateLicenseForm>);
        }

        [Fact]
        public void ReadFromFileFillsBoxesOnlyFromTwoTokens()
        {
            // The good file's first line holds two tokens, which fill user and K1, and its second
            // line is ignored. The bad file's line holds three tokens, so the read is refused with
            // the empty-username message and the boxes keep user and K1.
            string good = Path.Combine(Path.GetTempPath(), "vncwindowapp-test.lic");
            string bad = Path.Combine(Path.GetTempPath(), "vncwindowapp-test.txt");
            File.WriteAllText(good, "{user, K1}\nnext line\n");
            File.WriteAllText(bad, "{user K1 extra}\n");
            try
            {
                Ui.RunMain(new string[0],
                    () => Ui.Menu("updateLicenseMenuItem"),
                    () => Ui.Click<UpdateLicenseForm>("buttonRead"),
                    () => Ui.Pick(good),
                    () => Shows("user", "K1"),
                    () => Ui.Click<UpdateLicenseForm>("buttonRead"),
                    () => Ui.Pick(bad),
                    () => Ui.Answer("Username can't be empty"),
                    () => Shows("user", "K1"),
                    () => Ui.Click<UpdateLicenseForm>("buttonCancel"),
                    Ui.Closed<UpdateLicenseForm>);
            }
            finally
            {
                // Deleting in finally removes the temporary files even when a step fails.
                File.Delete(good);
                File.Delete(bad);
            }
        }
    }
}
