/*
 * Checks that EncryptHelper round-trips a settings file. encrypt writes a file under the current
 * directory that must not contain the plain key names. Decrypt and DecryptSplit then turn it back
 * into connection settings, with master as the catalog and no Provider key.
 */
using System.IO;
using DAL;
using Xunit;

namespace DalvoNia.Tests
{
    public class DalTests
    {
        [Fact]
        public void SettingsFileWrittenByEncryptIsReadBackByDecrypt()
        {
            // The leading slash is needed because the path is built by plain concatenation with
            // the current directory, and the GUID keeps runs from sharing a file.
            string name = "/settings-" + System.Guid.NewGuid().ToString("N") + ".dat";
            Assert.True(EncryptHelper.encrypt(name, "srv", "sa", "pw"));
            string path = Directory.GetCurrentDirectory() + name;
            Assert.DoesNotContain("Data Source", File.ReadAllText(path));
            var settings = EncryptHelper.DecryptSplit(EncryptHelper.Decrypt(path));
            File.Delete(path);
            Assert.Equal("srv", settings["Data Source"]);
            Assert.Equal("master", settings["Initial Catalog"]);
            Assert.Equal("sa", settings["User ID"]);
            Assert.Equal("pw", settings["Password"]);
            Assert.False(settings.ContainsKey("Provider"));
        }

        [Fact]
        public void DecryptOfMissingFileIsEmptyAndSplitSkipsSegmentsWithoutValueAndKeepsAnEqualsSignInOne()
        {
            Assert.Equal("", EncryptHelper.Decrypt("/no/such/file.dat"));
            // Segments a=1 and c=2=3 are kept, while b has no value and the trailing empty segment
            // gives nothing, so two entries remain and c keeps all text after its first equals
            // sign.
            var parts = EncryptHelper.DecryptSplit("a=1;b;c=2=3;");
            Assert.Equal(2, parts.Count);
            Assert.Equal("2=3", parts["c"]);
        }
    }
}
