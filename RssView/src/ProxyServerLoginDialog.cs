using System.Windows.Forms;
using Rss.Controller;
using Rss.Model;

namespace Rss.View
{
	/// <summary>Asks for the proxy server's user name and password and turns the proxy on with them.</summary>
	public class ProxyServerLoginDialog : FieldsDialog
	{
		public ProxyServerLoginDialog(ConnectionPrefs prefs) : this(prefs, new TextBox(), new TextBox())
		{
		}

		private ProxyServerLoginDialog(ConnectionPrefs prefs, TextBox user, TextBox password)
			: base("Proxy Server Login - " + prefs.HttpProxyHost, new string[] { "User name:", "Password:" }, new Control[] { user, password })
		{
			password.PasswordChar = '*';
			Check = delegate
			{
				return ProxyManager.EnableProxy(prefs.HttpProxyHost, prefs.HttpProxyPort, user.Text, password.Text);
			};
		}
	}
}
