/*
 * Exercises the AutomationMachine.Data file helpers against the real disk: AmTemp paths under an
 * AM.tmp folder in the system temp path, DirectoryUtilities sizing, listing and metadata, the copy
 * that drops a trailing GUID, FileUtilities writing and copying, and image loading. Scratch files
 * live in a TempDir disposed at the end of each test. Names written straight into the shared temp
 * folder are fresh GUIDs, so parallel or earlier runs cannot collide.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using AutomationMachine.Data;
using Xunit;

namespace PatchWizard.Tests.AutomationMachine
{
    public class FileSystemTests
    {
        [Fact]
        public void AmTemp_GivesPathsInItsFolderAndDeletes()
        {
            var name = Guid.NewGuid().ToString();
            var path = AmTemp.NewTempFile(name);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "AM.tmp", name), path);
            Assert.True(Directory.Exists(AmTemp.GetTempPath()));
            Assert.Equal(path + ".zip", AmTemp.NewTempZipFile(name));
            // Called with no name, NewTempFile is expected to name the file with a GUID.
            Assert.True(Guid.TryParse(Path.GetFileName(AmTemp.NewTempFile()), out _));
            // Writing through GetTempFilePath and then checking path shows that it must give the
            // same path NewTempFile gave for that name.
            File.WriteAllText(AmTemp.GetTempFilePath(name), "x");
            AmTemp.DeleteTempFile(name);
            Assert.False(File.Exists(path));
            // A second delete of a file that is already gone must not throw, because xUnit fails
            // the test on any exception.
            AmTemp.DeleteTempFile(name);

            var dir = AmTemp.GetTempPath(name);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // The directory holds a subfolder, so DeleteDirectory must remove non-empty trees, and
            // the repeat call below must tolerate a missing one.
            AmTemp.DeleteDirectory(dir);
            Assert.False(Directory.Exists(dir));
            AmTemp.DeleteDirectory(dir);
        }

        [Fact]
        public void DirectoryUtilities_SizesListsAndDescribesFiles()
        {
            using (var t = new TempDir())
            {
                t.File("a.txt", "12");
                t.File("b.txt", "345");
                t.File(Path.Combine("sub", "c.txt"), "6");
                // Size counts every level: 2 + 3 + 1 = 6 bytes, while GetDirectoryFiles is
                // expected to list only the two top-level files.
                Assert.Equal(6, DirectoryUtilities.GetDirectorySize(t.Path));
                Assert.Equal(2, DirectoryUtilities.GetDirectoryFiles(t.Path).Length);

                var meta = DirectoryUtilities.GetDirectoryFilesMetaData(t.Path);
                var sep = Path.DirectorySeparatorChar;
                // Each tuple holds the path relative to the root with a leading separator, the UTC
                // last-write time and the length in bytes; the nested file is expected last.
                Assert.Equal(new[] { $"{sep}a.txt", $"{sep}b.txt", $"{sep}sub{sep}c.txt" }, meta.Select(m => m.Item1));
                Assert.Equal(new[] { 2L, 3, 1 }, meta.Select(m => m.Item3));
                Assert.Equal(File.GetLastWriteTimeUtc(Path.Combine(t.Path, "a.txt")), meta[0].Item2);

                var created = Path.Combine(t.Path, "new");
                Assert.False(DirectoryUtilities.DoesDirectoryExist(created));
                DirectoryUtilities.EnsureDirectoryCreated(created);
                // The repeated call checks that an existing directory is accepted without error.
                DirectoryUtilities.EnsureDirectoryCreated(created);
                Assert.True(DirectoryUtilities.DoesDirectoryExist(created));
            }
        }

        [Theory]
        [InlineData("r", ".0f8fad5b-d9cb-469f-a165-70867728950e")]
        [InlineData("r", "")]
        [InlineData("", "")]
        public void GetFilePathWithStrippedTrailingGuid_CopiesToTempWithoutGuid(string prefix, string suffix)
        {
            using (var t = new TempDir())
            {
                // The dashless GUID in the name itself must survive, so only a dot followed by a
                // hyphenated GUID counts as the trailing GUID; the empty prefix makes the name
                // start with that GUID.
                var name = prefix + Guid.NewGuid().ToString("N");
                var copy = DirectoryUtilities.GetFilePathWithStrippedTrailingGuid(t.File(name + suffix + ".txt", "data"));
                try
                {
                    // The copy lands in the system temp folder, not beside the source, which is
                    // why finally deletes it there.
                    Assert.Equal(Path.Combine(Path.GetTempPath(), name + ".txt"), copy);
                    Assert.Equal("data", File.ReadAllText(copy));
                }
                finally { File.Delete(copy); }
            }
        }

        [Fact]
        public void FileUtilities_WriteCopyAndDelete()
        {
            using (var t = new TempDir())
            {
                var name = Guid.NewGuid().ToString("N");
                var file = FileUtilities.CreateTemporaryFileFromByteArray(name, new byte[] { 1, 2 });
                Assert.Equal(Path.Combine(Path.GetTempPath(), name), file);
                // A same-named file already in the target lets the test check that CopyFile
                // overwrites it with the new bytes.
                t.File(name, "old");
                FileUtilities.CopyFile(file, t.Path);
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(t.Path, name)));
                FileUtilities.DeleteFile(file);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void ExtracImageFromFile_ReadsImageOrGivesNullWhenMissing()
        {
            using (var t = new TempDir())
            {
                var png = Path.Combine(t.Path, "i.png");
                using (var bmp = new Bitmap(2, 3)) bmp.Save(png, ImageFormat.Png);
                // A missing file must give null rather than throw.
                Assert.Null(AmIconUtilities.ExtracImageFromFile(Path.Combine(t.Path, "none.png")));
                using (var image = AmIconUtilities.ExtracImageFromFile(png))
                    Assert.Equal(new Size(2, 3), image.Size);
            }
        }
    }
}
