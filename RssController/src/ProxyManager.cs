/*
 * Replaces the process-wide default proxy for web requests through GlobalProxySelection.Select,
 * using a given host and port, optional credentials, or the system default; each call overwrites
 * the previous choice, and every method returns true.
 */
using System.Net;
using Rss.Model;

namespace Rss.Controller
{
	public sealed class ProxyManager
	{

		#region Constructor

		// don't want to be constructed
		private ProxyManager() {}

		#endregion

		// static members
		public static bool EnableProxy(string host, int port)
		{
			WebProxy newProxy = new WebProxy(host, port);
			GlobalProxySelection.Select = newProxy;
			return true;
		}

		public static bool EnableProxy(string host, int port,
			string user, string password)
		{
			WebProxy newProxy = new WebProxy(host, port);
			NetworkCredential credential = new NetworkCredential(user, password);
			newProxy.Credentials = credential;
			GlobalProxySelection.Select = newProxy;
			return true;
		}

		public static bool EnableDefaultProxy()
		{
			GlobalProxySelection.Select = WebProxy.GetDefaultProxy();
			return true;
		}
	}

}
