/*
 * Checks that BelleLix's XmlSerializer writes a DirectoryInfo to XML but throws a
 * SerializationException when reading it back.
 */
using System.IO;
using System.Runtime.Serialization;
using BelleLix.Utilities.Serialization;
using Xunit;

namespace BelleLix.Tests
{
    public class DesignFileTests
    {
        [Fact]
        public void ADesignFileNamesOnlyDesignTypes()
        {
            var serializer = new XmlSerializer();
            string xml = serializer.Serialize(new DirectoryInfo(Path.GetTempPath()));
            Assert.Throws<SerializationException>(() => serializer.Deserialize(xml));
        }
    }
}
