/*
 * Copies media files from a detected source drive into a chosen destination folder, driving a
 * CIDCFImporterWrapper that finds drives and reports them back through the IDCFCallback methods.
 * On load, settings come from RegisterEditor, and values from ImportXmlParser.Parser override them
 * when a parser exists. A background thread checks the saved destination before the destination
 * combo is filled, and drive notifications are moved onto the dispatcher before they change the
 * source list. The start button checks that the destination exists, is writable and has enough
 * free space once the reserved megabytes are held back. It can create a subfolder, saves the
 * settings, and passes an InitInfo to DCFImportingProgressUI, deleting folders it created if the
 * run ends empty or is cancelled. InitializeAutoPlay runs the same steps without user input, using
 * the registry's autoplay entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using OnimushaUICommon;
using System.Windows.Threading;
using System.Threading;
using System.Drawing;
using ImporterWrapper;
using System.Text.RegularExpressions;

namespace Importer
{
    /// <summary>
    /// Interaction logic for DCFImporterUI.xaml
    /// </summary>
    public partial class DCFImporterUI : Window,IDCFCallback
    {
        #region members

        ObservableCollection<string> cobDrives=new ObservableCollection<string>();

        string defaultdrive;
        /// <summary>
        /// Drive the autoplay listing should preselect. GetDrives compares only its first character
        /// with each found drive and sets it back to null on the first match, so later drives
        /// cannot take the selection.
        /// </summary>
        public string DefaultDrive
        {
            get { return defaultdrive;}
            set {
                if (defaultdrive != value) {
                    defaultdrive = value;                
                }
            }
        }
        bool isAutoplay;
        /// <summary>
        /// Decides how GetDrives picks the initial selection (by DefaultDrive instead of the saved
        /// drive). InitializeImportCore(false) also reads it to tear down an existing finder first.
        /// </summary>
        public bool IsAutoplay
        {
            get { return isAutoplay; }
            set {isAutoplay = value; }
        }

        /// <summary>
        /// Created lazily by InitializeImportCore and shared by drive listing, drive queries and
        /// the import itself. OnShutdownWindow uses it without a null check, so Loaded or
        /// InitializeAutoPlay must have created it before the window closes.
        /// </summary>
        private CIDCFImporterWrapper dcfImporter;
        StringLoader stringLoader;
        /// <summary>
        /// Items source of cboSourceDrive, bound in DCFLoadSourceDrive. GetDrives and
        /// DriveListUpdate change it, and both run on the dispatcher thread, which the binding
        /// requires.
        /// </summary>
        SourceDrives sourceDrives;
        /// <summary>
        /// Order matters: special folders first, then watched folders, then an optional saved or
        /// picked path. The final entry is the "other" item with an empty path.
        /// cboDestinationFolder_SelectChange treats the last index as the request to open the
        /// folder picker.
        /// </summary>
        LoadDestinationFolders loadDestinationFolders;
        /// <summary>
        /// Reused for every import; each run overwrites sourceDrive, destDir and the option flags
        /// before SetInitInfo.
        /// </summary>
        InitInfo info = new InitInfo();
        FolderSelector.FolderSelectorProxy folderSelector;
        /// <summary>
        /// Path length limit for the new folder. Autoplay compares the name alone against it. The
        /// manual flow subtracts the parent path length into currentMaxPath first: a parent of
        /// "D:\Photos\" (10 characters) leaves 238, so names of 238 or more characters are
        /// rejected.
        /// </summary>
        const int MAXPATH = 248;
        /// <summary>
        /// Remaining length budget for a new folder name; btnStartCopyContents_Click sets it just
        /// before CheckNewCreateFolderName reads it.
        /// </summary>
        int currentMaxPath;
        /// <summary>
        /// Its characters, space and dot, are passed to TrimEnd so trailing blanks and dots are cut
        /// from typed folder names.
        /// </summary>
        const string strBlankPoint = ". ";

        /// <summary>
        /// HELP_ID is the topic id and HELP_NAME the help file key used by btnHelp_Click; the other
        /// constants are resource keys passed to stringLoader.
        /// </summary>
        const string HELP_ID = "0110";
        const string HELP_NAME = "VCImporter";
        const string SOURCE_DRIVE_TOOLTIP = "IMP_DCF-01_TOOLTIP_6_2";
        const string SOURCE_DRIVE_TOOLTIP_CANNOT = "IMP_DCF-01_TOOLTIP_6_1";
        const string SOURCE_DRIVE_ITEMS_CANNOT = "IMP_DCF-01_RES_6_1";
        const string OTHER_SELECT_TEXT = "IMP_DCF-01_RES_23";
        const string MES_TITLE = "IMP_IM-MES5_RES_1";
        const string MES_FINISH = "IMP_MES_IMPORT_FINISH";
        const string MES_DELETE_FROM_MEDIA = "IMP_MES_CERTIFY_TO_DELETE_FROM_MEDIA";
        /// <summary>
        /// The three option flags hold the registry's 1/0 form. The defaults are create folder on,
        /// skip duplicates on and remove from media off, and they stay in force when a registry
        /// value is empty.
        /// </summary>
        private int m_IsCreateFolder = 1;
        private int m_IsDontImportTwice = 1;
        private int m_IsRemoveImportedContents = 0;
        const string FILE_SEPERATOR = "\\";
        const string TEMP_FILENAME = "temp.tmp";
        /// <summary>
        /// Index of the last real destination choice, restored when the folder picker is closed
        /// without a selection.
        /// </summary>
        private int m_ComboBoxCurrentIndex = 0;
        /// <summary>
        /// Keeps the setup in DCFImporterUI_Loaded to a single run even if Loaded fires again.
        /// </summary>
        private bool isInited = false;

        /// <summary>
        /// Megabytes that must stay free on the destination; checks multiply it by 1024 twice. The
        /// default 512 keeps 536,870,912 bytes free.
        /// </summary>
        private double m_ReservedSpace = 512.0;
        /// <summary>
        /// Saved or XML-supplied source drive. GetDrives matches only its first character against
        /// the found drives.
        /// </summary>
        private string strSourceDrive;
        /// <summary>
        /// Saved or XML-supplied destination. PreDestinationFolderLoader checks it on a background
        /// thread, and DestinationFolderLoader uses it to pick or insert a combo entry.
        /// </summary>
        private string strDestinationFolder;
        /// <summary>
        /// Destination parent chosen in the combo. The start handler validates it and appends a
        /// trailing backslash before building the subfolder path.
        /// </summary>
        private string strNewFolderPath;
        /// <summary>
        /// Final directory handed to the importer as info.destDir, either the parent itself or
        /// parent plus new folder name.
        /// </summary>
        private string strDestPath;
        /// <summary>
        /// Set to false when XML mode selects a path shallower than PMB_FOLDER_MIN_LEBEL;
        /// LoadInitInfo then forces the create-folder box on.
        /// </summary>
        bool isPMBSupportedPath = true;

        const string DISK_FREE_SPACE = "IMP_DCF-01_RES_10";
        const string MEDIA_FILES_NUMBER = "IMP_DCF-01_RES_7";

        const int MOVIENAMEWIDTH = 290;
        /// <summary>
        /// Used as both the minimum FileOperation.FolderLevel in XML mode and the minimum entry
        /// count before cboDestinationFolder_SelectChange can reuse the second-to-last slot.
        /// </summary>
        private const int PMB_FOLDER_MIN_LEBEL = 3;

        /// <summary>
        /// Last state other than minimized, recorded by OnStateChanged and returned by
        /// GetWindowState.
        /// </summary>
        private System.Windows.WindowState m_windowState;

        /// <summary>
        /// Window that OnStateChanged enables, disables and minimizes alongside this one.
        /// </summary>
        private IntPtr parentWindowHandle = IntPtr.Zero;

        #region Command Fields
        /// <summary>
        /// Static routed commands owned by this window type; their names match the controls that
        /// the Focus region handlers and the help button act on.
        /// </summary>
        public static RoutedCommand cboSourceDriveGetFocusCommand = new RoutedCommand("cboSourceDrive", typeof(DCFImporterUI));
        public static RoutedCommand cboDestinationFolderGetFocusCommand = new RoutedCommand("cboDestinationFolder", typeof(DCFImporterUI));
        public static RoutedCommand txtNewFolderNameGetFocusCommand = new RoutedCommand("txtNewFolderName", typeof(DCFImporterUI));
        public static RoutedCommand helpCommand = new RoutedCommand("btnHelp", typeof(DCFImporterUI));
        #endregion

        /// <summary>
        /// HWND of the parent window.
        /// </summary>
        public IntPtr ParentWindowHandle
        {
            get { return parentWindowHandle; }
            set { parentWindowHandle = value; }
        }

        #endregion

        public DCFImporterUI()
        {          
            InitializeComponent();
            // Every message and label comes from this StringLoader. The "StringLoaderKey" resource
            // must exist before the window is constructed, or this cast fails.
            stringLoader = (StringLoader)((ObjectDataProvider)Application.Current.Resources["StringLoaderKey"]).Data;
        }

        #region event

        private void DCFImporterUI_Loaded(object sender, RoutedEventArgs e)
        {
            // The order matters: InitPrivateVariable fills strDestinationFolder and
            // strSourceDrive, which the background path check and the drive finder started by the
            // next two calls then read.
            if (!isInited)
            {
                InitPrivateVariable();                
                PreDestinationFolderLoader();                      
                DCFLoadSourceDrive();
                // In XML mode the saved source is also pushed into the combo, and the XML folder
                // name is put into the text box, where it takes precedence over the generated
                // name.
                if (ImportXmlParser.Parser != null && !string.IsNullOrEmpty(strSourceDrive))
                {
                    cboSourceDrive.SelectedItem = strSourceDrive;
                    if (!string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
                    {
                        txtNewFolderName.Text = ImportXmlParser.Parser.FolderName;
                    }                    
                }
                isInited = true;
            }         
        }

        private void DCFImporterUI_Rendered(object sender, EventArgs e)
        {
            // Runs after Loaded has read the flags, so the checkboxes reflect the registry or XML
            // settings.
            LoadInitInfo();
        }

        private void InitializeImportCore(bool isAutoPlay)
        {
            // The wrapper is created and InitImporter runs once per window; later calls reuse it.
            if (dcfImporter == null)
            {
                dcfImporter = new CIDCFImporterWrapper();
                dcfImporter.InitImporter();
            }
            // The autoplay branch attaches no observer, so OnNotifyStatus receives no drive
            // notifications from this finder.
            if (isAutoPlay)
            {
                dcfImporter.InitDCFFinder();
                dcfImporter.StartFindDCFDrives();
            }
            else
            {
                // When IsAutoplay is set, UnInitDCFFinder runs before InitDCFFinder. Then this
                // window is attached so ATTATCHOBSERVER and UPDATEMEDIADRIVELIST notifications
                // reach OnNotifyStatus before the search starts.
                if (IsAutoplay)
                {
                    dcfImporter.UnInitDCFFinder();
                }
                dcfImporter.InitDCFFinder();
                dcfImporter.AttatchObserver(this);
                dcfImporter.StartFindDCFDrives();
            }
            
        }


        /// <summary>
        /// Imports from sourceDriveLabel without user input, and only on first use, when no wrapper
        /// exists yet. If the drive has no files it falls back to showing this window modally. If
        /// the destination is missing it asks to create it and remembers the topmost folder it
        /// created. It can add a subfolder, runs the progress dialog, then either closes or
        /// re-shows this window, deleting created folders as the result requires.
        /// </summary>
        public void InitializeAutoPlay(string sourceDriveLabel)
        {
            if (dcfImporter == null)
            {
                 try
                 {
                     ResultInfo resInfo = ResultInfo.UNKNOW;
                     string strNewCreatedFolderPath = string.Empty;
                     InitializeImportCore(true);
                     InitPrivateVariable();
                     string strCreateFolder = null;                  
                     string strDestinationFolder = null;

                     RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.ImportAutomatically.ToString());
                     strCreateFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.CreateFolderForAuto.ToString());
                     strDestinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.DestinationFolderForAuto.ToString());

                     DriveContentsInfo driveInfo = new DriveContentsInfo();
                     dcfImporter.GetDriveInfo(sourceDriveLabel, ref driveInfo);
                     // A total size of zero or less means nothing to import, so the window opens
                     // modally for a manual choice; ShowDialog blocks here until it closes.
                     if (driveInfo.fileTotalSize <= 0)
                     {
                         this.ShowDialog();
                         return;
                     }
                     // CheckRightsTOFolder writes and deletes a temporary file; it runs only on an
                     // existing path, and a failed probe stops the import.
                     if (DiskInfoManager.PathExists(strDestinationFolder) && CheckRightsTOFolder(strDestinationFolder) == false)//access denied
                     {
                         OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_WRITE"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                         return;
                     }

                     if (DiskInfoManager.PathExists(strDestinationFolder) == true)
                     {
                         DirectoryInfo driveReadOnlyCheck = new DirectoryInfo(strDestinationFolder);
                         if (FileAttributes.ReadOnly == driveReadOnlyCheck.Attributes)
                         {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_WRITE"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                         }

                         // Free space is read from the root of the destination's drive.
                         DriveInfo selectedDestDriveInfo = new DriveInfo(driveReadOnlyCheck.Root.FullName);

                         // Worked case: 10 GB free (10,737,418,240 bytes) less 512 MB leaves
                         // 10,200,547,328. A 9.6 GB import (10,307,921,510 bytes) is not smaller
                         // than that, so the full-disk message is shown.
                         if ((selectedDestDriveInfo.AvailableFreeSpace - (m_ReservedSpace * 1024.0f * 1024.0f)) <= (long)driveInfo.fileTotalSize)
                         {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_FULLDISK"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                         }
                    }
                    else
                    {
                        if (MessageBoxResult.Yes == OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_NOT_EXIST_FOLDER"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
                        {
                            // Walks upward to the topmost missing ancestor. For a target
                            // "E:\A\B\C" where only "E:\A" exists, it stops at "E:\A\B", so
                            // deleting that one folder undoes everything CreateFolder makes. An
                            // exception, such as a null parent at a root, leaves the last value
                            // reached.
                            string needCreatedParentPath = strDestinationFolder;
                            try
                            {
                                while (!DiskInfoManager.PathExists(needCreatedParentPath))
                                {
                                    string tempPath = System.IO.Directory.GetParent(needCreatedParentPath).FullName;
                                    if (DiskInfoManager.PathExists(tempPath))
                                    {
                                        break;
                                    }
                                    needCreatedParentPath = tempPath;
                                }
                            }
                            catch (Exception e)
                            {
                            }
                            // CreateFolder gets the full target path; any result other than
                            // SUCCESS or EXISTED ends the import.
                            resInfo = FolderCreator.CreateFolder(strDestinationFolder);

                            if (resInfo != ResultInfo.SUCCESS && resInfo != ResultInfo.EXISTED)
                            {
                                string errInfo = stringLoader.GetString("IMP_MES_CANNOT_CREATE_FOLDER");
                                OnimushaUICommon.MessageBox.Show(errInfo, stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            // The root of everything this run created, kept for deletion after the
                            // progress dialog.
                            strNewCreatedFolderPath = needCreatedParentPath; //for cancle deleting
                        }
                        else
                        {
                            return;
                        }
                    }
                    string strValidFolderName = null;
                    // Only the exact registry text "1" turns on the subfolder.
                    if (strCreateFolder == "1")
                    {
                        DateTime now = DateTime.Now;
                        // Builds year-month-day text with two-digit month and day; the month and
                        // day are already strings, so the G2 formats leave them unchanged.
                        string strNewFolderName = string.Format("{0:G4}-{1:G2}-{2:G2}", now.Year, now.Month.ToString("00"), now.Day.ToString("00"));
                        if (strNewFolderName == null || strNewFolderName.Trim().Length <= 0)
                        {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_INPUT_FOLDER_NAME"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        if (strNewFolderName.Length >= MAXPATH)
                        {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_TOO_LONG_FILE_NAME"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

						if (Regex.IsMatch(strNewFolderName, "[\\\\/:\\*\\?\\<\\>\\|\"]"))
                        {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_USE_CHARACTER"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        // The name checked above is replaced here by
                        // FolderCreator.BuildFolderName's result, and that result is what the
                        // import uses.
                        strNewFolderName = FolderCreator.BuildFolderName(strDestinationFolder);
                     
                        // Joins with exactly one backslash whether or not the destination already
                        // ends in one.
                        if (strDestinationFolder.EndsWith(FILE_SEPERATOR) == true)
                        {
                            strDestPath = strDestinationFolder + strNewFolderName;
                        }
                        else
                        {
                            strDestPath = strDestinationFolder + "\\" + strNewFolderName;
                        }
                        resInfo = FolderCreator.CreateFolder(strDestPath);
                        if (resInfo != ResultInfo.SUCCESS && resInfo != ResultInfo.EXISTED)
                        {
                            string errInfo = stringLoader.GetString("IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER");
                            OnimushaUICommon.MessageBox.Show(errInfo, stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        strValidFolderName = strNewFolderName;
                        // Recorded only when no ancestor chain was created earlier; deleting that
                        // chain would already remove this subfolder.
                        if (resInfo == ResultInfo.SUCCESS && string.IsNullOrEmpty(strNewCreatedFolderPath)) //for cancle deleting
                        {
                            strNewCreatedFolderPath = strDestPath;
                        }                         
                    }
                    else
                    {                      
                        strDestPath = strDestinationFolder;
                    }

                    string displayName = string.Empty;
                    FolderSelector.FetchSpecialFolder sf = new FolderSelector.FetchSpecialFolder();
                    // When the special folder info is available, the Pictures or Videos path shows
                    // under its localized name plus the subfolder, and any other path shows as
                    // itself. Otherwise the full destination path is shown.
                    if (sf.FetchSpecialFolderInfo())
                    {
                        string folderSuffix = string.Empty;
                        if (strValidFolderName != null && strValidFolderName.Length > 0)
                        {
                            folderSuffix = "\\" + strValidFolderName;
                        }
                        // displayName starts empty, so += here gives the same result as the
                        // assignments in the other branches.
                        if (sf.PICTUREFOLDERPATH.Equals(strDestinationFolder))
                        {
                            displayName += sf.PICTUREFOLDERNAME + folderSuffix;
                        }
                        else if (sf.VIDEOFOLDERPATH.Equals(strDestinationFolder))
                        {
                            displayName = sf.VIDEOFOLDERNAME + folderSuffix;
                        }
                        else
                        {
                            displayName = strDestinationFolder + folderSuffix;
                        }                      
                    }
                    else
                    {
                        displayName = strDestPath;
                    }

                    info.destDir = strDestPath;
                    info.removeImportedContents = m_IsRemoveImportedContents == 1 ? true : false;

                    info.leaveContentsWhenCancel = true;
               
                    info.notduplicates = m_IsDontImportTwice == 1 ? true : false;

                    info.sourceDrive = sourceDriveLabel;

                    // CAMERA_NEX_VG20 sources always import duplicates. For other cameras, a
                    // failed write probe on the source drive turns off both duplicate skipping and
                    // removal from the media.
                    if (driveInfo.cameraType == CameraType.CAMERA_NEX_VG20)
                    {
                        info.notduplicates = false;
                    }
                    else
                    {
                        if (CheckRightsTOFolder(sourceDriveLabel) == false)
                        {
                            info.notduplicates = false;

                            info.removeImportedContents = false;

                        }
                    }
                    // The wrapper receives the settings before the progress window gets it.
                    dcfImporter.SetInitInfo(info);
                    DCFImportingProgressUI uiImportingPage = new DCFImportingProgressUI();
                    uiImportingPage.SetImporter(dcfImporter);
                    
                    uiImportingPage.DisplayName = displayName;
                    uiImportingPage.SettingInfo = info;
                  

                    // True means the import finished. A folder this run created is deleted if it
                    // ended with no files anywhere below it, the finder is stopped and the window
                    // closes.
                    if (uiImportingPage.ShowDialog().Value) //finish
                    {
                        if (resInfo == ResultInfo.SUCCESS && !IsContainFiles(strNewCreatedFolderPath))
                        {
                            RemoveFolder(strNewCreatedFolderPath);
                        }
                        dcfImporter.UnInitDCFFinder();
                        Close();
                    }
                    else //cancel
                    {
                        // The nested ifs delete created folders only when the progress window did
                        // not keep the imported contents and this run created something.
                        if (!uiImportingPage.IsLeaveImportedContents)
                        if (resInfo == ResultInfo.SUCCESS)
                        {
                            RemoveFolder(strNewCreatedFolderPath);
                        }
                        // After a cancel the window opens modally so the user can retry by hand.
                        this.ShowDialog();
                    }
                 }
                catch (Exception e)
                {
                    // Any exception in the autoplay sequence ends in the generic unknown-error
                    // message.
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_UNKNOWN_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// Loads the registry settings. When an ImportXmlParser.Parser exists, its non-empty values
        /// override them, and duplicate skipping is forced to "0". Parsing shares one try: a bad
        /// value, such as non-numeric ReservedDiskSize, throws before the fields after it are set,
        /// and those keep their previous values. The local strDestinationFolder hides the field
        /// until it is copied across at the end.
        /// </summary>
        private void InitPrivateVariable()
        {

            string strCreateFolder = "1";
            string strDontImportTwice = "1";
            string strRemoveSourceContents = "0";
            string strSourceDriveSetting = null;
            string strDestinationFolder = null;

            string strReservedDiskSpace = null;

            // These reads replace the literal defaults above; an empty or null result leaves the
            // matching field unchanged because its parse is skipped.
            strCreateFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.CreateFolder.ToString());
            strDontImportTwice = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.DontImportTwice.ToString());
            strRemoveSourceContents = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.RemoveImportedContents.ToString());
            strSourceDriveSetting = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.SourceDrive.ToString());
            strDestinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.DestinationFolder.ToString());
            strReservedDiskSpace = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DCFRegisterItem.ReservedDiskSize.ToString());

            RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DCFRegisterItem.ReservedDiskSize.ToString());
            if (ImportXmlParser.Parser != null)
            {
                ImportXmlParser parser = ImportXmlParser.Parser;
                if (!string.IsNullOrEmpty(parser.DestinationPath))
                {
                    strDestinationFolder = parser.DestinationPath;
                }
                if (!string.IsNullOrEmpty(parser.SourcePath))
                {
                    strSourceDriveSetting = parser.SourcePath;
                }
                if (!string.IsNullOrEmpty(parser.CreateNewFolder))
                {
                    strCreateFolder = parser.CreateNewFolder;
                }
               
                if (!string.IsNullOrEmpty(parser.DeleteSourceFile))
                {
                    strRemoveSourceContents = parser.DeleteSourceFile;
                }
                strDontImportTwice = "0";
            }
            try
            {
                if (!string.IsNullOrEmpty(strReservedDiskSpace))
                {
                    m_ReservedSpace = double.Parse(strReservedDiskSpace);
                }
                else
                {
                    m_ReservedSpace = 512.0;
                }
                if (!string.IsNullOrEmpty(strCreateFolder))
                {
                    m_IsCreateFolder = int.Parse(strCreateFolder);
                }
                if (!string.IsNullOrEmpty(strDontImportTwice))
                {
                    m_IsDontImportTwice = int.Parse(strDontImportTwice);
                } 
                if (!string.IsNullOrEmpty(strRemoveSourceContents))
                {
                    m_IsRemoveImportedContents = int.Parse(strRemoveSourceContents);
                } 
                if (!string.IsNullOrEmpty(strSourceDriveSetting))
                {
                    this.strSourceDrive = strSourceDriveSetting;
                }
                if (!string.IsNullOrEmpty(strDestinationFolder))
                {
                    this.strDestinationFolder = strDestinationFolder;
                }
            }
            catch (FormatException formatExcp)
            {
            }           
        }

        private bool PreDestinationFolderLoader()
        {
            // The inputs stay disabled until the background path check posts
            // DestinationFolderLoader, which enables them again.
            cboSourceDrive.IsEnabled = false;
            cboDestinationFolder.IsEnabled = false;
            chkIsCreateFolder.IsEnabled = false;
            chkIsImportDuplicates.IsEnabled = false;
            chkIsDeleteSourceMedia.IsEnabled = false;
            btnStartCopyContents.IsEnabled = false; 

            CheckPath();
            return true;
        }

        /// <summary>
        /// PathExists on the saved destination can block, for example on a network path, so it runs
        /// off the UI thread. Its result is discarded and only completion matters. If it throws,
        /// the catch swallows it and DestinationFolderLoader is never posted.
        /// </summary>
        private void CheckPathThread()
        {
            try
            {
                DiskInfoManager.PathExists(strDestinationFolder);
                // Posted at Send priority because the combo and checkboxes may be touched only on
                // the dispatcher thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new delegateDestinationFolderLoader(DestinationFolderLoader));
            }
            catch
            {
            }
        }

        private void CheckPath()
        {
            try
            {
                // A background thread does not keep the process alive if the window closes while
                // the check is still waiting.
                Thread checkPath = new Thread(new ThreadStart(CheckPathThread));
                checkPath.IsBackground = true;
                checkPath.Priority= ThreadPriority.Normal;
                checkPath.Start();
            }
            catch
            {
            }
        }
        private delegate bool delegateDestinationFolderLoader();
        /// <summary>
        /// Builds the destination list: special folders, watched folders, then the "other" item. It
        /// selects the entry whose path matches strDestinationFolder, ignoring case and surrounding
        /// spaces. Any exception returns false and leaves the combo as far as it got.
        /// </summary>
        private bool DestinationFolderLoader()
        {
            try
            {
                cboSourceDrive.IsEnabled = true;
                cboDestinationFolder.IsEnabled = true;
                chkIsCreateFolder.IsEnabled = true;
                chkIsImportDuplicates.IsEnabled = true;
                chkIsDeleteSourceMedia.IsEnabled = true;
                btnStartCopyContents.IsEnabled = true;

                loadDestinationFolders = new LoadDestinationFolders();
                FolderSelector.FetchSpecialFolder sf = new FolderSelector.FetchSpecialFolder();
                if (sf.FetchSpecialFolderInfo())
               {                   
                    loadDestinationFolders.Add(new LoadDestinationFolder(sf.PICTUREFOLDERNAME, sf.PICTUREFOLDERPATH, sf.PICTUREICON));                      
                    loadDestinationFolders.Add(new LoadDestinationFolder(sf.VIDEOFOLDERNAME, sf.VIDEOFOLDERPATH, sf.VIDEOICON));  
                }

                ArrayList watchedFolder = FolderSelector.FolderWatcherMananger.GetWatchedFolder();
                foreach (object o in watchedFolder)
                {
                    string folderName = o as string;
                    // Watched folders show their full path as the name, with the shell icon of
                    // that folder.
                    LoadDestinationFolder dest = new LoadDestinationFolder(folderName, folderName, FolderSelector.ExtractIcons.GetBitmap(FolderSelector.ExtractIcons.GetIcon(folderName, false).ToBitmap()));
                    dest.IsWatched = true;
                    loadDestinationFolders.Add(dest);
                }                
                loadDestinationFolders.Add(new LoadDestinationFolder(stringLoader.GetString(OTHER_SELECT_TEXT), "", null));

                Binding binding = new Binding();
                binding.Source = loadDestinationFolders;
                BindingOperations.SetBinding(cboDestinationFolder, ComboBox.ItemsSourceProperty, binding);
                cboDestinationFolder.SelectedIndex = 0;
                // Taken before any insert, so totalCount - 1 is the index of the "other" item.
                int totalCount = cboDestinationFolder.Items.Count;

                if (!string.IsNullOrEmpty(strDestinationFolder))
                {
                    IEnumerator ite = loadDestinationFolders.GetEnumerator();
                    int matchedIndex = -1;
                    int index = -1;

                    while (ite.MoveNext())
                    {
                        index++;
                        LoadDestinationFolder sourceDestFolder = ite.Current as LoadDestinationFolder;
                        if (strDestinationFolder.Trim().ToUpper().Equals(sourceDestFolder.Path.Trim().ToUpper()))
                        {
                            matchedIndex = index;                            
                            break;
                        }
                    }
                    if (matchedIndex == -1)
                    {
                        // Example: Pictures, Videos, Other (count 3). The saved path is inserted
                        // at index 2 and Other moves to 3, so selecting totalCount - 1 selects the
                        // saved path. It is selected only if it currently exists; otherwise index
                        // 0 stays selected.
                        loadDestinationFolders.Insert(totalCount - 1, new LoadDestinationFolder(strDestinationFolder, strDestinationFolder, FolderSelector.ExtractIcons.GetBitmap(FolderSelector.ExtractIcons.GetIcon(strDestinationFolder, false).ToBitmap())));
                        if (DiskInfoManager.PathExists(strDestinationFolder))
                        {
                            cboDestinationFolder.SelectedIndex = totalCount - 1;
                            m_ComboBoxCurrentIndex = totalCount - 1;
                        }
                    }
                    else
                    {
                            cboDestinationFolder.SelectedIndex = matchedIndex;
                            m_ComboBoxCurrentIndex = matchedIndex; 
                    }
                }       
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool LoadInitInfo()
        {
            try
            {
                // Copies the three 1/0 flags onto the checkboxes; any value other than 1 leaves a
                // box unchecked.
                if (m_IsCreateFolder == 1)
                {
                    chkIsCreateFolder.IsChecked = true;
                } 
                else
                {
                    chkIsCreateFolder.IsChecked = false;
                }
                if (m_IsDontImportTwice == 1)
                {
                    chkIsImportDuplicates.IsChecked = true;
                }
                else
                {
                    chkIsImportDuplicates.IsChecked = false;
                }
                if (m_IsRemoveImportedContents == 1)
                {
                    chkIsDeleteSourceMedia.IsChecked = true;
                }
                else
                {
                    chkIsDeleteSourceMedia.IsChecked = false;
                }
                string noMediaText = stringLoader.GetString(SOURCE_DRIVE_ITEMS_CANNOT);
                if (strSourceDrive != null)
                {
                    if (strSourceDrive.Equals(noMediaText))
                    {

                    }
                }
                // A destination too shallow for XML mode needs a new subfolder, so the box is
                // forced on after the flag mapping above.
                if (isPMBSupportedPath == false)
                {
                    chkIsCreateFolder.IsChecked = true;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region function
        private bool DCFLoadSourceDrive()
        {
            // A new list is bound before the finder starts, so drives reported through GetDrives
            // land in a collection the combo already shows.
            sourceDrives = new SourceDrives();
            try
            {
                Binding bind = new Binding();
                bind.Source = sourceDrives;
                BindingOperations.SetBinding(cboSourceDrive, ComboBox.ItemsSourceProperty, bind);                
                InitializeImportCore(false);
                // The button stays off until a drive with files is selected; GetDrives,
                // DriveListUpdate and the selection handler turn it back on.
                btnStartCopyContents.IsEnabled = false;
                return true;
            }
            catch (Exception exp)
            {
                return false;
            }
        }

        #endregion

        #region UI command

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // WinForms Help.ShowHelp needs a WinForms control as parent, so a temporary TextBox is
            // made for it.
            System.Windows.Forms.TextBox txtFake = new System.Windows.Forms.TextBox();
            try
            {
                // Both catches swallow errors, so a missing help file or topic only results in no
                // help opening.
                string helpPath = HelpLoader.GetHelpPath(HELP_NAME);
                System.Windows.Forms.HelpNavigator navigatorStyle = System.Windows.Forms.HelpNavigator.TopicId;
                System.Windows.Forms.Help.ShowHelp(txtFake, helpPath, navigatorStyle, HELP_ID);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// The start button is enabled only for a drive with files. The duplicate checkbox is
        /// enabled for drives other than CAMERA_NEX_VG20 whose write probe succeeds. The summary
        /// shows the filtered counts and size when duplicate skipping is checked, and the full ones
        /// otherwise.
        /// </summary>
        private void cboSourceDrive_SelectChanged(object sender, RoutedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            SourceDrive sd = combo.SelectedItem as SourceDrive;
            if (sd != null)
            {
                if (sd.FileTotalSize > 0)
                {
                    btnStartCopyContents.IsEnabled = true;
                }
                else
                {
                    btnStartCopyContents.IsEnabled = false;
                }
                string summary;
                if (sd.Camera_Type == CameraType.CAMERA_NEX_VG20)
                {
                    chkIsImportDuplicates.IsEnabled = false;
                }
                else
                {
                    if (CheckRightsTOFolder(sd.Drive) == true)
                    {
                        chkIsImportDuplicates.IsEnabled = true;
                    }
                    else
                    {
                        chkIsImportDuplicates.IsEnabled = false;
                    }
                }
                if (!this.chkIsImportDuplicates.IsChecked.Value)
                {
                    string totalSize = DiskInfoGetter.DiskSpaceFormatConvert_Round(sd.FileTotalSize);
                    summary = string.Format(stringLoader.GetString(MEDIA_FILES_NUMBER), sd.FileCounts, totalSize);
                    this.txtImageSizeSum.Text = summary;
                }
                else
                {
                    string filteredSize = DiskInfoGetter.DiskSpaceFormatConvert_Round(sd.FilteredFileTotalSize);
                    summary = string.Format(stringLoader.GetString(MEDIA_FILES_NUMBER), sd.FilteredFileCounts, filteredSize);
                    this.txtImageSizeSum.Text = summary;
                }
            }
        }

        /// <summary>
        /// Picks the unit by whole-number division: above 1024 KB it uses MB, above 1024 MB it uses
        /// GB, otherwise KB. For 5,000,000 bytes the KB value 4882 exceeds 1024 and the MB value 4
        /// does not, so it shows 5,000,000 / 1,048,576 as "4.77" with three significant digits.
        /// </summary>
        private string FormatSize(ulong totalSize)
        {
            string formatString = null;
            if ((totalSize / 1024) > 1024)
            {
                if ((totalSize / 1024 / 1024) > 1024)
                {
                    string totalStr = String.Format("{0:G3}", (totalSize / 1024.0 / 1024.0 / 1024.0));
                    formatString = String.Format(stringLoader.GetString("EXP_GENERAL_FILE_SIZE_GB"), totalStr);
                }
                else
                {
                    string totalStr = String.Format("{0:G3}", (totalSize / 1024.0 / 1024.0));
                    formatString = String.Format(stringLoader.GetString("EXP_GENERAL_FILE_SIZE_MB"), totalStr);
                }
            }
            else
            {
                string totalStr = String.Format("{0:G3}", (totalSize / 1024.0));
                formatString = String.Format(stringLoader.GetString("EXP_GENERAL_FILE_SIZE_KB"), totalStr);
            }
            return formatString;
        }

        /// <summary>
        /// Choosing the last item opens the folder picker. A picked path already in the list,
        /// compared without case and without leading or trailing backslashes, is selected and takes
        /// the picker's IsWatched. A new path either rewrites the second-to-last entry or is
        /// inserted before "other", and the entry before "other" is then selected. Without a pick,
        /// the previous index comes back. Afterwards the free space text and folder name are
        /// refreshed for the selected path.
        /// </summary>
        private void cboDestinationFolder_SelectChange(object sender, RoutedEventArgs e)
        {
            try
            {
                isPMBSupportedPath = true;
                int totalCount = cboDestinationFolder.Items.Count;
                if (cboDestinationFolder.SelectedIndex == totalCount - 1)
                {
                    folderSelector = new FolderSelector.FolderSelectorProxy();
                    folderSelector.Owner = this;
                    folderSelector.ShowDialog();
                    string strSelectedPath = null;
                    string name = null;
                    if (folderSelector.SelectedPath != null)
                    {
                        strSelectedPath = folderSelector.SelectedPath;

                        name = strSelectedPath;
                        IEnumerator ite = loadDestinationFolders.GetEnumerator();
                        int selected = -1;
                        int index = -1;
                        while (ite.MoveNext())
                        {
                            index++;
                            LoadDestinationFolder ld = ite.Current as LoadDestinationFolder;
                            if (strSelectedPath.Trim("\\".ToCharArray()).ToUpper().Equals(ld.Path.Trim("\\".ToCharArray()).ToUpper()))
                            {
                                selected = index;
                                break;
                            }
                        }
                        if (selected == -1 && loadDestinationFolders.Count >= PMB_FOLDER_MIN_LEBEL)
                        {
                            // Reuse example: Pictures, Videos, Custom, Other (4 entries, Custom
                            // not watched) means Custom is overwritten with the new path. With
                            // Pictures, Videos, Other there are only 3 entries, so the new path is
                            // inserted at index 2 instead.
                            if (loadDestinationFolders[loadDestinationFolders.Count - 2].IsWatched == false && loadDestinationFolders.Count>PMB_FOLDER_MIN_LEBEL)
                            {                                
                                LoadDestinationFolder ds = loadDestinationFolders[loadDestinationFolders.Count - 2];
                                ds.Path = strSelectedPath;
                                ds.Name = name;
                                ds.Image = FolderSelector.ExtractIcons.GetBitmap(FolderSelector.ExtractIcons.GetIcon(strSelectedPath, false).ToBitmap());
                                ds.IsWatched = folderSelector.IsWatched;
                            }
                            else
                            {
                                LoadDestinationFolder ds = new LoadDestinationFolder(name, strSelectedPath, FolderSelector.ExtractIcons.GetBitmap(FolderSelector.ExtractIcons.GetIcon(strSelectedPath, false).ToBitmap()));
                                ds.IsWatched = folderSelector.IsWatched;
                                loadDestinationFolders.Insert(totalCount - 1, ds);
                            }

                            // Either way the new entry sits just before "other", at Count - 2.
                            cboDestinationFolder.SelectedIndex = loadDestinationFolders.Count - 2;
                            m_ComboBoxCurrentIndex = loadDestinationFolders.Count - 2;
                        }
                        else
                        {
                            cboDestinationFolder.SelectedIndex = selected;
                            loadDestinationFolders[selected].IsWatched = folderSelector.IsWatched;
                            m_ComboBoxCurrentIndex = selected;
                        }
                    }
                    else
                    {
                        cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                    }
                }
                else if (cboDestinationFolder.SelectedIndex != cboDestinationFolder.Items.Count - 1)
                {
                    // Remembered so a later picker cancel can return to this choice.
                    m_ComboBoxCurrentIndex = cboDestinationFolder.SelectedIndex;
                }

                string path = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                string strAvailableSpace = DiskInfoGetter.GetDiskAvailableFreeSpaceEx(path);
                this.txtDiskSpace.Text = string.Format((stringLoader.GetString(DISK_FREE_SPACE)), strAvailableSpace);

                // A non-empty XML folder name wins over FolderCreator.BuildFolderName's suggestion
                // for the selected path.
                this.txtNewFolderName.Text = (ImportXmlParser.Parser != null && !string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
                    ? ImportXmlParser.Parser.FolderName : FolderCreator.BuildFolderName(path);

                if (ImporterStartupor.ImporterOperator == ImporterStarupOperator.ParseXml)
                {
                    // In XML mode a path fewer than PMB_FOLDER_MIN_LEBEL levels deep forces the
                    // create-folder box on and marks the path as unsupported.
                    int level = FileOperation.FolderLevel(path);
                    if (level < PMB_FOLDER_MIN_LEBEL)
                    {
                        this.chkIsCreateFolder.IsChecked = true;
                        isPMBSupportedPath = false;
                        return;
                    }
                }
            }
            catch
            {
            }
        }

        private void OnChkIsCreateFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps the create-folder box checked for shallow XML-mode destinations: it is
                // re-checked and the event marked handled, so unchecking it has no effect there.
                if (ImporterStartupor.ImporterOperator == ImporterStarupOperator.ParseXml)
                {
                    string path = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                    int level = FileOperation.FolderLevel(path);
                    if (level < PMB_FOLDER_MIN_LEBEL)
                    {
                        chkIsCreateFolder.IsChecked = true;
                        e.Handled = true;
                        return;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tests write access by creating and deleting a file. It tries "temp.tmp0", "temp.tmp1"
        /// and so on until it finds a name that does not exist, so if "temp.tmp0" is present it
        /// writes "temp.tmp1". Any exception during create or delete returns false.
        /// </summary>
        bool CheckRightsTOFolder(string folderPath)
        {
            bool ret = true;
            try
            {
                string tempFile = folderPath + FILE_SEPERATOR + TEMP_FILENAME;
                int tail = 0;
                string path = tempFile;
                do
                {
                    path = tempFile + tail.ToString();
                    tail++;
                }
                while (File.Exists(path));
                FileStream tc = File.Create(path);               
                tc.Close();
                File.Delete(path);
            }
            catch (UnauthorizedAccessException e)
            {
                ret = false;
            }
            catch (Exception e)
            {
                ret = false;
            }            
            return ret;
        }

        /// <summary>
        /// Scans the folder's access rules for an identity containing the USERNAME environment
        /// value. It returns true as soon as any such rule is seen; the WriteData test only ends
        /// the loop early and does not change the result.
        /// </summary>
        bool CheckRigths2Folder(string folderPath)
		{
            string authName = Environment.GetEnvironmentVariable("username");
            DirectoryInfo info = new DirectoryInfo(folderPath);
            bool singleFileRight = false;
            System.Security.AccessControl.DirectorySecurity dirSecurty = info.GetAccessControl();
            dirSecurty.GetGroup(typeof(System.Security.Principal.NTAccount)).ToString();
            foreach (System.Security.AccessControl.FileSystemAccessRule accessRule in dirSecurty.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
            {

                string identity = accessRule.IdentityReference.ToString();
                System.Security.AccessControl.FileSystemRights rights = accessRule.FileSystemRights;
                if (identity.ToLower().Contains(authName.ToLower()))
                {
                    singleFileRight = true;                    
                    if ((rights & System.Security.AccessControl.FileSystemRights.WriteData) == System.Security.AccessControl.FileSystemRights.WriteData)
                    {
                        break;
                    }
                }
            }
            return singleFileRight;
		}

        /// <summary>
        /// Does nothing for a null or empty path, for a path that does not exist, or when the
        /// existence check throws. Otherwise it deletes recursively and ignores failures.
        /// </summary>
        private void RemoveFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            try
            {
                if (!DiskInfoManager.PathExists(folderPath))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                return;
            }
            try
            {
                Directory.Delete(folderPath, true);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Checks the destination: for a local path the drive must be ready and not read-only, for
        /// a UNC path it must exist and not be read-only. It then checks write access and free
        /// space, or offers to create a missing folder. It optionally creates the typed subfolder,
        /// fills info, saves the settings, hides this window and runs the progress dialog modally.
        /// Afterwards it closes on success or cleans up and re-shows on cancel.
        /// </summary>
        private void btnStartCopyContents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cboSourceDrive.SelectedItem != null && cboDestinationFolder.SelectedItem != null)
                {
                    strNewFolderPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                    if (DiskInfoManager.IsUNCPath(strNewFolderPath) == false)
                    {
                        try
                        {
                            // Readiness of the drive behind a local path; an exception from these
                            // checks ends the click with no message.
                            DriveInfo driveCheck = new DriveInfo(strNewFolderPath);
                            if (driveCheck.IsReady == false)
                            {
                                Activate();
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            if (DiskInfoManager.IsNASReadOnly(strNewFolderPath) == true)
                            {
                                Activate();
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                        }
                        catch (Exception nasExceptThird)
                        {
                            return;
                        }                    
                    }
                    else
                    {
                        if (DiskInfoManager.PathExists(strNewFolderPath) == false)
                        {
                            Activate();
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        if (DiskInfoManager.IsNASReadOnly(strNewFolderPath) == true)
                        {
                            Activate();
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    ResultInfo resInfo = ResultInfo.UNKNOW;
                    string strNewCreatedFolderPath = string.Empty;
                    string displayName = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Name;
                    // Destination display text starts as the combo entry's name and gains the
                    // subfolder name if one is created.
                    if (DiskInfoManager.PathExists(strNewFolderPath) == true)
                    {
                        // A failed write probe stops the import before any space check.
                        if (CheckRightsTOFolder(strNewFolderPath) == false)
                        {
                            OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_WRITE"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }                       
                        if (!DiskInfoManager.IsUNCPath(strNewFolderPath))
                        {
                            try
                            {
                                DirectoryInfo driveReadOnlyCheck = new DirectoryInfo(strNewFolderPath);
                                DriveInfo selectedDestDriveInfo = new DriveInfo(driveReadOnlyCheck.Root.FullName);
                                // Same reserved-space rule as autoplay: free bytes less
                                // m_ReservedSpace megabytes must exceed the selected drive's
                                // FileTotalSize.
                                if (((selectedDestDriveInfo.AvailableFreeSpace - (m_ReservedSpace * 1024.0f * 1024.0f)) <= (long)(cboSourceDrive.SelectedItem as SourceDrive).FileTotalSize))
                                {
                                    OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_FULLDISK"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return;
                                }
                            }
                            catch (Exception nasExceptFirst)
                            {
                                return;
                            }
                        }
                        else
                        {
                            try
                            {
                                long availableSpace = 0;
                                // UNC paths have no DriveInfo root, so free bytes come from
                                // DiskInfoGetter instead; any exception here ends the click
                                // silently.
                                availableSpace = (long)DiskInfoGetter.GetDiskAvailableFreeByte(strNewFolderPath);
                                if ((availableSpace - (m_ReservedSpace * 1024.0f * 1024.0f)) <= (long)(cboSourceDrive.SelectedItem as SourceDrive).FileTotalSize)
                                {                                   
                                    OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_FULLDISK"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return;
                                }
                            }
                            catch (Exception nasExceptSecond)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (MessageBoxResult.Yes == OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_NOT_EXIST_FOLDER"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
                        {
                            // Same upward walk as in InitializeAutoPlay: it ends on the topmost
                            // missing folder so cleanup can remove the whole created chain.
                            string needCreatedParentPath = strNewFolderPath;
                            try
                            {
                                while (!DiskInfoManager.PathExists(needCreatedParentPath))
                                {
                                    string tempPath = System.IO.Directory.GetParent(needCreatedParentPath).FullName;
                                    if (DiskInfoManager.PathExists(tempPath))
                                    {
                                        break;
                                    }
                                    needCreatedParentPath = tempPath;
                                }
                            }
                            catch (Exception ex) //when failed to obtain the parent, The path doesn't contain the parent path, then create folder again 
                            {
                            }
                            resInfo = FolderCreator.CreateFolder(strNewFolderPath);
                            if (resInfo != ResultInfo.SUCCESS && resInfo != ResultInfo.EXISTED)
                            {
                                string errInfo = stringLoader.GetString("IMP_MES_CANNOT_CREATE_FOLDER");
                                OnimushaUICommon.MessageBox.Show(errInfo, stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            strNewCreatedFolderPath = needCreatedParentPath; //for cancle deleting
                        }
                        else
                        {
                            return; 
                        }                     
                      
                    }

                    if (chkIsCreateFolder.IsChecked.Value)
                    {
                        string strNewFolderName = txtNewFolderName.Text.Trim();

                        // Windows drops trailing dots and spaces from folder names, so they are
                        // cut here. "Trip. . " becomes "Trip" after TrimEnd; the loop handles a
                        // dot that Trim uncovers only after TrimEnd.
                        string trimmedName = strNewFolderName.TrimEnd(strBlankPoint.ToCharArray());
                        trimmedName = trimmedName.Trim();
                        int folderNameCount = trimmedName.Length;
                        if (folderNameCount > 0)
                        {
                            while (trimmedName.Substring(folderNameCount - 1, 1) == ".") //if the last character is "blank space" or "point", it will be deleted.
                            {
                                trimmedName = trimmedName.Trim();
                                trimmedName = trimmedName.TrimEnd(strBlankPoint.ToCharArray());
                                folderNameCount = trimmedName.Length;
                                trimmedName = trimmedName.Trim();
                            }
                        }
                        trimmedName = trimmedName.Trim();
                        strNewFolderName = trimmedName;
                        // The trailing backslash goes on before the length budget is taken.
                        // "D:\Photos" becomes "D:\Photos\" (10 characters), leaving 238 for the
                        // name.
                        if (!strNewFolderPath.Trim().EndsWith("\\"))
                        {
                            strNewFolderPath += "\\";
                        }
                        currentMaxPath = MAXPATH - strNewFolderPath.Length;
                        if (CheckNewCreateFolderName(strNewFolderName))
                        {
                            // CreateFolder gets parent and name separately; SUCCESS means it made
                            // the folder and EXISTED means it was already there.
                            resInfo = FolderCreator.CreateFolder(strNewFolderPath, strNewFolderName);
                            if (resInfo != ResultInfo.SUCCESS && resInfo != ResultInfo.EXISTED)
                            {
                                DirectoryInfo driveAuth = new DirectoryInfo(strNewFolderPath);
                                // A read-only parent adds the cannot-write message before the
                                // general failure message.
                                if ((FileAttributes.ReadOnly & driveAuth.Attributes) == FileAttributes.ReadOnly)
                                {
                                    OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_WRITE"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                                OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            if (strNewFolderPath.EndsWith(FILE_SEPERATOR) == true)
                            {
                                strDestPath = strNewFolderPath + strNewFolderName;
                            }
                            else
                            {
                                strDestPath = strNewFolderPath + "\\" + strNewFolderName;
                            }
                            // Recorded only when no missing parent chain was created; that chain's
                            // deletion would remove the subfolder too.
                            if (resInfo == ResultInfo.SUCCESS && string.IsNullOrEmpty(strNewCreatedFolderPath)) //for cancle deleting
                            {
                                strNewCreatedFolderPath = strDestPath;
                            }
                            if (displayName.EndsWith(FILE_SEPERATOR) == true)
                            {
                                displayName += strNewFolderName;
                            }
                            else
                            {
                                displayName = displayName + "\\" + strNewFolderName;
                            }
                        }
                        else
                            return;
                    }
                    else
                    {
                        // Without a subfolder the import goes straight into the selected entry's
                        // path under its shown name.
                        strDestPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                        displayName = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Name;
                    }
                    DCFImportingProgressUI uiImportingPage = new DCFImportingProgressUI();

                    // The importer settings come from the current UI state;
                    // leaveContentsWhenCancel is always set to true here.
                    info.sourceDrive = ((SourceDrive)cboSourceDrive.SelectedItem).Drive;
                    info.destDir = strDestPath;

                    info.leaveContentsWhenCancel = true;

                    info.removeImportedContents = chkIsDeleteSourceMedia.IsChecked.Value;     
                    info.notduplicates = chkIsImportDuplicates.IsChecked.Value;     

                    dcfImporter.SetInitInfo(info);
                    uiImportingPage.SetImporter(dcfImporter);
                    uiImportingPage.DisplayName = displayName;
                    uiImportingPage.SettingInfo = info;
                    uiImportingPage.Owner = this;
                    

                    // Settings are saved before the import starts, so they persist whatever the
                    // outcome.
                    SaveLastSetInfo();

                    // In XML mode the destination controls are locked, so a re-shown window keeps
                    // the same destination.
                    if (ImporterStartupor.ImporterOperator == ImporterStarupOperator.ParseXml)
                    {
                        lblDestinationFolder.IsEnabled = false;
                        cboDestinationFolder.IsEnabled = false;
                        chkIsCreateFolder.IsEnabled = false;
                        lblNewFolderName.IsEnabled = false;
                        txtNewFolderName.IsEnabled = false;
                    }

                    // Hidden while the progress window runs modally with this window as owner; it
                    // returns through Close or ShowDialog below.
                    this.Hide();

                    if (uiImportingPage.ShowDialog().Value) //import successfully
                    {
                        // An empty folder this run created is deleted even after a successful
                        // import; EXISTED results are never deleted.
                        if (resInfo == ResultInfo.SUCCESS && !IsContainFiles(strNewCreatedFolderPath))
                        {
                            RemoveFolder(strNewCreatedFolderPath);
                        }
                        dcfImporter.UnInitDCFFinder();
                        Close();
                    }
                    else //import need continue
                    {                        
                        // After a cancel, folders this run created are deleted unless the progress
                        // window kept the imported contents. The drive counts are then refreshed
                        // before the window reopens.
                        if (!uiImportingPage.IsLeaveImportedContents && resInfo == ResultInfo.SUCCESS)
                        {
                            RemoveFolder(strNewCreatedFolderPath);
                        }
                        GetCurrentDriveStat(info.sourceDrive);
                        this.ShowDialog();
                    }


                }
            }
            catch
            {
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_UNKNOWN_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // A failure after the dialog was hidden shows it again, as a cancelled import does.
                if (!this.IsVisible)
                {
                    this.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns true if any file exists in the folder or, recursively, in any subfolder. An
        /// empty tree returns false, and so does any access or I/O error.
        /// </summary>
        private bool IsContainFiles(string path)
        {
            try
            {
                Array subFolders = System.IO.Directory.GetDirectories(path);                               
                Array allFiles = System.IO.Directory.GetFiles(path);
                if (allFiles.Length > 0)
                {
                    return true;
                }
                else //the folder is empty
                {
                    if (subFolders.Length <= 0)
                    {
                        return false;
                    }
                    else
                    {
                        foreach (object subFolder in subFolders)
                        {
                            if (IsContainFiles(subFolder.ToString()))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Refreshes the counts and sizes of the listed drive whose Drive equals drivePath, using
        /// the importer's current data; the last match wins. A drive no longer listed, or a failed
        /// query, leaves everything as it was.
        /// </summary>
        private void GetCurrentDriveStat(string drivePath)
        {
            SourceDrive drive = null;
            for (int i = 0; i < sourceDrives.Count; i++)
            {
                if (drivePath.Equals(sourceDrives[i].Drive))
                {
                    drive = sourceDrives[i];
                }
            }
            DriveContentsInfo driveInfo = new DriveContentsInfo();
            if (drive != null && dcfImporter.GetDriveInfo(drivePath, ref driveInfo))
            {
                drive.FileCounts = driveInfo.fileCounts;
                drive.FileTotalSize = driveInfo.fileTotalSize;
                drive.FilteredFileCounts = driveInfo.filteredFileCounts;
                drive.FilteredFileTotalSize = driveInfo.filteredTotalSize;
            }
        }

        /// <summary>
        /// Duplicate skipping on: the summary switches to the filtered counts and size of the
        /// selected drive.
        /// </summary>
        private void OnDuplicationChecked(object sender, RoutedEventArgs e)
        {                            
            SourceDrive drive = cboSourceDrive.SelectedItem as SourceDrive;
            if (drive != null)
            {
                if ((sender as CheckBox).IsChecked.Value)
                {
                    string filteredSize = DiskInfoGetter.DiskSpaceFormatConvert_Round(drive.FilteredFileTotalSize);
                    string summary = string.Format(stringLoader.GetString(MEDIA_FILES_NUMBER), drive.FilteredFileCounts, filteredSize);      
                    txtImageSizeSum.Text = summary;
                }
            }
        }

        /// <summary>
        /// Duplicate skipping off: the summary returns to the full file count and size.
        /// </summary>
        private void OnDuplicationUnchecked(object sender, RoutedEventArgs e)
        {
            SourceDrive drive = cboSourceDrive.SelectedItem as SourceDrive;
            if (drive != null)
            {
                if ((sender as CheckBox).IsChecked.Value==false)
                {
                    string totalSize = DiskInfoGetter.DiskSpaceFormatConvert_Round(drive.FileTotalSize);
                    string summary = string.Format(stringLoader.GetString(MEDIA_FILES_NUMBER), drive.FileCounts, totalSize);      
                    txtImageSizeSum.Text = summary;
                }
            }
        }

        /// <summary>
        /// Shows one message and returns false for the first failed check: empty after trimming,
        /// length at or over currentMaxPath, or a character from * / : ? &lt; &gt; | \ or ".
        /// </summary>
        private bool CheckNewCreateFolderName(string strNewFolderName)
        {
            if (strNewFolderName == null || strNewFolderName.Trim().Length <= 0)
            {
                OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_INPUT_FOLDER_NAME"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // currentMaxPath must be set before this runs; btnStartCopyContents_Click sets it
            // from the parent path length just before the call.
            if (strNewFolderName.Length >= currentMaxPath)
            {
                OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_TOO_LONG_FILE_NAME"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

           if (Regex.IsMatch(strNewFolderName, "[\\*/:\\?\\<\\>\\|\\\\\"]"))
           {
               OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_USE_CHARACTER"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        private void TrimSpace(object sender, RoutedEventArgs e)
        {
            // Removes leading and trailing whitespace from the box that raised the event.
            TextBox box = sender as TextBox;
            box.Text = box.Text.Trim();
        }      

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; on a window opened with
            // Show, WPF throws InvalidOperationException.
            this.DialogResult = false;
            this.Close();
        }       
   
        private void OnShutdownWindow(object sender, CancelEventArgs e)
        {         
            // Detaches and stops the finder so no drive notifications reach a closed window.
            dcfImporter.DetatchObserver(this);
            dcfImporter.UnInitDCFFinder();           
        }

        private void DCFImporterUI_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region others function

        /// <summary>
        /// save the last set information.
        /// </summary>
        private void SaveLastSetInfo()
        {
            try
            {
                // Maps each checkbox to 1 or 0 in the flag fields. It then writes those flags and
                // the selected source and destination to the registry. Exceptions, such as a null
                // selected item, are swallowed and skip the remaining writes.
                if (chkIsCreateFolder.IsChecked == true)
                {
                    m_IsCreateFolder = 1;
                }
                else
                {
                    m_IsCreateFolder = 0;
                }
                if (chkIsImportDuplicates.IsChecked == true)
                {
                    m_IsDontImportTwice = 1;
                }
                else
                {
                    m_IsDontImportTwice = 0;
                }
                if (chkIsDeleteSourceMedia.IsChecked == true)
                {
                    m_IsRemoveImportedContents = 1;
                }
                else
                {
                    m_IsRemoveImportedContents = 0;
                }
                strSourceDrive = (this.cboSourceDrive.SelectedItem as SourceDrive).Drive;
                strDestinationFolder = (this.cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.CreateFolder.ToString(), m_IsCreateFolder);
                // In XML mode duplicate skipping is forced to 0 by InitPrivateVariable, so that
                // value is not written over the stored setting.
                if (ImportXmlParser.Parser == null)
                {
                    RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.DontImportTwice.ToString(), m_IsDontImportTwice);
                }
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.RemoveImportedContents.ToString(), m_IsRemoveImportedContents);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.SourceDrive.ToString(), strSourceDrive);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.DestinationFolder.ToString(), strDestinationFolder);
            }
            catch
            {
            }
        }

