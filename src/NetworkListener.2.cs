using System;

namespace ZaldeNex
{
	public interface NetworkListener
	{
		/// <summary>
		/// Arguments are untyped, so callers and implementers must agree on each position's
		/// meaning.
		/// </summary>
		void NetworkEvent(Object obj1, Object obj2, Object obj3);
	}
}
