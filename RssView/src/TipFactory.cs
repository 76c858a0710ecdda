/*
 * Reads each tip element under the tips root of an XML file into a static table keyed by its id
 * attribute, trims its text, and hands tips back by id.
 */
using System.Collections;
using System.Xml;

namespace Rss.View
{
	/// <summary>
	/// Loads the tips from Tips.xml: &lt;tip id="..." title="..."&gt;text&lt;/tip&gt; elements.
	/// </summary>
	public class TipFactory
	{
		private static Hashtable tips = new Hashtable();

		private TipFactory() { }

		public static void LoadFromFile(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlElement e in doc.SelectNodes("/tips/tip"))
				tips[e.GetAttribute("id")] = new Tip(e.GetAttribute("id"), e.GetAttribute("title"), e.InnerText.Trim());
		}

		public static Tip GetTip(string id)
		{
			// An unknown id gives null, and a repeated id keeps the last element loaded.
			return (Tip)tips[id];
		}
	}
}
