using System;
using System.IO;
using System.Reflection;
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

        // FolderCreator is internal to the program.
        private static object Call(string method, params object[] args)
        {
            Type type = typeof(SourceDrive).Assembly.GetType("Importer.FolderCreator");
            Type[] types = Array.ConvertAll(args, a => typeof(string));
            return type.GetMethod(method, BindingFlags.Public | BindingFlags.Static, null, types, null).Invoke(null, args);
        }

        [Fact]
        public void DatedFolderNameTakesTheNextFreeSuffix()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            foreach (string expected in new[] { today, today + "(1)", today + "(2)" })
            {
                string name = (string)Call("BuildFolderName", temp);
                Assert.Equal(expected, name);
                Assert.Equal(ResultInfo.SUCCESS, Call("CreateFolder", temp, name));
            }
        }

        [Fact]
        public void CreateFolderMakesTheWholeChainOnce()
        {
            string path = Path.Combine(temp, "a", "b", "c");
            Assert.Equal(ResultInfo.SUCCESS, Call("CreateFolder", path));
            Assert.True(Directory.Exists(path));
            Assert.Equal(ResultInfo.EXISTED, Call("CreateFolder", path));
        }

        [Theory]
        [InlineData(null, ResultInfo.UNKNOW)]
        [InlineData("", ResultInfo.UNKNOW)]
        [InlineData("/sys/dcf-tests-forbidden", ResultInfo.UNAUTHORIZEDACCESS)]
        public void CreateFolderReportsWhyItFailed(string path, ResultInfo expected)
        {
            Assert.Equal(expected, Call("CreateFolder", path));
        }

        [Fact]
        public void CreateFolderUnderAParentNeedsTheParent()
        {
            string missing = Path.Combine(temp, "missing");
            Assert.Equal(ResultInfo.UNKNOW, Call("CreateFolder", missing, "new"));
            Assert.False(Directory.Exists(missing));
            Assert.Equal(ResultInfo.OK, Call("CreateFolder", temp, " new "));
            Assert.Equal(ResultInfo.EXISTED, Call("CreateFolder", temp, "new"));
        }
    }
}
