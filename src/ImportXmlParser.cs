/*
 * Reads import settings from an input XML file and writes an "onmxml" result file listing the
 * files to import. CreateInstance makes the single shared Parser, whose constructor reads the
 * input file if it exists; the getters then expose the raw attribute strings. Callers add files
 * with the two AddItemList overloads and set IsBDjava, ErrorType and IsFinishImporter. They then
 * call WriteroutputFile, which writes a contents block and scene lists for either the disc items
 * or the other items, never both. All state lives in this one instance, so values set by earlier
 * calls carry into later output.
 */
using System.Collections;
using System.Xml;

namespace Importer
{
    /// <summary>
    /// Windowsインポータ用のXMLを生成
    /// </summary>
    public class ImportXmlParser
    {
        //Writer Config
        // インデントする文字数
        private const int WRITER_INDENTATION = 4;

        //Xml Tag String
        // sceneListタグ type属性
        private const string XML_ATTR_TYPE = "type";
        // sceneListタグ type属性 値(movieの場合)
        private const string XML_ATTR_TYPE_MOVIE = "movie";
        // sceneListタグ type属性 値(imageの場合)
        private const string XML_ATTR_IMAGE = "image";
        // sceneListタグ
        private const string XML_ELEMENT_SCENELIST = "sceneList";
        // sceneListタグ name属性
        private const string XML_ATTR_NAME = "name";
        // sceneList item タグ
        private const string XML_ELEMENT_ITEM = "item";
        // sceneList item タグ sourcePath属性
        private const string XML_ATTR_SOURCEPATH = "sourcePath";
        // onmxmlタグ
        private const string XML_ELEMENT_ONMXML = "onmxml";
        // importErrorタグ
        private const string XML_ELEMENT_IMPORTERROR = "importError";
        // importErrorタグ itemタグ errorType属性
        private const string XML_ATTR_ERRORTYPE = "errorType";
        // contentタグ
        private const string XML_ELEMENT_CONTENT = "content";
        // contentsタグ
        private const string XML_ELEMENT_CONTENTS = "contents";
        // contentsタグ ContentInfoタグ
        private const string XML_ELEMENT_CONTENTINFO = "contentInfo";
        // importタグ
        private const string XML_ELEMENT_IMPORT = "import";
        // groupguidタグ
        private const string XML_ELEMENT_GROUPGUID = "groupGuid";

        //Read Xml TagString
        // importListタグ
        private const string XML_ELEMENT_IMPORTLIST = "importList";
        //optionタグ
        private const string XML_ELEMENT_OPTION = "option";
        //optionタグ 出力先パス属性
        private const string XML_ATTR_DESTINATIONPATH = "destinationPath";
        //optionタグ 新規フォルダ属性
        private const string XML_ATTR_CREATENEWFOLDER = "createNewFolder";
        // optionタグフォルダ名
        private const string XML_ATTR_FOLDERNAME = "folderName";
        //optionタグ 削除して取り込む属性
        private const string XML_ATTR_DELETESOURCEFILE = "deleteSourceFile";
        //optionタグ すべての写真を1つのシーンにして取り込む属性
        private const string XML_ATTR_IMPORTALLPHOTO = "importAllPhoto";
        //optionタグ 選択した方式で取り込む属性
        private const string XML_ATTR_IMPORTTYPE = "importType";
        //optionタグ インポートオプション属性
        private const string XML_ATTR_IMPORTOPTION = "importOption";
        //optionタグ 重複しないファイルのみ取り込む属性
        private const string XML_ATTR_ONLYNEWFILE = "onlyNewFile";
        //optionタグ 入力ソース選択属性
        private const string XML_ATTR_INPUTSELECT = "inputSelect";
        //optionタグ 取り込み画質属性
        private const string XML_ATTR_IMPORTQUALITY = "importQuality";
        //optionタグ 割り当て時間属性
        private const string XML_ATTR_ASSIGNMENTTIME = "assignmentTime";
        //optionタグ 取り込み長さ属性
        private const string XML_ATTR_IMPORTDURATION = "importDuration";

        /// <summary>
        /// Set once by CreateInstance and read by Util; while it is null, Util's methods leave it
        /// alone.
        /// </summary>
        public static ImportXmlParser Parser;
        private string inputFileName;
        private string outputFileName;

        private string importListType;
        private string itemSourcePath;
        private string itemDestinationPath;

