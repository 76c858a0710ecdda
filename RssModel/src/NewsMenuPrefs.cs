/*
 * Holds the headline menu settings: visibility, length, age display, keyword and age filtering,
 * unread-only display and browser choice. Every property setter raises Changed. RestoreDefaults
 * assigns the fields directly and raises Changed once afterward.
 */
using System;

namespace Rss.Model {
	public class NewsMenuPrefs : IUserPreference {
		#region Protected Members
		protected int headlineMenuLength;
		protected bool showHeadlineAge;
		protected bool filterHeadlines;
		protected RssEntity.AgeGroup filterAgeGroup;
		protected string filterKeywords;
		protected bool showUnreadOnly;
		protected bool showNewsMenu;
		protected bool useDefaultInternetBrowser;
		#endregion
		#region Events
		public event EventHandler Changed;
		#endregion

		#region Constructors
		/// <summary>
		/// Subscribers cannot attach before construction finishes, so the Changed raised by
		/// RestoreDefaults here reaches no one.
		/// </summary>
		public NewsMenuPrefs() {
			RestoreDefaults();
		}
		#endregion

		#region Event methods
		/// <summary>
		/// Raises Changed only when at least one handler is attached.
		/// </summary>
		protected virtual void OnChanged(EventArgs e) {
			if(Changed != null) {
				Changed(this, e);
			}
		}
		#endregion
		#region Properties
		public virtual bool ShowNewsMenu {
			get { return showNewsMenu; }
			set { showNewsMenu = value; OnChanged(EventArgs.Empty); }
		}
		public int HeadlineMenuLength { 
			get { return headlineMenuLength; } 
			set { headlineMenuLength = value; OnChanged(EventArgs.Empty); }
		}
		public bool ShowHeadlineAge { 
			get { return showHeadlineAge; } 
			set { showHeadlineAge = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool FilterHeadlines {
			get { return filterHeadlines; }
			set { filterHeadlines = value; OnChanged(EventArgs.Empty); }
		}
		public virtual RssEntity.AgeGroup FilterAgeGroup { 
			get { return filterAgeGroup; }
			set { filterAgeGroup = value; OnChanged(EventArgs.Empty); }
		}
		public virtual string FilterKeywords {
			get { return filterKeywords; }
			set { filterKeywords = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool ShowUnreadOnly { 
			get { return showUnreadOnly; }
			set { showUnreadOnly = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool UseDefaultInternetBrowser { 
			get { return useDefaultInternetBrowser; }
			set { useDefaultInternetBrowser = value; OnChanged(EventArgs.Empty); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Writing fields instead of properties gives one notification for the whole reset rather
		/// than one per setting. The defaults filter the menu to the Last4Hours age group and
		/// unread items, with no keywords.
		/// </summary>
		public void RestoreDefaults() {													
			showNewsMenu			= false;
			headlineMenuLength		= 60;
			showHeadlineAge			= true;
			filterHeadlines			= true;
			filterAgeGroup			= RssEntity.AgeGroup.Last4Hours;
			filterKeywords			= "";
			showUnreadOnly			= true;
			useDefaultInternetBrowser = true;
			OnChanged(EventArgs.Empty);
		}
		#endregion
	}
}
