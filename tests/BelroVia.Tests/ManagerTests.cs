/*
 * Loading the invariant culture's resources makes that Manager the shared Instance. String lookups
 * give the text for a key and null for an unknown key, and icon lookups give null for a key that
 * names a string.
 */
using System.Globalization;
using BelroVia;
using Xunit;

namespace BelroVia.Tests
{
    public class ManagerTests
    {
        [Fact]
        public void LoadResourceThenGetStringAndIcon()
        {
            Manager m = Manager.LoadResource(CultureInfo.InvariantCulture);
            Assert.Same(m, Manager.Instance());
            Assert.Equal("Cancel", m.GetString("CancelButton"));
            Assert.Equal("File '{0}' missing!", m.GetString("MissingFileX"));
            Assert.Null(m.GetString("NoSuchKey"));
            Assert.NotNull(m.GetIco("ExportIco"));
            Assert.Null(m.GetIco("CancelButton"));
        }
    }
}
