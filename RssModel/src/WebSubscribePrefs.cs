/*
 * Holds four on/off flags for web subscriptions and emulation. The constructor calls
 * RestoreDefaults, so a new instance and a reset one start with the same values.
 */
namespace Rss.Model
{
	public class WebSubscribePrefs : Rss.Model.IUserPreference
	{
		protected bool	acceptWebSubscriptions;
		protected bool	emulateAmphetaDesk;
		protected bool	emulateRadioUserLand;
		protected bool	emulateHeadlineViewer;

		public WebSubscribePrefs()
		{
			RestoreDefaults();
		}

		virtual public bool AcceptWebSubscriptions
		{
			get { return acceptWebSubscriptions; }
			set { acceptWebSubscriptions = value; }
		}

		virtual public bool EmulateAmphetaDesk
		{
			get { return emulateAmphetaDesk; }
			set { emulateAmphetaDesk = value; }
		}

		virtual public bool EmulateRadioUserLand
		{
			get { return emulateRadioUserLand; }
			set { emulateRadioUserLand = value; }
		}

		virtual public bool EmulateHeadlineViewer
		{
			get { return emulateHeadlineViewer; }
			set { emulateHeadlineViewer = value; }
		}


		/// <summary>
		/// Defaults: web subscriptions are off, the first two emulation flags are on and the third
		/// is off.
		/// </summary>
		public void RestoreDefaults()
		{
			acceptWebSubscriptions = false;
			emulateAmphetaDesk = true;
			emulateRadioUserLand = true;
			emulateHeadlineViewer = false;
		}
	}
}
