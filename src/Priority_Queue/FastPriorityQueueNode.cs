namespace Priority_Queue
{
	public class FastPriorityQueueNode
	{
		/// <summary>
		/// The Priority to insert this node at.
		/// </summary>
		public float Priority { get; protected internal set; }
		/// <summary>
		/// Represents the current position in the queue
		/// </summary>
		public int QueueIndex { get; internal set; }

		/// <summary>
		/// Priority and QueueIndex stay 0 until queue code sets them.
		/// </summary>
		public FastPriorityQueueNode ()
		{
		} 
	}
}
