using System;
using System.Text;
using CookComputing.XmlRpc;
using Rss.Model;

namespace Rss.Controller
{
	/// <summary>
	/// This class serves as an intermediary for communicating with NewsIsFree. All
	/// messages to and from NewsIsFree's XML-RPC server are encapsulated via this class.
	/// </summary>
	public class NifProxy
	{

		/// <summary>
		/// These are the middle-level serialization proxy objects used to communicated with NewsIsFree.
		/// NifProxy is the true XML-RPC proxy. The NifRpcType.* constructs are simply serializable
		/// .NET objects.
		/// </summary>
		static private INewsIsFree _proxy = null;

		#region Constructor

		/// <summary>
		/// Private constructor for static class.
		/// </summary>
		private NifProxy() {}

		#endregion

		#region Properties

		/// <summary>
		/// Automatically creates the proxy object when necessary.
		/// </summary>
		static private INewsIsFree Proxy
		{
			get
			{
				// Created on first use and then reused for every call; the check is not locked, so
				// two threads arriving at once may each build a proxy, and the last one assigned
				// wins.
				if (_proxy == null)
				{
					_proxy = (INewsIsFree) XmlRpcProxyGen.Create(typeof(INewsIsFree));
					// The NewsIsFreeUrl setting, when given, replaces the address in XmlRpcUrl. It is read
					// from the config file itself, as Mono's web services can replace AppSettings.
					System.Configuration.KeyValueConfigurationElement url = System.Configuration.ConfigurationManager
						.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["NewsIsFreeUrl"];
					if (url != null && url.Value != string.Empty)
						((IXmlRpcProxy) _proxy).Url = url.Value;
				}
				return _proxy;
			}
		}

		#endregion

		#region Public Methods
		
		/// <summary>
		/// Maps the server's faults to a result code instead of throwing. Any failure that is not
		/// an XML-RPC fault becomes Unknown.
		/// </summary>
		public static NifProxy.CreateUserResult CreateUser(NewsIsFreeAccount account)
		{

			// NifXmlRpc.CreateUser doesn't return a value.
			try
			{
				Proxy.CreateUser(NewsIsFree.AppKey, account.Id,
					account.Password, account.Name, account.Email, account.Language);
			}
			catch (XmlRpcFaultException rpcEx)
			{
				StringBuilder strEx = new StringBuilder();
				strEx.AppendFormat("Error communicating with NewsIsFree. The error is {0} ({1})",
					rpcEx.FaultString, rpcEx.FaultCode);
				// Only the invalid-credentials fault is told apart further, by matching words in
				// its lower-cased fault string. The first match wins, so a message that holds both
				// "duplicate" and "password" is reported as DuplicateUser.
				if (rpcEx.FaultCode == InvalidCredentials)
				{
					string why = rpcEx.FaultString.ToLower();
					if (why.IndexOf("duplicate") != -1) // contains
					{
						return NifProxy.CreateUserResult.DuplicateUser;
					}
					else if (why.IndexOf("nonvalidid") != -1)
					{
						return NifProxy.CreateUserResult.InvalidId;
					}
					else if (why.IndexOf("password") != -1)
					{
						return NifProxy.CreateUserResult.InvalidPassword;
					}
					else
					{
						return NifProxy.CreateUserResult.Unknown;
					}
				}
				else
				{
					return NifProxy.CreateUserResult.Unknown;
				}
			}
			catch (Exception)
			{
				return NifProxy.CreateUserResult.Unknown;
			}

			// Reached only when the call returned without a fault.
			return NifProxy.CreateUserResult.Success;

		}

		/// <summary>
		/// Search NewsIsFree for sources that match the keywords supplied. All RSS channels
		/// returned by this method are populated with title and description from NewsIsFree,
		/// but are not written to the given NewsIsFreeAccount.
		/// </summary>
		/// <param name="account">The NewsIsFreeAccount to use.</param>
		/// <param name="category">The implementation specific category integer.</param>
		/// <param name="keywords">One or more keywords to search for.</param>
		/// <param name="channels">An empty RssEntityCollection to write RSS channels to.</param>
		/// <returns>NifProxy.SearchResult.Success if query succeeded, or an error otherwise.</returns>
		public static NifProxy.SearchResult SearchSources(NewsIsFreeAccount account, string language, int category,
			string keywords, RssEntityCollection channels)
		{
			NifRpcType.SearchResult[] results;
			// An empty keyword string is sent as a single space, so the request never carries an
			// empty value.
			string safe_keywords = keywords == string.Empty ? " " : keywords;

			try
			{
				// don't encode spaces because that's how the server knows it's
				// a list of keywords.
				results = Proxy.SearchSources(account.Id, RssUtil.Md5Hash(account.Password), safe_keywords, language, category);
			}
			catch (XmlRpcFaultException rpcEx)
			{
				switch (rpcEx.FaultCode)
				{
					case NifProxy.InvalidCredentials:
						string why = rpcEx.FaultString.ToLower();
						if (why.IndexOf("nonvalidid") != -1) // contains
							return NifProxy.SearchResult.InvalidId;
						else if (why.IndexOf("password") != -1)
							return NifProxy.SearchResult.InvalidPassword;
						else
							return NifProxy.SearchResult.Unknown;
					case NifProxy.InvalidSearchKeywords:
						return NifProxy.SearchResult.InvalidKeywords;
					// Finding no sources is treated as a successful search that leaves the
					// channels unchanged.
					case NifProxy.NoSourcesFound:
						// don't really know why else this could possibly
						// ever be...
						return NifProxy.SearchResult.Success;
					default:
						return NifProxy.SearchResult.Unknown;
				}
			}
			catch (Exception)
			{
				return NifProxy.SearchResult.Unknown;
			}

			// cache results
			foreach (NifRpcType.SearchResult result in results)
			{
				// The name is decoded with the second flag set, unlike the description, the same
				// way headline titles are decoded in GetHeadlines.
				RssChannel channel = new RssChannel(RssUtil.Decode(result.name, true));
				channel.Description = RssUtil.Decode(result.description);
				channel.Language = language;
				channel.Link = result.info;
				try 
				{
					// An id that does not parse leaves NewsIsFreeId as it was, and the channel is
					// still added.
					channel.NewsIsFreeId = int.Parse(result.id);
				} 
				catch (FormatException) 
				{
					// this is a bug on NewsIsFree's side, ignore
				}
				channels.Add(channel);
			}

			return NifProxy.SearchResult.Success;

		}

