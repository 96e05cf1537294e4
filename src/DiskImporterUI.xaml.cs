/*
 * Implements the import window that lists the video items on a selected disc or hard-disk drive,
 * previews them, and hands the checked items to a modal import progress window. Startup runs as a
 * chain: Loaded sets up bindings, timers and saved settings; ContentRendered starts a background
 * path check, which queues the destination list load on the UI thread, and that load continues
 * into LoadInitInfo, InitDVD and the drive scan. Selecting a drive opens it on a worker thread,
 * picks a BDJ or normal play dispatcher, and asks the importer wrapper to refresh its contents.
 * Item metadata then arrives through Update, is queued, is read one item at a time on background
 * threads, and is added to imageItems on the UI thread. A one-second timer moves the preview
 * display through the play dispatcher, and in HDD mode a two-second timer polls local drives for
 * arrival and removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Microsoft.VisualBasic.FileIO;
using FolderSelector;
using ExporterWrapper;
using ImporterWrapper;
using CommonWrapper;
using UICommon;
using Importer;

namespace Importer
{
public partial class DiskImporterUI : Window, DiscEventObserverRef, IDeviceObserverRef, IVolumeCallback
{
#region GUIディスプレイ用文字列定義
/// <summary>
/// HELP_ID and HELP_NAME are passed to the help viewer by btnHelp_Click and
/// btnHelpGetFocusOnCommand. The other constants in this region are resource keys that
/// stringLoader.GetString resolves to display text, and none of them is display text itself.
/// </summary>
private const string HELP_ID = "0120";
private const string HELP_NAME = "VCImporter";
private const string DISK_FREE_SPACE = "IMP_DI-01_RES_20";		//空き容量：{0}
private const string SELECTED_FILE_SUM = "IMP_DI-01A_RES_6";	//選択ファイル数合計：{0}　／　{1}　{2}
private const string ALL_FILE_SIZE = "IMP_DI-01_RES_16";		//全ファイルサイズ {0} ／ {1} 使用 {2}
private const string BUTTON_PLAY_TOOLTIP = "IMP_DI-01_TOOLTIP_29-1";
private const string BUTTON_PAUSE_TOOLTIP = "IMP_DI-01_TOOLTIP_29-2";
private const string BUTTON_SOUND_TOOLTIP = "IMP_DI-01_TOOLTIP_33-1";
private const string BUTTON_MUTING_TOOLTIP = "IMP_DI-01_TOOLTIP_33-2";
private const string OTHER_SELECT_TEXT = "IMP_DCF-01_RES_23";
private const string CANNOT_FIND_DRIVE = "IMP_DI-01_RES_7"; //ドライブ情報が見つからない場合の表示文字列
private const string HARD_DISK_DRIVE = "IMP_DI-01_RES_8-1";
private const string DVD_VIDEO = "IMP_DI-01_RES_8-2";
private const string DVD_VR1 = "IMP_DI-01_RES_8-3";
private const string DVD_VR2 = "IMP_DI-01_RES_8-4";
private const string HD_DISC = "IMP_DI-01_RES_8-5";
private const string AVCHD_FORMAT_DISC = "IMP_DI-01_RES_8-6";
private const string BDAV_FORMAT = "IMP_DI-01_RES_8-7";
private const string BDMV_FORMAT = "IMP_DI-01_RES_8-8";
private const string BDJ_FORMAT = "IMP_DI-01_RES_8-9";
/// <summary>
/// InitPrivateVariable loads this key once into strPlayTimeSource. The preview code then fills it
/// with the elapsed and total time, for example "00:01:05" and "00:12:40".
/// </summary>
private const string IMP_DCF_03_RES_4 = "IMP_DCF-03_RES_4"; 					// {0} / {1}
private const string IMP_DI_01_RES_40_1 = "IMP_DI-01_RES_40-1";                 // ディスクが著作権保護されています
private const string IMP_DI_01_RES_40_2 = "IMP_DI-01_RES_40-2";                 // 対象素材がません
private const string IMP_DI_01_RES_40_3 = "IMP_DI-01_RES_40-3";                 // Standby状態
private const string IMP_DI_01_RES_40_4 = "IMP_DI-01_RES_40-4";                 // ManualLoading状態
/// <summary>
/// Used for items that have no title. The normal path fills it with the item's device index plus
/// one as four digits, and the BDJ path fills it with the running counter imgItemBDJIndex.
/// </summary>
private const string IMP_DI_01A_RES_7_2 = "IMP_DI-01A_RES_7_2";                 // Title {0}

#endregion
    /// <summary>
    /// CreateNewFolder refuses a destination when the joined path of folder, backslash and new name
    /// has this many characters or more.
    /// </summary>
    private const uint MAXPATH = 248;
    
    /// <summary>
    /// Initial window size, applied by the constructor after InitializeComponent.
    /// </summary>
    private const int WIDTH = 800;
    private const int HEIGHT = 568;
    
    /// <summary>
    /// Volume range of the slider. callNotifyVolumeChange clamps volume changes that come from the
    /// player to these bounds, so 130 becomes 100 and -5 becomes 0.
    /// </summary>
    private const int MIN_VOLUME_VALUE = 0;
    private const int MAX_VOLUME_VALUE = 100;
    /// <summary>
    /// Arrow-key and page steps of the volume slider, set in LoadInitInfo.
    /// </summary>
    private const int SLIDER_SMALL_CHANGE = 1;
    private const int SLIDER_LARGE_CHANGE = 10;
    /// <summary>
    /// Pixel width that GetMovieName fits a title into, measured with GetCharWidth in the
    /// destination combo's font.
    /// </summary>
    private const int MOVIENAMEWIDTH = 270;

    /// <summary>
    /// TrimEnd takes this string as a char array, so btnBeginImport_Click strips every trailing dot
    /// and space from the new folder name.
    /// </summary>
    private const string strBlankPoint = ". ";
#region Bdj Flags definitions
    /// <summary>
    /// Property ids passed to discImporter.GetContentsStringValue to read one value of an item by
    /// its index. Each call returns the value as a string, and the callers parse it themselves.
    /// </summary>
    private const int ObjectName = -3;
    private const int CreatedDateTime = 301;
    private const int FileName = 500;
    private const int Size = 400;													// Bdj Size
    
    private const int AudioCodec = 108;
    private const int VideoCodec = 109;
    private const int Duration = 401;												// Bdj Duration
    private const int SubTitle = 211;												// Bdj Title
    private const int CoverArt = 504;
    
    
    /// <summary>
    /// Further property ids: the DVD title-set number, the program number, and the in-time offset
    /// of an item. The in-time offset is added to every preview position before seeking.
    /// </summary>
    private const int DvdVideoTitle = 11227;											// Dvd Title Set Number
    private const int DvdVideoChapter = 11228;											// Dvd Program Number
    private const int ContentInTimes = 11229;
#endregion

    /// <summary>
    /// When the importer was started by the PMB operator, a destination whose FolderLevel is below
    /// this value forces the create-new-folder box on and clears isPMBSupportedPath.
    /// </summary>
    private const int PMB_FOLDER_MIN_LEBEL = 3;

    //動画ファイルを保存する一時フォルダのフォルダ名
    private const string sonyTempFolderName = "PELVOVAN VP Utilities\\Importer\\";
    /// <summary>
    /// OnClosing joins one of these suffixes to the user temp path and the temp folder name. The
    /// suffix that matches DiscHDDType picks the folder that is deleted.
    /// </summary>
    private const string Disc = "DVD";
    private const string HDD = "HDD";

    //プレビューシークバー用Timer
    private System.Timers.Timer aTimer = null;
    //デバイス抜き差し検出用Timer
    private System.Timers.Timer deviceDetectTimer = null;
    //HDDの場合で、ローカルドライブにあるデバイスの名前と状態を格納するHashtable
    private Dictionary<string, bool> localDrivesInfo = null;
    //取りこみ元ディスク一覧のデータバインディング格納変数
    private Binding DiskImageList = null;
    //表示文字列ローダ
    private StringLoader stringLoader = null;
    //取りこみ元ディスク一覧
    private SourceDrives sourceDrives = null;
    //表示したいImporterの向きを表す変数
    private OnimushaModule DiscHDDType = OnimushaModule.HDD;
    //ImporterのdllをラップしたWrapperのクラスのインスタンス
    private IDiscImporterWrapper discImporter = null;
    /// <summary>
    /// Created together with discImporter in InitDVD. The device poll uses it only to read the
    /// display name of a drive it has found.
    /// </summary>
    private ExporterWrapper.CIDiscExporterWrapper discExporter = null;
    //取りこみ先フォルダー選択ダイアログ表示用クラス
    private FolderSelector.FolderSelectorProxy folderSelector = null;
    //ウィンドウメッセージの受信用クラス
    private CVirtualWndWrapper virtualWnd = null;
    //取り込み先フォルダー一覧読み出し用クラス
    private LoadDestinationFolders loadDestinationFolders = null;
    //取り込み進捗表示用ウィンドウあのクラス
    private DiskImportingProgressUI myDiskImportingProgressUI = null;
    /// <summary>
    /// Shown in lstImageView through the binding made in DiskImporterUI_Loaded. Selection counts,
    /// sizes and non-BDJ import lists are all computed from this collection. For BDJ discs the same
    /// list is also given to bdjparser through SetInnerImageList.
    /// </summary>
    private BDJDataCollection.ImageList imageItems = new BDJDataCollection.ImageList();
    
    //プレビュー用Hostの生成に使うクラス
    private CPreviewHwndHost host = null;
    //BDJ用の再生対象ファイル解析用クラス
    private BDJDataCollection.BDJXmlParser bdjparser = null;

    //再生方法の共通部分を抽象化したクラスインスタンス
    private IPlayDispatcher playDispatcher = null;

    //ミュート時の参照変数
    private int m_Muting = 0;
    //項目数合計参照変数
    private int m_TotalItemsSum = 0;
    //選択項目数参照変数
    private int m_SelectItemsSum = 0;
    /// <summary>
    /// These fields are static, so every instance shares the last list style and GridView captured
    /// by the view-mode methods.
    /// </summary>
    private static Style listViewStyle = null;
    private static GridView gv = null;
    //プレビュー対象ファイルのインデックス参照変数
    private int m_CurrentPreviewIndex = 0;    
    //ボリューム位置参照変数
    private int m_Volume = MAX_VOLUME_VALUE;
    //選択項目数バイトサイズ参照変数
    private double m_SelectItemsSize = 0.0f;
    //動画ファイルの全体バイト数
    private double m_TotalItemsSize = 0;
    //フォルダー作成のチェックボックス情報受け渡し参照変数
    private int m_IsCreateFolder = 1;
    //写真を常に取り込むのチェックボックス情報受け渡し参照変数
    private int m_IsImportAllPictures = 1;
    //取込み済みファイルを除くチェックボックス情報受け渡し参照変数
    private int m_IsDontImportTwice = 1;
    //取り込みをキャンセルしたとき、取込み済みファイルを除くチェックボックス情報受け渡し参照変数
    private int m_IsLeaveContentsWhenCancel = 1;
    //取り込み先フォルダーListの選択インデックス保存変数
    private int m_ComboBoxCurrentIndex = 1;

    //詳細表示時の列幅計算用
    private int ColumnWidth = 405;
    /// <summary>
    /// Layout figures for the detail-mode column handlers, used together with ColumnWidth: a row
    /// counts as 25 px high, the controls outside the list as 401 px, and a vertical scroll bar as
    /// 17 px wide.
    /// </summary>
    private int ScrollBarWidth = 17;
    private int ItemHeight = 25;
    private int OtherControlsHeight = 401;

    //取り込み元ドライブの表示名
    private string strImportedDriveVolume = string.Empty;
    //取り込み先に残す空き容量(MB)
    private double m_ReservedDiskSize = 512d;

    //全ての静止画像を読み込む
    private bool isImportAllPictures = false;
    //取込み済みファイルを除くチェックボックス選択可否判定
    private bool isDontImportTwice;
    //読み込み中画面見えるかクラス
    private bool isWaitingView = false;
    //リストの読み込みが完了の判定
    private bool isGetListComplete = false;
    //スライダー初期化中
    private bool isInitSlider = false;
    //プレビューControlHost初期化完了
    private bool isInitHost = false;
    //プレビュー画像の再生時長文字列
    private String strPreviewDuration;
    //選択されたドライブのパス情報の受け渡し参照変数
    private String strSourceDrive;
    //取り込み先フォルダーのパス情報の受け渡し参照変数
    private String strDestinationFolder;
    //プレビュー履歴の再生時間
    private string strPlayTimeSource;
    //プレビューの開始時刻
    private long m_PreviewPos = 0;
    //プレビューの再生時刻
    private long m_PreviewDuration;
    //プレビューの最後でPlayボタン押した時の認識フラグ
    private bool m_IsLastFileTail = false;
    //動画ファイルを保存する一時フォルダのパス
    private String sonyTempPath;
    //デバイスブロックが存在するか
    private bool m_IsCopyProtection = false;
    /// <summary>
    /// The selected drive path is copied here before the drive worker starts. SelectDiscDriveFun
    /// reads this field instead of the combo box, which belongs to the UI thread.
    /// </summary>
    private string m_StrSelectComboItem = "";

    /// <summary>
    /// A worker thread fills these item values in UpdateImageInfoThreadFun. UpdateLoadedImageInfo
    /// reads them back on the UI thread while that worker is blocked in Dispatcher.Invoke.
    /// </summary>
    private string m_strTitle;
    private string m_strSize;
    private string m_strDuration;
    private string m_strCreateDate;
    private string m_strImagePath;

    /// <summary>
    /// The title-set number, program number and in-time offset of the item being loaded. They stay
    /// strings until UpdateLoadedImageInfo parses them.
    /// </summary>
    private string m_strVideoTitle;
    private string m_strVideoChapter;
    private string m_strTimes;
    /// <summary>
    /// BDJava marks a BDMV disc whose BDJ description was found and whose parser initialised. It
    /// selects BDJPlayDispatcher and the BDJ branches that load items and build the import list.
    /// </summary>
    enum DiscType
    {
    	BDJava, Others
    }
    /// <summary>
    /// Reset to Others on every drive change. Only CallSelectDiscDriveDlgtFun sets it to BDJava,
    /// after the parser has initialised.
    /// </summary>
    private DiscType bdType = DiscType.Others;

    //ドライブ情報読み出しThread
    private Thread threadSelectDiscDrive = null;
    /// <summary>
    /// The head entry of the metadata queue as taken by the worker: the file name from the event
    /// and the item index, or -1 before the first entry.
    /// </summary>
    private string m_FileName = "";
    private int m_ProgressIndex = -1;
    /// <summary>
    /// True until the first drive list is shown. dlgtLoadedDrives clears it; in HDD mode it also
    /// takes the first drive snapshot and starts the poll timer, which happens once per window.
    /// </summary>
    private bool bInitStartDeviceTimer = true;
    
    //動画再生写真表示ステータス
    private String GET_LIST_COMPLETE = "GetListComplete";
    
    //動画メタ情報受け取り/更新用変数
    private ArrayList m_FileNameList = new ArrayList();
    /// <summary>
    /// UpdateImageInfoThreadFun starts one worker per queued event. This mutex lets the workers
    /// take the queue head one at a time, so entries are handled in the order they were queued even
    /// if the threads run out of order.
    /// </summary>
    private Mutex m_LoadImageInfoMutex = new Mutex();
    
    /// <summary>
    /// True while the preview is playing. btnPlay_Click uses it to choose between pausing and
    /// starting. The timer and the list handlers check playStatus instead.
    /// </summary>
    private bool isPlay = false;
    
    //手作業設定flag
    private bool IsChangedManually = false;

    //ファイル名のソート用リストビューヘッダー変数
    private GridViewColumnHeader _lastHeaderClicked = null;
    /// <summary>
    /// Direction applied by the last header click. Clicking the same header again reverses it.
    /// </summary>
    private ListSortDirection _lastDirection = ListSortDirection.Ascending;

    //取り込み指定フォルダ名
    private string deviceDisk;
    //起動モジュールを判断するフラグ
    private bool isAutoPlay = false;
    /// <summary>
    /// Static fields written through the public static properties near the end of the class. After
    /// an import that did not finish, btnBeginImport_Click replays a drive removal held in
    /// deviceDeletedName, and bNormalCancel with bReLoadUI decides between restoring the preview
    /// and rebuilding the drive list.
    /// </summary>
    private static string deviceDeletedName = null;
    //再描画
    private static bool bReLoadUI = false;
    private static bool bNormalCancel = false;
    //sizeChange
    private WindowState m_windowState;
 
    /// <summary>
    /// False in HDD mode. It is passed to the wrapper's drive-list and disc-type calls.
    /// </summary>
    private bool isDisk = true;
/// <summary>
/// Type of the last drive queried. The drive scan worker writes each scanned drive's type here, and
/// the drive-selection worker then stores the selected drive's type. That type picks the importer,
/// the progress window mode and the registry section. It starts as HD_DISC.
/// </summary>
dvdDiscType discType = dvdDiscType.HD_DISC;

    /// <summary>
    /// Handle of the window that OnStateChanged enables, disables or minimises. It stays zero until
    /// ParentWindowHandle is set.
    /// </summary>
    private IntPtr parentWindowHandle = IntPtr.Zero;

    /// <summary>
    /// False when the PMB depth rule forced the create-folder box on. LoadInitInfo checks this
    /// after restoring the saved value, so the forced check is not undone.
    /// </summary>
    private bool isPMBSupportedPath = true;

    /// <summary>
    /// True except while the Next button is being handled. At the last item, PlayNext reads it to
    /// tell a button press, which does nothing, from the end of playback, which pauses and marks
    /// the tail.
    /// </summary>
    private bool isAutomaticLast = true;

    /// <summary>
    /// The timer, the list selection handler and the navigation buttons all branch on this state.
    /// With PLAY, playback resumes after a seek or a new selection; with PAUSE or STOP, the player
    /// is left paused at the new position.
    /// </summary>
    private PlayStatus playStatus = PlayStatus.STOP;
    /// <summary>
    /// Current view mode. New items take it as their SpecialFeatures, and the column-size handlers
    /// size the columns by it.
    /// </summary>
    private BDJDataCollection.SpecialFeatures imgMode = BDJDataCollection.SpecialFeatures.SF_THUMBNAIL;
    /// <summary>
    /// Counter for default BDJ titles. It is reset to 0 whenever a BDJ disc is opened, so the first
    /// untitled play unit is numbered 0001.
    /// </summary>
    private int imgItemBDJIndex = 0;

    /// <summary>
    /// In-time offset of the selected item, parsed from its InTimes string, or 0 when that string
    /// is empty. It is added to positions passed to SetPreviewPos, and NormalPlayDispatcher
    /// subtracts it again when reading the position, so displayed time starts at 0.
    /// </summary>
    private long inTimes = 0;



#region ImporterUI construct & eventHander

    /// <summary>
    /// Creates the message-window wrapper and registers this window as its observer, so the
    /// wrapper's notifications reach this window. In HDD mode it also turns isDisk off and creates
    /// the dictionary that holds the drive snapshot for the poll timer.
    /// </summary>
    public DiskImporterUI(OnimushaModule disctype)
    {        
    	InitializeComponent();
        this.DiscHDDType = disctype;
        virtualWnd = new ImporterWrapper.CVirtualWndWrapper();
        virtualWnd.CreateMyWindow();
        virtualWnd.AttachObserver(this);

        if (DiscHDDType ==  OnimushaModule.HDD) 
        {
            isDisk = false;
            localDrivesInfo = new Dictionary<string, bool>();
        }
        

        Height = HEIGHT;
        Width = WIDTH;
    }
    
    private void DiskImporterUI_Loaded(object sender,RoutedEventArgs e)
    {
        // Both collections are bound by reference here. Later code changes imageItems and
        // sourceDrives in place rather than replacing them, so the bindings keep working.
        DiskImageList = new Binding();
        DiskImageList.Source =imageItems;
        BindingOperations.SetBinding(lstImageView, ListView.ItemsSourceProperty, DiskImageList); 
        sourceDrives = new SourceDrives();        
        Binding listBinding = new Binding();
        listBinding.Source = sourceDrives;
        BindingOperations.SetBinding(cboSourceDrive, ComboBox.ItemsSourceProperty, listBinding);
        // Create a timer with a one second interval.
        aTimer = new System.Timers.Timer();
        // Hook up the Elapsed event for the timer. 
        aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
        // Elapsed fires on a thread-pool thread, so OnTimedEvent marshals to the UI thread before
        // touching controls.
        aTimer.Interval = 1000;

        // Started only in HDD mode, after dlgtLoadedDrives has taken the first snapshot. Each tick
        // stops the timer and the poll thread starts it again when it finishes, so two polls never
        // overlap.
        deviceDetectTimer = new System.Timers.Timer();
        deviceDetectTimer.Elapsed += new ElapsedEventHandler(OnDeviceDetectedTimedEvent);
        deviceDetectTimer.Interval = 2000;

        this.stringLoader = (StringLoader)((ObjectDataProvider)Application.Current.Resources["StringLoaderKey"]).Data;
        // The controls stay disabled until ContinueContentRendered, which runs after the
        // destination list has loaded.
        txtImageView.Visibility = Visibility.Collapsed;
        lstImageView.Visibility = Visibility.Visible;
        this.chkImportAllPictures.IsEnabled = false;
        this.chkDontImportTwice.IsEnabled = false;
        this.cboSourceDrive.IsEnabled = false;
        this.cboDestinationFolder.IsEnabled = false;
        this.chkIsGreateNewFolder.IsEnabled = false;
        this.btnTrumpet.IsEnabled = false;
        this.sliderVolume.IsEnabled = false;
        this.lstImageView.IsEnabled = false;
        // InitPrivateVariable must run before the XML block below, because it sets strSourceDrive
        // from the registry or the import XML.
        InitPrivateVariable();
        // Runs before discImporter exists. With isGetListComplete still false,
        // UpdateSelectItemsInfo takes the branch that only formats the size text and makes no
        // importer call.
        UpdateSelectItemsInfo();

        // With an import XML, the drive and the new folder name are preset from it. The drive is
        // matched again against the scanned list in dlgtLoadedDrives.
        if (ImportXmlParser.Parser != null && !string.IsNullOrEmpty(strSourceDrive))
        {
            cboSourceDrive.SelectedItem = strSourceDrive;
            if (!string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
            {
                txtNewFolderName.Text = ImportXmlParser.Parser.FolderName;
            }
        }
    }

    private void DiskImporterUI_ContentRendered(object sender, EventArgs e)
    {
        // Moves the destination path check to a background thread. The rest of the startup chain
        // continues from CheckPathThread through DestinationFolderLoader.
        try
        {
            CheckPath();
        }
        catch
        {
        }
    }
    private void ContinueContentRendered()
    {
        // Reached from the finally block of DestinationFolderLoader, so it also runs when loading
        // the destination list failed. InitDVD must come before SetFlags and LoadedDrives, because
        // it creates the discImporter that both of them use.
        this.cboSourceDrive.IsEnabled = true;
        this.cboDestinationFolder.IsEnabled = true;
        this.chkIsGreateNewFolder.IsEnabled = true;
        this.btnTrumpet.IsEnabled = true;
        this.sliderVolume.IsEnabled = true;
        this.lstImageView.IsEnabled = true;
        lblWaitingMode.Visibility = Visibility.Visible;
        LoadInitInfo();
        InitDVD();
        discImporter.SetFlags(powerStatus.WORKING);

        LoadedDrives();

    }

    //取りこみ元ドライブ一覧を別Threadで読み込む
    private void LoadedDrives()
    {
        // The collection is cleared on the UI thread before the scan, and dlgtLoadedDrives then
        // merges the scan results into the empty list.
        sourceDrives.Clear();
        Thread loadThread = new Thread(new ThreadStart(LoadDrivesThreadFunc));
        loadThread.Start();
    }

    private delegate void dldlgtLoadedDrives(ArrayList driveLetters, ArrayList driveLabels);
    /// <summary>
    /// Keeps only the drives that match the window mode: an HDD window keeps DVD_HDD_DISC and
    /// HDD_DISC, and a Disc window keeps every other type. For example, a drive reported as
    /// AVCHD_DISC is kept for a Disc window and dropped for an HDD window. A:\ and B:\ are skipped
    /// without querying their type. An exception leaves the combo empty until the next scan.
    /// </summary>
    private void LoadDrivesThreadFunc()
    {
        try
        {
            ArrayList driveLetters = new ArrayList();
            ArrayList driveLabels = new ArrayList();
            ArrayList targetLetters = new ArrayList();
            ArrayList targetLabels = new ArrayList();
            discImporter.GetDiscDriveList(driveLetters, driveLabels, isDisk);
            for (int index = 0; index < driveLetters.Count; index++)
            {
                string driveLetter = driveLetters[index].ToString();
                if (driveLetter != "A:\\" && driveLetter != "B:\\")
                {
                    discType = discImporter.GetDiscType(driveLetter, isDisk);
                    if (discType == dvdDiscType.DVD_HDD_DISC && DiscHDDType == OnimushaModule.HDD)
                    {
                        targetLetters.Add(driveLetters[index]);
                        targetLabels.Add(driveLabels[index]);
                    }
                    else if (discType != dvdDiscType.DVD_HDD_DISC && discType != dvdDiscType.HDD_DISC && DiscHDDType == OnimushaModule.Disc)
                    {
                        targetLetters.Add(driveLetters[index]);
                        targetLabels.Add(driveLabels[index]);
                    }
                    else if (discType == dvdDiscType.HDD_DISC && DiscHDDType == OnimushaModule.HDD)
                    {
                        targetLetters.Add(driveLetters[index]);
                        targetLabels.Add(driveLabels[index]);
                    }
                }
            }
            // BeginInvoke hands both lists to the UI thread, because sourceDrives is bound to the
            // combo box and is changed only there.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new dldlgtLoadedDrives(dlgtLoadedDrives), targetLetters, targetLabels);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Merges the scanned drives into sourceDrives without duplicates, adds a "drive not found"
    /// placeholder when nothing is listed, and reselects the last-used drive or else the first one.
    /// Setting SelectedIndex raises cboSourceDrive_SelectionChanged, which opens that drive.
    /// </summary>
    private void dlgtLoadedDrives(ArrayList driveLetters, ArrayList driveLabels)
    {
        try
        {
            for (int index = 0; index < driveLetters.Count; index++)
            {
                bool isExist = false;
                if (cboSourceDrive.Items.Count > 0)
                {
                    for (int i = 0; i < sourceDrives.Count; i++)
                    {
                        if (driveLetters[index].Equals(sourceDrives[i].Drive))
                        {
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    SourceDrive newInstance = new SourceDrive();
                    newInstance.Drive = driveLetters[index].ToString();
                    newInstance.DriveVolumn = driveLabels[index].ToString();
                    sourceDrives.Add(newInstance);
                }
            }

            // The placeholder uses the same resource text for drive and label. Other methods
            // recognise it by comparing DriveVolumn with that text. The return below still runs
            // the finally block.
            if (cboSourceDrive.Items.Count < 1)
            {
                SourceDrive noneInstance = new SourceDrive();
                noneInstance.Drive = stringLoader.GetString(CANNOT_FIND_DRIVE);
                noneInstance.DriveVolumn = stringLoader.GetString(CANNOT_FIND_DRIVE);
                sourceDrives.Add(noneInstance);
                cboSourceDrive.SelectedIndex = 0;
                return;
            }

            //前回選択したドライブを選択
            if (cboSourceDrive.Items.Count > 0)
            {
                // strSourceDrive comes from the registry, the import XML or the last successful
                // import. If that drive is no longer listed, the first entry is selected.
                bool isSelected = false;
                for (int i = 0; i < cboSourceDrive.Items.Count; i++)
                {
                    string drive = (cboSourceDrive.Items[i] as SourceDrive).Drive;
                    if (drive.Equals(strSourceDrive))
                    {
                        cboSourceDrive.SelectedIndex = i;
                        isSelected = true;
                        break;
                    }
                }
                if (!isSelected)
                {
                    cboSourceDrive.SelectedIndex = 0;
                }
            }

            // Reapplies the view mode of the current items so their templates match. The first
            // item's SpecialFeatures decides for all of them.
            isWaitingView = false;
            BDJDataCollection.ImageList items = ImageItems;
            if (items.Count > 0)
            {
                txtImageView.Visibility = Visibility.Collapsed;
                lstImageView.Visibility = Visibility.Visible;
                switch (items[0].SpecialFeatures)
                {
                    case BDJDataCollection.SpecialFeatures.SF_LIST:
                        ListMode();
                        break;
                    case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
                        ThumbnailMode();
                        break;
                    case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                        DetailMode();
                        break;
                }
            }
        }
        catch
        {
            return;
        }
        finally
        {
            // The snapshot maps each drive name to its ready state, with CD-ROM drives always
            // stored as true. newDeviceDetectedThreadFunc compares every later poll against it.
            if (bInitStartDeviceTimer)
            {
                bInitStartDeviceTimer = false;
                if (DiscHDDType == OnimushaModule.HDD)
                {
                    try
                    {
                        DriveInfo[] wLocalDrives = System.IO.DriveInfo.GetDrives();
                        foreach (System.IO.DriveInfo tempDrive in wLocalDrives)
                        {
                            if (tempDrive.DriveType == DriveType.CDRom)
                            {
                                localDrivesInfo.Add(tempDrive.Name, true);
                            }
                            else
                            {
                                localDrivesInfo.Add(tempDrive.Name, tempDrive.IsReady);
                            }
                        }
                        deviceDetectTimer.Start();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
     
    private void DiskImporterUI_Unloaded(System.Object sender, RoutedEventArgs e)
    {

    }
#endregion
#region DiskImporterUI Methods
    /// <summary>
    /// Reads saved settings from the registry section of the window mode; mute, volume and reserved
    /// size always come from the Common section. An import XML then overrides folder creation,
    /// picture import, source and destination, and forces the skip-imported option to 0. A setting
    /// that is not present keeps its field default. A present value that is not a number makes
    /// int.Parse or double.Parse throw out of this method.
    /// </summary>
    private void InitPrivateVariable()
    {
        String muting=null;
        String volume=null;
        String createFolder=null;
        String importAllPictures=null;
        String dontImportTwice=null;
        String sourceDrive=null;
        String destinationFolder=null;
        String leaveContentsWhenCancel=null;
        String reservedDiskSize=null;
        if (DiscHDDType == OnimushaModule.HDD)
        {
            muting = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Muting.ToString());
            volume = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Volume.ToString());
            createFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.CreateFolder.ToString());
            importAllPictures = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.ImportAllPictures.ToString());
            dontImportTwice = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.DontImportTwice.ToString());
            sourceDrive = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.SourceDrive.ToString());
            destinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.DestinationFolder.ToString());
            leaveContentsWhenCancel = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
            reservedDiskSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.ReservedDiskSize.ToString());
        }
        else if (DiscHDDType == OnimushaModule.Disc)
        {
            muting = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Muting.ToString());
            volume = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Volume.ToString());
            createFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.CreateFolder.ToString());
            importAllPictures = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.ImportAllPictures.ToString());
            dontImportTwice = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.DontImportTwice.ToString());
            sourceDrive = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.SourceDrive.ToString());
            destinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.DestinationFolder.ToString());
            leaveContentsWhenCancel = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
            reservedDiskSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.ReservedDiskSize.ToString());
        }
if (ImportXmlParser.Parser != null)
{
ImportXmlParser parser = ImportXmlParser.Parser;
if (!string.IsNullOrEmpty(parser.CreateNewFolder)) createFolder = parser.CreateNewFolder;
if (!string.IsNullOrEmpty(parser.ImportAllPhoto)) importAllPictures = parser.ImportAllPhoto;
if (!string.IsNullOrEmpty(parser.SourcePath)) sourceDrive = parser.SourcePath;
if (!string.IsNullOrEmpty(parser.DestinationPath)) destinationFolder = parser.DestinationPath;
// When an import XML is present, SaveLastSetInfo does not write DontImportTwice, so this forced 0
// never replaces the value stored in the registry.
dontImportTwice = "0";
}
        // Stored flags are 1 for on; LoadInitInfo treats any other number as off.
        if (muting != null)
        {
            m_Muting = int.Parse(muting);
        }
        if (volume != null)
        {
            m_Volume = int.Parse(volume);
        }

        if (createFolder != null)
        {
            m_IsCreateFolder = int.Parse(createFolder);
        }
        if (importAllPictures != null)
        {
            m_IsImportAllPictures = int.Parse(importAllPictures);
        }
        if (dontImportTwice != null)
        {
            m_IsDontImportTwice = int.Parse(dontImportTwice);
        }
        if (sourceDrive != null)
        {
            strSourceDrive = sourceDrive;
        }
        if (destinationFolder != null)
        {
            strDestinationFolder = destinationFolder;
        }
        if (leaveContentsWhenCancel != null)
        {
            m_IsLeaveContentsWhenCancel = int.Parse(leaveContentsWhenCancel);
        }
        if (reservedDiskSize != null)
        {
            // Reserved free space in MB. CheckDiskSpace multiplies it by 1024*1024 before
            // comparing with bytes.
            m_ReservedDiskSize = double.Parse(reservedDiskSize);
        }
        // Cached once here. The preview code formats the elapsed and total time into it many
        // times.
        strPlayTimeSource = stringLoader.GetString(IMP_DCF_03_RES_4);
    }

    private bool InitDVD()
    {
        // Creates the importer and exporter wrappers. Returns false if either constructor throws.
        try
        {
            discImporter = new IDiscImporterWrapper();
            discExporter = new CIDiscExporterWrapper();
            return true;
        }
        catch
        {
            return false;
        }
    }

    //プレビュー用Hostをborderへはめ込む
    private bool SetPlayWindow()
    {
        // Creates the preview host at the border's position relative to the parent element and
        // with the border's size, and puts it into the border. It then connects the host to
        // discImporter and to this window as volume callback, and pushes the saved volume and mute
        // state into the host's volume control. An exception is shown to the user and returns
        // false, and CallSelectDiscDriveDlgtFun then skips attaching the observer.
        try
        {
            int previewWidth = (int)borderPlayWindow.ActualWidth;
            int previewHeight = (int)borderPlayWindow.ActualHeight;
            Point previewPoint = borderPlayWindow.TranslatePoint(new Point(0, 0), this.Parent as UIElement);
            host = new CPreviewHwndHost((int)previewPoint.X, (int)previewPoint.Y, previewWidth, previewHeight);

            host.SetDVDFlags(true);
            borderPlayWindow.Child = host;
            host.SetManagedClass(discImporter);
            host.SetWindowToHandler();
            host.SetVolumnCallback(this);
            host.pVolumeControl.SetVolume(m_Volume);
            if (m_Muting == 1)
            {
                host.pVolumeControl.SetMute(true);
            }
            else
            {
                host.pVolumeControl.SetMute(false);
            }
            return true;
        }
        catch (System.Exception ex)
        {
            OnimushaUICommon.MessageBox.Show(ex.Message.ToString(), MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }
    }

    //プレビュー再生
    private bool VideoPlay()
    {
        // Starts the item at index 0 and shows the playing icon when Play succeeds. A true result
        // means only that nothing threw, not that playback started.
        try
        {
            discImporter.SetCurrentFile(0);
            if (discImporter.Play())
            {
                imgPausedStatus.Visibility = Visibility.Hidden;
                imgPlayingStatus.Visibility = Visibility.Visible;
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    //初期化情報設定
    private bool LoadInitInfo()
    {
        try
        {
            // isInitSlider stays raised while the slider is set, so sliderVolume_ValueChange
            // ignores this change and does not unmute or push the volume to the player.
            isInitSlider = true;

            //ボリューム
            sliderVolume.Minimum = MIN_VOLUME_VALUE;
            sliderVolume.Maximum = MAX_VOLUME_VALUE;
            sliderVolume.SmallChange = SLIDER_SMALL_CHANGE;
            sliderVolume.LargeChange = SLIDER_LARGE_CHANGE;
            sliderVolume.Value = m_Volume;
            if (m_Muting == 1)
            {
                imageMuting.Visibility = Visibility.Visible;
                imageSpeaker.Visibility = Visibility.Collapsed;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
            }
            else
            {
                imageMuting.Visibility = Visibility.Collapsed;
                imageSpeaker.Visibility = Visibility.Visible;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
            }
            //フォルダー作成チェックボックス
            if (m_IsCreateFolder == 1)
            {
                chkIsGreateNewFolder.IsChecked = true;
            }
            else
            {
                chkIsGreateNewFolder.IsChecked = false;
            }
            //取込み済みファイルを除くチェックボックス
            if (m_IsDontImportTwice == 1)
            {
                chkDontImportTwice.IsChecked = true;
            }
            else
            {
                chkDontImportTwice.IsChecked = false;
            }
            //写真を常に取り込むチェックボックス
            if (m_IsImportAllPictures == 1)
            {
                chkImportAllPictures.IsChecked = true;
            }
            else
            {
                chkImportAllPictures.IsChecked = false;
            }
            isInitSlider = false;

            // Applied after the saved value, so a path the PMB rule rejected keeps the
            // create-folder box checked.
            if (!isPMBSupportedPath)
            {
                chkIsGreateNewFolder.IsChecked = true;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    //送りファィル先一覧ファイル表示
    private bool DestinationFolderLoader()
    {
        // Builds the destination list in this order: Pictures and Videos when the special folders
        // are found, then the watched folders, then the "Other" entry. The "Other" entry must stay
        // last, because cboDestinationFolder_SelectionChanged treats the last index as the folder
        // picker.
        try
        {
            //取り込み先フォルダーListをデータバインディング
            loadDestinationFolders = new LoadDestinationFolders();
            Binding destinationBinding = new Binding();
            destinationBinding.Source = loadDestinationFolders;
            BindingOperations.SetBinding(cboDestinationFolder, ComboBox.ItemsSourceProperty, destinationBinding);

            //フォルダ検索プロセス開始
            FetchSpecialFolder fetcher = new FetchSpecialFolder();
            if (fetcher.FetchSpecialFolderInfo())
            {
                loadDestinationFolders.Add(new LoadDestinationFolder(fetcher.PICTUREFOLDERNAME, fetcher.PICTUREFOLDERPATH, fetcher.PICTUREICON));//ピクチャフォルダ
                loadDestinationFolders.Add(new LoadDestinationFolder(fetcher.VIDEOFOLDERNAME, fetcher.VIDEOFOLDERPATH, fetcher.VIDEOICON));//ムービーフォルダ
            }

            //フォルダ監視マネージャから監視しているフォルダ一覧を取得してコンボボックスにセット
            ArrayList folderArray = FolderWatcherMananger.GetWatchedFolder();
            foreach (Object folder in folderArray)
            {
                string path = folder as string;
                LoadDestinationFolder wFolder = new LoadDestinationFolder(path, path, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(path, false).ToBitmap()));
                wFolder.IsWatched = true;
                loadDestinationFolders.Add(wFolder);
            }

            loadDestinationFolders.Add(new LoadDestinationFolder(stringLoader.GetString(OTHER_SELECT_TEXT), "", null));//その他に設定



            //選択位置
            int itemCount = cboDestinationFolder.Items.Count;
            //前回の紐付けおよび位置設定
            if (strDestinationFolder != null)
            {
                IEnumerator Instances = loadDestinationFolders.GetEnumerator();
                int checkIndex = -1, instanceIndex = -1;
                while (Instances.MoveNext())
                {
                    instanceIndex++;
                    LoadDestinationFolder instance = (LoadDestinationFolder)Instances.Current;
                    // Paths match ignoring case and surrounding spaces, so "d:\video " matches
                    // "D:\Video".
                    if (strDestinationFolder.Trim().ToUpper().Equals(instance.Path.Trim().ToUpper()))
                    {
                        checkIndex = instanceIndex;
                        break;
                    }
                }
                if (checkIndex == -1)
                {
                    // A last-used folder not in the list is inserted just before "Other…". itemCount
                    // was read before that entry was added, so the insert index and the selected
                    // index are computed with itemCount as it was at that point.
                    loadDestinationFolders.Insert(itemCount - 1, new LoadDestinationFolder(strDestinationFolder, strDestinationFolder, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(strDestinationFolder, false).ToBitmap())));
                    if (OnimushaUICommon.DiskInfoManager.PathExists(strDestinationFolder))
                    {
                        cboDestinationFolder.SelectedIndex = itemCount - 1;
                        m_ComboBoxCurrentIndex = itemCount - 1;

                    }
                    else
                    {
                        // A last-used folder that no longer exists stays in the list but is not
                        // selected. m_ComboBoxCurrentIndex starts at 1, the second entry.
                        cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                    }
                }
                else
                {
                    cboDestinationFolder.SelectedIndex = checkIndex;
                    m_ComboBoxCurrentIndex = checkIndex;
                }

            }
            else
            {
                cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
            }
            
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            ContinueContentRendered();
        }

    }

    private delegate bool delegateDestinationFolderLoader();
    /// <summary>
    /// Runs PathExists for the saved destination on this background thread, then queues
    /// DestinationFolderLoader on the UI thread with Send priority.
    /// </summary>
    private void CheckPathThread()
    {
        try
        {
            OnimushaUICommon.DiskInfoManager.PathExists(strDestinationFolder);
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new delegateDestinationFolderLoader(DestinationFolderLoader));
        }
        catch
        {
        }
    }
    private void CheckPath()
    {
        try
        {
            Thread TheThread = new Thread(CheckPathThread);
            // Marked as a background thread, so it does not keep the process alive if the window
            // closes first.
            TheThread.IsBackground = true;
            TheThread.Priority = ThreadPriority.Normal;
            TheThread.Start();
        }
        catch
        {
        }
    }


    //再生位置変化時　Eventハンドラ
    private void OnTimedEvent(object source, EventArgs e)
    {
        ShowPriviewPos();
    }
    private delegate void UpdateShowPreviewPos();
    //再生位置を表示
    private void ShowPriviewPos() 
    {
        // Invoke runs UpdatePriviewPos on the UI thread, where it may touch controls, and blocks
        // the timer thread until it is done.
        Dispatcher.Invoke(DispatcherPriority.Send, new UpdateShowPreviewPos(UpdatePriviewPos));       
    }
    private void UpdatePriviewPos()
    {

    	// The display is left alone while the preview is paused or stopped, or while the seek bar
    	// is being dragged. Otherwise the dispatcher reads the player position, updates the text
    	// and bar, and moves on at the end of the item.
    	if (playStatus == PlayStatus.PAUSE || playStatus == PlayStatus.STOP)
            return;        
        
        if (IsChangedManually == true)
        {
        	return;
        }
        playDispatcher.UpdatePriviewPos();        

    }

    //デバイス抜き差し検出再生位置変化時　Eventハンドラ
    private void OnDeviceDetectedTimedEvent(object source, EventArgs e)
    {
        // Stopping first keeps a slow poll from overlapping the next tick.
        // newDeviceDetectedThreadFunc starts the timer again at its end.
        deviceDetectTimer.Stop();
        DeviceDetectedThread();
    }

    private void DeviceDetectedThread()
    {
        Thread TheThread = new Thread(new ThreadStart(newDeviceDetectedThreadFunc));
        TheThread.Start();

    }
    //別Threadで load ドライブ情報全体
    private void newDeviceDetectedThreadFunc()
    {

        // Compares every non-CD drive with the snapshot. A drive whose ready state changed is
        // reported as arrived when it is now ready and as deleted when it is not; a drive missing
        // from the snapshot is reported as arrived. The snapshot is then rebuilt from this poll
        // and the timer restarted. If anything throws, the restart is not reached and the timer
        // stays stopped.
        try
        {
            DriveInfo[] wLocalDrives = System.IO.DriveInfo.GetDrives();
            bool status;
            foreach (System.IO.DriveInfo tempDrive in wLocalDrives)
            {
                if (tempDrive.DriveType != DriveType.CDRom)
                {
                    status = false;
                    if (localDrivesInfo.TryGetValue(tempDrive.Name, out status) == true)
                    {
                        if (!status.Equals(tempDrive.IsReady))
                        {
                            if (tempDrive.IsReady)
                            {
                                string driveLable = string.Empty;
                                // GetDirveDisplayName takes the drive letter as one signed byte,
                                // the first character of a name such as "E:\".
                                sbyte driveLetter = (sbyte)tempDrive.Name[0];
                                discExporter.GetDirveDisplayName(driveLetter, ref driveLable);
                                UpdateDeviceInfo(deviceEvent.DEVICE_ARRIVAL, tempDrive.Name, driveLable);
                            }
                            else
                            {
                                UpdateDeviceInfo(deviceEvent.DEVICE_DELETED, tempDrive.Name, "true");
                            }
                        }
                    }
                    else
                    {
                        //新しい物かな？
                        string driveLable = string.Empty;
                        sbyte driveLetter = (sbyte)tempDrive.Name[0];
                        discExporter.GetDirveDisplayName(driveLetter, ref driveLable);
                        UpdateDeviceInfo(deviceEvent.DEVICE_ARRIVAL, tempDrive.Name, driveLable);
                    }

                }
            }
            // Rebuilding the snapshot from the same poll means a drive is reported again only when
            // its state changes after this poll.
            localDrivesInfo.Clear();
            foreach (System.IO.DriveInfo tempDrive in wLocalDrives)
            {
                if (tempDrive.DriveType == DriveType.CDRom)
                {
                    localDrivesInfo.Add(tempDrive.Name,  true );
                }
                else
                {
                    localDrivesInfo.Add(tempDrive.Name,  tempDrive.IsReady );
                }
            }

            deviceDetectTimer.Start();
        }
        catch
        {
        }

    }

    //残り再生時間表示フォーマット変換
    private string FormatTime(long milliseconds)
    {
        // The input is in milliseconds. For example, 3,725,000 ms
        // gives 3725 s, which is 1 h 2 min 5 s and is shown as "01:02:05".
        long tempSecond = milliseconds / 1000;
        // Hours do not wrap at 24, so 90,000,000 ms is shown as 25:00:00.
        long hour = tempSecond / (60 * 60);
        tempSecond = tempSecond - (hour * (60 * 60));
        long minute = tempSecond / 60;
        tempSecond = tempSecond - (minute * 60);
        long seconds = tempSecond;
        string tempTime =
          hour.ToString("00") + ":"
         + minute.ToString("00") + ":"
         + seconds.ToString("00");
        return tempTime;
    }

    //取りこみ元ドライブのコンボボックス変化時
    private void cboSourceDrive_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // For a real drive, the preview and the items of the previous drive are dropped, the
        // metadata queue is emptied, and isGetListComplete is cleared so list clicks are ignored
        // until loading ends; the new drive is then opened on a worker. For the placeholder it
        // only shows an empty message and zero sizes.
        try
        {
            // Reset before any other check, so a drive switch never keeps the BDJ state of the
            // previous disc.
            bdType = DiscType.Others;
            if (this.cboSourceDrive.SelectedItem == null)
                return;
            if (this.cboSourceDrive.Items.Count < 1)
                return;
            this.chkImportAllPictures.IsEnabled = false;
            this.chkDontImportTwice.IsEnabled = false;
        
            string selectedDriveVolume = (this.cboSourceDrive.SelectedItem as SourceDrive).DriveVolumn;
            if (selectedDriveVolume.Equals(stringLoader.GetString(CANNOT_FIND_DRIVE)))
            {
                txtImageView.Text = "";
                txtImageView.Visibility = Visibility.Visible;
                lstImageView.Visibility = Visibility.Collapsed;
                lblWaitingMode.Visibility = Visibility.Hidden;
                string photoSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                string movieSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                string allSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                txtAllFileSize.Text = string.Format(stringLoader.GetString(ALL_FILE_SIZE), allSizeText, movieSizeText, photoSizeText); 
            }
            else
            {
                txtAllFileSize.Visibility = Visibility.Visible;
                borderNoneWindow.Visibility = Visibility.Collapsed;
                borderPlayWindow.Visibility = Visibility.Visible;
                if (lstImageView.Items.Count > 0)
                {
                    txtImageView.Visibility = Visibility.Collapsed;
                    lstImageView.Visibility = Visibility.Visible;
                    discImporter.Stop();
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Collapsed;
                    isPlay = false;
                    playStatus = PlayStatus.STOP;
                    seekBarPlay.Value = 0.0;
                    btnStop.IsEnabled = false;
                    btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                    // The metadata workers add and remove queue entries from other threads, so
                    // every access to the queue takes this lock.
                    lock (m_FileNameList)
                    {
                        m_FileNameList.Clear();
                    }
                    m_TotalItemsSize = 0;
                    imageItems.Clear();
                    UpdateSelectItemsInfo();
                }

                isGetListComplete = false;

                // Copied here so that SelectDiscDriveFun does not read the combo box from its own
                // thread.
                m_StrSelectComboItem = (this.cboSourceDrive.SelectedItem as SourceDrive).Drive;

                discImporter.PrepareChanageDriver();
                this.lblWaitingMode.Visibility = Visibility.Visible;
                SelectDiscDrive();
            }
 
        }
        catch
        {
        }

    }
    
    private void SelectDiscDrive()
    {
        // A drive worker that is still running is aborted before the new one starts, so only the
        // latest selection reaches CallSelectDiscDriveDlgtFun. The abort surfaces as an exception
        // that the catch in SelectDiscDriveFun absorbs.
        if (threadSelectDiscDrive != null)
        {
            if (threadSelectDiscDrive.IsAlive)
            {
                threadSelectDiscDrive.Abort();
            }
        }
        ThreadStart threadSelectDiscDriveStart = new ThreadStart(SelectDiscDriveFun);
        threadSelectDiscDrive = new Thread(threadSelectDiscDriveStart);
        // As a background thread, the drive worker does not keep the process alive after the
        // window closes.
        threadSelectDiscDrive.IsBackground = true;
        threadSelectDiscDrive.Start();

    }

    private void SelectDiscDriveFun()
    {



        try
        {
            // The wrapper opens the drive and reports copy protection through the ref flag. The
            // flag and the disc type stay in fields for CallSelectDiscDriveDlgtFun, which runs
            // next on the UI thread.
            discImporter.SelectDiscDrive(m_StrSelectComboItem, ref m_IsCopyProtection);
            bdType = DiscType.Others;
            discType =discImporter.GetDiscType(m_StrSelectComboItem , isDisk);
            
            SelectDiscDriveDlgtFun();
        }
        catch
        {
            //thread is end
        }

    }

    private delegate void DlgtSelectDiscDrive();
    private void SelectDiscDriveDlgtFun()
    {
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new DlgtSelectDiscDrive(CallSelectDiscDriveDlgtFun));
    }

    /// <summary>
    /// Maps the disc type to display text, chooses the play dispatcher, and starts loading
    /// contents. A type with no case here leaves the name null and is handled as a removed drive. A
    /// protected disc shows a message and returns before the preview host is built. For BDJ the
    /// play-unit keys are given to the importer before RefreshContents.
    /// </summary>
    private void CallSelectDiscDriveDlgtFun()
    {
        try
        {
            string strSelectDrive = (this.cboSourceDrive.SelectedItem as SourceDrive).Drive; ;
            string discTypeName = null;
            switch (discType)
            {
                case dvdDiscType.DVD_HDD_DISC:
                	discTypeName = stringLoader.GetString(HARD_DISK_DRIVE);
                	break;
                case dvdDiscType.HDD_DISC: 
                    discTypeName = stringLoader.GetString(HARD_DISK_DRIVE);
                    break;
                case dvdDiscType.DVD_VIDEO:
                	discTypeName = stringLoader.GetString(DVD_VIDEO);//DVD_VIDEO
                	break;
                case dvdDiscType.DVD_VR1:
                	discTypeName = stringLoader.GetString(DVD_VR1);//DVD_VR1
                	break;
                case dvdDiscType.DVD_VR2:
                	discTypeName = stringLoader.GetString(DVD_VR2);//DVD_VR2
                	break;
                case dvdDiscType.HD_DISC:
                	discTypeName = stringLoader.GetString(HD_DISC);//HD Disc
                	break;
                case dvdDiscType.AVCHD_DISC:
                	discTypeName = stringLoader.GetString(AVCHD_FORMAT_DISC);//AVCHD format Disc
                	break;
                case dvdDiscType.BDAV_DISC:
                    discTypeName = stringLoader.GetString(BDAV_FORMAT);//BDAV
                    break;
                case dvdDiscType.BDMV_DISC:
                    // A BDMV disc is treated as BDJ only when a BDJ description is found on it. If
                    // the parser cannot start, handling falls back to normal, with the normal
                    // playback handler.
                    if (BDJDataCollection.BDJXmlParser.IsExist(m_StrSelectComboItem))                    	
                    {
                        bdType = DiscType.BDJava;
                        discTypeName = stringLoader.GetString(BDJ_FORMAT);//BDJ
                    }
                    else
                    {
                        discTypeName = stringLoader.GetString(BDMV_FORMAT);//BDMV_DISC
                    }

                    break;
            }
            if (bdType == DiscType.BDJava)
            {
                imgItemBDJIndex = 0;
                bdjparser = new BDJDataCollection.BDJXmlParser();
                // A parser that fails to initialise turns the disc back into Others, and the
                // conditional below then creates a NormalPlayDispatcher instead.
                if (bdjparser.InitializeParser(m_StrSelectComboItem) == false)
                {
                    bdType = DiscType.Others;
                }
                else
                {
                    bdjparser.CreatePlayUnits();
                    bdjparser.SetInnerImageList(imageItems);
                    bdjparser.UpdatePlayUnits();
                }
                playDispatcher = (bdType == DiscType.BDJava) ? (IPlayDispatcher)new BDJPlayDispatcher(this) : new NormalPlayDispatcher(this);
            }
            else
            {
                playDispatcher = new NormalPlayDispatcher(this);
            }
        
            this.txtDiscType.Text = discTypeName;        
            if (m_IsCopyProtection == true)
            {
                isWaitingView = true;
                txtImageView.Text = stringLoader.GetString(IMP_DI_01_RES_40_1);
                txtImageView.Visibility = Visibility.Visible;
                lstImageView.Visibility = Visibility.Collapsed;
                return;
            }
        
            if (string.IsNullOrEmpty(discTypeName) == true)
            {
                UpdateDeviceInfo( deviceEvent.DEVICE_DELETED,m_StrSelectComboItem , strSelectDrive);
                return;
            }
                
            if (bdType == DiscType.BDJava)
            {
            	List<KeyValuePair<int,int>> playUnits = new List<KeyValuePair<int,int>>();
            	
				if (bdjparser.GetPlayUnitKeyValue(ref playUnits) == true)
            	{
            		discImporter.SetPlayUnitKeyValue(playUnits);
            	}
            }
            
            if (SetPlayWindow() == true)
            {
                isInitHost = true;
                lstImageView.SetValue(ListView.StyleProperty, this.Resources["thumbnailStyle"] as Style);
                // Detaching before attaching keeps this window registered only once when it
                // reopens a drive.
                discImporter.DetacheObserver(this);
                discImporter.AttacheObserver(this);
                discImporter.RefreshContents();                
            }
            
        }
        catch
        {
        }

    }

    //送り先ファィル先フォルダー一覧コンボボックス変化時
    private void cboDestinationFolder_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // Choosing the last entry opens the folder picker. A picked path that is already listed is
        // selected. Otherwise, when the list has more than three entries and the entry just before
        // "Other" is not watched, that entry is overwritten; in any other case a new entry is
        // inserted before "Other". For example, [Pictures, Videos, Other] gets E:\New inserted at
        // index 2, which is then selected. Cancelling goes back to m_ComboBoxCurrentIndex. Setting
        // SelectedIndex here raises this handler again for the new index.
        try
        {
        isPMBSupportedPath = true;
        //Automatic　フォルダ作成未チェイックできない時対応
            int itemCount = cboDestinationFolder.Items.Count;
            if (cboDestinationFolder.SelectedIndex == (itemCount - 1))
            {
                folderSelector = new FolderSelectorProxy();
                folderSelector.Owner = this;
                folderSelector.ShowDialog();
                //windows 7 Aeroの為、表示ウィンドウは寂しい為、ウィンドウが一回りな動きを入れておきます。
                if (dvdDiscType.HD_DISC == discType)
                {
                    this.Left = this.Left - 1;
                    this.Left = this.Left + 1;
                }

                string newFolderPath = null;
                string newFolderName = null;
                if (folderSelector.SelectedPath != null)
                {                    
                    newFolderPath = folderSelector.SelectedPath.ToString();
                    newFolderName = newFolderPath;
                    IEnumerator Instances = loadDestinationFolders.GetEnumerator();
                    int checkIndex = -1, instanceIndex = -1;
                    while (Instances.MoveNext())
                    {
                        instanceIndex++;
                        LoadDestinationFolder instance = (LoadDestinationFolder)Instances.Current;
                        if (newFolderPath.Trim().ToUpper().Equals(instance.Path.Trim().ToUpper()))
                        {
                            checkIndex = instanceIndex;
                            break;
                        }
                    }
                    if (checkIndex == -1)
                    {
                        //前回から取得してきた情報をクリア
                        if (!loadDestinationFolders[loadDestinationFolders.Count - 2].IsWatched && loadDestinationFolders.Count > 3)
                        {
                            LoadDestinationFolder lastInstance = loadDestinationFolders[loadDestinationFolders.Count - 2];
                            lastInstance.Path = newFolderPath;
                            lastInstance.Name = newFolderName;
                            lastInstance.Image = ExtractIcons.GetBitmap(ExtractIcons.GetIcon(newFolderPath, false).ToBitmap());
                            lastInstance.IsWatched = folderSelector.IsWatched;
                        }
                        else
                        {
                            //「その他」を押したとき
                            LoadDestinationFolder loadFolderInstance = new LoadDestinationFolder(newFolderName, newFolderPath, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(newFolderPath, false).ToBitmap()));
                            loadFolderInstance.IsWatched = folderSelector.IsWatched;
                            loadDestinationFolders.Insert(itemCount - 1, loadFolderInstance);
                        }
                        cboDestinationFolder.SelectedIndex = loadDestinationFolders.Count -2;
                        m_ComboBoxCurrentIndex = loadDestinationFolders.Count - 2;                        
                    }
                    else
                    {
                        cboDestinationFolder.SelectedIndex = checkIndex;
                        loadDestinationFolders[checkIndex].IsWatched = folderSelector.IsWatched;
                        m_ComboBoxCurrentIndex = checkIndex;
                    }
                }
                else
                {
                    cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                }

            }
            else if (cboDestinationFolder.SelectedIndex != cboDestinationFolder.Items.Count - 1)
            {
                m_ComboBoxCurrentIndex = cboDestinationFolder.SelectedIndex;
            }

            // Whatever the selection, the free-space bar and the new folder name are refreshed for
            // the chosen path; the name is the import XML's folder name when it gives one, else the
            // default.
            String destinationDrivePath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
            //Automatic　送り先空き容量取得
            String freeDiskSizeText = DiskInfoGetter.GetDiskAvailableFreeSpaceEx(destinationDrivePath);

            Double driveAllSize = DiskInfoGetter.GetDiskTotalByte(destinationDrivePath);

            //Automatic　送り先空き容量取得
            Double freeSize = DiskInfoGetter.GetDiskAvailableFreeByte(destinationDrivePath);
            // The bar shows used space in bytes. For a 500 GB drive with 120 GB free, Maximum is
            // the 500 GB total and Value is the 380 GB used.
            pbarDiskSpace.Maximum = driveAllSize;
            pbarDiskSpace.Minimum = 0;
            pbarDiskSpace.Value = driveAllSize - freeSize;
            this.txtDiskSpace.Text = string.Format(stringLoader.GetString(DISK_FREE_SPACE), freeDiskSizeText);
            txtNewFolderName.Text = (ImportXmlParser.Parser != null && !string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
                ? ImportXmlParser.Parser.FolderName : FolderCreator.BuildFolderName(destinationDrivePath);

            // isPMBSupportedPath was reset to true at the start of this handler, so it stays false
            // only while a shallow path is selected.
            if (OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB)
            {
                int folderLevel = OnimushaUICommon.FileOperation.FolderLevel(destinationDrivePath);
                if (folderLevel < PMB_FOLDER_MIN_LEBEL)
                {
                    chkIsGreateNewFolder.IsChecked = true;
                    isPMBSupportedPath = false;
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Keeps the create-folder box checked under the PMB rule. When the destination is fewer than
    /// PMB_FOLDER_MIN_LEBEL levels deep, any click sets the box back to checked and marks the event
    /// handled.
    /// </summary>
    private void OnChkIsCreateFolder(object sender, RoutedEventArgs e)
    {

        try
        {
            if (OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB)
            {
                String destinationDrivePath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                int folderLevel = OnimushaUICommon.FileOperation.FolderLevel(destinationDrivePath);
                if (folderLevel < PMB_FOLDER_MIN_LEBEL)
                {
                    chkIsGreateNewFolder.IsChecked = true;
                    e.Handled = true;
                    return;
                }
            }           
        }
        catch { }
    }

    private void btnHelp_Click(object sender, RoutedEventArgs e)
    {
        // The WinForms TextBox only serves as the parent control that Help.ShowHelp requires. A
        // missing help file or any other exception is ignored.
        System.Windows.Forms.TextBox wndTextBox = new System.Windows.Forms.TextBox();
        try
        {
            //リソースのパス名を取ってくる
            string path = OnimushaUICommon.HelpLoader.GetHelpPath(HELP_NAME);
            //表示スタイルを指定
            System.Windows.Forms.HelpNavigator navigator = System.Windows.Forms.HelpNavigator.TopicId;
            //ヘルプファイルを開く
            System.Windows.Forms.Help.ShowHelp(wndTextBox, path, navigator, HELP_ID);
        }
        catch (System.IO.FileNotFoundException)
        { }
        catch (System.Exception)
        { }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult ends the dialog. OnClosing then deletes the temp folder, saves mute
        // and volume, and shuts the application down.
        DialogResult = true;
    }

    //ミュート　ボタン押した時
    private void btnTrumpet_Clicked(object sender, RoutedEventArgs e)
    {
        // Toggles m_Muting between 0 and 1. Muting sends volume 0 to the importer, and unmuting
        // sends the slider value again, so the slider keeps its level while muted. The host's own
        // volume control is updated only once it exists (isInitHost).
        if (m_Muting == 0)
        {
            m_Muting = 1;
            discImporter.SetAudioVolume(0);

            imageMuting.Visibility = Visibility.Visible;
            imageSpeaker.Visibility = Visibility.Hidden;
            btnTrumpet.ToolTip = string.Format(stringLoader.GetString(BUTTON_SOUND_TOOLTIP));
            if (isInitHost == true)
            {
                this.host.pVolumeControl.SetMute(true);
            }
        }
        else
        {
            m_Muting = 0;
            int volume = (int)sliderVolume.Value;
            discImporter.SetAudioVolume(volume);
            
            imageMuting.Visibility = Visibility.Hidden;
            imageSpeaker.Visibility = Visibility.Visible;
            btnTrumpet.ToolTip = string.Format(stringLoader.GetString(BUTTON_MUTING_TOOLTIP));
            if (isInitHost == true)
            {
                this.host.pVolumeControl.SetMute(false);
            }
        }
    }

    private void TitleSizeChanged(object sender, RoutedEventArgs e)
    {
        // In thumbnail and list mode this column snaps back to a fixed 100 px. In detail mode its
        // width is clamped between the header text width plus 4 and the room left after
        // ColumnWidth; that room grows by the scroll-bar width when all rows fit. For an 800 by
        // 568 window the list area is 567 - 401 = 167 px: 6 rows (150 px) fit and give 800 - 405 +
        // 17 = 412 px, while 10 rows (250 px) do not and give 395 px.
        GridView wGridView = lstImageView.View as GridView;
        switch (imgMode)
        {
            case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
            case BDJDataCollection.SpecialFeatures.SF_LIST:
                wGridView.Columns[0].Width = 100;
                break;
            case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                double winWidth = 0;
                double headerWidth = 0;
                headerWidth = ((sender as GridViewColumnHeader).Content as TextBlock).ActualWidth + 4;
                double listHeight = lstImageView.Items.Count * ItemHeight;
                double nowHeight = this.ActualHeight - OtherControlsHeight;
                if (nowHeight >= listHeight)
                    winWidth = this.ActualWidth - ColumnWidth + ScrollBarWidth;
                else
                    winWidth = this.ActualWidth - ColumnWidth;
                if (winWidth < headerWidth)
                    winWidth = headerWidth;
                if (wGridView.Columns[0].Width > winWidth)
                    wGridView.Columns[0].Width = winWidth;
                else if (wGridView.Columns[0].Width < headerWidth)
                    wGridView.Columns[0].Width = headerWidth;
                break;
        }
    }

    private void SizeSizeChanged(object sender, RoutedEventArgs e)
    {
        // Same rule as TitleSizeChanged for the second column, with 80 px fixed. In detail mode
        // the first column's actual width is also taken from the room.
        GridView wGridView = lstImageView.View as GridView;
        switch (imgMode)
        {
            case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
            case BDJDataCollection.SpecialFeatures.SF_LIST:
                wGridView.Columns[1].Width = 80;
                break;
            case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                double winWidth = 0;
                double headerWidth = 0;
                headerWidth = ((sender as GridViewColumnHeader).Content as TextBlock).ActualWidth + 4;
                double listHeight = lstImageView.Items.Count * ItemHeight;
                double nowHeight = this.ActualHeight - OtherControlsHeight;
                if (nowHeight >= listHeight)
                    winWidth = this.ActualWidth - wGridView.Columns[0].ActualWidth - ColumnWidth + ScrollBarWidth;
                else
                    winWidth = this.ActualWidth - wGridView.Columns[0].ActualWidth - ColumnWidth;
                if (winWidth < headerWidth)
                    winWidth = headerWidth;
                if (wGridView.Columns[1].Width > winWidth)
                    wGridView.Columns[1].Width = winWidth;
                else if (wGridView.Columns[1].Width < headerWidth)
                    wGridView.Columns[1].Width = headerWidth;
                break;
        }
    }

    private void DurationSizeChanged(object sender, RoutedEventArgs e)
    {
        // Same rule for the third column, with 100 px fixed. The first two columns' actual widths
        // are taken from the room.
        GridView wGridView = lstImageView.View as GridView;
        switch (imgMode)
        {
            case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
            case BDJDataCollection.SpecialFeatures.SF_LIST:
                wGridView.Columns[2].Width = 100;
                break;
            case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                double winWidth = 0;
                double headerWidth = 0;
                headerWidth = ((sender as GridViewColumnHeader).Content as TextBlock).ActualWidth + 4;
                double listHeight = lstImageView.Items.Count * ItemHeight;
                double nowHeight = this.ActualHeight - OtherControlsHeight;
                if (nowHeight >= listHeight)
                    winWidth = this.ActualWidth - (wGridView.Columns[0].ActualWidth + wGridView.Columns[1].ActualWidth) - ColumnWidth + ScrollBarWidth;
                else
                    winWidth = this.ActualWidth - (wGridView.Columns[0].ActualWidth + wGridView.Columns[1].ActualWidth) - ColumnWidth;
                if (winWidth < headerWidth)
                    winWidth = headerWidth;
                if (wGridView.Columns[2].Width > winWidth)
                    wGridView.Columns[2].Width = winWidth;
                else if (wGridView.Columns[2].Width < headerWidth)
                    wGridView.Columns[2].Width = headerWidth;
                break;
        }
    }

    private void CreateDateSizeChanged(object sender, RoutedEventArgs e)
    {
        // Same rule for the fourth column, with 150 px fixed. The first three columns' actual
        // widths are taken from the room.
        GridView wGridView = lstImageView.View as GridView;
        switch (imgMode)
        {
            case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
            case BDJDataCollection.SpecialFeatures.SF_LIST:
                wGridView.Columns[3].Width = 150;
                break;
            case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                double winWidth = 0;
                double headerWidth = 0;
                headerWidth = ((sender as GridViewColumnHeader).Content as TextBlock).ActualWidth + 4;
                double listHeight = lstImageView.Items.Count * ItemHeight;
                double nowHeight = this.ActualHeight - OtherControlsHeight;
                if (nowHeight >= listHeight)
                    winWidth = this.ActualWidth - (wGridView.Columns[0].ActualWidth + wGridView.Columns[1].ActualWidth + wGridView.Columns[2].ActualWidth) - ColumnWidth + ScrollBarWidth;
                else
                    winWidth = this.ActualWidth - (wGridView.Columns[0].ActualWidth + wGridView.Columns[1].ActualWidth + wGridView.Columns[2].ActualWidth) - ColumnWidth;
                if (winWidth < headerWidth)
                    winWidth = headerWidth;
                if (wGridView.Columns[3].Width > winWidth)
                    wGridView.Columns[3].Width = winWidth;
                else if (wGridView.Columns[3].Width < headerWidth)
                    wGridView.Columns[3].Width = headerWidth;
                break;
        }
    }

    private void btnThumbnailView_Click(object sender, RoutedEventArgs e)
    {
        // A click on the toggle that is already checked leaves it unchecked, so it is checked
        // again and nothing else changes. Otherwise all four columns go back to their fixed
        // widths, the mode is applied, and the mode is stored in imgMode.
        if (btnThumbnailView.IsChecked.Value == false)
        {
            btnThumbnailView.IsChecked = true;
            btnListView.IsChecked = false;
            btnDetailsView.IsChecked = false;
        }
        else
        {
            GridView wGridView = lstImageView.View as GridView;
            wGridView.Columns[0].Width = 100;
            wGridView.Columns[1].Width = 80;
            wGridView.Columns[2].Width = 100;
            wGridView.Columns[3].Width = 150;
            ThumbnailMode();
            this.imgMode = BDJDataCollection.SpecialFeatures.SF_THUMBNAIL;
        }
    }


    private void ThumbnailMode()
    {
        try
        {
            // Switches the list to the thumbnail style and sets every item's SpecialFeatures,
            // which the item templates read. Refresh makes the view evaluate them again.
            gv = lstImageView.View as GridView;
            listViewStyle = lstImageView.Style;
            lstImageView.SetValue(ListView.StyleProperty, this.Resources["thumbnailStyle"] as Style);
            gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);
            foreach (BDJDataCollection.ImageItem instance in imageItems)
            {
            	instance.SpecialFeatures = BDJDataCollection.SpecialFeatures.SF_THUMBNAIL;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
            view.Refresh();
            btnThumbnailView.IsChecked = true;
            btnListView.IsChecked = false;
            btnDetailsView.IsChecked = false;
        }
        catch { }
    }

    private void btnListView_Click(object sender, RoutedEventArgs e)
    {
        if (btnListView.IsChecked.Value == false)
        {
            btnThumbnailView.IsChecked = false;
            btnListView.IsChecked = true;
            btnDetailsView.IsChecked = false;
        }
        else
        {
            GridView wGridView = lstImageView.View as GridView;
            wGridView.Columns[0].Width = 100;
            wGridView.Columns[1].Width = 80;
            wGridView.Columns[2].Width = 100;
            wGridView.Columns[3].Width = 150;
            ListMode();
            this.imgMode = BDJDataCollection.SpecialFeatures.SF_LIST;
        }
    }
    /// <summary>
    /// Differs from DetailMode only in the SpecialFeatures value it writes and in saving the
    /// current style first. Clearing the style lets the GridView columns show.
    /// </summary>
    private void ListMode()
    {
        try
        {
            gv = lstImageView.View as GridView;
            listViewStyle = lstImageView.Style;
            lstImageView.SetValue(ListView.StyleProperty, null);
            gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);
            foreach (BDJDataCollection.ImageItem instance in imageItems)
            {
                instance.SpecialFeatures = BDJDataCollection.SpecialFeatures.SF_LIST;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
            view.Refresh();

            btnListView.IsChecked = true;
            btnThumbnailView.IsChecked = false;
            btnDetailsView.IsChecked = false;
        }
        catch { }
    }

    private void btnDetailsView_Click(object sender, RoutedEventArgs e)
    {
        if (btnDetailsView.IsChecked.Value == false)
        {
            btnThumbnailView.IsChecked = false;
            btnListView.IsChecked = false;
            btnDetailsView.IsChecked = true;
        }
        else
        {
            GridView wGridView = lstImageView.View as GridView;
            wGridView.Columns[0].Width = 100;
            wGridView.Columns[1].Width = 80;
            wGridView.Columns[2].Width = 100;
            wGridView.Columns[3].Width = 150;
            DetailMode();
            this.imgMode = BDJDataCollection.SpecialFeatures.SF_DETAIL;
        }

    }

    private void DetailMode()
    {
        try
        {
            gv = lstImageView.View as GridView;
            lstImageView.SetValue(ListView.StyleProperty, null);
            gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);
            foreach (BDJDataCollection.ImageItem instance in imageItems)
            {
                instance.SpecialFeatures = BDJDataCollection.SpecialFeatures.SF_DETAIL;
            }
            ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
            view.Refresh();

            btnDetailsView.IsChecked = true;
            btnThumbnailView.IsChecked = false;
            btnListView.IsChecked = false;
        }
        catch { }
    }
    //メニューを読み込んでいる画面表示
    void DiskWaitingMode(string messageId)
    {
        // Acts only while isWaitingView is set. It replaces the list with one SF_READING item
        // whose title is the resource text for messageId, so the reading template shows that
        // message inside the list.
        if (isWaitingView)
        {
            imageItems.Clear();
            BDJDataCollection.ImageItem wImage = new BDJDataCollection.ImageItem();
            wImage.Title = stringLoader.GetString(messageId);
            wImage.CurrentIndex = 0;
            wImage.SpecialFeatures = BDJDataCollection.SpecialFeatures.SF_READING;
            ImageItems.Add(wImage);
            listViewStyle = lstImageView.Style;
            gv = lstImageView.View as GridView;
            gv.SetValue(GridView.ColumnHeaderContainerStyleProperty, this.FindResource("DetailModeHeaderStyle") as Style);
            foreach (BDJDataCollection.ImageItem instance in imageItems)
            {
                instance.SpecialFeatures = BDJDataCollection.SpecialFeatures.SF_READING;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
            view.Refresh();
            UpdateSelectItemsInfo();
        }

    }


    private void btnSelectAllContent_Click(object sender, RoutedEventArgs e)
    {
        // Status is the per-item check box. UpdateSelectItemsInfo recounts the checked items and
        // enables or disables Import.
        foreach (BDJDataCollection.ImageItem instance in imageItems)
        {
            instance.Status = true;
        }
        UpdateSelectItemsInfo();
    }

    private void btnSelectNoneContent_Click(object sender, RoutedEventArgs e)
    {
        foreach (BDJDataCollection.ImageItem instance in imageItems)
        {
            instance.Status = false;
        }
        UpdateSelectItemsInfo();
    }
#endregion
    
    /// <summary>
    /// Stops preview polling, checks the destination, builds the list of device indexes to import,
    /// and runs a modal progress window while this window is hidden. HDD_DISC sources go through
    /// the DCF importer; all other types go through DiskImportingProgressUI with discImporter. A
    /// successful import saves the settings and closes the window. Otherwise the observers are
    /// reattached, the preview or the drive list is restored, and this window is shown modally
    /// again.
    /// </summary>
    private void btnBeginImport_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            this.isPlay = false;
            aTimer.Stop();
            // Device polling stops here and is started again below if the import does not finish.
            if (DiscHDDType == OnimushaModule.HDD)
                deviceDetectTimer.Stop();

            playStatus = PlayStatus.PAUSE;
            imgPausedStatus.Visibility = Visibility.Collapsed;
            imgPlayingStatus.Visibility = Visibility.Collapsed;
            txtPlayTimeInfo.Visibility = Visibility.Collapsed;
	
            btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
            string destName = null;
            string destPath = null;
            
            string destFolderName = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Name;//送り先フォルダ名
            string destFolderPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;//送り先フォルダパス

            //新規フォルダ名の作成
            string newFolderName = this.txtNewFolderName.Text.Trim();
            string newFolderTrimName = newFolderName.TrimEnd(strBlankPoint.ToCharArray());
            newFolderTrimName = newFolderTrimName.Trim();

            int intStrLength = newFolderTrimName.Length;
            if (intStrLength > 0)
            {
                // Runs only while the trimmed name still ends in a dot. Each pass trims spaces,
                // then dots and spaces, then spaces again, and reads the length again.
                while (newFolderTrimName.Substring(intStrLength - 1, 1) == ".")
                {
                    newFolderTrimName = newFolderTrimName.Trim();
                    newFolderTrimName = newFolderTrimName.TrimEnd(strBlankPoint.ToCharArray());
                    intStrLength = newFolderTrimName.Length;
                    newFolderTrimName = newFolderTrimName.Trim();
                }
            }
            newFolderTrimName = newFolderTrimName.Trim();
            
            //インポートファイルリスト作成
            ArrayList fileList = new ArrayList();
            ArrayList titleList = new ArrayList();

            List<BDJDataCollection.Content> contentList = new List<BDJDataCollection.Content>();

            // For BDJ, the parser expands the checked play units into their contents, and each
            // content's EssentialListIndex is imported; titleList stays empty. For other discs,
            // each checked item's CurrentIndex and title are imported.
            if (bdType == DiscType.BDJava)
            {
                BDJDataCollection.ImageList imgList = new BDJDataCollection.ImageList();
                foreach (BDJDataCollection.ImageItem image in imageItems)
                {
                    if (image.Status == true)
                        imgList.Add(image);
                }
                contentList = this.bdjparser.GetMarkedContents(imgList);
                foreach (BDJDataCollection.Content content in contentList)
                {
                    fileList.Add(content.EssentialListIndex);
                }
            }
            else
            {
                foreach (BDJDataCollection.ImageItem instance in imageItems)
                {
                    if (instance.Status == true)
                    {
                        fileList.Add(instance.CurrentIndex);
                        titleList.Add(instance.Title);
                    }
                }
            }

            //取りこみ先フォルダのアクセス確認
            if (OnimushaUICommon.DiskInfoManager.IsUNCPath(destFolderPath))
            {
                if (!OnimushaUICommon.DiskInfoManager.PathExists(destFolderPath))
                {
                    Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (OnimushaUICommon.DiskInfoManager.IsNASReadOnly(destFolderPath))
                {
                    //NAS機能ロックマークで読み取り専用
                    Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            else
            {
                DriveInfo destDrive = new DriveInfo(destFolderPath);
                if (!destDrive.IsReady)
                {
                    Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (OnimushaUICommon.DiskInfoManager.IsNASReadOnly(destFolderPath))
                {
                    //NAS機能ロックマークで読み取り専用
                    Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // CheckDiskSpace also copies the two photo check boxes into isImportAllPictures and
            // isDontImportTwice. It must run before those fields are copied into the importer
            // settings below.
            if (!CheckDestinationFolder(destFolderPath))
            {
                return;
            }

            if (!CheckDiskSpace(destFolderPath))
            {
                return;
            }

            if (this.chkIsGreateNewFolder.IsChecked == true)
            {
                // destPath joins the real path and destName joins the display name in the same
                // way, adding a backslash only when the folder lacks one. For example, "D:\Video"
                // and "Trip" give "D:\Video\Trip".
                if (!CreateNewFolder(destFolderPath, newFolderTrimName))
                {
                    this.txtNewFolderName.Focus();
                    return;
                }
                if (destFolderPath.EndsWith("\\"))
                {
                    destPath = destFolderPath + newFolderTrimName;
                    destName = destFolderName + newFolderTrimName;
                }
                else
                {
                    destPath = destFolderPath + "\\" + newFolderTrimName;
                    destName = destFolderName + "\\" + newFolderTrimName;
                }
            }
            else
            {
                destPath = destFolderPath;
                destName = destFolderName;
            }

            if (destPath == null)
            {
                return;
            }

            if (this.imageItems.Count > 0)
            {
                // Stopped only when items are listed, because playDispatcher exists only after a
                // drive has been opened.
                PreviewStop();
            }

            // CLOSING is set and both observers are detached, so no wrapper or device callback
            // reaches this window while it is hidden behind the progress window.
            discImporter.SetFlags(powerStatus.CLOSING);
            discImporter.DetacheObserver(this);
                virtualWnd.DetachObserver(this);

            if (this.discType == dvdDiscType.HDD_DISC)
            {
                // A plain hard-disk source goes through the DCF importer with its own finder. The
                // same settings are applied before and after the progress window is created.
                ImporterWrapper.CIDCFImporterWrapper dcf = null;
                dcf = new ImporterWrapper.CIUnKnownImporterWrapper();
                dcf.InitImporter();
                dcf.InitDCFFinder();
                //dcfImporter インポート
                InitInfo initInfo = new InitInfo();
                initInfo.destDir = destPath;
                initInfo.removeImportedContents = false;
                initInfo.leaveContentsWhenCancel = true;
                initInfo.notduplicates = this.isDontImportTwice;
                initInfo.sourceDrive = (cboSourceDrive.SelectedItem as SourceDrive).Drive;
                initInfo.fileList = fileList;
                initInfo.importpicture = this.isImportAllPictures;
                dcf.SetInitInfo(initInfo);

                DCFImportingProgressUI dcfImporting = new DCFImportingProgressUI();
                dcfImporting.Owner = this;
                dcf.SetInitInfo(initInfo);
                dcfImporting.SetImporter(dcf);
                dcfImporting.DisplayName = destName;
                dcfImporting.SettingInfo = initInfo;
                if (OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB)
                {
                    lblDestinationFolder.IsEnabled = false;
                    cboDestinationFolder.IsEnabled = false;
                    chkIsGreateNewFolder.IsEnabled = false;
                    lblNewFolderName.IsEnabled = false;
                    txtNewFolderName.IsEnabled = false;
                }

                this.Hide();
                // A true result is handled as a finished import. UnInitDCFFinder runs in both
                // branches.
                if (dcfImporting.ShowDialog() == true)
                {
                    Activate();
                    dcf.UnInitDCFFinder();
                    SaveLastSetInfo();
                    Close();
                }
                else  //取り込みが完了しなかった場合です。
                {
                    dcf.UnInitDCFFinder();

                    deviceDetectTimer.Start();
                    discImporter.AttacheObserver(this);
                    virtualWnd.AttachObserver(this);
                    // A drive removal recorded while the import ran is replayed now that this
                    // window is back.
                    if (deviceDeletedName != null)
                    {
                        cllOccurDeviceDeleted(deviceDeletedName, "");
                        deviceDeletedName = null;
                    }


                    // Puts the selected item back at its start, paused: the position is 0 plus the
                    // item's in-time, and the volume is held at 0 across Pause, then restored from
                    // the slider unless muted.
                    if (lstImageView.Items.Count > 0)
                    {
                        IsChangedManually = false;
                        aTimer.Start();
                        m_PreviewPos = 0;
                        discImporter.SetCurrentFile(m_CurrentPreviewIndex);

                        String inTimesText =	(lstImageView.SelectedItem as BDJDataCollection.ImageItem).InTimes;
                        if (string.IsNullOrEmpty(inTimesText) || inTimesText == "")
                        {
                            inTimes = 0;
                        }
                        else
                        {
                            inTimes = long.Parse(inTimesText);
                        }
                        discImporter.SetPreviewPos(m_PreviewPos + inTimes);
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        strPreviewDuration = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).Duration;
                        m_PreviewDuration = long.Parse(strPreviewDuration);
                        strPreviewDuration = FormatTime(m_PreviewDuration);
                        seekBarPlay.Value = m_PreviewPos;
                        txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
                        btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                        imgPausedStatus.Visibility = Visibility.Collapsed;
                        imgPlayingStatus.Visibility = Visibility.Collapsed;
                        txtPlayTimeInfo.Visibility = Visibility.Visible;
                        playStatus = PlayStatus.PAUSE;
                    }

                    discImporter.SetFlags(powerStatus.WORKING);
                    // This window was hidden, so it is shown modally again. The click handler
                    // returns only when that dialog ends.
                    ShowDialog();
                }
            }
            else
            {
            	DiscImportInitInfo discImportInfo = new DiscImportInitInfo();
            	discImportInfo.destPath = destPath;
            	discImportInfo.destName = destName;
            	discImportInfo.driveName = (cboSourceDrive.SelectedItem as SourceDrive).Drive;
            	discImportInfo.importAllPictures = this.isImportAllPictures;
            	discImportInfo.dontImportTwice = this.isDontImportTwice;
            	discImportInfo.importList = fileList;
            	discImportInfo.importTitle = titleList;
            	discImportInfo.totalImageList = imageItems;
                discImportInfo.bdjparser = this.bdjparser;
                discImportInfo.contentList = contentList; 
            	discImportInfo.isBDJDisc = (bdType == DiscType.BDJava)?true:false;
                strImportedDriveVolume = (cboSourceDrive.SelectedItem as SourceDrive).DriveVolumn;
                // The progress window mode follows the drive type: DVD_HDD_DISC runs as HDD, and
                // every other type runs as Disc.
                if (discType == dvdDiscType.DVD_HDD_DISC)
                {
                    myDiskImportingProgressUI = new DiskImportingProgressUI(OnimushaModule.HDD);
                }
                else
                {
                    myDiskImportingProgressUI = new DiskImportingProgressUI(OnimushaModule.Disc);
                }
                myDiskImportingProgressUI.SetImporter(discImporter);
                myDiskImportingProgressUI.SetDiscImportInfo = discImportInfo;
                myDiskImportingProgressUI.Owner = this;
                if (OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB)
                {
                    lblDestinationFolder.IsEnabled = false;
                    cboDestinationFolder.IsEnabled = false;
                    chkIsGreateNewFolder.IsEnabled = false;
                    lblNewFolderName.IsEnabled = false;
                    txtNewFolderName.IsEnabled = false;
                }
                this.Hide();
                
                if (myDiskImportingProgressUI.ShowDialog() == true)
                {
                    Activate();

                    Util.FinishImporter();
                    
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORT_FINISH, MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    SaveLastSetInfo();
                    
                    Close();
                }
                else //取り込みが完了しなかった場合です。
                {
                    myDiskImportingProgressUI.SetShowMessage(false);
                    
                    discImporter.AttacheObserver(this);
                    virtualWnd.AttachObserver(this);

                    // After a normal cancel without a reload request, the current drive stays open
                    // and the preview is restored as in the HDD_DISC branch. Here the position
                    // goes through playDispatcher, so a BDJ item maps position 0 to its first
                    // content. Any other outcome clears items and sizes and scans the drives
                    // again.
                    if (bNormalCancel == true && bReLoadUI == false)
                    {
                        if (deviceDeletedName != null)
                        {
                            cllOccurDeviceDeleted(deviceDeletedName, "");
                            deviceDeletedName = null;
                        }

                        if (lstImageView.Items.Count > 0)
                        {
                            IsChangedManually = false;
                            aTimer.Start();
                            m_PreviewPos = 0;

                            String inTimesText = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).InTimes;
                            if (string.IsNullOrEmpty(inTimesText) || inTimesText == "")
                            {
                                inTimes = 0;
                            }
                            else
                            {
                                inTimes = long.Parse(inTimesText);
                            }

                            playDispatcher.SetCurrentFile(m_CurrentPreviewIndex);
                            m_PreviewPos = playDispatcher.Seeking(m_PreviewPos);
                            discImporter.SetPreviewPos(m_PreviewPos + inTimes);
                            discImporter.SetAudioVolume(0);
                            discImporter.Pause();
                            if (m_Muting == 0)
                            {
                                discImporter.SetAudioVolume((int)sliderVolume.Value);
                            }
                            strPreviewDuration = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).Duration;
                            m_PreviewDuration = long.Parse(strPreviewDuration);
                            strPreviewDuration = FormatTime(m_PreviewDuration);
                            seekBarPlay.Value = m_PreviewPos;
                            txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
                            btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                            imgPausedStatus.Visibility = Visibility.Collapsed;
                            imgPlayingStatus.Visibility = Visibility.Collapsed;
                            txtPlayTimeInfo.Visibility = Visibility.Visible;
                            playStatus = PlayStatus.PAUSE;
                        }
                        discImporter.SetFlags(powerStatus.WORKING);

                    }
                    else
                    {
                        sourceDrives.Clear();
                        imageItems.Clear();
                        txtDiscType.Text = string.Empty;
                        imgPausedStatus.Visibility = Visibility.Collapsed;
                        imgPlayingStatus.Visibility = Visibility.Collapsed;
                        txtPlayTimeInfo.Visibility = Visibility.Visible;
                        isPlay = false;
                        playStatus = PlayStatus.STOP;
                        seekBarPlay.Value = 0.0;
                        btnStop.IsEnabled = false;
                        btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                        borderNoneWindow.Visibility = Visibility.Visible;
                        borderPlayWindow.Visibility = Visibility.Collapsed;
                        txtPlayTimeInfo.Visibility = Visibility.Collapsed;
                        string photoSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                        string movieSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                        string allSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                        txtAllFileSize.Text = string.Format(stringLoader.GetString(ALL_FILE_SIZE), allSizeText, movieSizeText, photoSizeText);

                        UpdateSelectItemsInfo();
                        LoadedDrives();

                    }

                    if (DiscHDDType == OnimushaModule.HDD)
                    {
                        deviceDetectTimer.Start();
                    }

                    ShowDialog();
                }
            }
        }
        catch {}    
    }

    //取り込みファイルの容量がディスクの空き容量を超えていないか確認する
    private bool CheckDiskSpace(String destFolder)
    {
        // The import size is the selected video bytes, plus the disc's photo bytes when all
        // pictures are imported, minus the already imported photo bytes when those are skipped.
        // Import is refused when that size is below 1 byte, or when the free space left afterwards
        // would not exceed the reserved space. With the default 512 MB the limit is 536,870,912
        // bytes, so 2,000,000,000 bytes free minus 1,500,000,000 to import leaves 500,000,000, and
        // the import is refused.
        bool returnFlag = false;        
        int totalPhotoFileCount = 0;
        long totalPhotoFileSize = 0; 
        long importedPhotoFileSize = 0; 
        long freeDiskSize = 0; 
        long importFileSize = 0;
        discImporter.GetPhotoInfo(ref totalPhotoFileCount, ref totalPhotoFileSize, ref importedPhotoFileSize);
        freeDiskSize = (long)DiskInfoGetter.GetDiskAvailableFreeByte(destFolder);
        
        if (chkImportAllPictures.IsChecked == true)
        {
            //写真を常に取り込むの場合
            isImportAllPictures = true;
            if (chkDontImportTwice.IsChecked == true)
            {
                //取り込み済みファイルを除く場合 選択動画ファイルサイズ + （Disc静止画サイズ – 取り込み済み静止画サイズ）
                isDontImportTwice = true;
                importFileSize = (long)m_SelectItemsSize + totalPhotoFileSize - importedPhotoFileSize;
            }
            else
            {
                //選択動画ファイルサイズ + Disc静止画サイズ
                isDontImportTwice = false;
                importFileSize = (long)m_SelectItemsSize + totalPhotoFileSize;

            }
        }
        else
        {
            //動画のみ取り込む場合
            isImportAllPictures = false;
            importFileSize = (long)m_SelectItemsSize;
        }

        if (importFileSize < 1)
        {
            OnimushaUICommon.MessageBox.Show(stringLoader.GetString(IMP_DI_01_RES_40_2), MessageBoxManager.MES_TITLE, 
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return returnFlag;
        }


        // The comparison is at or below the reserve, so leaving exactly the reserved amount is
        // also refused.
        if ((freeDiskSize - importFileSize) <= m_ReservedDiskSize *1024*1024)
        {
            Util.WriteExceptionInfo("MES-20");
            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK, MessageBoxManager.MES_TITLE,
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return returnFlag;

        }
        return true;
    }
    
    private bool CheckDestinationFolder(string destFolder)
    {
        // Called before the new subfolder is made. It checks the chosen destination itself, and
        // can create it after the user agrees.
        bool succeeded = false;
        String destDrive = destFolder;

        try
        {

            //取り込み先フォルダの存在確認。
            if (OnimushaUICommon.DiskInfoManager.PathExists(destDrive))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(destDrive);

                //取りこみ先フォルダのアクセス権　書き込み禁止
                if (FileAttributes.ReadOnly == dirInfo.Attributes)
                {
                    Util.WriteExceptionInfo("MES-21");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, 
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return succeeded;
                }
            }
            else
            {
                Activate(); //ウインドウをアクティブにします。
                Util.WriteExceptionInfo("MES-25");
                MessageBoxResult result = OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NOT_EXIST_FOLDER, MessageBoxManager.MES_TITLE,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                
                //取り込み先フォルダ作成しない選択した場合、保存先未確認
                if (result == MessageBoxResult.No)
                {
                    // Answering No leaves the folder uncreated and cancels the import.
                    return succeeded;
                }

                //取りこみ先フォルダ作成処理
                try
                {
                    DirectoryInfo wDir = Directory.CreateDirectory(destFolder);

                    //正しく作成できたのか
                    if (!wDir.Exists)
                    {
                        Activate(); //ウインドウをアクティブにします。
                        Util.WriteExceptionInfo("MES-22");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return succeeded;
                    }
                }
                catch //作成失敗。
                {
                    Activate(); //ウインドウをアクティブにします。
                    Util.WriteExceptionInfo("MES-22");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return succeeded;
                }
            }
            succeeded = true;
        }
        catch
        {
            return succeeded;
        }

        return succeeded;
    }

    private bool CreateNewFolder(string destFolder, string newFolder)
    {
        // The name must not be empty, the joined path must be shorter than MAXPATH, and the name
        // must not contain \ / : * ? < > | or a double quote. For example, "D:\Video" (8
        // characters) plus a backslash and a 239-character name gives 248 characters, which is
        // refused. Access-denied and unknown results from FolderCreator.CreateFolder each show
        // their own message.
        bool succeeded = false;
        String destDrive = destFolder;
        String newDestFolder = newFolder;
        string strPath = destDrive.Trim() + "\\" + newDestFolder;
        try
        {
            //チェックNullまたは文字数0 
            if (string.IsNullOrEmpty(newDestFolder) || newDestFolder == "" || newDestFolder.Length <= 0)
            {
                Util.WriteExceptionInfo("MES-24");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_INPUT_FOLDER_NAME, MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return succeeded;
            }

            //チェックフォルダ名は248文字以上時
            if (strPath.Length >= MAXPATH)
            {
                Util.WriteExceptionInfo("MES-30");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return succeeded;
            }

            //チェック特殊文字
            if (System.Text.RegularExpressions.Regex.IsMatch(newDestFolder, "[\\\\/:\\*\\?\\<\\>\\|\\\"]"))
            {
                Util.WriteExceptionInfo("MES-23");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_USE_CHARACTER, MessageBoxManager.MES_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return succeeded;
            }

            ResultInfo result = FolderCreator.CreateFolder(destDrive, newDestFolder);
            if (result == ResultInfo.UNAUTHORIZEDACCESS)
            {
                Util.WriteExceptionInfo("MES-21");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return succeeded;
            }
            else if (result == ResultInfo.UNKNOW)
            {
                Util.WriteExceptionInfo("MES-22");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return succeeded;
            }
            succeeded = true;
        }
        catch
        {
            return succeeded;
        }
        return succeeded;
    }
    //プレビュー　再生ボタンを押したら
    private void btnPlay_Click(object sender, RoutedEventArgs e)
    {
        // While playing, a click pauses, and the timer keeps running with the paused check in
        // UpdatePriviewPos leaving the display as it is. Otherwise, after the last item has ended
        // (m_IsLastFileTail), the first item is selected again. A one-item list calls the
        // selection handler directly, because setting SelectedIndex to the index already selected
        // raises no change event.
        try
        {
        	seekBarPlay.IsEnabled = true;
            btnStop.IsEnabled = true;
            if (isPlay == true)
            {
                discImporter.Pause();
                discImporter.SetFlags(powerStatus.WORKING);
                btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                imgPausedStatus.Visibility = Visibility.Visible;
                imgPlayingStatus.Visibility = Visibility.Collapsed;
                txtPlayTimeInfo.Visibility = Visibility.Visible;
                isPlay = false;
                aTimer.Start();
                playStatus = PlayStatus.PAUSE;
            }
            else
            {
                if (m_IsLastFileTail == true)
                {
                    m_IsLastFileTail = false;
                    if (lstImageView.Items.Count == 1)
                    {
                        lstImageView.SelectedIndex = 0;
                        lstImageView_SelectionChanged(null, null);
                    }
                    else
                    {
                        lstImageView.SelectedIndex = 0;
                    }
                }
                // When Play fails on the last item the state becomes PAUSE. Otherwise it becomes
                // PLAY and PlayNext moves on to the next item.
                if (discImporter.Play() == false)
                {
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_PLAY_DEVICE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (m_CurrentPreviewIndex == m_TotalItemsSum - 1)
                    {
                        playStatus = PlayStatus.PAUSE;                        
                    }
                    else
                    {
                        playStatus = PlayStatus.PLAY;
                        PlayNext();
                    }
                    return;
                }
                // Volume is applied after Play so that a muted preview starts at 0.
                if (m_Muting == 0)
                {
                    discImporter.SetAudioVolume((int)sliderVolume.Value);
                }
                else
                {
                    discImporter.SetAudioVolume(0);
                }
                discImporter.SetFlags(powerStatus.PLAYING);
                aTimer.Start();
                btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PLAY_TOOLTIP));
                imgPausedStatus.Visibility = Visibility.Collapsed;
                imgPlayingStatus.Visibility = Visibility.Visible;
                txtPlayTimeInfo.Visibility = Visibility.Visible;
                isPlay = true;
                playStatus = PlayStatus.PLAY;
            }
        }
        catch { }
    }

    //プレビュー　ストップボタンを押したら
    private void btnStop_Click(object sender, RoutedEventArgs e)
    {
        PreviewStop();
    }
    
    // プレビュー　停止
    private void PreviewStop()
    {
        // Returns the preview to the start of the selected item and leaves it paused rather than
        // closed. The dispatcher maps position 0 (the first content for BDJ), the in-time is
        // added, and the volume is held at 0 across Pause. In STOP the Stop button stays disabled
        // until Play is pressed.
        try
        {
            m_IsLastFileTail = false;
            m_PreviewPos = 0;
            discImporter.Stop();
            discImporter.SetFlags(powerStatus.WORKING);
            m_PreviewPos = playDispatcher.Seeking(m_PreviewPos);
            discImporter.SetPreviewPos(m_PreviewPos + inTimes);
            discImporter.SetAudioVolume(0);
            discImporter.Pause();
            if (m_Muting == 0)
            {
                discImporter.SetAudioVolume((int)sliderVolume.Value);
            }

            imgPausedStatus.Visibility = Visibility.Collapsed;
            imgPlayingStatus.Visibility = Visibility.Collapsed;
            txtPlayTimeInfo.Visibility = Visibility.Visible;
            isPlay = false;
            playStatus = PlayStatus.STOP;

            seekBarPlay.Value = 0.0;
            btnStop.IsEnabled = false;

            seekBarPlay.Value = m_PreviewPos;
            txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
            
            btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
        }
        catch { }
    }

    
    //プレビュー　fastbackボタンを押したら
    private void btnPrevious_Click(object sender, RoutedEventArgs e)
    {
        try
        {
                // On the first item, and on any item after more than 1000 ms have played, the
                // current item restarts from its beginning and keeps its state: PLAY plays on,
                // while PAUSE and STOP stay paused. Within the first second of a later item, the
                // previous entry is selected and the selection handler takes over. For example,
                // 800 ms into the third item selects the second, while 5 s into it restarts the
                // third.
                m_IsLastFileTail = false;
            if (m_CurrentPreviewIndex == 0)
            {
                m_PreviewPos = 0;
                m_PreviewPos = playDispatcher.Seeking(m_PreviewPos);
                discImporter.SetPreviewPos(m_PreviewPos + inTimes);
                seekBarPlay.Value = m_PreviewPos;
                txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
                switch (playStatus)
                {    
                    case PlayStatus.PLAY:
                	    if (m_Muting == 1)
                        {
                            discImporter.SetAudioVolume(0);
                        }
                        else
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        // If the restart cannot play, the state is set to PLAY and PlayNext moves
                        // on to the next item.
                        if (discImporter.Play() == false)
                        {
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_PLAY_DEVICE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            playStatus = PlayStatus.PLAY;
                            PlayNext();
                        }
                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.PAUSE:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        
                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.STOP:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }

                        btnStop.IsEnabled = false;
                        discImporter.SetFlags(powerStatus.WORKING);
                        break;
                }
                return;
            }
            if (m_PreviewPos > 1000)
            {
                m_PreviewPos = 0;
                m_PreviewPos = playDispatcher.Seeking(m_PreviewPos);
                discImporter.SetPreviewPos(m_PreviewPos + inTimes);
                switch (playStatus)
                {
                    case PlayStatus.PLAY:
                        if (m_Muting == 1)
                        {
                            discImporter.SetAudioVolume(0);
                        }
                        else
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        discImporter.Play();
                        seekBarPlay.Value = m_PreviewPos;
                        txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);

                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.PAUSE:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        seekBarPlay.Value = m_PreviewPos;
                        txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);

                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.STOP:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        seekBarPlay.Value = m_PreviewPos;
                        txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
                        btnStop.IsEnabled = false;
                        discImporter.SetFlags(powerStatus.WORKING);
                        break;
                }
            }
            else
            {
                lstImageView.SelectedIndex = m_CurrentPreviewIndex - 1;
            }

            // Brings the status icons in line with the state that the branches above left.
            switch (playStatus)
            {
                case PlayStatus.PLAY:
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Visible;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    break;
                case PlayStatus.PAUSE:
                    imgPausedStatus.Visibility = Visibility.Visible;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    break;
                case PlayStatus.STOP:
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    break;
            }
            
            
        }
        catch { }
    }

    private void btnNext_Click(object sender, RoutedEventArgs e)
    {
        // Cleared so that PlayNext can tell this button press from the end of playback.
        isAutomaticLast = false;
        PlayNext();
    }
    
    private bool PlayNext()
    {
        try
        {
            // Before the last item, the next entry is selected and lstImageView_SelectionChanged
            // starts it in the current state. On the last item, a Next press only resets
            // isAutomaticLast and returns. The end of playback pauses the player, sets PAUSE and
            // marks m_IsLastFileTail, so the next Play starts again from the first item.
            if (m_CurrentPreviewIndex == m_TotalItemsSum - 1)
            {
            	//PlayListが再生の最後の一本だが、ボタンからPlayListの再生を終了する
                if (!isAutomaticLast)
            	{
            		isAutomaticLast = true;
            		return true;
            	}
            	aTimer.Start();
                switch (playStatus)
                {
                    case PlayStatus.PLAY:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }

                        if (isAutomaticLast)
                        {
                            playStatus = PlayStatus.PAUSE;
                        m_IsLastFileTail = true;
                        }
                        else
                        {
                            playStatus = PlayStatus.PLAY;     
                            isAutomaticLast = true;
                            isPlay = true;
                            if (discImporter.Play() == false)
                            {
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_PLAY_DEVICE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                playStatus = PlayStatus.PLAY;
                                PlayNext();
                            }
                        }
                            
                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.PAUSE:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        seekBarPlay.Value = m_PreviewPos;
                        txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, "00:00:00", strPreviewDuration);
                        discImporter.SetFlags(powerStatus.PLAYING);
                        break;
                    case PlayStatus.STOP:
                        discImporter.SetAudioVolume(0);
                        discImporter.Pause();
                        if (m_Muting == 0)
                        {
                            discImporter.SetAudioVolume((int)sliderVolume.Value);
                        }
                        btnStop.IsEnabled = false;
                        discImporter.SetFlags(powerStatus.WORKING);
                        break;
                }
            }
            else
            {
                // The next entry is addressed as m_CurrentPreviewIndex + 1, which is the selected
                // item's CurrentIndex plus one.
                lstImageView.SelectedIndex = m_CurrentPreviewIndex + 1;
            }
            // Brings isPlay, the icons and the Play tooltip in line with playStatus after either
            // branch.
            switch (playStatus)
            {
                case PlayStatus.PLAY:
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Visible;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PLAY_TOOLTIP));
                    break;
                case PlayStatus.PAUSE:
                    isPlay = false;
                    imgPausedStatus.Visibility = Visibility.Visible;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                    break;
                case PlayStatus.STOP:
                    isPlay = false;
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                    break;
            }
            
            return true;
        }
        catch
        {
            return false;
        }
    }
    //写真を常に取り込む checkbox checked changed
    private void chkImportAllPictures_Click(object sender, RoutedEventArgs e)
    {
        // Skipping already imported photos applies only when all pictures are imported, so the
        // second box is enabled together with the first.
        if (chkImportAllPictures.IsChecked == true)
        {
            chkDontImportTwice.IsEnabled = true;
        }
        else
        {
            chkDontImportTwice.IsEnabled = false;
        }
        UpdateSelectItemsInfo();
    }

    //取込み済みファイルを除く checkbox checked changed
    private void chkDontImportTwice_Click(object sender, RoutedEventArgs e)
    {
        UpdateSelectItemsInfo();
    }
    
    private void sliderVolume_ValueChange(object sender,RoutedEventArgs e)
    {
        try
        {
            // Ignored while LoadInitInfo sets the slider. Any other change unmutes, sends the
            // level to the host's volume control once it exists and to the importer, and stores it
            // in m_Volume so it can be saved.
            if (isInitSlider)
                return;

            int tmpVolume = (int)sliderVolume.Value;
            if (m_Muting != 0)
            {
                m_Muting = 0;
                imageMuting.Visibility = Visibility.Hidden;
                imageSpeaker.Visibility = Visibility.Visible;
                btnTrumpet.ToolTip = string.Format(stringLoader.GetString(BUTTON_MUTING_TOOLTIP));
                if (isInitHost == true)
                {
                    this.host.pVolumeControl.SetMute(false);
                }
            }

            if (isInitHost == true)
            {
                this.host.pVolumeControl.SetVolume(tmpVolume);
            }

            discImporter.SetAudioVolume(tmpVolume);
            m_Volume = tmpVolume;
        }
        catch { }
    }

    public void lstImageView_SelectionChanged(Object sender, RoutedEventArgs e)
    {
            m_IsLastFileTail = false;
        try
        {
            // While the list is still loading, any selection is cleared again and ignored.
            if (!isGetListComplete)
            {
                lstImageView.SelectedIndex = -1;
                return;
            }
            if (imageItems.Count < 1)
                return;
                
            aTimer.Start();

            // Reads the selected item's device index, duration and in-time, and resets the seek
            // bar to that duration in 1000 ms steps. The dispatcher then selects the file. In PLAY
            // the new item starts playing at its in-time; in PAUSE and STOP the player is stopped
            // and left paused at the in-time.
            m_CurrentPreviewIndex = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).CurrentIndex;
            strPreviewDuration = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).Duration;
            m_PreviewDuration = long.Parse(strPreviewDuration);
            strPreviewDuration = FormatTime(m_PreviewDuration);
            string strPlayTime = "00:00:00";

            seekBarPlay.Maximum = m_PreviewDuration;
            seekBarPlay.Minimum = 0;
            seekBarPlay.SmallChange = 1000;
            m_PreviewPos = 0;
            playDispatcher.SelectbyIndex();

            String inTimesText = (lstImageView.SelectedItem as BDJDataCollection.ImageItem).InTimes;
            if (string.IsNullOrEmpty(inTimesText) || inTimesText == "")
            {
                inTimes = 0;
            }
            else
            {
                inTimes = long.Parse(inTimesText);
            }

            // A duration of -1 in the list is replaced by the value read from the importer, and
            // the seek bar maximum follows it.
            if (m_PreviewDuration == -1)
            {
                String strDuration = null;
                discImporter.GetContentsStringValue(ref strDuration, Duration, m_CurrentPreviewIndex);
                m_PreviewDuration = long.Parse(strDuration);
                strPreviewDuration = FormatTime(m_PreviewDuration);
                seekBarPlay.Maximum = m_PreviewDuration;
            }

            seekBarPlay.Value = m_PreviewPos;
            txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, strPlayTime, strPreviewDuration);


            if (isPlay)
            {
                btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PLAY_TOOLTIP));
            }
            else
            {
                btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
            }
            switch (playStatus)
            {
                case PlayStatus.PLAY:
                    
                    discImporter.SetPreviewPos(m_PreviewPos + inTimes);
                    
                    if (m_Muting == 1)
                    {
                        discImporter.SetAudioVolume(0);
                    }
                    else
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }
                    seekBarPlay.IsEnabled = true;
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Visible;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    if (discImporter.Play() == false)
                    {
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_PLAY_DEVICE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // PlayNext runs in both cases. With PAUSE on the last item it only pauses
                        // there.
                        if (m_CurrentPreviewIndex == m_TotalItemsSum - 1)
                        {
                            playStatus = PlayStatus.PAUSE;
                            PlayNext();
                        }
                        else
                        {
                            playStatus = PlayStatus.PLAY;
                            PlayNext();
                        }
                    }
                    break;
                case PlayStatus.PAUSE:
                    discImporter.Stop();
                    discImporter.SetPreviewPos(inTimes);
                    discImporter.SetAudioVolume(0);
                    discImporter.Pause();
                    if (m_Muting == 0)
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }
                    seekBarPlay.IsEnabled = true;
                    imgPausedStatus.Visibility = Visibility.Visible;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    break;
                case PlayStatus.STOP:
                    discImporter.Stop();
                    discImporter.SetPreviewPos(inTimes);
                    discImporter.SetAudioVolume(0);
                    discImporter.Pause();
                    if (m_Muting == 0)
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    btnStop.IsEnabled = false;
                    break;
            }
        }
        catch { }
    }

    private void seekBarPlay_ValueChanged(object sender, RoutedEventArgs e)
    {
    }

    private void seekBarPlay_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {

        try
        {
            // IsChangedManually, also set on mouse down, keeps timer ticks from moving the bar
            // during the seek. It is cleared again at the end of this handler.
            IsChangedManually = true;
            discImporter.Pause();
            m_PreviewPos = (long)seekBarPlay.Value;
            string strPlayTime = FormatTime(m_PreviewPos);
            // The bar value goes through the dispatcher. For BDJ this selects the content file and
            // returns the position inside it; for normal items it returns the value unchanged. For
            // example, a bar value of 65,000 is shown as 00:01:05.
            long SeekPos = playDispatcher.Seeking(m_PreviewPos);

            switch (playStatus)
            {
                case PlayStatus.PLAY:
                    discImporter.SetPreviewPos(SeekPos);

                    if (m_Muting == 1)
                    {
                        discImporter.SetAudioVolume(0);
                    }
                    else
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }

                    // On the last item, playback resumes only when the target lies before the
                    // item's duration, so seeking to the very end leaves the player paused.
                    if (m_CurrentPreviewIndex == m_TotalItemsSum - 1)
                    {
                        if (SeekPos < m_PreviewDuration)
                        {
                            discImporter.Play();
                        }
                    }
                    else
                    {
                        discImporter.Play();
                    }
                    break;
                case PlayStatus.PAUSE:
                    discImporter.SetPreviewPos(SeekPos);
                    discImporter.SetAudioVolume(0);
                    discImporter.Pause();
                    if (m_Muting == 0)
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }
                    txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, strPlayTime, strPreviewDuration);
                    break;
                case PlayStatus.STOP:
                    discImporter.SetPreviewPos(SeekPos);
                    discImporter.SetAudioVolume(0);
                    discImporter.Pause();
                    if (m_Muting == 0)
                    {
                        discImporter.SetAudioVolume((int)sliderVolume.Value);
                    }
                    txtPlayTimeInfo.Text = string.Format(strPlayTimeSource, strPlayTime, strPreviewDuration);
                    break;
            }

            IsChangedManually = false;

            m_IsLastFileTail = false;
        }
        catch { }
    }

    private void seekBarPlay_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        IsChangedManually = true;
    }
    
    public BDJDataCollection.ImageList ImageItems
    {
    	get
    	{
    		return imageItems;
    	}
    	set
    	{
    		// The setter replaces only the field. The list binding made in Loaded keeps the object
    		// it was given then.
    		imageItems = value;
    	}
    }

    //クリックされたヘッダを記憶.
    private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
    {
        // Sorts by the header's Tag used as a property path. A new header sorts ascending, and the
        // same header toggles the direction; the arrow template moves to the clicked header. A
        // header without a Column returns after the old arrow has already been removed.
        GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
        if (headerClicked != null)
        {
            // Remove arrow from previously sorted header.
            if (_lastHeaderClicked != null)
                _lastHeaderClicked.ContentTemplate = null;
            ListSortDirection direction;
            if (headerClicked != _lastHeaderClicked)
                direction = ListSortDirection.Ascending;
            else
            {
                if (_lastDirection == ListSortDirection.Ascending)
                    direction = ListSortDirection.Descending;
                else
                    direction = ListSortDirection.Ascending;
            }

            if (headerClicked.Column == null)
                return;

            string header = headerClicked.Tag.ToString();
            Sort(header, direction);
            if (direction == ListSortDirection.Ascending)
                headerClicked.ContentTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
            else
                headerClicked.ContentTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
            _lastHeaderClicked = headerClicked;
            _lastDirection = direction;
        }
        this.lstImageView.UpdateLayout();
    }

    //指定した列を渡す方向に並び替える
    //  columnName:ソート対象の列（DataGridColumn.SortMemberPathで指定したもの）
    // direction:ASC or DESC
    private void Sort(string sortBy, ListSortDirection direction)
    {
        ICollectionView dataView = CollectionViewSource.GetDefaultView(lstImageView.ItemsSource);
        // Clears any previous sort first, so only one column sorts at a time.
        dataView.SortDescriptions.Clear();
        SortDescription sd = new SortDescription(sortBy, direction);
        dataView.SortDescriptions.Add(sd);
        dataView.Refresh();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Deletes this mode's temp folder with everything in it. The finally block then saves mute
        // and volume and shuts the whole application down, even when the delete failed.
        try
        {
            if (this.DiscHDDType == OnimushaModule.Disc)
            {
                sonyTempPath = Path.GetTempPath() + sonyTempFolderName + Disc;
                if (OnimushaUICommon.DiskInfoManager.PathExists(sonyTempPath))
                {
                    Directory.Delete(sonyTempPath, true);
                }
            }

            if (this.DiscHDDType == OnimushaModule.HDD)
            {
                sonyTempPath = Path.GetTempPath() + sonyTempFolderName + HDD;
                if (OnimushaUICommon.DiskInfoManager.PathExists(sonyTempPath))
                {
                    Directory.Delete(sonyTempPath, true);
                }
            }
        }
        catch
        {
        }
        finally
        {
            RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Muting.ToString(), m_Muting);
            RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Volume.ToString(), m_Volume);
            Application.Current.Shutdown();
        }
        

    }

    //前回の設定を保持
    private void SaveLastSetInfo()
    {
        // Copies the check boxes and selections into the fields and writes them to the HDD section
        // for hard-disk types, or to the Disc section for every other type except DVD_NONE.
        // discType starts as HD_DISC, so the Disc section is used until a drive has been queried.
        // LeaveContentsWhenCancel is always saved as 1.
        try
        {
            if (this.chkImportAllPictures.IsChecked == true)
            {
                m_IsImportAllPictures = 1;
            }
            else
            {
                m_IsImportAllPictures = 0;
            }

            //取り込み済みファイルを除く チェックボックス値保存
            if (this.chkDontImportTwice.IsChecked == true)
            {
                m_IsDontImportTwice = 1;
            }
            else
            {
                m_IsDontImportTwice = 0;
            }

            if (this.chkIsGreateNewFolder.IsChecked == true)
            {
                m_IsCreateFolder = 1;
            }
            else
            {
                m_IsCreateFolder = 0;
            }

            m_IsLeaveContentsWhenCancel = 1;

            strDestinationFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
            strSourceDrive = (cboSourceDrive.SelectedItem as SourceDrive).Drive;
            m_Volume = (int)sliderVolume.Value;

            if (this.discType == dvdDiscType.DVD_HDD_DISC || this.discType == dvdDiscType.HDD_DISC)
            {
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.SourceDrive.ToString(), strSourceDrive);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.ImportAllPictures.ToString(), m_IsImportAllPictures);
if (ImportXmlParser.Parser == null)
{
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.DontImportTwice.ToString(), m_IsDontImportTwice);
}                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.CreateFolder.ToString(), m_IsCreateFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.DestinationFolder.ToString(), strDestinationFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Muting.ToString(), m_Muting);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Volume.ToString(), m_Volume);
            }
            else if (this.discType != dvdDiscType.DVD_NONE)
            {
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.SourceDrive.ToString(), strSourceDrive);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.ImportAllPictures.ToString(), m_IsImportAllPictures);
if (ImportXmlParser.Parser == null)
{
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.DontImportTwice.ToString(), m_IsDontImportTwice);
}                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.CreateFolder.ToString(), m_IsCreateFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.DestinationFolder.ToString(), strDestinationFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Muting.ToString(), m_Muting);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, DiskRegisterItem.Volume.ToString(), m_Volume);
            }
        }
        catch { }
    }

    //親ウインドウにディスク情報変わる
    //で、プレビュー用メタ情報割り込み
    public void Update(discEventCode eventCode, String fileName,String ThumbName, int currentNo, int TotalNum, 
                       int progress, int totalProgress, int remainTime, String desFileName, CopyFileInfo copyFileInfo)
    {
        // Each case either queues work, marshals it to the UI thread, or asks the importer to skip
        // to the next file. UPDATE_PREVIEW_INFO queues one item, with its index carried in
        // progress. UPDATE_MESSAGE ends the list: BDJ finishes at once, while other discs queue a
        // marker behind the pending items so the totals are computed after all of them.
        switch (eventCode)
        {
            case discEventCode.UPDATE_PREVIEW_INFO:
                LoadImageInfo(fileName, progress);
                break;
            case discEventCode.RELOAD_VIDEO_IMAGE:
            	UpdateVideoImage(progress);
                break;
            case discEventCode.PREVIEW_FILE_CORRUPTED:		//プレビュー動画が開けない場合
                discImporter.ImportNextFile(0, 0);
                break;
            case discEventCode.UPDATE_MESSAGE:				//動画リストの全ファイル情報取得完了
                if (bdType == DiscType.BDJava)
                {
                	UpdateGetListComplete();
                    // SelectImageListIndex sleeps 100 ms on the calling thread before it queues
                    // the totals.
                    SelectImageListIndex();
                }
                else
                {
                    LoadImageInfo(GET_LIST_COMPLETE,progress);
                }
                break;
             case discEventCode.DEVICE_QUERYSUSPEND:
                DiscUpdatePowerCurrent();
                break;
            case discEventCode.DEVICE_QUERYSTANDBY:

                DiscUpdatePowerProgram();

                break;
            case discEventCode.DEVICE_QUERYRESUME:
                DiscUpdatePowerResume();
                break;
            default:
                break;
        }
    }

    #region discChangePower

    delegate void dlgtDiscUpdatePowerResume();
    private void DiscUpdatePowerResume()
    {
        // A resume is handled asynchronously: the preview is stopped back to its start once the UI
        // thread gets to it.
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtDiscUpdatePowerResume(cllDiscUpdatePowerResume));
    }
    private void cllDiscUpdatePowerResume()
    {
        discImporter.SetFlags(powerStatus.WORKING);  
        PreviewStop();

    }

    delegate void UpdatePowerCurrent();
    private void DiscUpdatePowerCurrent()
    {
        // Invoke waits until the preview has stopped before the suspend query returns.
        Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePowerCurrent(cllDiscUpdatePowerCurrent));
    }
    private void cllDiscUpdatePowerCurrent()
    {
        discImporter.SetFlags(powerStatus.WORKING);

        PreviewStop();
    }


    delegate void UpdatePowerProgram();
    private void DiscUpdatePowerProgram()
    {
        // A standby query saves the settings and closes the window, and OnClosing then shuts the
        // application down.
        Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePowerProgram(cllDiscUpdatePowerProgram));
    }
    private void cllDiscUpdatePowerProgram()
    {
        SaveLastSetInfo();
        Close();
    }    
    #endregion 

    #region Display load message
    private delegate void DlgtUpdateGetListComplete();
    private void UpdateGetListComplete()
    {
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new DlgtUpdateGetListComplete(CallUpdateGetListComplete));
    }
    private void CallUpdateGetListComplete()
    {
        lblWaitingMode.Visibility = Visibility.Hidden;
    }
    private delegate void UpdateImageListIndex();

    /// <summary>
    /// The thread sleeps 100 ms before the list totals are applied
    /// on the UI thread.
    /// </summary>
    private void SelectImageListIndex()
    {
        Thread.Sleep(100);
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateImageListIndex(cllSelectImageListIndex));
    }
    private void cllSelectImageListIndex()
    {
        // Finishes loading. It sums the listed items' sizes into m_TotalItemsSize, shows the
        // total, video and photo sizes, sets isGetListComplete, and selects the first item, which
        // starts the preview through lstImageView_SelectionChanged. Items of 700,000,000 and
        // 300,000,000 bytes plus 50,000,000 photo bytes give 1,000,000,000 bytes for video and
        // 1,050,000,000 in all, before formatting.
        int totalPhotoFileCount = 0;
        long totalPhotoFileSize = 0;
        long importedPhotoFileSize = 0;
        string totalPhotoFileSizeStr = null;
        discImporter.GetPhotoInfo(ref totalPhotoFileCount, ref totalPhotoFileSize, ref importedPhotoFileSize);
        totalPhotoFileSizeStr = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(totalPhotoFileSize);

        int tempItemCount = imageItems.Count;
        long totalMovieSize = 0;
        string movieSizeText = null;
        for (int currentImageItem = 0; currentImageItem < tempItemCount; currentImageItem++)
        {
            totalMovieSize += imageItems[currentImageItem].Size;
        }

        m_TotalItemsSize = totalMovieSize;
        movieSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(totalMovieSize);
        string allSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(totalMovieSize + totalPhotoFileSize);
        txtAllFileSize.Text = string.Format(stringLoader.GetString(ALL_FILE_SIZE), allSizeText, movieSizeText, totalPhotoFileSizeStr);
        // Must be set before the selection below, otherwise lstImageView_SelectionChanged would
        // clear the selection again.
        isGetListComplete = true;
        lstImageView.SelectedIndex = 0;
        btnPlay.IsEnabled = true;
        btnPrevious.IsEnabled = true;
        btnNext.IsEnabled = true;
        seekBarPlay.IsEnabled = true;
        // An empty list on a real drive shows the "no content" message instead of the list.
        if (tempItemCount < 1 && !(cboSourceDrive.SelectedItem as SourceDrive).DriveVolumn.Equals(stringLoader.GetString(CANNOT_FIND_DRIVE)))
        {
            txtImageView.Text = stringLoader.GetString(IMP_DI_01_RES_40_2);
            txtImageView.Visibility = Visibility.Visible;
            lstImageView.Visibility = Visibility.Collapsed;
        }

        // The photo boxes are enabled only when the disc has photos, and the skip-imported box
        // only when all pictures are imported.
        if (totalPhotoFileSize > 0)
        {
            chkImportAllPictures.IsEnabled = true;

            if (chkImportAllPictures.IsChecked == true)
            {
                chkDontImportTwice.IsEnabled = true;
            }
            else
            {
                chkDontImportTwice.IsEnabled = false;
            }
        }
        else
        {
            chkImportAllPictures.IsEnabled = false;
            chkDontImportTwice.IsEnabled = false;
        }
        UpdateSelectItemsInfo();
    }

    private void LoadImageInfo(String fileName, int itemIndex)
    {
    	// Each event adds one [fileName, index] entry under the lock and starts its own background
    	// worker. The workers take turns through m_LoadImageInfoMutex.
    	object[] fileNameInstance = {fileName, itemIndex};
        lock (m_FileNameList)
        {
            m_FileNameList.Add(fileNameInstance);
        }
        UpdateImageInfoThread();
    }
    
    //Thread Version
    private void UpdateImageInfoThread()
    { 
			
		Thread TheThread = new Thread(UpdateImageInfoThreadFun);
        TheThread.IsBackground = true;
		TheThread.Priority = ThreadPriority.Normal;
    	TheThread.Start();
		
    }
    private void UpdateImageInfoThreadFun()
    {
        // Takes the head of the queue. For an item, it reads all of the item's properties into the
        // shared m_str fields, hands them to the UI thread synchronously, and only then removes
        // the entry. For the GET_LIST_COMPLETE marker it empties the queue and finishes the list.
        // If a read throws, the mutex is still released, the entry stays at the head, and the next
        // worker takes it again.
        m_LoadImageInfoMutex.WaitOne();
        try
        {
            if (m_FileNameList.Count > 0)
            {


                object[] fileNameList = (object[])m_FileNameList[0];
                m_FileName = fileNameList[0].ToString();
                // Convert.ToInt16 turns the boxed index into a 16-bit value before it widens to
                // int.
                m_ProgressIndex = Convert.ToInt16(fileNameList[1]);
                if (m_FileName != GET_LIST_COMPLETE)
                {
                    discImporter.GetContentsStringValue(ref this.m_strTitle, SubTitle, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strVideoTitle, DvdVideoTitle, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strVideoChapter, DvdVideoChapter, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strSize, Size, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strDuration, Duration, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strCreateDate, CreatedDateTime, m_ProgressIndex);
                    discImporter.GetContentsStringValue(ref this.m_strTimes, ContentInTimes, m_ProgressIndex); //for LFIO
                    discImporter.GetContentsStringValue(ref this.m_strImagePath, CoverArt, m_ProgressIndex);

                    ThreadUpdateImageInfo(m_FileName, m_ProgressIndex);
                    lock (m_FileNameList)
                    {
                        m_FileNameList.RemoveAt(0);
                    }
                }
                else
                {
                    lock (m_FileNameList)
                    {
                        m_FileNameList.Clear();
                    }
                    UpdateGetListComplete();
                    SelectImageListIndex();
                }

            }
            
        }
        catch { }
        finally
        {
            m_LoadImageInfoMutex.ReleaseMutex();
        }
    }
    
    private delegate bool DlgtThreadUpdateImageInfo(string fileName, int itemIndex);
    
	private void ThreadUpdateImageInfo(string fileName, int itemIndex)
	{
	    // Invoke blocks this worker until the UI thread has used the m_str fields, so the next
	    // worker cannot overwrite them first.
	    Dispatcher.Invoke(DispatcherPriority.Send, 
	    	                                             new DlgtThreadUpdateImageInfo(UpdateLoadedImageInfo), 
	    	                                             fileName, itemIndex);
    }
    
    private bool UpdateLoadedImageInfo(string fileName, int itemIndex)
    {
    	// Builds one list item on the UI thread. Results are dropped unless the event's file name
    	// equals the selected drive path, so items from a drive the user has left are not added.
    	// BDJ contents go to the parser, which returns the item of their play unit. Other items
    	// are built from the m_str fields.
    	if (cboSourceDrive.SelectedItem == null)
            return false;
    	string selectedDrive = (cboSourceDrive.SelectedItem as SourceDrive).Drive;
    	if (bdType == DiscType.BDJava)
    	{
    		if (!fileName.Equals(selectedDrive))
                return false;
    		
    	}
    	else
    	{
    		if (!m_FileName.Equals(selectedDrive))
                return false;
    	}
        
        
        string titleStr = null;
        string sizeStr = null;
        string durationStr = null;
        string coverStr = null;
        string inTimesStr = null;

        txtImageView.Visibility = Visibility.Collapsed;
        lstImageView.Visibility = Visibility.Visible;

        BDJDataCollection.ImageItem image = null;

        image = new BDJDataCollection.ImageItem();
        if(bdType == DiscType.BDJava)
        {
			try
			{
			    BDJDataCollection.Content newContent = new BDJDataCollection.Content();
			
			
				String titleSetNumStr = String.Empty;
				String programNumStr = String.Empty;
             	
                discImporter.GetContentsStringValue(ref titleStr, SubTitle, itemIndex);
                // EssentialListIndex keeps the device index of this content. Imports and seeks
                // address the content's file by this index.
                newContent.EssentialListIndex = itemIndex;
             	
                discImporter.GetContentsStringValue(ref titleSetNumStr, DvdVideoTitle, itemIndex);
                UInt32 uiNumber = 0;
                bool status = UInt32.TryParse(titleSetNumStr, out uiNumber);
                newContent.Title = uiNumber;
                
                discImporter.GetContentsStringValue(ref programNumStr, DvdVideoChapter, itemIndex);
                status &= UInt32.TryParse(programNumStr, out uiNumber);
                newContent.Chapter = uiNumber;
             	
                long tempSize = 0;

                discImporter.GetContentsStringValue(ref sizeStr, Size, itemIndex);
                
                status &= long.TryParse(sizeStr, out tempSize);
                newContent.Size = tempSize;
                
                discImporter.GetContentsStringValue(ref durationStr, Duration, itemIndex);
                status &= long.TryParse(durationStr, out tempSize);
                newContent.Duration = tempSize;
                
	            discImporter.GetContentsStringValue(ref inTimesStr, ContentInTimes, itemIndex); //for LFIO
                newContent.InTimes = inTimesStr;
                
				discImporter.GetContentsStringValue(ref coverStr, CoverArt, itemIndex);
				newContent.ImagePath = coverStr;
				
		        // UpdateAllList returns the item of the play unit this content belongs to. A null
		        // result drops the content without adding an item.
		        BDJDataCollection.ImageItem instance =  bdjparser.UpdateAllList(newContent, imgMode);
		        if (instance == null)
		        {
		        	return false;
		        }
		        // A title is set only when IsNewPlayUnit reports a new unit. An empty title uses
		        // the running counter, so the first untitled unit shows 0001.
		        if (bdjparser.IsNewPlayUnit())
		        {
		        	if (string.IsNullOrEmpty(titleStr))
		        	{
                        imgItemBDJIndex++;
                        string bdjIndex = imgItemBDJIndex.ToString("0000");
                        instance.Title = string.Format(stringLoader.GetString(IMP_DI_01A_RES_7_2), bdjIndex);
		        	}
		        	else
		        	{
		        		instance.Title = titleStr;
		        	}
		        }
                // New BDJ units start unchecked, and the selection totals are recomputed right
                // away.
                instance.Status = false;				
                UpdateSelectItemsInfo();
                return true;
			}
			catch { return false; }
        }
        else
        {
        try
        {


            // The title is read again for m_ProgressIndex. An empty title becomes the resource
            // text with the index plus one, so index 4 gives 0005.
            discImporter.GetContentsStringValue(ref m_strTitle, SubTitle, m_ProgressIndex);
            if (string.IsNullOrEmpty(m_strTitle))
            {
                string defaultTitle = (m_ProgressIndex + 1).ToString("0000");
                image.Title = string.Format(stringLoader.GetString(IMP_DI_01A_RES_7_2), defaultTitle);
            }
            else
            {
                image.Title = m_strTitle;
            }


            //同じタイトルの場合は再生時間を合算する
            if (DiscHDDType == OnimushaModule.Disc)
            {
                // In Disc mode, an item whose title equals one already listed is merged: its
                // duration is added to the listed item, so 60000 and 30000 give "90000", and no
                // new item is added.
                foreach (BDJDataCollection.ImageItem instance in imageItems)
                {
                    if (instance.Title.Equals(image.Title))
                    {
                        discImporter.GetContentsStringValue(ref m_strDuration, Duration, m_ProgressIndex);
                        long oDuration = int.Parse(m_strDuration) + int.Parse(instance.Duration);
                        instance.Duration = oDuration.ToString();
                        UpdateSelectItemsInfo();
                        return true;
                    }
                }
            }

            // TryParse writes 0 on failure, so an unparsable title-set number, chapter or size
            // becomes 0 rather than the -1 the locals start with.
            int intValue = -1;
            int.TryParse(m_strVideoTitle, out intValue);
            image.VideoTitle = intValue;
            int.TryParse(m_strVideoChapter, out intValue);
            image.VideoChapter = intValue;
            long longValue = -1;
            long.TryParse(m_strSize, out longValue);
            image.Size = longValue;
            image.Duration = m_strDuration;
            image.Date = m_strCreateDate;
            // The in-time offset is the one the worker fetched into m_strTimes for this item.
            image.InTimes = m_strTimes;

            BitmapImage bmp = new BitmapImage();
            if (string.IsNullOrEmpty(m_strImagePath) || m_strImagePath == "")
            {
                image.BlackBackgroundConverter = false;
            }
            else
            {
                // OnLoad caching decodes the image before using closes the stream. Decoding at 96
                // px width keeps only a thumbnail-sized bitmap in memory.
                using (FileStream imageStream = new FileStream(m_strImagePath, FileMode.Open, FileAccess.Read))
                {
                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = imageStream;
                    bmp.DecodePixelWidth = 96;
                    bmp.EndInit();
                }
                image.Images = bmp;
                image.QuestionMarkVisible = false;
                image.BlackBackgroundConverter = true;
            }

            // New items start unchecked, and their CurrentIndex is the device index that imports
            // and previews use.
            image.Status = false;
            image.CurrentIndex = this.m_ProgressIndex;
            image.SpecialFeatures = this.imgMode;
            // Items with zero size and a duration that is empty or "0" are not listed, but the
            // selection totals are still recomputed.
            if (image.Size != 0 ||(!string.IsNullOrEmpty( m_strDuration ) && m_strDuration != "0"))
            {
                ImageItems.Add(image);
            }
            
            UpdateSelectItemsInfo();
            return true;
        }
        catch { return false; }
        }
        

    }
    #endregion  

    #region update image
    delegate void UpdateImage(int itemIndex);
    private void UpdateVideoImage(int itemIndex)
    {
        // Marshals to the UI thread, because the item images are bound to the list.
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateImage(cllUpdateVideoImage), itemIndex);
    }
    /// <summary>
    /// This replaces the cover image of the item whose device index is itemIndex. Merged or
    /// skipped items leave gaps, so the number is not used as a list position.
    /// </summary>
    private void cllUpdateVideoImage(int itemIndex)
    {
        // Replaces the cover of every listed item with this device index. EndInit with no
        // UriSource throws, and the catch absorbs it, so an empty path leaves the existing images
        // as they are.
        try
        {
        	
            string coverimg = null;

            discImporter.GetContentsStringValue(ref coverimg, CoverArt, itemIndex);
            BitmapImage images = new BitmapImage();
            images.BeginInit();
            if (!string.IsNullOrEmpty(coverimg) && coverimg != "")
            {
                images.UriSource = new Uri(coverimg);

            }
            images.EndInit();
            foreach (BDJDataCollection.ImageItem item in imageItems)
            {
                if (item.CurrentIndex == itemIndex)
                    item.Images = images;
            }
        }
        catch (System.Exception) { }
    }
    #endregion

    #region handling Device changes

    public void UpdateDeviceInfo(deviceEvent devent, String drive, String driveWithLabel)
    {
        // Entry point for drive arrival and removal, from the poll thread or the device observer.
        // Both cases are queued to the UI thread.
        switch (devent)
        {
            case deviceEvent.DEVICE_ARRIVAL:
                OccurDeviceArrival(drive, driveWithLabel);
                break;
            case deviceEvent.DEVICE_DELETED:
                OccurDeviceDeleted(drive, driveWithLabel);
                break;
        }
    }


    delegate void UpdateDeviceWhenDeviceArrival(String drive, String driveWithLabel);
    private void OccurDeviceArrival(String drive, String driveWithLabel)
    {
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateDeviceWhenDeviceArrival(cllOccurDeviceArrival), drive, driveWithLabel);
    }
    private void cllOccurDeviceArrival(String drive, String driveWithLabel)
    {
        try
        {
            // Queries the new drive's type and adds the drive when it fits the window mode. An HDD
            // window takes DVD_HDD_DISC drives and ready HDD_DISC drives; a Disc window takes the
            // optical formats listed below. A hard disk that is not ready yet is skipped, and the
            // poll reports it again once its ready state changes.
            bool connectFlag = false;
            dvdDiscType createdType = dvdDiscType.DVD_NONE;
            createdType = discImporter.GetDiscType(drive, isDisk);

            if (createdType == dvdDiscType.HDD_DISC)
            {
                DriveInfo[] localDrives = System.IO.DriveInfo.GetDrives();
                foreach (System.IO.DriveInfo tempDrive in localDrives)
                {
                    if (tempDrive.Name.Equals(drive) && tempDrive.IsReady == true)
                    {
                        connectFlag = true;
                    }
                }
                
            }
            else
                {
                    connectFlag = true;
                }
           
            //HDD Only.
            if (createdType == dvdDiscType.DVD_HDD_DISC && DiscHDDType == OnimushaModule.HDD)
            {
                if (connectFlag)
                        DriveAdd(drive,driveWithLabel);
            }
            else if (createdType == dvdDiscType.HDD_DISC && DiscHDDType == OnimushaModule.HDD)
            {
                if (connectFlag)
                    DriveAdd(drive, driveWithLabel);
            }
            else if (DiscHDDType == OnimushaModule.Disc)
            {
                switch (createdType)
                {
                    case dvdDiscType.DVD_VIDEO:
                    case dvdDiscType.DVD_VR1:
                    case dvdDiscType.DVD_VR2:
                    case dvdDiscType.AVCHD_DISC:
                    case dvdDiscType.BDAV_DISC:
                    case dvdDiscType.BDMV_DISC:
                    case dvdDiscType.HD_DISC:
                        if (connectFlag)
                            DriveAdd(drive, driveWithLabel);
                        break;
                }
            }

        }
        catch { }
    }
    
    private void DriveAdd(String drive, string driveWithLabel)
    {
        // Ignores a drive that is already listed. When the list holds only the placeholder, the
        // placeholder is replaced and the new drive selected, which opens it. Otherwise the drive
        // is appended. With an empty list, the drive is added and selected.
        string sourceDrivePath = null;
        string sourceDrivePathCheck = null;

        //まだドライブ情報見つけない場合、ドライブ結びつき
        if (cboSourceDrive.Items.Count > 0)
        {
            for (int i = 0; i < sourceDrives.Count; i++)
            {
                sourceDrivePath = sourceDrives[i].Drive;
                if (drive.Equals(sourceDrivePath))
                {
                    return;
                }
            }

            sourceDrivePathCheck = (cboSourceDrive.SelectedItem as SourceDrive).DriveVolumn;
            if (sourceDrivePathCheck.Equals(stringLoader.GetString(CANNOT_FIND_DRIVE)))
            {
                sourceDrives.Clear();
                SourceDrive newInstance = new SourceDrive();
                newInstance.Drive = drive;
                newInstance.DriveVolumn = driveWithLabel;
                sourceDrives.Add(newInstance);
                cboSourceDrive.SelectedIndex = 0;
            }
            else
            {
                SourceDrive newInstance = new SourceDrive();
                newInstance.Drive = drive;
                newInstance.DriveVolumn = driveWithLabel;
                sourceDrives.Add(newInstance);
            }
           
        }
        else
        {
            SourceDrive newInstance = new SourceDrive();
            newInstance.Drive = drive;
            newInstance.DriveVolumn = driveWithLabel;
            sourceDrives.Add(newInstance);
            if (cboSourceDrive.Items.Count == 1)
            {
                cboSourceDrive.SelectedIndex = 0;
            }
        }
    }

    delegate void UpdateDeviceWhenDeviceDeleted(String drive, String driveWithLabel);
    private void OccurDeviceDeleted(String drive, String driveWithLabel)
    {

        Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateDeviceWhenDeviceDeleted(cllOccurDeviceDeleted), drive, driveWithLabel);
    }
    private void cllOccurDeviceDeleted(String drive, String driveWithLabel)
    {
        // Removes the drive from the combo, and a drive that is not selected is simply removed.
        // When the selected drive goes, the wrapper is told first through PrepareChanageDriver. If
        // that drive was at index 0, the preview and the item list are reset, and the placeholder
        // is added when no drive is left. Index 0 is then selected, which opens the next drive or
        // shows the placeholder.
        bool currentDrive = false;
        int sameDeviceIndex = -1;
        for (int i = 0; i < cboSourceDrive.Items.Count; i++)
        {
            string item = (cboSourceDrive.Items[i] as SourceDrive).Drive;
            string cmpStr = drive;
            if (item.Equals(cmpStr))
            {
                sameDeviceIndex = i;
                if (cboSourceDrive.SelectedIndex == i)
                {
                    currentDrive = true;
                    discImporter.PrepareChanageDriver();
                }
            }
        }

        // A drive that is not listed is ignored.
        if (sameDeviceIndex == -1)
        {
            return;
        }
        if (currentDrive == false)
        {
            sourceDrives.RemoveAt(sameDeviceIndex);
        }
        else
        {
            if (sameDeviceIndex == 0)
            {
                if (lstImageView.Items.Count > 0 && this.cboSourceDrive.SelectedIndex == 0)
                {
                    imgPausedStatus.Visibility = Visibility.Collapsed;
                    imgPlayingStatus.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Visible;
                    isPlay = false;
                    playStatus = PlayStatus.STOP;
                    seekBarPlay.Value = 0.0;
                    btnStop.IsEnabled = false;
                    btnPlay.ToolTip = string.Format(stringLoader.GetString(BUTTON_PAUSE_TOOLTIP));
                    txtDiscType.Text = "";
                    lblWaitingMode.Visibility = Visibility.Hidden;
                    borderNoneWindow.Visibility = Visibility.Visible;
                    borderPlayWindow.Visibility = Visibility.Collapsed;
                    txtPlayTimeInfo.Visibility = Visibility.Collapsed;
                    m_TotalItemsSize = 0;
                    string photoSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                    string movieSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                    string allSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(0);
                    txtAllFileSize.Text = string.Format(stringLoader.GetString(ALL_FILE_SIZE), allSizeText, movieSizeText, photoSizeText);
                    imageItems.Clear();
                    UpdateSelectItemsInfo();
                }
                sourceDrives.RemoveAt(0);
                if (cboSourceDrive.Items.Count < 1)
                {
                    txtDiscType.Text = "";
                    lblWaitingMode.Visibility = Visibility.Hidden;
                    SourceDrive newInstance = new SourceDrive();
                    newInstance.Drive = stringLoader.GetString(CANNOT_FIND_DRIVE);
                    newInstance.DriveVolumn = stringLoader.GetString(CANNOT_FIND_DRIVE);
                    sourceDrives.Add(newInstance);
                    
                }
                cboSourceDrive.SelectedIndex = 0;
                UpdateSelectItemsInfo();
            }
            else
            {
                sourceDrives.RemoveAt(sameDeviceIndex);
                cboSourceDrive.SelectedIndex = 0;
            }

        }
    }
    
    			private void CapturingStart()
			{
			}
    #endregion

    private void chkThumbnail_Click(object sender, RoutedEventArgs e)
    {
        UpdateSelectItemsInfo();
    }

    private void chkListView_Click(object sender, RoutedEventArgs e)
    {
        UpdateSelectItemsInfo();
    }

    private void chkDetailView_Click(object sender, RoutedEventArgs e)
    {
        UpdateSelectItemsInfo();
    }
    
    private void UpdateSelectItemsInfo()
    {
        // Recounts the checked items and their bytes, shows "selected / total" with the size, and
        // enables the view and selection buttons only when items exist. Once the list is complete,
        // Import is enabled when the import size, computed as in CheckDiskSpace, is above 0. For
        // example, 700,000,000 selected bytes, 50,000,000 photo bytes and 20,000,000 already
        // imported give 730,000,000 with both photo boxes checked. Before that, only the sizes are
        // shown, with photos counted as 0.
        m_TotalItemsSum = imageItems.Count;
        m_SelectItemsSum = 0;
        m_SelectItemsSize = 0.0f;
        for (int index = 0; index < m_TotalItemsSum; index++)
        {
            if (imageItems[index].Status == true)
            {
                m_SelectItemsSum ++;
                m_SelectItemsSize += imageItems[index].Size;
            }
        }
        string selectedItemSizeStr = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(m_SelectItemsSize);
        txtSelectedVideosSize.Text = string.Format(stringLoader.GetString(SELECTED_FILE_SUM), m_SelectItemsSum, m_TotalItemsSum , selectedItemSizeStr);

        if (m_TotalItemsSum > 0)
        {
            switch (imgMode)
            {
                case BDJDataCollection.SpecialFeatures.SF_THUMBNAIL:
                    btnThumbnailView.IsChecked = true;
                    btnListView.IsChecked = false;
                    btnDetailsView.IsChecked = false;
                    break;
                case BDJDataCollection.SpecialFeatures.SF_LIST:
                   btnThumbnailView.IsChecked = false;
                    btnListView.IsChecked = true;
                    btnDetailsView.IsChecked = false;
                    break;
                case BDJDataCollection.SpecialFeatures.SF_DETAIL:
                    btnThumbnailView.IsChecked = false;
                    btnListView.IsChecked = false;
                    btnDetailsView.IsChecked = true;
                    break;
            }

            btnSelectAllContent.IsEnabled = true;
            btnSelectNoneContent.IsEnabled = true;
            btnThumbnailView.IsEnabled = true;
            btnListView.IsEnabled = true;
            btnDetailsView.IsEnabled = true;
        }
        else
        {
            btnThumbnailView.IsChecked = false;
            btnListView.IsChecked = false;
            btnDetailsView.IsChecked = false;
            btnSelectAllContent.IsEnabled = false;
            btnSelectNoneContent.IsEnabled = false;
            btnThumbnailView.IsEnabled = false;
            btnListView.IsEnabled = false;
            btnDetailsView.IsEnabled = false;
            btnPlay.IsEnabled = false;
            btnStop.IsEnabled = false;
            btnPrevious.IsEnabled = false;
            btnNext.IsEnabled = false;
            seekBarPlay.IsEnabled = false;
            btnBeginImport.IsEnabled = false;
        }
        int totalPhotoFileCount = 0;
        long totalPhotoFileSize = 0;
        long importedPhotoFileSize = 0;
        long importFileSize = 0;

        if (isGetListComplete == true)
        {
            if ((bool)chkImportAllPictures.IsChecked)
            {
                // Photo sizes are read only for a real drive, never for the placeholder.
                if (cboSourceDrive.SelectedItem !=null && !(cboSourceDrive.SelectedItem as SourceDrive).DriveVolumn.Equals(stringLoader.GetString(CANNOT_FIND_DRIVE)))
                {
                    discImporter.GetPhotoInfo(ref totalPhotoFileCount, ref totalPhotoFileSize, ref importedPhotoFileSize);
                }
                if ((bool)chkDontImportTwice.IsChecked)
                {
                    importFileSize = (long)m_SelectItemsSize + totalPhotoFileSize - importedPhotoFileSize;
                }
                else
                {
                    importFileSize = (long)m_SelectItemsSize + totalPhotoFileSize;
                }
            }
            else
            {
                importFileSize = (long)m_SelectItemsSize;
            }
            if (importFileSize > 0)
            {
                btnBeginImport.IsEnabled = true;
            }
            else
            {
                btnBeginImport.IsEnabled = false;
            }
        }
        else
        {
            string photoSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(totalPhotoFileSize);
            string movieSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(m_TotalItemsSize);
            string allSizeText = DiskInfoGetter.DiskSpaceFormatConvert_Truncate(m_TotalItemsSize + totalPhotoFileSize);
            txtAllFileSize.Text = string.Format(stringLoader.GetString(ALL_FILE_SIZE), allSizeText, movieSizeText, photoSizeText);
        }

    }

    public bool IsAutoPlay
    {
        set { isAutoPlay = value; }
        get { return this.isAutoPlay; }
    }
    
    public string DeviceDisk
    {
        set { deviceDisk = value; }
        get { return this.deviceDisk; }
    }

    /// <summary>
    /// These properties are static, so a value set from any code is seen by every instance,
    /// including the checks that run after an import ends.
    /// </summary>
    public static string DeviceDeletedName
    {
        set { deviceDeletedName = value; }
        get { return deviceDeletedName; }
    }

    public static bool ReLoadUI
    {
        set { bReLoadUI = value; }
        get { return bReLoadUI; }
    }

    public static bool NormalCancel
    {
        set { bNormalCancel = value; }
        get { return bNormalCancel; }
    }

    public IntPtr ParentWindowHandle
    {
        set { parentWindowHandle = value; }
        get { return parentWindowHandle; }
    }

    //Focus
    private void cboSourceDriveGetFocusOnCommand(object sender, RoutedEventArgs e)
    {
        this.cboSourceDrive.Focus();
    }
    //Focus
    private void txtNewFolderNameGetFocusOnCommand(object sender, RoutedEventArgs e)
    {
        this.txtNewFolderName.Focus();
    }
    //Focus
    private void btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
    {
        System.Windows.Forms.TextBox wndTextBox = new System.Windows.Forms.TextBox();
        try
        {
            //リソースのパス名を取ってくる
            string path = OnimushaUICommon.HelpLoader.GetHelpPath(HELP_NAME);
            //表示スタイルを指定
            System.Windows.Forms.HelpNavigator navigator = System.Windows.Forms.HelpNavigator.TopicId;
            //ヘルプファイルを開く
            System.Windows.Forms.Help.ShowHelp(wndTextBox, path, navigator, HELP_ID);
        }
        catch (System.IO.FileNotFoundException)
        { }
        catch (System.Exception)
        { }
    }

    /// <summary>
    /// Routed commands handled by the focus and help methods above. Each is created once and owned
    /// by DiskImporterUI.
    /// </summary>
    public static RoutedCommand btnHelpGetFocusCommand = new RoutedCommand("btnHelp", typeof(DiskImporterUI));
    public static RoutedCommand cboSourceDriveGetFocusCommand = new RoutedCommand("cboSourceDrive", typeof(DiskImporterUI));
    public static RoutedCommand txtNewFolderNameGetFocusCommand = new RoutedCommand("txtNewFolderName", typeof(DiskImporterUI));
    
    private string GetMovieName(string str)
    {
        // Shortens a title to fit MOVIENAMEWIDTH pixels and adds "...". It measures the first half
        // plus one characters. If that prefix is too wide, it removes one character at a time from
        // the half point until the prefix is narrower; otherwise it adds one character at a time
        // until the prefix gets too wide and keeps one fewer. Titles under 3 characters, and
        // titles whose measured prefix is exactly 270 px, are returned whole.
        if (str.Length < 3)
        {
            return str;
        }
        int totalW = 0;
        totalW = GetCharWidth(str.Substring(0, (str.Length / 2 + 1)));
        if (totalW > MOVIENAMEWIDTH)
        {
            for (int i = str.Length / 2; i > 0; i--)
            {
                int currenW = GetCharWidth(str.Substring(0, i));
                if (currenW < MOVIENAMEWIDTH)
                {
                    return str.Substring(0, i) + "...";
                }
            }
        }
        else if (totalW < MOVIENAMEWIDTH)
        {
            for (int i = str.Length / 2 + 2; i <= str.Length; i++)
            {
                int currenW = GetCharWidth(str.Substring(0, i));
                if (currenW > MOVIENAMEWIDTH)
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
        return str;
    }

    private int GetCharWidth(string text)
    {
        // Measures with GDI+ in the destination combo's font family, with the size truncated to a
        // whole number. A temporary control supplies the Graphics and is disposed together with
        // the font.
        using (System.Windows.Forms.Control ctl = new System.Windows.Forms.Control())
        using (System.Drawing.Graphics gfx = ctl.CreateGraphics())
        using (System.Drawing.Font font = new System.Drawing.Font(cboDestinationFolder.FontFamily.Source, (float)(int)cboDestinationFolder.FontSize))
        {
            return (int)gfx.MeasureString(text, font).Width;
        }
    }

    public void OnNotifyVolumeStatus(bool IsMute)
    {
        // Callbacks from the preview host's volume control. A mute change is forwarded without
        // waiting; a volume change is forwarded synchronously.
        NotifyVolumeStatus(IsMute);
    }

    public void OnNotifyVolumeChange(int volume)
    {
        NotifyVolumeChange(volume);
    }
#region notify player for sound mute changed
    delegate void dlgtNotifyVolumeStatus(bool IsMute);

    private void NotifyVolumeStatus(bool IsMute)
    {
        Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtNotifyVolumeStatus(callNotifyVolumeStatus), IsMute);
    }
    private void callNotifyVolumeStatus(bool IsMute)
    {
        // Mirrors a mute change made in the host into this window and the importer, without
        // calling the host back.
        if (IsMute == true)
        {
            m_Muting = 1;
            discImporter.SetAudioVolume(0);

            imageMuting.Visibility = Visibility.Visible;
            imageSpeaker.Visibility = Visibility.Hidden;
            btnTrumpet.ToolTip = string.Format(stringLoader.GetString(BUTTON_SOUND_TOOLTIP));
        }
        else
        {
            m_Muting = 0;
            int volume = (int)sliderVolume.Value;
            discImporter.SetAudioVolume(volume);

            imageMuting.Visibility = Visibility.Hidden;
            imageSpeaker.Visibility = Visibility.Visible;
            btnTrumpet.ToolTip = string.Format(stringLoader.GetString(BUTTON_MUTING_TOOLTIP));
        }
    }
#endregion

#region notify player for sound volume changed
    delegate void dlgtNotifyVolumeChange(int volume);

    private void NotifyVolumeChange(int volume)
    {
        Dispatcher.Invoke(DispatcherPriority.Send, new dlgtNotifyVolumeChange(callNotifyVolumeChange), volume);
    }

    private void callNotifyVolumeChange(int volume)
    {
        // Setting the slider value below raises sliderVolume_ValueChange, which unmutes and passes
        // the level to the host and the importer.
        if (isInitSlider)
            return;

        int tmpVolume = volume;
        if (tmpVolume > MAX_VOLUME_VALUE)
            tmpVolume = MAX_VOLUME_VALUE;
        else if (tmpVolume < MIN_VOLUME_VALUE)
            tmpVolume = MIN_VOLUME_VALUE;

        sliderVolume.Value = tmpVolume;
        m_Volume = tmpVolume;
    }
#endregion

    /// <summary>
    /// 現在のWindowStateを取得する
    /// </summary>
    /// <returns>現在のWindowStateを返す</returns>
    public WindowState GetWindowState()
    {
        return m_windowState;
    }
    
    protected override void OnStateChanged(EventArgs e)
    {
        // Minimising enables the parent window and minimises it as well. Any other state disables
        // the parent again, records the state for GetWindowState, and activates this window.
        if (this.WindowState == WindowState.Minimized)
        {
            OnimushaUICommon.WindowManager.EnableWindow(parentWindowHandle, true);
            OnimushaUICommon.WindowManager.ShowWindow(parentWindowHandle, OnimushaUICommon.WindowManager.Minimize);
        }
        else
        {
            OnimushaUICommon.WindowManager.EnableWindow(parentWindowHandle, false);
            m_windowState = WindowState;
            Activate();
        }
        base.OnStateChanged(e);
    }

    //再生方法の共通部分
    private interface IPlayDispatcher
    {
        /// <summary>
        /// The window uses these members: Seeking maps a position in the selected item to a file
        /// and an in-file position, SelectbyIndex points the importer at the selected item, and
        /// UpdatePriviewPos runs on every timer tick.
        /// </summary>
        bool Play();
        void Pause();
        void Stop();
        long Seeking(long pos);
        bool SelectbyIndex();
        bool SetCurrentFile(int listindex);
        void UpdatePriviewPos();
        void SetPreviewPos(long pos);
        long GetPreviewPos();
        void GetImportList(ref ArrayList importList, ref ArrayList importTitleList);
    }

    //BDJディスク用の再生処理
    private class BDJPlayDispatcher : IPlayDispatcher
    {
        /// <summary>
        /// Takes the window's parser, importer and string loader at construction. A new dispatcher
        /// is created each time a drive is opened.
        /// </summary>
        private DiskImporterUI mParent;
        private BDJDataCollection.BDJXmlParser parser;
        private IDiscImporterWrapper discImporter;
        private StringLoader stringLoader;
        /// <summary>
        /// Tracks which content of the selected play unit is playing and the position across all
        /// contents of that unit.
        /// </summary>
        private POSITION currentPosition = new POSITION();

        public BDJPlayDispatcher(DiskImporterUI parent)
        {
            mParent = parent;
            parser = parent.bdjparser;
            discImporter = parent.discImporter;
            stringLoader = parent.stringLoader;
        }

        public bool Play()
        {
            return false;
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public bool SetCurrentFile(int listindex)
        {
            SelectbyIndex();
            return true;
        }

        public void SetPreviewPos(long pos)
        {
            // Maps pos to a content and an in-file position, which also selects that content's
            // file, and seeks there.
            long realPos = Seeking(pos);
            discImporter.SetPreviewPos(realPos);
        }

        public long GetPreviewPos()
        {
            // Position across the play unit: the in-file position plus the durations of the
            // contents before the current one.
            long previewPos = discImporter.GetPreviewPos();
            previewPos += currentPosition.AccumulateDuration();
            return previewPos;
        }

        //再生単位内の位置から、実ファイルと実ファイル内の位置を求める
        public long Seeking(long curPos)
        {
            // With contents of 3000, 5000 and 2000 ms, position 6000 falls in content 1, since
            // 3000 < 6000 ≤ 8000. That content's file is selected, and 6000 - 3000 = 3000 ms is
            // returned as the in-file position.
            SetValue(VALUEDEF.CURRENT_POSITION, curPos);
            int contentIndex = currentPosition.GetContentIndexByPos();
            SetValue(VALUEDEF.CONTENT_INDEX, contentIndex);
            int essentialIndex = currentPosition.GetCurrentEssentialIndex();
            discImporter.SetCurrentFile(essentialIndex);
            return currentPosition.ConvertVritualPosToReal();
        }

        private bool PlayNextContent()
        {
            // At the unit's last content, the list selection moves to the next item, or the method
            // returns false on the last item. Otherwise the importer switches to the next
            // content's file from its start, paused or playing to match playStatus. The caller
            // advances CurrentContentIndex afterwards.
            if (currentPosition.IsLastContent(currentPosition.CurrentContentIndex))
            {
                if (mParent.lstImageView.SelectedIndex == mParent.lstImageView.Items.Count - 1)
                {
                    return false;
                }
                mParent.lstImageView.SelectedIndex = mParent.lstImageView.SelectedIndex + 1;
                return true;
            }

            discImporter.Stop();
            discImporter.SetCurrentFile(currentPosition.Contents[currentPosition.CurrentContentIndex + 1].EssentialListIndex);
            int volume = (mParent.m_Muting == 0) ? (int)mParent.sliderVolume.Value : 0;
            discImporter.SetAudioVolume(volume);
            if (mParent.playStatus == PlayStatus.PAUSE || mParent.playStatus == PlayStatus.STOP)
            {
                discImporter.SetPreviewPos(0);
                discImporter.Pause();
            }
            else
            {
                discImporter.SetPreviewPos(0);
                if (discImporter.Play() == false)
                {
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_PLAY_DEVICE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    mParent.playStatus = PlayStatus.PLAY;
                    mParent.PlayNext();
                }
            }
            return true;
        }

        public void UpdatePriviewPos()
        {
            // Converts the in-file position into the unit position by adding the earlier contents'
            // durations, and shows it. When the unit's total is reached it moves to the next list
            // item; when the current content's end is reached it moves to the next content. For
            // contents of 3000 and 5000 ms with content 0 playing, a reading of 3000 gives 3000,
            // the end of content 0, so content 1 starts; a later reading of 1000 then shows 4000.
            long contentEndPos = currentPosition.Contents[currentPosition.CurrentContentIndex].Duration;
            contentEndPos += currentPosition.AccumulateDuration();

            long previewPos = discImporter.GetPreviewPos();
            previewPos += currentPosition.AccumulateDuration();
            mParent.m_PreviewPos = previewPos;

            string playTime = mParent.FormatTime(previewPos);
            mParent.txtPlayTimeInfo.Text = string.Format(mParent.strPlayTimeSource, playTime, mParent.strPreviewDuration);
            mParent.seekBarPlay.Value = mParent.m_PreviewPos;

            if (mParent.m_PreviewPos >= currentPosition.TotalDuration)
            {
                mParent.PlayNext();
            }
            else if (previewPos >= contentEndPos)
            {
                PlayNextContent();
                SetValue(VALUEDEF.CONTENT_INDEX, currentPosition.CurrentContentIndex + 1);
            }
            SetValue(VALUEDEF.CURRENT_POSITION, previewPos);
        }

        public bool SelectbyIndex()
        {
            // Loads the selected item's contents from the parser by its CurrentIndex, resets to
            // content 0 at position 0 with the item's duration as the total, and points the
            // importer at the first content's file. Returns false when the unit has no contents.
            BDJDataCollection.ImageItem selectedItem = mParent.lstImageView.SelectedItem as BDJDataCollection.ImageItem;
            SetValue(VALUEDEF.CONTENTS, parser.GetSelectedContentsByUnitID(selectedItem.CurrentIndex));
            SetValue(VALUEDEF.CONTENT_INDEX, 0);
            // The 0L literal is required: SetValue accepts CURRENT_POSITION only as a boxed long
            // and returns false for a plain int 0.
            SetValue(VALUEDEF.CURRENT_POSITION, 0L);
            SetValue(VALUEDEF.TOTAL_DURATION, long.Parse(selectedItem.Duration));
            if (currentPosition.Contents != null && currentPosition.Contents.Count > 0)
            {
                return discImporter.SetCurrentFile(currentPosition.Contents[currentPosition.CurrentContentIndex].EssentialListIndex);
            }
            return false;
        }

        private bool SetValue(VALUEDEF def, object value)
        {
            // Type-checked setter for the POSITION fields. A value of the wrong boxed type, or a
            // missing POSITION, returns false and leaves the field unchanged.
            bool result = true;
            if (currentPosition == null)
            {
                result = false;
            }
            else
            {
                try
                {
                    switch (def)
                    {
                        case VALUEDEF.CONTENT_INDEX:
                            if (value is int)
                                currentPosition.CurrentContentIndex = (int)value;
                            else
                                result = false;
                            break;
                        case VALUEDEF.CONTENTS:
                            if (value is List<BDJDataCollection.Content>)
                                currentPosition.Contents = value as List<BDJDataCollection.Content>;
                            else
                                result = false;
                            break;
                        case VALUEDEF.CURRENT_POSITION:
                            if (value is long)
                                currentPosition.VirtualPreviewPos = (long)value;
                            else
                                result = false;
                            break;
                        case VALUEDEF.TOTAL_DURATION:
                            if (value is long)
                                currentPosition.TotalDuration = (long)value;
                            else
                                result = false;
                            break;
                        default:
                            return false;
                    }
                }
                catch (System.Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        public void GetImportList(ref ArrayList importList, ref ArrayList importTitleList)
        {
            // Expands the checked play units into their contents. Each title is built from the
            // parent id and the content id as five digits each, so 12 and 3 give "00012-00003".
            BDJDataCollection.ImageList markedList = new BDJDataCollection.ImageList();
            foreach (BDJDataCollection.ImageItem item in mParent.imageItems)
            {
                if (item.Status)
                {
                    markedList.Add(item);
                }
            }

            List<BDJDataCollection.Content> markedContents = parser.GetMarkedContents(markedList);
            foreach (BDJDataCollection.Content content in markedContents)
            {
                importList.Add(content.EssentialListIndex);
                string title = content.Parent.ID.ToString("00000") + "-" + content.ID.ToString("00000");
                importTitleList.Add(title);
            }
        }

        //再生単位内の再生位置
        private class POSITION
        {
            private long totalDuration;
            private List<BDJDataCollection.Content> contents;
            /// <summary>
            /// -1 means that no content has been selected and no position set yet; SelectbyIndex
            /// replaces both values.
            /// </summary>
            private long lVirtualPreviewPos = -1;
            private int currentContentIndex = -1;
            private int lastContentIndex = -1;

            public POSITION()
            {
            }

            public int GetContentIndexByPos()
            {
                // Returns the first content whose running end is at or past the virtual position.
                // With 3000, 5000 and 2000 ms, position 12000 never matches, so Contents.Count (3)
                // is returned.
                int index = 0;
                long accumulated = 0;
                foreach (BDJDataCollection.Content content in Contents)
                {
                    accumulated += content.Duration;
                    if (lVirtualPreviewPos <= accumulated)
                    {
                        break;
                    }
                    index++;
                }
                currentContentIndex = index;
                return currentContentIndex;
            }

            public long ConvertVritualPosToReal()
            {
                // Subtracts the durations of the contents before the matching one; inside the
                // first content the position passes through unchanged, so 2000 stays 2000. Past
                // the end, the loop finishes without a match and the total of all durations is
                // returned.
                long realPos = 0;
                int count = 0;
                foreach (BDJDataCollection.Content content in Contents)
                {
                    count++;
                    realPos += content.Duration;
                    if (lVirtualPreviewPos <= realPos)
                    {
                        if (count == 1)
                        {
                            realPos = lVirtualPreviewPos;
                            break;
                        }
                        realPos = lVirtualPreviewPos - (realPos - content.Duration);
                        break;
                    }
                }
                return realPos;
            }

            public int GetCurrentEssentialIndex()
            {
                // A content index at or past Count falls back to essential index 0.
                if (Contents != null && Contents.Count > currentContentIndex)
                {
                    return Contents[currentContentIndex].EssentialListIndex;
                }
                return 0;
            }

            public long AccumulateDuration()
            {
                // Sum of the durations before the current content. With 3000, 5000 and 2000 ms and
                // content 2 current, it gives 8000.
                long accumulated = 0;
                for (int index = 0; index < currentContentIndex; index++)
                {
                    accumulated += contents[index].Duration;
                }
                return accumulated;
            }

            public bool IsLastContent(int contentIndex)
            {
                // True when the stored current content is the last one of the unit.
                return currentContentIndex == contents.Count - 1;
            }

            public int NextContentIndex()
            {
                currentContentIndex++;
                return currentContentIndex;
            }

            public int CurrentContentIndex
            {
                get { return currentContentIndex; }
                set
                {
                    // The previous index is kept in lastContentIndex before it is replaced.
                    lastContentIndex = currentContentIndex;
                    currentContentIndex = value;
                }
            }

            public int LastContentIndex
            {
                get { return lastContentIndex; }
            }

            public List<BDJDataCollection.Content> Contents
            {
                get { return contents; }
                set { contents = value; }
            }

            public long VirtualPreviewPos
            {
                get { return lVirtualPreviewPos; }
                set { lVirtualPreviewPos = value; }
            }

            public long TotalDuration
            {
                get { return totalDuration; }
                set { totalDuration = value; }
            }
        }

        private enum VALUEDEF
        {
            CONTENT_INDEX = 0,
            CONTENTS = 1,
            CURRENT_POSITION = 2,
            TOTAL_DURATION = 3,
        }
    }

    //通常ディスク用の再生処理
    private class NormalPlayDispatcher : IPlayDispatcher
    {
        /// <summary>
        /// Every normal item is a single file, so positions pass through unchanged, and the file is
        /// the selected item's device index.
        /// </summary>
        private DiskImporterUI mParent;
        private StringLoader stringLoader;

        public NormalPlayDispatcher(DiskImporterUI parent)
        {
            mParent = parent;
            stringLoader = parent.stringLoader;
        }

        public bool Play()
        {
            return false;
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public void SetPreviewPos(long pos)
        {
            long realPos = Seeking(pos);
            mParent.discImporter.SetPreviewPos(realPos);
        }

        public long GetPreviewPos()
        {
            return mParent.discImporter.GetPreviewPos();
        }

        public long Seeking(long curPos)
        {
            // No mapping is needed, because a normal item is one file.
            return curPos;
        }

        public bool SetCurrentFile(int listindex)
        {
            SelectbyIndex();
            return true;
        }

        public void UpdatePriviewPos()
        {
            // Subtracts the in-time so the display starts at 0 for the item; the player at 125,000
            // with an in-time of 5,000 shows 00:02:00. At or past the item's duration, the bar and
            // the text are pinned to the duration and PlayNext moves on.
            long previewPos = mParent.discImporter.GetPreviewPos();
            mParent.m_PreviewPos = previewPos - mParent.inTimes;
            string playTime = mParent.FormatTime(mParent.m_PreviewPos);
            mParent.txtPlayTimeInfo.Text = string.Format(mParent.strPlayTimeSource, playTime, mParent.strPreviewDuration);
            mParent.seekBarPlay.Value = mParent.m_PreviewPos;
            if (mParent.m_PreviewPos >= mParent.m_PreviewDuration)
            {
                mParent.seekBarPlay.Value = mParent.m_PreviewDuration;
                mParent.txtPlayTimeInfo.Text = string.Format(mParent.strPlayTimeSource, mParent.strPreviewDuration, mParent.strPreviewDuration);
                mParent.PlayNext();
            }
        }

        public bool SelectbyIndex()
        {
            // Uses m_CurrentPreviewIndex, which lstImageView_SelectionChanged sets from the
            // selected item before it calls this method.
            return mParent.discImporter.SetCurrentFile(mParent.m_CurrentPreviewIndex);
        }

        public void GetImportList(ref ArrayList importList, ref ArrayList importTitleList)
        {
            // Collects each checked item's device index and title, in list order.
            foreach (BDJDataCollection.ImageItem item in mParent.imageItems)
            {
                if (item.Status)
                {
                    importList.Add(item.CurrentIndex);
                    importTitleList.Add(item.Title);
                }
            }
        }
    }
}
}
