/*
 * Static checks for user-entered email and server addresses. Each returns whether the text passes
 * and sets an out message for the caller to show, which is empty on success.
 */
using System;

namespace Rss.Model { 
	public class Email {
		#region Constructors
		private Email() { }
		#endregion

		#region Methods
		/// <summary>
		/// The address must not be null, because Length is read first. Empty text passes only when
		/// valueRequired is false; otherwise it goes on and fails the '@' test.
		/// </summary>
		public static bool IsValidEmailAddress(string emailAddress, out string errorMessage, bool valueRequired) {
			if(emailAddress.Length == 0 && !valueRequired) { // empty text box allowed?
				errorMessage = "";
				return true;
			}
			errorMessage = "Email address must be of the form\n  'Bob Jones <bjones@domain.com>', or simply\n  'bjones@domain.com'"; 
			if(emailAddress.IndexOf("@") == -1) { //@ is not contained
				return false;
			}
			// IndexOf gives -1 when no '.' appears at or after the first '@'. Since -1 is below
			// that index, text with no dot after its '@' fails.
			if(emailAddress.IndexOf(".",emailAddress.IndexOf("@"))<emailAddress.IndexOf("@")) { 
				return false;
			}
			if(emailAddress.IndexOfAny(new char[] {'<', '>'}) > -1) { // form is Name <user@domain.com>
				if(emailAddress.IndexOf("<") == -1 || emailAddress.IndexOf(">") == -1) { // need '<' and '>' pair or none at all
					return false;
				}
				// '>' needs to be after the '<'
				if(emailAddress.IndexOf(">", emailAddress.IndexOf("<")) < emailAddress.IndexOf("<")) {
					return false;
				}
			}
			errorMessage = "";
			return true;
		}

		public static bool IsValidServerAddress(string serverAddress, out string errorMessage) {
			if(serverAddress.Length == 0) { // empty text box allowed
				errorMessage = "";
				return true;
			}
			// Any '.' anywhere is enough, so a host name with no dot fails and any dotted text
			// passes.
			if(serverAddress.IndexOf(".") > -1) {
				errorMessage = "";
				return true;
			} 
			errorMessage = "Server address must be of the form\n  'smtp.domain.com' "; 
			return false;
		}
		#endregion
	}	
}
