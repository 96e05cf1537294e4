/*
 * Runs FolderCreator against a dest folder inside a new temporary root, which each test deletes
 * whole. The tests fix the dated name rule (today's date, then the same with (1), (2) as each name
 * is taken), the result codes CreateFolder gives, and the split between the one-argument form,
 * which builds missing parents, and the two-argument form, which needs its parent.
 */
using System;
using System.IO;
using Xunit;

namespace Importer.Tests
{
    /// <summary>The memory-card importer's folder rules: the dated folder name and folder creation.</summary>
    public class MemoryCardTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dcf-tests-" + Guid.NewGuid().ToString("N"));
        // FolderCreator joins with '\\', a plain character under Mono: its folders land beside this one, inside root.
        private readonly string temp;

        public MemoryCardTests() { temp = Directory.CreateDirectory(Path.Combine(root, "dest")).FullName; }

        public void Dispose() { Directory.Delete(root, true); }

        [Fact]
        public void DatedFolderNameTakesTheNextFreeSuffix()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            foreach (string expected in new[] { today, today + "(1)", today + "(2)" })
            {
                string name = FolderCreator.BuildFolderName(temp);
                Assert.Equal(expected, name);
                // Creating each folder is what moves the next BuildFolderName call on to the next
                // suffix.
                Assert.Equal(ResultInfo.SUCCESS, FolderCreator.CreateFolder(temp, name));
            }
        }

        [Fact]
        public void CreateFolderMakesTheWholeChainOnce()
        {
            string path = Path.Combine(temp, "a", "b", "c");
            Assert.Equal(ResultInfo.SUCCESS, FolderCreator.CreateFolder(path));
            Assert.True(Directory.Exists(path));
            Assert.Equal(ResultInfo.EXISTED, FolderCreator.CreateFolder(path));
        }

        /// <summary>
        /// Null and empty paths are expected as UNKNOW; a folder under /sys, where Linux allows no
        /// new folders, as UNAUTHORIZEDACCESS.
        /// </summary>
        [Theory]
        [InlineData(null, ResultInfo.UNKNOW)]
        [InlineData("", ResultInfo.UNKNOW)]
        [InlineData("/sys/dcf-tests-forbidden", ResultInfo.UNAUTHORIZEDACCESS)]
        public void CreateFolderReportsWhyItFailed(string path, ResultInfo expected)
        {
            Assert.Equal(expected, FolderCreator.CreateFolder(path));
        }

        [Fact]
        public void CreateFolderUnderAParentNeedsTheParent()
        {
            string missing = Path.Combine(temp, "missing");
            Assert.Equal(ResultInfo.UNKNOW, FolderCreator.CreateFolder(missing, "new"));
            Assert.False(Directory.Exists(missing));
            // The padded name is expected to be trimmed, as the plain "new" then finds it
            // existing; here a new folder reports OK rather than SUCCESS.
            Assert.Equal(ResultInfo.OK, FolderCreator.CreateFolder(temp, " new "));
            Assert.Equal(ResultInfo.EXISTED, FolderCreator.CreateFolder(temp, "new"));
        }
    }
}