        private string optionCreateNewFolder;
        private string optionFolderName;
        private string optionOnlyNewFile;
        private string optionDeleteSourceFile;
        private string optionImportAllPhoto;
        private string optionImportType;
        private string optionImportOption;
        private string optionInputSelect;

        private string optionImportQuality;
        private string optionAssignmentTime;
        private string optionImportDuration;

        /// <summary>
        /// Written into the importError item when IsFinishImporter is false. If nothing set it, an
        /// empty errorType attribute is written.
        /// </summary>
        private string errorType;
        /// <summary>
        /// Generated once per instance as "{" plus the 36-character GUID text plus "}". It is
        /// written on every content entry, so all files in one output share it.
        /// </summary>
        private string groupguid;
        /// <summary>
        /// Stays false unless set. While false, WriteroutputFile writes the importError layout.
        /// </summary>
        private bool isFinishImporter;

        // 取り込みのプレイリスト名変更するかのフラグ
        private bool isBDjava;

        /// <summary>
        /// Disc items are boxed ImportInfo values and other items are path strings.
        /// WriteroutputFile uses only one of the two lists.
        /// </summary>
        private ArrayList DiscItemList;
        private ArrayList OtherItemList;

        /// <summary>
        /// Chosen in WriteroutputFile from which lists hold items. NONE writes an empty contents
        /// element and no scene lists.
        /// </summary>
        private enum ImporterType
        {
            DISC,
            OTHER,
            NONE
        }

        // 画像ファイルの拡張子
        private string[] imgFileType;
        // 画像ファイルのシーンリスト 名前
        private string sceneName;

        /// <summary>
        /// inputFileNameのファイルからデータを取得　outputFileNameに取得データを出力
        /// </summary>
        /// <param name="inputFileName"></param>
        /// <param name="outputFileName"></param>
        public static void CreateInstance(string inputFileName, string outputFileName)
        {
            // Later calls keep the first instance, so the file names they pass are ignored.
            if (Parser == null)
            {
                Parser = new ImportXmlParser(inputFileName, outputFileName);
            }
        }

