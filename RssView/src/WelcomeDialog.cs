/*
 * Welcome window that shows caller-supplied RTF read-only and opens clicked links through
 * InternetBrowser. Its startup checkbox is readable through ShowOnStartup. Its single button,
 * which is also the CancelButton, closes the window with DialogResult.Cancel.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rss.Model;

#endregion

namespace Rss.View
{
	public class WelcomeDialog : Form
	{
		private Panel buttonPanel;
        private Panel tipPanel;
		private Button btnContinue;
        private RichTextBox richTextBox1;
        public CheckBox checkShowOnStartup;

		private IContainer components = null;

        public WelcomeDialog(string content, bool showOnStartup)
        {
			InitializeComponent();
            // InitializeComponent checks the box by default, so this line replaces that default
            // with the caller's value.
            checkShowOnStartup.Checked = showOnStartup;
            // Content must be valid RTF, because the Rtf setter throws ArgumentException on any
            // other text.
            this.richTextBox1.Rtf = content;
            richTextBox1.Select();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.btnContinue = new System.Windows.Forms.Button();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.checkShowOnStartup = new System.Windows.Forms.CheckBox();
            this.tipPanel = new System.Windows.Forms.Panel();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.buttonPanel.SuspendLayout();
            this.tipPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnContinue
            // 
            this.btnContinue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnContinue.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnContinue.Location = new System.Drawing.Point(372, 9);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(144, 24);
            this.btnContinue.TabIndex = 0;
            this.btnContinue.Text = "Start Using NewsDesk";
            // 
            // buttonPanel
            // 
            this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonPanel.Controls.Add(this.checkShowOnStartup);
            this.buttonPanel.Controls.Add(this.btnContinue);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(10, 311);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(524, 34);
            this.buttonPanel.TabIndex = 18;
            // 
            // checkShowOnStartup
            // 
            this.checkShowOnStartup.Checked = true;
            this.checkShowOnStartup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkShowOnStartup.Location = new System.Drawing.Point(0, 13);
            this.checkShowOnStartup.Name = "checkShowOnStartup";
            this.checkShowOnStartup.Size = new System.Drawing.Size(200, 16);
            this.checkShowOnStartup.TabIndex = 1;
            this.checkShowOnStartup.Text = "Display this when NewsDesk starts";
            // 
            // tipPanel
            // 
            this.tipPanel.BackColor = System.Drawing.Color.White;
            this.tipPanel.Controls.Add(this.richTextBox1);
            this.tipPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tipPanel.DockPadding.All = 10;
            this.tipPanel.Location = new System.Drawing.Point(10, 10);
            this.tipPanel.Name = "tipPanel";
            this.tipPanel.Size = new System.Drawing.Size(524, 301);
            this.tipPanel.TabIndex = 19;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(10, 10);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(504, 281);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "richTextBox1";
            this.richTextBox1.LinkClicked += new LinkClickedEventHandler(OnLinkClicked);
            // 
            // WelcomeDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnContinue;
            this.ClientSize = new System.Drawing.Size(544, 349);
            this.ControlBox = false;
            this.Controls.Add(this.tipPanel);
            this.Controls.Add(this.buttonPanel);
            this.DockPadding.Bottom = 4;
            this.DockPadding.Left = 10;
            this.DockPadding.Right = 10;
            this.DockPadding.Top = 10;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 400);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(420, 200);
            this.Name = "WelcomeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "  Welcome to NewsDesk";
            this.buttonPanel.ResumeLayout(false);
            this.tipPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void OnLinkClicked(object sender, LinkClickedEventArgs e)
        {
            // The link text is passed on unchanged, exactly as the RichTextBox reports it.
            InternetBrowser.Open(e.LinkText);
        }

        public bool ShowOnStartup
        {
            get { return this.checkShowOnStartup.Checked;  }
            set { this.checkShowOnStartup.Checked = value; }
        }

	}
}
