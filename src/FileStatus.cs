/*
 * Enumerates file transfer states, with the eight sending-side values first and the receiving-side
 * values after.
 */
namespace ZaldeNex
{
	public enum FileStatus
	{
		SEND_FRIEND_NOT_SELECT,
		SEND_FRIEND_REJECT,
		SEND_SENDING,
		SEND_FRIEND_CANCEL,
		SEND_USER_REJECT,
		SEND_USER_CANCEL,
		SEND_SUCCESS,
		SEND_FAIL,
		/// <summary>
		/// Implicit numbering from zero makes this value 8, the first receive-side state.
		/// </summary>
		RECEIVE_USER_NOT_SELECT,
		RECEIVE_USER_REJECT,
		RECEIVE_RECEIVING,
		RECEIVE_USER_CANCEL,
		RECEIVE_FRIEND_REJECT,
		RECEIVE_FRIEND_CANCEL,
		RECEIVE_SUCCESS,
		RECEIVE_FAIL
	}
}
