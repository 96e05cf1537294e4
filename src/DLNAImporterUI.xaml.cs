/*
 * Runs a WPF window for browsing media servers through CDLNAImporterWrapper, choosing video or
 * photo items, and copying them into a chosen destination folder. Startup runs in two tracks.
 * Loaded reads saved settings and starts a background path probe, which later fills the
 * destination combo box on the UI thread. ContentRendered creates the importer through
 * ContinueLoaded, attaches this window as its callback target and asks for the server list. The
 * importer answers through the OnContentChange overloads, which hand their data to the UI thread
 * with Dispatcher.BeginInvoke; there the server tree, folder nodes, item list and thumbnails are
 * built, and the selected count and size decide whether Start is enabled. Starting an import hides
 * this window and runs DiskImportingProgressUI modally with callbacks detached; on success
 * settings are saved and the window closes, otherwise callbacks are reattached and the window is
 * shown again.
 */
namespace Importer
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.Text;
    using System.Data;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Resources;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Shapes;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.ComponentModel.Design;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using Microsoft.VisualBasic;
    using OnimushaUICommon;
    using BDJDataCollection;
    using FolderSelector;
    using ImporterWrapper;

    /// <summary>
    /// Interaction logic for DLNAImporterUI.xaml
    /// </summary>
    public partial class DLNAImporterUI : Window, IDLNACallbackRef
    {
        #region constant strings
        /// <summary>
        /// LSID help
        /// </summary>
        private const string HELP_ID = "0150";
        /// <summary>
        /// HELP键定义
        /// </summary>
        private const string HELP_NAME = "VCImporter";
        /// <summary>
        /// Keys passed to stringLoader.GetString for localized text. VIDEO_TEXT also names the
        /// video branch under each server node, and VideoTreeView_SelectedItemChanged tells that
        /// branch from the picture branch by comparing a folder's display name with this text.
        /// </summary>
        private const string VIDEO_TEXT = "IMP_NI-01_RES_7_1";
        private const string PICTURE_TEXT = "IMP_NI-01_RES_7_2";
        private const string DISK_FREE_SPACE = "IMP_AC-01_RES_22";
        /// <summary>
        /// Format string filled by UpdateSelectItemsInfo with the selected count, the total count
        /// and the formatted selected size, in that order.
        /// </summary>
        private const string SELECTED_FILE_SUM = "IMP_NI-01_RES_10";
        private const string SELECTED_FILE_SIZE = "IMP_DI-01_RES_16";
        private const string BUTTON_PLAY_TOOLTIP = "IMP_DI-01_TOOLTIP_29_1";
        private const string BUTTON_PAUSE_TOOLTIP = "IMP_DI-01_TOOLTIP_29_2";
        private const string BUTTON_SOUND_TOOLTIP = "IMP_DI-01_TOOLTIP_33_1";
        private const string BUTTON_MUTING_TOOLTIP = "IMP_DI-01_TOOLTIP_33_2";
        /// <summary>
        /// Text of the last destination entry, the one that opens the folder selector.
        /// DLNAWaitingMode also uses it as the title of its placeholder item.
        /// </summary>
        private const string OTHER_SELECT_TEXT = "IMP_DCF-01_RES_23";
        /// <summary>
        /// Compared with a server's type string (svrType in notices, mediaServerStatus in the full
        /// list) to pick the icon and the position in the tree. SERVER_VAIS nodes go first,
        /// SERVER_VMIS nodes in the middle and SERVER_OTHER nodes in a block at the end.
        /// </summary>
        private const string SERVER_VAIS = "VAiS";
        private const string SERVER_VMIS = "VMiS";
        private const string SERVER_OTHER = "Other";
        /// <summary>
        /// Only SERVER_ACTIVE is tested. Any other status text, SERVER_UNACTIVE included, builds an
        /// inactive server node.
        /// </summary>
        private const string SERVER_ACTIVE = "Active";
        private const string SERVER_UNACTIVE = "UnActive";
        #endregion
        //For UseCreatedFolder's path's check
        private const uint MAXPATH = 248;

        /// <summary>
        /// Characters stripped from the end of a typed folder name. TrimEnd treats the string as a
        /// set of characters, so any run of trailing dots and spaces is removed at once.
        /// </summary>
        private const string strBlankPoint = ". ";

        /// <summary>
        /// Window size applied in the constructor after InitializeComponent, so it replaces
        /// whatever size the markup sets.
        /// </summary>
        private const int WIDTH = 800;
        private const int HEIGHT = 568;
        private const int MIN_VOLUME_VALUE = 0;
        private const int MAX_VOLUME_VALUE = 100;
        private const int SLIDER_SMALL_CHANGE = 1;
        #region [IR38863]IMP_DI-01_RES_6/IMP_DI-01_RES_11表示の横幅について
        /// <summary>
        /// Width limit for GetMovieName, in the units that Graphics.MeasureString returns through
        /// GetCharWidth.
        /// </summary>
        private const int MOVIENAMEWIDTH = 270;
        #endregion

        #region définition
        /// <summary>
        /// format Unknown
        /// </summary>
        private const int vzFormat_Unknown = 0;
        /// <summary>
        /// format JPEG
        /// </summary>
        private const int vzFormat_Photo_JPG = 512;
        /// <summary>
        /// format GIF
        /// </summary>
        private const int vzFormat_Photo_GIF = 513;
        /// <summary>
        /// format BMP
        /// </summary>
        private const int vzFormat_Photo_BMP = 514;
        /// <summary>
        /// format PNG
        /// </summary>
        private const int vzFormat_Photo_PNG = 515;
        /// <summary>
        /// format TIFF
        /// </summary>
        private const int vzFormat_Photo_TIFF = 516;
        /// <summary>
        /// format Venus-YUV（SD Photo&Video）
        /// </summary>
        private const int vzFormat_Photo_VENUSYUV = 517;
        /// <summary>
        /// format DIB
        /// </summary>
        private const int vzFormat_Photo_DIB = 518;
        /// <summary>
        /// format MPEG 1
        /// </summary>
        private const int vzFormat_Video_MPEG1 = 768;
        /// <summary>
        /// format MPEG 2 PS
        /// </summary>
        private const int vzFormat_Video_MPEG2PS = 769;
        /// <summary>
        /// format MPEG 2 TS
        /// </summary>
        private const int vzFormat_Video_MPEG2TS = 770;
        /// <summary>
        /// format MPEG 4
        /// </summary>
        private const int vzFormat_Video_MPEG4 = 771;
        /// <summary>
        /// format AVI
        /// </summary>
        private const int vzFormat_Video_AVI = 772;
        /// <summary>
        /// format WMV
        /// </summary>
        private const int vzFormat_Video_WMV = 773;
        /// <summary>
        /// format DVR-MS
        /// </summary>
        private const int vzFormat_Video_DVRMS = 774;
        /// <summary>
        /// format MPEG combo
        /// </summary>
        private const int vzFormat_Video_MPEG1OR2 = 775;
        /// <summary>
        /// format Sony MVM
        /// </summary>
        private const int vzFormat_Video_Sony_MVM = 776;
        /// <summary>
        /// format Sony MP4
        /// </summary>
        private const int vzFormat_Video_Sony_MP4 = 777;
        /// <summary>
        /// format Sony Tagged TS
        /// </summary>
        private const int vzFormat_Video_Sony_TaggedTS = 778;
        /// <summary>
        /// format MPEG2 PS VZEV
        /// </summary>
        private const int vzFormat_Video_MPEG2PS_VZEV = 779;
        /// <summary>
        /// format M2e/TS M2e(DTCP-IP)
        /// </summary>
        private const int vzFormat_Video_M2e = 780;
        /// <summary>
        /// format SC2K
        /// </summary>
        private const int vzFormat_Video_SC2K = 781;
        /// <summary>
        /// format MPEG2TS 192
        /// </summary>
        private const int vzFormat_Video_MPEG2TS_192 = 782;
        #endregion

        #region field
        /// <summary>
        /// show text rec
        /// </summary>
        private StringLoader stringLoader;

        /// <summary>
        /// Root collection bound to VideoTreeView in LoadTreeViewInfo. Server nodes are kept
        /// ordered as SERVER_VAIS nodes, then SERVER_VMIS nodes, then a trailing block of
        /// SERVER_OTHER nodes whose length iServerOtherSum tracks.
        /// </summary>
        private VideoCollections VdCollection;
        /// <summary>
        /// Items shown in lstImageView. Each file item's position here equals the index that the
        /// thumbnail callbacks later report. Sorting works on the collection view rather than on
        /// this collection, so those indices stay valid while a sort is applied.
        /// </summary>
        private ObservableCollection<BDJDataCollection.ImageItem> imageItems = new ObservableCollection<BDJDataCollection.ImageItem>();
        /// <summary>
        /// Kept from the last folder dialog so that its IsWatched choice can be copied to the
        /// chosen destination entry.
        /// </summary>
        private FolderSelectorProxy folderSelector;
        /// <summary>
        /// Destination entries bound to cboDestinationFolder. The folder-selector entry is added
        /// last, and custom paths are inserted or replaced just before it so that it stays the last
        /// entry.
        /// </summary>
        private LoadDestinationFolders loadDestinationFolders;

        /// <summary>
        /// DLNAImporterDLL proxy class
        /// </summary>
        private CDLNAImporterWrapper dLNAImporter;

        /// <summary>
        /// Show import progress progrress
        /// </summary>
        private DiskImportingProgressUI myDiskImportingProgressUI;

        /// <summary>
        /// Kind of node that the last folder request came from. callLoadTreeViewFolder reads it to
        /// give new child folders a Photo or Video type.
        /// </summary>
        private SelectedTreeViewItemsType selectedTreeViewItemsType;

        /// <summary>
        /// The value 1 makes the new-subfolder box start checked; any other number leaves it
        /// unchecked. It is loaded from settings or XML, and SaveLastSetInfo writes it back after a
        /// successful import.
        /// </summary>
        private int m_IsCreateFolder = 1;

        private int m_IsLeaveContentsWhenCancel = 1;

        /// <summary>
        /// Last destination index that is not the folder-selector entry. It restores the selection
        /// when the selector is cancelled or when the saved path is missing, and it starts at 0,
        /// the first entry.
        /// </summary>
        private int m_ComboBoxCurrentIndex;

        /// <summary>
        /// Number of items that UpdateSelectItemsInfo counts. It is forced to 0 while the waiting
        /// placeholder is the only item, so the placeholder never appears in the totals.
        /// </summary>
        private int m_TotalItemsSum;

        private int m_SelectItemsSum;

        /// <summary>
        /// Counter for the generated titles of nameless items. It is reset to 0 on every tree
        /// selection, so numbering restarts at Title0001 for each folder that is opened.
        /// </summary>
        private int m_NullTitleIndex;

        /// <summary>
        /// Number of SERVER_OTHER nodes at the end of VdCollection. SERVER_VMIS nodes are inserted
        /// at Count minus this value, so it has to change whenever such a node is added or removed
        /// or the collection is cleared.
        /// </summary>
        private int iServerOtherSum;

        /// <summary>
        /// Sum of the Size values of the selected items. btnStartImporter_Click compares it, in
        /// bytes, with the free space of the destination disk.
        /// </summary>
        private double m_SelectItemsSize;

        /// <summary>
        /// 保留磁盘大小（M）
        /// </summary>
        private double m_ReservedDiskSize = 512;

        /// <summary>
        /// Destination path from settings or XML at startup. DestinationFolderLoader matches it
        /// against the list, and SaveLastSetInfo overwrites it with the path that was used.
        /// </summary>
        private string strDestinationFolder;

        /// <summary>
        /// True while the list holds only the waiting placeholder. While it is set, the view
        /// buttons ignore clicks and UpdateSelectItemsInfo counts nothing.
        /// </summary>
        private bool isWaitingView;

        /// <summary>
        /// Result of the importer's Initialize. ContentRendered attaches callbacks and requests
        /// servers only when it is true, and OnClosing calls UnInitialize only when it is true.
        /// </summary>
        private bool isInitSuccessed;

        /// <summary>
        /// 从挂起状态回来的时候，如果发现服务器或文件夹被移动，是否要提示
        /// </summary>
        private bool m_isResumefromSuspend = true;

        /// <summary>
        /// if this is ture, that is show finish info, else not.
        /// </summary>
        private bool isLoadThumbnailFinished;

        /// <summary>
        /// Server ID of the node selected last, or of the ancestor server of a selected folder. It
        /// is used to ask whether that server is active, to tag new folder nodes, to fill the
        /// import request, and to warn when that server is removed.
        /// </summary>
        private string strServerID;

        /// <summary>
        /// Folder icon loaded once and shared by every folder node created in the callbacks.
        /// </summary>
        private BitmapImage standardFolderIcon;

        /// <summary>
        /// Current view mode. New items take it when they are created, and UpdateSelectItemsInfo
        /// keeps the three view buttons in step with it. It holds the enum's default until a view
        /// button sets it.
        /// </summary>
        private BDJDataCollection.SpecialFeatures imgMode;

        /// <summary>
        /// Guards btnStartImporter_Click against a second entry while the progress dialog or a
        /// message box is open. Every early return and the catch reset it.
        /// </summary>
        private bool startButtonPushed = false;

        /// <summary>
        /// Stateバーのハンドル
        /// </summary>
        private IntPtr parentWindowHandle = System.IntPtr.Zero;

        private static Style listViewStyle = null;

        private static GridView gv = null;

        /// <summary>
        /// Header that currently shows a sort arrow. Its template is cleared when any header is
        /// clicked next.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;

        /// <summary>
        /// Direction applied last. Clicking the same header again flips it.
        /// </summary>
        private ListSortDirection _lastDirection;

        /// <summary>
        /// Window State
        /// </summary>
        private WindowState m_windowState;

        /// <summary>
        /// HELP用コマンド
        /// </summary>
        public static RoutedCommand btnHelpGetFocusCommand = new RoutedCommand("btnHelp", typeof(DLNAImporterUI));

        /// <summary>
        /// Shared by all instances through IsLostedServer. While it is true, server-loss and
        /// container-change warnings are suppressed. After a failed import it makes the window
        /// rebuild its server tree.
        /// </summary>
        private static bool isLostedServer = false;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public DLNAImporterUI()
        {
            InitializeComponent();
            this.Width = WIDTH;
            this.Height = HEIGHT;

            // Loaded once here and reused for every folder node built by the server and folder
            // callbacks.
            standardFolderIcon = ExtractIcons.GetStandardFolderIcon(true);
        }
        #endregion

        #region DLNAImporterUI_Loaded
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void DLNAImporterUI_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataBinding must run first, because it fetches stringLoader, which later steps
                // and every callback use for localized text.
                this.DataBinding();

                // Settings are read before CheckPath starts, because the probe thread and
                // DestinationFolderLoader both read strDestinationFolder.
                this.InitPrivateVariable();

                // Start stays disabled until an item is selected and thumbnails have finished
                // loading. The destination controls stay disabled until DestinationFolderLoader
                // runs on the UI thread after the path probe returns.
                this.btnStartImporter.IsEnabled = false;
                this.cboDestinationFolder.IsEnabled = false;
                this.chkIsGreateNewFolder.IsEnabled = false;

                // Returns at once. The probe runs on a background thread, so a slow or missing
                // destination does not keep the window from appearing.
                this.CheckPath();
                // A folder name from the XML settings overrides the default text box content.
                // The combo box change that CheckPath later triggers keeps this name.
                if ((ImportXmlParser.Parser != null) && (!string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName)))
                {
                    this.txtNewFolderName.Text = ImportXmlParser.Parser.FolderName;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region ContinueLoaded
        /// <summary>
        /// initialize import jobs
        /// </summary>
        /// <returns>true:Success false:fail</returns>
        private bool ContinueLoaded()
        {
            // ContentRendered and the destination loader both call this; whichever runs first
            // creates the importer, once.
            if (this.dLNAImporter != null)
            {
                return true;
            }
            // The wrapper object is kept even when Initialize fails; isInitSuccessed records the
            // failure so that ContentRendered and OnClosing can skip attaching, requesting servers
            // and uninitializing.
            this.dLNAImporter = new CDLNAImporterWrapper();

            this.isInitSuccessed = this.dLNAImporter.Initialize();

            // The importer starts in the noImport state. Tree and folder requests switch it to
            // Displaying, and the reply handlers set noImport again.
            this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.noImport);

            // Returns true in every case, including a failed Initialize, so callers read
            // isInitSuccessed to learn the outcome.
            return true;
        }
        #endregion

        #region CheckPath
        /// <summary>
        /// Runs off the UI thread. The result of PathExists is discarded here;
        /// DestinationFolderLoader checks the path again on the UI thread. The loader is queued
        /// only after this call has returned.
        /// </summary>
        private void CheckPathThread()
        {
            try
            {
                DiskInfoManager.PathExists(this.strDestinationFolder);

                // DestinationFolderLoader touches controls, so it is queued to the UI thread; Send
                // is the highest dispatcher priority. Any exception before this point means the
                // loader never runs and the destination controls stay disabled.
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
                Thread thread = new Thread(new ThreadStart(this.CheckPathThread));
                // A background thread does not keep the process alive, so closing the window is
                // not delayed by a blocked probe.
                thread.IsBackground = true;
                thread.Priority = ThreadPriority.Normal;
                thread.Start();
            }
            catch
            {
            }
        }
        #endregion

        #region DLNAImporterUI_ContentRendered
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void DLNAImporterUI_ContentRendered(object sender, System.EventArgs e)
        {
            try
            {
                // Sets the new-subfolder check box from m_IsCreateFolder, which
                // InitPrivateVariable filled during Loaded.
                this.LoadInitInfo();
                // The destination loader waits for the path probe, which can outlast the first
                // render (a slow network destination), so the importer may not exist yet.
                this.ContinueLoaded();
                if (this.isInitSuccessed)
                {
                    // From here on, the importer's notifications reach this window's
                    // OnContentChange overloads.
                    this.dLNAImporter.AttachNotify(this);
                    // Shows the waiting placeholder and asks for the server list. The servers
                    // arrive later through callLoadTreeServer.
                    this.LoadTreeViewInfo();
                }
                // Runs whether or not initialization succeeded, so the count text and the button
                // states are set in either case.
                this.UpdateSelectItemsInfo();
            }
            catch
            {
            }
        }
        #endregion

        #region DataBinding()
        /// <summary>
        /// Data binding.
        /// </summary>
        /// <returns>true:success false:fail</returns>
        private bool DataBinding()
        {
            try
            {
                // The binding takes the collection object as it is now. Assigning a different
                // collection to ImageItems later would not rebind the list, so the code clears and
                // refills the same collection instead.
                Binding itemsBinding = new Binding();
                itemsBinding.Mode = BindingMode.OneWay;
                itemsBinding.Source = this.ImageItems;
                BindingOperations.SetBinding(this.lstImageView, ListView.ItemsSourceProperty, itemsBinding);

                //Set resource
                this.stringLoader = (StringLoader)(Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider).Data;

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region InitPrivateVariable()
        /// <summary>
        /// Init Private Variables.
        /// </summary>
        private void InitPrivateVariable()
        {
            try
            {
                string reservedDiskSize = null;
                string createFolder = null;
                string destinationFolder = null;
                string leaveContentsWhenCancel = null;

                // All four values are read before any is parsed. A null result leaves the matching
                // field at its default.
                reservedDiskSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DLNARegisterItem.ReservedDiskSize.ToString());
                createFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.DLNA, DLNARegisterItem.CreateFolder.ToString());
                destinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.DLNA, DLNARegisterItem.DestinationFolder.ToString());
                leaveContentsWhenCancel = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.DLNA, DLNARegisterItem.LeaveContentsWhenCancel.ToString());

                // XML values override only the destination and create-folder settings, and only
                // when they are non-empty. The reserved size and the cancel setting always come
                // from settings.
                if ((ImportXmlParser.Parser != null))
                {
                    ImportXmlParser ixp = ImportXmlParser.Parser;
                    if (!string.IsNullOrEmpty(ixp.DestinationPath))
                    {
                        destinationFolder = ixp.DestinationPath;
                    }
                    if (!string.IsNullOrEmpty(ixp.CreateNewFolder))
                    {
                        createFolder = ixp.CreateNewFolder;
                    }
                }

                if (createFolder != null)
                {
                    // int.Parse throws on text that is not a number. The catch then skips every
                    // assignment below the failing one, so those fields keep their defaults.
                    this.m_IsCreateFolder = int.Parse(createFolder);
                }
                if (destinationFolder != null)
                {
                    this.strDestinationFolder = destinationFolder;
                }
                if (leaveContentsWhenCancel != null)
                {
                    this.m_IsLeaveContentsWhenCancel = int.Parse(leaveContentsWhenCancel);
                }
                if (reservedDiskSize != null)
                {
                    // Reserved size in megabytes, with a default of 512. btnStartImporter_Click
                    // multiplies it by 1024 * 1024 to compare it with free bytes.
                    this.m_ReservedDiskSize = double.Parse(reservedDiskSize);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region LoadInitInfo()
        /// <returns>true:Success false:fail</returns>
        private bool LoadInitInfo()
        {
            try
            {
                // Only the value 1 checks the box; 0 or any other number leaves it unchecked.
                if (this.m_IsCreateFolder == 1)
                {
                    this.chkIsGreateNewFolder.IsChecked = true;
                }
                else
                {
                    this.chkIsGreateNewFolder.IsChecked = false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region DestinationFolderLoader()
        private bool DestinationFolderLoader()
        {
            try
            {
                // Enabled only now, after the probe thread has returned.
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;

                this.loadDestinationFolders = new LoadDestinationFolders();
                Binding destinationBind = new Binding();
                destinationBind.Source = this.loadDestinationFolders;
                // The binding is set before entries are added, so the combo box's Items reflect
                // the collection when Count is read below.
                BindingOperations.SetBinding(this.cboDestinationFolder, ItemsControl.ItemsSourceProperty, destinationBind);

                FetchSpecialFolder fetchSpecialFolder = new FetchSpecialFolder();
                // Picture and video folders are added only when FetchSpecialFolderInfo succeeds.
                // Otherwise the list starts with the watched folders or with the selector entry.
                if (fetchSpecialFolder.FetchSpecialFolderInfo())
                {
                	this.loadDestinationFolders.Add(new LoadDestinationFolder(fetchSpecialFolder.PICTUREFOLDERNAME, fetchSpecialFolder.PICTUREFOLDERPATH, fetchSpecialFolder.PICTUREICON));
                    this.loadDestinationFolders.Add(new LoadDestinationFolder(fetchSpecialFolder.VIDEOFOLDERNAME, fetchSpecialFolder.VIDEOFOLDERPATH, fetchSpecialFolder.VIDEOICON));
                }

                // Each watched folder uses its path as its display name and is flagged IsWatched.
                // That flag keeps cboDestinationFolder_SelectionChanged from overwriting the entry
                // when a new custom path is chosen.
                ArrayList watchedFolder = FolderWatcherMananger.GetWatchedFolder();
                foreach (object o in watchedFolder)
                {
                    string path = o as string;
                    LoadDestinationFolder ldf = new LoadDestinationFolder(path, path, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(path, false).ToBitmap()));
                    ldf.IsWatched = true;
                    this.loadDestinationFolders.Add(ldf);
                }

                // The final entry has an empty path. Choosing it opens the folder selector instead
                // of naming a destination.
                this.loadDestinationFolders.Add(new LoadDestinationFolder(this.stringLoader.GetString(OTHER_SELECT_TEXT), "", null));

                // Count includes the selector entry, so count - 1 is that entry's index and also
                // the slot that a new custom path goes into.
                int count = this.cboDestinationFolder.Items.Count;

                if (this.strDestinationFolder != null)
                {
                    IEnumerator enumerator = this.loadDestinationFolders.GetEnumerator();
                    int index = -1;
                    int i = -1;
                    while (enumerator.MoveNext())
                    {
                        i++;
                        LoadDestinationFolder ldf = (LoadDestinationFolder)enumerator.Current;
                        // Matching ignores letter case and surrounding spaces, so a saved path
                        // that differs only in case selects the existing entry instead of adding a
                        // new one.
                        if (this.strDestinationFolder.Trim().ToUpper().Equals(ldf.Path.Trim().ToUpper()))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index == -1)
                    {
                        // Example: picture, video, one watched folder and the selector give count
                        // 4. The saved path is inserted at index 3 and the selector moves to index
                        // 4. The entry is added even when the path does not exist, but it is
                        // selected only when the path does exist.
                        this.loadDestinationFolders.Insert(count - 1, new LoadDestinationFolder(this.strDestinationFolder, this.strDestinationFolder, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(this.strDestinationFolder, false).ToBitmap())));
                        if (DiskInfoManager.PathExists(this.strDestinationFolder))
                        {
                            this.cboDestinationFolder.SelectedIndex = count - 1;
                            this.m_ComboBoxCurrentIndex = count - 1;
                        }
                        else
                        {
                            // A missing saved path is not selected. The selection falls back to
                            // m_ComboBoxCurrentIndex, which is 0 unless a selection has already
                            // been recorded.
                            this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                        }
                    }
                    else
                    {
                        this.cboDestinationFolder.SelectedIndex = index;
                        this.m_ComboBoxCurrentIndex = index;
                    }
                }
                else
                {
                    this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // This runs in finally, so the importer is created and initialized even if
                // building the destination list threw, unless ContentRendered already did so.
                this.ContinueLoaded();
            }
        }
        #endregion

        #region cboDestinationFolder_SelectionChanged
        private void cboDestinationFolder_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                int itemCount = this.cboDestinationFolder.Items.Count;
                // Only the last entry opens the folder selector. The selection then stays on that
                // entry until one of the branches below moves it.
                if (this.cboDestinationFolder.SelectedIndex == itemCount - 1)
                {
                    folderSelector = new FolderSelectorProxy();
                    folderSelector.Owner = this;
                    folderSelector.ShowDialog();
                    string path = null;
                    string name = null;
                    // A null SelectedPath is treated as no choice and restores the previous
                    // destination.
                    if (folderSelector.SelectedPath != null)
                    {
                        path = folderSelector.SelectedPath.ToString();
                        name = path;

                        IEnumerator enumerator = this.loadDestinationFolders.GetEnumerator();
                        int index = -1;
                        int i = -1;
                        while (enumerator.MoveNext())
                        {
                            i++;
                            LoadDestinationFolder ldf = (LoadDestinationFolder)enumerator.Current;
                            if (path.Trim().ToUpper().Equals(ldf.Path.Trim().ToUpper()))
                            {
                                index = i;
                                break;
                            }
                        }
                        if (index == -1)
                        {
                            // The entry just before the selector is reused in place when it is not
                            // a watched folder and the list holds more than three entries.
                            // Example: with picture, video, an earlier custom path and the
                            // selector (4 entries), the custom path at index 2 is replaced. With
                            // picture, video and the selector (3 entries), a new entry is inserted
                            // at index 2 instead.
                            if (!this.loadDestinationFolders[this.loadDestinationFolders.Count - 2].IsWatched && this.loadDestinationFolders.Count > 3)
                            {
                                LoadDestinationFolder ldf = this.loadDestinationFolders[this.loadDestinationFolders.Count - 2];
                                ldf.Path = path;
                                ldf.Name = name;
                                ldf.Image = ExtractIcons.GetBitmap(ExtractIcons.GetIcon(path, false).ToBitmap());
								ldf.IsWatched = folderSelector.IsWatched;
                            }
                            else
                            {
                                LoadDestinationFolder ldf = new LoadDestinationFolder(name, path, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(path, false).ToBitmap()));
                                ldf.IsWatched = folderSelector.IsWatched;
                                this.loadDestinationFolders.Insert(itemCount - 1, ldf);
                            }
                            // In both branches the new path ends up at Count - 2, the position
                            // just before the selector.
                            this.cboDestinationFolder.SelectedIndex = this.loadDestinationFolders.Count - 2;
                            this.m_ComboBoxCurrentIndex = this.loadDestinationFolders.Count - 2;
                        }
                        else
                        {
                            this.cboDestinationFolder.SelectedIndex = index;
                            // An existing entry takes its watched flag from this dialog, so
                            // choosing a known path again can change its IsWatched state.
                            this.loadDestinationFolders[index].IsWatched = folderSelector.IsWatched;
                            this.m_ComboBoxCurrentIndex = index;
                        }
                    }
                    else
                    {
                        this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                    }
                }
                else
                {
                    // Records every ordinary choice, so that a later cancel in the selector can
                    // return to it.
                    if (this.cboDestinationFolder.SelectedIndex != this.cboDestinationFolder.Items.Count - 1)
                    {
                        this.m_ComboBoxCurrentIndex = this.cboDestinationFolder.SelectedIndex;
                    }
                }
                // Reads the entry left selected by the branches above. Any failure in the disk
                // queries ends the handler in the catch, leaving the previous disk figures shown.
                string selectedPath = (this.cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                string freeSpaceString = DiskInfoGetter.GetDiskAvailableFreeSpaceEx(selectedPath);
                double totalByte = DiskInfoGetter.GetDiskTotalByte(selectedPath);
                double freeByte = DiskInfoGetter.GetDiskAvailableFreeByte(selectedPath);

                // The bar shows used space: its maximum is the disk's total bytes and its value is
                // total minus free. Example: 500 GB total and 120 GB free fill the bar to 380 of
                // 500.
                this.pbarDiskSpace.Maximum = totalByte;
                this.pbarDiskSpace.Minimum = 0;
                this.pbarDiskSpace.Value = totalByte - freeByte;
                this.txtDiskSpace.Text = string.Format(this.stringLoader.GetString(DISK_FREE_SPACE), freeSpaceString);

                // The suggested subfolder name is rebuilt on every destination change, which
                // replaces whatever the user had typed. A folder name from the XML settings is
                // the suggestion in place of the built one.
                this.txtNewFolderName.Text = ((ImportXmlParser.Parser != null) && (!string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName)))
                    ? ImportXmlParser.Parser.FolderName : FolderCreator.BuildFolderName(selectedPath);
            }
            catch
            {
            }
        }
        #endregion

        #region TreeView functions
        /// <summary>
        /// Re-arms the server warnings. After the tree loses focus, the next selection of an
        /// unreachable server, or the removal of the selected server, shows its message again.
        /// </summary>
        private void VideoTreeView_LostFocus(object sender, RoutedEventArgs e)
        {
            this.m_isResumefromSuspend = true;
        }

        private void VideoTreeView_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <param name="sender">Parent</param>
        /// <param name="e">RoutedEventArgs</param>
        private void VideoTreeView_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            bool activeServerFlag = false;

            try
            {
                ObservableCollection<ImageItem> items = this.ImageItems;
                //[IR39264]Importer(DLNA)でサーバからツリーを展開し、コンテンツが存在しない状態で
                //別のサーバのツリー展開を行っても警告メッセージが出ない
                if (!string.IsNullOrEmpty(this.strServerID) && this.strServerID != "")
                {
                    activeServerFlag = this.dLNAImporter.GetActiveServer(this.strServerID);
                }

                #region InnerMethod()
                // If any item of the old list is selected, the server is active and no server loss
                // has been flagged, the user is warned once that moving to another container drops
                // the selection; the loop stops after the first warning.
                if (items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].Status)
                            if (!IsLostedServer)
                                if (activeServerFlag)
                                {
                                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CERTIFY_TO_MOVE_ANOTHER_CONTENA,
                                    MessageBoxManager.MES_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                                    items.Clear();
                                    break;
                                }
                    }
                }

                // The list is emptied for every new selection, whether or not a warning was shown.
                items.Clear();
                // Resets the grid header style and the list and detail buttons before the new
                // request.
                this.ThumbnailViewMode();
                this.isWaitingView = false;
                // Start stays off until the new folder's thumbnails have finished and something is
                // selected.
                this.btnStartImporter.IsEnabled = false;
                // Set again only when the importer reports all thumbnails loaded, through
                // cllListFinish.
                this.isLoadThumbnailFinished = false;
                this.lstImageView.SetValue(FrameworkElement.StyleProperty, this.Resources["thumbnailStyle"] as Style);
                this.m_NullTitleIndex = 0;
                #endregion
                #region TreeviewItemSelect

                // The choice is made by runtime type name, so these strings have to match the
                // class names FrameCollectoin, SureFolder and UserCreatedFolder exactly. A null
                // SelectedItem throws here and the catch ends the handler.
                switch (this.VideoTreeView.SelectedItem.GetType().Name)
                {
                    case "FrameCollectoin":

                        #region server node select

                        // Selecting a server node only checks whether it is active. No request is
                        // sent and the list stays empty.
                        this.strServerID = (VideoTreeView.SelectedItem as FrameCollectoin).ServerID;
                        activeServerFlag = this.dLNAImporter.GetActiveServer(this.strServerID);
                        // The warning shows once until the tree loses focus again. Returning here
                        // also skips the reset of IsLostedServer at the end.
                        if (!activeServerFlag && m_isResumefromSuspend)
                        {
                            m_isResumefromSuspend = false;
                            Util.WriteExceptionInfo("MES-56");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CONNECT_SERVER,
                            MessageBoxManager.MES_TITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                            return;
                        }
                        break;
                        #endregion

                    case "SureFolder":

                        #region Sure folder select

                        // The placeholder view stays while the folder request is outstanding.
                        // callLoadTreeViewFolder, or callShowThumbnailViewMode for an empty
                        // answer, leaves it.
                        this.isWaitingView = true;
                        this.DLNAWaitingMode();

                        // Switches the importer flag to Displaying; the reply handlers set it back
                        // to noImport.
                        this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.Displaying);

                        string id = null;

                        (VideoTreeView.SelectedItem as SureFolder).UserCreatedFolder.Clear();

                        id = (VideoTreeView.SelectedItem as SureFolder).ParentServerID;

                        this.strServerID = id;
                        // The branch is chosen by display text. A folder named with the localized
                        // video text requests video folders, and any other name requests photo
                        // folders.
                        if ((VideoTreeView.SelectedItem as SureFolder).FolderName == stringLoader.GetString(VIDEO_TEXT))
                        {
                            this.dLNAImporter.GetFolderByServerID(id, ImporterWrapper.folderType.Video);
                            selectedTreeViewItemsType = SelectedTreeViewItemsType.SureFolder_Video;
                        }
                        else
                        {
                            this.dLNAImporter.GetFolderByServerID(id, ImporterWrapper.folderType.Photo);
                            selectedTreeViewItemsType = SelectedTreeViewItemsType.SureFolder_Photo;
                        }
                        break;
                        #endregion

                    case "UserCreatedFolder":

                        #region UserCreated folder select

                        this.isWaitingView = true;
                        this.DLNAWaitingMode();

                        this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.Displaying);

                        (VideoTreeView.SelectedItem as UserCreatedFolder).SubUserCreatedFolder.Clear();

                        // The child folders cleared just above are rebuilt by
                        // cllLoadFileInfoFromFolder, which adds sub-folder entries found among the
                        // returned files.
                        this.LoadFileFromFolder();
                        break;
                    #endregion
                    default:
                        break;
                }
                #endregion
                // Reached by every branch except the unreachable-server warning, which returns
                // early.
                IsLostedServer = false;
            }
            catch
            {

            }
        }
        #endregion

        #region LoadFileFromFolder()
        /// <returns>true:Success false:fail</returns>
        private bool LoadFileFromFolder()
        {
            bool result = false;
            try
            {
                // A Photo parent maps to UserCreatedFolder_Photo, and every other type maps to
                // UserCreatedFolder_Video.
                ImporterWrapper.folderType folderType = (VideoTreeView.SelectedItem as UserCreatedFolder).ParentFolderType;
                if (folderType == ImporterWrapper.folderType.Photo)
                {
                    selectedTreeViewItemsType = SelectedTreeViewItemsType.UserCreatedFolder_Photo;
                }
                else
                {
                    selectedTreeViewItemsType = SelectedTreeViewItemsType.UserCreatedFolder_Video;
                }
                string id = (VideoTreeView.SelectedItem as UserCreatedFolder).FolderID;
                // The folder's AncestorID becomes the current server, so server checks and new
                // child nodes refer to the server rather than to the folder.
                this.strServerID = (VideoTreeView.SelectedItem as UserCreatedFolder).AncestorID;
                // Returns the result of the request. The files themselves arrive later through the
                // OnContentChange overload that takes an ArrayList.
                result = this.dLNAImporter.onGetFileByFolderID(id, folderType);
                return result;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region btnHelp_Click()
        /// <summary>
        /// help button click function
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Windows Forms help needs a Windows Forms control as its parent. A throwaway TextBox
            // is created for that purpose.
            System.Windows.Forms.TextBox txt = new System.Windows.Forms.TextBox();

            try
            {
                // The help path comes from HelpLoader. A missing file or any other failure to open
                // help is ignored.
                string helpPath = OnimushaUICommon.HelpLoader.GetHelpPath(HELP_NAME);
                System.Windows.Forms.Help.ShowHelp(txt, helpPath, System.Windows.Forms.HelpNavigator.TopicId, HELP_ID);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        #region btnStartImporter_Click(object sender, RoutedEventArgs e)
        /// <param name="sender">Control</param>
        /// <param name="e">Routd Event</param>
        private void btnStartImporter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.startButtonPushed)
                {
                    return;
                }
                this.startButtonPushed = true;
                IsLostedServer = false;
                string newDestinationPath = null;
                string newDestinationFolder = null;
                // Name and path come from the selected destination entry. For special folders the
                // name is a display name, so newDestinationFolder is a display string while
                // newDestinationPath is the file system path.
                string strSelectedItemName = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Name;
                string strSelectedItemPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                // Example: "  Trip.. " becomes "Trip.." after Trim and "Trip" after TrimEnd of
                // dots and spaces. A name made only of dots and spaces becomes empty, and
                // CreateNewFolder then asks for a name.
                string newFolder = this.txtNewFolderName.Text.Trim();
                string newFolderName = newFolder.TrimEnd(strBlankPoint.ToCharArray());

                newFolderName = newFolderName.Trim();
                int len = newFolderName.Length;
                if (len > 0)
                {
                    while (newFolderName.Substring(len - 1, 1) == ".")
                    {
                        newFolderName = newFolderName.Trim();
                        newFolderName = newFolderName.TrimEnd(strBlankPoint.ToCharArray());
                        len = newFolderName.Length;
                        newFolderName = newFolderName.Trim();
                    }
                }
                newFolderName = newFolderName.Trim();

                // Checks the base destination before any subfolder is made. This check may create
                // the base folder after asking the user.
                if (!this.CheckDestinationFolder(strSelectedItemPath))
                {
                    this.startButtonPushed = false;
                    return;
                }

                if (this.chkIsGreateNewFolder.IsChecked == true)
                {
                    // CreateNewFolder validates the name and creates the folder. On failure, focus
                    // returns to the name box so the user can correct it.
                    if (!this.CreateNewFolder(strSelectedItemPath, newFolderName))
                    {
                        this.txtNewFolderName.Focus();
                        this.startButtonPushed = false;
                        return;
                    }
                    // Example: "D:\" plus "Trip" gives "D:\Trip", and "D:\Videos" plus "Trip"
                    // gives "D:\Videos\Trip". The display name is joined the same way.
                    if (strSelectedItemPath.EndsWith("\\"))
                    {
                        newDestinationPath = strSelectedItemPath + newFolderName;
                        newDestinationFolder = strSelectedItemName + newFolderName;
                    }
                    else
                    {
                        newDestinationPath = strSelectedItemPath + "\\" + newFolderName;
                        newDestinationFolder = strSelectedItemName + "\\" + newFolderName;
                    }
                }
                else
                {
                    newDestinationPath = strSelectedItemPath;
                    newDestinationFolder = strSelectedItemName;
                }
                if (newDestinationPath == null)
                {
                    this.startButtonPushed = false;
                    return;
                }

                ulong freeByte = 0;
                ulong sum = 0;
                freeByte = (ulong)DiskInfoGetter.GetDiskAvailableFreeByte(strSelectedItemPath);
                sum = (ulong)this.m_SelectItemsSize;
                // Free space is read for the base path, which is on the same volume as any new
                // subfolder. Testing freeByte < sum first keeps the unsigned subtraction from
                // wrapping around. Example with the default 512 MB reserve: 1000 MB free and 600
                // MB selected leave 400 MB, which is not above the reserve, so the disk-full
                // message is shown.
                if ((freeByte < sum) || ((freeByte - sum) <= m_ReservedDiskSize * 1024 * 1024))
                {
                    Util.WriteExceptionInfo("MES-20");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    this.startButtonPushed = false;
                    return;
                }

                ArrayList contentsList = new ArrayList();
                ArrayList imagePathList = new ArrayList();
                ArrayList imageNameList = new ArrayList();
                // Set when any selected item reports a size of 0, and passed on in the init info.
                bool hasZeroFile = false;
                #region choose contents

                // Only selected items go into the request. The three lists stay parallel, with one
                // entry per selected item in list order.
                foreach (ImageItem item in this.imageItems)
                {
                    if (item.Status == false)
                    {
                        continue;
                    }

                    ImporterWrapper.propertyDL propertyDl = new ImporterWrapper.propertyDL();
                    propertyDl.fileName = item.Title;
                    propertyDl.URL = item.URL;
                    propertyDl.ObjectID = item.ObjectID;
                    propertyDl.pszPassword = item.PassWord;
                    propertyDl.size = (ulong)item.Size;
                    if (item.Size == 0)
                    {
                        hasZeroFile = true;
                    }
                    propertyDl.fWriteOnce = false;
                    propertyDl.StartDateTime = item.StartDateTime;
                    propertyDl.StartMargin = item.StartMargin;
                    propertyDl.StopMargin = item.StopMargin;
                    propertyDl.EndDateTime = item.EndDateTime;
                    propertyDl.referenceDateTime = item.ReferenceDateTime;
                    // Every item goes to newDestinationPath. A requested subfolder already exists
                    // at this point.
                    propertyDl.DestinationPath = newDestinationPath;
                    contentsList.Add(propertyDl);
                    imagePathList.Add(item.ImagePath);
                    imageNameList.Add(item.Title);
                }
                // An empty selection returns without any message.
                if (contentsList.Count < 1)
                {
                    this.startButtonPushed = false;
                    return;
                }

                #endregion
                this.myDiskImportingProgressUI = new DiskImportingProgressUI(OnimushaModule.DLNA);

                DLNAImportInitInfo info = new DLNAImportInitInfo();
                info.destName = newDestinationFolder;
                info.destPath = newDestinationPath;
                info.iVideosSize = sum;
                info.importList = contentsList;
                info.imageNameList = imageNameList;
                info.imagePathList = imagePathList;
                info.hasZeroFile = hasZeroFile;
                info.selectedServerID = this.strServerID;

                // The progress dialog receives this window's importer instance together with the
                // prepared info.
                this.myDiskImportingProgressUI.SetImporter(this.dLNAImporter);

                this.myDiskImportingProgressUI.SetDLNAImportInfo = info;

                this.myDiskImportingProgressUI.Owner = this;

                // This window stays hidden while the modal progress dialog runs. It closes after
                // success and is shown again modally otherwise.
                this.Hide();

                this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.Displaying);
                // Detached before the progress dialog opens. After the dialog, the success path
                // detaches again before closing, and the other path detaches and reattaches.
                this.dLNAImporter.DetachNotify();

                // ShowDialog returns true only when the progress dialog sets DialogResult to true.
                // False or null takes the else branch.
                bool? r = this.myDiskImportingProgressUI.ShowDialog();
                // Reset as soon as the dialog closes, whatever its result.
                this.startButtonPushed = false;

                if (r == true)
                {
                    this.Activate();
                    Util.FinishImporter();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORT_FINISH,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    // Only a successful import saves the destination and the create-folder choice.
                    this.SaveLastSetInfo();
                    this.dLNAImporter.DetachNotify();

                    // Close runs OnClosing, which uninitializes the importer and shuts the
                    // application down.
                    this.Close();
                }
                else
                {
                    // The detach followed by an attach leaves exactly one registration of this
                    // window, so the server list requested below comes back to it.
                    this.dLNAImporter.DetachNotify();
                    this.dLNAImporter.AttachNotify(this);

                    if (IsLostedServer)
                    {
                        // The counter restarts with the emptied tree. Otherwise SERVER_VMIS nodes
                        // would be inserted at the wrong index in the rebuilt list.
                        this.iServerOtherSum = 0;
                        this.VdCollection.Clear();
                        this.dLNAImporter.GetServer();
                        this.UpdateSelectItemsInfo();
                        // The servers come back later through the dispatcher, so the tree is still
                        // empty here: the list and the counters are emptied with it, as the server
                        // reply would do, and all actions are disabled.
                        if (this.VdCollection.Count == 0)
                        {
                            this.OccurServerLosted();
                        }
                    }

                    // The importer returns to the idle flag before the window is shown again.
                    this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.noImport);

                    // The window was hidden, so it is shown again modally. This call blocks until
                    // the window closes.
                    this.ShowDialog();
                }
            }
            catch
            {
                // Any exception clears the guard so the user can press Start again.
                this.startButtonPushed = false;
            }
        }
        #endregion

        #region CheckDestinationFolder(string destFolder)
        /// <param name="destFolder">path</param>
        /// <returns>true:OK false:fail</returns>
        private bool CheckDestinationFolder(string destFolder)
        {
            // Returns true only when the path is usable and exists, possibly after the user agreed
            // to create it. Each failure shows a message before returning false.
            bool result = false;
            string strDestinationPath = destFolder;

            try
            {
                // Local paths are checked through their drive. A drive that is not ready gives the
                // cannot-create message, and a read-only result gives the cannot-write message.
                if (!DiskInfoManager.IsUNCPath(strDestinationPath)) //例示：C:\Backup              
                {
                    DriveInfo driveInfo = new DriveInfo(strDestinationPath);
                    if (!driveInfo.IsReady)//エラーチェック・デバイス準備ができていない
                    {
                        this.Activate();
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                        return result;
                    }
                    if (DiskInfoManager.IsNASReadOnly(strDestinationPath))
                    {
                        this.Activate();
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                        return false;
                    }
                }
                else //例示：\\NAS\HDCopy 
                {
                    // UNC paths get no drive check. A missing share path gives the cannot-create
                    // message, not the offer to create it further below.
                    if (!DiskInfoManager.PathExists(strDestinationPath))
                    {
                        this.Activate();
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                        return result;
                    }
                    if (DiskInfoManager.IsNASReadOnly(strDestinationPath))
                    {
                        this.Activate();
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                        return result;
                    }
                }

                // Reached only after the drive or share checks pass. Each message here is preceded
                // by a call to Util.WriteExceptionInfo with the message's code.
                if (DiskInfoManager.PathExists(strDestinationPath))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(strDestinationPath);
                    if (System.IO.FileAttributes.ReadOnly == dirInfo.Attributes)//フォルダ保護され書き出し不可
                    {
                        Util.WriteExceptionInfo("MES-21");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                        return result;
                    }
                }
                else //フォルダが存在しない
                {
                    this.Activate();
                    Util.WriteExceptionInfo("MES-25");
                    // Yes creates the folder; Directory.CreateDirectory also builds any missing
                    // parent folders. No abandons the import.
                    MessageBoxResult r = OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NOT_EXIST_FOLDER,
                        MessageBoxManager.MES_TITLE,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Exclamation);
                    if (r == MessageBoxResult.No)
                    {
                        return result;
                    }
                    else
                    {
                        //create folder
                        try
                        {
                            DirectoryInfo dirInfo1 = Directory.CreateDirectory(destFolder);
                            // A creation that returns without an existing folder is treated like a
                            // failure.
                            if (!dirInfo1.Exists)
                            {
                                this.Activate();
                                Util.WriteExceptionInfo("MES-22");
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER,
                                MessageBoxManager.MES_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                                return result;
                            }
                        }
                        catch
                        {
                            this.Activate();
                            Util.WriteExceptionInfo("MES-22");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER,
                            MessageBoxManager.MES_TITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                            return result;
                        }
                    }
                }
                result = true;
            }
            catch
            {
                return result;
            }
            return result;
        }
        #endregion

        #region CreateNewFolder(string destFolder, string newFolder)
        /// <summary>
        /// create new folder and check folder exits or not
        /// </summary>
        /// <param name="destFolder">dest folder path</param>
        /// <param name="newFolder">new folder path</param>
        /// <returns>true :created false:created fail</returns>
        private bool CreateNewFolder(string destFolder, string newFolder)
        {
            bool result = false;

            string strDestinationPath = destFolder;
            string newFolderName = newFolder;
            // The full path always joins the parts with a backslash, so a base that already ends
            // in one counts one extra character toward the length limit.
            string destinationPathName = strDestinationPath.Trim() + "\\" + newFolderName;

            try
            {
                // A name that is empty after trimming is refused with a prompt to enter a name.
                if (newFolderName == null || newFolderName == "" || newFolderName.Length <= 0)
                {
                    Util.WriteExceptionInfo("MES-24");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_INPUT_FOLDER_NAME,
                    MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                    return result;
                }

                // Rejects a full path of 248 characters or more. Example: a 240-character base, a
                // backslash and a 7-character name give exactly 248 and are refused.
                if (destinationPathName.Length >= MAXPATH)
                {
                    Util.WriteExceptionInfo("MES-30");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME,
                    MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                    return result;
                }

                // Refuses names that contain any of \ / : * ? < > | or a double quote.
                if (Regex.IsMatch(newFolderName, @"[\\/:\*\?\<\>\|\""]"))
                {
                    Util.WriteExceptionInfo("MES-23");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_USE_CHARACTER,
                    MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                    return result;
                }

                // FolderCreator performs the creation. Only UNAUTHORIZEDACCESS and UNKNOW are
                // treated as failures; every other result counts as success.
                ResultInfo info = FolderCreator.CreateFolder(strDestinationPath, newFolderName);


                if (info == ResultInfo.UNAUTHORIZEDACCESS)
                {
                    Util.WriteExceptionInfo("MES-21");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE,
                    MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                    return result;
                }

                if (info == ResultInfo.UNKNOW)
                {
                    Util.WriteExceptionInfo("MES-22");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER,
                    MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                    return result;
                }
                result = true;
            }
            catch
            {
                return result;
            }

            return result;
        }
        #endregion

        #region btnCancel_Click()
        /// <summary>
        /// button cancel function
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel only sets DialogResult to true. No settings are written.
            DialogResult = true;
        }
        #endregion

        #region btnSelectAllContent_Click()
        /// <summary>
        /// select all content
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSelectAllContent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets every item's Status and then recounts, which also updates the Start button.
                foreach (ImageItem item in this.imageItems)
                {
                    item.Status = true;
                }

                this.UpdateSelectItemsInfo();
            }
            catch
            {
            }
        }
        #endregion

        #region btnSelectNoneContent_Click()
        /// <summary>
        /// select none content
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSelectNoneContent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (ImageItem item in this.imageItems)
                {
                    item.Status = false;
                }

                this.UpdateSelectItemsInfo();
            }
            catch
            {
            }
        }
        #endregion

        #region Thumbnail/List/Detail/ ViewMode Change
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnThumbnailView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks are ignored while the waiting placeholder is shown.
                if (!this.isWaitingView)
                {
                    // A click on the already active button unchecks it. The check states are put
                    // back so that one mode stays checked, and nothing else changes.
                    if (this.btnThumbnailView.IsChecked.Value == false)
                    {
                        this.btnThumbnailView.IsChecked = true;
                        this.btnListView.IsChecked = false;
                        this.btnDetailsView.IsChecked = false;
                    }
                    else
                    {
                        listViewStyle = this.lstImageView.Style;
                        gv = this.lstImageView.View as GridView;
                        // Thumbnail mode applies the thumbnailStyle resource. The list and detail
                        // handlers clear the style instead, which falls back to the ListView's
                        // default style.
                        this.lstImageView.SetValue(FrameworkElement.StyleProperty, this.Resources["thumbnailStyle"] as Style);
                        gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);

                        foreach (ImageItem item in this.ImageItems)
                        {
                            // Each item carries the mode, and the view is refreshed so the rows
                            // are regenerated with the new value.
                            item.SpecialFeatures = BDJDataCollection.SpecialFeatures.Thumbnail;
                        }

                        ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
                        view.Refresh();
                        this.btnThumbnailView.IsChecked = true;
                        this.btnListView.IsChecked = false;
                        this.btnDetailsView.IsChecked = false;

                        // Remembered so that items loaded later get the same mode and
                        // UpdateSelectItemsInfo keeps the buttons in step.
                        this.imgMode = BDJDataCollection.SpecialFeatures.Thumbnail;
                    }
                }
            }
            catch
            {
            }
        }

        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnListView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.isWaitingView)
                {
                    if (this.btnListView.IsChecked.Value == false)
                    {
                        this.btnThumbnailView.IsChecked = false;
                        this.btnListView.IsChecked = true;
                        this.btnDetailsView.IsChecked = false;
                    }
                    else
                    {
                        listViewStyle = this.lstImageView.Style;
                        gv = this.lstImageView.View as GridView;
                        this.lstImageView.SetValue(FrameworkElement.StyleProperty, null);
                        gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);

                        foreach (ImageItem item in this.ImageItems)
                        {
                            item.SpecialFeatures = BDJDataCollection.SpecialFeatures.List;
                        }

                        ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
                        view.Refresh();
                        this.btnListView.IsChecked = true;
                        this.btnThumbnailView.IsChecked = false;
                        this.btnDetailsView.IsChecked = false;

                        this.imgMode = BDJDataCollection.SpecialFeatures.List;
                    }
                }
            }
            catch
            {
            }
        }

        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnDetailsView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.isWaitingView)
                {
                    if (this.btnDetailsView.IsChecked.Value == false)
                    {
                        this.btnThumbnailView.IsChecked = false;
                        this.btnListView.IsChecked = false;
                        this.btnDetailsView.IsChecked = true;
                    }
                    else
                    {
                        listViewStyle = this.lstImageView.Style;
                        gv = this.lstImageView.View as GridView;
                        this.lstImageView.SetValue(FrameworkElement.StyleProperty, null);
                        gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);

                        foreach (ImageItem item in this.ImageItems)
                        {
                            item.SpecialFeatures = BDJDataCollection.SpecialFeatures.Detail;
                        }

                        ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
                        view.Refresh();
                        this.btnDetailsView.IsChecked = true;
                        this.btnThumbnailView.IsChecked = false;
                        this.btnListView.IsChecked = false;

                        this.imgMode = BDJDataCollection.SpecialFeatures.Detail;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties the list and resets the header style and the list and detail buttons. The
        /// callers use it to drop the placeholder or the old items before new results are added.
        /// The thumbnail button's check state is left as it is.
        /// </summary>
        private void ThumbnailViewMode()
        {
            try
            {               
                ObservableCollection<ImageItem> items = this.ImageItems;
                items.Clear();

                listViewStyle = this.lstImageView.Style;
                gv = this.lstImageView.View as GridView;
                gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);

                foreach (ImageItem item in items)
                {
                    item.SpecialFeatures = BDJDataCollection.SpecialFeatures.Thumbnail;
                }

                ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
                view.Refresh();
                this.btnListView.IsChecked = false;
                this.btnDetailsView.IsChecked = false; 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing unless isWaitingView is already true, so every caller sets the flag first.
        /// </summary>
        private void DLNAWaitingMode()
        {
            try
            {
                if (this.isWaitingView)
                {
                    ObservableCollection<ImageItem> items = this.ImageItems;
                    items.Clear();
                    // A single placeholder item, titled with the folder-selector text, fills the
                    // list while a request is outstanding. UpdateSelectItemsInfo does not count it
                    // because isWaitingView is true.
                    ImageItem item = new ImageItem();
                    item.Title = stringLoader.GetString(OTHER_SELECT_TEXT);
                    item.CurrentIndex = 0;
                    this.ImageItems.Add(item);

                    listViewStyle = this.lstImageView.Style;
                    gv = this.lstImageView.View as GridView;
                    gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);

                    foreach (ImageItem i in items)
                    {
                        i.SpecialFeatures = BDJDataCollection.SpecialFeatures.Wait;
                    }

                    ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
                    view.Refresh();
                    this.btnThumbnailView.IsChecked = false;
                    this.btnDetailsView.IsChecked = false;
                    this.btnListView.IsChecked = false;

                    // All selection and view buttons stay off until a reply handler leaves the
                    // waiting view and thumbnail loading finishes.
                    this.btnSelectAllContent.IsEnabled = false;
                    this.btnSelectNoneContent.IsEnabled = false;
                    this.btnThumbnailView.IsEnabled = false;
                    this.btnDetailsView.IsEnabled = false;
                    this.btnListView.IsEnabled = false;
                    this.UpdateSelectItemsInfo();
                }
            }
            catch
            {
            }
        }
        #endregion

        #region  OnTimedEvent(object source, System.EventArgs e)
        /// <param name="source">object source</param>
        /// <param name="e">System.EventArgs e</param>
        private void OnTimedEvent(object source, System.EventArgs e)
        {
            this.ShowDLNAWaitingMode();
        }

        private void ShowDLNAWaitingMode()
        {
            // Invoke, unlike the BeginInvoke calls in the other handlers, blocks the calling
            // thread until the UI thread has run the update.
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                new UpdateShowShowDLNAWaitingModeIcon(this.UpdateDLNAWaitingIcon));
        }

        private void UpdateDLNAWaitingIcon()
        {

        }
        #endregion

        #region LoadTreeViewInfo()
        private void LoadTreeViewInfo()
        {
            try
            {
                // A new collection is bound on each call, replacing any earlier tree.
                this.VdCollection = new VideoCollections();

                Binding serverBinding = new Binding();
                serverBinding.Source = VdCollection;
                BindingOperations.SetBinding(this.VideoTreeView, ItemsControl.ItemsSourceProperty, serverBinding);
                ICollectionView view = CollectionViewSource.GetDefaultView(this.VideoTreeView.ItemsSource);
                view.Refresh();

                this.isWaitingView = true;
                this.DLNAWaitingMode();
                // The servers arrive through the OnContentChange overload that takes a ValueType
                // array. A NOCONTENTLOADED answer only leaves the waiting view.
                this.dLNAImporter.GetServer();
            }
            catch
            {

            }
        }
        #endregion

        #region GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        /// <param name="sender">object sender</param>
        /// <param name="e">RoutedEventArgs e</param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // Header clicks bubble up from the list. Only a GridViewColumnHeader as
                // OriginalSource is handled; anything else just triggers the layout update.
                GridViewColumnHeader cHeader = e.OriginalSource as GridViewColumnHeader;
                if (cHeader != null)
                {
                    if (_lastHeaderClicked != null)
                    {
                        // Only one header shows an arrow at a time.
                        _lastHeaderClicked.ContentTemplate = null;
                    }
                    ListSortDirection direction;

                    // A newly clicked column starts ascending, and repeated clicks on the same
                    // column alternate.
                    if (cHeader != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    // The header area beyond the last column has no Column, so clicking it does
                    // nothing further; the previous header's arrow has already been removed.
                    if (cHeader.Column == null)
                    {
                        return;
                    }

                    // The header's Tag holds the property name to sort by. A header without a Tag
                    // throws here, and the click is ignored.
                    string strHeader = cHeader.Tag.ToString();

                    this.Sort(strHeader, direction);

                    if (direction == ListSortDirection.Ascending)
                    {
                        cHeader.ContentTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        cHeader.ContentTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    this._lastHeaderClicked = cHeader;
                    this._lastDirection = direction;
                }

                this.lstImageView.UpdateLayout();
            }
            catch
            {
            }
        }
        #endregion

        #region Sort (string sortBy, ListSortDirection direction)
        /// <param name="sortBy">string sortBy</param>
        /// <param name="direction">ListSortDirection direction</param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            try
            {
                ICollectionView dataView =
                            CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);

                // Only one sort key is kept. Sorting acts on the default collection view, so the
                // order of imageItems and the indices used by thumbnail callbacks are unchanged.
                dataView.SortDescriptions.Clear();
                SortDescription sd = new SortDescription(sortBy, direction);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
        /// <summary>
        /// get f1命令处理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            // Looks for an HTML help file named after HELP_NAME next to the executable, and does
            // nothing when it is missing.
            string strCurrentPath = AppDomain.CurrentDomain.BaseDirectory;
            System.Windows.Forms.TextBox txt = new System.Windows.Forms.TextBox();
            if (!File.Exists(strCurrentPath + HELP_NAME + ".htm"))
            {
                return;
            }
            try
            {
                System.Windows.Forms.Help.ShowHelp(txt, strCurrentPath + HELP_NAME + ".htm", System.Windows.Forms.HelpNavigator.TopicId, HELP_ID);
            }
            catch
            {
            }
        }
        #endregion

        #region SaveLastSetInfo()
        private void SaveLastSetInfo()
        {
            try
            {
                // Stores the current check box state and the selected destination path. The
                // reserved size and the cancel setting are not written here.
                if (this.chkIsGreateNewFolder.IsChecked == true)
                {
                    this.m_IsCreateFolder = 1;
                }
                else
                {
                    this.m_IsCreateFolder = 0;
                }
                strDestinationFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.DLNA, DLNARegisterItem.CreateFolder.ToString(), this.m_IsCreateFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.DLNA, DLNARegisterItem.DestinationFolder.ToString(), strDestinationFolder);
            }
            catch
            {

            }
        }
        #endregion

        #region Properties/Methods/Hierarchy property process functions
        public ObservableCollection<ImageItem> ImageItems
        {
            get
            {
                return imageItems;
            }

            set
            {
                imageItems = value;
            }
        }

        #region CheckBox click option changed
        /// <param name="sender">Parent</param>
        /// <param name="e">RoutedEventArgs</param>
        private void chkThumbnail_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateSelectItemsInfo();
        }

        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void chkListView_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateSelectItemsInfo();
        }

        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void chkDetailView_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateSelectItemsInfo();
        }

        /// <summary>
        /// Select items changed
        /// </summary>
        private void UpdateSelectItemsInfo()
        {
            try
            {
                // Example: three loaded items, two of them selected with sizes 100 and 250, give 2
                // of 3 and a size of 350 before formatting.
                ObservableCollection<ImageItem> items = this.imageItems;
                if (this.isWaitingView)
                {
                    this.m_TotalItemsSum = 0;
                }
                else
                {
                    this.m_TotalItemsSum = items.Count;
                }
                this.m_SelectItemsSum = 0;
                this.m_SelectItemsSize = 0;

                int i = 0;
                // The loop runs up to m_TotalItemsSum rather than items.Count, which keeps the
                // waiting placeholder out of the counts.
                for (; i < this.m_TotalItemsSum; i++)
                {
                    if (items[i].Status)
                    {
                        this.m_SelectItemsSum++;
                        this.m_SelectItemsSize += items[i].Size;
                    }
                }

                // Formats the byte total for display through DiskInfoGetter.
                string freeSpaceString = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(this.m_SelectItemsSize);
                this.txtSelectedFileSum.Text = string.Format(this.stringLoader.GetString(SELECTED_FILE_SUM),
                    this.m_SelectItemsSum,
                    this.m_TotalItemsSum, freeSpaceString);

                // The view buttons follow imgMode only when real items are shown.
                if (items.Count > 0 && !this.isWaitingView)
                {
                    switch (this.imgMode)
                    {
                        case BDJDataCollection.SpecialFeatures.Thumbnail://サムネイル
                            this.btnThumbnailView.IsChecked = true;
                            this.btnListView.IsChecked = false;
                            this.btnDetailsView.IsChecked = false;
                            break;
                        case BDJDataCollection.SpecialFeatures.List://リスト表示
                            this.btnThumbnailView.IsChecked = false;
                            this.btnListView.IsChecked = true;
                            this.btnDetailsView.IsChecked = false;
                            break;
                        case BDJDataCollection.SpecialFeatures.Detail:// 詳細表示
                            this.btnThumbnailView.IsChecked = false;
                            this.btnListView.IsChecked = false;
                            this.btnDetailsView.IsChecked = true;
                            break;
                    }

                    // Selection and view buttons are enabled only after the importer reports that
                    // all thumbnails are loaded.
                    if (this.isLoadThumbnailFinished)
                    {
                    	this.btnSelectAllContent.IsEnabled = true;
                        this.btnSelectNoneContent.IsEnabled = true;
                        this.btnThumbnailView.IsEnabled = true;
                        this.btnDetailsView.IsEnabled = true;
                        this.btnListView.IsEnabled = true;
                    }


                    if (this.m_SelectItemsSum > 0 && this.isLoadThumbnailFinished)
                    {
                        this.btnStartImporter.IsEnabled = true;
                    }
                    else
                    {
                        this.btnStartImporter.IsEnabled = false;
                    }
                }
                else
                {
                    // With no items, or while waiting, every view and selection button is
                    // unchecked and disabled. Start is left as it was.
                    this.btnThumbnailView.IsChecked = false;
                    this.btnListView.IsChecked = false;
                    this.btnDetailsView.IsChecked = false;

                    this.btnSelectAllContent.IsEnabled = false;
                    this.btnSelectNoneContent.IsEnabled = false;
                    this.btnThumbnailView.IsEnabled = false;
                    this.btnDetailsView.IsEnabled = false;
                    this.btnListView.IsEnabled = false;
                }
            }
            catch
            {
            }
        }
        #endregion DLNAImporterUI finish

        private void DLNAImporterUI_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                if (this.isInitSuccessed)
                {
                    // The importer's thread is told to stop before UnInitialize is called.
                    this.dLNAImporter.SetStopThreadFlag(true);

                    this.dLNAImporter.UnInitialize();
                }

                // Closing this window ends the whole application.
                Application.Current.Shutdown();
            }
            catch
            {
            }
        }
        #endregion Properties/Methods/Hierarchy property process functions

        #region FormatTime(string datetime)
        private string FormatTime(string datetime)
        {
            try
            {
                string originalString = datetime;
                string tempString = null;
                StringBuilder sb = new StringBuilder();
                // Needs more than 16 characters and reads fixed positions. A string shaped
                // yyyy-MM-ddTHH:mm:ss becomes yyyy/MM/dd HH:mm. The characters at positions 4, 7
                // and 10 are skipped without being checked, and shorter input returns null.
                if (originalString.Length > 16)
                {
                    // year
                    tempString = originalString.Substring(0, 4);
                    sb.Append(tempString);
                    sb.Append("/");
                    // month
                    tempString = originalString.Substring(5, 2);
                    sb.Append(tempString);
                    sb.Append("/");
                    // day
                    tempString = originalString.Substring(8, 2);
                    sb.Append(tempString);
                    sb.Append(" ");
                    // time
                    tempString = originalString.Substring(11, 5);
                    sb.Append(tempString);
                }
                else
                {
                    return null;
                }
                return sb.ToString();

            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region OnContentChange

        #region delegate to OnContentChange(ImporterWrapper.UPDATEINFOTYPE, uint, uint, uint, int)
        /// <summary>
        /// attach at dlat mt ok
        /// </summary>
        /// <param name="errorcode">UPDATEINFOTYPE errorcode</param>
        /// <param name="num">uint num</param>
        /// <param name="percent">uint percent</param>
        /// <param name="remainTime">uint remainTime</param>
        /// <param name="totalpercent">int totalpercent</param>
        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, uint num, uint percent, uint remainTime, int totalpercent)
        {
            // Search notices are accepted and ignored.
            switch (errorcode)
            {
                case ImporterWrapper.UPDATEINFOTYPE.CHECKSERVERSTATUS://searching server
                    break;
                case ImporterWrapper.UPDATEINFOTYPE.CHECKFOLDERSTATUS://searching folder
                    break;
                case ImporterWrapper.UPDATEINFOTYPE.SERVERSEARCHINGEND://search server finish

                    break;
            }
        }
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.UPDATEINFOTYPE, int, string)
        /// <summary>
        /// attach at dlat mt ok
        /// </summary>
        /// <param name="errorcode">UPDATEINFOTYPE errorcode</param>
        /// <param name="index">int index</param>
        /// <param name="thumbnailPath">string thumbnailPath</param>
        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, int index, string thumbnailPath)
        {
            switch (errorcode)
            {
                // Both the per-item notice and the final notice carry an index and a thumbnail
                // path. Each is applied to the list item at that index.
                case ImporterWrapper.UPDATEINFOTYPE.ONERECONTENTLOADED://load success
                case ImporterWrapper.UPDATEINFOTYPE.TASKENDED://finish
                    this.LoadPhotoInfoFromFolder(index, thumbnailPath);
                    break;
            }
        }

        #region LoadPhotoInfoFromFolder
        /// <param name="index">int index</param>
        /// <param name="thumbnailPath">string thumbnailPath</param>
        private void LoadPhotoInfoFromFolder(int index, string thumbnailPath)
        {
            // The thumbnail is applied on the UI thread. This method only queues the work there
            // and returns.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new GetPhotePath(this.cllLoadPhotoInfoFromFolder), index, thumbnailPath);
        }

        /// <param name="index">int index</param>
        /// <param name="thumbnailPath">string thumbnailPath</param>
        private void cllLoadPhotoInfoFromFolder(int index, string thumbnailPath)
        {
            try
            {
                if (this.lstImageView.Items.Count > 0)
                {
                    ObservableCollection<ImageItem> items = this.ImageItems;
                    // The index is the item's position in ImageItems as set by
                    // cllLoadFileInfoFromFolder. An index outside the current list is dropped.
                    if (index >= 0 && index < items.Count)
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        // An empty path leaves the item's image and its QuestionMarkVisible state
                        // unchanged.
                        if (thumbnailPath != null && thumbnailPath != "")
                        {
                            using (FileStream fileStream = new FileStream(thumbnailPath, FileMode.Open, FileAccess.Read))
                            {
                                bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                // OnLoad reads the whole image during EndInit, so the file stream
                                // can be closed when the using block ends.
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapImage.StreamSource = fileStream;
                                // Decoding at 96 pixels wide keeps memory small; with only the
                                // width set, the height follows the aspect ratio.
                                bitmapImage.DecodePixelWidth = 96; //[bug#19190][UI Resizable]

                                bitmapImage.EndInit();
                            }
                            items[index].Images = bitmapImage;
                            items[index].ImagePath = thumbnailPath;
                            items[index].QuestionMarkVisible = false;
                        }
                    }
                }
            }
            catch
            {

            }
        }
        #endregion
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.serverStatus, uint, uint)
        /// <param name="errorcode">serverStatus errorcode</param>
        /// <param name="num">uint num</param>
        /// <param name="percent">uint percent</param>
        public void OnContentChange(ImporterWrapper.serverStatus errorcode, uint num, uint percent)
        {
        }
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.serverStatusEffect, string)
        public void OnContentChange(ImporterWrapper.serverStatusEffect errorcode, string name)
        { 
        }
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.UPDATEINFOTYPE, ArrayList)
        /// <param name="errorcode">UPDATEINFOTYPE errorcode</param>
        /// <param name="fileInfo">ArrayList fileInfo</param>
        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, ArrayList fileInfo)
        {
            switch (errorcode)
            {
                // A file list goes to cllLoadFileInfoFromFolder. NOCONTENTLOADED only ends the
                // waiting view and leaves the list empty.
                case ImporterWrapper.UPDATEINFOTYPE.ALLCONTENTLOADED://Load success
                    this.LoadFileInfoFromFolder(fileInfo);
                    break;
                case ImporterWrapper.UPDATEINFOTYPE.NOCONTENTLOADED://contents is not exist
                    this.ShowThumbnailViewMode();
                    break;
            }
        }

        #region LoadFileInfoFromFolder(ImporterWrapper.UPDATEINFOTYPE, ArrayList)
        /// <param name="fileInfo">ArrayList fileInfo</param>
        private void LoadFileInfoFromFolder(ArrayList fileInfo)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new GetFileInfoFromFolder(this.cllLoadFileInfoFromFolder), fileInfo);
        }

        /// <param name="fileInfo">ArrayList fileInfo</param>
        private void cllLoadFileInfoFromFolder(ArrayList fileInfo)
        {
            try
            {
                ArrayList picList = new ArrayList();

                // The file list is applied to whichever UserCreatedFolder is selected when this
                // runs. If the selection is not a UserCreatedFolder, the cast gives null and the
                // load ends in the catch.
                ImporterWrapper.folderType folderType = (VideoTreeView.SelectedItem as UserCreatedFolder).ParentFolderType;
                string parentFolder = (VideoTreeView.SelectedItem as UserCreatedFolder).FolderName;
                // file string
                ThumbnailViewMode();
                this.isWaitingView = false;
                this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.noImport);
                if (fileInfo.Count > 0)
                {
                    // j counts file items only, so folder entries skipped with continue take no
                    // index.
                    int j = 0;
                    for (int i = 0; i < fileInfo.Count; i++)
                    {
                        ImporterWrapper.fileProp pFile = (ImporterWrapper.fileProp)fileInfo[i];

                        if (folderType == ImporterWrapper.folderType.Video)
                        {
                            // Entries whose objectSpecID is one of the listed values become child
                            // folder nodes of the selected folder instead of list items. The
                            // accepted values differ between video and photo parents.
                            if (pFile.objectSpecID == "403" || pFile.objectSpecID == "303")
                            {
                                // The child node keeps the current server ID, so selecting it
                                // later reaches the same server.
                                UserCreatedFolder videoFolder = new UserCreatedFolder(standardFolderIcon, pFile.objectName, pFile.objID, ImporterWrapper.folderType.Video, this.strServerID);
                                (VideoTreeView.SelectedItem as UserCreatedFolder).SubUserCreatedFolder.Add(videoFolder);
                                continue;
                            }
                        }
                        if (folderType == ImporterWrapper.folderType.Photo)
                        {
                            if (pFile.objectSpecID == "403" || pFile.objectSpecID == "203")
                            {
                                UserCreatedFolder photoFolder = new UserCreatedFolder(standardFolderIcon, pFile.objectName, pFile.objID, ImporterWrapper.folderType.Photo, this.strServerID);
                                (VideoTreeView.SelectedItem as UserCreatedFolder).SubUserCreatedFolder.Add(photoFolder);
                                continue;
                            }
                        }
                        ImageItem item = new ImageItem();
                        string formatString = pFile.Format;
                        int format = vzFormat_Unknown;
                        if (!string.IsNullOrEmpty(formatString))
                        {
                            // A format string that is not a number throws and ends the whole load
                            // in the catch.
                            format = int.Parse(formatString);
                        }

                        // Formats not listed leave Type at the item's default. Several MPEG
                        // variants share the MPEG label, and both transport-stream codes show as
                        // MPEG2TS.
                        switch (format)
                        {
                            case vzFormat_Photo_BMP:
                                item.Type = "BMP";
                                break;
                            case vzFormat_Photo_DIB:
                                item.Type = "DIB";
                                break;
                            case vzFormat_Photo_GIF:
                                item.Type = "GIF";
                                break;
                            case vzFormat_Photo_JPG:
                                item.Type = "JPG";
                                break;
                            case vzFormat_Photo_PNG:
                                item.Type = "PNG";
                                break;
                            case vzFormat_Photo_TIFF:
                                item.Type = "TIFF";
                                break;
                            case vzFormat_Photo_VENUSYUV:
                                item.Type = "VENUSYUV";
                                break;
                            case vzFormat_Video_AVI:
                                item.Type = "AVI";
                                break;
                            case vzFormat_Video_DVRMS:
                                item.Type = "DVR-MS";
                                break;
                            case vzFormat_Video_MPEG2TS:
                            case vzFormat_Video_MPEG2TS_192:
                                item.Type = "MPEG2TS";
                                break;
                            case vzFormat_Video_MPEG4:
                                item.Type = "MPEG4";
                                break;
                            case vzFormat_Video_WMV:
                                item.Type = "WMV";
                                break;
                            case vzFormat_Video_MPEG1:
                            case vzFormat_Video_MPEG2PS:
                            case vzFormat_Video_MPEG1OR2:
                            case vzFormat_Video_Sony_MVM:
                            case vzFormat_Video_Sony_MP4:
                            case vzFormat_Video_Sony_TaggedTS:
                            case vzFormat_Video_MPEG2PS_VZEV:
                            case vzFormat_Video_M2e:
                            case vzFormat_Video_SC2K:
                                item.Type = "MPEG";
                                break;
                            default:
                                break;
                        }


                        string title = pFile.objectName.Trim();
                        // Example: the first nameless item in a folder becomes Title0001 and the
                        // next becomes Title0002.
                        if (string.IsNullOrEmpty(title))
                        {
                            string indexString = (m_NullTitleIndex + 1).ToString("0000");
                            m_NullTitleIndex++;
                            item.Title = "Title" + indexString;
                        }
                        else
                        {
                            item.Title = title;
                        }
                        if (folderType == ImporterWrapper.folderType.Video)
                        {
                            // For videos, the name sent to the thumbnail loader gets a .jpg
                            // suffix. The item's title was taken before this, so the title is
                            // unaffected.
                            pFile.objectName = pFile.objectName + ".jpg";
                        }

                        // New items take the current view mode, so a folder opened in list mode
                        // shows as a list.
                        item.SpecialFeatures = this.imgMode;
                        if (!string.IsNullOrEmpty(pFile.size))
                        {
                            // Conversion.Val reads the leading number of the text and gives 0 when
                            // there is none.
                            item.Size = (long)Conversion.Val(pFile.size);
                        }
                        else
                        {
                            item.Size = 0;
                        }
                        item.Duration = pFile.Duration;

                        // Items start unselected, so Start stays disabled until the user checks at
                        // least one.
                        item.Status = false;
                        item.Date = this.FormatTime(pFile.referenceDateTime);
                        // CurrentIndex matches the item's position in ImageItems.
                        item.CurrentIndex = j;
                        item.URL = pFile.fileName;
                        item.ObjectID = pFile.objID;
                        item.PassWord = pFile.passwordProtection;

                        item.StartDateTime = pFile.StartDateTime;
                        item.EndDateTime = pFile.EndDateTime;
                        item.StartMargin = pFile.StartMargin;
                        item.StopMargin = pFile.StopMargin;
                        item.ReferenceDateTime = pFile.referenceDateTime;

                        if (folderType == ImporterWrapper.folderType.Video)
                        {
                            // The duration column is shown only for video folders.
                            item.DLNADurationVisibility = DurationVisibility.Visible.ToString();
                        }
                        else
                        {
                            item.DLNADurationVisibility = DurationVisibility.Collapsed.ToString();
                        }
                        // parentFolder and index travel with the file to the thumbnail loader. The
                        // index comes back in the thumbnail callback.
                        pFile.parentFolder = parentFolder;
                        pFile.index = j;


                        //emite information to UI
                        picList.Add(pFile);
                        this.ImageItems.Add(item);
                        j++;
                    }
                }

                // Thumbnail loading starts only after the whole list is built, even when picList
                // is empty. Completion is reported through the OnContentChange overload that takes
                // a Remaintime.
                if (folderType == ImporterWrapper.folderType.Photo)
                {
                    this.dLNAImporter.LoadThumbnailFromPhoto(picList);
                }
                else
                {
                    this.dLNAImporter.LoadThumbnailFromVideo(picList);
                }
                this.UpdateSelectItemsInfo();
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.stopProgram errorCode)
        public void OnContentChange(ImporterWrapper.stopProgram errorCode)
        {
            switch (errorCode)
            {
                // currentPwroff is handed to an empty handler. systemPwroff saves settings and
                // closes the window on the UI thread.
                case ImporterWrapper.stopProgram.currentPwroff:
                    this.DLNAUpdatePowerCurrent();
                    break;
                case ImporterWrapper.stopProgram.systemPwroff:
                    this.DLNAUpdatePowerProgram();
                    break;
            }
        }

        #region DLNAUpdatePowerCurrent
        private void DLNAUpdatePowerCurrent()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdatePowerCurrent(this.cllDLNAUpdatePowerCurrent));
        }

        private void cllDLNAUpdatePowerCurrent()
        {
        }
        #endregion

        #region DLNAUpdatePowerProgram
        private void DLNAUpdatePowerProgram()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdatePowerProgram(this.cllDLNAUpdatePowerProgram));
        }

        private void cllDLNAUpdatePowerProgram()
        {
            // Settings are saved before Close, because Close shuts the application down through
            // OnClosing.
            this.SaveLastSetInfo();
            Close();
        }

        #endregion
        #endregion

        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, uint Remaintime)
        {
            // Only ALLCONTENTLOADED is acted on; it marks thumbnail loading as finished.
            if (errorcode == UPDATEINFOTYPE.ALLCONTENTLOADED)
            {
                this.ListFinish();
            }
        }

        #region ListFinish
        private void ListFinish()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateListFinishStatus(this.cllListFinish));
        }

        private void cllListFinish()
        {
            // Through UpdateSelectItemsInfo this enables the view and selection buttons, and Start
            // as well when something is selected.
            this.isLoadThumbnailFinished = true;
            this.UpdateSelectItemsInfo();
        }
        #endregion
        #region delegate to OnContentChange(ImporterWrapper.serverNotify errorcode)
        /// <summary>
        /// server action(served,close)
        /// </summary>
        /// <param name="errorcode">errorcode</param>
        public void OnContentChange(ImporterWrapper.serverNotify errorcode)
        {
            this.UpdateTreeviewServer(errorcode);
        }

        #region UpdateTreeviewServer(ImporterWrapper.serverNotify notice)
        /// <param name="notice">ImporterWrapper.serverNotify notice</param>
        private void UpdateTreeviewServer(ImporterWrapper.serverNotify notice)
        {
            // Server notices are queued to the UI thread because they change the tree collection.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateServer(this.callUpdateTreeviewServer), notice);
        }

        /// <param name="notice">ImporterWrapper.serverNotify notice</param>
        private void callUpdateTreeviewServer(ImporterWrapper.serverNotify notice)
        {
            try
            {
                // Only changeType 1 and 2 change the tree. The other listed codes and any unknown
                // code are ignored.
                switch (notice.changeType)
                {
                    case "0":
                    case "3":
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                        break;
                    case "1"://add
                        FrameCollectoin fc = null;

                        // framecollection's children
                        SureFolder video = new SureFolder(standardFolderIcon, stringLoader.GetString(VIDEO_TEXT), notice.subRootID);
                        SureFolder picture = new SureFolder(standardFolderIcon, stringLoader.GetString(PICTURE_TEXT), notice.subRootID);

                        switch (notice.svrType)
                        {
                            case SERVER_VAIS:
                                // The last argument, which callLoadTreeServer fills from the
                                // server's active status, is true for every server added by a
                                // notice.
                                fc = new FrameCollectoin("pack://application:,,,/icons/VAiS.png", notice.svrName, notice.subRootID, ServerType.VAiS, true);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                this.VdCollection.Insert(0, fc);
                                break;
                            case SERVER_VMIS:
                                fc = new FrameCollectoin("pack://application:,,,/icons/VMiS.png", notice.svrName, notice.subRootID, ServerType.VMiS, true);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                // Example: five nodes with two SERVER_OTHER nodes at the end put
                                // the new node at index 3, after the existing SERVER_VMIS nodes
                                // and before the SERVER_OTHER block.
                                int otherBlockStart = this.VdCollection.Count - iServerOtherSum;
                                this.VdCollection.Insert(otherBlockStart, fc);
                                break;
                            case SERVER_OTHER:
                                fc = new FrameCollectoin("pack://application:,,,/icons/Other.png", notice.svrName, notice.subRootID, ServerType.Other, true);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                this.VdCollection.Insert(this.VdCollection.Count, fc);
                                // The counter has to follow every SERVER_OTHER insertion so that
                                // the SERVER_VMIS insertion index stays correct.
                                this.iServerOtherSum++;
                                break;
                        }
                        break;
                    case "2"://del
                        if (this.VdCollection.Count > 0)
                        {
                            for (int i = 0; i < this.VdCollection.Count; i++)
                            {
                                // Tree items mirror VdCollection through the binding, so index i
                                // names the same server in both.
                                if ((this.VideoTreeView.Items[i] as FrameCollectoin).ServerID == notice.subRootID)
                                {
                                    if ((this.VideoTreeView.Items[i] as FrameCollectoin).ServerType == ServerType.Other)
                                    {
                                        this.iServerOtherSum--;
                                    }
                                    this.VdCollection.RemoveAt(i);
                                    // The warning appears only when the removed server is the
                                    // current one, warnings are armed and no server loss has been
                                    // flagged. It disarms further warnings until the tree loses
                                    // focus.
                                    if (this.strServerID == notice.subRootID && this.m_isResumefromSuspend && !IsLostedServer)
                                    {
                                        this.m_isResumefromSuspend = false;
                                        Util.WriteExceptionInfo("MES-56");
                                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CONNECT_SERVER,
                                        MessageBoxManager.MES_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Exclamation);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.UPDATEINFOTYPE, ValueType[])
        /// <param name="errorcode">UPDATEINFOTYPE errorcode</param>
        /// <param name="svrList">ValueType[] svrList</param>
        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, ValueType[] svrList)
        {
            switch (errorcode)
            {
                case ImporterWrapper.UPDATEINFOTYPE.ALLCONTENTLOADED://Load success
                    this.LoadTreeviewServer(svrList);
                    break;
                case ImporterWrapper.UPDATEINFOTYPE.NOCONTENTLOADED://contents is not exist
                    this.ShowThumbnailViewMode();
                    break;
            }
        }

        #region LoadTreeviewServer(ImporterWrapper.UPDATEINFOTYPE, ValueType[])
        /// <param name="svrList">ValueType[] svrList</param>
        private void LoadTreeviewServer(ValueType[] svrList)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new LoadServer(this.callLoadTreeServer), svrList);
        }

        /// <param name="svrList">ValueType[] svrList</param>
        private void callLoadTreeServer(ValueType[] svrList)
        {
            try
            {
                // Drops the placeholder that LoadTreeViewInfo showed before the servers are added.
                ThumbnailViewMode();
                this.isWaitingView = false;

                if (svrList.Length > 0)
                {
                    for (int i = 0; i < svrList.Length; i++)
                    {
                        ImporterWrapper.serverProp server = (ImporterWrapper.serverProp)svrList[i];
                        FrameCollectoin fc = null;

                        // framecollection's children
                        SureFolder video = new SureFolder(standardFolderIcon, stringLoader.GetString(VIDEO_TEXT), server.serverID);
                        SureFolder picture = new SureFolder(standardFolderIcon, stringLoader.GetString(PICTURE_TEXT), server.serverID);

                        bool isActive = false;
                        if (server.svrActiveStatus == SERVER_ACTIVE)
                        {
                            isActive = true;
                        }

                        #region switch

                        // Placement follows the same ordering as callUpdateTreeviewServer. A
                        // server whose type matches none of the three constants is not added.
                        switch (server.mediaServerStatus)
                        {
                            case SERVER_VAIS:
                                fc = new FrameCollectoin("pack://application:,,,/icons/VAiS.png", server.serverName, server.serverID, ServerType.VAiS, isActive);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                this.VdCollection.Insert(0, fc);
                                break;
                            case SERVER_VMIS:
                                fc = new FrameCollectoin("pack://application:,,,/icons/VMiS.png", server.serverName, server.serverID, ServerType.VMiS, isActive);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                int otherBlockStart = this.VdCollection.Count - this.iServerOtherSum;
                                this.VdCollection.Insert(otherBlockStart, fc);
                                break;
                            case SERVER_OTHER:
                                fc = new FrameCollectoin("pack://application:,,,/icons/Other.png", server.serverName, server.serverID, ServerType.Other, isActive);
                                fc.SureFolder.Add(video);
                                fc.SureFolder.Add(picture);
                                this.VdCollection.Insert(this.VdCollection.Count, fc);
                                this.iServerOtherSum++;
                                break;
                            default:
                                break;
                        }
                        #endregion
                    }
                }
            }
            catch
            {

            }
        }

        #endregion
        #endregion

        #region delegate to OnContentChange(ImporterWrapper.UPDATEINFOTYPE,string[,] folderList)
        /// <summary>
        /// attach OnUPDATEFOLDERITEM
        /// </summary>
        /// <param name="errorcode">UPDATEINFOTYPE errorcode</param>
        /// <param name="folderList">string[,] folderList</param>
        public void OnContentChange(ImporterWrapper.UPDATEINFOTYPE errorcode, string[,] folderList)
        {
            switch (errorcode)
            {
                case ImporterWrapper.UPDATEINFOTYPE.ALLCONTENTLOADED://Load success
                    this.LoadTreeViewFolder(folderList);
                    break;
                case ImporterWrapper.UPDATEINFOTYPE.NOCONTENTLOADED://contents is not exist
                    this.ShowThumbnailViewMode();
                    break;
            }
        }

        #region LoadTreeViewFolder
        /// <param name="folderList">string[,] folderList</param>
        private void LoadTreeViewFolder(string[,] folderList)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateFolder(this.callLoadTreeViewFolder), folderList);
        }

        /// <param name="folderList">string[,] folderList</param>
        private void callLoadTreeViewFolder(string[,] folderList)
        {
            try
            {
                // Removes the placeholder and sets the importer flag back to noImport before the
                // folders are added.
                ThumbnailViewMode();
                this.isWaitingView = false;
                this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.noImport);
                if (folderList.GetLength(0) > 0)
                {
                    // Each row i holds one folder. Column 1 is passed where
                    // cllLoadFileInfoFromFolder passes an object name, and column 0 where it
                    // passes an object ID. Folders are added to whatever node is selected when
                    // this runs.
                    for (int i = 0; i < folderList.GetLength(0); i++)
                    {
                        UserCreatedFolder childFolder = null;

                        switch (this.selectedTreeViewItemsType)
                        {
                            case SelectedTreeViewItemsType.SureFolder_Photo:
                            case SelectedTreeViewItemsType.UserCreatedFolder_Photo:
                                childFolder = new UserCreatedFolder(standardFolderIcon, folderList[i, 1], folderList[i, 0], ImporterWrapper.folderType.Photo, this.strServerID);
                                break;
                            case SelectedTreeViewItemsType.SureFolder_Video:
                            case SelectedTreeViewItemsType.UserCreatedFolder_Video:
                                childFolder = new UserCreatedFolder(standardFolderIcon, folderList[i, 1], folderList[i, 0], ImporterWrapper.folderType.Video, this.strServerID);
                                break;
                        }
                        (VideoTreeView.SelectedItem as SureFolder).UserCreatedFolder.Add(childFolder);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region ShowThumbnailViewMode
        private void ShowThumbnailViewMode()
        {
            // Used for empty answers. On the UI thread it leaves the waiting view with an empty
            // list and returns the importer flag to noImport.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateViewMode(this.callShowThumbnailViewMode));
        }

        private void callShowThumbnailViewMode()
        {
            this.ThumbnailViewMode();
            this.isWaitingView = false;
            this.dLNAImporter.SetFlags(ImporterWrapper.powerStatus.noImport);
        }
        #endregion
        #endregion

        /// <summary>
        /// Delegate types for the Dispatcher calls; each one matches the signature of the handler
        /// it wraps.
        /// </summary>
        private delegate void LoadServer(ValueType[] svrList);
        private delegate void UpdateFolder(string[,] folderList);
        private delegate void GetFileInfoFromFolder(ArrayList fileInfo);
        private delegate void GetPhotePath(int index, string thumbnailPath);
        private delegate void UpdateServer(ImporterWrapper.serverNotify notice);
        private delegate void UpdateViewMode();
        private delegate void UpdateListFinishStatus();
        private delegate void UpdateShowShowDLNAWaitingModeIcon();
        private delegate void UpdatePowerCurrent();
        private delegate void UpdatePowerProgram();
        private delegate bool delegateDestinationFolderLoader();
        #endregion Import thread associated functions

        #region GetMovieName
        /// <summary>
        /// [IR38863]IMP_DI-01_RES_6/IMP_DI-01_RES_11表示の横幅について
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>minimum density</returns>
        private string GetMovieName(string name)
        {
            try
            {
                // Names shorter than three characters are returned unchanged.
                if (name.Length < 3)
                {
                    return name;
                }

                int halfWidth = 0;
                // Measures the first half plus one character to decide whether to shorten the name
                // from the middle or to grow it from there.
                halfWidth = this.GetCharWidth(name.Substring(0, name.Length / 2 + 1));

                int i = 0;
                int width = 0;
                int k = 0;


                // Too wide: shorten from the middle until a prefix fits under the limit, then add
                // an ellipsis. Example: a 10-character name measures its first 6 characters; if
                // that is wider than MOVIENAMEWIDTH, prefixes of 5, 4 and so on are tried.
                if (halfWidth > MOVIENAMEWIDTH)//如果文字的宽度大于270
                {
                    for (i = name.Length / 2; i > 0; i--)
                    {
                        width = this.GetCharWidth(name.Substring(0, i));
                        if (width < MOVIENAMEWIDTH)
                        {
                            return name.Substring(0, i) + "...";
                        }
                    }
                }
                else
                {
                    if (halfWidth < MOVIENAMEWIDTH)//如果字符串宽度小于270
                    {
                        // Narrow enough: grow from half plus two characters and cut just before
                        // the first prefix wider than the limit. Example: for 10 characters,
                        // prefixes of 7 to 10 are measured; if the 8-character prefix is too wide,
                        // the first 7 characters plus an ellipsis are returned.
                        for (k = name.Length / 2 + 2; k <= name.Length; k++)
                        {
                            int nextWidth = this.GetCharWidth(name.Substring(0, k));  //把文字加上1个字母
                            if (nextWidth > MOVIENAMEWIDTH)
                            {
                                return name.Substring(0, k - 1) + "...";
                            }
                        }
                        return name;//不满足条件，返回name
                    }
                    else
                    {
                        // A measured half exactly at the limit returns the full name.
                        return name;
                    }
                }
                return name;
            }
            catch
            {
                // Any failure, including a null name, returns null.
                return null;
            }
        }

        /// <summary>
        /// [IR38863]IMP_DI-01_RES_6/IMP_DI-01_RES_11表示の横幅について
        /// </summary>
        /// <param name="text">文字</param>
        /// <returns>返回文字的宽度</returns>
        private int GetCharWidth(string text)
        {
            // GDI+ measuring needs a Graphics object, taken here from a temporary Windows Forms
            // control. All three objects are disposed after the call.
            using (System.Windows.Forms.Control c = new System.Windows.Forms.Control())
            using (Graphics gs = c.CreateGraphics())
            using (Font font = new Font(this.cboDestinationFolder.FontFamily.Source, (float)(int)this.cboDestinationFolder.FontSize))
            {
                return (int)gs.MeasureString(text, font).Width;
            }
        }
        #endregion

        #region OccurServerLosted()
        private void OccurServerLosted()
        {
            try
            {
                // Resets the counters directly rather than through UpdateSelectItemsInfo, and also
                // turns Start off.
                this.imageItems.Clear();
                this.VdCollection.Clear();
                this.m_TotalItemsSum = 0;
                this.m_SelectItemsSum = 0;
                this.m_SelectItemsSize = 0;
                this.txtSelectedFileSum.Text = string.Format(this.stringLoader.GetString(SELECTED_FILE_SUM),
                   this.m_SelectItemsSum,
                   this.m_TotalItemsSum, this.m_SelectItemsSize);
                this.btnStartImporter.IsEnabled = false;
                this.btnThumbnailView.IsChecked = false;
                this.btnListView.IsChecked = false;
                this.btnDetailsView.IsChecked = false;

                this.btnSelectAllContent.IsEnabled = false;
                this.btnSelectNoneContent.IsEnabled = false;
                this.btnThumbnailView.IsEnabled = false;
                this.btnDetailsView.IsEnabled = false;
                this.btnListView.IsEnabled = false;
            }
            catch
            {
            }
        }
        #endregion

        #region IsLostedServer Property
        /// <summary>
        /// Static, so the flag is shared by every window instance in the process.
        /// </summary>
        public static bool IsLostedServer
        {
            get
            {
                return isLostedServer;
            }
            set
            {
                isLostedServer = value;
            }
        }
        #endregion

        #region parentHandle property
        /// <summary>
        /// ParentHandleプロパティ
        /// </summary>
        public IntPtr ParentWindowHandle
        {
            get
            {
                // Handle of another window that OnStateChanged enables, disables and minimizes.
                return parentWindowHandle;
            }
            set
            {
                parentWindowHandle = value;
            }
        }
        #endregion

        #region Window State property process

        /// <summary>
        /// Get Window State
        /// </summary>
        /// <returns>Window State</returns>
        public WindowState GetWindowState()
        {
            // Returns the last state other than Minimized, as recorded by OnStateChanged. Before
            // any state change it holds the enum default, Normal.
            return this.m_windowState;
        }

        /// <summary>
        /// OnStateChanged
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnStateChanged(EventArgs e)
        {
            // Minimizing this window re-enables the parent window and minimizes it as well. Any
            // other state disables the parent again, records the state and activates this window.
            if (this.WindowState == WindowState.Minimized)
            {
                OnimushaUICommon.WindowManager.EnableWindow(parentWindowHandle, true);
                OnimushaUICommon.WindowManager.ShowWindow(this.parentWindowHandle, OnimushaUICommon.WindowManager.Minimize);
            }
            else
            {
                OnimushaUICommon.WindowManager.EnableWindow(this.parentWindowHandle, false);
                this.m_windowState = this.WindowState;
                this.Activate();
            }
            base.OnStateChanged(e);
        }
        #endregion
    }
}
