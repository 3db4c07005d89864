using System.Net;
using System.Net.Sockets;

namespace Util
{
    public static class Host
    {
        /// <summary>
        /// Returns this machine's first IPv4 address, or the loopback address when it has none.
        /// </summary>
        public static string GetHostIP()
        {
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                    return address.ToString();
            }
            return IPAddress.Loopback.ToString();
        }
    }
}
