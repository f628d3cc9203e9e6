/*
 * Main.SetResourcesCultureInfo sets Resources.Culture from a CultureInfo or from a culture name;
 * an unknown name throws CultureNotFoundException and leaves the previous culture in place.
 */
using System.Globalization;
using PritaVel.Helper;
using PritaVel.Helper.Properties;
using Xunit;

namespace PritaVel.Tests
{
    public class MainTests
    {
        [Fact]
        public void SetResourcesCultureInfo_SetsTheResourceCulture()
        {
            Main.SetResourcesCultureInfo(new CultureInfo("zh-CN"));
            Assert.Equal("zh-CN", Resources.Culture.Name);

            Main.SetResourcesCultureInfo("en-US");
            Assert.Equal("en-US", Resources.Culture.Name);

            Assert.Throws<CultureNotFoundException>(() => Main.SetResourcesCultureInfo("xx-Nowhere"));
            Assert.Equal("en-US", Resources.Culture.Name);
        }
    }
}
