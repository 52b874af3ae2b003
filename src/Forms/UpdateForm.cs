/*
 * Updates the program itself. Loading the form starts a worker that tidies the two executables in
 * the working directory, downloads a replacement from the UpdateServer app setting, copies it over
 * the main executable and exits the process. The Update button instead downloads a release build
 * to the side file, starts the main executable and quits. Both paths use the same two file names.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;

namespace Forms
{
    public class UpdateForm : Form
    {
        private Label checkupdate;
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// The new modifier hides the inherited Control.Update method, so inside this class Update
        /// names the button.
        /// </summary>
        private new Button Update;
        private Container components;

        public UpdateForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.checkupdate = new Label();
            this.backgroundWorker1 = new BackgroundWorker();
            this.Update = new Button();
            this.SuspendLayout();
            // 
            // checkupdate
            // 
            this.checkupdate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkupdate.AutoSize = true;
            this.checkupdate.Location = new Point(80, 30);
            this.checkupdate.Name = "checkupdate";
            this.checkupdate.Size = new Size(110, 13);
            this.checkupdate.TabIndex = 0;
            this.checkupdate.Text = "Checking for Updates";
            this.checkupdate.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // Update
            // 
            this.Update.Location = new Point(96, 64);
            this.Update.Name = "Update";
            this.Update.Size = new Size(75, 23);
            this.Update.TabIndex = 1;
            this.Update.Text = "Update";
            this.Update.UseVisualStyleBackColor = true;
            this.Update.Click += new EventHandler(this.Update_Click);
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(272, 105);
            this.Controls.Add(this.Update);
            this.Controls.Add(this.checkupdate);
            this.Name = "UpdateForm";
            this.Text = "Update";
            this.Load += new EventHandler(this.UpdateForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string updatepath = Directory.GetCurrentDirectory();
                string updatelocation = System.Configuration.ConfigurationManager.AppSettings["UpdateServer"] + @"/EggoBot/Version.exe";
                string newfile = updatepath + @"\EggoBot_New.exe";
                string oldfile = updatepath + @"\EggoBot.exe";
                try
                {
                    // Errors here are ignored. An existing main executable is deleted; otherwise a
                    // leftover side file is moved into its place.
                    if (File.Exists(oldfile))
                    {
                        File.Delete(oldfile);
                    }
                    else
                    {
                        File.Copy(newfile, oldfile);
                        File.Delete(newfile);
                    }
                    
                }
                catch (Exception)
                {
                }

                // DownloadFile blocks this worker thread and overwrites any existing side file. A
                // failed download jumps to the outer catch.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(updatelocation, newfile);
                    if (File.Exists(newfile))
                    {
                        if (System.IO.File.Exists(newfile))
                        {
                            Console.WriteLine("error");
                        }

                        // Overwrite is allowed because the main executable still exists if the
                        // earlier delete failed.
                        File.Copy(newfile, oldfile, true);
                        File.Delete(newfile);
                    }
                }

                // The form may already be disposed, for instance after the button closed it, and
                // Invoke on a disposed form throws. Environment.Exit then ends the process with
                // code 0 either way.
                if (!IsDisposed)
                    Invoke(new MethodInvoker(Close));
                Environment.Exit(0);
            }
            catch (Exception)
            {
                // Invoke is needed because this runs on the worker thread.
                Invoke(new MethodInvoker(() => checkupdate.Text = "Update failed"));
            }
        }

        private void Update_Click(object sender, EventArgs e)
        {
            // Closing first does not stop this handler; the download below still runs
            // synchronously on the UI thread.
            Close();
            try
            {
                string updatepath = Directory.GetCurrentDirectory();
                string updatelocation = System.Configuration.ConfigurationManager.AppSettings["UpdateServer"] + @"/EggoBot/EggoBot_Release.exe";
                string newfile = updatepath + @"\EggoBot_New.exe";
                string oldfile = updatepath + @"\EggoBot.exe";

                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(updatelocation, newfile);
                }
                Process.Start(oldfile);

                Application.Exit();
            }
            catch (Exception)
            {
                // A failure also ends the application, with no message shown.
                Application.Exit();
            }
        }

        private void UpdateForm_Load(object sender, EventArgs e)
        {

            backgroundWorker1.RunWorkerAsync();
        }
    }
}
