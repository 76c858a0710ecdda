/*
 * Holds an account's identity details plus response flags and a headline limit. GoToMyPage posts
 * the id and password as a form login and reports whether a response came back. The static
 * FromFile and ToFile persist the shared NewsIsFree.Account as XML rather than acting on an
 * instance.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Rss.Model {
	public class NewsIsFreeAccount {
		#region Protected Members
		private string					_id;
		private string					_password;
		private string					_name;
		private string					_email;
		private string					_language;
		private DateTime				_expirationDate;

		// response members
		private bool					_isActive;
		private bool					_isExpired;
		private bool					_getDescriptions;
		private int						_maxHeadlines;
		#endregion

		#region Constructors
		/// <summary>
		/// Only the response flags get explicit starting values. The string fields stay null and
		/// ExpirationDate stays DateTime.MinValue until something sets them.
		/// </summary>
		public NewsIsFreeAccount() {
			_isActive				= false;
			_isExpired				= false;
			_getDescriptions		= true;
			_maxHeadlines			= 0;
		}
		#endregion

		#region Properties
		public string Id { 
			get { return _id; }
			set { _id = value; }
		}
		public string Password { 
			get { return _password; }
			set { _password = value; }
		}
		public string Name { 
			get { return _name; }
			set { _name = value; }
		}
		public string Email { 
			get { return _email; }
			set { _email = value; }
		}
		public string Language { 
			get { return _language; }
			set { _language = value; }
		}
		public DateTime ExpirationDate { 
			get { return _expirationDate; }
			set { _expirationDate = value; }
		}
		public bool Active { 
			get { return _isActive; }
			set { _isActive = value; }
		}
		public bool Expired { 
			get { return _isExpired; }
			set { _isExpired = value; }
		}
		public bool GetDescriptions { 
			get { return _getDescriptions; }
			set { _getDescriptions = value; }
		}
		public int MaxHeadlines { 
			get { return _maxHeadlines; }
			set { _maxHeadlines = value; }
		}
		#endregion

		#region Methods
		public bool GoToMyPage() {
			StreamWriter writer = null;
			string postback = "https://www.newsisfree.com/user/login/";
			StringBuilder info = new StringBuilder();
			// Both values are percent-escaped, and null is sent as an empty string, so characters
			// such as '&' or '=' cannot break the form fields.
			info.AppendFormat("FUSER={0}&FPASSWD={1}", Uri.EscapeDataString(Id ?? string.Empty), Uri.EscapeDataString(Password ?? string.Empty));
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(postback);
			CookieContainer cookieContainer = new CookieContainer();
			request.CookieContainer = cookieContainer;
			// encode and send request
			request.Method = "POST";
			request.ContentLength = info.Length;
			request.ContentType = "application/x-www-form-urlencoded";
			// Any failure while opening or writing the request stream returns false. The finally
			// block still closes the writer if it was created.
			try {
				writer = new StreamWriter(request.GetRequestStream());
				writer.Write(info.ToString());
			} catch(Exception) {
				return false; // failure to serve
			} finally {
				if(writer != null) writer.Close();
			}
			// Send and response failures both return false.
			HttpWebResponse response;
			try {
				// HttpWebRequest raises WebException for connection failures and non-success
				// status codes, so those also return false. Other exception types propagate.
				response = (HttpWebResponse) request.GetResponse();
			} catch(WebException) {
				return false;
			}
			CookieCollection returnedCookies = response.Cookies;
			// read & Dispose of response 
			using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
				// The body is read and discarded. A true result means only that a response
				// arrived, not that the login was accepted.
				reader.ReadToEnd();
				reader.Close();
			}
			return true;
		}

		/// <summary>
		/// A missing file resets the shared account to a new default one. So does XML the
		/// serializer cannot read, which arrives as XmlException or a wrapping
		/// InvalidOperationException. Other errors, such as IO failures, propagate.
		/// </summary>
		static public void FromFile(string file) {
			FileInfo fi = new FileInfo(file);
			if(!fi.Exists) {
				// do not serialize a null preferences
				NewsIsFree.Account = new NewsIsFreeAccount();
				return;
			}
			TextReader tr = null;
			try {
				XmlSerializer s = new XmlSerializer(typeof(NewsIsFreeAccount));
				tr = new StreamReader(file);
				NewsIsFree.Account = (NewsIsFreeAccount)s.Deserialize(tr);
			} catch(Exception e) when (e is XmlException || e is InvalidOperationException) { // the serializer wraps errors in the XML
				NewsIsFree.Account = new NewsIsFreeAccount();
			} finally {
				if(tr != null) tr.Close();
			}
		}

		static public void ToFile(string file) { 
			FileInfo fi = new FileInfo(file);
			// An existing read-only file is left untouched: nothing is written and no error is
			// raised.
			if(fi.Exists && (fi.Attributes & FileAttributes.ReadOnly) != 0) { // attempt to overwrite
				return;
			}
			try {
				// Only XmlException is caught; IO errors and serializer failures propagate to the
				// caller.
				XmlSerializer serializer = new XmlSerializer(typeof(NewsIsFreeAccount));
				TextWriter w = new StreamWriter(file);
				serializer.Serialize(w, NewsIsFree.Account);
				w.Close();
			} catch(XmlException) {}
		}
		#endregion
	}
}
