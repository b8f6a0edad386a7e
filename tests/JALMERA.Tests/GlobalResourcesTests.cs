/*
 * Checks that the first read of GlobalSettings.Instance gives an object that is also what
 * ConfigObject.Instance holds.
 */
using JALMERA.Config;
using JALMERA.GlobalResources;
using Xunit;

namespace JALMERA.Tests
{
    public class GlobalResourcesTests
    {
        [Fact]
        public void GlobalSettingsInstanceReadFirstIsTheConfigObjectSingleton()
        {
            var settings = GlobalSettings.Instance;

            Assert.NotNull(settings);
            Assert.Same(settings, ConfigObject.Instance);
        }
    }
}
