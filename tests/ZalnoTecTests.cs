/*
 * Checks the conversion of TinyPositiveFloat to float: three packed values with known results, and
 * the all-ones value, which must stay just below 16.
 */
using ZalnoTec;
using Xunit;

namespace Tests
{
    public class ZalnoTecTests
    {
        // Values from the comments of TinyPositiveFloat: 1.0, 1.5, a denormal and the saturated top.
        [Theory]
        [InlineData((ushort)0x8000, 1.0f)]
        [InlineData((ushort)0x9000, 1.5f)]
        [InlineData((ushort)4096, 0.0625f)]
        public void PackedCountsDecode(ushort packed, float expected)
        {
            // The precision argument compares both values rounded to 5 decimals.
            Assert.Equal(expected, (float)new TinyPositiveFloat(packed), 5);
        }

        [Fact]
        public void SaturatedTopIsJustBelowSixteen()
        {
            float top = (float)new TinyPositiveFloat((ushort)0xFFFF);
            Assert.True(top < 16f && top > 15.99f);
        }
    }
}
