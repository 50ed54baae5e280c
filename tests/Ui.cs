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
    /// Starts the program through Main on a thread of its own and answers it from its own message
    /// loop, as a user would: each tick of a timer tries the next step until it reports that it
    /// acted. Actions that open a modal window are posted, so the tick returns and the timer goes
    /// on ticking inside the new modal loop.
    /// </summary>
    internal static class Ui
    {
        public static void RunMain(string[] arg, params Func<bool>[] steps)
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
                        if (next < steps.Length && DateTime.Now < deadline && failure == null)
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
                    // Done, failed or out of time: close the topmost window that a modal one does
                    // not disable, a tick at a time, until Main returns.
                    Form last = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Enabled);
                    if (last != null)
                    {
                        last.Close();
                    }
                };
                timer.Start();
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { arg });
                timer.Dispose();
            });
            if (failure != null)
            {
                throw new Exception("step " + next + " failed", failure);
            }
            Assert.Equal(steps.Length, next);
        }

        /// <summary>
        /// Runs action on a thread of its own and rethrows what it throws. Unless it is called
        /// from such a thread, where a start is meant to find the first instance, it first waits
        /// until the program's mutex is free.
        /// </summary>
        public static void OnThread(Action action)
        {
            Exception failure = null;
            if (Thread.CurrentThread.Name != "program")
            {
                WaitUntilMutexIsFree();
            }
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
            thread.Name = "program";
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the program did not return");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// The program's mutex is released on disposal, but it lives on while a handle to it is
        /// open, until the handle is collected, and one collection has been seen not to be enough.
        /// Until then a start in this process would be taken for a second instance, so this
        /// collects until the name is free, for at most ten seconds.
        /// </summary>
        private static void WaitUntilMutexIsFree()
        {
            string name = typeof(MainForm).Assembly.GetName().Name + "sadf23424sdfsdf";
            DateTime deadline = DateTime.Now.AddSeconds(10);
            Mutex open;
            do
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (!Mutex.TryOpenExisting(name, out open))
                {
                    return;
                }
                open.Dispose();
                Thread.Sleep(50);
            }
            while (DateTime.Now < deadline);
        }

        /// <summary>
        /// The open form of type T once it shows and no message box covers it, else null.
        /// </summary>
        public static T Dialog<T>() where T : Form
        {
            T form = Application.OpenForms.OfType<T>().LastOrDefault();
            return form != null && form.Visible && MessageText() == null ? form : null;
        }

        /// <summary>
        /// Once the dialog of type T is gone and its modal loop has ended, which enables the main
        /// window again, closes the main window so Main returns.
        /// </summary>
        public static bool Closed<T>() where T : Form
        {
            MainForm main = Dialog<MainForm>();
            if (Application.OpenForms.OfType<T>().Any() || main == null || !main.Enabled)
            {
                return false;
            }
            main.Close();
            return true;
        }

        private static Form MessageBoxForm()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
        }

        /// <summary>
        /// The text of the message box that is open, or null.
        /// </summary>
        public static string MessageText()
        {
            Form box = MessageBoxForm();
            return box == null ? null : (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        /// <summary>
        /// Clicks OK on the message box once one is open, after checking that it shows text.
        /// </summary>
        public static bool Answer(string text)
        {
            Form box = MessageBoxForm();
            if (box == null)
            {
                return false;
            }
            Assert.Equal(text, MessageText());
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

        /// <summary>
        /// Clicks a button of the dialog of type T once it shows.
        /// </summary>
        public static bool Click<T>(string button) where T : Form
        {
            T form = Dialog<T>();
            if (form == null)
            {
                return false;
            }
            Click(form, button);
            return true;
        }

        /// <summary>
        /// Opens a menu item of the main window once it is up.
        /// </summary>
        public static bool Menu(string item)
        {
            MainForm main = Dialog<MainForm>();
            if (main == null)
            {
                return false;
            }
            Post(main, main.MainMenuStrip.Items[item].PerformClick);
            return true;
        }
    }
}
