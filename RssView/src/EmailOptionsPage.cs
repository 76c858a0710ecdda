/*
 * An options page that edits the outgoing mail server and the sender address in the Preferences it
 * is given. Assigning Preferences loads the fields. Each Validating handler checks its field and
 * stores the resulting message in the ErrorProvider, and SavePage writes the trimmed texts only
 * when both stored messages are empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>Options page for sending headlines by email.</summary>
	public class EmailOptionsPage : UserControl, IOptionsPage
	{
		Preferences prefs;
		private Label label1;
		private TextBox textServer;
		private Label label2;
		private TextBox textSender;
		private ErrorProvider errorProvider;

		public EmailOptionsPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.textServer = new TextBox();
			this.label2 = new Label();
			this.textSender = new TextBox();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			this.label1.Text = "Outgoing mail (SMTP) server:";
			this.label1.SetBounds(16, 16, 300, 16);
			this.textServer.Name = "textServer";
			this.textServer.SetBounds(16, 34, 290, 20);
			this.textServer.Validating += new CancelEventHandler(this.OnServerValidating);
			this.label2.Text = "Your email address:";
			this.label2.SetBounds(16, 66, 300, 16);
			this.textSender.Name = "textSender";
			this.textSender.SetBounds(16, 84, 290, 20);
			this.textSender.Validating += new CancelEventHandler(this.OnSenderValidating);
			this.errorProvider.ContainerControl = this;
			this.Controls.AddRange(new Control[] { label1, textServer, label2, textSender });
			this.Name = "EmailOptionsPage";
			this.Size = new System.Drawing.Size(344, 192);
			this.ResumeLayout(false);
		}

		[Browsable(false)]
		public Preferences Preferences
		{
			get { return prefs; }
			set
			{
				prefs = value;
				UpdatePage();
			}
		}

		public void UpdatePage()
		{
			if (prefs == null)
				return;
			textServer.Text = prefs.Email.SmtpServer;
			textSender.Text = prefs.Email.SenderAddress;
		}

		public void ValidatePage()
		{
			// Runs both checks directly, so the ErrorProvider holds current messages even for a
			// field that never lost focus.
			OnServerValidating(textServer, new CancelEventArgs());
			OnSenderValidating(textSender, new CancelEventArgs());
		}

		/// <summary>Refuses, and keeps the stored values, while either field is invalid.</summary>
		public bool SavePage()
		{
			// Reads the messages the last validation left behind, so ValidatePage should run first
			// to cover the latest edits.
			if (errorProvider.GetError(textServer) != "" || errorProvider.GetError(textSender) != "")
				return false;
			prefs.Email.SmtpServer = textServer.Text.Trim();
			prefs.Email.SenderAddress = textSender.Text.Trim();
			return true;
		}

		private void OnServerValidating(object sender, CancelEventArgs e)
		{
			string message;
			e.Cancel = !Email.IsValidServerAddress(textServer.Text.Trim(), out message);
			errorProvider.SetError(textServer, message);
		}

		private void OnSenderValidating(object sender, CancelEventArgs e)
		{
			string message;
			e.Cancel = !Email.IsValidEmailAddress(textSender.Text.Trim(), out message, true);
			errorProvider.SetError(textSender, message);
		}
	}
}
