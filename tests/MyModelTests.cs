using System.Linq;
using System.Reflection;
using Xunit;

namespace Main.Tests
{
    public class MyModelTests
    {
        [Fact]
        public void PluginDataReadsRobinSampleThroughPublicGetters()
        {
            // As Mainframe.LoadUIPlugin builds the data for the "UI" plug-in.
            object data = new MyModel().InitializePluginData();

            Assert.Equal("Robin", ReadPublic(data, "FirstName"));
            Assert.Equal("Sample", ReadPublic(data, "LastName"));

            // Both properties' accessors share a signature, so a shared name would make the
            // .NET Framework loader reject the type.
            var names = data.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public |
                BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Select(m => m.Name).ToList();
            Assert.Equal(names.Count, names.Distinct().Count());
        }

        // WPF binding reads the property through its public getter.
        private static object ReadPublic(object data, string propName)
        {
            return data.GetType().GetProperty(propName).GetGetMethod().Invoke(data, null);
        }
    }
}
