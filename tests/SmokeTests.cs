using Xunit;
using ZenreNo.Configuration;

namespace ZenreNo.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void PortalConstantsAreThere()
        {
            Assert.Equal(0, StStr.DefaultPortalID);
        }
    }
}
