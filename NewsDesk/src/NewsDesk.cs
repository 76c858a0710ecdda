/*
 * Main window of an RSS reader. At startup it loads preferences, subscriptions and account data,
 * hands them to the embedded news page, and routes menu, toolbar and keyboard actions either to
 * that page or to its own handlers. The routing goes through a CommandManager whose update
 * handlers decide whether each item is enabled or checked. Timers drive a one-shot delayed start
 * (local HTTP subscription listeners, the first headline refresh, update polling), periodic
 * headline refreshes, and a check for a window still minimized shortly after load. When minimized
 * with the tray menu enabled, the window hides behind a notify icon whose menu is rebuilt from the
 * subscriptions on each popup and whose icon reflects refresh and unread state. Settings are
 * written back on close and before each timed refresh, and updates found by the AppUpdater
 * component are offered, downloaded and installed through dialogs or tray balloons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AppUpdater;
using log4net;
using Rss.Controller;
using Rss.Model;
using Rss.View;
using Obvenia.Threading;
using Obvenia.Windows.Forms;

namespace NewsDesk
{
	/// <summary>
	/// Main window of the application.
	/// </summary>
	public class NewsDesk : FormBase
	{
		/// <summary>
		/// Dialog box to show the progress of an update operation.
		/// </summary>
		private UpdateProgressForm progressForm;
		/// <summary>
		/// Port 8888 listener for AmphetaDesk integration.
		/// </summary>
		private HttpWorker httpWorker8888 = null;
		/// <summary>
		/// Port 5335 listener for RadioUserland integration.
		/// </summary>
		private HttpWorker httpWorker5335 = null;
		/// <summary>
		/// Port 8900 listener for HeadlineViewer integration.
		/// </summary>
		private HttpWorker httpWorker8900 = null;

		/// <summary>
		/// The subscriptions in memory.
		/// </summary>
		private Subscriptions subscriptions;
		/// <summary>
		/// Application preferences in memory.
		/// </summary>
		private Preferences preferences;

		/// <summary>
		/// Owns every Command built in InitializeCommandManager. OnActivated and OnDeactivate
		/// switch it on and off, and OnLoad calls ProcessUpdates only after preferences and
		/// subscriptions exist.
		/// </summary>
		private CommandManager cmdMgr;
		
		/// <summary>
		/// Represents the page currently visible on the parent's tab control
		/// </summary>
		private TabPageBase activePage;

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage newsTab;

		private System.Windows.Forms.ToolBar toolBar;
		/// <summary>
		/// Shared with the news page through ConfigureStatusBar in OnLoad. ShowStatus writes its
		/// message panel, and its visibility follows preferences.IsStatusVisible.
		/// </summary>
		private Rss.View.StatusBar statusBar;

		private System.Windows.Forms.ImageList imageList;

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuProperties;
		private System.Windows.Forms.MenuItem menuClose;
		private System.Windows.Forms.MenuItem menuBackgroundColor;
		private System.Windows.Forms.MenuItem menuDelete;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuView;
		private System.Windows.Forms.MenuItem menuFont;
		private System.Windows.Forms.MenuItem menuNewService;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.ContextMenu newsMenu;
		private System.Windows.Forms.ContextMenu newsMenuTail;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuShowWindow;

		/// <summary>
		/// Tray icon, hidden until MinimizeToTaskBar. Its context menu is newsMenu, which is
		/// rebuilt on every popup, and OnClosed removes the icon and clears this field.
		/// </summary>
		private NotifyIconEx notifyIcon;

		/// <summary>
		/// Container the timers, the image list and appUpdater are created in, so Dispose releases
		/// them together.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuTogglePreview;
		private System.Windows.Forms.MenuItem menuToggleStatus;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem12;

		/// <summary>
		/// The only page ActivePage is ever set to; most command update handlers are its methods.
		/// </summary>
		private NewsPage newsPage;
		/// <summary>
		/// Periodic headline refresh. The designer interval of 600000 ms (ten minutes) is replaced
		/// by the preference interval in OnLoad and UpdateGlobalSettings.
		/// </summary>
		private System.Windows.Forms.Timer refreshTimer;
		/// <summary>
		/// One-shot timer: it fires 6000 ms (six seconds) after OnLoad enables it, and its handler
		/// then disables and disposes it.
		/// </summary>
		private System.Windows.Forms.Timer delayedInit;
		private System.Windows.Forms.MenuItem menuNifCreateAccount;
		private System.Windows.Forms.MenuItem menuNifAccountSettings;
		private System.Windows.Forms.MenuItem menuHelpWelcome;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuNifSearch;
		private System.Windows.Forms.MenuItem menuNifGotoMyPage;
		private System.Windows.Forms.MenuItem menuRestoreDefaults;
		private System.Windows.Forms.MenuItem menuImport;
		private System.Windows.Forms.MenuItem menuGotoTutorials;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuViewCollapseAll;
		private System.Windows.Forms.MenuItem menuViewExpandAll;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem menuItem26;
		private System.Windows.Forms.MenuItem menuItem29;
		private System.Windows.Forms.MenuItem menuItem33;
		private System.Windows.Forms.MenuItem menuHeadlineAddComment;
		private System.Windows.Forms.MenuItem menuChannelUpdate;
		private System.Windows.Forms.MenuItem menuChannelMarkRead;
		private System.Windows.Forms.MenuItem menuChannelMarkUnread;
		private System.Windows.Forms.MenuItem menuChannelBrowse;
		private System.Windows.Forms.MenuItem menuChannelValidate;
		private System.Windows.Forms.MenuItem menuHeadlineRead;
		private System.Windows.Forms.MenuItem menuHeadlineSend;
		private System.Windows.Forms.MenuItem menuHeadlineMarkRead;
		private System.Windows.Forms.MenuItem menuHeadlineMarkUnread;
		private System.Windows.Forms.MenuItem menuHeadlineBrowse;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuCategoryExport;
		private System.Windows.Forms.MenuItem menuCategoryGetHeadlines;
		private System.Windows.Forms.MenuItem menuItem22;
		private System.Windows.Forms.MenuItem menuCategoryMarkUnread;
		private System.Windows.Forms.MenuItem menuCategoryMarkRead;
		private System.Windows.Forms.MenuItem menuItem28;
		private System.Windows.Forms.MenuItem menuGetHeadlines;
		private System.Windows.Forms.MenuItem menuCategoryNewChannel;

		private System.Windows.Forms.ToolBarButton tbbNewCategory;
		private System.Windows.Forms.ToolBarButton tbbNewChannel;
		private System.Windows.Forms.ToolBarButton tbbSeparator1;
		private System.Windows.Forms.ToolBarButton tbbGetHeadlines;
		private System.Windows.Forms.ToolBarButton tbbCollapseAll;
		private System.Windows.Forms.ToolBarButton tbbExpandAll;
		private System.Windows.Forms.ToolBarButton tbbAddChannels;
		private System.Windows.Forms.ToolBarButton tbbExport;
		private System.Windows.Forms.ToolBarButton tbbImport;
		private System.Windows.Forms.ToolBarButton tbbValidate;
		private System.Windows.Forms.ToolBarButton tbbSendLink;
		private System.Windows.Forms.ToolBarButton tbbCancel;
		private System.Windows.Forms.ToolBarButton tbbSeparator2;
		private System.Windows.Forms.ToolBarButton tbbSeparator3;
		private System.Windows.Forms.ToolBarButton tbbSeparator4;
		private System.Windows.Forms.ToolBarButton tbbAddComment;
		private System.Windows.Forms.ToolBarButton tbbHideRead;
		private System.Windows.Forms.MenuItem menuViewHideRead;
		private System.Windows.Forms.MenuItem menuExportAll;
		private System.Windows.Forms.MenuItem menuAddChannels;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuGoToHomePage;
		/// <summary>
		/// One-shot 2000 ms timer started in OnLoad that moves a window still minimized after
		/// startup into the tray.
		/// </summary>
		private System.Windows.Forms.Timer fixTimer;
		/// <summary>
		/// The designer leaves polling off (AutoStart false); OnDelayedInitElapsed starts it. Its
		/// detection and completion events drive the update dialogs and balloons.
		/// </summary>
		private AppUpdater.AppUpdater appUpdater;
		private System.Windows.Forms.MenuItem menuHeadlineSendToGroove;
		private System.Windows.Forms.MenuItem menuHelpCheckUpdates;
		private System.Windows.Forms.MenuItem newsmenuMarkAllRead;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuFileMarkAllRead;
		private System.Windows.Forms.MenuItem menuFileMarkAllUnread;
		private System.Windows.Forms.MenuItem menuHelpReleaseNotes;

		/// <summary>
		/// Cache for the four tray icons that the NewsMenu*Icon properties load on first use; null
		/// means not loaded yet.
		/// </summary>
		private Icon _newsmenuRefreshIcon = null;
		private Icon _newsmenuRefreshUnreadIcon = null;
		private Icon _newsmenuUnreadIcon = null;
		private Icon _newsmenuNormalIcon = null;

		/// <summary>
		/// One logger for the class, named after the declaring type.
		/// </summary>
		static readonly ILog log = 
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// InitializeComponent must run before InitializeCommandManager. The command setup binds
		/// update handlers of newsPage and attaches menu items and toolbar buttons, and those exist
		/// only once the designer code has created them.
		/// </summary>
		public NewsDesk()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			// The UpdateUrl setting, when given, replaces the update address above.
			System.Configuration.KeyValueConfigurationElement updateUrl = System.Configuration.ConfigurationManager
				.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["UpdateUrl"];
			// A missing key or a blank value leaves the designer-assigned update address in place.
			if (updateUrl != null && updateUrl.Value != string.Empty)
				appUpdater.UpdateUrl = updateUrl.Value;

			// Initialize application command manager
			InitializeCommandManager();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is null if InitializeComponent never ran. When disposing is false, the
			// managed components are left alone and only the base class runs.
			if (disposing &&
				components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Writes one block of startup diagnostics to the logger: product banner, OS and runtime
		/// versions, user and machine identity, and the paths the application reads from.
		/// </summary>
		private static void LogEnvironment()
		{
			// Returning early avoids building any of the strings when Info logging is off.
			if(!log.IsInfoEnabled) return;
			
			log.Info("######### " + 
				Application.CompanyName + " " + Application.ProductName +
				", version " + Application.ProductVersion + " #########");
			log.Info(Environment.OSVersion);
			log.Info("Microsoft .NET version " + Environment.Version);
			log.InfoFormat("User {0} on machine {1} in domain {2}",
				Environment.UserName,
				Environment.MachineName,
				Environment.UserDomainName);
			log.Info("Executable path: " + Application.ExecutablePath);
			log.Info("Startup path: " + Application.StartupPath);
			log.Info("User settings path: " + Application.LocalUserAppDataPath);
			log.Info("Current directory: " + Environment.CurrentDirectory);
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewsDesk));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.newsTab = new System.Windows.Forms.TabPage();
            this.newsPage = new NewsPage();
            this.statusBar = new Rss.View.StatusBar();
            this.newsMenu = new System.Windows.Forms.ContextMenu();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuNewService = new System.Windows.Forms.MenuItem();
            this.menuCategoryNewChannel = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuGetHeadlines = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuFileMarkAllRead = new System.Windows.Forms.MenuItem();
            this.menuFileMarkAllUnread = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuAddChannels = new System.Windows.Forms.MenuItem();
            this.menuImport = new System.Windows.Forms.MenuItem();
            this.menuExportAll = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuProperties = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuDelete = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuRestoreDefaults = new System.Windows.Forms.MenuItem();
            this.menuView = new System.Windows.Forms.MenuItem();
            this.menuFont = new System.Windows.Forms.MenuItem();
            this.menuBackgroundColor = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuTogglePreview = new System.Windows.Forms.MenuItem();
            this.menuToggleStatus = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuViewCollapseAll = new System.Windows.Forms.MenuItem();
            this.menuViewExpandAll = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuViewHideRead = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuCategoryGetHeadlines = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuCategoryMarkRead = new System.Windows.Forms.MenuItem();
            this.menuCategoryMarkUnread = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.menuCategoryExport = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuChannelUpdate = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuChannelMarkRead = new System.Windows.Forms.MenuItem();
            this.menuChannelMarkUnread = new System.Windows.Forms.MenuItem();
            this.menuItem26 = new System.Windows.Forms.MenuItem();
            this.menuChannelBrowse = new System.Windows.Forms.MenuItem();
            this.menuChannelValidate = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuHeadlineRead = new System.Windows.Forms.MenuItem();
            this.menuHeadlineSend = new System.Windows.Forms.MenuItem();
            this.menuHeadlineSendToGroove = new System.Windows.Forms.MenuItem();
            this.menuHeadlineAddComment = new System.Windows.Forms.MenuItem();
            this.menuItem33 = new System.Windows.Forms.MenuItem();
            this.menuHeadlineMarkRead = new System.Windows.Forms.MenuItem();
            this.menuHeadlineMarkUnread = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.menuHeadlineBrowse = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuNifCreateAccount = new System.Windows.Forms.MenuItem();
            this.menuNifAccountSettings = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuNifSearch = new System.Windows.Forms.MenuItem();
            this.menuNifGotoMyPage = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuHelpWelcome = new System.Windows.Forms.MenuItem();
            this.menuGotoTutorials = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuGoToHomePage = new System.Windows.Forms.MenuItem();
            this.menuHelpCheckUpdates = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.newsMenuTail = new System.Windows.Forms.ContextMenu();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.newsmenuMarkAllRead = new System.Windows.Forms.MenuItem();
            this.menuShowWindow = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.notifyIcon = new Obvenia.Windows.Forms.NotifyIconEx();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.delayedInit = new System.Windows.Forms.Timer(this.components);
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.tbbNewCategory = new System.Windows.Forms.ToolBarButton();
            this.tbbNewChannel = new System.Windows.Forms.ToolBarButton();
            this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
            this.tbbGetHeadlines = new System.Windows.Forms.ToolBarButton();
            this.tbbCancel = new System.Windows.Forms.ToolBarButton();
            this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
            this.tbbCollapseAll = new System.Windows.Forms.ToolBarButton();
            this.tbbExpandAll = new System.Windows.Forms.ToolBarButton();
            this.tbbHideRead = new System.Windows.Forms.ToolBarButton();
            this.tbbSeparator3 = new System.Windows.Forms.ToolBarButton();
            this.tbbAddChannels = new System.Windows.Forms.ToolBarButton();
            this.tbbImport = new System.Windows.Forms.ToolBarButton();
            this.tbbExport = new System.Windows.Forms.ToolBarButton();
            this.tbbSeparator4 = new System.Windows.Forms.ToolBarButton();
            this.tbbValidate = new System.Windows.Forms.ToolBarButton();
            this.tbbSendLink = new System.Windows.Forms.ToolBarButton();
            this.tbbAddComment = new System.Windows.Forms.ToolBarButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.fixTimer = new System.Windows.Forms.Timer(this.components);
            this.appUpdater = new AppUpdater.AppUpdater(this.components);
            this.menuHelpReleaseNotes = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.appUpdater)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.TabIndex = 0;
            // 
            // newsTab
            // 
            this.newsTab.Location = new System.Drawing.Point(0, 0);
            this.newsTab.Name = "newsTab";
            this.newsTab.TabIndex = 0;
            // 
            // newsPage
            // 
            this.newsPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newsPage.DockPadding.Bottom = 3;
            this.newsPage.DockPadding.Left = 3;
            this.newsPage.DockPadding.Right = 3;
            this.newsPage.DockPadding.Top = 3;
            this.newsPage.Location = new System.Drawing.Point(2, 26);
            this.newsPage.Name = "newsPage";
            this.newsPage.Prefs = null;
            this.newsPage.SelectedChannel = null;
            this.newsPage.SelectedHeadline = null;
            this.newsPage.SelectedService = null;
            this.newsPage.Size = new System.Drawing.Size(788, 401);
            this.newsPage.Subs = null;
            this.newsPage.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(2, 427);
            this.statusBar.Name = "statusBar";
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(788, 26);
            this.statusBar.TabIndex = 1;
            this.statusBar.TabStop = true;
            this.statusBar.Text = "statusBar";
            // 
            // newsMenu
            // 
            this.newsMenu.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.newsMenu.Popup += new System.EventHandler(this.OnNewsMenuPopup);
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuFile,
                                                                                     this.menuEdit,
                                                                                     this.menuView,
                                                                                     this.menuItem10,
                                                                                     this.menuItem13,
                                                                                     this.menuItem14,
                                                                                     this.menuItem12,
                                                                                     this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuNewService,
                                                                                     this.menuCategoryNewChannel,
                                                                                     this.menuItem7,
                                                                                     this.menuGetHeadlines,
                                                                                     this.menuItem1,
                                                                                     this.menuFileMarkAllRead,
                                                                                     this.menuFileMarkAllUnread,
                                                                                     this.menuItem9,
                                                                                     this.menuAddChannels,
                                                                                     this.menuImport,
                                                                                     this.menuExportAll,
                                                                                     this.menuItem3,
                                                                                     this.menuProperties,
                                                                                     this.menuItem4,
                                                                                     this.menuClose});
            this.menuFile.Text = "File";
            // 
            // menuNewService
            // 
            this.menuNewService.Index = 0;
            this.menuNewService.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftN;
            this.menuNewService.Text = "New Category";
            // 
            // menuCategoryNewChannel
            // 
            this.menuCategoryNewChannel.Index = 1;
            this.menuCategoryNewChannel.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuCategoryNewChannel.Text = "New Channel";
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            this.menuItem7.Text = "-";
            // 
            // menuGetHeadlines
            // 
            this.menuGetHeadlines.Index = 3;
            this.menuGetHeadlines.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.menuGetHeadlines.Text = "Get All New Headlines";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            this.menuItem1.Text = "-";
            // 
            // menuFileMarkAllRead
            // 
            this.menuFileMarkAllRead.Index = 5;
            this.menuFileMarkAllRead.Shortcut = System.Windows.Forms.Shortcut.F10;
            this.menuFileMarkAllRead.Text = "Mark all as Read";
            // 
            // menuFileMarkAllUnread
            // 
            this.menuFileMarkAllUnread.Index = 6;
            this.menuFileMarkAllUnread.Text = "Mark all as Unread";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 7;
            this.menuItem9.Text = "-";
            // 
            // menuAddChannels
            // 
            this.menuAddChannels.Index = 8;
            this.menuAddChannels.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftA;
            this.menuAddChannels.Text = "Add Channels...";
            // 
            // menuImport
            // 
            this.menuImport.Index = 9;
            this.menuImport.Text = "Import...";
            // 
            // menuExportAll
            // 
            this.menuExportAll.Index = 10;
            this.menuExportAll.Text = "Export All...";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 11;
            this.menuItem3.Text = "-";
            // 
            // menuProperties
            // 
            this.menuProperties.Index = 12;
            this.menuProperties.Text = "Properties";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 13;
            this.menuItem4.Text = "-";
            // 
            // menuClose
            // 
            this.menuClose.Index = 14;
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.OnFileClose);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 1;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuDelete,
                                                                                     this.menuItem5,
                                                                                     this.menuOptions,
                                                                                     this.menuItem6,
                                                                                     this.menuRestoreDefaults});
            this.menuEdit.Text = "Edit";
            // 
            // menuDelete
            // 
            this.menuDelete.Index = 0;
            this.menuDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuDelete.Text = "Delete";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "-";
            // 
            // menuOptions
            // 
            this.menuOptions.Index = 2;
            this.menuOptions.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuOptions.Text = "Options...";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 3;
            this.menuItem6.Text = "-";
            // 
            // menuRestoreDefaults
            // 
            this.menuRestoreDefaults.Index = 4;
            this.menuRestoreDefaults.Text = "Restore default options";
            // 
            // menuView
            // 
            this.menuView.Index = 2;
            this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuFont,
                                                                                     this.menuBackgroundColor,
                                                                                     this.menuItem15,
                                                                                     this.menuTogglePreview,
                                                                                     this.menuToggleStatus,
                                                                                     this.menuItem8,
                                                                                     this.menuViewCollapseAll,
                                                                                     this.menuViewExpandAll,
                                                                                     this.menuItem11,
                                                                                     this.menuViewHideRead});
            this.menuView.Text = "View";
            // 
            // menuFont
            // 
            this.menuFont.Index = 0;
            this.menuFont.Text = "Font...";
            // 
            // menuBackgroundColor
            // 
            this.menuBackgroundColor.Index = 1;
            this.menuBackgroundColor.Text = "Background Color...";
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 2;
            this.menuItem15.Text = "-";
            // 
            // menuTogglePreview
            // 
            this.menuTogglePreview.Index = 3;
            this.menuTogglePreview.Text = "Preview";
            // 
            // menuToggleStatus
            // 
            this.menuToggleStatus.Index = 4;
            this.menuToggleStatus.Text = "Status Bar";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 5;
            this.menuItem8.Text = "-";
            // 
            // menuViewCollapseAll
            // 
            this.menuViewCollapseAll.Index = 6;
            this.menuViewCollapseAll.Text = "Collapse All";
            // 
            // menuViewExpandAll
            // 
            this.menuViewExpandAll.Index = 7;
            this.menuViewExpandAll.Text = "Expand All";
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 8;
            this.menuItem11.Text = "-";
            // 
            // menuViewHideRead
            // 
            this.menuViewHideRead.Index = 9;
            this.menuViewHideRead.Text = "Hide Read Headlines";
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 3;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuCategoryGetHeadlines,
                                                                                       this.menuItem22,
                                                                                       this.menuCategoryMarkRead,
                                                                                       this.menuCategoryMarkUnread,
                                                                                       this.menuItem28,
                                                                                       this.menuCategoryExport});
            this.menuItem10.Text = "Category";
            // 
            // menuCategoryGetHeadlines
            // 
            this.menuCategoryGetHeadlines.Index = 0;
            this.menuCategoryGetHeadlines.Text = "Get New Headlines";
            // 
            // menuItem22
            // 
            this.menuItem22.Index = 1;
            this.menuItem22.Text = "-";
            // 
            // menuCategoryMarkRead
            // 
            this.menuCategoryMarkRead.Index = 2;
            this.menuCategoryMarkRead.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftQ;
            this.menuCategoryMarkRead.Text = "Mark as Read";
            // 
            // menuCategoryMarkUnread
            // 
            this.menuCategoryMarkUnread.Index = 3;
            this.menuCategoryMarkUnread.Text = "Mark as Unread";
            // 
            // menuItem28
            // 
            this.menuItem28.Index = 4;
            this.menuItem28.Text = "-";
            // 
            // menuCategoryExport
            // 
            this.menuCategoryExport.Index = 5;
            this.menuCategoryExport.Text = "Export...";
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 4;
            this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuChannelUpdate,
                                                                                       this.menuItem23,
                                                                                       this.menuChannelMarkRead,
                                                                                       this.menuChannelMarkUnread,
                                                                                       this.menuItem26,
                                                                                       this.menuChannelBrowse,
                                                                                       this.menuChannelValidate});
            this.menuItem13.Text = "Channel";
            // 
            // menuChannelUpdate
            // 
            this.menuChannelUpdate.Index = 0;
            this.menuChannelUpdate.Text = "Get New Headlines";
            // 
            // menuItem23
            // 
            this.menuItem23.Index = 1;
            this.menuItem23.Text = "-";
            // 
            // menuChannelMarkRead
            // 
            this.menuChannelMarkRead.Index = 2;
            this.menuChannelMarkRead.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
            this.menuChannelMarkRead.Text = "Mark as Read";
            // 
            // menuChannelMarkUnread
            // 
            this.menuChannelMarkUnread.Index = 3;
            this.menuChannelMarkUnread.ShowShortcut = false;
            this.menuChannelMarkUnread.Text = "Mark as Unread";
            // 
            // menuItem26
            // 
            this.menuItem26.Index = 4;
            this.menuItem26.Text = "-";
            // 
            // menuChannelBrowse
            // 
            this.menuChannelBrowse.Index = 5;
            this.menuChannelBrowse.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftB;
            this.menuChannelBrowse.Text = "Open in Browser";
            // 
            // menuChannelValidate
            // 
            this.menuChannelValidate.Index = 6;
            this.menuChannelValidate.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftV;
            this.menuChannelValidate.Text = "Validate";
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 5;
            this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuHeadlineRead,
                                                                                       this.menuHeadlineSend,
                                                                                       this.menuHeadlineSendToGroove,
                                                                                       this.menuHeadlineAddComment,
                                                                                       this.menuItem33,
                                                                                       this.menuHeadlineMarkRead,
                                                                                       this.menuHeadlineMarkUnread,
                                                                                       this.menuItem29,
                                                                                       this.menuHeadlineBrowse});
            this.menuItem14.Text = "Headline";
            // 
            // menuHeadlineRead
            // 
            this.menuHeadlineRead.Index = 0;
            this.menuHeadlineRead.Text = "Read Article";
            // 
            // menuHeadlineSend
            // 
            this.menuHeadlineSend.Index = 1;
            this.menuHeadlineSend.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuHeadlineSend.Text = "Send by Email...";
            // 
            // menuHeadlineSendToGroove
            // 
            this.menuHeadlineSendToGroove.Index = 2;
            this.menuHeadlineSendToGroove.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
            this.menuHeadlineSendToGroove.Text = "Send to Groove...";
            // 
            // menuHeadlineAddComment
            // 
            this.menuHeadlineAddComment.Index = 3;
            this.menuHeadlineAddComment.Shortcut = System.Windows.Forms.Shortcut.CtrlT;
            this.menuHeadlineAddComment.Text = "Add Comment...";
            // 
            // menuItem33
            // 
            this.menuItem33.Index = 4;
            this.menuItem33.Text = "-";
            // 
            // menuHeadlineMarkRead
            // 
            this.menuHeadlineMarkRead.Index = 5;
            this.menuHeadlineMarkRead.Text = "Mark as Read";
            // 
            // menuHeadlineMarkUnread
            // 
            this.menuHeadlineMarkUnread.Index = 6;
            this.menuHeadlineMarkUnread.Text = "Mark as Unread";
            // 
            // menuItem29
            // 
            this.menuItem29.Index = 7;
            this.menuItem29.Text = "-";
            // 
            // menuHeadlineBrowse
            // 
            this.menuHeadlineBrowse.Index = 8;
            this.menuHeadlineBrowse.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
            this.menuHeadlineBrowse.Text = "Open in Browser";
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 6;
            this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuNifCreateAccount,
                                                                                       this.menuNifAccountSettings,
                                                                                       this.menuItem17,
                                                                                       this.menuNifSearch,
                                                                                       this.menuNifGotoMyPage});
            this.menuItem12.Text = "NewsIsFree";
            // 
            // menuNifCreateAccount
            // 
            this.menuNifCreateAccount.Index = 0;
            this.menuNifCreateAccount.Text = "Create Trial Account...";
            // 
            // menuNifAccountSettings
            // 
            this.menuNifAccountSettings.Index = 1;
            this.menuNifAccountSettings.Text = "Account settings...";
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 2;
            this.menuItem17.Text = "-";
            // 
            // menuNifSearch
            // 
            this.menuNifSearch.Index = 3;
            this.menuNifSearch.Text = "Browse Channels...";
            // 
            // menuNifGotoMyPage
            // 
            this.menuNifGotoMyPage.Index = 4;
            this.menuNifGotoMyPage.Text = "Go to My Page...";
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 7;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuHelpWelcome,
                                                                                     this.menuGotoTutorials,
                                                                                     this.menuHelpReleaseNotes,
                                                                                     this.menuItem16,
                                                                                     this.menuGoToHomePage,
                                                                                     this.menuHelpCheckUpdates,
                                                                                     this.menuItem18,
                                                                                     this.menuAbout});
            this.menuHelp.Text = "Help";
            // 
            // menuHelpWelcome
            // 
            this.menuHelpWelcome.Index = 0;
            this.menuHelpWelcome.Text = "Welcome...";
            this.menuHelpWelcome.Click += new System.EventHandler(this.OnHelpWelcome);
            // 
            // menuGotoTutorials
            // 
            this.menuGotoTutorials.Index = 1;
            this.menuGotoTutorials.Text = "Tutorials";
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 3;
            this.menuItem16.Text = "-";
            // 
            // menuGoToHomePage
            // 
            this.menuGoToHomePage.Index = 4;
            this.menuGoToHomePage.Text = "Go To Jalberel.example";
            // 
            // menuHelpCheckUpdates
            // 
            this.menuHelpCheckUpdates.Index = 5;
            this.menuHelpCheckUpdates.Text = "Check for Updates...";
            this.menuHelpCheckUpdates.Click += new System.EventHandler(this.OnRequestForUpdates);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 6;
            this.menuItem18.Text = "-";
            // 
            // menuAbout
            // 
            this.menuAbout.Index = 7;
            this.menuAbout.Text = "About NewsDesk...";
            // 
            // newsMenuTail
            // 
            this.newsMenuTail.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuItem20,
                                                                                         this.newsmenuMarkAllRead,
                                                                                         this.menuShowWindow,
                                                                                         this.menuItem2,
                                                                                         this.menuExit});
            this.newsMenuTail.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            // 
            // menuItem20
            // 
            this.menuItem20.Index = 0;
            this.menuItem20.Text = "-";
            // 
            // newsmenuMarkAllRead
            // 
            this.newsmenuMarkAllRead.Index = 1;
            this.newsmenuMarkAllRead.Text = "Mark all read";
            this.newsmenuMarkAllRead.Click += new System.EventHandler(this.newsmenuMarkAllRead_Click);
            // 
            // menuShowWindow
            // 
            this.menuShowWindow.Index = 2;
            this.menuShowWindow.Text = "NewsDesk...";
            this.menuShowWindow.Click += new System.EventHandler(this.OnNewsMenuRestore);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.Index = 4;
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.OnNewsMenuExit);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenu = this.newsMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "NewsMenu";
            this.notifyIcon.Visible = false;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.OnNewsMenuRestore);
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 600000;
            this.refreshTimer.Tick += new System.EventHandler(this.OnRefreshTick);
            // 
            // delayedInit
            // 
            this.delayedInit.Interval = 6000;
            this.delayedInit.Tick += new System.EventHandler(this.OnDelayedInitElapsed);
            // 
            // toolBar
            // 
            this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                       this.tbbNewCategory,
                                                                                       this.tbbNewChannel,
                                                                                       this.tbbSeparator1,
                                                                                       this.tbbGetHeadlines,
                                                                                       this.tbbCancel,
                                                                                       this.tbbSeparator2,
                                                                                       this.tbbCollapseAll,
                                                                                       this.tbbExpandAll,
                                                                                       this.tbbHideRead,
                                                                                       this.tbbSeparator3,
                                                                                       this.tbbAddChannels,
                                                                                       this.tbbImport,
                                                                                       this.tbbExport,
                                                                                       this.tbbSeparator4,
                                                                                       this.tbbValidate,
                                                                                       this.tbbSendLink,
                                                                                       this.tbbAddComment});
            this.toolBar.ButtonSize = new System.Drawing.Size(16, 16);
            this.toolBar.Divider = false;
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Location = new System.Drawing.Point(2, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(788, 26);
            this.toolBar.TabIndex = 2;
            this.toolBar.Wrappable = false;
            // 
            // tbbNewCategory
            // 
            this.tbbNewCategory.ImageIndex = 15;
            this.tbbNewCategory.ToolTipText = "New Category";
            // 
            // tbbNewChannel
            // 
            this.tbbNewChannel.ImageIndex = 16;
            this.tbbNewChannel.ToolTipText = "New Channel";
            // 
            // tbbSeparator1
            // 
            this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbGetHeadlines
            // 
            this.tbbGetHeadlines.ImageIndex = 8;
            this.tbbGetHeadlines.ToolTipText = "Get New Headlines";
            // 
            // tbbCancel
            // 
            this.tbbCancel.ImageIndex = 0;
            this.tbbCancel.ToolTipText = "Cancel Update";
            // 
            // tbbSeparator2
            // 
            this.tbbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbCollapseAll
            // 
            this.tbbCollapseAll.ImageIndex = 2;
            this.tbbCollapseAll.ToolTipText = "Collapse All";
            // 
            // tbbExpandAll
            // 
            this.tbbExpandAll.ImageIndex = 7;
            this.tbbExpandAll.ToolTipText = "Expand All";
            // 
            // tbbHideRead
            // 
            this.tbbHideRead.ImageIndex = 14;
            this.tbbHideRead.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.tbbHideRead.ToolTipText = "Hide Read Headlines";
            // 
            // tbbSeparator3
            // 
            this.tbbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbAddChannels
            // 
            this.tbbAddChannels.ImageIndex = 5;
            this.tbbAddChannels.ToolTipText = "Add Channels";
            // 
            // tbbImport
            // 
            this.tbbImport.ImageIndex = 4;
            this.tbbImport.ToolTipText = "Import";
            // 
            // tbbExport
            // 
            this.tbbExport.ImageIndex = 6;
            this.tbbExport.ToolTipText = "Export Category";
            // 
            // tbbSeparator4
            // 
            this.tbbSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbValidate
            // 
            this.tbbValidate.ImageIndex = 13;
            this.tbbValidate.ToolTipText = "Validate Channel";
            // 
            // tbbSendLink
            // 
            this.tbbSendLink.ImageIndex = 12;
            this.tbbSendLink.ToolTipText = "Send Link";
            // 
            // tbbAddComment
            // 
            this.tbbAddComment.ImageIndex = 3;
            this.tbbAddComment.ToolTipText = "Add Comment";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
            // 
            // fixTimer
            // 
            this.fixTimer.Interval = 2000;
            this.fixTimer.Tick += new System.EventHandler(this.OnFixTimerElapsed);
            // 
            // appUpdater
            // 
            this.appUpdater.ChangeDetectionMode = AppUpdater.ChangeDetectionModes.Version;
            this.appUpdater.Downloader.ValidateAssemblies = true;
            this.appUpdater.Poller.AutoStart = false;
            this.appUpdater.Poller.DownloadOnDetection = false;
            this.appUpdater.Poller.PollInterval = 3600;
            this.appUpdater.UpdateUrl = "http://www.jalberel.example/updates/NewsDesk/UpdateVersion.xml";
            this.appUpdater.OnUpdateDetected += new AppUpdater.AppUpdater.UpdateDetectedEventHandler(this.OnAppUpdateDetected);
            this.appUpdater.OnUpdateComplete += new AppUpdater.AppUpdater.UpdateCompleteEventHandler(this.OnAppUpdated);
            // 
            // menuHelpReleaseNotes
            // 
            this.menuHelpReleaseNotes.Index = 2;
            this.menuHelpReleaseNotes.Text = "Release Notes";
            this.menuHelpReleaseNotes.Click += new System.EventHandler(this.OnHelpReleaseNotes);
            // 
            // NewsDesk
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 453);
            this.Controls.Add(this.newsPage);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.toolBar);
            this.DockPadding.Left = 2;
            this.DockPadding.Right = 2;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(600, 360);
            this.Name = "NewsDesk";
            this.Text = "NewsDesk";
            ((System.ComponentModel.ISupportInitialize)(this.appUpdater)).EndInit();
            this.ResumeLayout(false);

        }

		#region Entry Point

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop on this STA thread until the main form closes; all later work
			// happens in that form's event handlers.
			Application.Run(new NewsDesk());
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Hidden from designer property browsing. Assigning it also toggles the status bar, which
		/// is enabled only while the news page is the active page.
		/// </summary>
		[Browsable(false)]
		private TabPageBase ActivePage
		{
			get {	return activePage; }
			set
			{
				activePage = value;

				// Reference comparison: any other page, or null, disables the status bar.
				if (activePage == this.newsPage)
				{
					statusBar.Enabled = true;
				}
				else
				{
					statusBar.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Directory that holds the executable. It is used for files that ship with the application
		/// (Services.xml, Tips.xml, welcome.rtf), while per-user files live under UserSettingsPath.
		/// </summary>
		private string StartupPath
		{
			get
			{
				return Path.GetDirectoryName(Application.ExecutablePath);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Builds a list of twelve entries: the embedded stop16.bmp resource plus eleven clones, so
		/// each entry is a separate Bitmap object.
		/// </summary>
		private ImageList CreateToolBarImageList()
		{
			ImageList list = new ImageList();

			Bitmap bitmap = new Bitmap(this.GetType(), "stop16.bmp");

			list.Images.Add(bitmap);
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());
			list.Images.Add((Bitmap)bitmap.Clone());

			// Image size and color depth are taken from the loaded bitmap instead of fixed values.
			list.ImageSize = bitmap.Size;
			// GetPixelFormatSize returns bits per pixel, which matches the ColorDepth enum values;
			// a 24-bit bitmap gives 24, which is Depth24Bit.
			list.ColorDepth = (ColorDepth)Image.GetPixelFormatSize(bitmap.PixelFormat);

			return list;
		}

		/// <summary>
		/// Per-user subscriptions take priority. When that file does not exist yet, the default
		/// Services.xml beside the executable seeds the list. SaveSettings later writes to the
		/// per-user path, so the default is read only until the first save.
		/// </summary>
		private Subscriptions LoadSubscriptions(string path)
		{
			FileInfo fi = new FileInfo(path);

			if (!fi.Exists)
			{
				return Subscriptions.FromFile(
					Path.Combine(StartupPath, "Services.xml"));
			}
			else
			{
				return Subscriptions.FromFile(path);
			}
		}

		/// <summary>
		/// Wires up all the application commands with menu items and toolbar buttons.
		/// When creating commands, make sure that the menuitem's Text property is the
		/// null string and the tag property is the name of the command assigned to it.
		/// 
		/// This method is called by the constructor.
		/// </summary>
		protected virtual void InitializeCommandManager()
		{
			// A fresh manager is created on each call. Each command must be registered by name
			// before a Commands[name] lookup, so the Add calls must come before the
			// CommandInstances lines that use them.
			cmdMgr = new CommandManager();

			cmdMgr.Commands.Add(
				new Command("CmdNewService",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.UpdateCommand)));
			// Several update handlers belong to newsPage, so the page's selection state decides
			// whether these items are enabled, not this form.
			cmdMgr.Commands.Add(
				new Command("CmdAddChannels",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateAddChannelsCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdImport",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateImportCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdExportAll",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdProperties",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdatePropertiesCommand)));
			// Cancel has its own execute handler, which disables the command and stops the refresh
			// directly instead of going through the active page.
			cmdMgr.Commands.Add(
				new Command("CmdCancel",
				new Command.ExecuteHandler(this.OnCmdCancel),
				new Command.UpdateHandler(this.newsPage.UpdateCancelCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdGetHeadlines",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateGetHeadlinesCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdMarkAllRead",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateMarkAllCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdMarkAllUnread",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateMarkAllCommand)));

			// CommandInstances ties each command to its menu item and, where one exists, its
			// toolbar button, so both share one execute handler and one enabled state.
			cmdMgr.Commands["CmdNewService"].CommandInstances.Add(
				new object[] {this.menuNewService, this.tbbNewCategory});
			cmdMgr.Commands["CmdAddChannels"].CommandInstances.Add(
				new object[] {this.menuAddChannels, this.tbbAddChannels});
			cmdMgr.Commands["CmdImport"].CommandInstances.Add(
				new object[] {this.menuImport, this.tbbImport});
			cmdMgr.Commands["CmdExportAll"].CommandInstances.Add(
				new object[] {this.menuExportAll});
			cmdMgr.Commands["CmdGetHeadlines"].CommandInstances.Add(
				new object[] {this.menuGetHeadlines, this.tbbGetHeadlines});
			cmdMgr.Commands["CmdProperties"].CommandInstances.Add(
				new object[] {this.menuProperties});
			cmdMgr.Commands["CmdCancel"].CommandInstances.Add(
				new object[] {this.tbbCancel});
			cmdMgr.Commands["CmdMarkAllRead"].CommandInstances.Add(
				new object[] {this.menuFileMarkAllRead});
			cmdMgr.Commands["CmdMarkAllUnread"].CommandInstances.Add(
				new object[] {this.menuFileMarkAllUnread});

			cmdMgr.Commands.Add(
				new Command("CmdDelete",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateDeleteCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdOptions",
				new Command.ExecuteHandler(this.OnCmdOptions),
				new Command.UpdateHandler(this.UpdateCommand)));

			cmdMgr.Commands["CmdDelete"].CommandInstances.Add(
				new object[] {this.menuDelete});
			cmdMgr.Commands["CmdOptions"].CommandInstances.Add(
				new object[] {this.menuOptions});

			cmdMgr.Commands.Add(
				new Command("CmdViewCollapseAll",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdViewExpandAll",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdViewHideRead",
				new Command.ExecuteHandler(this.OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateViewHideReadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdFont",
				new Command.ExecuteHandler(this.OnCmdFont),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdBackColor",
				new Command.ExecuteHandler(this.OnCmdBackColor),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdRestoreDefaults",
				new Command.ExecuteHandler(this.OnCmdRestoreDefaults),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdTogglePreview",
				new Command.ExecuteHandler(this.OnCmdTogglePreview),
				new Command.UpdateHandler(this.UpdateTogglePreviewCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdToggleStatus",
				new Command.ExecuteHandler(this.OnCmdToggleStatus),
				new Command.UpdateHandler(this.UpdateToggleStatusCommand)));
			cmdMgr.Commands["CmdFont"].CommandInstances.Add(
				new object[] {this.menuFont});
			cmdMgr.Commands["CmdBackColor"].CommandInstances.Add(
				new object[] {this.menuBackgroundColor});
			cmdMgr.Commands["CmdRestoreDefaults"].CommandInstances.Add(
				new object[] {this.menuRestoreDefaults});
			cmdMgr.Commands["CmdToggleStatus"].CommandInstances.Add(
				new object[] {this.menuToggleStatus});
			cmdMgr.Commands["CmdTogglePreview"].CommandInstances.Add(
				new object[] {this.menuTogglePreview});
			cmdMgr.Commands["CmdViewHideRead"].CommandInstances.Add(
				new object[] {this.menuViewHideRead, this.tbbHideRead});
			cmdMgr.Commands["CmdViewCollapseAll"].CommandInstances.Add(
				new object[] {this.menuViewCollapseAll, this.tbbCollapseAll});
			cmdMgr.Commands["CmdViewExpandAll"].CommandInstances.Add(
				new object[] {this.menuViewExpandAll, this.tbbExpandAll});

			// These four commands share OnNifCommand, which tells them apart by cmd.Tag; the names
			// here must match its case labels.
			string[] nifCommands = {
					"CmdNifCreateAccount", "CmdNifAccountSettings",
					"CmdNifGotoMyPage", "CmdNifSearch" };
			foreach(string name in nifCommands)
			{
				cmdMgr.Commands.Add(
					new Command(name,
					new Command.ExecuteHandler(this.OnNifCommand),
					new Command.UpdateHandler(this.UpdateCommand)));
			}
			cmdMgr.Commands["CmdNifCreateAccount"].CommandInstances.Add(
				new object[] {this.menuNifCreateAccount});
			cmdMgr.Commands["CmdNifAccountSettings"].CommandInstances.Add(
				new object[] {this.menuNifAccountSettings});
			cmdMgr.Commands["CmdNifGotoMyPage"].CommandInstances.Add(
				new object[] {this.menuNifGotoMyPage});
			cmdMgr.Commands["CmdNifSearch"].CommandInstances.Add(
				new object[] {this.menuNifSearch});

			cmdMgr.Commands.Add(
				new Command("CmdAbout",
				new Command.ExecuteHandler(this.OnCmdAbout),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdGotoTutorials",
				new Command.ExecuteHandler(this.OnCmdGotoTutorials),
				new Command.UpdateHandler(this.UpdateCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdGotoHomePage",
				new Command.ExecuteHandler(this.OnCmdGotoHomePage),
				new Command.UpdateHandler(this.UpdateCommand)));

			cmdMgr.Commands["CmdAbout"].CommandInstances.Add(
				new object[] {this.menuAbout});
			cmdMgr.Commands["CmdGotoHomePage"].CommandInstances.Add(
				new object[] {this.menuGoToHomePage});
			cmdMgr.Commands["CmdGotoTutorials"].CommandInstances.Add(
				new object[] {this.menuGotoTutorials});

			// The same manager receives the category, channel and headline groups. OnCommand
			// executes all of them, and newsPage decides whether each is enabled.
			InitializeCategoryCommands(cmdMgr);
			InitializeChannelCommands(cmdMgr);
			InitializeHeadlineCommands(cmdMgr);
		}

		/// <summary>
		/// Category commands. New Channel and Export also drive the tbbNewChannel and tbbExport
		/// buttons.
		/// </summary>
		private void InitializeCategoryCommands(CommandManager cmdMgr)
		{
			cmdMgr.Commands.Add(
				new Command("CmdCategoryNewChannel",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateCategoryNewChannelCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdCategoryGetHeadlines",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateCategoryGetHeadlinesCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdCategoryMarkRead",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateCategoryMarkReadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdCategoryMarkUnread",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateCategoryMarkUnreadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdCategoryExport",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateCategoryExportCommand)));

			cmdMgr.Commands["CmdCategoryNewChannel"].CommandInstances.Add(
				new object[] {this.menuCategoryNewChannel, this.tbbNewChannel});
			cmdMgr.Commands["CmdCategoryGetHeadlines"].CommandInstances.Add(
				new object[] {this.menuCategoryGetHeadlines});
			cmdMgr.Commands["CmdCategoryMarkRead"].CommandInstances.Add(
				new object[] {this.menuCategoryMarkRead});
			cmdMgr.Commands["CmdCategoryMarkUnread"].CommandInstances.Add(
				new object[] {this.menuCategoryMarkUnread});
			cmdMgr.Commands["CmdCategoryExport"].CommandInstances.Add(
				new object[] {this.menuCategoryExport, this.tbbExport});
		}

		/// <summary>
		/// Channel commands. Only Validate has a toolbar button (tbbValidate).
		/// </summary>
		private void InitializeChannelCommands(CommandManager cmdMgr)
		{
			cmdMgr.Commands.Add(
				new Command("CmdChannelGetHeadlines",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateChannelGetHeadlinesCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdChannelMarkRead",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateChannelMarkReadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdChannelMarkUnread",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateChannelMarkUnreadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdChannelBrowse",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateChannelBrowseCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdChannelValidate",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateChannelValidateCommand)));

			cmdMgr.Commands["CmdChannelGetHeadlines"].CommandInstances.Add(
				new object[] {this.menuChannelUpdate});
			cmdMgr.Commands["CmdChannelMarkRead"].CommandInstances.Add(
				new object[] {this.menuChannelMarkRead});
			cmdMgr.Commands["CmdChannelMarkUnread"].CommandInstances.Add(
				new object[] {this.menuChannelMarkUnread});
			cmdMgr.Commands["CmdChannelBrowse"].CommandInstances.Add(
				new object[] {this.menuChannelBrowse});
			cmdMgr.Commands["CmdChannelValidate"].CommandInstances.Add(
				new object[] {this.menuChannelValidate, this.tbbValidate});
		}

		/// <summary>
		/// Headline commands. Send and Add Comment also drive the tbbSendLink and tbbAddComment
		/// buttons.
		/// </summary>
		private void InitializeHeadlineCommands(CommandManager cmdMgr)
		{
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineRead",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineReadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineSend",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineSendCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineSendToGroove",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineSendToGrooveCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineMarkRead",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineMarkReadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineMarkUnread",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineMarkUnreadCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineAddComment",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineAddCommentCommand)));
			cmdMgr.Commands.Add(
				new Command("CmdHeadlineBrowse",
				new Command.ExecuteHandler(OnCommand),
				new Command.UpdateHandler(this.newsPage.UpdateHeadlineBrowseCommand)));

			cmdMgr.Commands["CmdHeadlineRead"].CommandInstances.Add(
				new object[] {this.menuHeadlineRead});
			cmdMgr.Commands["CmdHeadlineSend"].CommandInstances.Add(
				new object[] {this.menuHeadlineSend, this.tbbSendLink});
			cmdMgr.Commands["CmdHeadlineSendToGroove"].CommandInstances.Add(
				new object[] {this.menuHeadlineSendToGroove});
			cmdMgr.Commands["CmdHeadlineMarkRead"].CommandInstances.Add(
				new object[] {this.menuHeadlineMarkRead});
			cmdMgr.Commands["CmdHeadlineMarkUnread"].CommandInstances.Add(
				new object[] {this.menuHeadlineMarkUnread});
			cmdMgr.Commands["CmdHeadlineAddComment"].CommandInstances.Add(
				new object[] {this.menuHeadlineAddComment, this.tbbAddComment});
			cmdMgr.Commands["CmdHeadlineBrowse"].CommandInstances.Add(
				new object[] {this.menuHeadlineBrowse});
		}

		/// <summary>
		/// Update handler for commands available in any state: it enables the command without
		/// looking at any selection.
		/// </summary>
		public void UpdateCommand(Command cmd)
		{
			cmd.Enabled = true;
		}

		/// <summary>
		/// Keeps the Preview item checked and greyed out, so it cannot be toggled.
		/// </summary>
		public void UpdateTogglePreviewCommand(Command cmd)
		{
			cmd.Checked = true;
			cmd.Enabled = false;
		}

		/// <summary>
		/// Reads preferences, which stays null until OnLoad loads it; OnLoad calls ProcessUpdates
		/// only after that assignment.
		/// </summary>
		public void UpdateToggleStatusCommand(Command cmd)
		{
			cmd.Checked = preferences.IsStatusVisible;
			cmd.Enabled = true;
		}

		/// <summary>
		/// Generic execute handler: forwards the command to the active page, which OnLoad and
		/// OnSelectedTabChanged set to newsPage.
		/// </summary>
		public void OnCommand(Command cmd)
		{
			this.ActivePage.OnCommand(cmd);
		}

		public void OnNifCommand(Command cmd)
		{
			switch (cmd.Tag)
			{
				case "CmdNifCreateAccount":
				{
					// Remembering the earlier state means a refresh is forced only when this
					// dialog turned the account from inactive to active.
					bool oldValue = NewsIsFree.Account.Active;
					NifCreateAccountDialog dlg = new NifCreateAccountDialog();
					dlg.ShowDialog(this);
					if (NewsIsFree.Account.Active && !oldValue)
					{
						ForceNewsIsFreeChannelsToUpdate();
					}
					break;
				}
				case "CmdNifSearch":
				{
					InternetBrowser.Open(NewsIsFree.SearchUrl);
					break;
				}
				case "CmdNifGotoMyPage":
				{
					InternetBrowser.Open(NewsIsFree.MyPage);
					break;
				}
				case "CmdNifAccountSettings":
				{
					NifAccountDialog dlg = new NifAccountDialog();
					// After the settings dialog, a refresh is forced whenever the user confirmed
					// and the account is active, even if it was already active before.
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						if (NewsIsFree.Account.Active)
						{
							ForceNewsIsFreeChannelsToUpdate();
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Marks the affected channels and then starts a full refresh. The refresh covers every
		/// channel (null) and passes true, the same flag used for refreshes the user asks for.
		/// </summary>
		private void ForceNewsIsFreeChannelsToUpdate()
		{
			foreach (RssService service in subscriptions.Services)
			{
				foreach (RssChannel channel in service.Channels)
				{
					// Only channels with a nonzero NewsIsFreeId are touched. Their stored
					// last-modified time is reset to DateTime.MinValue, the earliest possible
					// value.
					if (channel.NewsIsFreeId != 0)
						channel.HttpLastModified = DateTime.MinValue;
				}
			}
			this.newsPage.UpdateHeadlines(null, true);
		}

		public void OnCmdOptions(Command cmd)
		{
			// The dialog edits the shared Preferences object. Global settings and the page are
			// reapplied after it closes, whichever button closed it.
			OptionsDialog dlg = new OptionsDialog();
			dlg.Preferences = this.preferences;
			// Owned by this form, so it stays in front of it and is minimized with it.
			this.AddOwnedForm(dlg);
			dlg.ShowDialog();
			UpdateGlobalSettings();
			this.newsPage.UpdateForm();
		}

		public void OnCmdTogglePreview(Command cmd)
		{

		}

		public void OnCmdToggleStatus(Command cmd)
		{
			// The stored flag is toggled first and then copied to the control, so the visible bar
			// and UpdateToggleStatusCommand's checkmark agree.
			preferences.IsStatusVisible = !preferences.IsStatusVisible;
			statusBar.Visible = preferences.IsStatusVisible;
		}

		public void OnCmdFont(Command cmd)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font = preferences.General.Font;
			dlg.Color = preferences.General.TextColor;
			dlg.ShowColor = true;
			// Only an OK result writes the font and color back; newsPage.Initialize then
			// re-renders with the new values.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				preferences.General.Font = dlg.Font;
				preferences.General.TextColor = dlg.Color;
				this.newsPage.Initialize();
			}
		}

		public void OnCmdBackColor(Command cmd)
		{
			ColorDialog dlg = new ColorDialog();
			dlg.Color = preferences.General.BackColor;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				preferences.General.BackColor = dlg.Color;
				this.newsPage.Initialize();
			}
		}

		public void OnCmdRestoreDefaults(Command cmd)
		{
			// Order matters. Defaults are restored first, then the proxy, timeouts and refresh
			// timer are reapplied from them, and finally the page re-reads its appearance.
			preferences.RestoreDefaults();
			UpdateGlobalSettings();
			this.newsPage.Initialize();
		}

		public void OnCmdGotoTutorials(Command cmd)
		{
			InternetBrowser.Open(preferences,
				"http://www.jalberel.example/Tutorial/");
		}

		public void OnCmdGotoHomePage(Command cmd)
		{
			InternetBrowser.Open(preferences,
				"http://www.jalberel.example/");
		}

		public void OnCmdAbout(Command cmd)
		{
			AboutDialog dlg = new AboutDialog();
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Disables the command at once, so the Cancel button greys out while the page stops; on
		/// later updates UpdateCancelCommand decides again.
		/// </summary>
		public void OnCmdCancel(Command cmd)
		{
			cmd.Enabled = false;
			this.newsPage.CancelHeadlineRefresh();
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Initializes the application, including:
		/// Settings
		/// Subscriptions
		/// 
		/// Updates UI
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Migration runs before base.OnLoad and before any file under UserSettingsPath is
			// read, so the loads below read files after migration.
			SettingsUpdater.MigrateSettings(UserSettingsPath);
			
			base.OnLoad (e);

			Cursor.Current = Cursors.AppStarting;
			this.ShowStatus("Restoring settings...");

			// Load settings
			this.preferences = Preferences.FromFile(Path.Combine(UserSettingsPath, "Preferences.xml"));
			// Falls back to the shipped defaults when the user has no subscriptions file yet.
			this.subscriptions = LoadSubscriptions(Path.Combine(UserSettingsPath, "Subscriptions.xml"));
			// The result is not stored here; other code reaches the account through
			// NewsIsFree.Account, and SaveSettings writes it back with NewsIsFreeAccount.ToFile.
			NewsIsFreeAccount.FromFile(Path.Combine(UserSettingsPath, "NewsIsFree.xml"));
			TipFactory.LoadFromFile(Path.Combine(StartupPath, "Tips.xml"));

			this.statusBar.Visible = this.preferences.IsStatusVisible;
			// The page is given the loaded preferences and subscriptions before it is configured
			// and initialized.
			this.newsPage.Prefs = this.preferences;
			this.newsPage.Subs = this.subscriptions;
			this.newsPage.ConfigureStatusBar(this.statusBar);
			this.newsPage.ConfigureCommands(cmdMgr);
			this.newsPage.Initialize();
			// Both refresh events recompute the tray icon; Refreshed also updates the title's
			// unread count through UpdateForm.
			this.newsPage.RefreshStarted +=
				new NewsPage.RefreshEventHandler(OnNewsRefreshStarted);
			this.newsPage.Refreshed += 
				new NewsPage.RefreshEventHandler(OnNewsRefreshed);

			// Set before ProcessUpdates so that OnCommand has a page to forward to.
			this.ActivePage = this.newsPage;

			Cursor.Current = Cursors.Default;

			// Skipped in the designer, where no timers, listeners, proxy dialogs or welcome dialog
			// should start.
			if(!this.DesignMode)
			{
				// This is a 'meta' function that basically updates all UI elements
				// like toolbar buttons, menu items.  It should always be called after
				// the 'Preferences' and 'Subscriptions' objects are initialized.
				UpdateGlobalSettings();
				cmdMgr.ProcessUpdates();

				// Both one-shot timers start here: the delayed start runs after six seconds, the
				// tray check after two.
				this.delayedInit.Enabled = true;
				this.fixTimer.Enabled = true;
				if(this.preferences.General.RefreshAutomatically)
				{
					// The preference interval replaces the designer's ten minutes before the timer
					// is enabled.
					this.refreshTimer.Interval =
						this.preferences.General.RefreshIntervalAsMilliseconds();
					this.refreshTimer.Enabled = true;
				}

				// The welcome dialog's checkbox result is written back into this same preference.
				if (this.preferences.ShowWelcomeAtStartup)
				{
					this.ShowWelcomeMessage();
				}
			}
		}

		/// <summary>
		/// This runs before child controls see the key because KeyPreview is true. Space and Escape
		/// are marked handled in every case, so Space is consumed even when the preference is off.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Space:
				{
					if (this.preferences.General.SpaceKeySelectsNextUnread)
					{
						this.newsPage.SelectNextUnread();
					}
					e.Handled = true;
					break;
				}
				case Keys.Escape:
				{
					this.newsPage.CancelHeadlineRefresh();
					e.Handled = true;
					break;
				}
					// Refresh headlines
				case Keys.F5:
				{
					// Same full refresh, with the flag true, that Get All New Headlines offers
					// through its F5 menu shortcut.
					this.newsPage.UpdateHeadlines(null, true);
					e.Handled = true;
					break;
				}
				default:
				{
					base.OnKeyUp (e);
					break;
				}
			}
		}

		/// <summary>
		/// Restores the plain title, dropping any unread count UpdateForm added, and enables the
		/// command manager while the form is active.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);

			this.Text = Application.ProductName;
			this.cmdMgr.Enabled = true;
		}
		/// <summary>
		/// UpdateForm shows the unread count only if the window is minimized; the command manager
		/// stays disabled while another window is active.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate (e);

			this.UpdateForm();
			this.cmdMgr.Enabled = false;
		}
		/// <summary>
		/// preferences is null until OnLoad, and resizes happen earlier during designer setup,
		/// hence the null check. Minimizing hides the window in the tray only when the tray menu is
		/// enabled.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			if(WindowState == FormWindowState.Minimized &&
				this.preferences != null &&
				this.preferences.NewsMenu.ShowNewsMenu)
			{
				MinimizeToTaskBar();
			}
		}

		/// <summary>
		/// Settings are saved on every close request, before base.OnClosing raises Closing, so they
		/// are saved even if a handler then cancels the close.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			SaveSettings();
			base.OnClosing (e);
		}

		protected override void OnClosed(EventArgs e)
		{
			// The tray icon is removed and the field cleared when the window closes.
			this.notifyIcon.Remove();
			this.notifyIcon = null;
			
			base.OnClosed (e);
		}

		private void OnFileClose(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only the news tab maps to a page; other selections leave ActivePage unchanged.
		/// </summary>
		private void OnSelectedTabChanged(object sender, EventArgs e)
		{
			if (this.tabControl.SelectedTab == this.newsTab)
			{
				this.ActivePage = this.newsPage;
			}
		}

		/// <summary>
		/// Each of the four icon properties loads its embedded .ico resource on first access and
		/// returns the cached instance afterwards.
		/// </summary>
		private Icon NewsMenuRefreshIcon
		{
			get
			{
				if (_newsmenuRefreshIcon==null)
				{
					_newsmenuRefreshIcon=new Icon(this.GetType(),"newsdesk2refresh.ico");
				}
				return _newsmenuRefreshIcon;
			}
		}

		private Icon NewsMenuRefreshUnreadIcon
		{
			get
			{
				if (_newsmenuRefreshUnreadIcon==null)
				{
					_newsmenuRefreshUnreadIcon=new Icon(this.GetType(),"newsdesk2refreshunread.ico");
				}
				return _newsmenuRefreshUnreadIcon;
			}
		}

		private Icon NewsMenuUnreadIcon
		{
			get
			{
				if (_newsmenuUnreadIcon==null)
				{
					_newsmenuUnreadIcon=new Icon(this.GetType(),"newsdesk2unread.ico");
				}
				return _newsmenuUnreadIcon;
			}
		}

		private Icon NewsMenuNormalIcon
		{
			get
			{
				if (_newsmenuNormalIcon==null)
				{
					_newsmenuNormalIcon=new Icon(this.GetType(),"newsdesk2normal.ico");
				}
				return _newsmenuNormalIcon;
			}
		}

		private void OnNewsRefreshStarted(object sender, NewsPage.RefreshEventArgs e)
		{
			this.ChangeNewsMenuIcon();
		}

		private void OnNewsRefreshed(object sender, NewsPage.RefreshEventArgs e)
		{
			this.ChangeNewsMenuIcon();
			this.UpdateForm();
		}

		/// <summary>
		/// Picks one of four tray icons from two flags. A running refresh with unread headlines
		/// gives the refresh-unread icon, and a running refresh with none gives the refresh icon.
		/// When idle, unread headlines give the unread icon; otherwise the normal icon is used.
		/// </summary>
		private void ChangeNewsMenuIcon()
		{
			if (newsPage.RefreshInProgress)
			{
				if (newsPage.HasUnreadHeadlines)
				{
					notifyIcon.Icon = this.NewsMenuRefreshUnreadIcon;
				}
				else
				{
					notifyIcon.Icon = this.NewsMenuRefreshIcon;
				}
			}
			else if (newsPage.HasUnreadHeadlines)
			{
				notifyIcon.Icon = this.NewsMenuUnreadIcon;
			}
			else
			{
				notifyIcon.Icon = this.NewsMenuNormalIcon;
			}
		}

		/// <summary>
		/// Performs extra intialization that is not required for presenting the form
		/// to the user but should be done in the background.  The elapsed time of the
		/// 'Tick' event on this timer should be less than the (user configurable) refresh
		/// interval of the RSS feeds.
		/// </summary>
		private void OnDelayedInitElapsed(object sender, EventArgs e)
		{
			// Disabled and disposed first, so this body runs once.
			delayedInit.Enabled = false;
			delayedInit.Dispose();

			// Starts whichever local HTTP listeners the preferences allow; the method returns at
			// once when web subscriptions are off.
			StartHttpListeners();

			// Background refresh of all channels with the flag false, the value the refresh timer
			// also uses.
			this.newsPage.UpdateHeadlines(null, false);

			// Update polling begins only here, since the designer left AutoStart false. The first
			// poll waits 300 and later polls wait 3600, in the poller's units.
			appUpdater.Poller.InitialPollInterval = 300;
			appUpdater.Poller.PollInterval = 3600;
			appUpdater.Poller.Start();
		}

		private void OnNewsMenuPopup(object sender, EventArgs e)
		{
			// The menu is rebuilt on every popup, so it reflects the current subscriptions, read
			// states and preferences.
			this.newsMenu.MenuItems.Clear();

			foreach(RssService service in subscriptions.Services)
			{
				foreach(RssChannel channel in service.Channels)
				{
					RssEntityCollection headlines;
					// Filtering takes precedence and receives ShowUnreadOnly itself. Without
					// filtering, ShowUnreadOnly selects the unread items; otherwise all items are
					// listed.
					if (preferences.NewsMenu.FilterHeadlines)
					{
						headlines = channel.GetFilteredItems(
							preferences.NewsMenu.FilterAgeGroup,
							preferences.NewsMenu.FilterKeywords,
							preferences.NewsMenu.ShowUnreadOnly);
					}
					else if (preferences.NewsMenu.ShowUnreadOnly)
					{
						headlines = channel.GetUnreadItems();
					}
					else
					{
						headlines = channel.Items;
					}
					// One submenu per channel, titled with the channel title; it is added to the
					// tray menu only if it ends up with items.
					MenuItem channelNode = new MenuItem(channel.Title);
					
					// Example: a channel listing three headlines, one unread, gets three items
					// with only the unread one radio-checked, followed by a separator and Mark all
					// read. With none unread, that trailer is left out.
					if(headlines.Count > 0)
					{
						bool showMarkRead = false;
						foreach(RssItem item in headlines)
						{
							if (item.Unread)
							{
								showMarkRead=true;
							}
							// The item text comes from AnnotatedTitle, using the age-display and
							// length settings of the tray menu.
							string title = item.AnnotatedTitle(preferences.NewsMenu.ShowHeadlineAge,preferences.NewsMenu.HeadlineMenuLength);
							TaggedMenuItem mi = new TaggedMenuItem(title,
								new EventHandler(OnNewsMenuRead),
								item);
							// The check mark, drawn as a radio dot, marks unread headlines.
							mi.Checked = item.Unread;
							mi.RadioCheck = true;
							// Headlines without a link are shown disabled, since clicking an item
							// opens its link in the browser.
							if(item.Link == null || item.Link == string.Empty)
							{
								mi.Enabled = false;
							}
							channelNode.MenuItems.Add(mi);
						}
						if (showMarkRead)
						{
							channelNode.MenuItems.Add("-");
							TaggedMenuItem markRead = new TaggedMenuItem("Mark all read",new EventHandler(OnNewsMenuMarkRead),channel);
							channelNode.MenuItems.Add(markRead);
						}
					}
					else if(!preferences.NewsMenu.ShowUnreadOnly)
					{
						// An empty channel offers Refresh only when read headlines are shown too;
						// in unread-only mode it contributes nothing.
						TaggedMenuItem mi = new TaggedMenuItem("Refresh...",
							new EventHandler(this.OnNewsMenuRefresh), channel);
						channelNode.MenuItems.Add(mi);
					}
					if(channelNode.MenuItems.Count > 0)
					{
						this.newsMenu.MenuItems.Add(channelNode);
					}
				}
			}
			// When no channel added anything, a single Refresh item with a null tag refreshes all
			// channels.
			if (this.newsMenu.MenuItems.Count == 0)
			{
				TaggedMenuItem refreshItem = new TaggedMenuItem("Refresh...", new EventHandler(this.OnNewsMenuRefresh), null);
				this.newsMenu.MenuItems.Add(refreshItem);
			}
			// Appends the fixed tail (separator, Mark all read, window restore, Exit) after the
			// per-channel items.
			this.newsMenu.MergeMenu(newsMenuTail);
		}

		protected void OnNewsMenuRead(object sender, EventArgs e)
		{
			TaggedMenuItem mi = sender as TaggedMenuItem;
			if(mi.Tag is RssItem)
			{
				RssItem item = mi.Tag as RssItem;
				// The headline is marked read only when the browser call reports success.
				if (InternetBrowser.Open(preferences, item.Link))
				{
					item.Unread=false;
				}
			}
		}

		protected void OnNewsMenuMarkRead(object sender, EventArgs e)
		{
			TaggedMenuItem mi = sender as TaggedMenuItem;
			if ((mi.Tag != null) && (mi.Tag is RssChannel))
			{
				RssChannel channel = mi.Tag as RssChannel;
				channel.MarkRead();
				// The tray icon is recomputed because the unread state may have changed.
				ChangeNewsMenuIcon();
			}
		}

		protected void OnNewsMenuRefresh(object sender, EventArgs e)
		{
			TaggedMenuItem mi = sender as TaggedMenuItem;

			// A null tag refreshes all channels, and a channel tag refreshes only that channel;
			// any other tag does nothing.
			if(mi.Tag == null)
			{
				this.newsPage.UpdateHeadlines(null, true);
			}
			else if(mi.Tag is RssChannel)
			{
				this.newsPage.UpdateHeadlines(mi.Tag as RssChannel, true);
			}
		}

		private void OnNewsMenuRestore(object sender, EventArgs e)
		{
			RestoreFromTaskBar();
		}

		/// <summary>
		/// Fired when the user clicks Exit on the Newsmenu context menu
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event object.</param>
		protected void OnNewsMenuExit(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Handler for the HTTP workers' AutoSubscribe event; a null channel is ignored. After OK,
		/// a new category is added to the subscriptions before the channel is appended to the
		/// chosen one, and the page then redraws and selects the new channel.
		/// </summary>
		private void OnAutoSubscribe(RssChannel channel)
		{
			if(channel != null)
			{
				WebSubscribeDialog dlg = new WebSubscribeDialog(
					channel, this.subscriptions.Services);
				if(dlg.ShowDialog(this) == DialogResult.OK)
				{
					if(dlg.IsNewService)
					{
						this.subscriptions.Services.Add(dlg.Service);
					}

					dlg.Service.Channels.Add(channel);
					this.newsPage.UpdateForm();
					this.newsPage.SelectChannel(dlg.Service, channel);
				}
			}
		}

		private void OnHttpWorkerCompleted(object sender, EventArgs e)
		{
		}

		private void OnHttpWorkerFailed(object sender, ThreadExceptionEventArgs e)
		{
		}

		/// <summary>
		/// Nothing starts unless web subscriptions are accepted. Each enabled emulation then gets
		/// its own worker on its own port, wired to the same three handlers. Workers that are not
		/// started keep their null fields, which StopHttpListeners checks.
		/// </summary>
		private void StartHttpListeners()
		{
			if(!this.preferences.WebSubscribe.AcceptWebSubscriptions)
			{
				return;
			}

			// Example: with only the RadioUserland flag set, one worker listens on 5335 and the
			// other two fields stay null.
			if(this.preferences.WebSubscribe.EmulateRadioUserLand)
			{
				this.httpWorker5335 = 
					new HttpWorker(this, 5335);
				this.httpWorker5335.AutoSubscribe +=
					new HttpWorker.AutoSubscribeEvent(this.OnAutoSubscribe);
				this.httpWorker5335.Completed +=
					new EventHandler(this.OnHttpWorkerCompleted);
				this.httpWorker5335.Failed +=
					new ThreadExceptionEventHandler(this.OnHttpWorkerFailed);
				this.httpWorker5335.Start();
			}
			if(this.preferences.WebSubscribe.EmulateAmphetaDesk)
			{
				this.httpWorker8888 = 
					new HttpWorker(this, 8888);
				this.httpWorker8888.AutoSubscribe +=
					new HttpWorker.AutoSubscribeEvent(this.OnAutoSubscribe);
				this.httpWorker8888.Completed +=
					new EventHandler(this.OnHttpWorkerCompleted);
				this.httpWorker8888.Failed +=
					new ThreadExceptionEventHandler(this.OnHttpWorkerFailed);
				this.httpWorker8888.Start();
			}
			if(this.preferences.WebSubscribe.EmulateHeadlineViewer)
			{
				this.httpWorker8900 = 
					new HttpWorker(this, 8900);
				this.httpWorker8900.AutoSubscribe +=
					new HttpWorker.AutoSubscribeEvent(this.OnAutoSubscribe);
				this.httpWorker8900.Completed +=
					new EventHandler(this.OnHttpWorkerCompleted);
				this.httpWorker8900.Failed +=
					new ThreadExceptionEventHandler(this.OnHttpWorkerFailed);
				this.httpWorker8900.Start();
			}
		}

		/// <summary>
		/// All running workers are cancelled first and only then awaited, so they wind down
		/// together instead of each cancel waiting for the previous worker to finish.
		/// </summary>
		private void StopHttpListeners()
		{
			if(this.httpWorker5335 != null)
			{
				this.httpWorker5335.Cancel();
			}
			if(this.httpWorker8888 != null)
			{
				this.httpWorker8888.Cancel();
			}
			if(this.httpWorker8900 != null)
			{
				this.httpWorker8900.Cancel();
			}

			if(this.httpWorker5335 != null)
			{
				this.httpWorker5335.WaitUntilDone();
			}
			if(this.httpWorker8888 != null)
			{
				this.httpWorker8888.WaitUntilDone();
			}
			if(this.httpWorker8900 != null)
			{
				this.httpWorker8900.WaitUntilDone();
			}
		}

		/// <summary>
		/// When minimized, the title carries the unread count: five unread headlines give
		/// ProductName followed by " - 5 unread". Any other window state shows the plain product
		/// name.
		/// </summary>
		private void UpdateForm()
		{
			switch(WindowState)
			{
				case FormWindowState.Minimized:
				{
					this.Text = Application.ProductName + " - " +
						this.newsPage.UnreadCount + " unread";
					break;
				}
				default:
				{
					this.Text = Application.ProductName;
					break;
				}
			}
		}

		/// <summary>
		/// A null text resets the message panel to Ready.
		/// </summary>
		private void ShowStatus(string text)
		{
			if(text != null)
			{
				this.statusBar.MessagePanel.Text = text;
			}
			else
			{
				this.statusBar.MessagePanel.Text = "Ready";
			}
		}

		/// <summary>
		/// When the page is busy, this tick skips both the save and the refresh, and the next tick
		/// tries again. The garbage collection below runs on every tick either way.
		/// </summary>
		private void OnRefreshTick(object sender, EventArgs e)
		{
			if(!this.newsPage.IsBusy)
			{
				// Don't do a refresh while the newspage is doing other stuff
				this.SaveSettings();

				this.newsPage.UpdateHeadlines(null, false);
			}

			// Explicitly free up unused memory.
			GC.Collect();
			// Collect, wait for finalizers, then collect again, so objects released by finalizers
			// are reclaimed in the same tick.
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}

		/// <summary>
		/// Writes the three per-user files that OnLoad reads, under the same names; it is called on
		/// close and before each timed refresh.
		/// </summary>
		private void SaveSettings()
		{
			Preferences.ToFile(Path.Combine(UserSettingsPath, "Preferences.xml"),
				this.preferences);
			Subscriptions.ToFile(Path.Combine(UserSettingsPath, "Subscriptions.xml"),
				this.subscriptions);
			NewsIsFreeAccount.ToFile(Path.Combine(UserSettingsPath, "NewsIsFree.xml"));
		}

		/// <summary>
		/// Three cases: use the system default proxy, use an explicit host and port, or, when
		/// credentials are needed, show a login dialog built from the connection settings. In the
		/// last case the dialog appears every time UpdateGlobalSettings runs: at startup, after
		/// Options and after Restore defaults.
		/// </summary>
		private void SetGlobalProxy()
		{
			if(this.preferences.Connection.UseDefaultProxy)
			{
				ProxyManager.EnableDefaultProxy();
			}
			else if(!this.preferences.Connection.ProxyRequiresCredentials)
			{
				ProxyManager.EnableProxy(
					this.preferences.Connection.HttpProxyHost,
					this.preferences.Connection.HttpProxyPort);
			}
			else
			{
				ProxyServerLoginDialog dlg =
					new ProxyServerLoginDialog(this.preferences.Connection);
				this.AddOwnedForm(dlg);

				dlg.ShowDialog(this);
			}
		}

		private void ShowWelcomeMessage()
		{
			// Path is built by appending the file name with a backslash to the executable's
			// directory.
			string welcomeFile = StartupPath + @"\welcome.rtf";
			
			// A missing file shows nothing. FileNotFoundException is still caught in case the file
			// disappears between this check and the open.
			if (false == File.Exists(welcomeFile))
			{
				return;
			}

			try
			{
				StreamReader sr = new StreamReader(welcomeFile);
				string welcomeText = sr.ReadToEnd();
				sr.Close();
				// The dialog starts from the current preference, and its checkbox value is stored
				// back after it closes.
				WelcomeDialog dlg = new WelcomeDialog(welcomeText, preferences.ShowWelcomeAtStartup);
				dlg.ShowDialog();
				preferences.ShowWelcomeAtStartup = dlg.ShowOnStartup;
			}
			catch (FileNotFoundException)
			{
			}
		}

		private void OnHelpWelcome(object sender, EventArgs e)
		{
			this.ShowWelcomeMessage();
		}

		/// <summary>
		/// Reapplies settings that live outside the form: the proxy, the parser's request timeout
		/// and HTTP version, and the refresh timer.
		/// </summary>
		private void UpdateGlobalSettings()
		{
			this.SetGlobalProxy();

			NewsParser.RequestTimeout = this.preferences.Connection.HttpTimeout;
			NewsParser.UseHttp1 = this.preferences.Connection.ProxyRequiresHttp1;

			refreshTimer.Enabled = this.preferences.General.RefreshAutomatically;

			if(refreshTimer.Enabled)
			{
				int interval = this.preferences.General.RefreshIntervalAsMilliseconds();
				// The timer is restarted only when the interval changed. Moving from 600000 to
				// 1800000 ms disables it, sets the new interval and re-enables it, so the
				// countdown starts over; an unchanged interval keeps the running countdown.
				if(refreshTimer.Interval != interval)
				{
					refreshTimer.Enabled = false;
					refreshTimer.Interval = interval;
					refreshTimer.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Minimizes NewsDesk to the system tray
		/// </summary>
		protected void MinimizeToTaskBar()
		{
			// The icon is made visible and given its current state before the window hides, so the
			// user has it once the window disappears.
			this.notifyIcon.Visible = true;
			ChangeNewsMenuIcon();
			this.Visible = false;

			if(this.preferences.ShowNewsMenuIntroBalloon)
			{
				// Do balloon only the first time the form minimizes.
				this.notifyIcon.ShowBalloon(
					"NewsMenu is ready",
					"Right-click this icon to check headlines. Double-click to return to NewsDesk.",
					NotifyIconEx.NotifyInfoFlags.Info,
					1000);
				// SaveSettings persists this flag, so the balloon does not return on later runs
				// either.
				this.preferences.ShowNewsMenuIntroBalloon = false;
			}
		}

		/// <summary>
		/// Restores NewsDesk from the system tray.
		/// </summary>
		protected void RestoreFromTaskBar()
		{
			// Hides the tray icon, shows the window again and returns it to the normal state.
			notifyIcon.Visible = false;
			this.Visible = true;
			this.WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// Fixes for a minimization problem at startup.  If the user had the form minimized
		/// when the app closed, then the app started to load but would dissapear.
		/// </summary>
		private void OnFixTimerElapsed(object sender, EventArgs e)
		{
			// Disabled and disposed so it runs once. A window still minimized 2000 ms after load,
			// with the tray menu enabled, moves into the tray.
			fixTimer.Enabled = false;
			fixTimer.Dispose();

			// If the form is still minimized shortly after startup,
			// move it to the system tray.
			if (WindowState == FormWindowState.Minimized &&
				this.preferences.NewsMenu.ShowNewsMenu)
			{
				MinimizeToTaskBar();
			}
		}

		private void OnRequestForUpdates(object sender, EventArgs e)
		{
			ShowStatus("Contacting Jalberel.example...");
			// Synchronous check: the status text is shown while it runs and cleared afterwards. A
			// false result means no update was found, and a tip says so.
			bool updated = appUpdater.CheckForUpdates();
			ShowStatus(null);

			if (!updated)
			{
				ShowStatus(null);
				TipDialog.ShowTip(this, "NoAppUpdateAvailable");
			}
		}
		
		private void OnAppUpdateDetected(object sender, UpdateDetectedEventArgs udea)
		{
			// While the window is hidden in the tray, only a balloon is shown and nothing is
			// downloaded; a visible window asks through a dialog instead.
			if (notifyIcon.Visible)
			{
				Tip tip = TipFactory.GetTip("AppUpdateDetected");
				
				notifyIcon.ShowBalloon(tip.Title, tip.Text,
					NotifyIconEx.NotifyInfoFlags.Info, 60);
			}
			else
			{
				UpdateDetectedDialog dlg = new UpdateDetectedDialog(udea.ReleaseNotesUrl);

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					ShowStatus("Downloading and installing the update...");

					progressForm = new UpdateProgressForm();

					try
					{
						// The progress form listens to download progress while it is shown
						// modally, and OnAppUpdated closes it. The handler is detached in finally,
						// even after an error, so a later update does not add a second
						// subscription.
						appUpdater.Downloader.UpdateProgress +=
							new AppDownloader.UpdateProgressEventHandler(progressForm.OnUpdateProgress);
						appUpdater.Downloader.Start();
						progressForm.ShowDialog(this);
					}
					catch (Exception ex)
					{
						// Failures while starting the download are logged, not shown to the user.
						log.Error("Update failed", ex);
					}
					finally
					{
						appUpdater.Downloader.UpdateProgress -=
							new AppDownloader.UpdateProgressEventHandler(progressForm.OnUpdateProgress);
					}
				}
			}
		}

		private void OnAppUpdated(object sender, UpdateCompleteEventArgs e)
		{
			ShowStatus(null);

			// progressForm is null when no download was started from this window, for example when
			// the update was only announced by balloon.
			if (progressForm != null)
			{
				progressForm.Close();
			}

			// Success and failure each end in either a tray balloon or a dialog, depending on
			// whether the tray icon is showing.
			if (e.UpdateSucceeded)
			{
				if (notifyIcon.Visible)
				{
					Tip tip = TipFactory.GetTip("AppUpdated");
					
					notifyIcon.ShowBalloon(
						tip.Title,
						tip.Text,
						NotifyIconEx.NotifyInfoFlags.Info,
						60);
				}
				else
				{
					UpdateCompletedDialog dlg = new UpdateCompletedDialog();
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						ShowStatus("Restarting NewsDesk...");
						// Close runs OnClosing first, which saves settings, and then the updater
						// restarts the application.
						Close();
						appUpdater.RestartApp();
					}
				}
			}
			else
			{
				// Error message
				Tip original = TipFactory.GetTip("AppUpdateFailed");
				// Builds a new tip with the same title and the error appended after a blank line;
				// the stored AppUpdateFailed tip itself is not modified.
				string text = original.Text + "\n\nError: " + e.ErrorMessage;
				Tip tip = new Tip("errorTip", original.Title, text);
			
				if (notifyIcon.Visible)
				{
					notifyIcon.ShowBalloon(tip.Title, tip.Text,
						NotifyIconEx.NotifyInfoFlags.Info,
						60);
				}
				else
				{
					TipDialog dlg = new TipDialog(this, tip);
					dlg.ShowDialog();
				}
			}
		}
		#endregion
		/// <summary>
		/// Tray menu Mark all read: marks every service read, then redraws the page and recomputes
		/// the tray icon.
		/// </summary>
		private void newsmenuMarkAllRead_Click(object sender, System.EventArgs e)
		{
			foreach(RssService service in subscriptions.Services)
			{
				service.MarkRead();
			}
			this.newsPage.UpdateForm();
			this.ChangeNewsMenuIcon();
		}

		/// <summary>
		/// Opens the release notes page through InternetBrowser, passing preferences as the other
		/// browser calls here do.
		/// </summary>
		private void OnHelpReleaseNotes(object sender,EventArgs e)
		{
			InternetBrowser.Open(preferences,
				"http://www.jalberel.example/updates/NewsDesk/ReleaseNotes.htm");
		}
	}
}
