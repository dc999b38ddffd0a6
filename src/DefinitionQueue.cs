using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

// items handled one by one on a consumer thread, started by the first item added; the errors are kept for the caller
internal sealed class DefinitionQueue<T>
{
	private readonly Action<T> process;
	private readonly ConcurrentQueue<T> items = new ConcurrentQueue<T>();
	private readonly List<string> errors = new List<string>();
	private readonly object sync = new object();
	private int busyCount;
	private bool addingStopped;
	private Thread consumerThread;

	public DefinitionQueue(Action<T> process)
	{
		this.process = process;
	}

	public bool IsConsumerThreadRunning
	{
		get { return consumerThread != null && consumerThread.IsAlive; }
	}

	public void Add(T item)
	{
		lock (sync)
		{
			if (addingStopped)
				return;

			// The count is raised before the item is queued and lowered only after it has been
			// handled. IsEmpty therefore stays false while the last item is still running.
			Interlocked.Increment(ref busyCount);
			items.Enqueue(item);
			if (!IsConsumerThreadRunning)
			{
				consumerThread = new Thread(Consume);
				consumerThread.IsBackground = true;
				consumerThread.Start();
			}
		}
	}

	// no item waiting or being handled
	public bool IsEmpty()
	{
		return Volatile.Read(ref busyCount) == 0;
	}

	// the items added from now on are dropped
	public void StopAdding()
	{
		lock (sync)
		{
			addingStopped = true;
		}
	}

	public void GetErrors(out string message)
	{
		lock (sync)
		{
			message = string.Join(Environment.NewLine, errors);
			// Each error is reported once, since reading the errors clears them.
			errors.Clear();
		}
	}

	private void Consume()
	{
		while (true)
		{
			T item;
			lock (sync)
			{
				// The thread clears itself under the same lock that Add holds. An item added
				// concurrently is then either taken by this thread or starts a new one.
				if (!items.TryDequeue(out item))
				{
					consumerThread = null;
					return;
				}
			}

			try
			{
				process(item);
			}
			catch (Exception exception)
			{
				lock (sync)
				{
					// Only the message is kept. The failed item still counts as done.
					errors.Add(exception.Message);
				}
			}
			finally
			{
				Interlocked.Decrement(ref busyCount);
			}
		}
	}
}
