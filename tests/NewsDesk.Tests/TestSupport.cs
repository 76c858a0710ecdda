/*
 * Supplies the test harness. FeedServer and SmtpSink listen on loopback and answer from background
 * threads, ProgramFiles copies data files beside the runner's executable, Ui pumps the message
 * loop and finds controls by name, and Dialogs answers modal dialogs from a timer on the UI
 * thread. Tests change FeedServer.Pages and read SmtpSink.Lines while those threads run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace NewsDesk.Tests
{
	/// <summary>Serves feeds on 127.0.0.1 for the tests; counts requests and honours If-Modified-Since.</summary>
	public sealed class FeedServer : IDisposable
	{
		/// <summary>
		/// Settings for one served path. The default LastModified is fixed, so If-Modified-Since
		/// checks give the same answer on every run.
		/// </summary>
		public class Page
		{
			public int Status = 200;
			public string Body = "";
			public bool Gzip;
			public DateTime LastModified = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
		}

		private readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Keyed by the request's absolute path without the query string; tests may add, change or
		/// remove entries while the server runs.
		/// </summary>
		public readonly Dictionary<string, Page> Pages = new Dictionary<string, Page>();
		public readonly int Port;

		public FeedServer() : this(FreePort()) { }

		/// <summary>
		/// Listening starts before the constructor returns, so a URL can be used at once; the
		/// background thread does not keep the process alive.
		/// </summary>
		public FeedServer(int port)
		{
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url(string path) { return "http://127.0.0.1:" + Port + path; }

		/// <summary>
		/// Binding port 0 lets the system choose a free port, which is read from the endpoint and
		/// then released.
		/// </summary>
		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				// GetContext throws once Dispose closes the listener, which ends the thread.
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				Page page;
				lock (Pages)
					Pages.TryGetValue(ctx.Request.Url.AbsolutePath, out page);
				HttpListenerResponse resp = ctx.Response;
				// An unknown path gets a 404 with no body.
				if (page == null)
				{
					resp.StatusCode = 404;
					resp.Close();
					continue;
				}
				string since = ctx.Request.Headers["If-Modified-Since"];
				// Parse turns the GMT header into local time, and ToUniversalTime brings it back.
				// A request carrying exactly the page's LastModified, or anything later, gets a
				// 304 with no body.
				if (since != null && DateTime.Parse(since).ToUniversalTime() >= page.LastModified)
				{
					resp.StatusCode = 304;
					resp.Close();
					continue;
				}
				// The page's status is sent along with the body, even when it is not 200.
				resp.StatusCode = page.Status;
				// The "R" format gives RFC 1123 GMT text that a client can send back in
				// If-Modified-Since.
				resp.Headers["Last-Modified"] = page.LastModified.ToString("R");
				byte[] body = Encoding.UTF8.GetBytes(page.Body);
				if (page.Gzip)
				{
					MemoryStream ms = new MemoryStream();
					// The gzip stream is disposed before ToArray so its final block is written;
					// ToArray still works on the closed MemoryStream.
					using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
						gz.Write(body, 0, body.Length);
					body = ms.ToArray();
					resp.Headers["Content-Encoding"] = "gzip";
				}
				resp.ContentType = "text/xml";
				resp.OutputStream.Write(body, 0, body.Length);
				resp.Close();
			}
		}

		public void Dispose() { listener.Close(); }
	}

	public static class ProgramFiles
	{
		/// <summary>
		/// The code reads its data files beside Application.ExecutablePath, which under the test
		/// runner is the runner's program: put the shipped files there as an install would.
		/// </summary>
		public static void Install()
		{
			// Application.ExecutablePath is the test runner's executable, so the files go into the
			// runner's folder.
			string target = Path.GetDirectoryName(Application.ExecutablePath);
			string source = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string pattern in new[] { "*.dtd", "*.htm", "*.xml", "*.rtf" })
				foreach (string file in Directory.GetFiles(source, pattern))
				{
					string dest = Path.Combine(target, Path.GetFileName(file));
					// Whole texts are compared, so a file is copied only when it is missing or
					// different, and repeated calls from each test constructor leave unchanged
					// files alone.
					if (!File.Exists(dest) || File.ReadAllText(dest) != File.ReadAllText(file))
						File.Copy(file, dest, true);
				}
		}
	}
}

namespace NewsDesk.Tests
{
	public static class Ui
	{
		/// <summary>Runs the message loop until the condition holds, for at most ten seconds.</summary>
		public static void PumpUntil(Func<bool> condition, int seconds = 10)
		{
			// The condition is checked before each pump, so one that already holds returns without
			// pumping.
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("the condition did not hold in time");
				// DoEvents runs queued messages on this thread, including timer ticks and work the
				// code under test posts back to the UI.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all nested children. Indexing [0] throws IndexOutOfRangeException when no
			// control has the name, and the cast throws if it is another type.
			return (T)parent.Controls.Find(name, true)[0];
		}
	}
}

namespace NewsDesk.Tests
{
	public static class Dialogs
	{
		/// <summary>Runs the action on the next modal dialog that opens; the action returns true when done with it.</summary>
		public static void When(Func<Form, bool> action)
		{
			// A Forms timer ticks on the UI thread, also inside a modal dialog's own message loop,
			// which is how the callback reaches a dialog that blocks the calling test.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// Only the first visible modal form is handed to the action on each tick, and the
				// tick ends after it whatever the answer.
				foreach (Form f in Application.OpenForms)
					if (f.Modal && f.Visible)
					{
						// A false answer leaves the timer running for another try 100 ms later.
						if (action(f))
							timer.Stop();
						return;
					}
			};
			timer.Start();
		}

		public static bool Click(Form dialog, string text)
		{
			// Ampersands are removed so mnemonic text such as &Yes matches Yes. The first match is
			// clicked, and false means no button had that text.
			foreach (Button b in All<Button>(dialog))
				if (b.Text.Replace("&", "") == text)
				{
					b.PerformClick();
					return true;
				}
			return false;
		}

		/// <summary>
		/// Depth-first, with each control listed before its children; the parent itself is not
		/// included.
		/// </summary>
		public static System.Collections.Generic.List<T> All<T>(Control parent) where T : Control
		{
			System.Collections.Generic.List<T> found = new System.Collections.Generic.List<T>();
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					found.Add((T)c);
				found.AddRange(All<T>(c));
			}
			return found;
		}
	}

	/// <summary>A small SMTP listener on 127.0.0.1 that keeps what it is sent.</summary>
	public sealed class SmtpSink : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system choose; Port reads the bound port back from the listener.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly List<string> Lines = new List<string>();
		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public SmtpSink()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Handles one connection at a time and records every line, commands and message text
		/// alike.
		/// </summary>
		private void Serve()
		{
			try
			{
				while (true)
					using (TcpClient client = listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
						writer.WriteLine("220 test");
						bool data = false;
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							lock (Lines) Lines.Add(line);
							if (data)
							{
								// A lone dot ends the message body; it is recorded like every
								// other line.
								if (line == ".") { data = false; writer.WriteLine("250 queued"); }
								continue;
							}
							// Every command other than DATA and QUIT gets 250, so a client passes
							// through MAIL FROM, RCPT TO and the rest without refusal.
							string verb = line.Split(' ')[0].ToUpper();
							if (verb == "DATA") { data = true; writer.WriteLine("354 go on"); }
							else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
							else writer.WriteLine("250 ok");
						}
					}
			}
			catch (Exception) { }
		}

		public void Dispose() { listener.Stop(); }
	}
}
