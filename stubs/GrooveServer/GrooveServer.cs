// Stand-in for the Groove client's local web services; Groove is a desktop host program and is
// not rebuilt. It writes the port and a fresh nonce where SendToGrooveDialog looks for them (HKCU
// Software\Groove Networks, Inc.\Groove\WebServices) and answers the Accounts, Spaces and Tools
// Read calls and the Discussion Create call on 127.0.0.1 from a small data file.
// Usage: GrooveServer.exe <port> [datafile]
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;

namespace GrooveServer
{
	public class Server
	{
		const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		const string Core = "http://webservices.groove.net/Groove/1.0/Core/";
		const string Base = "http://webservices.groove.net/Groove/1.0/";

		private readonly HttpListener listener = new HttpListener();
		private readonly XmlDocument data = new XmlDocument();
		private readonly string nonce = Guid.NewGuid().ToString("N");

		/// <summary>The entries posted so far, as "discussion path|subject|body".</summary>
		public readonly ArrayList Posted = new ArrayList();

		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: GrooveServer.exe <port> [datafile]");
				Environment.Exit(2);
			}
			string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "groove-data.xml");
			new Server(int.Parse(args[0]), file);
			Console.WriteLine("Groove stand-in on http://127.0.0.1:" + args[0] + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		public Server(int port, string dataFile)
		{
			data.Load(dataFile);
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Groove Networks, Inc.\Groove\WebServices");
			key.SetValue("GrooveLocalHTTPPort", port);
			key.SetValue("WebServicesNonce", nonce);
			key.Close();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");	// the dialog's address; Mono binds it to 127.0.0.1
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
				string body;
				try
				{
					XmlDocument request = new XmlDocument();
					request.Load(ctx.Request.InputStream);
					XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
					ns.AddNamespace("s", Soap);
					ns.AddNamespace("c", Core);
					XmlNode given = request.SelectSingleNode("/s:Envelope/s:Header/c:GrooveHeader/c:GrooveNonce", ns);
					if (given == null || given.InnerText != nonce)
						throw new InvalidOperationException("the GrooveNonce does not match");
					string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
					body = Answer(action, ctx.Request.Url.AbsolutePath, request.SelectSingleNode("/s:Envelope/s:Body", ns));
					ctx.Response.StatusCode = 200;
				}
				catch (Exception e)
				{
					body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>";
					ctx.Response.StatusCode = 500;
				}
				byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap
					+ "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.KeepAlive = false;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		private XmlElement Find(string xpath, string path)
		{
			foreach (XmlElement e in data.SelectNodes(xpath))
				if (e.GetAttribute(xpath.EndsWith("identity") ? "spaces" : xpath.EndsWith("space") ? "tools" : "data") == path)
					return e;
			throw new InvalidOperationException("no service at " + path);
		}

		private string Answer(string action, string path, XmlNode body)
		{
			StringBuilder sb = new StringBuilder();
			switch (action)
			{
				case Base + "Accounts#Read":
					if (path != "/GWS/Groove/1.0/Accounts/")
						throw new InvalidOperationException("no accounts service at " + path);
					foreach (XmlElement a in data.SelectNodes("/groove/account"))
					{
						sb.Append("<Account>").Append(El("URI", a, "uri")).Append(El("Name", a, "name")).Append("<Identities>");
						foreach (XmlElement i in a.SelectNodes("identity"))
							sb.Append("<Identity>").Append(El("URI", i, "uri")).Append(El("Name", i, "name")).Append(El("Spaces", i, "spaces")).Append("</Identity>");
						sb.Append("</Identities></Account>");
					}
					return Wrap("Read", "Accounts/", sb.ToString());
				case Base + "Spaces#Read":
					XmlElement identity = Find("/groove/account/identity", path);
					foreach (XmlElement s in identity.SelectNodes("space"))
						sb.Append("<Space>").Append(El("URI", s, "uri")).Append(El("Name", s, "name")).Append(El("Local", s, "local"))
							.Append("<IdentityURL>" + SecurityElement.Escape(identity.GetAttribute("uri")) + "</IdentityURL>").Append(El("Tools", s, "tools")).Append("</Space>");
					return Wrap("Read", "Spaces/", sb.ToString());
				case Base + "Tools#Read":
					foreach (XmlElement t in Find("/groove/account/identity/space", path).SelectNodes("tool"))
						sb.Append("<Tool>").Append(El("ID", t, "id")).Append(El("Name", t, "name")).Append(El("Type", t, "type")).Append(El("Data", t, "data")).Append("</Tool>");
					return Wrap("Read", "Tools/", sb.ToString());
				case Base + "Discussion#Create":
					XmlElement tool = Find("/groove/account/identity/space/tool", path);
					if (tool.GetAttribute("type") != "urn:groove.net:platform.tools.Discussion")
						throw new InvalidOperationException(path + " is not a discussion");
					XmlNode entry = body.FirstChild.FirstChild;
					string subject = Child(entry, "Subject"), text = Child(entry, "Body");
					string uri = path + "/entry" + (Posted.Count + 1);
					lock (Posted)
						Posted.Add(path + "|" + subject + "|" + text);
					Console.WriteLine("Posted to " + tool.GetAttribute("name") + ": " + subject + "\n" + text);
					return Wrap("Create", "Discussion/", SecurityElement.Escape(uri));
				default:
					throw new InvalidOperationException("unknown SOAPAction " + action);
			}
		}

		private static string Child(XmlNode entry, string name)
		{
			foreach (XmlNode n in entry.ChildNodes)
				if (n.LocalName == name)
					return n.InnerText;
			return "";
		}

		private static string El(string name, XmlElement source, string attribute)
		{
			return "<" + name + ">" + SecurityElement.Escape(source.GetAttribute(attribute)) + "</" + name + ">";
		}

		private static string Wrap(string method, string service, string result)
		{
			return "<" + method + "Response xmlns=\"" + Base + service + "\"><" + method + "Result>" + result
				+ "</" + method + "Result></" + method + "Response>";
		}
	}
}
