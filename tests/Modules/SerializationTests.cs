/*
 * Round-trips a settings class through the XML serializer and checks that failures come back as
 * result objects with flags rather than exceptions. xUnit builds a new instance for each test.
 * Each test therefore gets its own temporary folder, created in the constructor and deleted with
 * all its contents by Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belrador.Common.Modules.Serialization;
using Xunit;

namespace Belrador.Tests.Modules
{
    public class SiteSettings
    {
        /// <summary>
        /// This default is what GetFileVersion reads back as "2.1" after a round trip.
        /// </summary>
        public string Version { get; set; } = "2.1";
        public string SiteName { get; set; }
        public List<double> Setpoints { get; set; } = new List<double>();
    }

    public class OtherSettings
    {
        public int Count { get; set; }
    }

    public class SerializationTests : IDisposable
    {
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SerializationTests() => Directory.CreateDirectory(_Folder);

        public void Dispose() => Directory.Delete(_Folder, true);

        [Fact]
        public void PayloadIsWrittenAndReadBackWithItsVersion()
        {
            var path = Path.Combine(_Folder, "Site.xml");
            ISerializer<SiteSettings> serializer = new BelradorXMLSerializer<SiteSettings>();

            var written = serializer.Serialize(path, new SiteSettings { SiteName = "North", Setpoints = { 50, 12.5 } });
            var read = serializer.Deserialize(path);

            Assert.True(written.WasSuccessful);
            Assert.True(read.WasSuccessful);
            Assert.Equal("North", read.DeserializedPayload.SiteName);
            Assert.Equal(new[] { 50, 12.5 }, read.DeserializedPayload.Setpoints);
            // A fresh serializer reads the version from the file alone.
            Assert.Equal("2.1", new BelradorXMLSerializer<SiteSettings>().GetFileVersion(path));
        }

        [Fact]
        public void MissingUnreadableForeignAndUnwritableFilesComeBackAsFailedResults()
        {
            var serializer = new BelradorXMLSerializer<SiteSettings>();

            var missingPath = Path.Combine(_Folder, "Missing.xml");
            // A missing file gives a failed result whose message names the path, with neither
            // error flag set.
            var missing = serializer.Deserialize(missingPath);
            Assert.False(missing.WasSuccessful);
            Assert.Contains(missingPath, missing.ErrorMessage);
            Assert.False(missing.WasStreamWriterError || missing.WasXmlSerializerError);

            var brokenPath = Path.Combine(_Folder, "Broken.xml");
            // Truncated XML fails as a serializer error and leaves no payload.
            File.WriteAllText(brokenPath, "<SiteSettings><Version>2.1</Version><SiteName>");
            var broken = serializer.Deserialize(brokenPath);
            Assert.False(broken.WasSuccessful);
            Assert.True(broken.WasXmlSerializerError);
            Assert.Null(broken.DeserializedPayload);

            var foreignPath = Path.Combine(_Folder, "Other.xml");
            // A file written for another type has no version for this type and fails to
            // deserialize as a serializer error.
            Assert.True(new BelradorXMLSerializer<OtherSettings>().Serialize(foreignPath, new OtherSettings { Count = 3 }).WasSuccessful);
            Assert.Null(serializer.GetFileVersion(foreignPath));
            var foreign = serializer.Deserialize(foreignPath);
            Assert.False(foreign.WasSuccessful);
            Assert.True(foreign.WasXmlSerializerError);

            // Writing into a folder that does not exist fails at the stream writer, not the
            // serializer.
            var unwritable = serializer.Serialize(Path.Combine(_Folder, "NoSuchFolder", "Site.xml"), new SiteSettings());
            Assert.False(unwritable.WasSuccessful);
            Assert.True(unwritable.WasStreamWriterError);
            Assert.False(unwritable.WasXmlSerializerError);
        }
    }
}
