/*
 * Shows a borderless 1024 by 768 overlay with four small gold crosshair markers at the corners of
 * a 327 by 158 pixel rectangle. On load, the form's background color becomes transparent and the
 * form leaves the taskbar. A background worker then loops without end, copying each marker's
 * current Left and Top into static fields.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Forms
{
    public class ScanArea : Form
    {
        /// <summary>
        /// Its location equals the client size, so it sits just past the bottom-right corner of the
        /// visible area.
        /// </summary>
        private Button button1;
        private PictureBox pictureBox2;
        private BackgroundWorker backgroundWorker1;
        private PictureBox pictureBox1;
        private PictureBox pictureBox3;
        private PictureBox pictureBox4;
        private BackgroundWorker backgroundWorker2;
        private Container components;

        public ScanArea()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.pictureBox2 = new PictureBox();
            this.backgroundWorker1 = new BackgroundWorker();
            this.pictureBox1 = new PictureBox();
            this.pictureBox3 = new PictureBox();
            this.pictureBox4 = new PictureBox();
            this.backgroundWorker2 = new BackgroundWorker();
            ((ISupportInitialize)this.pictureBox2).BeginInit();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBox3).BeginInit();
            ((ISupportInitialize)this.pictureBox4).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new Point(1024, 768);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = Color.Gold;
            this.pictureBox2.Cursor = Cursors.Cross;
            this.pictureBox2.Location = new Point(335, 84);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(23, 22);
            this.pictureBox2.TabIndex = 1;
            this.pictureBox2.TabStop = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Gold;
            this.pictureBox1.Cursor = Cursors.Cross;
            this.pictureBox1.Location = new Point(662, 84);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(23, 22);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = Color.Gold;
            this.pictureBox3.Cursor = Cursors.Cross;
            this.pictureBox3.Location = new Point(335, 242);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(23, 22);
            this.pictureBox3.TabIndex = 3;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.BackColor = Color.Gold;
            this.pictureBox4.Cursor = Cursors.Cross;
            this.pictureBox4.Location = new Point(662, 242);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new Size(23, 22);
            this.pictureBox4.TabIndex = 4;
            this.pictureBox4.TabStop = false;
            // 
            // backgroundWorker2
            // 
            this.backgroundWorker2.DoWork += new DoWorkEventHandler(this.backgroundWorker2_DoWork);
            // 
            // ScanArea
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1024, 768);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ScanArea";
            this.Text = "Fish Scanner Window";
            this.Load += new EventHandler(this.ScanArea_Load);
            ((ISupportInitialize)this.pictureBox2).EndInit();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBox3).EndInit();
            ((ISupportInitialize)this.pictureBox4).EndInit();
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ScanArea_Load(object sender, EventArgs e)
        {

            // The form's own background color, read before anything changes, becomes the
            // transparency key, so that color is drawn see-through and the gold markers stay
            // visible.
            Color gold = this.BackColor;

            this.TransparencyKey = gold;

            this.ShowInTaskbar = false;

            this.Visible = true;

            backgroundWorker2.RunWorkerAsync();




        }

        /// <summary>
        /// These fields are static, so all ScanArea instances share them. Index 1 tracks
        /// pictureBox2 and index 2 tracks pictureBox1, while 3 and 4 match their boxes.
        /// </summary>
        private static int xPic1 = 0;
        private static int xPic2 = 0;
        private static int xPic3 = 0;
        private static int xPic4 = 0;

        private static int yPic1 = 0;
        private static int yPic2 = 0;
        private static int yPic3 = 0;
        private static int yPic4 = 0;

        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
                try
                {
                    
                    System.Threading.Thread.CurrentThread.IsBackground = true;
                    // The loop has no exit and checks no cancellation. It runs until an exception,
                    // which the empty catch swallows, ending the worker.
                    while (true)
                    {
                        // Starting from 0, the first pass stores, for example, (335, 84) into
                        // xPic1 and yPic1.
                        if (xPic1 != pictureBox2.Left || yPic1 != pictureBox2.Top)
                        {
                            xPic1 = pictureBox2.Left;
                            yPic1 = pictureBox2.Top;
                        }
                        if (xPic2 != pictureBox1.Left || yPic2 != pictureBox1.Top)
                        {
                            xPic2 = pictureBox1.Left;
                            yPic2 = pictureBox1.Top;

                        }
                        if (xPic3 != pictureBox3.Left || yPic3 != pictureBox3.Top)
                        {
                            xPic3 = pictureBox3.Left;
                            yPic3 = pictureBox3.Top;

                        }
                        if (xPic4 != pictureBox4.Left || yPic4 != pictureBox4.Top)
                        {
                            xPic4 = pictureBox4.Left;
                            yPic4 = pictureBox4.Top;

                        }
                    }
                }

                catch (Exception)
                {
                }

        }
    }
}
