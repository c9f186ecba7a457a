/*
 * Declares the three-argument callback through which MainForm receives network events.
 */
namespace ZaldeNex
{
    public delegate void NetworkEventHandler(object obj1, object obj2, object obj3);

    public interface NetworkListener
    {
        void NetworkEvent(object obj1, object obj2, object obj3);
    }
}
