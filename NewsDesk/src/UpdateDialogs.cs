/*
 * Builds the small fixed-size dialogs used for application updates and for the About box.
 * MessageDialog lays out a message, a link line and OK and Cancel buttons whose DialogResult
 * values end ShowDialog. The derived dialogs only set texts, visibility and positions on its
 * protected controls. UpdateProgressForm stands apart: a caller hooks OnUpdateProgress to an
 * updater's progress event, so each report moves the bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AppUpdater;
using Rss.View;

namespace NewsDesk
{
	/// <summary>A plain message dialog with a link line and OK and Cancel buttons.</summary>
	public class MessageDialog : Form
	{
		/// <summary>
		/// Protected so the derived dialogs can change texts, visibility and positions after this
		/// constructor has laid the controls out.
		/// </summary>
		protected Label messageLabel = new Label();
		protected LinkLabel linkLabel = new LinkLabel();
		protected Button okButton = new Button();
		protected Button cancelButton = new Button();

		public MessageDialog(string caption, string message, string okText, string cancelText)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);
			messageLabel.Text = message;
			messageLabel.SetBounds(12, 12, 336, 56);
			linkLabel.SetBounds(12, 70, 336, 18);
			okButton.Text = okText;
			okButton.Name = "okButton";
			// A DialogResult on a button closes a modal ShowDialog with that result without any
			// Click handler: OK returns OK and Cancel returns Cancel.
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(192, 96, 75, 24);
			cancelButton.Text = cancelText;
			cancelButton.Name = "cancelButton";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(273, 96, 75, 24);
			Controls.AddRange(new Control[] { messageLabel, linkLabel, okButton, cancelButton });
			// Enter presses OK and Escape presses Cancel.
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}
	}

	public class AboutDialog : MessageDialog
	{
		public AboutDialog() : base("About " + Application.ProductName,
			Application.ProductName + "\nVersion " + Application.ProductVersion + "\n" + Application.CompanyName, "Close", "")
		{
			// Cancel is hidden and OK moves into its slot at x 273, so the one Close button sits
			// at the right edge of the dialog.
			cancelButton.Visible = false;
			okButton.Left = cancelButton.Left;
		}
	}

	/// <summary>Asks whether to install an update; OK means install.</summary>
	public class UpdateDetectedDialog : MessageDialog
	{
		public UpdateDetectedDialog(string releaseNotesUrl) : base("Update Available",
			"A new version of " + Application.ProductName + " is available. Download and install it now?", "Install", "Later")
		{
			linkLabel.Text = "Read the release notes";
			// The link line shows only when an address was given and is not empty; otherwise just
			// the message and the buttons appear.
			linkLabel.Visible = releaseNotesUrl != null && releaseNotesUrl != string.Empty;
			// The anonymous handler captures releaseNotesUrl, so a click opens the address that
			// was passed to the constructor.
			linkLabel.LinkClicked += delegate { InternetBrowser.Open(releaseNotesUrl); };
		}
	}

	/// <summary>Tells that the update is installed; OK means restart now.</summary>
	public class UpdateCompletedDialog : MessageDialog
	{
		public UpdateCompletedDialog() : base("Update Installed",
			"The update is installed. Restart " + Application.ProductName + " now to use it?", "Restart", "Later")
		{
		}
	}

	/// <summary>Shows the download's progress.</summary>
	public class UpdateProgressForm : Form
	{
		private Label label = new Label();
		private ProgressBar progressBar = new ProgressBar();

		public UpdateProgressForm()
		{
			Text = "Updating " + Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 70);
			label.Text = "Downloading the update...";
			label.SetBounds(12, 10, 336, 18);
			progressBar.SetBounds(12, 34, 336, 20);
			Controls.AddRange(new Control[] { label, progressBar });
		}

		public void OnUpdateProgress(object sender, UpdateProgressEventArgs e)
		{
			label.Text = "Downloaded " + e.File;
			// Maximum is set before Value so that Value is checked against the current total; 3
			// files done of 5 fills three fifths of the bar.
			progressBar.Maximum = e.FilesTotal;
			progressBar.Value = e.FilesDone;
		}
	}
}
