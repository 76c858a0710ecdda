/*
 * Contract for an options page that updates, validates and saves Preferences.
 */
namespace Rss.View
{
	public interface IOptionsPage
	{
        void UpdatePage();
		void ValidatePage();
        bool SavePage();

        Rss.Model.Preferences Preferences { get; set; }
	}
}