#endregion
        
        #region
        /// <summary>
        /// For UPDATEMEDIADRIVELIST, WARNING means a drive was added and any other error value is
        /// treated as a removal. The call may arrive off the UI thread, and DriveListUpdate handles
        /// that.
        /// </summary>
        public void OnNotifyStatus(UPDATEINFOTYPE type, string fileName, ERRORTYPE error)
        {

            switch (type)
            {
                case UPDATEINFOTYPE.UPDATEMEDIADRIVELIST:
                    {
                        bool isAdded = false;	//Media Add or Remove
                        if (error == ERRORTYPE.WARNING)
                        {
                            isAdded = true;	//Media Add
                        }
                        else if (error == ERRORTYPE.COMPLETED)
                        {
                            isAdded = false;	//Media Remove
                        }
                        DriveListUpdate(fileName, isAdded);
                    }
                    break;
                default:
                    break;
            }            
        }

        private delegate void DelDriveListUpdate(string name, bool add);

        /// <summary>
        /// Runs on the dispatcher thread and otherwise re-posts itself there. An add first removes
        /// one placeholder entry with an empty drive, then queries the importer and appends and
        /// selects the new drive. A removal drops matching drives, ignoring case, and keeps the
        /// selection on the same drive where it can. When the list becomes empty, a placeholder
        /// with an empty drive and the IMP_DI-01_RES_7 label is added and the start button is
        /// disabled.
        /// </summary>
        private void DriveListUpdate(string name, bool add)
        {
            if (this.Dispatcher.CheckAccess())
            {           
                if (add)
                {
                    foreach (SourceDrive sourceDrive in sourceDrives)
                    {
                        // The loop breaks right after Remove because changing a collection during
                        // foreach makes the next MoveNext throw.
                        if (sourceDrive.Drive == null || sourceDrive.Drive.Length <= 0)
                        {
                            sourceDrives.Remove(sourceDrive);
                            break;
                        }
                    }
                    DriveContentsInfo driveInfo = new DriveContentsInfo();
                    // The drive is added only if the importer returns its info; otherwise the add
                    // is dropped after the placeholder was removed.
                    if (dcfImporter.GetDriveInfo(name, ref driveInfo))
                    {
                        SourceDrive drive = new SourceDrive();
                        drive.Drive = driveInfo.drive;
                        drive.DriveVolumn = driveInfo.dirveVolumn;
                        drive.FileCounts = driveInfo.fileCounts;
                        drive.FileTotalSize = driveInfo.fileTotalSize;
                        drive.FilteredFileCounts = driveInfo.filteredFileCounts;
                        drive.FilteredFileTotalSize = driveInfo.filteredTotalSize;
                        drive.Camera_Type = driveInfo.cameraType;

                        sourceDrives.Add(drive);
                        cboSourceDrive.SelectedIndex = sourceDrives.Count - 1;
                        if (drive.FileTotalSize > 0 )
                        {
                            btnStartCopyContents.IsEnabled = true;
                        }
                        else
                        {
                            btnStartCopyContents.IsEnabled = false;
                        }
                        cboSourceDrive.ToolTip = stringLoader.GetString(SOURCE_DRIVE_TOOLTIP);
                    }
                }
                else
                {                    
                    int selectedIndex = cboSourceDrive.SelectedIndex;
                    for (int j = 0; j < sourceDrives.Count; j++)
                    {
                        if (sourceDrives[j].Drive != null && sourceDrives[j].Drive.ToUpper().Equals(name.ToUpper()))
                        {
                            sourceDrives.RemoveAt(j);
                            // Example: drives E, F, G with G selected (index 2). Removing E (j=0,
                            // before the selection) selects index 1, which is still G. Removing
                            // the selected drive selects the new last entry.
                            if (j == selectedIndex)
                            {                               
                                cboSourceDrive.SelectedIndex = sourceDrives.Count - 1;
                            }
                            else if (j > selectedIndex)
                            {
                                cboSourceDrive.SelectedIndex = selectedIndex;
                            }
                            else
                            {
                                cboSourceDrive.SelectedIndex = selectedIndex-1;
                            }
                        }
                    }

                    if (sourceDrives.Count <= 0)
                    {
                        SourceDrive drive = new SourceDrive();
                        drive.Drive = string.Empty;
                        drive.DriveVolumn = stringLoader.GetString("IMP_DI-01_RES_7");
                        drive.FileCounts = 0;
                        drive.FileTotalSize = 0;
                        drive.Camera_Type = CameraType.CAMERA_UNKNOWN;
                        sourceDrives.Add(drive);
                        cboSourceDrive.SelectedIndex = sourceDrives.Count - 1;
                        btnStartCopyContents.IsEnabled = false;
                        cboSourceDrive.ToolTip = stringLoader.GetString(SOURCE_DRIVE_TOOLTIP_CANNOT);
                    }
                }
            }
            else //the call is not from main thread, it should be dispathed into main thread
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DelDriveListUpdate(DriveListUpdate), name, add);
            }                   
        }

        public void OnNotifyStatus(ImporterWrapper.UPDATEINFOTYPE type, ERRORTYPE error)
        {
            switch (type)
            {
                case UPDATEINFOTYPE.ATTATCHOBSERVER:
                    {
                        // Once the observer is attached and initialized, the drive list is filled
                        // on the UI thread.
                        if (error == ERRORTYPE.INITIALIZED)
                        {
                            DispathGetDrivesList();
                        }
                        else if (error == ERRORTYPE.FAILED)
                        {
                        }
                    }
                    break;
            }			
        }

        private delegate void UpdateSourceDrive();
        //dispathed in main thread
        private void DispathGetDrivesList()
        {
            // Send is the highest dispatcher priority, so GetDrives runs before other queued UI
            // work.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateSourceDrive(GetDrives));
        }

        /// <summary>
        /// Appends every drive the importer reports. With IsAutoplay set, the first drive matching
        /// DefaultDrive's letter is selected. Otherwise each new drive is selected until one
        /// matches strSourceDrive's letter. With no drives, a placeholder with a null drive is
        /// added instead.
        /// </summary>
        private void GetDrives()
        {
            ArrayList driveLists = new ArrayList();
            //get driveInfo
            dcfImporter.GetSourceDriveList(driveLists);

            if (driveLists.Count > 0)
            {
                IEnumerator ite = driveLists.GetEnumerator();
                int index = 0;
                bool autoSelectDrive=true;
                while (ite.MoveNext())
                {
                    DriveContentsInfo driveInfo = (DriveContentsInfo)ite.Current;
                    SourceDrive drive = new SourceDrive();
                    drive.Drive = driveInfo.drive;
                    drive.DriveVolumn = driveInfo.dirveVolumn;
                    drive.FileCounts = driveInfo.fileCounts;
                    drive.FileTotalSize = driveInfo.fileTotalSize;
                    drive.FilteredFileCounts = driveInfo.filteredFileCounts;
                    drive.FilteredFileTotalSize = driveInfo.filteredTotalSize;
                    drive.Camera_Type = driveInfo.cameraType;
                    sourceDrives.Add(drive);

                    // add for autoplay
                    if (IsAutoplay) 
                    {
                        // Only the first characters, the drive letters, are compared, ignoring
                        // case.
                        if (DefaultDrive!=null && DefaultDrive.Trim().Substring(0, 1).ToUpper().Equals(driveInfo.drive.Trim().Substring(0, 1).ToUpper()))
                        {
                            DefaultDrive = null;
                            cboSourceDrive.SelectedIndex = index;
                        }
                    }                   
                    else if(autoSelectDrive)
                    {
                        // Example: saved "F:\" and drives E, F, G. E is selected as it is added, F
                        // matches and stops the search, and G leaves F selected; with no match the
                        // last drive stays selected.
                        if (strSourceDrive != null && strSourceDrive.Trim().Substring(0, 1).ToUpper().Equals(driveInfo.drive.Trim().Substring(0, 1).ToUpper()))
                        {
                            cboSourceDrive.SelectedIndex = index;
                            autoSelectDrive = false;
                        }
                        else
                        {
                            cboSourceDrive.SelectedIndex = sourceDrives.Count-1;
                        }
                    }
                    index++;
                    SourceDrive sd = cboSourceDrive.SelectedItem as SourceDrive;
                    // After each addition the start button follows whichever drive is currently
                    // selected.
                    if (sd != null && sd.FileTotalSize > 0)
                    {
                        btnStartCopyContents.IsEnabled = true;
                    }
                    else
                    {
                        btnStartCopyContents.IsEnabled = false;
                    }
                }
                cboSourceDrive.ToolTip = stringLoader.GetString(SOURCE_DRIVE_TOOLTIP);
            }
            else//add item
            {
                SourceDrive drive = new SourceDrive();
                drive.Drive = null;
                drive.DriveVolumn = stringLoader.GetString("IMP_DI-01_RES_7");
                drive.FileCounts = 0;
                drive.FileTotalSize = 0;
                sourceDrives.Add(drive);
                cboSourceDrive.ToolTip = stringLoader.GetString(SOURCE_DRIVE_TOOLTIP_CANNOT);
            }
            this.UpdateLayout();
           
        }        

        /// <summary>
        /// Progress, stop and copy notifications are received and ignored by this window.
        /// </summary>
        public void OnNotifyStatus(UPDATEINFOTYPE type, ImporterWrapper.ProgressInTime percentage, ERRORTYPE error)
        {            
        }

        public void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInfo progressInfo)
        {
        }

		public void OnNotifyStatus(ImporterWrapper.stopProgram status)
		{
		}

        public void OnNotifyStatus(UPDATEINFOTYPE type, CopyFileInfo copyFileInfo, ERRORTYPE error)
        {
        }
        #endregion

        #region Focus

        private void cboSourceDriveGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the source drive combo.
            cboSourceDrive.Focus();
        }

        private void cboDestinationFolderGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            cboDestinationFolder.Focus();
        }

        private void txtNewFolderNameGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            txtNewFolderName.Focus();
        }
        #endregion

		#region Media Name

		//获取媒体数据名称的方法
		private string GetMovieName(string str)
		{
			// Shortens a name to fit MOVIENAMEWIDTH (290) in measured width, adding "..." when it
			// cuts. It measures the first half plus one characters. If that is too wide, it
			// shrinks from half the length until a prefix measures under 290. Otherwise it grows
			// from half plus two until a prefix exceeds 290 and keeps one character less. Names
			// under 3 characters, or ones that fit, come back whole.
			if (str.Length < 3)
			{
				return str;
			}
			int strLong = 0;
			strLong = GetCharWidth(str.Substring(0, str.Length / 2 + 1));
			if (strLong > MOVIENAMEWIDTH)
			{
				for (int i = str.Length / 2; i > 0; i--)
				{
					int sl = GetCharWidth(str.Substring(0, i));
					if (sl < MOVIENAMEWIDTH)
					{
						return str.Substring(0, i) + "...";
					}

				}

			}
			else
			{
				if (strLong < MOVIENAMEWIDTH)
				{
					for (int i = str.Length / 2 + 2; i <= str.Length; i++)
					{
						int sl = GetCharWidth(str.Substring(0, i));
						if (sl > MOVIENAMEWIDTH)
						{
							return str.Substring(0, i - 1) + "...";
						}

					}
					return str;
				}
				else
				{
					return str;
				}
			}
			return str;
		}

		private int GetCharWidth(string text)
		{
			// Measures with GDI+ using the destination combo's font family. The size is cast to
			// int, so 12.5 is measured as 12.
			using (System.Windows.Forms.Control con = new System.Windows.Forms.Control())
			using (System.Drawing.Graphics gr = con.CreateGraphics())
			using (System.Drawing.Font fon = new System.Drawing.Font(this.cboDestinationFolder.FontFamily.Source, (int)this.cboDestinationFolder.FontSize))
			{
				return (int)gr.MeasureString(text, fon).Width;
			}
		}
		#endregion

        public WindowState GetWindowState()
        {
            // Reports the last state other than minimized, so callers never get Minimized from
            // here.
            return m_windowState;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // Minimizing re-enables the parent window and minimizes it too. Any other state
            // disables the parent again, records the state and activates this window.
            // base.OnStateChanged runs after these steps.
            if (this.WindowState == WindowState.Minimized)
            {
                WindowManager.EnableWindow(parentWindowHandle, true);
                WindowManager.ShowWindow(parentWindowHandle, WindowManager.Minimize);
            }
            else
            {
                WindowManager.EnableWindow(parentWindowHandle, false);
                this.m_windowState = this.WindowState;
                this.Activate();
            }
            base.OnStateChanged(e);
        }
    }
}
