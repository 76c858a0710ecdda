/*
 * Holds HTTP connection settings: a timeout, a proxy host and port, and the UseDefaultProxy,
 * ProxyRequiresCredentials and ProxyRequiresHttp1 flags. The constructor fills every field through
 * RestoreDefaults. The properties are plain virtual accessors that raise no change event.
 */
namespace Rss.Model {
	public class ConnectionPrefs : IUserPreference {
		#region Protected members
		protected int httpTimeout;
		protected string httpProxyHost;
		protected int httpProxyPort;		
		protected bool useDefaultProxy;
		protected bool proxyRequiresCredentials;
		protected bool proxyRequiresHttp1;
		#endregion

		#region Constructors
		public ConnectionPrefs() {
			RestoreDefaults();
		}
		#endregion

		#region Properties
		public virtual int HttpTimeout { 
			get { return httpTimeout; }
			set { httpTimeout = value; }
		}
		public virtual bool UseDefaultProxy { 
			get { return useDefaultProxy; }
			set { useDefaultProxy = value; }
		}
		public virtual string HttpProxyHost { 
			get { return httpProxyHost; }
			set { httpProxyHost = value; }
		}
		public virtual int HttpProxyPort { 
			get { return httpProxyPort; }
			set { httpProxyPort = value; }
		}
		public virtual bool ProxyRequiresCredentials { 
			get { return proxyRequiresCredentials; }
			set { proxyRequiresCredentials = value; }
		}
		public virtual bool ProxyRequiresHttp1 { 
			get { return proxyRequiresHttp1; }
			set { proxyRequiresHttp1 = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Resets all six fields together. The proxy host and port get values even though
		/// UseDefaultProxy starts out true.
		/// </summary>
		public void RestoreDefaults() {
			httpTimeout				= 15;		// seconds
			useDefaultProxy			= true;
			httpProxyHost			= "proxyhost";
			httpProxyPort			= 9090;
			proxyRequiresCredentials= false;
			proxyRequiresHttp1		= false;
		}
		#endregion
	}
}
