/*
 * Collects a username and key, typed in or read from the first line of a chosen .txt or .lic file,
 * and registers them. OK requires both values to be non-empty, then calls
 * MainForm.CheckRegistration. A result of 0 closes the dialog with DialogResult.OK; any other
 * result shows a message and leaves the dialog open. Cancel and the Escape key end with
 * DialogResult.Cancel.
 */
namespace VNCWindowApp
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class UpdateLicenseForm : Form
    {
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonRead;
        private Label label2;
        private Label label1;
        private TextBox mKey;
        private TextBox mUsername;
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
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonRead = new Button();
            this.label2 = new Label();
            this.label1 = new Label();
            this.mKey = new TextBox();
            this.mUsername = new TextBox();
            base.SuspendLayout();
            this.buttonOK.Location = new Point(0xf9, 0x43);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(0x4b, 0x16);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(0x15d, 0x43);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(0x4b, 0x16);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.buttonRead.Location = new Point(0x44, 0x43);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Size = new Size(0x55, 0x16);
            this.buttonRead.TabIndex = 9;
            this.buttonRead.Text = "Read from file";
            this.buttonRead.UseVisualStyleBackColor = true;
            this.buttonRead.Click += new EventHandler(this.buttonRead_Click);
            this.label2.Location = new Point(7, 0x2d);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x37, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Key";
            this.label1.Location = new Point(7, 0x10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x37, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Username";
            this.mKey.Location = new Point(0x44, 0x29);
            this.mKey.Name = "mKey";
            this.mKey.Size = new Size(0x164, 20);
            this.mKey.TabIndex = 6;
            this.mUsername.Location = new Point(0x44, 12);
            this.mUsername.Name = "mUsername";
            this.mUsername.Size = new Size(0x164, 20);
            this.mUsername.TabIndex = 5;
            base.AcceptButton = this.buttonOK;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(0x1b5, 0x68);
            base.ControlBox = false;
            base.Controls.Add(this.buttonRead);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.mKey);
            base.Controls.Add(this.mUsername);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "UpdateLicenseForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Update License";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public UpdateLicenseForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Changes path only when the user confirms a file; cancelling returns false and leaves it
        /// untouched. Browsing starts in the process's current directory.
        /// </summary>
        public bool AskFilePath(ref string path)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "Text files(*.txt)|*.txt|License files(*.lic)|*.lic";
            dialog.RestoreDirectory = true;
            dialog.InitialDirectory = Directory.GetCurrentDirectory();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                path = dialog.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first line is read. It is split on braces, commas and spaces, with empty pieces
        /// dropped, and exactly two pieces are required. For example, "{user1, K9}" gives "user1"
        /// and "K9". A line yielding one or three pieces, an empty file or a cancelled file dialog
        /// leaves both ref values unchanged.
        /// </summary>
        public void ReadLicenseFile(ref string username, ref string key)
        {
            string path = "";
            if (!this.AskFilePath(ref path))
            {
                return;
            }
            using (StreamReader reader = new StreamReader(path))
            {
                char[] separator = new char[] { '{', '}', ',', ' ' };
                string line = reader.ReadLine();
                if (line != null && line.Length > 0)
                {
                    string[] tokens = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                    if (tokens.Length == 2)
                    {
                        username = tokens[0];
                        key = tokens[1];
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first empty value and shows only that one message, checking the
        /// username before the key. Only "" counts as empty, so whitespace-only values pass.
        /// </summary>
        private bool credentialsAreEmpty(string username, string key)
        {
            if (username == "")
            {
                MessageBox.Show("Username can't be empty");
                return true;
            }
            if (key == "")
            {
                MessageBox.Show("Key can't be empty");
                return true;
            }
            return false;
        }

        /// <summary>
        /// When reading yields nothing, both values stay "", so the user sees "Username can't be
        /// empty" and the text boxes keep their contents.
        /// </summary>
        private void buttonRead_Click(object sender, EventArgs e)
        {
            string username = "";
            string key = "";
            this.ReadLicenseFile(ref username, ref key);
            if (!this.credentialsAreEmpty(username, key))
            {
                this.mUsername.Text = username;
                this.mKey.Text = key;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string username = this.mUsername.Text;
            string key = this.mKey.Text;
            if (!this.credentialsAreEmpty(username, key))
            {
                // Zero from CheckRegistration means the license was accepted.
                if (MainForm.CheckRegistration(username, key) == 0)
                {
                    base.DialogResult = DialogResult.OK;
                    base.Close();
                }
                else
                {
                    // The dialog is taken out of top-level mode while the message box is shown and
                    // restored afterward.
                    base.SetTopLevel(false);
                    MessageBox.Show("License check failed");
                    base.SetTopLevel(true);
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }
    }
}
