/*
 * Declares an empty class with no members.
 */
namespace ZaldeNex
{
	public class ZaldeNexConst
	{
	}
}
