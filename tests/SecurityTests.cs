using SECURITY;
using Xunit;

namespace Tests
{
    public class SecurityTests
    {
        [Fact]
        public void NoDongleRefusesThenDelayReportsTrueWithoutTesting()
        {
            // SDX.dll is absent here: the first check tests and refuses.
            SecureMetric licence = new SecureMetric("1", new byte[10, 8]);
            Assert.False(licence.Check());
            // A second call inside the delay window reports true without touching the dongle.
            Assert.True(licence.Check());
        }
    }
}
