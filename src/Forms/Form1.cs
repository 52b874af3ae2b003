/*
 * Shows a small launcher window with two stacked buttons. The first opens a new ScanArea window
 * hidden from the taskbar, and the second opens a new UpdateForm. Every click creates a fresh
 * window, so repeated clicks open more windows rather than bringing an existing one back.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Forms
{
    public class Form1 : Form
    {
        private Button button1;
        private Button button2;
        private Container components;

        public Form1()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new Size(120, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Scan Area";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(12, 41);
            this.button2.Name = "button2";
            this.button2.Size = new Size(120, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Check for Updates";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(144, 76);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "Form1";
            this.Text = "Form1";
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

        private void button1_Click(object sender, EventArgs e)
        {
            // Under Mono a change of ShowInTaskbar makes the window anew and raises Load again, so
            // ScanArea_Load's own ShowInTaskbar = false must find it already set.
            new ScanArea { ShowInTaskbar = false }.Show();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Show returns at once, so the update window runs alongside the launcher instead of
            // blocking it.
            new UpdateForm().Show();
        }
    }
}
