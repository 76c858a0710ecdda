/*
 * Supplies a fixed channel directory: a language list and a tree of categories, each category
 * carrying a numeric Id, both built once in the constructor. Once the tree is built, each category
 * gets a FullName that joins its ancestors' names with " : ". Search sends the chosen language
 * code, category Id and keywords through NifProxy.SearchSources, which fills the chosen category's
 * Channels collection. GetMatchingChannels then hands that same collection back. Searching is
 * skipped while CriteriaChanged is false, so repeated calls with unchanged criteria reuse the
 * stored results.
 */
using System.Collections;
using Rss.Controller;
using Rss.Model;

namespace Rss.Controller
{
	/// <summary>
	/// Implementation of the Channel Directory using the NewsIsFree web service.
	/// </summary>
	public class NewsIsFreeDirectory : ChannelDirectory
	{
		/// <summary>
		/// Order matters here: SetCategoryFullNames walks _categories, so the tree has to be
		/// assigned before it runs.
		/// </summary>
		public NewsIsFreeDirectory()
		{
			_languages = CreateLanguages();
			_categories = CreateCategories();
			SetCategoryFullNames();
		}
		/// <summary>
		/// Builds the language choices as a display name plus a code; the code is what Search later
		/// sends as SearchLanguage.Code. Entries keep the order they are added in, with the
		/// catch-all entry first and its code empty.
		/// </summary>
		protected ArrayList CreateLanguages()
		{
			ArrayList languages = new ArrayList();
			languages.Add(new Language("Any Language", ""));
			languages.Add(new Language("English", "en"));
			languages.Add(new Language("French", "fr"));
			languages.Add(new Language("German", "de"));
			languages.Add(new Language("Italian", "it"));
			languages.Add(new Language("Portuguese", "pt"));
			languages.Add(new Language("Russian", "ru"));
			languages.Add(new Language("Spanish", "es"));
			return languages;
		}

