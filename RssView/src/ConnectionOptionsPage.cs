/*
 * Settings page that copies the connection part of a Preferences object into text boxes and check
 * boxes, checks the user's edits, and writes them back. Assigning Preferences calls UpdatePage,
 * which fills the controls and then sets the proxy controls' enabled state through OnUseProxy.
 * SavePage parses the text back into prefs.Connection. Each text box pairs a Validating handler,
 * which cancels the focus change and shows an ErrorProvider message, with a Validated handler that
 * clears that message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Options page for the HTTP timeout and proxy server; each text box blocks focus from leaving
	/// until its Validating check passes.
	/// </summary>
	public class ConnectionOptionsPage : UserControl, IOptionsPage
	{
		/// <summary>
		/// Read by UpdatePage and SavePage; it stays null until the Preferences property is set,
		/// and SavePage dereferences it without a check.
		/// </summary>
		Preferences prefs;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textProxyAddress;
		private System.Windows.Forms.TextBox textProxyPort;
		/// <summary>
		/// One provider shows the error icons for all three text boxes; its ContainerControl is
		/// this page.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.CheckBox checkProxyRequiresAuth;
		private System.Windows.Forms.CheckBox checkUseProxy;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textTimeout;
		private System.Windows.Forms.CheckBox checkProxyRequiresHttp1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConnectionOptionsPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.textProxyPort = new System.Windows.Forms.TextBox();
			this.textProxyAddress = new System.Windows.Forms.TextBox();
			this.checkProxyRequiresHttp1 = new System.Windows.Forms.CheckBox();
			this.checkUseProxy = new System.Windows.Forms.CheckBox();
			this.checkProxyRequiresAuth = new System.Windows.Forms.CheckBox();
			this.textTimeout = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textProxyPort
			// 
			this.helpProvider.SetHelpString(this.textProxyPort, "Enter the address of the proxy server you use to connect to the Internet (Example" +
				": 9090)");
			this.textProxyPort.Location = new System.Drawing.Point(229, 58);
			this.textProxyPort.MaxLength = 8;
			this.textProxyPort.Name = "textProxyPort";
			this.helpProvider.SetShowHelp(this.textProxyPort, true);
			this.textProxyPort.Size = new System.Drawing.Size(48, 20);
			this.textProxyPort.TabIndex = 2;
			this.textProxyPort.Text = "";
			this.textProxyPort.Validating += new System.ComponentModel.CancelEventHandler(this.OnProxyPortValidating);
			this.textProxyPort.Validated += new System.EventHandler(this.OnProxyPortValidated);
			// 
			// textProxyAddress
			// 
			this.helpProvider.SetHelpString(this.textProxyAddress, "Enter the address of the proxy server you use to connect to the Internet (Example" +
				": autoproxy)");
			this.textProxyAddress.Location = new System.Drawing.Point(80, 58);
			this.textProxyAddress.Name = "textProxyAddress";
			this.helpProvider.SetShowHelp(this.textProxyAddress, true);
			this.textProxyAddress.Size = new System.Drawing.Size(104, 20);
			this.textProxyAddress.TabIndex = 1;
			this.textProxyAddress.Text = "";
			this.textProxyAddress.Validating += new System.ComponentModel.CancelEventHandler(this.OnProxyAddressValidating);
			this.textProxyAddress.Validated += new System.EventHandler(this.OnProxyAddressValidated);
			// 
			// checkProxyRequiresHttp1
			// 
			this.helpProvider.SetHelpString(this.checkProxyRequiresHttp1, "Select this if your proxy server is compatible with HTTP 1.0, but not HTTP 1.1");
			this.checkProxyRequiresHttp1.Location = new System.Drawing.Point(33, 109);
			this.checkProxyRequiresHttp1.Name = "checkProxyRequiresHttp1";
			this.helpProvider.SetShowHelp(this.checkProxyRequiresHttp1, true);
			this.checkProxyRequiresHttp1.Size = new System.Drawing.Size(232, 16);
			this.checkProxyRequiresHttp1.TabIndex = 4;
			this.checkProxyRequiresHttp1.Text = "This proxy server requires HTTP 1.0";
			// 
			// checkUseProxy
			// 
			this.helpProvider.SetHelpString(this.checkUseProxy, "Select this if you use a proxy server to access the Internet");
			this.checkUseProxy.Location = new System.Drawing.Point(16, 20);
			this.checkUseProxy.Name = "checkUseProxy";
			this.helpProvider.SetShowHelp(this.checkUseProxy, true);
			this.checkUseProxy.Size = new System.Drawing.Size(296, 32);
			this.checkUseProxy.TabIndex = 0;
			this.checkUseProxy.Text = "Use a proxy server (These settings are not used for dial-up or VPN connections)";
			this.checkUseProxy.Click += new System.EventHandler(this.OnUseProxy);
			// 
			// checkProxyRequiresAuth
			// 
			this.helpProvider.SetHelpString(this.checkProxyRequiresAuth, "Select this if your proxy server requires you to login with a user name and passw" +
				"ord");
			this.checkProxyRequiresAuth.Location = new System.Drawing.Point(33, 88);
			this.checkProxyRequiresAuth.Name = "checkProxyRequiresAuth";
			this.helpProvider.SetShowHelp(this.checkProxyRequiresAuth, true);
			this.checkProxyRequiresAuth.Size = new System.Drawing.Size(232, 16);
			this.checkProxyRequiresAuth.TabIndex = 3;
			this.checkProxyRequiresAuth.Text = "This proxy server requires authentication";
			// 
			// textTimeout
			// 
			this.helpProvider.SetHelpString(this.textTimeout, "Enter a timeout between 3 and 30 seconds. This timeout determines how long NewsDes" +
				"k will wait for responses from channels.");
			this.textTimeout.Location = new System.Drawing.Point(176, 8);
			this.textTimeout.MaxLength = 3;
			this.textTimeout.Name = "textTimeout";
			this.helpProvider.SetShowHelp(this.textTimeout, true);
			this.textTimeout.Size = new System.Drawing.Size(37, 20);
			this.textTimeout.TabIndex = 0;
			this.textTimeout.Text = "20";
			this.textTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.OnTimeoutValidating);
			this.textTimeout.Validated += new System.EventHandler(this.OnTimeoutValidated);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkProxyRequiresHttp1);
			this.groupBox1.Controls.Add(this.checkUseProxy);
			this.groupBox1.Controls.Add(this.checkProxyRequiresAuth);
			this.groupBox1.Controls.Add(this.textProxyPort);
			this.groupBox1.Controls.Add(this.textProxyAddress);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(328, 136);
			this.groupBox1.TabIndex = 31;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Proxy Server";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(200, 60);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(28, 16);
			this.label5.TabIndex = 3;
			this.label5.Text = "Port:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(32, 60);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(49, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Address:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(171, 16);
			this.label3.TabIndex = 27;
			this.label3.Text = "HTTP request timeout (seconds):";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ConnectionOptionsPage
			// 
			this.Controls.Add(this.textTimeout);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label3);
			this.Name = "ConnectionOptionsPage";
			this.Size = new System.Drawing.Size(344, 192);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		[Browsable(false)]
		public Preferences Preferences
		{
			get { return prefs; }
			set
			{
				prefs = value;
				// Setting the preferences refreshes every control at once, so assign them only
				// after the page is created.
				UpdatePage();
			}
		}

		public void UpdatePage()
		{
			// A null preferences object leaves the controls at their designer defaults, for
			// example a timeout of 20.
			if (prefs == null)
				return;

			textTimeout.Text = prefs.Connection.HttpTimeout.ToString();
			// The check box means a custom proxy, so it is the inverse of UseDefaultProxy: a
			// stored false shows the box checked.
			checkUseProxy.Checked = !prefs.Connection.UseDefaultProxy;
			textProxyAddress.Text = prefs.Connection.HttpProxyHost;
			textProxyPort.Text = prefs.Connection.HttpProxyPort.ToString();
			checkProxyRequiresAuth.Checked = prefs.Connection.ProxyRequiresCredentials;
			checkProxyRequiresHttp1.Checked = prefs.Connection.ProxyRequiresHttp1;

			// Sets the enabled state of the proxy controls, because assigning Checked in code does
			// not raise the Click handler.
			OnUseProxy(checkUseProxy, EventArgs.Empty);
		}

		public void ValidatePage()
		{
		}

		/// <summary>
		/// Always returns true; any bad input is expected to have been stopped earlier by the
		/// Validating handlers.
		/// </summary>
		public bool SavePage()
		{
			// These int.Parse calls throw on non-numeric text, so saving relies on the Validating
			// handlers having rejected such input.
			prefs.Connection.HttpTimeout = int.Parse(textTimeout.Text);
			// Inverted back, matching the mapping in UpdatePage.
			prefs.Connection.UseDefaultProxy = !checkUseProxy.Checked;
			prefs.Connection.HttpProxyHost = textProxyAddress.Text;
			// The port is not range checked here or in validation, so any value int.Parse accepts
			// is stored.
			prefs.Connection.HttpProxyPort = int.Parse(textProxyPort.Text);
			prefs.Connection.ProxyRequiresCredentials = checkProxyRequiresAuth.Checked;
			prefs.Connection.ProxyRequiresHttp1 = checkProxyRequiresHttp1.Checked;
			return true;
		}

		private void OnTimeoutValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(DesignMode)
				return;

			string message = null;
			try
			{
				// MaxLength 3 keeps the text small, so parsing cannot overflow; "-5" parses and
				// then fails the range check below.
				int i = int.Parse(textTimeout.Text);
				// The accepted range is 3 to 30 seconds inclusive, so 3 and 30 pass while 2 and 31
				// fail.
				if(i < 3 || i > 30)
				{
					message = "Timeout must be from 3 to 30 seconds";
				}
			}
			catch(FormatException fe)
			{
				// Empty or non-numeric text shows the parser's own message as the error text.
				message = fe.Message;
			}

			if(message != null)
			{
				// Cancelling keeps focus in the box and selects its text so the user can retype
				// it.
				e.Cancel = true;
				textTimeout.Select(0, textTimeout.Text.Length);
                errorProvider.SetError(textTimeout, message);
			}
		}

		private void OnTimeoutValidated(object sender, System.EventArgs e)
		{
			if(DesignMode)
				return;

			// Clearing the message with an empty string hides the error icon after a valid entry.
			errorProvider.SetError(textTimeout, "");
		}

		/// <summary>
		/// Wired to the check box's Click event and also called directly from UpdatePage, so the
		/// four proxy controls always follow the current Checked state.
		/// </summary>
		private void OnUseProxy(object sender, System.EventArgs e)
		{
			// Expects a CheckBox sender; any other sender makes the cast null and the Checked
			// access throws.
			if ((sender as CheckBox).Checked)
			{
				textProxyAddress.Enabled = true;
				textProxyPort.Enabled = true;
				checkProxyRequiresAuth.Enabled = true;
				checkProxyRequiresHttp1.Enabled = true;
			}
			else
			{
				// Disabled boxes cannot be edited, so the proxy fields stay as loaded while the
				// proxy is off.
				textProxyAddress.Enabled = false;
				textProxyPort.Enabled = false;
				checkProxyRequiresAuth.Enabled = false;
				checkProxyRequiresHttp1.Enabled = false;
			}
		}

		private void OnProxyAddressValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(DesignMode)
				return;

			// An address of only spaces counts as empty.
			if (textProxyAddress.Text.Trim().Length == 0)
			{
				// Cancelling keeps focus in the address box until some non-blank text is entered.
				e.Cancel = true;
				textProxyAddress.Select(0, textProxyAddress.Text.Length);
                errorProvider.SetError(textProxyAddress, "Enter a server address");
			}
		}

		private void OnProxyAddressValidated(object sender, System.EventArgs e)
		{
			if(DesignMode)
				return;
			errorProvider.SetError(textProxyAddress, "");
		}

		private void OnProxyPortValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(DesignMode)
				return;

			try
			{
				int port = int.Parse(textProxyPort.Text);
				// The range failure is thrown as a FormatException so that the single catch below
				// reports it. For example, 0 and 65536 fail, while 1 and 65535 pass.
				if(port < 1 || port > 65535)
					throw new FormatException("Enter a port from 1 to 65535");
			}
			catch(Exception fe) when (fe is FormatException || fe is OverflowException)
			{
				e.Cancel = true;
				textProxyPort.Select(0, textProxyPort.Text.Length);
                // The message is either the range text thrown above or the parser's message for
                // non-numeric text.
                errorProvider.SetError(textProxyPort, fe.Message);
			}
        }

        private void OnProxyPortValidated(object sender, System.EventArgs e)
        {
            if (DesignMode)
                return;

            // Validated runs only when Validating did not cancel, so this clears any earlier error
            // once the port is acceptable.
            errorProvider.SetError(textProxyPort, "");
        }
    }
}
