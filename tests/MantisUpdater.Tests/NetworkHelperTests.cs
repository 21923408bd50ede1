namespace MantisUpdater.Tests
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using Xunit;

    public class NetworkHelperTests
    {
        [Fact]
        public async Task LoopbackIsListedAndAnswersPings()
        {
            Assert.Contains("127.0.0.1", NetworkHelper.GetAllLocalIPv4());
            Assert.Contains("127.0.0.1", NetworkHelper.GetLocalIPv4ByType(NetworkInterfaceType.Loopback));
            Assert.True(NetworkHelper.PingHost("127.0.0.1"));
            Assert.True(await NetworkHelper.PingHostAsync("127.0.0.1"));
        }

        [Fact]
        public void TestConnectionTellsTheOutcomes()
        {
            Assert.Equal(ConnectionResult.Success, NetworkHelper.TestConnection("127.0.0.1", "pi", "raspberry"));
            Assert.Equal(ConnectionResult.AuthError, NetworkHelper.TestConnection("127.0.0.1", "pi", "wrong"));
            Assert.Equal(ConnectionResult.NetworkError, NetworkHelper.TestConnection("127.0.0.2", "pi", "raspberry"));
            Assert.Equal(ConnectionResult.None, NetworkHelper.TestConnection("", "pi", "raspberry"));
            // The listener is started but never accepts, so it takes the TCP connection without
            // sending an SSH greeting; the expected result is therefore NetworkError, not
            // AuthError.
            var silent = new TcpListener(IPAddress.Parse("127.0.0.3"), 22);
            silent.Start();
            try
            {
                Assert.Equal(ConnectionResult.NetworkError, NetworkHelper.TestConnection("127.0.0.3", "pi", "raspberry"));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void UpdateHelperFailures()
        {
            // The missing local file fails inside the method's try block, so the failure comes
            // back as false rather than as an exception.
            Assert.False(new UpdateHelper { address = "127.0.0.1" }.CopyFileFromLocalToRemote("missing.dat", "/tmp/missing.dat"));
            Assert.ThrowsAny<Exception>(() => new UpdateHelper { address = "127.0.0.2" }.RunCommand("true"));
        }
    }
}
