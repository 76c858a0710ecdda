/*
 * Root preferences object. It owns the connection, general, email, news menu and web subscription
 * sections plus three startup and status flags. It loads and saves the whole tree as one XML file.
 * FromFile returns defaults when the file is missing or holds unreadable XML. ToFile silently
 * skips a read-only file.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Rss.Model {
	public class Preferences : IUserPreference {
		#region Protected members
		protected ConnectionPrefs		connectionPrefs;
		protected GeneralPrefs			generalPrefs;
		protected EmailPrefs			emailPrefs;
		protected NewsMenuPrefs			newsMenuPrefs;
		protected WebSubscribePrefs		webSubPrefs;
		protected bool					isStatusVisible;
		protected bool					showWelcomeAtStartup;
		protected bool					showNewsMenuIntroBalloon;
		#endregion

		#region Constructors
		/// <summary>
		/// The sections must exist before RestoreDefaults, which calls into each of them. Each
		/// section's own constructor has already applied its defaults once.
		/// </summary>
		public Preferences() {
			connectionPrefs		= new ConnectionPrefs();
			generalPrefs		= new GeneralPrefs();
			emailPrefs			= new EmailPrefs();
			newsMenuPrefs		= new NewsMenuPrefs();
			webSubPrefs			= new WebSubscribePrefs();
			RestoreDefaults();
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// XmlSerializer builds the object through the parameterless constructor and then sets only
		/// the elements present. Settings missing from the file therefore keep their defaults.
		/// </summary>
		static public Preferences FromFile(string file) {
			Preferences p = null;
			FileInfo fi = new FileInfo(file);
			if(!fi.Exists) {
				// do not serialize a null preferences, or else the XmlSerializer will complain
				return new Preferences();
			}
			// A read-only file is still loaded. The message only warns that ToFile will refuse to
			// save over it.
			if((fi.Attributes & FileAttributes.ReadOnly) != 0) {
				MessageBox.Show("Your preferences file is marked Read-only. You may edit and change\n"
					+ "preferences, however your changes will not be saved.\n\n"
					+ "To correct this problem, remove the Read-only attribute from your\n"
					+ "preferences file:\n\n" + fi.FullName, Application.ProductName, MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
			TextReader textReader = null;
			try {			
				XmlSerializer serializer = new XmlSerializer(typeof(Preferences));
				textReader = new StreamReader(file);
				p = (Preferences)serializer.Deserialize(textReader);
			} catch(System.Exception e) when (e is XmlException || e is System.InvalidOperationException) { // the serializer wraps errors in the XML
				p = new Preferences();
			}
			finally {
				if(textReader != null) textReader.Close();
			}
			return p;
		}
		static public void ToFile(string file, Preferences prefs) { 
			FileInfo fi = new FileInfo(file);
			// Matches the read-only warning in FromFile: nothing is written and no error is
			// raised.
			if(fi.Exists && (fi.Attributes & FileAttributes.ReadOnly) != 0) { // attempt to overwrite
				return;
			}
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(Preferences));
				// Only XmlException is caught; IO errors and serializer failures propagate.
				TextWriter textWriter = new StreamWriter(file);
				serializer.Serialize(textWriter, prefs);
				textWriter.Close();
			} catch(XmlException) {}
		}
		#endregion

		#region Properties
		public virtual ConnectionPrefs Connection { 
			get { return connectionPrefs; }
			set { connectionPrefs = value; }
		}
		public virtual GeneralPrefs General { 
			get { return generalPrefs; }
			set { generalPrefs = value; }
		}
		public virtual EmailPrefs Email { 
			get { return emailPrefs; }
			set { emailPrefs = value; }
		}
		public virtual NewsMenuPrefs NewsMenu { 
			get { return newsMenuPrefs; }
			set { newsMenuPrefs = value; }
		}
		public virtual WebSubscribePrefs WebSubscribe { 
			get { return webSubPrefs; }
			set { webSubPrefs = value; }
		}
		public virtual bool IsStatusVisible {
			get { return isStatusVisible; }
			set { isStatusVisible = value; }
		}
		public virtual bool ShowWelcomeAtStartup { 
			get { return showWelcomeAtStartup; }
			set { showWelcomeAtStartup = value; }
		}
		public virtual bool ShowNewsMenuIntroBalloon { 
			get { return showNewsMenuIntroBalloon; }
			set { showNewsMenuIntroBalloon = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Resets each section in place rather than replacing it. Handlers attached to the General
		/// and NewsMenu sections stay attached and receive those sections' Changed events.
		/// </summary>
		public virtual void RestoreDefaults() {													
			connectionPrefs.RestoreDefaults();
			generalPrefs.RestoreDefaults();
			emailPrefs.RestoreDefaults();
			newsMenuPrefs.RestoreDefaults();
			webSubPrefs.RestoreDefaults();
			isStatusVisible			= true;
			showWelcomeAtStartup	= true;
			showNewsMenuIntroBalloon= true;
		}
		#endregion
	}
}
