/*
 * Holds channels grouped into categories and filters one chosen category by keyword. Callers set
 * SearchCategory, SearchLanguage and SearchKeywords. Each setter raises CriteriaChanged only when
 * the new value differs, and callers may clear that flag themselves. GetMatchingChannels and
 * MinKeywordLength read SearchCategory, so it has to be set before either is used. Search does no
 * lookup and reports Success; its members are virtual so subclasses can replace them.
 */
using Rss.Model;
using System;

namespace Rss.Controller
{

	/// <summary>
	/// A representation of a rss channel directory.
	/// Categories are a grouping of channels.
	/// Channels is a collection of rss channels.
	/// </summary>
	public class ChannelDirectory
	{

		// Members
		protected System.Collections.ArrayList _languages;
		protected System.Collections.ArrayList _categories;
		protected RssEntityCollection _queriedChannels;

		// search criteria
		protected Category _searchCategory;
		protected Language _searchLanguage;	
		protected string _searchKeywords;
		/// <summary>
		/// Starts true in the constructor, so the first search counts as new criteria; it is
		/// cleared only through CriteriaChanged.
		/// </summary>
		protected bool _criteriaChanged;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ChannelDirectory() 
		{
			_languages = new System.Collections.ArrayList();
			_categories = new System.Collections.ArrayList();

			// With the default criteria, a language with an empty code and empty keywords,
			// GetMatchingChannels returns every channel of the category.
			_searchLanguage = new Language("Any Language", "");
			_searchKeywords = "";
			_criteriaChanged = true;
		}
		public Category SearchCategory 
		{
			get { return _searchCategory; }
		    set
			{	
				// Category does not overload !=, so this compares references; assigning the same
				// object leaves CriteriaChanged untouched.
				if (value != _searchCategory)
				{
					_searchCategory = value;
					_criteriaChanged = true;
				}
			}
		}
		public Language SearchLanguage 
		{ 
			get { return _searchLanguage; }
			set
			{
				if (value != _searchLanguage)
				{
					_searchLanguage = value;
					_criteriaChanged = true;
				}
			}
		}
		public string SearchKeywords 
		{ 
			get { return _searchKeywords; }
			set
			{
				// String != compares text, so assigning equal keywords does not set the flag.
				if (value != _searchKeywords)
				{
					_searchKeywords = value;
					_criteriaChanged = true;
				}
			}
		}
		public bool CriteriaChanged 
		{ 
			get { return _criteriaChanged; } 
			set { _criteriaChanged = value; }
		}
		/// <summary>
		/// The minimum grows with the category size. Up to 500 channels it is 0; 501 to 1500 gives
		/// 2, 1501 to 3000 gives 3, and anything larger gives 4. For example, 2000 channels gives
		/// 3.
		/// </summary>
		public virtual int MinKeywordLength 
		{
			get 
			{
				if (SearchCategory.Channels.Count <= 500) 
				{
					return 0;
				}
				if (SearchCategory.Channels.Count <= 1500) 
				{
					return 2;
				}
				if (SearchCategory.Channels.Count <= 3000) 
				{
					return 3;
				}
				return 4;
			}
		}
		public virtual System.Collections.ArrayList Categories 
		{
			get { return _categories;  }
		}
		public virtual System.Collections.ArrayList Languages 
		{ 
			get { return _languages; }
		}
		public virtual void AddCategory(string title, RssEntityCollection channels, int id) 
		{
			Category c = new Category(title, id);
			foreach(RssChannel channel in channels) 
			{
				c.Channels.Add(channel);
			}
			Categories.Add(c);
		}
		public virtual SearchResult Search() 
		{
			return SearchResult.Success;
		}
		public virtual RssEntityCollection GetMatchingChannels() 
		{
			// Empty keywords return the category's own collection rather than a new one, so
			// changes to the result change the category.
			if (this.SearchKeywords == string.Empty)
			{
				return SearchCategory.Channels;
			}
			else
			{
				RssEntityCollection channels = new RssEntityCollection();
				foreach (RssChannel channel in SearchCategory.Channels)
				{
					// Case-insensitive substring test on title or description: "news" matches the
					// title "Daily News".
					if ((channel.Title.ToLower().IndexOf(SearchKeywords.ToLower()) != -1) || 
						(channel.Description.ToLower().IndexOf(SearchKeywords.ToLower()) != -1))
					{
						channels.Add(channel);
					}
				}
		
				return channels;
			}

		}
		public class Language
		{
			public string Name;
			public string Code;
			public Language(string name, string code)
			{
				Name = name;
				Code = code;
			}
			public override string ToString()
			{
				return Name;
			}
		}
		public class Category
		{
			public int Id;
			public string Name;
			public string FullName;
			public System.Collections.ArrayList Categories;
			public RssEntityCollection Channels;
			public Category(string name, int id)
			{
				Name = name;
				FullName = "";
				Id = id;
				Categories = new System.Collections.ArrayList();
				Channels = new RssEntityCollection();
			}
			public override string ToString()
			{
				// The constructor sets FullName to empty, so Name is shown until FullName is
				// filled in.
				if (FullName != string.Empty) 
				{
					return FullName;
				}
				return Name;
			}
		}
		public enum SearchResult
		{
			Success,
			InvalidId,
			InvalidPassword,
			InvalidKeywords,
			Unknown
		}
    }
}
