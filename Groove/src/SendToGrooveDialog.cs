/*
 * Posts one RSS headline as a new entry in a discussion tool of the local Groove client, through
 * that client's web services. The constructor fills the subject and body from the headline. It
 * then finds the local service port in the registry and runs a cascade: accounts feed spaces, and
 * spaces feed discussions. Each level fills its combo and passes the chosen item to the next
 * level. Send is enabled only when a discussion has been found. A user change in the account or
 * space combo reruns the cascade from that level down. Every request reads the nonce fresh from
 * the registry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using Rss.Model;
using Rss;
using Groove.GrooveAccounts;
using Groove.GrooveSpaces;
using Groove.GrooveTools;
using Groove.GrooveDiscussion;
using log4net;

namespace Groove
{
  public class SendToGrooveDialog : System.Windows.Forms.Form 
  {
    /// <summary>
    /// The logger is named after the declaring type, so log output from this dialog can be filtered
    /// by its class name.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

    private RssChannel _channel;
    private RssItem _headline;
    private string _grooveHost;
    /// <summary>
    /// Opened by FindLocalGroove and closed in Dispose; it stays null when the registry key is
    /// missing.
    /// </summary>
    private Microsoft.Win32.RegistryKey _grooveWebServicesRegKey;
    /// <summary>
    /// Reads the value again on every access, so each request carries the registry's current value.
    /// It is only reached after _grooveHost is set, which happens only once the key is open.
    /// </summary>
    private string GrooveNonce { get { return (string) _grooveWebServicesRegKey.GetValue("WebServicesNonce"); } }

    /// <summary>
    /// These three lists are cleared and rebuilt by GetAccounts, GetSpaces and GetDiscussions, and
    /// they supply the items shown in the matching combos.
    /// </summary>
    private System.Collections.ArrayList _accountItems;
    private System.Collections.ArrayList _spaceItems;
    private System.Collections.ArrayList _discussionItems;
    
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button btnSend;
    private System.Windows.Forms.TextBox tbSubject;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.HelpProvider helpProvider;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ComboBox cbAccount;
    private System.Windows.Forms.ComboBox cbSpace;
    private System.Windows.Forms.ComboBox cbDiscussion;
    private System.Windows.Forms.Label lblAccount;
    private System.Windows.Forms.Label lblSpace;
    private System.Windows.Forms.Label lblDiscussion;
    private System.Windows.Forms.RichTextBox tbBody;
    private System.ComponentModel.Container components = null;

    // base class to use as a sentinel in case a choice is not available
    private class GrooveListItem
    {
      public GrooveListItem() { }

      /// <summary>
      /// Shared sentinel for the "None found" row. It is not one of the subclasses, so the `as`
      /// casts in the handlers and in btnSend_Click return null for it, and those paths do nothing.
      /// </summary>
      public static GrooveListItem Empty = new GrooveListItem();
      
      public override string ToString()
      {
        return "None found";
      }
    }

    /// <summary>
    /// Each wrapper keeps the Groove object and returns its Name from ToString, so the combo shows
    /// the name while SelectedItem still gives back the object.
    /// </summary>
    private class AccountListItem : GrooveListItem
    {
      public AccountListItem(Account account) 
      {
        Account = account;
      }

      public Account Account;

      public override string ToString() 
      {
        return Account.Name;
      }
    }

    private class SpaceListItem : GrooveListItem
    {
      public SpaceListItem(Space space) 
      {
        Space = space;
      }

      public Space Space;

      public override string ToString() 
      {
        return Space.Name;
      }
    }

    private class ToolListItem : GrooveListItem
    {
      public ToolListItem(Tool tool) 
      {
        Tool = tool;
      }

      public Tool Tool;

      public override string ToString() 
      {
        return Tool.Name;
      }
    }

    /// <summary>
    /// FindLocalGroove has to run before RefreshDialog, because GetAccounts returns no accounts
    /// while _grooveHost is still null.
    /// </summary>
    public SendToGrooveDialog(RssChannel channel, RssItem headline)
    {
      InitializeComponent();
      
      _channel = channel;
      _headline = headline;

      _accountItems = new ArrayList();
      _spaceItems = new ArrayList();
      _discussionItems = new ArrayList();

      this.tbSubject.Text = headline.Title;

      StringBuilder desc = new StringBuilder();
      // Body layout: the title line; then the channel title and modified time on one line; the
      // link; a blank line; the description; another blank line; and finally the trailer line.
      desc.AppendFormat("{0}\n{1} {2}\n{3}\n\n{4}\n\n", 
        headline.Title, 
        channel.Title,
        headline.HttpLastModified,
        headline.Link,
        headline.BestDescription());
      
      desc.Append("Posted to Groove from Jalberel NewsDesk");

      this.tbBody.Text = desc.ToString();
      
      FindLocalGroove();

      RefreshDialog();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      // Releases the registry handle held since construction.
      if( disposing && _grooveWebServicesRegKey != null )
      {
        _grooveWebServicesRegKey.Close();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// This method is required for Windows Form Designer support.
    /// Do not change the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnSend = new System.Windows.Forms.Button();
      this.lblAccount = new System.Windows.Forms.Label();
      this.lblSpace = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.tbSubject = new System.Windows.Forms.TextBox();
      this.errorProvider = new System.Windows.Forms.ErrorProvider();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.cbAccount = new System.Windows.Forms.ComboBox();
      this.cbSpace = new System.Windows.Forms.ComboBox();
      this.cbDiscussion = new System.Windows.Forms.ComboBox();
      this.lblDiscussion = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.tbBody = new System.Windows.Forms.RichTextBox();
      this.panel2 = new System.Windows.Forms.Panel();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnSend
      // 
      this.btnSend.Anchor = (System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.btnSend.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnSend.Location = new System.Drawing.Point(334, 234);
      this.btnSend.Name = "btnSend";
      this.btnSend.Size = new System.Drawing.Size(64, 23);
      this.btnSend.TabIndex = 5;
      this.btnSend.Text = "&Send";
      this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
      // 
      // lblAccount
      // 
      this.lblAccount.AutoSize = true;
      this.lblAccount.Location = new System.Drawing.Point(29, 18);
      this.lblAccount.Name = "lblAccount";
      this.lblAccount.Size = new System.Drawing.Size(48, 16);
      this.lblAccount.TabIndex = 1;
      this.lblAccount.Text = "Account:";
      this.lblAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // lblSpace
      // 
      this.lblSpace.AutoSize = true;
      this.lblSpace.Location = new System.Drawing.Point(29, 46);
      this.lblSpace.Name = "lblSpace";
      this.lblSpace.Size = new System.Drawing.Size(39, 16);
      this.lblSpace.TabIndex = 1;
      this.lblSpace.Text = "Space:";
      this.lblSpace.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.errorProvider.SetIconAlignment(this.label3, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
      this.label3.Location = new System.Drawing.Point(29, 112);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(45, 16);
      this.label3.TabIndex = 1;
      this.label3.Text = "Subject:";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // tbSubject
      // 
      this.tbSubject.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.tbSubject.Location = new System.Drawing.Point(91, 110);
      this.tbSubject.MaxLength = 200;
      this.tbSubject.Name = "tbSubject";
      this.tbSubject.Size = new System.Drawing.Size(294, 20);
      this.tbSubject.TabIndex = 2;
      this.tbSubject.Text = "Subject";
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // cbAccount
      // 
      this.cbAccount.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.cbAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbAccount.Location = new System.Drawing.Point(91, 16);
      this.cbAccount.Name = "cbAccount";
      this.cbAccount.Size = new System.Drawing.Size(150, 21);
      this.cbAccount.Sorted = true;
      this.cbAccount.TabIndex = 6;
      this.cbAccount.SelectionChangeCommitted += new System.EventHandler(this.OnAccountChanged);
      // 
      // cbSpace
      // 
      this.cbSpace.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.cbSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbSpace.Location = new System.Drawing.Point(91, 44);
      this.cbSpace.Name = "cbSpace";
      this.cbSpace.Size = new System.Drawing.Size(214, 21);
      this.cbSpace.Sorted = true;
      this.cbSpace.TabIndex = 7;
      this.cbSpace.SelectionChangeCommitted += new System.EventHandler(this.OnSpaceChanged);
      // 
      // cbDiscussion
      // 
      this.cbDiscussion.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
      this.cbDiscussion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbDiscussion.Location = new System.Drawing.Point(91, 72);
      this.cbDiscussion.Name = "cbDiscussion";
      this.cbDiscussion.Size = new System.Drawing.Size(214, 21);
      this.cbDiscussion.Sorted = true;
      this.cbDiscussion.TabIndex = 8;
      // 
      // lblDiscussion
      // 
      this.lblDiscussion.AutoSize = true;
      this.lblDiscussion.Location = new System.Drawing.Point(29, 74);
      this.lblDiscussion.Name = "lblDiscussion";
      this.lblDiscussion.Size = new System.Drawing.Size(62, 16);
      this.lblDiscussion.TabIndex = 9;
      this.lblDiscussion.Text = "Discussion:";
      this.lblDiscussion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.tbBody);
      this.panel1.Controls.Add(this.cbSpace);
      this.panel1.Controls.Add(this.cbAccount);
      this.panel1.Controls.Add(this.cbDiscussion);
      this.panel1.Controls.Add(this.tbSubject);
      this.panel1.Controls.Add(this.btnSend);
      this.panel1.Controls.Add(this.lblDiscussion);
      this.panel1.Controls.Add(this.lblSpace);
      this.panel1.Controls.Add(this.lblAccount);
      this.panel1.Controls.Add(this.label3);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 60);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(422, 266);
      this.panel1.TabIndex = 10;
      // 
      // tbBody
      // 
      this.tbBody.AcceptsTab = true;
      this.tbBody.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.tbBody.AutoWordSelection = true;
      this.tbBody.Location = new System.Drawing.Point(16, 139);
      this.tbBody.MaxLength = 5000;
      this.tbBody.Name = "tbBody";
      this.tbBody.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
      this.tbBody.ShowSelectionMargin = true;
      this.tbBody.Size = new System.Drawing.Size(390, 84);
      this.tbBody.TabIndex = 13;
      this.tbBody.Text = "";
      // 
      // panel2
      // 
      this.panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.panel2.Controls.Add(this.label6);
      this.panel2.Controls.Add(this.label5);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(422, 60);
      this.panel2.TabIndex = 11;
      // 
      // label6
      // 
      this.label6.Location = new System.Drawing.Point(29, 27);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(328, 29);
      this.label6.TabIndex = 1;
      this.label6.Text = "This will send the selected headline to the shared Groove Space and discussion you select below.";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label5.Location = new System.Drawing.Point(16, 11);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(146, 17);
      this.label5.TabIndex = 0;
      this.label5.Text = "Send headline to Groove";
      // 
      // SendToGrooveDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(422, 326);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.panel2);
      this.HelpButton = true;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(500, 420);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(410, 340);
      this.Name = "SendToGrooveDialog";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Send To Groove";
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void RefreshDialog() 
    {
      RefreshAccounts();
    }

    private void RefreshAccounts() 
    {
      GetAccounts();

      if (_accountItems.Count == 0) 
      {
        // The "None found" sentinel is shown down the chain, and there is nowhere to post.
        ShowFixedSelection(cbAccount, GrooveListItem.Empty);
        ShowFixedSelection(cbSpace, GrooveListItem.Empty);
        ShowFixedSelection(cbDiscussion, GrooveListItem.Empty);
        btnSend.Enabled = false;
      }
      else if (_accountItems.Count == 1) 
      {
        // With a single account there is no choice to make, so the cascade goes straight on to
        // that account's spaces.
        ShowFixedSelection(cbAccount, (GrooveListItem) _accountItems[0]);
        RefreshSpaces(((AccountListItem) _accountItems[0]).Account);
      } 
      else 
      {
        // ShowChoiceList selects index 0, which is the first name in sorted order because the
        // combo is Sorted. Setting the selection in code does not raise SelectionChangeCommitted,
        // so the cascade is continued here by hand.
        ShowChoiceList(cbAccount, _accountItems);
        AccountListItem alItem = (AccountListItem) cbAccount.SelectedItem;
        RefreshSpaces(alItem.Account);
      }
    }

    private void RefreshSpaces(Account account)
    {
      GetSpaces(account);

      if (_spaceItems.Count == 0)
      {
        ShowFixedSelection(cbSpace, GrooveListItem.Empty);
        ShowFixedSelection(cbDiscussion, GrooveListItem.Empty);
        btnSend.Enabled = false;
      }
      else if (_spaceItems.Count == 1) 
      {
        ShowFixedSelection(cbSpace, (GrooveListItem) _spaceItems[0]);
        RefreshDiscussions(((SpaceListItem) _spaceItems[0]).Space);
      }
      else
      {
        // Same pattern as for accounts: take the first sorted space and fill its discussions.
        ShowChoiceList(cbSpace, _spaceItems);
        SpaceListItem slItem = (SpaceListItem) cbSpace.SelectedItem;
        RefreshDiscussions(slItem.Space);
      }
    }

    private void RefreshDiscussions(Space space)
    {
      GetDiscussions(space);

      if (_discussionItems.Count == 0)
      {
        ShowFixedSelection(cbDiscussion, GrooveListItem.Empty);
        btnSend.Enabled = false;
        // Returning here skips the Enable below, so Send stays off when there is no discussion to
        // post to.
        return;
      }
      else if (_discussionItems.Count == 1) 
      {
        ShowFixedSelection(cbDiscussion, (GrooveListItem) _discussionItems[0]);
      }
      else
      {
        ShowChoiceList(cbDiscussion, _discussionItems);
      }

      // Reached only when at least one real discussion item is in the combo.
      btnSend.Enabled = true;
    }

    /// <summary>
    /// Replaces all items with one entry and selects it. BeginUpdate and EndUpdate stop the control
    /// from redrawing between the Clear and the Add.
    /// </summary>
    private void ShowFixedSelection(System.Windows.Forms.ComboBox combo, GrooveListItem item)
    {
      combo.BeginUpdate();
      combo.Items.Clear();
      combo.Items.Add(item);
      combo.SelectedItem = item;
      combo.EndUpdate();
    }

    private void ShowChoiceList(System.Windows.Forms.ComboBox combo, ArrayList list)
    {
      combo.BeginUpdate();
      combo.Items.Clear();
      combo.Items.AddRange(list.ToArray());
      // Throws on an empty combo. Callers only use this for lists of two or more items.
      combo.SelectedIndex = 0;
      combo.EndUpdate();
    }

    private void OnAccountChanged(object sender, EventArgs e) 
    {
      ComboBox cb = sender as ComboBox;
      object selected = cb.SelectedItem;
      AccountListItem alItem = selected as AccountListItem;
      // The sentinel fails this cast, so picking "None found" leaves the lower combos unchanged.
      if (alItem == null)
      {
        return;
      }
      RefreshSpaces(alItem.Account);
    }

    private void OnSpaceChanged(object sender, EventArgs e) 
    {
      ComboBox cb = sender as ComboBox;
      object selected = cb.SelectedItem;
      SpaceListItem slItem = selected as SpaceListItem;
      if (slItem == null)
      {
        return;
      }
      RefreshDiscussions(slItem.Space);
    }

    protected override void OnKeyUp(KeyEventArgs e) 
    {
      base.OnKeyUp (e);
      // Setting DialogResult on a modal form closes it, so Escape acts like Cancel.
      if (e.KeyCode == Keys.Escape) 
      {
        this.DialogResult = DialogResult.Cancel;
      }
    }

    private void btnSend_Click(object sender, System.EventArgs e)
    {
      SpaceListItem slItem = cbSpace.SelectedItem as SpaceListItem;
      ToolListItem tlItem = cbDiscussion.SelectedItem as ToolListItem;
      // Stops sending while either combo shows the sentinel. btnSend still has DialogResult OK, so
      // the dialog closes either way.
      if (slItem == null || tlItem == null)
      {
        return;
      }
      log.Debug(String.Format("Sending headline Groove discussion [{0}] in Groove space [{1}]", tlItem.Tool.Name, slItem.Space.Name));
      SendDiscussionEntry(slItem.Space, tlItem.Tool);
    }

   private void FindLocalGroove() 
   {
      // Reads the client's local web-service settings for the current user; OpenSubKey returns
      // null when the key is absent, and then there is no local Groove to ask.
      _grooveWebServicesRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Groove Networks, Inc.\Groove\WebServices");
      if (_grooveWebServicesRegKey == null)
      {
        return;
      }
      // Uses 9080 when the value is missing. The cast expects the stored value to be an integer.
      int grooveHTTPPort = (int) _grooveWebServicesRegKey.GetValue("GrooveLocalHTTPPort", 9080);

      _grooveHost = "http://localhost:" + grooveHTTPPort.ToString();

      log.Debug("Local Groove instance found at " + _grooveHost);
   }

    private void GetAccounts()
    {
      _accountItems.Clear();
      if (_grooveHost == null)
      {
        return;
      }

      Groove.GrooveAccounts.GrooveAccounts ga = new Groove.GrooveAccounts.GrooveAccounts();
      ga.GrooveHeaderValue = new Groove.GrooveAccounts.GrooveHeader();
      ga.GrooveHeaderValue.GrooveNonce = GrooveNonce;
      ga.Url = _grooveHost + "/GWS/Groove/1.0/Accounts/";
        
      Account[] accounts = ga.Read();
      foreach(Account account in accounts)
      {
        log.Debug(String.Format("Found Groove account [{0}]", account.Name));
        _accountItems.Add(new AccountListItem(account));
      }
    }

    private void GetSpaces(Account account)
    {
      _spaceItems.Clear();

      // Each identity of the account is queried with its own URI in the header. Spaces from all
      // identities go into one list, so the space combo mixes them.
      foreach(Identity identity in account.Identities) 
      {
        Groove.GrooveSpaces.GrooveSpaces gss = new Groove.GrooveSpaces.GrooveSpaces();
        gss.Url = _grooveHost + identity.Spaces;
        gss.GrooveHeaderValue = new Groove.GrooveSpaces.GrooveHeader();
        gss.GrooveHeaderValue.GrooveNonce = GrooveNonce;
        gss.GrooveHeaderValue.GrooveIdentityURL = identity.URI;

        Space[] spaces = gss.Read();
        foreach(Space space in spaces)
        {
          // Only spaces flagged Local are listed; all others are logged and skipped.
          if (space.Local) 
          {
            log.Debug(String.Format("Found local Groove space [{0}]", space.Name));
            _spaceItems.Add(new SpaceListItem(space));
          } 
          else 
          {
            log.Debug(String.Format("Ignoring non-local Groove space [{0}]", space.Name));
          }
        }
      }
    }

    private void GetDiscussions(Space space)
    {
      _discussionItems.Clear();

      Groove.GrooveTools.GrooveTools gt = new Groove.GrooveTools.GrooveTools();
      gt.GrooveHeaderValue = new Groove.GrooveTools.GrooveHeader();
      // space.Tools is a path on the local host, so it is joined to _grooveHost rather than used
      // as a full URL.
      gt.Url = _grooveHost + space.Tools;
      gt.GrooveHeaderValue.GrooveNonce = GrooveNonce;
      gt.GrooveHeaderValue.GrooveIdentityURL = space.IdentityURL;

      Tool[] tools = gt.Read();
      if (tools.Length > 0) 
      {
        foreach(Tool tool in tools) 
        {
          // Only tools of this exact type string count as discussions; every other tool in the
          // space is only logged.
          if (tool.Type == "urn:groove.net:platform.tools.Discussion") 
          {
            log.Debug(String.Format("Found Groove discussion [{0}]", tool.Name));
            _discussionItems.Add(new ToolListItem(tool));
          } 
          else 
          {
            log.Debug(String.Format("Found Groove tool [{0}]", tool.Name));
          }
        }
      }
    }

    private void SendDiscussionEntry(Space space, Tool discussion) 
    {
      log.Debug("Preparing Groove discussion message");
      
      Groove.GrooveDiscussion.GrooveDiscussion gd = new Groove.GrooveDiscussion.GrooveDiscussion();
      gd.GrooveHeaderValue = new Groove.GrooveDiscussion.GrooveHeader();
      // discussion.Data is a path relative to the local host, like the other service paths.
      gd.Url = _grooveHost + discussion.Data;
      gd.GrooveHeaderValue.GrooveNonce = GrooveNonce;
      gd.GrooveHeaderValue.GrooveIdentityURL = space.IdentityURL;

      log.Debug("GrooveHeaderValue.Url: " + gd.Url);
      // Logs only whether a nonce is present, never its value.
      log.Debug("GrooveHeaderValue.GrooveNonce: " + (gd.GrooveHeaderValue.GrooveNonce != null ? "[set]" : "[none]"));
      log.Debug("GrooveHeaderValue.GrooveIdentityURL: " + gd.GrooveHeaderValue.GrooveIdentityURL);

      DiscussionEntry dlItem = new DiscussionEntry();
      // Sends the subject and body as they are now in the text boxes, including any edits the user
      // made to the prefilled text.
      dlItem.Subject = this.tbSubject.Text;
      dlItem.Body = this.tbBody.Text;
      dlItem.ParentID = "-1";
      
      log.Debug("Sending to Groove discussion " + discussion.Name);
      gd.Create(dlItem);
      
      log.Debug("Send complete");
    }
  }
}
