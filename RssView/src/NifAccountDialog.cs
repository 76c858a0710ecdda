/*
 * Loads the current NewsIsFree account into five controls; the Check delegate copies the edited
 * values back onto that same account object.
 */
using System.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>Shows and edits the NewsIsFree account; OK stores the values in NewsIsFree.Account.</summary>
	public class NifAccountDialog : FieldsDialog
	{
		public NifAccountDialog() : this(new TextBox(), new TextBox(), new CheckBox(), new NumericUpDown(), new CheckBox())
		{
		}

		private NifAccountDialog(TextBox id, TextBox password, CheckBox descriptions, NumericUpDown maxHeadlines, CheckBox active)
			: base("NewsIsFree Account", new string[] { "User id:", "Password:", "Descriptions:", "Headlines:", "Use account:" },
				new Control[] { id, password, descriptions, maxHeadlines, active })
		{
			NewsIsFreeAccount account = NewsIsFree.Account;
			id.Text = account.Id;
			password.Text = account.Password;
			password.PasswordChar = '*';
			descriptions.Text = "Get headline descriptions";
			descriptions.Checked = account.GetDescriptions;
			// Headlines are limited to 0 through 100, so a stored count outside that range makes
			// the Value assignment throw.
			maxHeadlines.Maximum = 100;
			maxHeadlines.Value = account.MaxHeadlines;
			active.Text = "Get NewsIsFree channels with this account";
			active.Checked = account.Active;
			Check = delegate
			{
				// Only the id is trimmed; the password is stored exactly as typed.
				account.Id = id.Text.Trim();
				account.Password = password.Text;
				account.GetDescriptions = descriptions.Checked;
				account.MaxHeadlines = (int)maxHeadlines.Value;
				account.Active = active.Checked;
				return true;
			};
		}
	}
}
