/*
 * Checks how launcher arguments become ApplicationParameters and when the program counts as
 * stand-alone. The assembly attribute turns off parallel runs for every test class, because all of
 * them share static parameters and settings.
 */
using PM7.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PublishingManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherArgumentsAreReadAndNoArgumentsMeansStandAlone()
        {
            // Clearing _Parameters first keeps values from earlier tests out of the result.
            ApplicationParameters._Parameters = null;
            bool read = ApplicationParameters.ReadApplicationParameters(new[] {
                "manifest=/tmp/a/System.Manifest.txt", " /ID =bob", "pw=secret", "settings=/tmp/s",
                "pmwuser=u", "pmwtoken=t", "color=red" });

            Assert.True(read);
            Assert.Equal("/tmp/a/System.Manifest.txt", ApplicationParameters.ManifestPath);
            // " /ID =bob" still gives UserName "bob", so the key's spaces and slash are dropped
            // and the value is taken as "bob".
            Assert.Equal("bob", ApplicationParameters.UserName);
            Assert.Equal("secret", ApplicationParameters.Password);
            Assert.Equal("/tmp/s", ApplicationParameters.SettingPath);
            Assert.Equal("u", ApplicationParameters.PMWUserName);
            Assert.Equal("t", ApplicationParameters.PMWToken);
            // An unknown key such as color is not kept.
            Assert.False(ApplicationParameters.Parameters.ContainsKey("color"));
            Assert.False(ApplicationParameters.IsStandAlone);

            ApplicationParameters._Parameters = null;
            // An empty argument list still reads successfully and means stand-alone.
            Assert.True(ApplicationParameters.ReadApplicationParameters(new string[0]));
            Assert.True(ApplicationParameters.IsStandAlone);
        }
    }
}