		/// <summary>
		/// Builds the category tree by hand. Each Category takes a display name and the numeric Id
		/// that Search sends as SearchCategory.Id, and a child is attached by adding it to its
		/// parent's Categories collection. Ids follow no order and are not derived from position,
		/// so a new entry must carry the Id the service expects.
		/// </summary>
		protected ArrayList CreateCategories()
		{
			ArrayList categories = new ArrayList();

			// The first top-level entry; like every other node it is searched by its own Id, 0
			// here.
			Category c_All = new Category("All Categories", 0);

			Category c_TopNews = new Category("Top News", 1);
				c_TopNews.Categories.Add(new Category("Tabloids", 75));

			Category c_Offbeat = new Category("Offbeat", 57);

			Category c_VideoNews = new Category("Video News", 127);

			Category c_Regional = new Category("Regional", 10);
				// Children keep the order they are added in. South America is added directly,
				// before the AddRange call, so Regional lists Africa, then South America, then
				// Asia, Europe, Middle East, North America and Pacific.
				c_Regional.Categories.Add(new Category("Africa", 45));
				Category c_Asia = new Category("Asia", 43);
					c_Asia.Categories.Add(new Category("China", 85));
					c_Asia.Categories.Add(new Category("India", 112));
					c_Asia.Categories.Add(new Category("Japan", 86));
				Category c_Europe = new Category("Europe", 41);
					c_Europe.Categories.Add(new Category("Austria", 116));
					c_Europe.Categories.Add(new Category("Eastern Europe", 44));
					c_Europe.Categories.Add(new Category("France", 35));
					c_Europe.Categories.Add(new Category("Germany", 36));
					c_Europe.Categories.Add(new Category("Greece", 113));
					c_Europe.Categories.Add(new Category("Ireland", 88));
					c_Europe.Categories.Add(new Category("Italy", 84));
					c_Europe.Categories.Add(new Category("Netherlands", 100));
					c_Europe.Categories.Add(new Category("Scandinavia", 87));
					c_Europe.Categories.Add(new Category("Spain", 114));
					c_Europe.Categories.Add(new Category("Switzerland", 53));
					c_Europe.Categories.Add(new Category("Turkey", 115));
					c_Europe.Categories.Add(new Category("UK", 37));
				Category c_MiddleEast = new Category("Middle East", 78);
					c_MiddleEast.Categories.Add(new Category("Afghanistan", 89));
					c_MiddleEast.Categories.Add(new Category("Israel", 90));
					c_MiddleEast.Categories.Add(new Category("Pakistan", 91));
				Category c_NorthAmerica = new Category("North America", 66);
					c_NorthAmerica.Categories.Add(new Category("Canada", 67));
					c_NorthAmerica.Categories.Add(new Category("United States", 38));
				c_Regional.Categories.Add(new Category("South America", 42));
				Category c_Pacific = new Category("Pacific", 46);
					c_Pacific.Categories.Add(new Category("Australia", 110));
					c_Pacific.Categories.Add(new Category("New Zealand", 111));
				// The nodes built with their own variables are attached here in one call, which
				// places them after Africa and South America.
				c_Regional.Categories.AddRange(new Category[] { c_Asia, c_Europe, c_MiddleEast, c_NorthAmerica, c_Pacific });

			Category c_BusinessandEconomy = new Category("Business and Economy", 15);
				c_BusinessandEconomy.Categories.Add(new Category("Analysts", 72));
				c_BusinessandEconomy.Categories.Add(new Category("Companies", 26));
				c_BusinessandEconomy.Categories.Add(new Category("Finance", 14));
				c_BusinessandEconomy.Categories.Add(new Category("Jobs", 29));
				c_BusinessandEconomy.Categories.Add(new Category("Marketing", 61));
				c_BusinessandEconomy.Categories.Add(new Category("Stocks and Shares", 25));

			Category c_Sports = new Category("Sports", 31);
				c_Sports.Categories.Add(new Category("Motor", 71));
				c_Sports.Categories.Add(new Category("Rugby", 120));
				c_Sports.Categories.Add(new Category("Soccer", 64));

			Category c_Entertainment = new Category("Entertainment", 32);
				c_Entertainment.Categories.Add(new Category("Auto", 56));
				c_Entertainment.Categories.Add(new Category("Books", 60));
				c_Entertainment.Categories.Add(new Category("Celebrities", 52));
				c_Entertainment.Categories.Add(new Category("Erotic", 58));
				c_Entertainment.Categories.Add(new Category("Games", 3));
				c_Entertainment.Categories.Add(new Category("Humor", 4));
				c_Entertainment.Categories.Add(new Category("Lifestyle", 40));
				c_Entertainment.Categories.Add(new Category("Movies", 11));
				c_Entertainment.Categories.Add(new Category("Music", 7));
				c_Entertainment.Categories.Add(new Category("Travel", 20));

			Category c_PRReleases = new Category("PR Releases", 104);
				// Names repeat across branches with different Ids, for example Companies here
				// (121) and under Business and Economy (26). Only the FullName set later tells
				// them apart in text.
				c_PRReleases.Categories.Add(new Category("Companies", 121));
				Category c_Consumer = new Category("Consumer", 81);
					c_Consumer.Categories.Add(new Category("Telecom", 105));
					c_Consumer.Categories.Add(new Category("IT", 106));
				c_PRReleases.Categories.Add(c_Consumer);

			Category c_Industries = new Category("Industries", 122);
				c_Industries.Categories.Add(new Category("Institutions", 34));
				// A child may share its parent's name; the two differ only by Id, 122 for the
				// parent and 30 for this child.
				c_Industries.Categories.Add(new Category("Industries", 30));
				c_Industries.Categories.Add(new Category("Agriculture", 123));
				c_Industries.Categories.Add(new Category("Automotive", 92));
				c_Industries.Categories.Add(new Category("Aviation", 124));
				c_Industries.Categories.Add(new Category("Biotech", 93));
				c_Industries.Categories.Add(new Category("Chemicals", 118));
				c_Industries.Categories.Add(new Category("Energy", 95));
				c_Industries.Categories.Add(new Category("Entertainment", 96));
				c_Industries.Categories.Add(new Category("Financial Services", 94));
				c_Industries.Categories.Add(new Category("Food/Beverage", 125));
				c_Industries.Categories.Add(new Category("Health", 97));
				c_Industries.Categories.Add(new Category("High Tech", 98));
				c_Industries.Categories.Add(new Category("Hospitality", 126));
				c_Industries.Categories.Add(new Category("Law", 80));
				c_Industries.Categories.Add(new Category("Metals", 99));
				c_Industries.Categories.Add(new Category("Press and Media", 27));
				c_Industries.Categories.Add(new Category("Retail", 101));
				c_Industries.Categories.Add(new Category("Telecom", 54));

			Category c_Health = new Category("Health", 23);
				c_Health.Categories.Add(new Category("Diseases", 69));
				c_Health.Categories.Add(new Category("Wellness", 70));

			Category c_Science = new Category("Science", 9);
				c_Science.Categories.Add(new Category("Genetics", 76));
				c_Science.Categories.Add(new Category("Nature", 199));
				c_Science.Categories.Add(new Category("Space", 68));

			Category c_Society = new Category("Society", 55);
				c_Society.Categories.Add(new Category("Culture and Art", 12));
				c_Society.Categories.Add(new Category("Education", 63));
				c_Society.Categories.Add(new Category("Gay", 65));
				c_Society.Categories.Add(new Category("Politics", 16));

			Category c_Technology = new Category("Technology", 21);
				c_Technology.Categories.Add(new Category("Computer", 17));
				c_Technology.Categories.Add(new Category("Apple", 73));
				c_Technology.Categories.Add(new Category("PDA", 48));
				c_Technology.Categories.Add(new Category("Unix", 2));
				c_Technology.Categories.Add(new Category("Windows", 74));

			Category c_Graphics = new Category("Graphics", 83);

			Category c_Geek = new Category("Geek", 8);

			Category c_Internet = new Category("Internet", 33);
				c_Internet.Categories.Add(new Category("B2B", 13));
				c_Internet.Categories.Add(new Category("CyberCulture", 49));
				c_Internet.Categories.Add(new Category("Design and Content", 50));
				c_Internet.Categories.Add(new Category("Peer to Peer", 77));
				c_Internet.Categories.Add(new Category("Search Engines", 131));
				c_Internet.Categories.Add(new Category("XML", 109));

			Category c_PressandMagazines = new Category("Press and Magazines", 24);

			Category c_Software = new Category("Software", 19);
				c_Software.Categories.Add(new Category("Games", 130));
				Category c_ProgrammingLanguages = new Category("Programming Languages", 107);
					c_ProgrammingLanguages.Categories.Add(new Category("PHP", 108));
					c_ProgrammingLanguages.Categories.Add(new Category("Java", 128));
				c_Software.Categories.Add(c_ProgrammingLanguages);
				c_Software.Categories.Add(new Category("Security", 51));
				c_Software.Categories.Add(new Category("ShareWare", 129));

			Category c_Wireless = new Category("Wireless", 132);

			Category c_Forums = new Category("Forums", 103);

			Category c_Weblogs = new Category("Weblogs", 28);
				c_Weblogs.Categories.Add(new Category("Instant Outlines", 117));

			// Only these nodes are top level, and everything else is reached through their
			// Categories collections. The array order becomes the order of _categories.
			categories.AddRange(new Category[] {c_All, c_TopNews, c_Offbeat, c_VideoNews, c_Regional,
												   c_BusinessandEconomy, c_Sports, c_Entertainment,
												   c_PRReleases, c_Industries, c_Health, c_Science,
												   c_Society, c_Technology, c_Graphics, c_Geek, c_Internet,
												   c_PressandMagazines, c_Software, c_Wireless, c_Forums,
												   c_Weblogs});

			return categories;
		}

