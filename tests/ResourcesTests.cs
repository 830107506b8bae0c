using System.Globalization;
using Brimerel.MIP.Reader.Alpha.Instrument.Resources;
using Xunit;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EmbeddedTextsAreFound()
        {
            Assert.Equal("Unknown startup check 40", string.Format(CultureInfo.InvariantCulture, VarioskanLux_Instrument.StartupStatus_UnknownItem, 40));
            Assert.NotNull(VarioskanLux_Instrument.ResourceManager.GetString("LuminoMotorX"));
        }
    }
}
