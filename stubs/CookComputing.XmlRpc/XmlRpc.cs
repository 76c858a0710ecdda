// Stand-in for the XML-RPC.NET library (CookComputing.XmlRpc), which NuGet does not serve.
// Written from the calls NewsDesk makes: a real XML-RPC client over HTTP POST, holding only the
// members that INewsIsFree, NifRpcType and NifProxy use.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public class XmlRpcUrlAttribute : Attribute
	{
		public XmlRpcUrlAttribute(string uri) { Uri = uri; }
		public string Uri { get; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class XmlRpcMethodAttribute : Attribute
	{
		public XmlRpcMethodAttribute(string method) { Method = method; }
		public string Method { get; }
	}

	public enum MappingAction { Error, Ignore }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Struct | AttributeTargets.Class)]
	public class XmlRpcMissingMappingAttribute : Attribute
	{
		public XmlRpcMissingMappingAttribute(MappingAction action) { Action = action; }
		public MappingAction Action { get; }
	}

	/// <summary>Serializable, since the remoting proxy hands exceptions back through serialization.</summary>
	[Serializable]
	public class XmlRpcFaultException : Exception
	{
		public XmlRpcFaultException(int faultCode, string faultString)
			: base("Server returned a fault exception: [" + faultCode + "] " + faultString)
		{
			FaultCode = faultCode;
			FaultString = faultString;
		}
		protected XmlRpcFaultException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			FaultCode = info.GetInt32("FaultCode");
			FaultString = info.GetString("FaultString");
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("FaultCode", FaultCode);
			info.AddValue("FaultString", FaultString);
		}
		public int FaultCode { get; }
		public string FaultString { get; }
	}

	/// <summary>Every proxy made by XmlRpcProxyGen also implements this, so its address can change.</summary>
	public interface IXmlRpcProxy
	{
		/// <summary>
		/// Only Url is offered in this stub, whereas XML-RPC.NET's IXmlRpcProxy also has members
		/// such as Timeout and Credentials.
		/// </summary>
		string Url { get; set; }
	}

	public class XmlRpcProxyGen
	{
		/// <summary>
		/// This stub returns a remoting transparent proxy whose Invoke turns each interface call
		/// into an HTTP POST, whereas XML-RPC.NET emits a proxy class for the interface.
		/// </summary>
		public static object Create(Type itf)
		{
			return new XmlRpcRealProxy(itf).GetTransparentProxy();
		}
	}

	internal class XmlRpcRealProxy : RealProxy, IRemotingTypeInfo
	{
		private readonly Type itf;
		private string url;

		public XmlRpcRealProxy(Type itf) : base(typeof(MarshalByRefObject))
		{
			this.itf = itf;
			XmlRpcUrlAttribute attr = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(itf, typeof(XmlRpcUrlAttribute));
			url = attr == null ? null : attr.Uri;
		}

		public string TypeName
		{
			get { return itf.FullName; }
			set { }
		}

		public bool CanCastTo(Type fromType, object o)
		{
			return fromType == typeof(IXmlRpcProxy) || fromType.IsAssignableFrom(itf);
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			try
			{
				object result;
				if (method.DeclaringType == typeof(IXmlRpcProxy))
				{
					if (method.Name == "set_Url")
						url = (string)call.Args[0];
					result = method.Name == "get_Url" ? url : null;
				}
				else
				{
					XmlRpcMethodAttribute attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
					result = XmlRpcSerializer.Call(url, attr == null ? method.Name : attr.Method, call.Args, method.ReturnType);
				}
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
			catch (Exception e)
			{
				return new ReturnMessage(e, call);
			}
		}
	}

	internal static class XmlRpcSerializer
	{
		public static object Call(string url, string methodName, object[] args, Type returnType)
		{
			StringBuilder body = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>");
			body.Append(SecurityElementEscape(methodName)).Append("</methodName><params>");
			foreach (object arg in args)
			{
				body.Append("<param>");
				WriteValue(body, arg);
				body.Append("</param>");
			}
			body.Append("</params></methodCall>");

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "POST";
			request.ContentType = "text/xml";
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
			request.ContentLength = bytes.Length;
			using (Stream s = request.GetRequestStream())
				s.Write(bytes, 0, bytes.Length);

			XmlDocument doc = new XmlDocument();
			using (WebResponse response = request.GetResponse())
				doc.Load(response.GetResponseStream());

			XmlNode fault = doc.SelectSingleNode("/methodResponse/fault/value");
			if (fault != null)
			{
				Hashtable f = (Hashtable)ReadValue(fault, typeof(Hashtable));
				throw new XmlRpcFaultException(Convert.ToInt32(f["faultCode"]), (string)f["faultString"]);
			}
			XmlNode value = doc.SelectSingleNode("/methodResponse/params/param/value");
			if (returnType == typeof(void))
				return null;
			if (value == null)
				throw new XmlException("response holds no value");
			return ReadValue(value, returnType);
		}

		private static string SecurityElementEscape(string s)
		{
			return System.Security.SecurityElement.Escape(s);
		}

		private static void WriteValue(StringBuilder sb, object o)
		{
			sb.Append("<value>");
			if (o is int)
				sb.Append("<i4>").Append(((int)o).ToString(CultureInfo.InvariantCulture)).Append("</i4>");
			else if (o is bool)
				sb.Append("<boolean>").Append((bool)o ? "1" : "0").Append("</boolean>");
			else if (o is double)
				sb.Append("<double>").Append(((double)o).ToString("R", CultureInfo.InvariantCulture)).Append("</double>");
			else if (o is DateTime)
				sb.Append("<dateTime.iso8601>").Append(((DateTime)o).ToString("yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture)).Append("</dateTime.iso8601>");
			else if (o is Array)
			{
				sb.Append("<array><data>");
				foreach (object e in (Array)o)
					WriteValue(sb, e);
				sb.Append("</data></array>");
			}
			else if (o != null && !(o is string) && o.GetType().IsValueType)
			{
				sb.Append("<struct>");
				foreach (FieldInfo field in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object v = field.GetValue(o);
					if (v == null)
						continue;
					sb.Append("<member><name>").Append(field.Name).Append("</name>");
					WriteValue(sb, v);
					sb.Append("</member>");
				}
				sb.Append("</struct>");
			}
			else
				sb.Append("<string>").Append(SecurityElementEscape(o == null ? "" : o.ToString())).Append("</string>");
			sb.Append("</value>");
		}

		private static object ReadValue(XmlNode value, Type type)
		{
			XmlElement typed = null;
			foreach (XmlNode child in value.ChildNodes)
				if (child is XmlElement)
					typed = (XmlElement)child;
			string kind = typed == null ? "string" : typed.Name;
			string text = typed == null ? value.InnerText : typed.InnerText;
			switch (kind)
			{
				case "i4":
				case "int":
					return Coerce(int.Parse(text.Trim(), CultureInfo.InvariantCulture), type);
				case "boolean":
					return Coerce(text.Trim() == "1", type);
				case "double":
					return Coerce(double.Parse(text.Trim(), CultureInfo.InvariantCulture), type);
				case "dateTime.iso8601":
					return Coerce(DateTime.ParseExact(text.Trim(), new string[] { "yyyyMMdd'T'HH':'mm':'ss", "yyyy-MM-dd'T'HH':'mm':'ss" },
						CultureInfo.InvariantCulture, DateTimeStyles.None), type);
				case "string":
					return Coerce(text, type);
				case "array":
					Type elementType = type.IsArray ? type.GetElementType() : typeof(object);
					XmlNodeList items = typed.SelectNodes("data/value");
					Array array = Array.CreateInstance(elementType, items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(ReadValue(items[i], elementType), i);
					return array;
				case "struct":
					Hashtable members = new Hashtable();
					foreach (XmlNode member in typed.SelectNodes("member"))
						members[member.SelectSingleNode("name").InnerText] = member.SelectSingleNode("value");
					if (type == typeof(Hashtable) || type == typeof(object))
					{
						Hashtable table = new Hashtable();
						foreach (DictionaryEntry e in members)
							table[e.Key] = ReadValue((XmlNode)e.Value, typeof(object));
						return table;
					}
					object result = Activator.CreateInstance(type);
					foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
					{
						XmlNode member = (XmlNode)members[field.Name];
						if (member == null)
						{
							XmlRpcMissingMappingAttribute mapping = (XmlRpcMissingMappingAttribute)
								Attribute.GetCustomAttribute(field, typeof(XmlRpcMissingMappingAttribute));
							if (mapping != null && mapping.Action == MappingAction.Ignore)
								continue;
							throw new XmlRpcTypeMismatchException("struct member " + field.Name + " is missing from the response");
						}
						field.SetValue(result, ReadValue(member, field.FieldType));
					}
					return result;
				// Types that XML-RPC.NET reads, such as base64, end here in this stub as an
				// XmlException.
				default:
					throw new XmlException("unsupported XML-RPC type " + kind);
			}
		}

		private static object Coerce(object value, Type type)
		{
			if (type == typeof(object) || type.IsInstanceOfType(value))
				return value;
			if (type == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			try
			{
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				throw new XmlRpcTypeMismatchException("cannot map " + value + " to " + type.Name);
			}
		}
	}

	[Serializable]
	public class XmlRpcTypeMismatchException : Exception
	{
		public XmlRpcTypeMismatchException(string message) : base(message) { }
		protected XmlRpcTypeMismatchException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
