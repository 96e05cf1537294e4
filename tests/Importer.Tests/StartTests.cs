/*
 * Checks how ImportXmlParser reads a caller's .vci and writes out.vci, how Util's start, finish
 * and error calls change what the shared parser writes, that RegisterEditor reads back strings,
 * integers and doubles it wrote under the current user, and that string-table texts load. Each
 * test gets its own temporary folder and a null ImportXmlParser.Parser before and after. Parser
 * tests build through NewParser, add files with AddItemList, report through Util, then write and
 * reload the result with Output. String-table tests run in a second AppDomain and pass their text
 * back through domain data.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

// Several test classes set the one shared ImportXmlParser.Parser: run them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Importer.Tests
{
    /// <summary>
    /// The caller's .vci read by ImportXmlParser, its result file, and Util's status reporting
    /// into the parser (one shared parser, so these run in one class, one after another); texts
    /// from the string table.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Directory.CreateDirectory(dir);
            // Cleared so a parser left by an earlier test cannot leak in; NewParser sets a fresh
            // one.
            ImportXmlParser.Parser = null;
        }

        public void Dispose()
        {
            ImportXmlParser.Parser = null;
            Directory.Delete(dir, true);
        }

        private string FileIn(string name)
        {
            string path = Path.Combine(dir, name);
            // Content does not matter: the file only has to exist, since entries for missing files
            // are expected to be dropped.
            File.WriteAllText(path, "x");
            return path;
        }

        private ImportXmlParser NewParser(string input = "in.vci")
        {
            // The parser is read back from the static Parser that CreateInstance sets; the output
            // path is always out.vci in the test folder.
            ImportXmlParser.CreateInstance(Path.Combine(dir, input), Path.Combine(dir, "out.vci"));
            return ImportXmlParser.Parser;
        }

        private XElement Output()
        {
            ImportXmlParser.Parser.WriteroutputFile();
            return XElement.Load(Path.Combine(dir, "out.vci"));
        }

        private static string[] Scene(XElement root, string type)
        {
            // Joins the items of every sceneList of that type in document order and keeps only
            // file names, as the test folder differs per run.
            return root.Elements("sceneList").Where(s => (string)s.Attribute("type") == type)
                .SelectMany(s => s.Elements("item")).Select(i => Path.GetFileName((string)i.Attribute("sourcePath"))).ToArray();
        }

        [Fact]
        public void ReadsTheCallersOptionsLastElementWins()
        {
            // Two importList items: the expected values show the later one's source and
            // destination win. The option has no deleteSourceFile attribute, which is expected as
            // an empty string.
            File.WriteAllText(Path.Combine(dir, "in.vci"),
                "<onmxml><importList type=\"Photo\"><item sourcePath=\"E:\\\" destinationPath=\"C:\\old\"/>" +
                "<item sourcePath=\"F:\\\" destinationPath=\"C:\\new\"/></importList>" +
                "<option createNewFolder=\"1\" folderName=\"Trip\" onlyNewFile=\"0\" importQuality=\"HQ\"/></onmxml>");
            ImportXmlParser parser = NewParser();
            Assert.Equal(new[] { "Photo", "F:\\", "C:\\new", "1", "Trip", "0", "HQ", "" },
                new[] { parser.Type, parser.SourcePath, parser.DestinationPath, parser.CreateNewFolder,
                        parser.FolderName, parser.OnlyNewFile, parser.ImportQuality, parser.DeleteSourceFile });
        }

        [Fact]
        public void MissingInputFileLeavesEveryOptionEmpty()
        {
            ImportXmlParser parser = NewParser("none.vci");
            // An empty concatenation only shows each of the three is null or empty, and that
            // reading a file that was never written threw nothing.
            Assert.Equal("", parser.Type + parser.FolderName + parser.ImportType);
        }

        [Fact]
        public void FinishedImportListsExistingFilesSplitIntoMovieAndImageScenes()
        {
            NewParser();
            string movie = FileIn("a.MTS");
            string photo = FileIn("b.JPG");
            ImportXmlParser.Parser.AddItemList(movie);
            ImportXmlParser.Parser.AddItemList(movie);
            ImportXmlParser.Parser.AddItemList(photo);
            // Never created, and expected in neither contents nor scenes.
            ImportXmlParser.Parser.AddItemList(Path.Combine(dir, "gone.mts"));
            // Added with a title, this item is also expected to be left out of the result.
            ImportXmlParser.Parser.AddItemList(FileIn("disc.m2ts"), "1");
            Util.FinishImporter();

            XElement root = Output();
            Assert.Null(root.Element("importError"));
            XElement[] contents = root.Element("contents").Elements("content").ToArray();
            Assert.Equal(new[] { "a.MTS", "b.JPG" }, contents.Select(c => Path.GetFileName((string)c.Attribute("sourcePath"))));
            string guid = (string)contents[0].Element("contentInfo").Element("import").Attribute("groupGuid");
            // A braced GUID, 38 characters, that the test expects to be the same for both contents
            // of one import.
            Assert.Matches("^\\{[0-9a-f-]{36}\\}$", guid);
            Assert.Equal(guid, (string)contents[1].Element("contentInfo").Element("import").Attribute("groupGuid"));
            Assert.Equal(new[] { "a.MTS" }, Scene(root, "movie"));
            Assert.Equal(new[] { "b.JPG" }, Scene(root, "image"));
        }

        /// <summary>
        /// With IsBDjava false scenes are expected unnamed; with it true each is named by its
        /// title. Either way title 2, added first, comes first, and its repeated t2b.m2ts appears
        /// once.
        /// </summary>
        [Theory]
        [InlineData(false, "", "")]
        [InlineData(true, "2", "1")]
        public void DiscItemsMakeOneMovieScenePerTitleInOrderOfFirstAppearance(bool bdJava, string firstName, string secondName)
        {
            NewParser();
            ImportXmlParser.Parser.IsBDjava = bdJava;
            ImportXmlParser.Parser.AddItemList(FileIn("t2a.m2ts"), "2");
            ImportXmlParser.Parser.AddItemList(FileIn("t1.m2ts"), "1");
            ImportXmlParser.Parser.AddItemList(FileIn("t2b.m2ts"), "2");
            ImportXmlParser.Parser.AddItemList(FileIn("t2b.m2ts"), "2");
            Util.FinishImporter();

            XElement[] scenes = Output().Elements("sceneList").ToArray();
            Assert.Equal(new[] { firstName, secondName }, scenes.Select(s => (string)s.Attribute("name")));
            Assert.Equal(new[] { "t2a.m2ts", "t2b.m2ts" }, scenes[0].Elements("item").Select(i => Path.GetFileName((string)i.Attribute("sourcePath"))));
        }

        [Fact]
        public void ReportedErrorGivesTheErrorLayoutWithWhatWasImported()
        {
            NewParser();
            ImportXmlParser.Parser.AddItemList(FileIn("c.png"));
            // The code is passed through as given; the test checks it lands in errorType while the
            // file added earlier still appears in contents and the image scene.
            Util.WriteExceptionInfo("MES-61");

            XElement root = Output();
            Assert.Equal("MES-61", (string)root.Element("importError").Element("item").Attribute("errorType"));
            Assert.Single(root.Element("contents").Elements("content"));
            Assert.Equal(new[] { "c.png" }, Scene(root, "image"));
        }

        [Fact]
        public void StartOfImportClearsTheErrorAndSignalsTheWaitingCaller()
        {
            NewParser();
            Util.WriteExceptionInfo("MES-60");
            // Reset after the error so the WaitOne below can only succeed because
            // WriteStartImportInfo set the handle; WaitOne(0) tests without blocking.
            Util.ReSetOmakaseWaithandle();
            Assert.False(Util.eventwaithandle.WaitOne(0));

            Util.WriteStartImportInfo();
            // Starting an import is expected to clear the error written above to an empty string.
            Assert.Equal("", ImportXmlParser.Parser.ErrorType);
            Assert.True(Util.eventwaithandle.WaitOne(0));
        }

        [Theory]
        [InlineData("text")]
        [InlineData(12)]
        [InlineData(1.5)]
        public void RegisterEditorReadsBackWhatItWrote(object value)
        {
            string name = "StartTests" + Guid.NewGuid().ToString("N");
            // Software's subkeys are listed before the write so cleanup can tell a key the write
            // created from one already there.
            RegistryKey software = Registry.CurrentUser.CreateSubKey("Software");
            string[] before = software.GetSubKeyNames();
            try
            {
                // The value cannot exist yet, so Read is expected to give null.
                Assert.Null(RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, name));
                bool written = value is string ? RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, name, (string)value)
                    : value is int ? RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, name, (int)value)
                    : RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, name, (double)value);
                Assert.True(written);
                // Every type is expected to come back as the value's ToString text, for example 12
                // as "12".
                Assert.Equal(value.ToString(), RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, name));
            }
            finally
            {
                // Remove what the test wrote without naming the program's key: a key it created
                // under Software goes whole, otherwise only the value.
                foreach (string key in software.GetSubKeyNames().Except(before))
                {
                    software.DeleteSubKeyTree(key);
                }
                foreach (string maker in before)
                {
                    // A maker key that cannot be opened gives null through the ?. chain, which
                    // using and common?. both accept; only the first suite holding the value is
                    // cleaned.
                    using (RegistryKey common = software.OpenSubKey(maker)?.GetSubKeyNames()
                        .Select(suite => software.OpenSubKey(maker + "\\" + suite + "\\1.0\\Importer\\Common", true))
                        .FirstOrDefault(k => k != null && k.GetValueNames().Contains(name)))
                    {
                        common?.DeleteValue(name);
                    }
                }
            }
        }

        /// <summary>
        /// The program's base directory ends with a separator (the test domain's does not), so
        /// code that reads the string table runs in a domain set up like the program's.
        /// </summary>
        private static object RunWithStringTable(CrossAppDomainDelegate code)
        {
            // The new base is this domain's base with trailing separators trimmed and exactly one
            // appended.
            AppDomain domain = AppDomain.CreateDomain("strings", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar });
            try
            {
                // Both callers pass static methods that store their text under "result" in the new
                // domain; it is read before unloading.
                domain.DoCallBack(code);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void StringLoaderReadsTheBuiltStringTable()
        {
            // A missing key is expected to give null, which the concatenation turns into nothing
            // after the bar.
            Assert.Equal("Version {0}|", RunWithStringTable(LoadStrings));
        }

        private static void LoadStrings()
        {
            StringLoader loader = new StringLoader();
            AppDomain.CurrentDomain.SetData("result", loader.GetString("IMP-ENT-02_RES_3_2") + "|" + loader.GetString("NO_SUCH_KEY"));
        }

        [Fact]
        public void SelectionSummaryFollowsAChangeOfTotalOrSize()
        {
            // Only TotalNum changes between the two reads, from 5 to 6, and the second text is
            // expected to follow it.
            Assert.Equal("Selected: 2 of 5 (300)|Selected: 2 of 6 (300)", RunWithStringTable(SummariseSelection));
        }

        private static void SummariseSelection()
        {
            // The constructor takes the loader from the WPF application's resources, which cannot
            // load here, so the object gets the loader and the key as the constructor gives them.
            SelectedMediaInfos infos = (SelectedMediaInfos)FormatterServices.GetUninitializedObject(typeof(SelectedMediaInfos));
            // Set by name through reflection: if either private field is renamed, GetField returns
            // null and SetValue throws.
            typeof(SelectedMediaInfos).GetField("stringLoader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(infos, new StringLoader());
            typeof(SelectedMediaInfos).GetField("SELECTED_FILE_SUM", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(infos, "IMP_DI-01A_RES_6");
            infos.TotalNum = 5;
            infos.SelectedNum = 2;
            infos.SelectedSize = 300;
            string first = infos.Briefing;
            infos.TotalNum = 6;
            AppDomain.CurrentDomain.SetData("result", first + "|" + infos.Briefing);
        }
    }
}
