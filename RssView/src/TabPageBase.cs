using System.ComponentModel;
using System.Windows.Forms;
using Obvenia.Windows.Forms;
using Rss.Model;

namespace Rss.View
{
	/// <summary>
	/// Summary description for TabPageBase.
	/// </summary>
	public class TabPageBase : System.Windows.Forms.UserControl
	{
		Preferences prefs;
		Subscriptions subs;
		StatusBar statusBar;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TabPageBase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Settings tabs use this state; subclasses may override to react when it is assigned.
		/// </summary>
		public virtual Preferences Prefs
		{
			get { return this.prefs; }
			set { this.prefs = value; }
		}

		public virtual Subscriptions Subs
		{
			get { return this.subs; }
			set { this.subs = value; }
		}

		/// <summary>
		/// Must be called before ShowStatus, because ShowStatus writes to the stored bar's
		/// MessagePanel without checking for null.
		/// </summary>
		public virtual void ConfigureStatusBar(StatusBar statusBar)
		{
			this.statusBar = statusBar;
		}

		protected virtual void ShowStatus(string text)
		{
			this.statusBar.MessagePanel.Text = text;
		}

		/// <summary>
		/// Hook for subclasses to load their controls. The base does nothing.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Hook for subclasses to respond to commands. The base ignores them.
		/// </summary>
		public virtual void OnCommand(Command cmd)
		{
		}
	}
}
