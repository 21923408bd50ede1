// The tests share the housing stand-in (stubs/device/start.sh), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MantisUpdater.Tests
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using MantisUpdater.Host;
    using Xamarin.Forms;
    using Xunit;

    public class PageTests
    {
        [Fact]
        public void AppOpensThePage()
        {
            // Each test calls Platform.Start, which builds a fresh App and page, so no page state
            // carries over between tests.
            var page = Platform.Start();

            Assert.Contains("version 2.10.3.", page.FindByName<Label>("description").Text);
            Assert.Equal("Update Firmware", page.FindByName<Button>("button").Text);
            Assert.Equal("", page.FindByName<Editor>("status").Text);
        }

        [Fact]
        public void ClickWithoutHousingReportsConnectionError()
        {
            // The variable is process-wide and other tests set it to Loopback, so it is cleared
            // here. FindHost then scans only Wireless80211 networks, where no housing is expected.
            Environment.SetEnvironmentVariable("UPDATER_INTERFACE", null);
            var page = Platform.Start();

            Assert.Equal("Connection Error", Platform.Click(page));
            Assert.Matches(@"^Looking for .* \.\.\. Could not find .* on the network\.\n", page.FindByName<Editor>("status").Text);
            Assert.True(page.FindByName<Button>("button").IsEnabled);
        }

        [Fact]
        public void ClickUpdatesTheHousing()
        {
            Environment.SetEnvironmentVariable("UPDATER_INTERFACE", "Loopback");
            // A folder left by an earlier run would let the size check below pass even if this
            // update copied nothing.
            if (Directory.Exists("/home/pi/mantis"))
            {
                Directory.Delete("/home/pi/mantis", true);
            }

            var page = Platform.Start();

            Assert.Equal("Update Success!", Platform.Click(page));
            Assert.EndsWith("Update complete. Please turn the power off and on.\n", page.FindByName<Editor>("status").Text);
            Assert.Equal(408305, new FileInfo("/home/pi/mantis/mantis.py").Length);
        }

        [Fact]
        public async Task FailedPreparationCopiesTheLog()
        {
            Environment.SetEnvironmentVariable("UPDATER_INTERFACE", "Loopback");
            // Left by root, so that pi's shell can't overwrite it.
            File.WriteAllText("/tmp/mantis_upload.tgz", "");
            // The finally block deletes the blocking file so that later tests can upload again.
            try
            {
                var page = Platform.Start();

                Assert.Equal("Preparation Error", Platform.Click(page));
                var status = page.FindByName<Editor>("status").Text;
                Assert.Contains("Preparation Error. The log has been copied", status);
                Assert.EndsWith("Permission denied\n", status);
                // The Clipboard stub keeps the text in memory, so reading it back shows that the
                // page copied the whole status log.
                Assert.Equal(status, await Xamarin.Essentials.Clipboard.GetTextAsync());
            }
            finally
            {
                File.Delete("/tmp/mantis_upload.tgz");
            }
        }
    }
}
