/*
 * Shows a four-step add-channel dialog: a tab control whose pages host the choose-source,
 * search-criteria, select-channels and select-folder panels. The constructors put an AcwState into
 * the inherited _wizardState, and the overload fills it with the destination service,
 * subscriptions and preferences. AcwState holds what a run of the wizard carries between pages:
 * the channel directory, three filter strings, the selected channels and those injected objects.
 * UpdatedService reads the destination back out of the same state object.
 */
using System.Drawing;
using System.Windows.Forms;
using Rss.Controller;
using Rss.Model;

namespace Rss.View
{
	public class AddChannelWizard : WizardDialog
	{
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private AcwChooseSourcePage	acwChooseSourcePage1; 
		private AcwSearchCriteriaPage acwSearchCriteriaPage;
		private AcwSelectChannelsPage acwSelectChannelsPage1;
		private AcwSelectFolderPage acwSelectFolderPage1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public AddChannelWizard()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// This turns off the inherited AllowTabSelect flag. A fresh AcwState then replaces the
			// base dialog's state, and every later cast to AcwState in this class depends on that
			// assignment; any other state type would throw InvalidCastException.
			AllowTabSelect = false;
			_wizardState = new AcwState();
		}

		/// <summary>
		/// This chains to the parameterless constructor first, so _wizardState already holds an
		/// AcwState before it is cast and filled. The service passed in becomes the destination
		/// folder.
		/// </summary>
		public AddChannelWizard(Subscriptions subs, Preferences prefs, RssService service) : this()
		{
			AcwState state = (AcwState)this._wizardState;
			state.DestinationFolder = service;
			state.Subscriptions = subs;
			state.Preferences = prefs;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.acwChooseSourcePage1 = new Rss.View.AcwChooseSourcePage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.acwSearchCriteriaPage = new Rss.View.AcwSearchCriteriaPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.acwSelectChannelsPage1 = new Rss.View.AcwSelectChannelsPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.acwSelectFolderPage1 = new Rss.View.AcwSelectFolderPage();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Controls.Add(this.tabPage2);
			this.tabControl.Controls.Add(this.tabPage3);
			this.tabControl.Controls.Add(this.tabPage4);
			this.tabControl.Name = "tabControl";
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.acwChooseSourcePage1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(464, 235);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "1. Select Source";
			// 
			// acwChooseSourcePage1
			// 
			this.acwChooseSourcePage1.AllowBack = false;
			this.acwChooseSourcePage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.acwChooseSourcePage1.Location = new System.Drawing.Point(0, 0);
			this.acwChooseSourcePage1.Name = "acwChooseSourcePage1";
			this.acwChooseSourcePage1.Size = new System.Drawing.Size(464, 235);
			this.acwChooseSourcePage1.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.acwSearchCriteriaPage);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(464, 235);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "2. Refine Your Search";
			// 
			// acwSearchCriteriaPage
			// 
			this.acwSearchCriteriaPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.acwSearchCriteriaPage.Location = new System.Drawing.Point(0, 0);
			this.acwSearchCriteriaPage.Name = "acwSearchCriteriaPage";
			this.acwSearchCriteriaPage.Size = new System.Drawing.Size(464, 235);
			this.acwSearchCriteriaPage.TabIndex = 0;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.acwSelectChannelsPage1);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(464, 235);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "3. Select Channels";
			// 
			// acwSelectChannelsPage1
			// 
			this.acwSelectChannelsPage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.acwSelectChannelsPage1.Location = new System.Drawing.Point(0, 0);
			this.acwSelectChannelsPage1.Name = "acwSelectChannelsPage1";
			this.acwSelectChannelsPage1.Size = new System.Drawing.Size(464, 235);
			this.acwSelectChannelsPage1.TabIndex = 0;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.acwSelectFolderPage1);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(464, 235);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "4. Select a NewsDesk Category";
			// 
			// acwSelectFolderPage1
			// 
			this.acwSelectFolderPage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.acwSelectFolderPage1.Location = new System.Drawing.Point(0, 0);
			this.acwSelectFolderPage1.Name = "acwSelectFolderPage1";
			this.acwSelectFolderPage1.Size = new System.Drawing.Size(464, 235);
			this.acwSelectFolderPage1.TabIndex = 0;
			// 
			// AddChannelWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 320);
			this.DockPadding.Left = 4;
			this.DockPadding.Right = 4;
			this.DockPadding.Top = 4;
			this.Name = "AddChannelWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.ShowInTaskbar = false;
		}
		#endregion

		/// <summary>
		/// Returns null until the state's IsFinished is true. Only after that does a caller get the
		/// destination service back.
		/// </summary>
		public RssService UpdatedService 
		{
			get
			{
				AcwState state = (AcwState)this._wizardState;
				if(state.IsFinished)
				{
					return state.DestinationFolder;
				} 
				return null;
			}
		}

		/// <summary>
		/// A plain property bag with no validation: each property reads or writes its backing
		/// field, and every field stays null until something sets it.
		/// </summary>
		public class AcwState : WizardState
		{
			Rss.Controller.ChannelDirectory _directory;
			RssEntityCollection				_selectedChannels;
			string							_languageFilter;
			string							_categoryFilter;
			string							_keywordFilter;
			RssService						_destinationFolder;
			Preferences						_preferences; 
			Subscriptions					_subscriptions;
			
			public Rss.Controller.ChannelDirectory Directory
			{
				get { return this._directory; }
				set { this._directory = value; }
			}

			public RssEntityCollection SelectedChannels
			{
				get { return this._selectedChannels; }
				set { this._selectedChannels = value; }
			}

			public string LanguageFilter
			{
				get { return this._languageFilter; }
				set { this._languageFilter = value; }
			}

			public string CategoryFilter
			{
				get { return this._categoryFilter; }
				set { this._categoryFilter = value; }
			}

			public string KeywordFilter
			{
				get { return this._keywordFilter; }
				set { this._keywordFilter = value; }
			}

			public RssService DestinationFolder
			{
				get { return this._destinationFolder; }
				set { this._destinationFolder = value; }
			}

			public Preferences Preferences
			{
				get { return this._preferences; }
				set { this._preferences = value; }
			}

			public Subscriptions Subscriptions
			{
				get { return this._subscriptions; }
				set { this._subscriptions = value; }
			}
		}
	}
}
