/*
 * Points USERPROFILE at a new temporary folder holding only a Videos folder before each
 * DLANLoadDirectoryData is built, then puts the real value back and deletes the folder afterwards.
 * The tests expect that folder as UserFile[0]: selecting it works with no handler attached, raises
 * PropertyChanged on the data exactly once, and leaves its path as the only selected directory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Importer.Tests
{
    /// <summary>The drive and user-profile folder picker's selection model, over a temporary profile folder.</summary>
    public class DlnaTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dlna-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can restore it, since the variable is process-wide.
        /// </summary>
        private readonly string profile = Environment.GetEnvironmentVariable("USERPROFILE");
        private readonly DLANLoadDirectoryData data;

        public DlnaTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "Videos"));
            Environment.SetEnvironmentVariable("USERPROFILE", root);
            data = new DLANLoadDirectoryData();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USERPROFILE", profile);
            Directory.Delete(root, true);
        }

        [Fact]
        public void SelectingAFolderNeedsNoListener()
        {
            data.UserFile[0].IsSelected = true;
            Assert.True(data.UserFile[0].IsSelected);
        }

        [Fact]
        public void ASelectedProfileFolderIsAmongTheSelected()
        {
            int changes = 0;
            data.PropertyChanged += (s, e) => changes++;
            data.UserFile[0].IsSelected = true;
            Assert.Equal(1, changes);
            Assert.Equal(new[] { Path.Combine(root, "Videos") }, data.SelectedDirectories.Select(d => d.Path));
        }
    }
}