        private ImportXmlParser(string inputFileName, string outputFileName)
        {
            // Every string starts empty, so the getters return "" rather than null for attributes
            // the input lacks.
            this.inputFileName = string.Empty;
            this.outputFileName = string.Empty;

            this.importListType = string.Empty;
            this.itemSourcePath = string.Empty;
            this.itemDestinationPath = string.Empty;

            this.optionCreateNewFolder = string.Empty;
            this.optionFolderName = string.Empty;
            this.optionOnlyNewFile = string.Empty;
            this.optionDeleteSourceFile = string.Empty;
            this.optionImportAllPhoto = string.Empty;
            this.optionImportType = string.Empty;
            this.optionImportOption = string.Empty;
            this.optionInputSelect = string.Empty;

            this.optionImportQuality = string.Empty;
            this.optionAssignmentTime = string.Empty;
            this.optionImportDuration = string.Empty;

            this.errorType = string.Empty;
            this.groupguid = '{' + System.Guid.NewGuid().ToString() + '}';

            // Compared against the lower-cased extension in IsImgFileType, so each entry must be
            // lower case and include the leading dot.
            imgFileType = new string[] {".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".gif"};
            OnimushaUICommon.StringLoader strLoader = new OnimushaUICommon.StringLoader();
            sceneName = strLoader.GetString("EXP_GENERAL_PLAY_LIST");

            this.inputFileName = inputFileName;
            this.outputFileName = outputFileName;
            DiscItemList = new ArrayList();
            OtherItemList = new ArrayList();

            //ファイルの存在確認
            if (System.IO.File.Exists(inputFileName))
            {
                // A missing input file is not treated as an error; all option values simply stay
                // empty.
                this.ReadInputFile();
            }
        }

        /// <summary>
        /// attrで渡されたXMLファイルを読み込む
        /// </summary>
        public void ReadInputFile()
        {
            XmlTextReader reader = null;

            try
            {
                reader = new XmlTextReader(inputFileName);
                // A null resolver stops the reader from fetching external DTDs or entities
                // referenced by the file.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;

                // A malformed file ends this loop with an exception that the catch below swallows.
                // Values read before the error are kept, and the rest keep their earlier or empty
                // values.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Elements are matched by name at any depth, and a later matching element
                        // overwrites earlier values. With two item elements, for example, only the
                        // second one's sourcePath and destinationPath remain.
                        switch (reader.Name)
                        {
                            case ImportXmlParser.XML_ELEMENT_ONMXML:
                                break;
                            case ImportXmlParser.XML_ELEMENT_IMPORTLIST:
                                // MoveToAttribute leaves the reader on the attribute, and the next
                                // Read continues after the owning element, so the walk is not
                                // disturbed.
                                if (reader.MoveToAttribute(XML_ATTR_TYPE))
                                {
                                    this.importListType = reader.Value;
                                }
                                break;
                            case ImportXmlParser.XML_ELEMENT_ITEM:
                                if (reader.MoveToAttribute(XML_ATTR_SOURCEPATH))
                                {
                                    this.itemSourcePath = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_DESTINATIONPATH))
                                {
                                    this.itemDestinationPath = reader.Value;
                                }
                                break;
                            case ImportXmlParser.XML_ELEMENT_OPTION:
                                // An attribute missing from this option element keeps the value
                                // from an earlier option element, or the empty default.
                                if (reader.MoveToAttribute(XML_ATTR_CREATENEWFOLDER))
                                {
                                    this.optionCreateNewFolder = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_FOLDERNAME))
                                {
                                    this.optionFolderName = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_ONLYNEWFILE))
                                {
                                    this.optionOnlyNewFile = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_DELETESOURCEFILE))
                                {
                                    this.optionDeleteSourceFile = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_IMPORTALLPHOTO))
                                {
                                    this.optionImportAllPhoto = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_IMPORTTYPE))
                                {
                                    this.optionImportType = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_IMPORTOPTION))
                                {
                                    this.optionImportOption = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_INPUTSELECT))
                                {
                                    this.optionInputSelect = reader.Value;
                                }

                                if (reader.MoveToAttribute(XML_ATTR_IMPORTQUALITY))
                                {
                                    this.optionImportQuality = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_ASSIGNMENTTIME))
                                {
                                    this.optionAssignmentTime = reader.Value;
                                }
                                if (reader.MoveToAttribute(XML_ATTR_IMPORTDURATION))
                                {
                                    this.optionImportDuration = reader.Value;
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
                // do nothing
            }
            finally
            {
                if (reader != null)
                {
                    // Runs whether or not reading failed, so the input file is always released.
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Xmlのtypeを返します
        /// </summary>
        public string Type
        {
            get
            {
                // Like every getter below, this returns the attribute text as read; nothing is
                // checked or converted.
                return importListType;
            }
        }

        /// <summary>
        /// XmlのsourcePathを返します
        /// </summary>
        public string SourcePath
        {
            get
            {
                return itemSourcePath;
            }
        }

        /// <summary>
        /// XmlのdestinationPathを返します
        /// </summary>
        public string DestinationPath
        {
            get
            {
                return itemDestinationPath;
            }
        }

        /// <summary>
        /// Xmlの新規フォルダを返します
        /// </summary>
        public string CreateNewFolder
        {
            get
            {
                return optionCreateNewFolder;
            }
        }

        /// <summary>
        /// Xmlのフォルダ名を返します
        /// </summary>
        public string FolderName
        {
            get
            {
                return optionFolderName;
            }
        }

        /// <summary>
        /// Xmlの重複しないファイルのみ取り込むを返します
        /// </summary>
        public string OnlyNewFile
        {
            get
            {
                return optionOnlyNewFile;
            }
        }

        /// <summary>
        /// Xmlの削除して取り込むを返します
        /// </summary>
        public string DeleteSourceFile
        {
            get
            {
                return optionDeleteSourceFile;
            }
        }

        /// <summary>
        /// Xmlのすべての写真を1つのシーンにして取り込むを返します
        /// </summary>
        public string ImportAllPhoto
        {
            get
            {
                return optionImportAllPhoto;
            }
        }

        /// <summary>
        /// Xmlの選択した方式で取り込むを返します
        /// </summary>
        public string ImportType
        {
            get
            {
                return optionImportType;
            }
        }

        /// <summary>
        /// Xmlのインポートオプションを返します
        /// </summary>
        public string ImportOption
        {
            get
            {
                return optionImportOption;
            }
        }

        /// <summary>
        /// Xmlの入力ソース選択を返します
        /// </summary>
        public string InputSelect
        {
            get
            {
                return optionInputSelect;
            }
        }

        /// <summary>
        /// Xmlの取り込み画質を返します
        /// </summary>
        public string ImportQuality
        {
            get
            {
                return optionImportQuality;
            }
        }

        /// <summary>
        /// Xmlの割り当て時間を返します
        /// </summary>
        public string AssignmentTime
        {
            get
            {
                return optionAssignmentTime;
            }
        }

        /// <summary>
        /// Xmlの取り込み長さを返します
        /// </summary>
        public string ImportDuration
        {
            get
            {
                return optionImportDuration;
            }
        }

        /// <summary>
        /// OnmXMLを出力(導入モジュール用)
        /// </summary>
        public void WriteroutputFile()
        {
            XmlTextWriter writer = null;

            try
            {
                // Creating the writer creates or overwrites the output file before any content is
                // written.
                writer = new XmlTextWriter(outputFileName, System.Text.Encoding.UTF8);
                writer.WriteStartDocument();
                writer.Formatting = Formatting.Indented;
                writer.Indentation = WRITER_INDENTATION;

                ImportXmlParser.ImporterType importertype;
                // Other items take precedence over disc items. With 2 disc items and 1 other path
                // the type is OTHER, so only that path is written; the type is NONE when both
                // lists are empty.
                if (OtherItemList.Count > 0)
                {
                    importertype = ImportXmlParser.ImporterType.OTHER;
                }
                else if (DiscItemList.Count > 0)
                {
                    importertype = ImportXmlParser.ImporterType.DISC;
                }
                else
                {
                    importertype = ImportXmlParser.ImporterType.NONE;
                }

                // When IsFinishImporter is false the output gains an importError element ahead of
                // contents. The contents and scene lists are the same either way.
                if (!IsFinishImporter)  // 取り込みの呼び出しエラー
                {
                    WriterErrorMsg(writer, importertype);
                }
                else
                {
                    // 取り込みメッセージ
                    writer.WriteStartElement(XML_ELEMENT_ONMXML);
                    // contents
                    writer.WriteStartElement(XML_ELEMENT_CONTENTS);
                    // Contents lists every existing file, movies and images alike, and the scene
                    // lists that follow group those same files.
                    WriterContents(writer, importertype);

                    writer.WriteEndElement();

                    // sceneListを部分出力
                    WriterSceneLists(writer, importertype);

                    // onmxml
                    writer.WriteEndElement();
                }

                // If an exception occurs, Close in the finally block still runs, and whatever was
                // written up to that point stays in the file.
                writer.Flush();
            }
            catch
            {
                // The caller learns of the failure, so a broken result is not reported as written.
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// 取り込みでエラーが合った場合に呼び出し
        /// </summary>
        private void WriterErrorMsg(XmlTextWriter writer, ImportXmlParser.ImporterType type)
        {
            // <onmxml
            writer.WriteStartElement(XML_ELEMENT_ONMXML);

            // importErrorタグ
            writer.WriteStartElement(XML_ELEMENT_IMPORTERROR);

            // itemタグ
            writer.WriteStartElement(XML_ELEMENT_ITEM);

            // errorTypeタグ
            writer.WriteAttributeString(XML_ATTR_ERRORTYPE, errorType);

            // itemEnd
            writer.WriteEndElement();
            // importError
            writer.WriteEndElement();

            // contents
            writer.WriteStartElement(XML_ELEMENT_CONTENTS);

            // An error result still lists contents and scene lists, so files added before the
            // error appear in it.
            WriterContents(writer, type);

            writer.WriteEndElement();

            // sceneListを部分出力
            WriterSceneLists(writer, type);

            // onmxml
            writer.WriteEndElement();
        }

        /// <summary>
        /// sceneListを部分出力
        /// </summary>
        private void WriterSceneLists(XmlTextWriter writer, ImportXmlParser.ImporterType type)
        {
            // Only passed on to WriterImgSceneList, which increments its own copy, so no name
            // attribute depends on it.
            int titleIndex = 0;
            // list collects movie entries, imglist collects image paths, and titlelist records the
            // distinct title names already written.
            ArrayList list = new ArrayList();
            ArrayList imglist = new ArrayList();
            ArrayList titlelist = new ArrayList();

            switch (type)
            {
                case ImporterType.DISC:
                    foreach (ImportInfo importInfo in DiscItemList)
                    {
                        // Files no longer on disk are dropped here from the scene lists;
                        // WriterContents drops them from contents on its own.
                        if (System.IO.File.Exists(importInfo.fileName))
                        {
                            // The extension decides the group: "clip.m2ts" goes to list and
                            // "photo.JPG" goes to imglist.
                            if (!IsImgFileType(importInfo.fileName))
                            {
                                list.Add(importInfo);
                            }
                            else
                            {
                                imglist.Add(importInfo.fileName);
                            }
                        }
                    }

                    //SceneListデータ作成
                    if (list.Count > 0)
                    {
                        //titleNameを昇順で取得
                        foreach (ImportInfo importInfo in list)
                        {//重複なし
                            // Each distinct title gets one sceneList, in order of first appearance
                            // rather than sorted. For example, entries (a,"2"), (b,"1"), (c,"2")
                            // give a scene list for title "2" holding a and c, then one for "1"
                            // holding b.
                            if (!titlelist.Contains(importInfo.titleName))
                            {
                                titlelist.Add(importInfo.titleName);
                                // sceneListタグ
                                writer.WriteStartElement(XML_ELEMENT_SCENELIST);
                                writer.WriteAttributeString(XML_ATTR_TYPE, XML_ATTR_TYPE_MOVIE);
                                // Without IsBDjava the name attribute is empty and titleName must
                                // parse as an integer. With IsBDjava the title name itself becomes
                                // the scene list name.
                                if (!isBDjava)
                                {
                                    // int.Parse throws on a non-numeric titleName; the exception
                                    // stops further output and reaches WriteroutputFile's caller.
                                    titleIndex = int.Parse(importInfo.titleName);
                                    writer.WriteAttributeString(XML_ATTR_NAME, "");
                                }
                                else
                                {
                                    writer.WriteAttributeString(XML_ATTR_NAME, importInfo.titleName);
                                    titleIndex++;
                                }
                                
                                // Scans the whole list again to gather every entry with this
                                // title, so the work grows with the square of the number of movie
                                // entries.
                                foreach (ImportInfo subInfo in list)
                                {
                                    if (importInfo.titleName == subInfo.titleName)
                                    {
                                        writer.WriteStartElement(XML_ELEMENT_ITEM);
                                        writer.WriteAttributeString(XML_ATTR_SOURCEPATH, subInfo.fileName);
                                        writer.WriteEndElement();
                                    }
                                }

                                // sceneList
                                writer.WriteEndElement();
                            }
                        }
                    }
                    break;

                case ImporterType.OTHER:
                    // Other items are plain paths and are not grouped, so all existing movie files
                    // go into a single sceneList.
                    foreach (string path in OtherItemList)
                    {
                        if (System.IO.File.Exists(path))
                        {
                            if (!IsImgFileType(path))
                            {
                                list.Add(path);
                            }
                            else
                            {
                                imglist.Add(path);
                            }
                        }
                    }

                    //SceneListデータ作成
                    if (list.Count > 0)
                    {
                        // sceneListタグ
                        writer.WriteStartElement(XML_ELEMENT_SCENELIST);
                        writer.WriteAttributeString(XML_ATTR_TYPE, XML_ATTR_TYPE_MOVIE);
                        titleIndex++;
                        writer.WriteAttributeString(XML_ATTR_NAME, "");
                        foreach (string path in list)
                        {
                            if (!IsImgFileType(path))
                            {
                                writer.WriteStartElement(XML_ELEMENT_ITEM);
                                writer.WriteAttributeString(XML_ATTR_SOURCEPATH, path);
                                writer.WriteEndElement();
                            }
                        }
                        // sceneList
                        writer.WriteEndElement();
                    }
                    break;
            }

            //画像用SceneList
            if (imglist.Count > 0)
            {
                // The one image sceneList always follows the movie lists and holds every existing
                // image, whatever its title.
                WriterImgSceneList(writer, imglist, titleIndex);
            }
        }

        /// <summary>
        /// contentを部分出力
        /// </summary>
        private void WriterContents(XmlTextWriter writer, ImportXmlParser.ImporterType type)
        {
            switch (type)
            {
                // Each existing DiscItemList entry gives one content, so a file added under two
                // titles is listed twice.
                case ImporterType.DISC:
                    foreach (ImportInfo importInfo in DiscItemList)
                    {
                        if (System.IO.File.Exists(importInfo.fileName))
                        {
                            WriterContent(writer, importInfo.fileName);
                        }
                    }
                    break;

                case ImporterType.OTHER:
                    foreach (string path in OtherItemList)
                    {
                        if (System.IO.File.Exists(path))
                        {
                            WriterContent(writer, path);                            
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// contenntを書き出し
        /// </summary>
        private void WriterContent(XmlTextWriter writer, string filename)
        {
            // contentタグ
            writer.WriteStartElement(XML_ELEMENT_CONTENT);
            // sourcePathタグ
            writer.WriteAttributeString(XML_ATTR_SOURCEPATH, filename);

            // contentInfo
            writer.WriteStartElement(XML_ELEMENT_CONTENTINFO);

            // importジャグ
            writer.WriteStartElement(XML_ELEMENT_IMPORT);
            // groupguid
            writer.WriteAttributeString(XML_ELEMENT_GROUPGUID, groupguid);
            // Closes import. For a path "C:\a.mp4" the result is a content with that sourcePath,
            // containing contentInfo, which contains import with this instance's groupGuid.
            writer.WriteEndElement();

            // contentInfo
            writer.WriteEndElement();

            // content
            writer.WriteEndElement();
        }

        /// <summary>
        /// 画像ファイルのシーンリスト
        /// </summary>
        /// <param name="list">画像のリスト</param>
        private void WriterImgSceneList(XmlTextWriter writer, ArrayList list, int titleIndex)
        {
            // Writes one image sceneList with an empty name and one item per path, in the order
            // the paths were gathered.
            writer.WriteStartElement(XML_ELEMENT_SCENELIST);
            writer.WriteAttributeString(XML_ATTR_TYPE, XML_ATTR_IMAGE);

            titleIndex++;
            writer.WriteAttributeString(XML_ATTR_NAME, "");

            foreach (string path in list)
            {
                writer.WriteStartElement(XML_ELEMENT_ITEM);
                writer.WriteAttributeString(XML_ATTR_SOURCEPATH, path);
                writer.WriteEndElement();
            }

            // sceneList
            writer.WriteEndElement();
        }

        /// <summary>
        /// 取り込みの呼び出しでエラーが起こった場合, エラーの種類が入る
        /// </summary>
        public string ErrorType
        {
            get
            {
                return errorType;
            }
            set
            {
                // Set by Util.WriteExceptionInfo and cleared by Util.WriteStartImportInfo. It is
                // read only when the error layout is written.
                errorType = value;
            }
        }

        /// <summary>
        /// 取り込みが終わったかのフラグ
        /// </summary>
        public bool IsFinishImporter
        {
            get
            {
                return isFinishImporter;
            }
            set
            {
                // Once true, WriteroutputFile writes the result without importError. None of the
                // callers in Util sets it back to false.
                isFinishImporter = value;
            }
        }

        // ディスクの取り込みを行うリスト
        private struct ImportInfo
        {
            /// <summary>
            /// Stored boxed in an ArrayList, so each entry is copied in, and IsExistItem compares
            /// both fields.
            /// </summary>
            public string fileName;         // ファイルパス
            public string titleName;        // titleName
        }

        /// <summary>
        /// ディスクの取り込みを行うリスト
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <param name="titlename">titlename</param>
        public void AddItemList(string filename, string titlename)
        {
            // Only an identical file-and-title pair is skipped: adding "a.m2ts" under titles "1"
            // and "2" keeps both entries.
            if (!IsExistItem(filename, titlename))
            {
                ImportInfo info;
                info.fileName = filename;
                info.titleName = titlename;
                DiscItemList.Add(info);
            }
        }

        /// <summary>
        /// ディスク以外の取り込みを行うリスト
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        public void AddItemList(string filename)
        {
            // Contains uses ordinal string equality, so "C:\A.mp4" and "c:\a.mp4" are both kept.
            if (!OtherItemList.Contains(filename))
            {
                OtherItemList.Add(filename);
            }
        }

        /// <summary>
        /// リストのデータが存在するかを確かめる
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <param name="titlename">titlename</param>
        /// <returns>true/存在するデータ</returns>
        public bool IsExistItem(string filename, string titlename)
        {
            bool ret = false;
            foreach (ImportInfo info in DiscItemList)
            {
                // String == is ordinal and case-sensitive, so paths differing only in letter case
                // count as different items.
                if (info.fileName == filename && info.titleName == titlename)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 拡張子が画像ファイルか
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <returns>画像ファイルならtrue</returns>
        private bool IsImgFileType(string filename)
        {
            foreach (string type in imgFileType)
            {
                // GetExtension returns the last extension with its dot, and ToLower uses the
                // current culture. "a.tar.PNG" gives ".png" and matches, while a name with no
                // extension gives "" and matches nothing. Null never reaches here because both
                // callers check File.Exists first.
                if (System.IO.Path.GetExtension(filename).ToLower() == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// BD-Javaかどうか
        /// 【TRUE】取り込みのプレイリスト名
        /// 【FALSE】取り込みの連番
        /// </summary>
        public bool IsBDjava
        {
            // Write-only and false by default, which gives empty scene list names and requires
            // numeric title names.
            set
            {
                isBDjava = value;
            }
        }
    }
}