		/// <summary>
		/// Retrieves headlines from NewsIsFree for the given channel. The results
		/// are written to the channel itself.
		/// </summary>
		/// <param name="channel">An RssChannel to retrieve headlines for.</param>
		/// <returns>NifProxy.GetHeadlinesResult.Success on success, or error code.</returns>
		public static NifProxy.GetHeadlinesResult GetHeadlines(RssChannel channel)
		{

			// Set before the request, so the time is recorded even when the fetch fails.
			channel.LastUpdate = DateTime.Now;

			// load header info
			NifProxy.GetHeadlinesResult ret;
			try
			{
				NifRpcType.ChannelInfo info = Proxy.GetSource(NewsIsFree.Account.Id,
					RssUtil.Md5Hash(NewsIsFree.Account.Password), channel.NewsIsFreeId,
					NewsIsFree.Account.MaxHeadlines, NewsIsFree.Account.GetDescriptions ? 1 : 0);

				// what time is it from the server's perspective?
				DateTime serverLast = DateTime.MinValue;
				// serverLast ends up as the newest headline date. With no items it stays
				// DateTime.MinValue, so nothing loads unless the channel has a pending error.
				foreach (NifRpcType.HeadlineInfo hinfo in info.items)
				{
					DateTime t = UnixTime.ToDateTime(hinfo.date);
					if (t > serverLast)
						serverLast = t;
				}
				
				// only load headlines when given channel is empty or newer
				// headlines are available:

				// if there was an error on the channel, always load the headlines
				if ((channel.LastError != string.Empty && channel.LastError != null)
					|| serverLast > channel.HttpLastModified)
				{
					// Parse raises NoHeadlinesException on an empty item list, which the general
					// catch below turns into LastError and Unknown.
					NifXmlRpcParser parser = new NifXmlRpcParser(channel, info);
					parser.Parse();
					channel.LastError = string.Empty;
					// Decoding runs after Parse because Parse copies the server's raw strings over
					// the channel's fields.
					channel.Title = RssUtil.Decode(channel.Title, true);
					channel.Description = RssUtil.Decode(channel.Description);
					foreach (RssItem item in channel.Items)
					{
						item.Title = RssUtil.Decode(item.Title, true);
						item.Description = RssUtil.Decode(item.Description);
					}
				}

				ret = NifProxy.GetHeadlinesResult.Success;
			}
			catch (XmlRpcFaultException rpcEx)
			{
				switch (rpcEx.FaultCode)
				{
					// These two faults return their own code and leave LastError unchanged. Every
					// other fault is written to the channel.
					case NifProxy.AccountNotFound:
						ret = NifProxy.GetHeadlinesResult.AccountNotFound;
						break;
					case NifProxy.PremiumServiceExpired:
						ret = NifProxy.GetHeadlinesResult.PremiumServiceExpired;
						break;
					default:
						StringBuilder strEx = new StringBuilder();
						strEx.AppendFormat("Error communicating with NewsIsFree. The error is {0} ({1})",
							rpcEx.FaultString, rpcEx.FaultCode);
						channel.LastError = RssUtil.FormatError(channel, strEx.ToString());
						ret = rpcEx.FaultCode == NifProxy.InvalidCredentials ? NifProxy.GetHeadlinesResult.InvalidCredentials : NifProxy.GetHeadlinesResult.Unknown;
						break;
				}
			}
			catch (Exception ex)
			{
				channel.LastError = RssUtil.FormatError(channel, ex);
				ret = NifProxy.GetHeadlinesResult.Unknown;
			}												
			return ret;

		}

		#endregion

		#region Public Constants

		// XML-RPC fault codes. Refer to http://www.newsisfree.com/api.php#chapter3
		public const int AccountNotFound = 801;
		public const int InvalidCredentials = 804;
		public const int InvalidSearchKeywords = 806;
		public const int NoSourcesFound = 807;
		public const int PremiumServiceExpired = 809;

		#endregion

		#region Public Enums

		public enum CreateUserResult {Success, InvalidId, InvalidPassword, DuplicateUser, Unknown}

		public enum SearchResult {Success, InvalidId, InvalidPassword, InvalidKeywords, Unknown}

		/// <summary>
		/// Represents the possible outcomes of a call to GetHeadlines.
		/// </summary>
		public enum GetHeadlinesResult {Success, InvalidCredentials, AccountNotFound, PremiumServiceExpired, Unknown}
		

		#endregion

	}

}
