using SECURITY;
using Xunit;

namespace Tests
{
    public class SecurityTests
    {
        [Fact]
        public void NoDongleRefusesThenDelayReportsTrueWithoutTesting()
        {
            // SDX.dll is absent here: the first check tests and refuses, the program stays LITE.
            SecureMetric licence = new SecureMetric("1", new byte[10, 8]);
            Assert.False(licence.Check());
            Assert.Equal(Security.PROGRAMMODE.LITE, licence.ProgramMode);
            // A second call inside the delay window reports true without touching the dongle.
            Assert.True(licence.Check());
        }
    }
}
