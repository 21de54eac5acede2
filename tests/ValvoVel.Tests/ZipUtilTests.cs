/*
 * Builds folders and zips under the temp path and checks ZipUtil's output with SharpZipLib's
 * reader. Zipping a folder stores files under bare names and keeps empty folders, and a password
 * encrypts entries that unzip with the same password. A hand-written zip with a nested path, an
 * .ini file and a name that climbs out of the folder shows what UnZipFiles extracts, and that its
 * last argument set to true deletes the archive.
 */
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace ValvoVel.Tests
{
    public class ZipUtilTests
    {
        static string NewFolder()
        {
            // A random name under the temp path keeps runs from colliding.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ZipFilesStoresBareNamesAndEmptyFolders()
        {
            string root = NewFolder(), input = Path.Combine(root, "in");
            Directory.CreateDirectory(Path.Combine(input, "sub"));
            Directory.CreateDirectory(Path.Combine(input, "empty"));
            File.WriteAllText(Path.Combine(input, "a.txt"), "A");
            File.WriteAllText(Path.Combine(input, "sub", "b.txt"), "B");

            string zip = Path.Combine(root, "folder.zip");
            ZipUtil.ZipFiles(input, zip, null);
            using (ZipFile zipFile = new ZipFile(zip))
            {
                // sub/b.txt is stored as "b.txt", so files lose their folders, while the empty
                // folder stays as a directory entry, "empty/".
                Assert.Equal(new[] { "a.txt", "b.txt", "empty/" },
                    zipFile.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n).ToArray());
                Assert.True(zipFile.GetEntry("empty/").IsDirectory);
            }

            string secret = Path.Combine(root, "secret.zip"), output = Path.Combine(root, "out");
            ZipUtil.ZipFiles(new[] { Path.Combine(input, "a.txt"), Path.Combine(input, "sub", "b.txt") }, secret, "pw");
            using (ZipFile zipFile = new ZipFile(secret))
                Assert.True(zipFile.GetEntry("b.txt").IsCrypted);
            // With false the archive is kept, which is checked at the end.
            ZipUtil.UnZipFiles(secret, output, "pw", false);
            Assert.Equal("A", File.ReadAllText(Path.Combine(output, "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(output, "b.txt")));
            Assert.True(File.Exists(secret));
        }

        [Fact]
        public void UnZipFilesKeepsPathsAndSkipsIniAndOutsideEntries()
        {
            string root = NewFolder(), zip = Path.Combine(root, "t.zip"), output = Path.Combine(root, "out");
            using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
            {
                // Each entry's content is its own name, so an extracted file shows which entry it
                // came from.
                foreach (string name in new[] { "sub/b.txt", "setup.ini", "../evil.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(name);
                    stream.Write(data, 0, data.Length);
                }
            }

            ZipUtil.UnZipFiles(zip, output, null, true);

            // The nested path is recreated under the output folder.
            Assert.Equal("sub/b.txt", File.ReadAllText(Path.Combine(output, "sub", "b.txt")));
            // The .ini entry is skipped, and "../evil.txt" is not written above the output folder.
            Assert.False(File.Exists(Path.Combine(output, "setup.ini")));
            Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
            // With true the archive is deleted after extraction.
            Assert.False(File.Exists(zip));
        }
    }
}
