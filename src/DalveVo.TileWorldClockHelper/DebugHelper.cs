/*
 * Offers a static message method whose empty body discards everything.
 */
using System.Net.Sockets;
using System.Windows;

namespace DalveVo.TileWorldClockHelper
{
    public static class DebugHelper
    {
        public static void dbgmsg(string msg)
        {
        }

    }
}
