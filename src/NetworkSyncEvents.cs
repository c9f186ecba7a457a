namespace ZaldeNex
{
	using System.Threading;

	public class NetworkSyncEvents
	{
		/// <summary>
		/// Set by the receive thread when lines are queued for the process thread.
		/// </summary>
		public AutoResetEvent invokeProcessProtocolEvent = new AutoResetEvent(false);
		/// <summary>
		/// Set by the process thread when a CTOC line and its payload have been handled.
		/// </summary>
		public AutoResetEvent invokeWaitProtocolEvent = new AutoResetEvent(false);
		/// <summary>
		/// Set when the RESS answer a chat request waits for has arrived.
		/// </summary>
		public AutoResetEvent invokeSyncProtocolEvent = new AutoResetEvent(false);
	}
}
