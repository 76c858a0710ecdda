// Stand-in for the AppUpdater component and its maker's update server, which cannot be had. It
// holds only what NewsDesk uses. It reads a plain version manifest at UpdateUrl, lines of
// "key=value":
//   version=2.1.0
//   releasenotes=http://127.0.0.1:8480/notes.html
//   file=http://127.0.0.1:8480/NewsDesk.exe        (one line a file)
// A newer version raises OnUpdateDetected; the Downloader fetches the files into an "update"
// folder beside the program and raises UpdateProgress and OnUpdateComplete on the UI thread.
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace AppUpdater
{
	public enum ChangeDetectionModes { Version }

	public class UpdateDetectedEventArgs : EventArgs
	{
		public UpdateDetectedEventArgs(string releaseNotesUrl) { ReleaseNotesUrl = releaseNotesUrl; }
		public string ReleaseNotesUrl;
	}

	public class UpdateCompleteEventArgs : EventArgs
	{
		public UpdateCompleteEventArgs(bool succeeded, string errorMessage) { UpdateSucceeded = succeeded; ErrorMessage = errorMessage; }
		public bool UpdateSucceeded;
		public string ErrorMessage;
	}

	public class UpdateProgressEventArgs : EventArgs
	{
		public UpdateProgressEventArgs(string file, int done, int total) { File = file; FilesDone = done; FilesTotal = total; }
		public string File;
		public int FilesDone;
		public int FilesTotal;
	}

	public class AppUpdater : Component, ISupportInitialize
	{
		public delegate void UpdateDetectedEventHandler(object sender, UpdateDetectedEventArgs e);
		public delegate void UpdateCompleteEventHandler(object sender, UpdateCompleteEventArgs e);
		public event UpdateDetectedEventHandler OnUpdateDetected;
		public event UpdateCompleteEventHandler OnUpdateComplete;

		public ChangeDetectionModes ChangeDetectionMode;
		public string UpdateUrl;
		private AppDownloader downloader;
		private ServerPoller poller;
		internal Version AvailableVersion;
		internal ArrayList Files = new ArrayList();

		public AppUpdater(IContainer container)
		{
			container.Add(this);
			downloader = new AppDownloader(this);
			poller = new ServerPoller(this);
		}

		public AppDownloader Downloader { get { return downloader; } }
		public ServerPoller Poller { get { return poller; } }

		public void BeginInit() { }
		public void EndInit() { }

		/// <summary>True, after raising OnUpdateDetected, when the manifest names a newer version.</summary>
		public bool CheckForUpdates()
		{
			string notes = null;
			try
			{
				Files.Clear();
				using (WebClient client = new WebClient())
					foreach (string line in client.DownloadString(UpdateUrl).Split('\n'))
					{
						int eq = line.IndexOf('=');
						if (eq < 0)
							continue;
						string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
						if (key == "version")
							AvailableVersion = new Version(value);
						else if (key == "releasenotes")
							notes = value;
						else if (key == "file")
							Files.Add(value);
					}
			}
			catch (Exception)
			{
				return false;
			}
			Version running = new Version(Application.ProductVersion);
			if (AvailableVersion == null || AvailableVersion <= running)
				return false;
			if (OnUpdateDetected != null)
				OnUpdateDetected(this, new UpdateDetectedEventArgs(notes));
			return true;
		}

		internal void RaiseComplete(UpdateCompleteEventArgs e)
		{
			if (OnUpdateComplete != null)
				OnUpdateComplete(this, e);
		}

		/// <summary>Starts the program again and ends this copy.</summary>
		public void RestartApp()
		{
			string exe = Application.ExecutablePath;
			if (Type.GetType("Mono.Runtime") != null)
				Process.Start("mono", "\"" + exe + "\"");
			else
				Process.Start(exe);
			Environment.Exit(0);
		}
	}

	public class AppDownloader
	{
		public delegate void UpdateProgressEventHandler(object sender, UpdateProgressEventArgs e);
		public event UpdateProgressEventHandler UpdateProgress;
		public bool ValidateAssemblies;
		private AppUpdater updater;

		internal AppDownloader(AppUpdater updater) { this.updater = updater; }

		/// <summary>Returns at once; the files are fetched on a worker thread.</summary>
		public void Start()
		{
			SynchronizationContext ui = SynchronizationContext.Current ?? new SynchronizationContext();
			string[] files = (string[])updater.Files.ToArray(typeof(string));
			string folder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Path.Combine("update", "" + updater.AvailableVersion));
			new Thread(delegate()
			{
				UpdateCompleteEventArgs result = new UpdateCompleteEventArgs(true, null);
				try
				{
					Directory.CreateDirectory(folder);
					for (int i = 0; i < files.Length; i++)
					{
						string target = Path.Combine(folder, Path.GetFileName(new Uri(files[i]).LocalPath));
						using (WebClient client = new WebClient())
							client.DownloadFile(files[i], target);
						if (ValidateAssemblies && (target.EndsWith(".exe") || target.EndsWith(".dll")))
							AssemblyName.GetAssemblyName(target);
						UpdateProgressEventArgs progress = new UpdateProgressEventArgs(files[i], i + 1, files.Length);
						ui.Post(delegate { if (UpdateProgress != null) UpdateProgress(this, progress); }, null);
					}
				}
				catch (Exception e)
				{
					result = new UpdateCompleteEventArgs(false, e.Message);
				}
				ui.Post(delegate { updater.RaiseComplete(result); }, null);
			}) { IsBackground = true }.Start();
		}
	}

	public class ServerPoller
	{
		public bool AutoStart;
		public bool DownloadOnDetection;
		public int PollInterval;
		public int InitialPollInterval;
		private AppUpdater updater;
		private System.Windows.Forms.Timer timer;

		internal ServerPoller(AppUpdater updater) { this.updater = updater; }

		/// <summary>Checks after InitialPollInterval seconds, then every PollInterval seconds.</summary>
		public void Start()
		{
			timer = new System.Windows.Forms.Timer();
			timer.Interval = Math.Max(1, InitialPollInterval) * 1000;
			timer.Tick += delegate
			{
				timer.Interval = Math.Max(1, PollInterval) * 1000;
				if (updater.CheckForUpdates() && DownloadOnDetection)
					updater.Downloader.Start();
			};
			timer.Start();
		}
	}
}
