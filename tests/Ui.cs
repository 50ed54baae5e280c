namespace VNCWindowApp.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// Starts the program on a thread of its own and answers it from its own message loop, as a
    /// user would: each tick of a timer tries the next step until it reports that it acted.
    /// Actions that open a modal window are posted, so the tick returns and the timer goes on
    /// ticking inside the new modal loop.
    /// </summary>
    internal static class Ui
    {
        public static void RunMain(string[] arg, params Func<bool>[] steps)
        {
            Run(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { arg }), steps);
        }

        public static void Run(Action start, params Func<bool>[] steps)
        {
            Exception failure = null;
            int next = 0;
            OnThread(() =>
            {
                DateTime deadline = DateTime.Now.AddSeconds(30);
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    try
                    {
                        if (next < steps.Length && DateTime.Now < deadline)
                        {
                            if (steps[next]())
                            {
                                next++;
                            }
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // Done, failed or out of time: close what is still open so start returns.
                    timer.Stop();
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                    {
                        form.Close();
                    }
                };
                timer.Start();
                start();
                timer.Dispose();
            });
            if (failure != null)
            {
                throw new Exception("step " + next + " failed", failure);
            }
            Assert.Equal(steps.Length, next);
        }

        /// <summary>
        /// Runs action on a thread of its own and rethrows what it throws. The program's mutex is
        /// released on disposal, but its handle stays open until it is collected: until then a
        /// start in this process would be taken for a second instance. Once the thread is gone,
        /// nothing on its stack keeps the handle.
        /// </summary>
        public static void OnThread(Action action)
        {
            Exception failure = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the program did not return");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// The text of the message box that is open, or null.
        /// </summary>
        public static string MessageText()
        {
            Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null)
            {
                return null;
            }
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        /// <summary>
        /// Clicks OK on the message box that shows text; false while there is none.
        /// </summary>
        public static bool Answer(string text)
        {
            if (MessageText() == null)
            {
                return false;
            }
            Assert.Equal(text, MessageText());
            Form box = Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "MessageBoxForm");
            Post(box, box.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick);
            return true;
        }

        /// <summary>
        /// Types path into the open file picker and clicks its Open button; false while there is
        /// no picker.
        /// </summary>
        public static bool Pick(string path)
        {
            Form picker = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "DialogForm");
            if (picker == null)
            {
                return false;
            }
            picker.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Post(picker, picker.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick);
            return true;
        }

        public static void Post(Control control, MethodInvoker action)
        {
            control.BeginInvoke(action);
        }

        public static void Click(Form form, string button)
        {
            Post(form, ((Button)form.Controls[button]).PerformClick);
        }

        public static void Type(Form form, string box, string text)
        {
            form.Controls[box].Text = text;
        }

        /// <summary>
        /// Opens a menu item of the running main window; false until the window is up.
        /// </summary>
        public static bool Menu(string item)
        {
            MainForm main = Open<MainForm>();
            if (main == null || !main.Visible)
            {
                return false;
            }
            Post(main, main.MainMenuStrip.Items[item].PerformClick);
            return true;
        }
    }
}
