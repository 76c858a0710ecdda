/*
 * Collects details for a new NewsIsFree trial account, validates the user id and email, and
 * submits them through NifProxy.CreateUser. Only a Success result activates the new account and
 * stores it as NewsIsFree.Account. Every other result writes an explanation into the message label
 * and makes Check return false, leaving the existing account unchanged.
 */
using System;
using System.Windows.Forms;
using Rss.Controller;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Creates a NewsIsFree trial account; on success it becomes the active account. The trial's
	/// expiry is the server's business.
	/// </summary>
	public class NifCreateAccountDialog : FieldsDialog
	{
		public NifCreateAccountDialog() : this(new TextBox(), new TextBox(), new TextBox(), new TextBox(), new ComboBox(), new Label(), new LinkLabel())
		{
		}

		private NifCreateAccountDialog(TextBox id, TextBox password, TextBox name, TextBox email, ComboBox language, Label message, LinkLabel links)
			: base("Create a NewsIsFree Trial Account", new string[] { "User id:", "Password:", "Your name:", "Email:", "Language:", "", "Message:" },
				new Control[] { id, password, name, email, language, links, message })
		{
			// A generated password is prefilled, but the user may overwrite it.
			password.Text = NewsIsFree.CreatePassword();
			language.DropDownStyle = ComboBoxStyle.DropDownList;
			// Languages whose Code is empty are skipped, so selecting index 0 below needs at least
			// one entry with a code.
			foreach (ChannelDirectory.Language l in new NewsIsFreeDirectory().Languages)
				if (l.Code != string.Empty)
					language.Items.Add(l);
			language.SelectedIndex = 0;
			message.Height = 32;
			links.Text = "Terms of Service   Privacy Policy";
			// Offsets follow the label text: "Terms of Service" covers 0 to 16, and after three
			// spaces "Privacy Policy" starts at 19 with length 14.
			links.Links.Add(0, 16, NewsIsFree.TermsOfServiceUrl);
			links.Links.Add(19, 14, NewsIsFree.PrivacyPolicyUrl);
			links.LinkClicked += delegate(object s, LinkLabelLinkClickedEventArgs e) { InternetBrowser.Open((string)e.Link.LinkData); };
			Check = delegate
			{
				string error;
				// The email is checked only when the id is non-empty, and its error text comes
				// from the out parameter, which is filled before Require is called.
				if (!Require(id, id.Text.Trim() != string.Empty, "Enter a user id")
					|| !Require(email, Email.IsValidEmailAddress(email.Text.Trim(), out error, true), error))
					return false;
				NewsIsFreeAccount account = new NewsIsFreeAccount();
				account.Id = id.Text.Trim();
				account.Password = password.Text;
				account.Name = name.Text.Trim();
				account.Email = email.Text.Trim();
				account.Language = ((ChannelDirectory.Language)language.SelectedItem).Code;
				switch (NifProxy.CreateUser(account))
				{
					case NifProxy.CreateUserResult.Success:
						account.Active = true;
						NewsIsFree.Account = account;
						return true;
					case NifProxy.CreateUserResult.DuplicateUser:
						message.Text = "This user id is taken. Choose another one.";
						break;
					case NifProxy.CreateUserResult.InvalidId:
						message.Text = "NewsIsFree does not accept this user id. Use letters and digits, without spaces.";
						break;
					case NifProxy.CreateUserResult.InvalidPassword:
						message.Text = "NewsIsFree does not accept this password. Choose a longer one.";
						break;
					default:
						message.Text = "The account could not be created. Check your connection and try again.";
						break;
				}
				return false;
			};
		}
	}
}
