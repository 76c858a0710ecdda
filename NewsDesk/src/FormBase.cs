using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

using log4net;
using Rss.View;

namespace NewsDesk
{
	public class FormBase : System.Windows.Forms.Form
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private WindowSettings settings;
		private Rectangle rectNormal;
		private string _userSettingsPath;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormBase()
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( OnUnhandledException );
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			rectNormal = this.DesktopBounds;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnMove( EventArgs e )
		{
			base.OnMove( e );
			// Only normal-state bounds are tracked, so maximising or minimising does not overwrite
			// the size to restore.
			if( this.WindowState == FormWindowState.Normal )
				rectNormal = this.DesktopBounds;
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );
			if( this.WindowState == FormWindowState.Normal )
				rectNormal = this.DesktopBounds;
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			RestoreWindowState();
		}

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );
			// Settings are null if the form closes before OnLoad has run.
			if( settings != null )
			{
				SaveWindowState();
			}
			AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler( OnUnhandledException );
		}
		#endregion

		private void SaveWindowState()
		{
			// Saves the last normal bounds instead of DesktopBounds, so a maximised or minimised
			// window still stores its restore size.
			settings.WindowBounds = rectNormal;
			settings.WindowState  = this.WindowState;
			WindowSettings.ToFile( SettingsFileName, settings );
		}

		private void RestoreWindowState()
		{
			settings = WindowSettings.FromFile( this, SettingsFileName );
			rectNormal = settings.WindowBounds;
			Rectangle rectArea = SystemInformation.WorkingArea;
			{
				// Width and height are clamped before the shift, so the shift alone brings the
				// right and bottom edges on screen. With a 1280-wide area, X=1000 and Width=600,
				// Right is 1600 and X moves left by 320 to 680. Then the left and top edges are
				// kept inside the area.
				rectNormal.Width =
					Math.Min( rectNormal.Width, rectArea.Width );
				rectNormal.Height =
					Math.Min( rectNormal.Height, rectArea.Height );
				rectNormal.X -=
					Math.Max( rectNormal.Right - rectArea.Right, 0 );
				rectNormal.Y -=
					Math.Max( rectNormal.Bottom - rectArea.Bottom, 0 );
				rectNormal.X = Math.Max( rectNormal.X, rectArea.X );
				rectNormal.Y = Math.Max( rectNormal.Y, rectArea.Y );
			}
			// Bounds are set before the state, so a window restored as maximised returns to the
			// saved rectangle when un-maximised.
			this.DesktopBounds = rectNormal;
			this.WindowState = settings.WindowState;
		}

		protected virtual string SettingsFileName
		{
			get
			{
				// Forms with the same Name share one settings file.
				return Path.Combine( UserSettingsPath, this.Name + ".xml" );
			}
		}

		protected virtual string UserSettingsPath
		{
			get
			{
				if( _userSettingsPath == null )
				{
					_userSettingsPath = Application.LocalUserAppDataPath;
					// Cutting the path at the version folder lets settings carry over between
					// versions.
					int index = _userSettingsPath.IndexOf( Application.ProductVersion );
					_userSettingsPath = _userSettingsPath.Substring( 0, index );
				}
				return _userSettingsPath;
			}
		}

		public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string explanation;

			// ExceptionObject need not derive from Exception, so both cases are logged.
			Exception ex = e.ExceptionObject as Exception;

			if (ex != null)
			{
				explanation = ex.ToString();
				log.Error("Unhandled exception", ex);
			}
			else
			{
				explanation = string.Format("Non-CLS-compliant exception: Type={0}, String={1}",
					e.ExceptionObject.GetType(),
					e.ExceptionObject.ToString());
				log.Error(explanation);
			}

			if (!e.IsTerminating)
			{
				Debugger.Launch();
			}
			else
			{
				Debugger.Launch();
			}
		}
	}
}
