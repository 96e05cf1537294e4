using System.IO;
using System.Xml;
using Xunit;

namespace Importer.Tests
{
    public class AnalogTests
    {
        // /IMPORTMODAL with type Analog: the window takes input, quality and duration from the .vci's
        // option, and the captured file must come back in the output .vci as a movie.
        [Fact]
        public void ImportModalReadsCaptureOptionsAndReturnsTheCapturedFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "AnalogTests" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string input = Path.Combine(dir, "in.vci"), output = Path.Combine(dir, "out.vci");
                string capture = Path.Combine(dir, "20261213_101500.mpg");
                File.WriteAllText(input, "<onmxml><importList type=\"Analog\"><option inputSelect=\"1\" "
                    + "importQuality=\"6000000\" assignmentTime=\"1\" importDuration=\"30\"/></importList></onmxml>");
                File.WriteAllBytes(capture, new byte[16]);

                ImportXmlParser.Parser = null;
                ImportXmlParser.CreateInstance(input, output);
                ImportXmlParser parser = ImportXmlParser.Parser;
                ImportXmlParser.Parser = null;

                Assert.Equal(new[] { "Analog", "1", "6000000", "1", "30" }, new[] { parser.Type, parser.InputSelect,
                    parser.ImportQuality, parser.AssignmentTime, parser.ImportDuration });

                parser.AddItemList(capture);
                parser.IsFinishImporter = true;
                parser.WriteroutputFile();

                XmlDocument result = new XmlDocument();
                result.Load(output);
                Assert.NotNull(result.SelectSingleNode("/onmxml/contents/content[@sourcePath='" + capture + "']"));
                Assert.NotNull(result.SelectSingleNode("/onmxml/sceneList[@type='movie']/item[@sourcePath='" + capture + "']"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