		/// <summary>
		/// Sets FullName by walking four levels. Top-level nodes get their own Name, and each
		/// deeper node gets its parent's FullName, then " : ", then its own Name. A node placed
		/// below the fourth level would be left without a FullName.
		/// </summary>
		private void SetCategoryFullNames()
		{
			// enter all the FullNames
			foreach (Category c in _categories)
			{
				c.FullName = c.Name;
				foreach (Category sub1 in c.Categories)
				{
					sub1.FullName = c.Name + " : " + sub1.Name;
					foreach (Category sub2 in sub1.Categories)
					{
						// Example: France under Europe under Regional builds on "Regional :
						// Europe" and becomes "Regional : Europe : France".
						sub2.FullName = sub1.FullName + " : " + sub2.Name;
						foreach (Category sub3 in sub2.Categories)
							sub3.FullName = sub2.FullName + " : " + sub3.Name;
					}
				}
			}
		}

		/// <summary>
		/// The minimum keyword length this directory reports to ChannelDirectory.
		/// </summary>
		public override int MinKeywordLength
		{
			get { return 3; }
		}

		/// <summary>
		/// Returns Success at once when the criteria have not changed since the last successful
		/// search, which leaves earlier results in place. Otherwise it empties the chosen
		/// category's Channels, lets SearchSources refill them and maps the proxy's result onto the
		/// directory's own SearchResult.
		/// </summary>
		public override SearchResult Search()
		{
			SearchResult retval;

			if (!CriteriaChanged)
				return SearchResult.Success;

			// Cleared first so that results from an earlier search in this category are replaced
			// rather than added to.
			SearchCategory.Channels.Clear();

			// The account comes from the shared NewsIsFree.Account, and the Channels collection is
			// passed in to receive the matches.
			NifProxy.SearchResult result = NifProxy.SearchSources(NewsIsFree.Account, SearchLanguage.Code,
				SearchCategory.Id, SearchKeywords, SearchCategory.Channels);

			switch (result)
			{
				case NifProxy.SearchResult.Success:
					// The flag is cleared only on success. After an invalid id, an invalid
					// password or any other result, the next Search call goes to the service
					// again.
					CriteriaChanged = false;
					retval = SearchResult.Success;
					break;
				case NifProxy.SearchResult.InvalidId:
					retval = SearchResult.InvalidId;
					break;
				case NifProxy.SearchResult.InvalidPassword:
					retval = SearchResult.InvalidPassword;
					break;
				default:
					retval = SearchResult.Unknown;
					break;
			}
			return retval;
		}

		/// <summary>
		/// Returns the current SearchCategory's own Channels collection, as filled by the last
		/// Search for that category; no search is run here.
		/// </summary>
		public override RssEntityCollection GetMatchingChannels()
		{
			return SearchCategory.Channels;
		}
	}
}
