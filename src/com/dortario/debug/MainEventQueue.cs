using System;
using System.Collections;

namespace com.dortario.debug
{
	/**
	 * This class represents a thread-safe queue.
	 */
	class MainEventQueue
	{
		private Queue queue = new Queue();

		/**
		 * Add a new object to the back of the queue.
		 */
		public void enqueue(Object o)
		{
			lock (queue)
			{
				queue.Enqueue(o);
				// One item wakes one waiter, which fits the single consumer here.
				System.Threading.Monitor.Pulse(queue);
			}
		}

		/**
		 * Removes and returns an object from the front of the queue. If no
		 * object is available, the calling thread will wait until an object
		 * is added to the queue.
		 */
		public Object dequeue()
		{
			lock (queue)
			{
				// Count is re-checked after every wake-up, so a waiter never dequeues from an
				// empty queue.
				while (queue.Count == 0)
					System.Threading.Monitor.Wait(queue);
				return queue.Dequeue();
			}
		}
	}
}
