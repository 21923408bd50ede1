using System.Net.NetworkInformation;

namespace MantisUpdater
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using Renci.SshNet;
    using Renci.SshNet.Common;

    /// <summary>
    /// Helper class serves to get local interface, check reachability of a device and a few more network related stuff.
    /// </summary>
    public class NetworkHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Gets all local IPv4 addresses.
        /// </summary>
        /// <returns>List containing all local IPv4 addresses.</returns>
        public static string[] GetAllLocalIPv4()
        {
            var ipAddrList = new List<string>();
            try
            {
                // If enumeration throws partway through, the addresses already collected are still
                // returned. The result may therefore be partial, not only empty.
                foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (var ip in item.GetIPProperties().UnicastAddresses)
                    {
                        // InterNetwork keeps IPv4 only; IPv6 addresses are skipped.
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddrList.Add(ip.Address.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Will be handled by return value which returns empty list
            }

            return ipAddrList.ToArray();
        }

        /// <summary>
        /// Gets all local IP addresses for a specific interface type.
        /// </summary>
        /// <param name="_type">The type of network interface to check.</param>
        /// <returns>Returns list containing all local IP addresses of _type network interface.</returns>
        public static string[] GetLocalIPv4ByType(NetworkInterfaceType _type = NetworkInterfaceType.Ethernet)
        {
            var ipAddrList = new List<string>();
            try
            {
                // A failure partway through returns whatever addresses were gathered before it.
                foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only interfaces that are up and of the requested type count. GetAllLocalIPv4
                    // applies no status filter and can include addresses of interfaces that are
                    // down.
                    if (item.NetworkInterfaceType == _type && item.OperationalStatus == OperationalStatus.Up)
                    {
                        foreach (var ip in item.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ipAddrList.Add(ip.Address.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Will be handled by return value which returns empty list
            }

            return ipAddrList.ToArray();
        }

        /// <summary>
        /// Pings a server by DNS name.
        /// </summary>
        /// <param name="nameOrAddress">DNS name or IP address. </param>
        /// <returns>True if server is up, false if not.</returns>
        public static bool PingHost(string nameOrAddress)
        {
            var pinged = false;
            // Declared outside the try so that finally can dispose it. It stays null if the
            // constructor throws.
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                var reply = pinger.Send(nameOrAddress);
                // A timeout or an unreachable host comes back as a non-success status rather than
                // an exception, so it also yields false.
                pinged = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                pinger?.Dispose();
            }

            return pinged;
        }

        /// <summary>
        /// Async ping function.
        /// </summary>
        /// <param name="nameOrAddress">Hostname or ip of the device to check reachability.</param>
        /// <returns>True if device is reachable, otherwise false.</returns>
        public static async Task<bool> PingHostAsync(string nameOrAddress)
        {
            var found = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                // Only PingException is caught. Any other exception propagates to the caller after
                // the Ping is disposed.
                var reply = await pinger.SendPingAsync(nameOrAddress);
                found = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                pinger?.Dispose();
            }

            return found;
        }

        /// <summary>
        /// Connect to server with username and password.
        /// </summary>
        /// <param name="host">Hostname or IP address of the host.</param>
        /// <param name="username">The username from the user.</param>
        /// <param name="password">The password for the user authentication.</param>
        /// <returns>Success if the connection was successful, AuthError or NetworkError on failure, None for an empty host.</returns>
        public static ConnectionResult TestConnection(string host, string username, string password)
        {
            var connection = ConnectionResult.None;

            // Only an exactly empty host returns None without trying to connect. Any other host
            // string goes on to the SSH client.
            if (host == string.Empty)
            {
                return connection;
            }

            try
            {
                using (var client = new SshClient(host, username, password))
                {
                    client.KeepAliveInterval = TimeSpan.FromSeconds(10);
                    // Caps the connection attempt at five seconds, so an unreachable device
                    // reports NetworkError quickly instead of blocking the caller.
                    client.ConnectionInfo.Timeout = TimeSpan.FromSeconds(5);
                    client.Connect();
                    // This is set only after Connect returns. Leaving the using block then
                    // disposes the client, so a successful test does not leave a session open.
                    connection = ConnectionResult.Success;
                }
            }
            catch (SshAuthenticationException)
            {
                // A rejected login is kept apart from transport failures, so callers can ask for
                // new credentials instead of reporting the device as offline.
                connection = ConnectionResult.AuthError;
            }
            catch (SshConnectionException)
            {
                connection = ConnectionResult.NetworkError;
            }
            catch (SocketException)
            {
                // Socket errors such as a refused or unreachable port can occur before any SSH
                // exchange, so they count as network failures too.
                connection = ConnectionResult.NetworkError;
            }
            catch (SshOperationTimeoutException)
            {
                // A device that does not answer within the connect timeout counts as a network failure.
                connection = ConnectionResult.NetworkError;
            }

            return connection;
        }

        #endregion
    }
}
