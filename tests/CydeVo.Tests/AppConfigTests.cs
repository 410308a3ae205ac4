using CydeVo;
using Xunit;

namespace CydeVo.Tests
{
    public class AppConfigTests
    {
        // Settings, the server choice and logout all rest on a saved value being read back and a
        // removed one being gone.
        [Fact]
        public void SetValueIsReadBackAndRemoveValueDropsIt()
        {
            AppConfig.setValue("comm", "COM3");
            AppConfig.setValue("comm", "COM4");
            Assert.Equal("COM4", AppConfig.getValue("comm"));

            AppConfig.removeValue("comm");
            Assert.Null(AppConfig.getValue("comm"));
        }
    }
}
