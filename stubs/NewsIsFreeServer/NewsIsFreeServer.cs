// Stand-in for the NewsIsFree XML-RPC server, which is a remote service that cannot be reached
// here. It serves hpe.createUser, hpe.searchSources, hpe.getSource and hpe.getSourceInfo on
// http://127.0.0.1:<port>/RPC from a small data file, with the fault codes NifProxy reads.
// Usage: NewsIsFreeServer.exe <port> [datafile]
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace NewsIsFreeServer
{
	public class Fault : Exception
	{
		public readonly int Code;
		public Fault(int code, string text) : base(text) { Code = code; }
	}

	public class Server
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly XmlDocument data = new XmlDocument();
		private readonly int trialDays;

		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: NewsIsFreeServer.exe <port> [datafile]");
				Environment.Exit(2);
			}
			string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "newsisfree-data.xml");
			new Server(int.Parse(args[0]), file);
			Console.WriteLine("NewsIsFree stand-in on http://127.0.0.1:" + args[0] + "/RPC");
			Thread.Sleep(Timeout.Infinite);
		}

		public Server(int port, string dataFile)
		{
			data.Load(dataFile);
			trialDays = int.Parse(data.DocumentElement.GetAttribute("trialDays"));
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/RPC/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop() { listener.Close(); }

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				string answer;
				try
				{
					XmlDocument call = new XmlDocument();
					call.Load(ctx.Request.InputStream);
					ArrayList args = new ArrayList();
					foreach (XmlNode v in call.SelectNodes("/methodCall/params/param/value"))
						args.Add(ReadValue(v));
					lock (data)
						answer = "<params><param>" + Value(Dispatch(call.SelectSingleNode("/methodCall/methodName").InnerText, args)) + "</param></params>";
				}
				catch (Fault f)
				{
					answer = "<fault><value><struct><member><name>faultCode</name><value><int>" + f.Code
						+ "</int></value></member><member><name>faultString</name><value><string>" + Escape(f.Message)
						+ "</string></value></member></struct></value></fault>";
				}
				byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><methodResponse>" + answer + "</methodResponse>");
				ctx.Response.ContentType = "text/xml";
				ctx.Response.KeepAlive = false;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
		}

		private object Dispatch(string method, ArrayList a)
		{
			switch (method)
			{
				case "hpe.createUser":
					return CreateUser((string)a[1], (string)a[2]);
				case "hpe.searchSources":
					Login((string)a[0], (string)a[1], false);
					return SearchSources(((string)a[2]).Trim(), (string)a[3], (int)a[4]);
				case "hpe.getSource":
					Login((string)a[0], (string)a[1], true);
					return GetSource(Source((int)a[2]), (int)a[3], (int)a[4] == 1);
				case "hpe.getSourceInfo":
					Login((string)a[0], (string)a[1], false);
					XmlElement s = Source((int)a[2]);
					return new object[] { "title", s.GetAttribute("name"), "link", s.GetAttribute("link"),
						"description", s.SelectSingleNode("description").InnerText, "ttl", int.Parse(s.GetAttribute("ttl")) };
				default:
					throw new Fault(800, "unknown method " + method);
			}
		}

		private object CreateUser(string id, string password)
		{
			if (id == null || id.Trim().Length == 0 || id.IndexOf(' ') != -1)
				throw new Fault(804, "nonvalidid: the user id is empty or has spaces");
			if (Account(id) != null)
				throw new Fault(804, "duplicate user id " + id);
			if (password == null || password.Length < 6)
				throw new Fault(804, "password too short");
			XmlElement account = data.CreateElement("account");
			account.SetAttribute("id", id);
			account.SetAttribute("password", password);
			account.SetAttribute("created", DateTime.Today.ToString("yyyy-MM-dd"));
			data.DocumentElement.PrependChild(account);
			return null;
		}

		private XmlElement Account(string id)
		{
			foreach (XmlElement a in data.SelectNodes("/newsisfree/account"))
				if (a.GetAttribute("id") == id)
					return a;
			return null;
		}

		private void Login(string id, string md5Password, bool premium)
		{
			XmlElement account = Account(id);
			if (account == null)
				throw new Fault(801, "account not found");
			if (Md5(account.GetAttribute("password")) != md5Password)
				throw new Fault(804, "invalid password");
			DateTime created = DateTime.ParseExact(account.GetAttribute("created"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
			if (premium && DateTime.Today >= created.AddDays(trialDays))
				throw new Fault(809, "premium service expired");
		}

		private static string Md5(string text)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text));
			return BitConverter.ToString(hash).Replace("-", "").ToLower();
		}

		private object SearchSources(string keyword, string language, int category)
		{
			if (keyword.Length < 3)
				throw new Fault(806, "invalid keywords");
			ArrayList found = new ArrayList();
			foreach (XmlElement s in data.SelectNodes("/newsisfree/source"))
			{
				string text = (s.GetAttribute("name") + " " + s.SelectSingleNode("description").InnerText).ToLower();
				if (text.IndexOf(keyword.ToLower()) == -1
					|| (language != "" && s.GetAttribute("language") != language)
					|| (category != 0 && s.GetAttribute("category") != category.ToString()))
					continue;
				found.Add(new object[] { "id", s.GetAttribute("id"), "name", s.GetAttribute("name"),
					"description", s.SelectSingleNode("description").InnerText, "category", s.GetAttribute("category"),
					"info", s.GetAttribute("link") });
			}
			if (found.Count == 0)
				throw new Fault(807, "no sources found");
			return found;
		}

		private XmlElement Source(int id)
		{
			XmlElement s = (XmlElement)data.SelectSingleNode("/newsisfree/source[@id='" + id + "']");
			if (s == null)
				throw new Fault(808, "source not found");
			return s;
		}

		private object GetSource(XmlElement s, int maxItems, bool showDescription)
		{
			ArrayList items = new ArrayList();
			foreach (XmlElement i in s.SelectNodes("item"))
			{
				if (maxItems > 0 && items.Count == maxItems)
					break;
				ArrayList item = new ArrayList { "title", i.GetAttribute("title"), "link", i.GetAttribute("link"), "date", int.Parse(i.GetAttribute("date")) };
				if (showDescription)
					item.AddRange(new object[] { "desc", i.InnerText });
				items.Add(item.ToArray());
			}
			return new object[] { "id", int.Parse(s.GetAttribute("id")), "title", s.GetAttribute("name"), "link", s.GetAttribute("link"),
				"description", s.SelectSingleNode("description").InnerText, "language", s.GetAttribute("language"), "encoding", "utf-8",
				"itemcount", items.Count, "syndic8id", 0, "items", items, "dmoz", "", "rssfile", s.GetAttribute("rssfile"),
				"info", s.GetAttribute("link"), "ttl", int.Parse(s.GetAttribute("ttl")) };
		}

		private static object ReadValue(XmlNode value)
		{
			XmlNode typed = value.FirstChild;
			if (typed == null || typed is XmlText)
				return value.InnerText;
			switch (typed.Name)
			{
				case "i4":
				case "int":
					return int.Parse(typed.InnerText);
				case "boolean":
					return typed.InnerText == "1";
				default:
					return typed.InnerText;
			}
		}

		private static string Escape(string s) { return System.Security.SecurityElement.Escape(s); }

		/// <summary>A struct is written from an object[] of name/value pairs, an array from an ArrayList.</summary>
		private static string Value(object o)
		{
			if (o == null)
				return "<value><boolean>1</boolean></value>";
			if (o is int)
				return "<value><int>" + o + "</int></value>";
			if (o is object[])
			{
				object[] pairs = (object[])o;
				StringBuilder sb = new StringBuilder("<value><struct>");
				for (int i = 0; i < pairs.Length; i += 2)
					sb.Append("<member><name>" + pairs[i] + "</name>" + Value(pairs[i + 1]) + "</member>");
				return sb.Append("</struct></value>").ToString();
			}
			if (o is ArrayList)
			{
				StringBuilder sb = new StringBuilder("<value><array><data>");
				foreach (object e in (ArrayList)o)
					sb.Append(Value(e));
				return sb.Append("</data></array></value>").ToString();
			}
			return "<value><string>" + Escape(o.ToString()) + "</string></value>";
		}
	}
}
