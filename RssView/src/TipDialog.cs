/*
 * Shows a tip's title and text in a small, resizable tool-window dialog owned by a parent form.
 * The Tip-taking constructor fills the read-only title and rich text boxes and mirrors the tip's
 * Ignore flag in a disabled check box. The static ShowTip overloads build the dialog, run it
 * modally and dispose it when it closes. Links clicked in the text are passed to
 * InternetBrowser.Open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rss.View {

	/// <summary>Displays a tooltip-style dialog box.</summary>
	public class TipDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Panel tipPanel;
		private System.Windows.Forms.TextBox tipTitle;
		private System.Windows.Forms.Panel spacerPanel;
		private System.Windows.Forms.CheckBox checkIgnore;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.RichTextBox tipText;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>Creates a new tip dialog box.</summary>
		public TipDialog() {
			// The Tip constructor chains here, so every control exists before it writes the title,
			// text and check box.
			InitializeComponent();
		}
		/// <summary>
		/// tip must not be null. Owner is what CenterParent centres on under ShowDialog().
		/// </summary>
		public TipDialog(System.Windows.Forms.Form parent, Tip tip) : this() {
			tipTitle.Text = tip.Title;
			tipText.Text = tip.Text;
			// checkIgnore is disabled, so this value is shown but can't be edited here.
			this.checkIgnore.Checked = tip.Ignore;
			this.Owner = parent;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			this.closeButton = new System.Windows.Forms.Button();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.checkIgnore = new System.Windows.Forms.CheckBox();
			this.tipPanel = new System.Windows.Forms.Panel();
			this.tipText = new System.Windows.Forms.RichTextBox();
			this.spacerPanel = new System.Windows.Forms.Panel();
			this.tipTitle = new System.Windows.Forms.TextBox();
			this.buttonPanel.SuspendLayout();
			this.tipPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.closeButton.Location = new System.Drawing.Point(300, 3);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(64, 23);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "Close";
			// 
			// buttonPanel
			// 
			this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
			this.buttonPanel.Controls.Add(this.checkIgnore);
			this.buttonPanel.Controls.Add(this.closeButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(10, 124);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(372, 28);
			this.buttonPanel.TabIndex = 18;
			// 
			// checkIgnore
			// 
			this.checkIgnore.Enabled = false;
			this.checkIgnore.Location = new System.Drawing.Point(8, 6);
			this.checkIgnore.Name = "checkIgnore";
			this.checkIgnore.Size = new System.Drawing.Size(176, 24);
			this.checkIgnore.TabIndex = 1;
			this.checkIgnore.Text = "Do not display this tip again";
			// 
			// tipPanel
			// 
			this.tipPanel.BackColor = System.Drawing.SystemColors.Control;
			this.tipPanel.Controls.Add(this.tipText);
			this.tipPanel.Controls.Add(this.spacerPanel);
			this.tipPanel.Controls.Add(this.tipTitle);
			this.tipPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tipPanel.DockPadding.All = 10;
			this.tipPanel.Location = new System.Drawing.Point(10, 10);
			this.tipPanel.Name = "tipPanel";
			this.tipPanel.Size = new System.Drawing.Size(372, 114);
			this.tipPanel.TabIndex = 19;
			// 
			// tipText
			// 
			this.tipText.BackColor = System.Drawing.SystemColors.Control;
			this.tipText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tipText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tipText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tipText.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tipText.Location = new System.Drawing.Point(10, 35);
			this.tipText.MaxLength = 2000;
			this.tipText.Name = "tipText";
			this.tipText.ReadOnly = true;
			this.tipText.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.tipText.Size = new System.Drawing.Size(352, 69);
			this.tipText.TabIndex = 3;
			this.tipText.Text = "Tip Text";
			this.tipText.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.OnLinkClicked);
			// 
			// spacerPanel
			// 
			this.spacerPanel.BackColor = System.Drawing.SystemColors.Control;
			this.spacerPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.spacerPanel.Location = new System.Drawing.Point(10, 30);
			this.spacerPanel.Name = "spacerPanel";
			this.spacerPanel.Size = new System.Drawing.Size(352, 5);
			this.spacerPanel.TabIndex = 2;
			// 
			// tipTitle
			// 
			this.tipTitle.AutoSize = false;
			this.tipTitle.BackColor = System.Drawing.SystemColors.Control;
			this.tipTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tipTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.tipTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tipTitle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tipTitle.Location = new System.Drawing.Point(10, 10);
			this.tipTitle.Name = "tipTitle";
			this.tipTitle.ReadOnly = true;
			this.tipTitle.Size = new System.Drawing.Size(352, 20);
			this.tipTitle.TabIndex = 1;
			this.tipTitle.TabStop = false;
			this.tipTitle.Text = "Tip Title";
			// 
			// TipDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(392, 156);
			this.Controls.Add(this.tipPanel);
			this.Controls.Add(this.buttonPanel);
			this.DockPadding.Bottom = 4;
			this.DockPadding.Left = 10;
			this.DockPadding.Right = 10;
			this.DockPadding.Top = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(500, 300);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 160);
			this.Name = "TipDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "  NewsDesk Tip";
			this.buttonPanel.ResumeLayout(false);
			this.tipPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Reads or replaces the bold title line; ReadOnly blocks only the user, so writes from
		/// code still take effect.
		/// </summary>
		public string TipTitle {
			get {
				return this.tipTitle.Text;
			}
			set {
				this.tipTitle.Text = value;
			}
		}

		public string TipText {
			get {
				return this.tipText.Text;
			}
			set {
				this.tipText.Text = value;
			}
		}

		public static void ShowTip(Form parent, string id) {
			// Blocks until closed; Close or Escape ends it, because closeButton is the
			// CancelButton with DialogResult Cancel.
			using (TipDialog dialog = new TipDialog(parent, TipFactory.GetTip(id)))
				dialog.ShowDialog();
		}
		/// <summary>
		/// Same as the id overload, but for a Tip the caller already holds; the using block
		/// disposes the dialog once it closes.
		/// </summary>
		public static void ShowTip(Form parent, Tip tip) {
			using (TipDialog dialog = new TipDialog(parent, tip))
				dialog.ShowDialog();
		}

		private void OnLinkClicked(object sender, LinkClickedEventArgs e) {
			// Fires for links the rich text box finds in the tip text; LinkText is the link as
			// shown.
			InternetBrowser.Open(e.LinkText);
		}
	}
}
