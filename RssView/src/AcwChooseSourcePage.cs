/*
 * Offers three sources for the new channels (NewsIsFree, a local OCS or OPML file, or an Internet
 * address) and writes the choice into the wizard's shared AcwState when the page is saved.
 * Choosing a file, either with Browse or by typing a path and pressing Next, starts an
 * ImportWorker. The worker's events update a progress label and, on completion, keep the imported
 * categories, which SavePage turns into a ChannelDirectory. Next stays disabled from the start of
 * an import until CleanupAfterImport runs. UpdatePage runs on load and on every radio change,
 * keeping the enabled controls in step with the account state and the selected option.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using Rss.Controller;

namespace Rss.View
{
	/// <summary>
	/// Add Channel Wizard page that lets the user choose where the new channels come from.
	/// </summary>
	public class AcwChooseSourcePage : WizardPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton sourceNewsIsFree;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.RadioButton sourceFile;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.TextBox fileText;
		private System.Windows.Forms.TextBox urlText;
		private System.Windows.Forms.RadioButton sourceUrl;
		private System.Windows.Forms.ErrorProvider errorProvider;
		/// <summary>
		/// The most recent worker. Each import handler compares its sender with this field, so
		/// events from a worker replaced by a later ImportDirectory call, or raised after cleanup
		/// sets it to null, are ignored.
		/// </summary>
		private ImportWorker importWorker;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.Label requiresAccountLabel;
		/// <summary>
		/// Set only when the current worker completes, and cleared when it fails. When it is null,
		/// SavePage builds an empty directory.
		/// </summary>
		private ArrayList importedCategories;
		/// <summary>
		/// Holds the path of the last import started, not the last one finished. ValidatePage
		/// compares the trimmed text with it to decide whether another import is needed.
		/// </summary>
		private string importedPath;
		private System.ComponentModel.IContainer components = null;

		/// <summary>Create the Add Channel Wizard wizard page that offers the user a choice of feed sources</summary>
		public AcwChooseSourcePage()
		{
			InitializeComponent();
		}

		/// <summary>Cleans up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				components?.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>Required method for designer support.</summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AcwChooseSourcePage));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sourceNewsIsFree = new System.Windows.Forms.RadioButton();
			this.sourceFile = new System.Windows.Forms.RadioButton();
			this.sourceUrl = new System.Windows.Forms.RadioButton();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.fileText = new System.Windows.Forms.TextBox();
			this.urlText = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.progressLabel = new System.Windows.Forms.Label();
			this.requiresAccountLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(10, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(178, 26);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select the Source";
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(210, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Where will the new channels come from?";
			//
			// sourceNewsIsFree
			//
			this.sourceNewsIsFree.CausesValidation = false;
			this.sourceNewsIsFree.Checked = true;
			this.helpProvider.SetHelpString(this.sourceNewsIsFree, "NewsIsFree offers more than 4,200 news and information channels in 25 languages.");
			this.sourceNewsIsFree.Image = ((System.Drawing.Image)(resources.GetObject("sourceNewsIsFree.Image")));
			this.sourceNewsIsFree.Location = new System.Drawing.Point(40, 72);
			this.sourceNewsIsFree.Name = "sourceNewsIsFree";
			this.helpProvider.SetShowHelp(this.sourceNewsIsFree, true);
			this.sourceNewsIsFree.Size = new System.Drawing.Size(104, 32);
			this.sourceNewsIsFree.TabIndex = 2;
			this.sourceNewsIsFree.TabStop = true;
			this.sourceNewsIsFree.CheckedChanged += new System.EventHandler(this.OnRadioChanged);
			//
			// sourceFile
			//
			this.sourceFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider.SetHelpString(this.sourceFile, "Select this to import from an OCS or OPML file. OCS and OPML are popular formats for exchanging channels between NewsDesk and other programs that understand RSS");
			this.sourceFile.Location = new System.Drawing.Point(40, 120);
			this.sourceFile.Name = "sourceFile";
			this.helpProvider.SetShowHelp(this.sourceFile, true);
			this.sourceFile.Size = new System.Drawing.Size(224, 24);
			this.sourceFile.TabIndex = 3;
			this.sourceFile.Text = "An OCS or OPML file on your computer:";
			this.sourceFile.CheckedChanged += new System.EventHandler(this.OnRadioChanged);
			//
			// sourceUrl
			//
			this.sourceUrl.CausesValidation = false;
			this.sourceUrl.Enabled = false;
			this.sourceUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider.SetHelpString(this.sourceUrl, "Select this when you know the address (URL) of a website that publishes RSS channels");
			this.sourceUrl.Location = new System.Drawing.Point(40, 168);
			this.sourceUrl.Name = "sourceUrl";
			this.helpProvider.SetShowHelp(this.sourceUrl, true);
			this.sourceUrl.Size = new System.Drawing.Size(128, 24);
			this.sourceUrl.TabIndex = 5;
			this.sourceUrl.Text = "An Internet address:";
			this.sourceUrl.CheckedChanged += new System.EventHandler(this.OnRadioChanged);
			//
			// fileText
			//
			this.fileText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.fileText.CausesValidation = false;
			this.fileText.Location = new System.Drawing.Point(56, 144);
			this.fileText.Name = "fileText";
			this.fileText.Size = new System.Drawing.Size(224, 20);
			this.fileText.TabIndex = 6;
			this.fileText.Text = "";
			this.fileText.Validating += new System.ComponentModel.CancelEventHandler(this.OnFileValidating);
			this.fileText.Validated += new System.EventHandler(this.OnFileValidated);
			//
			// urlText
			//
			this.urlText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.urlText.CausesValidation = false;
			this.urlText.Location = new System.Drawing.Point(56, 192);
			this.urlText.Name = "urlText";
			this.urlText.Size = new System.Drawing.Size(280, 20);
			this.urlText.TabIndex = 7;
			this.urlText.Text = "";
			this.urlText.Validating += new System.ComponentModel.CancelEventHandler(this.OnUrlValidating);
			this.urlText.Validated += new System.EventHandler(this.OnUrlValidated);
			//
			// browseButton
			//
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseButton.CausesValidation = false;
			this.browseButton.Location = new System.Drawing.Point(296, 144);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(64, 23);
			this.browseButton.TabIndex = 8;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.OnBrowseClicked);
			//
			// errorProvider
			//
			this.errorProvider.ContainerControl = this;
			//
			// progressLabel
			//
			this.progressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.progressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.progressLabel.Location = new System.Drawing.Point(10, 232);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(366, 16);
			this.progressLabel.TabIndex = 10;
			this.progressLabel.Text = "Progress: ...";
			this.progressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// requiresAccountLabel
			//
			this.requiresAccountLabel.AutoSize = true;
			this.requiresAccountLabel.Location = new System.Drawing.Point(160, 80);
			this.requiresAccountLabel.Name = "requiresAccountLabel";
			this.requiresAccountLabel.Size = new System.Drawing.Size(173, 16);
			this.requiresAccountLabel.TabIndex = 11;
			this.requiresAccountLabel.Text = "(Requires a NewsIsFree account)";
			this.requiresAccountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.requiresAccountLabel.Visible = false;
			//
			// AcwChooseSourcePage
			//
			this.AllowBack = false;
			this.Controls.Add(this.requiresAccountLabel);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.urlText);
			this.Controls.Add(this.fileText);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.sourceUrl);
			this.Controls.Add(this.sourceFile);
			this.Controls.Add(this.sourceNewsIsFree);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "AcwChooseSourcePage";
			this.Size = new System.Drawing.Size(392, 256);
			this.ResumeLayout(false);
		}


		#region Wizard Events

		/// <summary>Called after the page is created. Do not call directly.</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			UpdatePage();
		}

		// Browse button clicked. Get a filename from the user.
		private void OnBrowseClicked(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.Title = "Select a Channel Directory" ;
			dlg.Filter = "OCS Channel Directory (*.ocs, *.rdf, *.xml)|*.ocs;*.rdf;*.xml|" +
				"OPML Channel Directory (*.opml)|*.opml|" +
				"All Files|*.*" ;

			// FilterIndex is one-based, so the OCS filter is preselected.
			dlg.FilterIndex = 1 ;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				fileText.Text = dlg.FileName;
				errorProvider.SetError (fileText, "");

				// go read it
				ImportDirectory (fileText.Text);
			}
		}

		/// <summary>Adjusts the content of the page before it is shown. Do not call directly.</summary>
		protected internal override void UpdatePage()
		{
			// Without an active account the file option is forced on. Setting Checked raises
			// CheckedChanged, which re-enters UpdatePage through OnRadioChanged; the nested call
			// finds the option already checked, so it goes no deeper.
			if (Model.NewsIsFree.Account.Active)
			{
				sourceNewsIsFree.Enabled = true;
				requiresAccountLabel.Visible = false;
			}
			else
			{
				sourceNewsIsFree.Enabled = false;
				sourceFile.Checked = true;
				requiresAccountLabel.Visible = true;
			}

			fileText.Enabled = sourceFile.Checked;
			browseButton.Enabled = sourceFile.Checked;

			progressLabel.Visible = false;
			urlText.Enabled = sourceUrl.Checked;
		}

		/// <summary>Called after the Next button is pressed, to see if the page content is valid. Do not call directly.</summary>
		protected internal override bool ValidatePage()
		{
			base.ValidatePage ();

			CancelEventArgs cancel = new CancelEventArgs();

			if (sourceFile.Checked)
			{
				// Reuses the Validating handler with a fresh CancelEventArgs, so Next shows the
				// same errors as leaving the text box.
				OnFileValidating (fileText, cancel);
				// A path typed by hand is read first; Next goes on once it has been read.
				if (!cancel.Cancel && fileText.Text.Trim() != importedPath)
				{
					ImportDirectory (fileText.Text.Trim());
					return false;
				}
			}

			else if (sourceUrl.Checked)
				OnUrlValidating (urlText, cancel);

			// Only the Validating handlers set Cancel, so an untouched args object means the page
			// is valid.
			return !cancel.Cancel;
		}

		/// <summary>Called when the page is exited normally and the page content needs to be saved. Do not call directly.</summary>
        protected internal override bool SavePage()
        {
            // SetState must have supplied an AcwState; otherwise state is null here.
            var state = _state as AddChannelWizard.AcwState;

            if (sourceNewsIsFree.Checked)
            {
                // An existing NewsIsFreeDirectory is kept as it is, and any other kind of
                // directory is replaced.
                if (state.Directory == null ||
                    !(state.Directory is NewsIsFreeDirectory))
                    state.Directory = new NewsIsFreeDirectory();
            }

            else if (sourceFile.Checked)
            {
                state.Directory = new ChannelDirectory();
                // Categories get positions in import order, starting at 1. Three imported services
                // become positions 1, 2 and 3.
                int position = 1;
                if (importedCategories != null)
                    foreach (Model.RssService rssService in importedCategories)
                        state.Directory.AddCategory(rssService.Title, rssService.Channels, position++);
            }

            else if (sourceUrl.Checked)
            {
                // Deprecated
            }

            return true;
        }

		#endregion
		#region Control Events

		/// <summary>Clear errors when choice of source changes.</summary>
		private void OnRadioChanged (object sender, System.EventArgs e)
		{
			errorProvider.SetError (fileText, "");
			errorProvider.SetError (urlText, "");
			UpdatePage();
		}

		/// <summary>URL validated</summary>
		private void OnUrlValidated(object sender, System.EventArgs e)
		{
			if (DesignMode)
				return;

			errorProvider.SetError (urlText, "");
		}

		/// <summary>Validating URL</summary>
		private void OnUrlValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// When another source is selected, the text is not checked, so focus can leave the box
			// freely.
			if (DesignMode || !sourceUrl.Checked)
				return;

			if (urlText.Text.Trim() == string.Empty)
			{
				errorProvider.SetError (urlText, "Enter the address of the RSS feed (example: www.feeds.example/rss/news.xml)");
				e.Cancel = true;
			}

			else
			{
				try
				{
					UriBuilder burl = new UriBuilder (urlText.Text.Trim());
					urlText.Text = burl.Uri.AbsoluteUri;
					errorProvider.SetError (urlText, "");
				}

				catch (UriFormatException ex)
				{
					errorProvider.SetError (urlText, ex.Message);
					e.Cancel = true;
				}
			}
		}

		/// <summary>Filename validated</summary>
		private void OnFileValidated(object sender, System.EventArgs e)
		{
			if (DesignMode)
				return;

			errorProvider.SetError (fileText, "");
		}

		/// <summary>Validating filename</summary>
		private void OnFileValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (DesignMode || !sourceFile.Checked)
				return;

			if (fileText.Text.Trim() == string.Empty)
			{
				errorProvider.SetError (fileText, "Enter the path of the file to be imported, or " +
					"press the Browse button to browse for the file");

				e.Cancel = true;
				return;
			}

			// Only existence is checked here; whether the content can be read is found out by the
			// import.
			FileInfo file = new FileInfo (fileText.Text.Trim());

			if (! file.Exists)
			{
				errorProvider.SetError (fileText, "Unable to open this file");
				e.Cancel = true;
				return;
			}
		}

		#endregion
		#region Folder Import

		private void ImportDirectory (string path)
		{
			Cursor.Current = Cursors.AppStarting;
			errorProvider.SetError (fileText, "");
			importedPath = path;
			// Replacing the reference is what makes events from any earlier worker stale.
			importWorker = new ImportWorker(this, path);
			importWorker.Completed += new System.EventHandler(OnImportCompleted);
			importWorker.Cancelled += new System.EventHandler(OnImportCancelled);
			importWorker.Failed += new System.Threading.ThreadExceptionEventHandler(OnImportFailed);
			importWorker.Progress += new ImportWorker.ProgressEvent (OnImportProgress);
			importWorker.Start();

			progressLabel.Visible = true;
			// Stays false until one of the completion, cancellation or failure handlers calls
			// CleanupAfterImport.
			AllowNext = false;
		}

		private void OnImportProgress (Model.RssService service)
		{
			StringBuilder text = new StringBuilder();
			// For a service titled "News" with 12 channels, the label reads "Reading News (12
			// channels)...".
			text.AppendFormat ("Reading {0} ({1} channels)...", service.Title, service.Channels.Count);
			progressLabel.Text = text.ToString();
		}

		private void OnImportCompleted (object sender, EventArgs e)
		{
			// Only the import of the path last chosen counts.
			if (sender != importWorker)
				return;
			importedCategories = importWorker.Categories;

			CleanupAfterImport();
		}

		private void OnImportCancelled (object sender, EventArgs e)
		{
			if (sender != importWorker)
				return;
			CleanupAfterImport();
		}

		private void OnImportFailed (object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			if (sender != importWorker)
				return;
			// Clearing importedPath makes the next ValidatePage import the same path again instead
			// of accepting it.
			importedCategories = null;
			importedPath = null;
			errorProvider.SetError (fileText, e.Exception.Message);
			CleanupAfterImport();
		}

		private void CleanupAfterImport()
		{
			// Dropping the reference makes any later event from this worker fail the sender check.
			importWorker = null;
			progressLabel.Visible = false;
			AllowNext = true;
			Cursor.Current = Cursors.Default;
		}


		#endregion
	}
}
