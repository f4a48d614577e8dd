using System.Net.Sockets;

namespace SolnoRix.Utility
{
    public static class SocketUtility
    {
        /// <summary>
        /// Shuts down and closes the socket, ignoring errors from one already closed, and clears the reference.
        /// </summary>
        public static void SafeShutdownClose(ref Socket socket)
        {
            var s = socket;
            socket = null;
            if (s == null)
            {
                return;
            }
            try
            {
                s.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }
            s.Close();
        }
    }
}
