/*
 * Writes a list of categories to a file as OPML or OCS on the worker thread, raising Progress for
 * each service the writer reports. DoWork creates the file, picks a writer by the exact,
 * case-sensitive format string, and closes the writer and the stream afterwards. Any other format
 * string leaves an empty file behind.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Collections;
using Obvenia.Threading;
using AsyncOperation = Obvenia.Threading.AsyncOperation;
using System.ComponentModel;
using Rss.Model;

namespace Rss.Controller
{
	public sealed class ExportWorker : AsyncOperation
	{
		// Events
		public event ProgressEvent Progress;
		public delegate void ProgressEvent(RssService service);

		private FileStream stream;
		private string exportPath;
		private string format;
		private string title;
		private ArrayList categories;


		public ExportWorker(ISynchronizeInvoke isi, ArrayList categories, string exportPath, string format, string title) : base(isi)
		{
			this.exportPath = exportPath; 
			this.categories = categories;
			this.format = format;
			this.title = title;
		}

		protected override void DoWork()
		{
			// Cancellation is checked only after the whole file has been written.
			WriteFile(exportPath, format);
			if (CancelRequested)
				AcknowledgeCancel();
		}

		private void OnProgress(RssService service)
		{
			// Progress is raised through FireAsync while holding a lock on the worker.
			lock (this)
				FireAsync(this.Progress, new object[] {service});
		}

		private void WriteFile(string path, string format)
		{
			// A failure ends the operation with Failed.
			try 
			{
				// FileMode.Create truncates an existing file. FileShare.None keeps other openers
				// out while writing.
				stream = new FileStream(path,FileMode.Create,FileAccess.Write, FileShare.None);		
				if (format.Equals("OPML"))
				{
					WriteOpmlChannels();
				}
				else if (format.Equals("OCS"))
				{
					WriteOcsChannels();
				}
			}
			finally 
			{
				if (stream != null)
					stream.Close();
			}

		}

		private void WriteOcsChannels() 
		{
			XmlTextWriter writer = null;
			try 
			{
				writer = new XmlTextWriter(stream,null);
				// OCS output uses only the first entry of categories, which must be an RssService.
				OcsWriter ocsWriter = new OcsWriter((RssService)categories[0], writer);
				ocsWriter.Write(new OcsWriter.Feedback(OnProgress));
			}
			finally
			{
				writer.Close();
			}
		}

		private void WriteOpmlChannels() 
		{
			XmlTextWriter writer = null;
			try 
			{
				writer = new XmlTextWriter(stream,null);
				OpmlWriter opmlWriter = new OpmlWriter(title, categories, writer);
				opmlWriter.Write(new OpmlWriter.Feedback(OnProgress));
			}
			finally
			{
				writer.Close();
			}
		}
	}
}
