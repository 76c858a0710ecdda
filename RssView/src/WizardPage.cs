using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Rss.View
{
	/// <summary>
	/// A panel for arranging controls on one page of a WizardDialog.
	/// </summary>
	public class WizardPage : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Stays null until the wizard calls SetState, so derived pages should only read it from
		/// the wizard callbacks.
		/// </summary>
		protected WizardDialog.WizardState _state;
		private System.ComponentModel.Container components = null;

		//
		// The fields below are exposed as properties
		// to allow you to set these attributes on a user control.
		//
		private bool _allowNext;
		private bool _allowBack;
		private string _nextButtonLabel;

		/// <summary>Constructs a WizardPage</summary>
		public WizardPage()
		{
			InitializeComponent();
			// These defaults match the DefaultValue(true) attributes on AllowNext and AllowBack,
			// so the designer leaves them out of generated code unless changed.
			_allowNext = true;
			_allowBack = true;
			_nextButtonLabel = "";
		}

		/// <summary>Cleans up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Base disposal runs last, after this page's own components are released.
			base.Dispose(disposing);
		}

		/// <summary>Required method for designer support.</summary>
		private void InitializeComponent()
		{
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(320, 208);
		}

		#region Wizard Events

		/// <summary>Called after the page is created. Do not call directly.</summary>
		protected internal virtual void SetState(WizardDialog.WizardState state)
		{
			_state = state;
		}

		/// <summary>Adjusts the content of the page before it is shown. Do not call directly.</summary>
		protected internal virtual void UpdatePage()
		{
		}

		/// <summary>Called after the Next button is pressed, to see if the page content is valid. Do not call directly.</summary>
		protected internal virtual bool ValidatePage()
		{
			// Pages that do not override this always let the wizard move past them.
			return true;
		}

		/// <summary>Called when the page is exited normally and the page content needs to be saved. Do not call directly.</summary>
		protected internal virtual bool SavePage()
		{
			// The default save never blocks leaving the page.
			return true;
		}

		#endregion
		#region Wizard Properties

		/// <summary>
		/// Enables the Next button.
		/// </summary>
		[Browsable(true), DefaultValue(true)]
			public bool AllowNext
		{
			set { _allowNext = value; }
			get { return _allowNext; }
		}

		/// <summary>
		/// Enables the Back button.
		/// </summary>
		[Browsable(true), DefaultValue(true)]
			public bool AllowBack
		{
			set { _allowBack = value; }
			get { return _allowBack; }
		}

		/// <summary>
		/// Indicates the contents of the Next button.
		/// </summary>
		[Browsable(true)]
			public string NextButtonLabel
		{
			set { _nextButtonLabel = value; }
			get { return _nextButtonLabel; }
		}

		#endregion
	}
}
