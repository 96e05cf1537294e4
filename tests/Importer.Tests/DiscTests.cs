using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Importer.Tests
{
    /// <summary>
    /// What the disc and HDD windows rest on: DiskInfoGetter's size units and byte counts, and the result
    /// file (.vci) that ImportXmlParser writes from the entries the disc progress window adds.
    /// </summary>
    public class DiscTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "disc-tests-" + Guid.NewGuid().ToString("N"));

        public DiscTests() { Directory.CreateDirectory(root); }

        public void Dispose() { Directory.Delete(root, true); }

        [Theory]
        [InlineData(102400d, 100d)]                 // 100 KB stays in KB
        [InlineData(154317d, 150d)]                 // over 100 of a unit: whole units
        [InlineData(5620367d, 5.3d)]                // 5.36 MB: one decimal, truncated
        [InlineData(1048576000d, 1000d)]            // 1000 MB is still MB
        [InlineData(1073741824d, 1d)]               // 1024 MB becomes 1 GB
        [InlineData(2000d * 1073741824d, 2000d)]    // no unit above GB
        public void SizeIsGivenInTheUnitTheThresholdsPick(double bytes, double expected)
        {
            Assert.Equal(expected, DiskInfoGetter.MDiskSpaceFormatConvert(bytes));
        }

        [Fact]
        public void FreeSpaceIsTheDrivesAndAnUnknownDriveHasNone()
        {
            double total = DiskInfoGetter.GetDiskTotalByte(root), free = DiskInfoGetter.GetDiskAvailableFreeByte(root);
            Assert.True(total > 0 && free > 0 && free <= total);
            Assert.Equal(0d, DiskInfoGetter.GetDiskTotalByte(null));
            Assert.Equal(0d, DiskInfoGetter.GetDiskAvailableFreeByte(null));
        }

        // A parser of its own, not the shared ImportXmlParser.Parser, so no other test sees its entries.
        private ImportXmlParser NewParser(string output)
        {
            return (ImportXmlParser)Activator.CreateInstance(typeof(ImportXmlParser), BindingFlags.NonPublic | BindingFlags.Instance,
                null, new object[] { Path.Combine(root, "in.vci"), output }, null);
        }

        private string Imported(string name)
        {
            string path = Path.Combine(root, name);
            File.WriteAllText(path, name);
            return path;
        }

        private static string[] Items(XElement element) { return element.Elements("item").Select(i => (string)i.Attribute("sourcePath")).ToArray(); }

        [Fact]
        public void DiscResultKeepsThePhotosOfADiscImportInOneImageSceneAfterTheTitles()
        {
            string output = Path.Combine(root, "out.vci");
            ImportXmlParser parser = NewParser(output);
            string a = Imported("a.VOB"), b = Imported("b.m2ts"), c = Imported("c.VOB"), photo = Imported("p.jpg");
            // As the progress window adds them: each video under its title number, once from its progress
            // notice and once from its copied-file notice; a photo, which has no title, under "-1".
            foreach (string[] entry in new[] { new[] { a, "1" }, new[] { a, "1" }, new[] { b, "2" }, new[] { photo, "-1" }, new[] { photo, "-1" }, new[] { c, "1" } })
            {
                parser.AddItemList(entry[0], entry[1]);
            }
            parser.IsFinishImporter = true;
            parser.WriteroutputFile();

            XElement xml = XElement.Load(output);
            Assert.Equal(new[] { a, b, photo, c }, xml.Element("contents").Elements("content").Select(e => (string)e.Attribute("sourcePath")));
            XElement[] scenes = xml.Elements("sceneList").ToArray();
            Assert.Equal(new[] { "movie", "movie", "image" }, scenes.Select(s => (string)s.Attribute("type")));
            Assert.Equal(new[] { a, c }, Items(scenes[0]));
            Assert.Equal(new[] { b }, Items(scenes[1]));
            Assert.Equal(new[] { photo }, Items(scenes[2]));
        }
    }
}
