/*
 * Base for background jobs. Start resets the cancel flags and the done event, then runs DoWork on
 * a new background thread. When DoWork returns, Run reports Cancelled if the subclass called
 * AcknowledgeCancel and Completed if it did not; an exception reports Failed instead. Events reach
 * the target's thread through FireAsync, and the done event is set last, so WaitUntilDone returns
 * only after the outcome has been sent.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Obvenia.Threading
{
	/// <summary>
	/// Runs DoWork on a worker thread and raises exactly one of Completed, Cancelled or Failed
	/// on the thread of the ISynchronizeInvoke target.
	/// </summary>
	public abstract class AsyncOperation
	{
		private ISynchronizeInvoke target;
		private bool cancelRequested;
		private bool cancelAcknowledged;
		/// <summary>
		/// Created in the signalled state, so WaitUntilDone returns at once if Start has not run
		/// yet.
		/// </summary>
		private ManualResetEvent done = new ManualResetEvent(true);

		public event EventHandler Completed;
		public event EventHandler Cancelled;
		public event ThreadExceptionEventHandler Failed;

		public AsyncOperation(ISynchronizeInvoke target)
		{
			this.target = target;
		}

		protected abstract void DoWork();

		public bool CancelRequested
		{
			get { lock (this) return cancelRequested; }
		}

		protected void AcknowledgeCancel()
		{
			lock (this) cancelAcknowledged = true;
		}

		public void Start()
		{
			lock (this)
			{
				cancelRequested = false;
				cancelAcknowledged = false;
				// Reset under the lock together with the flags, so a waiter blocks from this Start
				// until Run's finally block sets it again.
				done.Reset();
			}
			Thread thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Start();
		}

		public void Cancel()
		{
			lock (this) cancelRequested = true;
		}

		public void WaitUntilDone()
		{
			done.WaitOne();
		}

		private void Run()
		{
			try
			{
				DoWork();
				lock (this)
				{
					if (cancelAcknowledged)
						FireAsync(Cancelled, new object[] { this, EventArgs.Empty });
					else
						FireAsync(Completed, new object[] { this, EventArgs.Empty });
				}
			}
			catch (Exception e)
			{
				FireAsync(Failed, new object[] { this, new ThreadExceptionEventArgs(e) });
			}
			finally
			{
				done.Set();
			}
		}

		protected void FireAsync(Delegate dlg, object[] args)
		{
			if (dlg == null)
				return;
			// With no target, or when already on the target's thread, the handlers run directly;
			// otherwise BeginInvoke queues them on that thread without waiting for them.
			if (target == null || !target.InvokeRequired)
				dlg.DynamicInvoke(args);
			else
			{
				try
				{
					target.BeginInvoke(dlg, args);
				}
				catch (InvalidOperationException)
				{
					// the target's window is gone, so there is nobody left to tell
				}
			}
		}
	}
}
