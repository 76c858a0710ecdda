/*
 * Extends the page display preferences with feed filtering, automatic refresh, browser, view and
 * layout settings. Setters for the filter, refresh, browser and view settings raise the inherited
 * Changed event. The split, address bar, space key, language, search and relative-age settings
 * change silently. RestoreDefaults resets everything and finishes with one Changed, and
 * RefreshIntervalAsMilliseconds turns the chosen interval into a timer period.
 */
using System;

namespace Rss.Model {
	public class GeneralPrefs : PagePrefs, IUserPreference {
		#region Enums
		public enum ViewStates { ShowAll = 0, HideRead }
		/// <summary>
		/// The explicit values 0 through 6 match the positions in NewsRefreshIntervalNames, so
		/// casting an interval to int indexes its label.
		/// </summary>
		public enum NewsRefreshInterval { FiveMinutes = 0, 
											TenMinutes = 1, 
											FifteenMinutes = 2, 
											ThirtyMinutes = 3, 
											OneHour = 4, 
											TwoHours = 5,
											FourHours = 6 }
		#endregion
		#region Protected Members
		protected RssEntity.AgeGroup		filterAgeGroup;
		protected bool						refreshAutomatically;
		protected NewsRefreshInterval		refreshInterval;
		protected bool						reuseWebBrowser;
		protected bool						useInternalWebBrowser;
		protected ViewStates				viewState;
		protected SearchCriteria			searchCriteria;
		protected float						split1Proportion;
		protected float						split2Proportion;
		/// <summary>
		/// RestoreDefaults never assigns this field, so it keeps whatever it held, which is 0 on a
		/// new instance.
		/// </summary>
		protected int						addressBarSplitPosition;
		protected bool						spaceKeySelectsNextUnread;
		protected string					defaultLanguage;
		protected bool						showRelativeAge;
		#endregion

		#region Constructors
		/// <summary>
		/// PagePrefs's constructor already dispatches to this class's RestoreDefaults override
		/// before this body runs, so defaults are applied twice on construction.
		/// </summary>
		public GeneralPrefs() {
			RestoreDefaults();
		}
		#endregion

		#region Properties
		public virtual RssEntity.AgeGroup FilterAgeGroup { 
			get { return filterAgeGroup; }
			set { filterAgeGroup = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool RefreshAutomatically { 
			get { return refreshAutomatically; }
			set { refreshAutomatically = value; OnChanged(EventArgs.Empty); }
		}
		public virtual NewsRefreshInterval RefreshInterval { 
			get { return refreshInterval; }
			set { refreshInterval = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool ReuseWebBrowser { 
			get { return reuseWebBrowser; }
			set { reuseWebBrowser = value; OnChanged(EventArgs.Empty); }
		}
		public virtual bool UseInternalWebBrowser { 
			get { return useInternalWebBrowser; }
			set { useInternalWebBrowser = value; OnChanged(EventArgs.Empty); }
		}
		public virtual ViewStates ViewState { 
			get { return viewState; }
			set { viewState = value; OnChanged(EventArgs.Empty); }
		}
		/// <summary>
		/// Left out of the XML, so a loaded instance keeps the fresh SearchCriteria that
		/// RestoreDefaults created in the constructor.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public virtual SearchCriteria SearchCriteria {
			get { return searchCriteria; } 
			set { searchCriteria = value; }
		}
		public virtual float Split1Proportion {
			get { return split1Proportion; }
			set { split1Proportion = value; }
		}
		public virtual float Split2Proportion {
			get { return split2Proportion; }
			set { split2Proportion = value; }
		}
		public virtual int AddressBarSplitPosition {
			get { return addressBarSplitPosition; }
			set { addressBarSplitPosition = value; }
		}
		public virtual bool SpaceKeySelectsNextUnread {
			get { return spaceKeySelectsNextUnread; }
			set { spaceKeySelectsNextUnread = value; }
		}
		public string DefaultLanguage {
			get { return defaultLanguage;}
			set { defaultLanguage = value;}
		}
		/// <summary>
		/// True when any of three filters is active: enabled search criteria, an age group other
		/// than All, or the HideRead view. It reads searchCriteria directly and relies on that
		/// field being set, as RestoreDefaults does.
		/// </summary>
		public bool Filtered {
			get { return searchCriteria.Enabled || filterAgeGroup!=RssEntity.AgeGroup.All || viewState!=ViewStates.ShowAll; }
		}
		public virtual bool ShowRelativeAge {
			get { return showRelativeAge; }
			set { showRelativeAge = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The base call sets a white background through the BackColor property, which raises
		/// Changed. The next line replaces it by writing the field, which raises nothing. The final
		/// OnChanged is therefore what reports the new color and the other reset fields.
		/// </summary>
		public override void RestoreDefaults() {
			base.RestoreDefaults();
			backColor                   = System.Drawing.Color.FromArgb(241, 235, 190);
			filterAgeGroup			= RssEntity.AgeGroup.All;
			refreshAutomatically	= true;
			refreshInterval			= NewsRefreshInterval.ThirtyMinutes;
			reuseWebBrowser			= true;
			useInternalWebBrowser	= true;
			viewState				= ViewStates.ShowAll;
			searchCriteria			= new SearchCriteria();
			split1Proportion		= 0.3F;
			split2Proportion		= 0.45F;
			spaceKeySelectsNextUnread = true;
			defaultLanguage		    = "en";
			showRelativeAge			= true;
			OnChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Each interval maps to its minutes times 60,000, so ThirtyMinutes gives 30 × 60,000 =
		/// 1,800,000. A value outside the listed cases leaves the result at 0.
		/// </summary>
		public int RefreshIntervalAsMilliseconds() {
			int refreshMilliseconds = 0;
			switch(refreshInterval) {
				case NewsRefreshInterval.FiveMinutes: {
					refreshMilliseconds = 300000;
					break;
				} 
				case NewsRefreshInterval.TenMinutes: {
					refreshMilliseconds = 600000;
					break;
				} 
				case NewsRefreshInterval.FifteenMinutes: {
					refreshMilliseconds = 900000;
					break;
				} 
				case NewsRefreshInterval.ThirtyMinutes: {
					refreshMilliseconds = 1800000;
					break;
				}
				case NewsRefreshInterval.OneHour: {
					refreshMilliseconds = 3600000;
					break;
				} 
				case NewsRefreshInterval.TwoHours: {
					refreshMilliseconds = 7200000;
					break;
				}
				case NewsRefreshInterval.FourHours: {
					refreshMilliseconds = 14400000;
					break;
				}
			}
			return refreshMilliseconds;
		}
		/// <summary>
		/// Indexed by the integer enum value: (int)NewsRefreshInterval.OneHour is 4, which selects
		/// "hour".
		/// </summary>
		public static string[] NewsRefreshIntervalNames = new string[] {"5 minutes", "10 minutes", "15 minutes",
																		 "30 minutes", "hour", "two hours", "four hours"};
		#endregion
	}
}
