// Stand-in for the VNC engine library, the outside code that checks the licence and applies the
// HTTP tunnel settings. That library can't be had here, so this plain replacement holds only the
// members MainForm calls. It opens no connection, and its licence check refuses every username
// and key.
namespace VNCWindowApp
{
    using System;

    internal static class VncEngine
    {
        /// <summary>
        /// Refuses every licence: there is no key that passes.
        /// </summary>
        public static ErrorCode CheckRegistration(string username, string key)
        {
            return ErrorCode.ERROR_LICENSE_ERROR;
        }

        /// <summary>
        /// Takes the tunnel settings and writes one line naming them to standard output.
        /// </summary>
        public static ErrorCode HttpTunnelConfiguration(bool enableTunneling, string tunnelIp, int tunnelPort, int bypassInPort, int bypassOutPort)
        {
            Console.WriteLine("HTTP tunnel configuration: enableTunneling={0}, tunnelIp={1}, tunnelPort={2}, bypassInPort={3}, bypassOutPort={4}",
                enableTunneling, tunnelIp, tunnelPort, bypassInPort, bypassOutPort);
            return ErrorCode.ERROR_NONE;
        }
    }
}
