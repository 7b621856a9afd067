using Xunit;

namespace Main.Tests
{
    public class MyModelTests
    {
        [Fact]
        public void PluginDataReadsRobinSampleThroughPublicGetters()
        {
            // As Mainframe.LoadPluginA builds the data for the "UI" plug-in.
            object data = new MyModel().InitializePluginData();

            Assert.Equal("Robin", ReadPublic(data, "FirstName"));
            Assert.Equal("Sample", ReadPublic(data, "LastName"));
        }

        // WPF binding reads the property through its public getter.
        private static object ReadPublic(object data, string propName)
        {
            return data.GetType().GetProperty(propName).GetGetMethod().Invoke(data, null);
        }
    }
}
