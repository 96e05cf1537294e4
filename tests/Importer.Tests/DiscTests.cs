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
        public void DiscResultGroupsFilesByTitleAndPhotosLast()
        {
            string output = Path.Combine(root, "out.vci");
            ImportXmlParser parser = NewParser(output);
            string a = Imported("a.VOB"), b = Imported("b.m2ts"), c = Imported("c.VOB"), photo = Imported("p.jpg");
            // As the progress window adds them: video title numbers, the same file again from its second
            // notice, a photo (no title), and a file deleted since.
            parser.AddItemList(a, "1");
            parser.AddItemList(b, "2");
            parser.AddItemList(a, "1");
            parser.AddItemList(photo, "-1");
            parser.AddItemList(c, "1");
            parser.AddItemList(Path.Combine(root, "gone.VOB"), "3");
            parser.IsFinishImporter = true;
            parser.WriteroutputFile();

            XElement xml = XElement.Load(output);
            Assert.Null(xml.Element("importError"));
            Assert.Equal(new[] { a, b, photo, c }, xml.Element("contents").Elements("content").Select(e => (string)e.Attribute("sourcePath")));
            XElement[] scenes = xml.Elements("sceneList").ToArray();
            Assert.Equal(new[] { "movie", "movie", "image" }, scenes.Select(s => (string)s.Attribute("type")));
            Assert.Equal(new[] { a, c }, Items(scenes[0]));
            Assert.Equal(new[] { b }, Items(scenes[1]));
            Assert.Equal(new[] { photo }, Items(scenes[2]));
            Assert.All(scenes, s => Assert.Equal("", (string)s.Attribute("name")));
        }

        [Fact]
        public void BDJResultNamesScenesByPlayListAndKeepsTheError()
        {
            string output = Path.Combine(root, "out.vci");
            ImportXmlParser parser = NewParser(output);
            string a = Imported("00001.m2ts"), b = Imported("00002.m2ts");
            parser.IsBDjava = true;
            parser.AddItemList(a, "Title 0002");
            parser.AddItemList(b, "Title 0001");
            parser.ErrorType = "MES-03";
            parser.WriteroutputFile();

            XElement xml = XElement.Load(output);
            Assert.Equal("MES-03", (string)xml.Element("importError").Element("item").Attribute("errorType"));
            Assert.Equal(new[] { "Title 0002", "Title 0001" }, xml.Elements("sceneList").Select(s => (string)s.Attribute("name")));
        }
    }
}
