/*
 * Shared model types: a color format choice, the subscription event delegates and the preference
 * reset contract.
 */
namespace Rss.Model
{
	public enum ColorFormat
	{
		NamedColor,
		ArgbColor
	}

	public delegate void SubscribeEventHandler(object sender, SubscriptionEventArgs e);
    public delegate void UnsubscribeEventHandler(object sender, SubscriptionEventArgs e);

	public interface IUserPreference
	{
		void RestoreDefaults();
	}
}
