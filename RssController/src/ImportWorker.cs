/*
 * Reads a subscription file on the worker thread and adds what it finds to Categories. The root
 * element picks the parser. An "rdf" root carrying an ocs namespace attribute goes to OcsParser,
 * which yields one RssService stamped with the file's creation time. An "opml" root goes to
 * OpmlParser, which fills the same list directly. Any other root leaves the list unchanged.
 */
using System;
using System.IO;
using System.Xml;
using Obvenia.Threading;
using AsyncOperation = Obvenia.Threading.AsyncOperation;
using System.ComponentModel;
using System.Collections;
using Rss.Model;

namespace Rss.Controller
{
	public sealed class ImportWorker : AsyncOperation
	{
		// Events
		public event ProgressEvent Progress;
		public delegate void ProgressEvent(RssService service);

		public ImportWorker(ISynchronizeInvoke isi, string importPath) : base(isi)
		{
			this.importPath = importPath;
			this.categories = new ArrayList();
		}

		/// <summary>
		/// Replacing the list before the run changes where parsed results are added.
		/// </summary>
		public ArrayList Categories
		{
			get { return categories; }
			set { categories = value; }
		}


		protected override void DoWork()
		{
			ParseFile(importPath);
			if (CancelRequested)
				AcknowledgeCancel();
		}

		private void OnProgress(RssService service)
		{
			lock (this)
				FireAsync(this.Progress, new object[] { service });
		}

		private void ParseFile(string path)
		{
			// A failure ends the operation with Failed.
			try 
			{
				stream = new FileStream(path,FileMode.Open,FileAccess.Read, FileShare.Read);		
				ParseChannels();
			}
			finally 
			{
				if (stream != null)
					stream.Close();
			}

		}

		private void ParseChannels() 
		{
			XmlTextReader reader = null;
			try 
			{
				reader = new XmlTextReader(stream);
				// With no resolver, external references such as DTDs are not fetched.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				// Skips the declaration, comments and whitespace, so LocalName below is the root
				// element's name.
				reader.MoveToContent();
				// read the header
				if (reader.LocalName.ToLower() == OcsImportHeader)
				{

					// Accepts either an "xmlns:ocs" or an "ocs" attribute on the root; an rdf root
					// with neither imports nothing.
					if ((reader.GetAttribute("xmlns:ocs") !=  null) || (reader.GetAttribute("ocs") != null))
					{
						RssService service = new RssService();
						OcsParser parser = new OcsParser(service, reader);
						parser.Parse(new OcsParser.Feedback(OnProgress));
						service.HttpLastModified = File.GetCreationTime(importPath);
						categories.Add(service);
					}
					else return;
				}
				else
				if (reader.LocalName.ToLower() == "opml")
				{
					OpmlParser parser = new OpmlParser(categories, reader);
					parser.Parse(new OpmlParser.Feedback(OnProgress));
				}
				else
				{
					return;
				}
			}
			finally
			{
				reader.Close();
			}
		}

		private const string OcsImportHeader = "rdf";
		private FileStream stream;
		private string importPath;
		private ArrayList categories;


	}
}
