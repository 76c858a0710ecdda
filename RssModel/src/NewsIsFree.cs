/*
 * Static holder for a news service's fixed URLs, an application key and the current account, all
 * set once by the static constructor. The class exposes only static members. ExtractNewsIsFreeId
 * parses a numeric source id out of a source URL, and CreatePassword makes a short random
 * password.
 */
using System;
using System.Xml.Serialization;

namespace Rss.Model {
	public abstract class NewsIsFree {
		#region Private Members
		static private string _searchUrl;
		static private string _homeUrl;
		static private string _termsOfServiceUrl;
		static private string _privacyPolicyUrl;
		static private string _myPage;
		static private string _sourceUrl;
		static private string _appKey;
		static private NewsIsFreeAccount _account;
		#endregion

		#region Constructors
		static NewsIsFree() {
			_searchUrl				= @"http://www.newsisfree.com/sources/bycat/";
			_homeUrl				= @"http://www.newsisfree.com/";
			_termsOfServiceUrl		= @"http://www.newsisfree.com/termsofservice.php";
			_privacyPolicyUrl		= @"http://www.newsisfree.com/privacy.php";
			_myPage					= @"http://www.newsisfree.com/?page=0";
			_sourceUrl				= @"http://www.newsisfree.com/sources/info/";
			_appKey					= @"YOUR_NEWSISFREE_APP_KEY";
			_account				= new NewsIsFreeAccount();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The only settable value here. NewsIsFreeAccount.FromFile replaces it, and ToFile writes
		/// it out.
		/// </summary>
		static public NewsIsFreeAccount Account { 
			get { return _account; }
			set { _account = value; }
		}
		static public string SearchUrl { get { return _searchUrl; } }
		static public string HomeUrl { get { return _homeUrl; } }
		static public string TermsOfServiceUrl { get { return _termsOfServiceUrl; } }
		static public string PrivacyPolicyUrl { get { return _privacyPolicyUrl; } }
		static public string MyPage { get { return _myPage; } }
		static public string AppKey { get { return _appKey; } }
		#endregion
		
		#region Methods
		/// <summary>
		/// Returns 0 for null, empty or foreign URLs and for any suffix int.Parse rejects. For
		/// example, the source prefix followed by "1234/" leaves "1234/", which is trimmed to
		/// "1234" and gives 1234. A bare prefix leaves "", which throws FormatException and gives
		/// 0.
		/// </summary>
		static public int ExtractNewsIsFreeId(string url) {
			if(url == null || url == string.Empty) { // no preferred source?
				return 0;
			}
			if(!url.StartsWith(_sourceUrl)) {
				return 0; // preferred news must begin with NewsIsFree site URL
			}
			string idString =  url.Remove(0, _sourceUrl.Length);
			idString = idString.TrimEnd('/');
			int id;
			try {
				id = int.Parse(idString);
			} catch (ArgumentNullException) { 
				id = 0;
			} catch (FormatException) { 
				id = 0; 
			} catch (OverflowException) { 
				id = 0; 
			}
			return id;
		}
		/// <summary>
		/// The default Guid format starts with eight hex digits and a hyphen, so the result is
		/// those eight digits, a hyphen and one more hex digit.
		/// </summary>
		static public string CreatePassword() {
			return Guid.NewGuid().ToString().Substring(0,10);
		}
		#endregion
	}
}
