namespace MantisUpdater
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using Renci.SshNet;

    /// <summary>
    /// Helper class serves to find the housing on the local network, copy files to it and run commands on it over SSH.
    /// </summary>
    public class UpdateHelper
    {
        const string Username = "pi";
        const string Password = "raspberry";

        /// <summary>
        /// Address of the housing, set by FindHost.
        /// </summary>
        public string address;

        /// <summary>
        /// Looks for the housing in the /24 networks of this computer's interfaces of one type: Wireless80211,
        /// or the NetworkInterfaceType named by the environment variable UPDATER_INTERFACE.
        /// </summary>
        /// <returns>True if a host accepted the housing's login; address then holds it.</returns>
        public bool FindHost()
        {
            if (!Enum.TryParse(Environment.GetEnvironmentVariable("UPDATER_INTERFACE"), out NetworkInterfaceType type))
            {
                type = NetworkInterfaceType.Wireless80211;
            }

            var hosts = NetworkHelper.GetLocalIPv4ByType(type)
                .Select(ip => ip.Substring(0, ip.LastIndexOf('.') + 1))
                .Distinct()
                .SelectMany(network => Enumerable.Range(1, 254).Select(host => network + host))
                .ToArray();
            var pings = hosts.Select(NetworkHelper.PingHostAsync).ToArray();
            Task.WaitAll(pings);
            address = hosts.Where((host, i) => pings[i].Result)
                .FirstOrDefault(host => NetworkHelper.TestConnection(host, Username, Password) == ConnectionResult.Success);
            return address != null;
        }

        /// <summary>
        /// Copies a file to the housing by SCP.
        /// </summary>
        /// <param name="localPath">Path of the file, relative to the program's folder or absolute.</param>
        /// <param name="remotePath">Path of the copy on the housing.</param>
        /// <returns>True if the file was copied, false on any failure.</returns>
        public bool CopyFileFromLocalToRemote(string localPath, string remotePath)
        {
            try
            {
                var file = new FileInfo(Path.Combine(AppContext.BaseDirectory, localPath));
                using (var client = new ScpClient(address, Username, Password, RemotePathTransformation.ShellQuote))
                {
                    client.Connect();
                    client.Upload(file, remotePath);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a shell command on the housing over SSH.
        /// </summary>
        /// <param name="command">The command line.</param>
        /// <returns>The command's standard output followed by its standard error. Connection failures are thrown.</returns>
        public string RunCommand(string command)
        {
            using (var client = new SshClient(address, Username, Password))
            {
                client.Connect();
                var result = client.RunCommand(command);
                return result.Result + result.Error;
            }
        }
    }
}
