using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;

namespace Rss.Controller {
	sealed class HttpProcessor {
		Socket s;
		NetworkStream ns;
		StreamReader sr;
		StreamWriter sw;
		string method;
		string protocol;
		string url;
		Hashtable headers;
		string request;

		/// <summary>
		/// Copied from the static flag once, when the processor is built.
		/// </summary>
		bool verbose = HttpListener.verbose;

		/// <summary>
		/// Reused buffer for copying the response page to the socket in 4096-byte chunks.
		/// </summary>
		byte [] bytes = new byte [4096];

		string RequestDeniedMessage;
		string RequestAcceptedMessage;

		internal HttpProcessor (Socket s) {
			this.s = s;
			headers = new Hashtable ();
			string baseDir = Path.GetDirectoryName (System.Windows.Forms.Application.ExecutablePath);
			RequestDeniedMessage = baseDir + "\\WebRequestDenied.htm";
			RequestAcceptedMessage = baseDir + "\\WebRequestAccepted.htm";
		}

		internal string Process () {
			url = null; // reset it if it was in use

			// set up our helper instance vars
			ns = new NetworkStream (s, FileAccess.ReadWrite);
			sr = new StreamReader (ns);
			sw = new StreamWriter (ns);

			// parse the request for packets
			if (ParseRequest () && ReadHeaders ()) {
				WriteResponse(RequestAcceptedMessage);
				ns.Close();
				s.Shutdown(SocketShutdown.Send);
			}
			else
				url = null; // a request answered with an error is not acted on

			return url; // return what we found
		}

		int numRequests = 0;

		bool ParseRequest() {
			try {
				request = null;
				request = sr.ReadLine();
			} catch (IOException) { }

			if (request == null) {
				return false;
			}

			// The request line has to split on single spaces into exactly three tokens. "GET
			// /?url=x HTTP/1.1" passes, while a doubled space adds an empty token and gets a 400.
			string [] tokens = request.Split (new char [] {' '});
			if (tokens.Length != 3) {
				WriteError (400, "Bad request");
				return false;
			}

			method = tokens [0];
			if (!method.Equals ("GET")) {
				WriteError (501, method + " not implemented");
				return false;
			}

			url = tokens [1];
			if (!url.StartsWith ("/")) {
				WriteError (400, "Bad URL");
				return false;
			}

			// strip escape sequences in url
			int i = 0;
			int j = 0;
			// Each "%XX" is replaced by its character, and HexUnescape moves j past the sequence.
			// Stepping i by one skips the decoded character, so a decoded '%' is not decoded
			// again. For example, "/a%20b" becomes "/a b".
			while ((i = url.IndexOf("%", i)) != -1) {
				j = i;
				url = url.Substring(0, i) + Uri.HexUnescape(url, ref j) + url.Substring(j);
				i++;
			}

			protocol = tokens [2];
			if (!protocol.StartsWith ("HTTP/")) {
				WriteError (400, "Bad protocol: " + protocol);
				return false;
			}

			return true;
		}

		bool ReadHeaders () {
			string line;
			string header = null;

			// Headers end at the blank line. A line starting with whitespace is appended to the
			// previous header's value.
			while ((line = sr.ReadLine()) != null && line != "") {

				if (header != null && Char.IsWhiteSpace (line [0])) {
					headers[header] = headers[header] + line;

				} else {
					int i = line.IndexOf (":");
					if (i != -1) {
						header = line.Substring (0, i);
						string value = line.Substring (i + 1).Trim ();

						headers [header] = value;

					} else {
						WriteError (400, "Bad header: " + line);
						return false;
					}
				}
			}
			// True only when the blank line was reached; false if the stream ended first.
			return line != null;
		}

		void WriteResponse (string filename) {
			FileStream fs = null;
			try {
				FileInfo f = new FileInfo (filename);

				// open the file for reading
				fs = new FileStream (filename, FileMode.Open, 
					FileAccess.Read);
				// The file length becomes Content-Length and bounds the copy loop below.
				long length = f.Length;

				// write headers
				WriteSuccess (length);

				// continuously read and send
				BufferedStream bfs = new BufferedStream(fs);
				int n;
				// Copies at most length bytes and stops early if Read returns 0.
				while (length > 0 && 
					(n = bfs.Read (bytes, 0, (int)(Math.Min (length, bytes.Length)))) != 0)
				{
					ns.Write (bytes, 0, n);
					length -= n;
				}

				// flush and close streams
				ns.Flush ();
				bfs.Close ();

			} catch (FileNotFoundException) {
				// A missing page file is answered with 404.
				WriteFailure ();
			} finally {
				if (fs != null)
					fs.Close ();
			}
		}

		void WriteSuccess (long length) {
			WriteResult (200, "OK", length);
		}

		void WriteFailure () {
			WriteError (404, "File not found");
		}

		void WriteForbidden () {
			WriteError (403, "Forbidden");
		}

		void WriteError (int status, string message) {
			// The body is, for example, "<h1>HTTP/1.0 400 Bad request</h1>", and its string length
			// is sent as Content-Length.
			string html = "<h1>HTTP/1.0 " + status + " " + message + "</h1>";
			WriteResult (status, message, html.Length);
			sw.Write (html);
			sw.Flush ();
		}

		void WriteResult (int status, string message, long length) {
		
			// Every response uses an HTTP/1.0 status line and Connection: close.
			sw.Write ("HTTP/1.0 " + status + " " + message + "\r\n");

			sw.Write ("Content-Length: " + length + "\r\n");
			sw.Write ("Connection: close\r\n");

			sw.Write ("\r\n");
			sw.Flush ();
		}
	}



	public sealed class HttpListener {

		public static bool verbose = false;

		// legal extensions for the files to be downloaded as feeds
		public static string[] LegalFileTypes = { ".rss", ".xml", ".rdf", ".ocs" };

		// The port on which the server should listen
		private int port;

		public HttpListener(int port) {
			this.port = port;
		}
	
		public string Listen () {

			socket = new Socket (AddressFamily.InterNetwork,
				SocketType.Stream, ProtocolType.Tcp);

			// this is the loopback address, so only local clients can connect
			IPAddress ipAddress = IPAddress.Parse ("127.0.0.1");
			IPEndPoint localEndPoint = new IPEndPoint (ipAddress, port);
			socket.Bind (localEndPoint);

			socket.Blocking = true;
			socket.Listen (-1);

			Socket s = null;
			try {
				s = socket.Accept ();
				HttpProcessor processor = new HttpProcessor (s);
				return processor.Process ();
			}
			catch (IOException) { }		// the client went away
			finally {
				if (s != null)
					s.Close ();
				socket.Close ();
			}
			return null;
		}

		/// <summary>
		/// A case-sensitive suffix test: "feed.rss" passes, but "feed.RSS" does not.
		/// </summary>
		public static bool IsValidRequestUrl(string url) {
			foreach (string s in HttpListener.LegalFileTypes) {
				if (url.EndsWith(s)) {
					return true;
				}
			}
			return false;
		}

		private Socket socket;

	}
}
