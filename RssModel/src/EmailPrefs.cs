/*
 * Holds an SMTP server name and a sender address. The constructor fills both through
 * RestoreDefaults, and neither property raises a change event.
 */
namespace Rss.Model {
	public class EmailPrefs : IUserPreference {
		#region Protected Members
		protected string smtpServer;
		protected string senderAddress;
		#endregion

		#region Constructors
		public EmailPrefs() {
			RestoreDefaults();
		}
		#endregion

		#region Properties
		public virtual string SmtpServer { 
			get { return smtpServer; }
			set { smtpServer = value; }
		}
		public virtual string SenderAddress { 
			get { return senderAddress; }
			set { senderAddress = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Assigns through the virtual properties, so a subclass override of either setter also
		/// runs here during construction.
		/// </summary>
		public void RestoreDefaults() {													
			SenderAddress = "youraddress@domain.com";
			SmtpServer = "smtp.domain.com";
		}
		#endregion
	}
}
