/*
 * Round-trips SampleFileModel through the XML serialization helper and the file backup helper,
 * inside a folder of its own. xUnit builds a new instance for each test, so the constructor and
 * Dispose create and delete a unique temp folder around every test. The first test saves, backs
 * up, overwrites and restores. The second covers an unreadable file, a save that fails and a
 * backup of an empty file.
 */
using System;
using System.IO;
using Belrador.MVVM.Utils.FileBackUp;
using Belrador.MVVM.Utils.Serialization;
using Xunit;

namespace Belrador.Tests.Base
{
    public class SampleFileModel
    {
        public string Version { get; set; } = "1.0";
        public string SiteName { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Adds nothing, so only its runtime type differs from SampleFileModel.
    /// </summary>
    public class OtherFileModel : SampleFileModel
    {
    }

    public class FileModelTests : IDisposable
    {
        /// <summary>
        /// The N format gives 32 hex digits without dashes, which makes a fresh folder name for
        /// every instance.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FileModelTests() => Directory.CreateDirectory(_Folder);

        public void Dispose() => Directory.Delete(_Folder, true);

        [Fact]
        public void ModelIsSavedBackedUpAndLoadedBack()
        {
            var path = Path.Combine(_Folder, "Default.Config");
            var helper = new BelradorFileSerializationHelper<SampleFileModel>();

            Assert.True(helper.Serialize(path, new SampleFileModel { SiteName = "North", Count = 3 }).WasSuccessful);
            Assert.True(new FileBackUpHelper(path).BackUp());
            // The backup now holds North and the file holds South, so the restore below must bring
            // North back.
            Assert.True(helper.Serialize(path, new SampleFileModel { SiteName = "South", Count = 4 }).WasSuccessful);

            // Neither save set Version, so it comes from the property's default, 1.0.
            Assert.Equal("1.0", helper.GetFileVersion(path));
            Assert.Equal("South", helper.Deserialize(path).DeserializedModel.SiteName);

            Assert.True(new FileBackUpHelper(path).Restore());
            var restored = helper.Deserialize(path);
            Assert.True(restored.WasSuccessful);
            Assert.Equal("North", restored.DeserializedModel.SiteName);
            Assert.Equal(3, restored.DeserializedModel.Count);
        }

        [Fact]
        public void UnreadableFileComesBackAsAFailedResultAndAnEmptyFileIsNotBackedUp()
        {
            var path = Path.Combine(_Folder, "Broken.Config");
            // The elements are left unclosed, so reading fails part way through.
            File.WriteAllText(path, "<SampleFileModel><SiteName>");

            var helper = new BelradorFileSerializationHelper<SampleFileModel>();
            var result = helper.Deserialize(path);
            Assert.False(result.WasSuccessful);
            Assert.True(result.WasXmlSerializerError);

            // A save that fails while serializing (a type the serializer does not know) leaves the
            // saved file as it was.
            var saved = Path.Combine(_Folder, "Default.Config");
            Assert.True(helper.Serialize(saved, new SampleFileModel { SiteName = "North" }).WasSuccessful);
            Assert.True(helper.Serialize(saved, new OtherFileModel()).WasXmlSerializerError);
            Assert.Equal("North", helper.Deserialize(saved).DeserializedModel.SiteName);

            File.WriteAllText(path, string.Empty);
            Assert.False(new FileBackUpHelper(path).BackUp());
            // An empty file gets no backup: BackUp returns false and no file with the .BackUp
            // suffix appears.
            Assert.False(File.Exists(path + ".BackUp"));
        }
    }
}
