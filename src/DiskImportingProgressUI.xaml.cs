/*
 * Runs one copy of video content from an HDD camera, a disc or a DLNA server into a destination
 * folder, and shows its progress in a modal WPF window. Before the window loads, the caller
 * supplies an importer through SetImporter and the job through SetDiscImportInfo or
 * SetDLNAImportInfo. Loaded then starts the copy. The importer reports back through Update,
 * UpdateDeviceInfo or the OnContentChange overloads, and nearly every report is passed to the UI
 * thread through the Dispatcher. The paths that end the import (cancel, device or server loss,
 * errors, completion) close the window by setting DialogResult, coordinated by the shared flags
 * isBtnCancelEvent and OnlyOneMessage and the nModalDialogCount counter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using BDJDataCollection;
using ExporterWrapper;
using ImporterWrapper;
using OnimushaUICommon;

// using System.Windows.Forms の記述をした場合は明示的に変数の型を指定して下さい。
// ( MessageBox に関しては、System.Windows.Forms.MessageBox を指定しないと
//   System.Windows.MessageBox が適用される)
using WForm = System.Windows.Forms;

namespace Importer
{
    public partial class DiskImportingProgressUI : Window, ImporterWrapper.DiscEventObserverRef, ImporterWrapper.IDeviceObserverRef, ImporterWrapper.IDLNACallbackRef
    {
        // ローカル変数
        private bool bDeviceConnected = true;       // ビデオデバイス の接続を判断する変数 ( True: 接続, False: 未接続または切れている状態 )
        /// <summary>
        /// ShowOneMessage turns this off the first time it shows a box, and nothing turns it back
        /// on. At most one message box appears through it for the life of the window, and
        /// cllOccurDeviceDeleted does nothing at all once it is off.
        /// </summary>
        private bool OnlyOneMessage = true;         // メッセージボックスを一度だけ表示するための判定処理
        /// <summary>
        /// Counts down in HDDCamRemainTime. While it is above zero, each positive remaining time is
        /// shown at once, rounded to 5 seconds; after five such calls, updates are throttled by
        /// bTimer.
        /// </summary>
        private uint nDisplayProgressTimes = 5;     // 最初の5回　経過時間は５秒単位に表示する
        /// <summary>
        /// Set through SetShowMessage; only the HDD device-removal path reads it, to decide whether
        /// the removal message is shown.
        /// </summary>
        private bool isShowMessage = true;          //メッセージボックスを表示するかどうか判定する処理変数
        /// <summary>
        /// Held only for the SetDLNAImageList and SetDLNAImageNameList properties; the DLNA
        /// progress display takes names and thumbnail paths from dlnaImportInfo instead.
        /// </summary>
        private ArrayList imageList = new ArrayList();
        private ArrayList imageNameList = new ArrayList();
        /// <summary>
        /// Starts as Cancel and is read or written only through the GetDelWinReturnReslut property.
        /// </summary>
        private IsDelWinReturnValue returnReslut = IsDelWinReturnValue.Cancel;
        /// <summary>
        /// When false, cancelling deletes what was already copied. For HDD and Disc, Loaded
        /// overwrites it from the registry; for DLNA it keeps this default unless the
        /// IsLeaveContentsWhenCancel property changes it.
        /// </summary>
        private bool isLeaveContentsWhenCancel = true;

        #region Windows Resoruce
        /// <summary>
        /// Keys passed to stringLoader.GetString. The IMP_DI_02 keys return format strings for the
        /// description, current name, percentage, file count and the two remaining-time texts
        /// (minutes and seconds, or seconds only).
        /// </summary>
        private const string IMP_DI_02_RES_3  = "IMP_DI-02_RES_3";
        private const string IMP_DI_02_RES_4  = "IMP_DI-02_RES_4";
        private const string IMP_DI_02_RES_7  = "IMP_DI-02_RES_7";
        private const string IMP_DI_02_RES_9  = "IMP_DI-02_RES_9";
        private const string IMP_DI_02_RES_12  = "IMP_DI-02_RES_12";
        private const string IMP_DI_02_RES_10_1 = "IMP_DI-02_RES_10_1";
        private const string IMP_DI_02_RES_10_2 = "IMP_DI-02_RES_10_2";
        private const string IMP_IM_MES5_RES_1 = "IMP_IM-MES5_RES_1";
        private const string IMP_IM_MES5_RES_4 = "IMP_IM-MES5_RES_4";
        private const string IMP_MES_IMPORT_CANCEL = "IMP_MES_IMPORT_CANCEL";
        #endregion

        /// <summary>
        /// Taken from the application resources in Loaded and used by every text update, so any
        /// callback that formats text depends on Loaded having run first.
        /// </summary>
        private StringLoader stringLoader = null;                   // StringLoaderクラス
        /// <summary>
        /// Width passed to GetMovieName for the destination name of HDD and Disc imports. The DLNA
        /// path uses 400 for the destination and 330 for file names, and disc file names use 240.
        /// </summary>
        private const int MOVIENAMEWIDTH = 370;
        /// <summary>
        /// Upper end of both progress bars, so importer values are read as percentages, except when
        /// cllDLNAStartUpdateImage rescales the overall bar to a file count.
        /// </summary>
        private const int MAX_PROGRESS = 100;

        // 初期化時, 格納する情報
        private OnimushaModule discType;                            // コピー元のデバイス(VIDEO, DLNA)
        /// <summary>
        /// Set once through SetImporter and used only for HDD and Disc imports.
        /// </summary>
        private IDiscImporterWrapper discImporter = null;           // インポータクラス
        /// <summary>
        /// Set once through the other SetImporter overload and used only for DLNA imports.
        /// </summary>
        private CDLNAImporterWrapper dlnaImporter = null;           // DLNAクラス
        /// <summary>
        /// Created in Loaded only for HDD and Disc, with this window attached as its observer; it
        /// stays null for DLNA, so DLNA paths never detach from it.
        /// </summary>
        private CVirtualWndWrapper virtualWnd = null;               // デバイス変化を検知するためのCVirtualWndWrapperクラス
        /// <summary>
        /// Set by the DISC_NTY_EXIST_IMPORTING_FILE notice; the Disc branch of DoProgressCancel
        /// reads it, clears it, and shows the could-not-delete message.
        /// </summary>
        private bool isDelFileFailed = false;
        /// <summary>
        /// Job description for HDD and Disc imports (drive name, destination, import lists,
        /// isBDJDisc data). It must be assigned before Loaded and is read by nearly every disc
        /// callback.
        /// </summary>
        private DiscImportInitInfo discImportInfo;                  // ビデオデバイスのコピー実行にあたり、必要となる情報
        /// <summary>
        /// Job description for DLNA imports (download list, names, thumbnail paths, destination,
        /// selected server). It must be assigned before Loaded.
        /// </summary>
        private DLNAImportInitInfo dlnaImportInfo;                  // DLNAのコピー実行にあたり、必要となる情報
        /// <summary>
        /// Number of modal boxes currently open over this window. Each box is bracketed by ++ and
        /// --, and the closing paths detach and set DialogResult only when the count is back to
        /// zero, so a handler running inside another box's message loop does not close the window
        /// under it. Example: with the cancel dialog open the count is 1. When the drive is
        /// removed, the removal message takes it to 2 and back to 1, and closing the cancel dialog
        /// brings it to 0, so the window closes.
        /// </summary>
        private uint nModalDialogCount = 0;
        /// <summary>
        /// Holds the thread most recently started by the drive poll; each tick replaces it with a
        /// new one.
        /// </summary>
        private Thread newDeviceThread = null;
        /// <summary>
        /// Set when the import drive is added again; the No answer of the cancel dialog then closes
        /// the window instead of resuming the copy.
        /// </summary>
        private bool bDeviceConnectAgain = false;   // 接続されたデバイスは前回コピーしたデバイスか
        /// <summary>
        /// While set, read/write errors and refused next-file requests are not reported as copy
        /// errors, and the removal handling is left to report the problem instead.
        /// </summary>
        private bool bDeviceDisConnect = false;     // デバイスの接続状態を判断する変数 (True:未接続発生または接続切れ, False: 初期状態)

        /// <summary>
        /// Set once the DLNA server is reported closed, disconnected or inactive, so that
        /// cllDLNAUpdateServerStatus ignores later lost-server notices.
        /// </summary>
        private bool bServerDisConnect = false;

        /// <summary>
        /// Cleared each time the DLNA cancel dialog opens and set by the first inactive-server
        /// result, so the timed check acts only once per dialog.
        /// </summary>
        private bool isJudgeServerTimer = false;
        /// <summary>
        /// Last per-file percentage shown by cllDiscShowCopyInfo; it decides whether a callback
        /// reporting 0 is displayed.
        /// </summary>
        private int lastProgress = 0;
        /// <summary>
        /// Half-second delay between a finished copy and closing with DialogResult true; both the
        /// disc and the DLNA completion paths create it.
        /// </summary>
        private System.Timers.Timer aTimer;
        /// <summary>
        /// Created only for HDD. Each time it fires, it stops itself and sets isTimeUp, so the
        /// remaining time is refreshed at most once per interval.
        /// </summary>
        private System.Timers.Timer bTimer;                         // 残り時間表示を更新するための時間待ちカウンター
        /// <summary>
        /// Created only for HDD; each tick starts newDeviceDetectedThreadFunc on a new thread.
        /// </summary>
        private System.Timers.Timer DeviceDetectTimer;              // デバイスが実際に検知されたことを検出するためのタイマ。（１秒）
        /// <summary>
        /// Created for DLNA in Loaded, but started only while the cancel dialog is open.
        /// </summary>
        private System.Timers.Timer dlnaJudgeServerTimer;           // サーバーの状態を監視するタイマー
        
        /// <summary>
        /// Non-null only while DoProgressCancel has a cancel dialog up, because it is cleared on
        /// every return. ShowOneMessage and the removal handler use it to activate and close that
        /// dialog.
        /// </summary>
        MesIsSureDeleteFromDrive myMesIsSureDeleteFromDrive = null; // 「コピーを中止しますか？」確認ダイアログ用クラス
        /// <summary>
        /// While this is set, OnClosing skips its own cancel dialog. Each handler that ends the
        /// import sets it before DialogResult, so the close is not questioned. The disk-full,
        /// read-only and destination-lost handlers return at once when it is set.
        /// </summary>
        private bool isBtnCancelEvent = false;                      // キャンセルボタンが押されたとき、同時にデバイスが切断されたとき等にキャンセル時の処理をしないためのフラグ
        /// <summary>
        /// True when HDDCamRemainTime may show a fresh remaining time; bTimer sets it back to true
        /// after each throttled update.
        /// </summary>
        private bool isTimeUp = true;
        /// <summary>
        /// Set by cllDLNAShowFinishInfo even when it does not finish, so that the No answer of the
        /// DLNA cancel dialog can replay a finish notice that arrived while the dialog was open.
        /// </summary>
        private bool isDLNAFinish = false;
        /// <summary>
        /// Set after the user answers No and the copy resumes; OnClosing then refuses the window
        /// close. A Yes answer or a lost server clears it.
        /// </summary>
        private bool isCancel = false;
        /// <summary>
        /// Set when the disc importer reports completion while the drive is still ready. After
        /// that, the HDD branch of DoProgressCancel asks nothing and cancels nothing.
        /// </summary>
        private bool isComplete = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_discType">ビデオデバイス or DLNA取り込みの判定を行う</param>
        public DiskImportingProgressUI(OnimushaModule _discType)
        {
            InitializeComponent();
            this.discType = _discType;
            // OMK-DI#0036 取り込み後再度ビデオデバイス取り込みに遷移した場合の初期設定
            DiskImporterUI.ReLoadUI = false;
            // Cleared along with ReLoadUI and DeviceDeletedName, because this window sets all
            // three static DiskImporterUI flags during an import (reload needed, ordinary cancel,
            // removed drive name).
            DiskImporterUI.NormalCancel = false;
            DiskImporterUI.DeviceDeletedName = string.Empty;
        }

        /// <summary>
        /// 画面が表示された後の処理を記述
        /// </summary>
        private void DiskImportingProgressUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the copy for the selected source and fills in the first progress texts. For
            // module types other than DLNA, HDD and Disc, only the string table is loaded.
            string strText = "";

            // StringLoaderクラスのインスタンスを取得
            stringLoader = (StringLoader)(Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider).Data;

            // Modules without a case here start nothing.
            switch (discType)
            {
                case OnimushaModule.DLNA:
                    {
                        // DLNA thumbnails use a 60 by 60 black frame; the fallback below shrinks
                        // the image to 20 by 20 on a gray frame when a file has no thumbnail.
                        imgCurrentThumbnailImage.Height = 60;
                        imgCurrentThumbnailImage.Width = 60;
                        imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        borderCurrentImage.Height = 60;
                        borderCurrentImage.Width = 60;
                        borderCurrentImage.Background = System.Windows.Media.Brushes.Black;

                        imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                        imgCurrentThumbnailImage.Visibility = Visibility.Visible;

                        // The server check timer is built here but started only by
                        // DoProgressCancel, so the server is polled only while the cancel dialog
                        // is open.
                        dlnaJudgeServerTimer = new System.Timers.Timer();
                        dlnaJudgeServerTimer.Elapsed += OnJudgeServerActived;
                        dlnaJudgeServerTimer.Interval = 5000;
                        // If no DLNA importer was supplied, nothing is started and the progress
                        // texts are left unset.
                        if (dlnaImporter != null)
                        {
                            // Registers this window for the OnContentChange callbacks before the
                            // download is started.
                            dlnaImporter.AttachNotify(this);
                            Util.WriteStartImportInfo();                               // ログ書き込み　コピー開始
                            // Clears any earlier cancel request; a Yes in the cancel dialog or a
                            // lost server sets it again.
                            dlnaImporter.SetCancel(false);
                            // Starts the download. Progress then arrives as PASS_UPDATE_INFO and
                            // PASS_UPDATE_IMAGE_INFO through OnContentChange, and the end arrives
                            // as completion or error codes.
                            dlnaImporter.DownLoad(dlnaImportInfo.importList,
                                                        dlnaImportInfo.iVideosSize,
                                                        dlnaImportInfo.destPath);

                            // The destination name is cut to 400 width units with an ellipsis.
                            strText = GetMovieName(dlnaImportInfo.destName, 400);
                            // 読み込み対象表示
                            txtImportingProgressDescription.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_3), strText);
                            // 現在コピー中のイメージ名
                            string imageName = dlnaImportInfo.imageNameList[0].ToString();
                            // The first file's name and thumbnail are shown before any progress
                            // arrives, so imageNameList and imagePathList need at least one entry,
                            // or this handler throws.
                            imageName = GetMovieName(imageName, 330);
                            txtCurrentImageName.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_12), imageName);
                            // 現在コピー中のイメージのコピー進行状況（パーセンテージ）
                            txtCurrentImageProgress.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_4), 0);
                            pbarCurrentImageProgress.Minimum = 0;
                            pbarCurrentImageProgress.Maximum = MAX_PROGRESS;
                            pbarCurrentImageProgress.Value = 0;
                            // コピー予定のイメージ数
                            txtFrameNum.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_9), 1, dlnaImportInfo.importList.Count);
                            pbarImportingProgress.Minimum = 0;
                            pbarImportingProgress.Maximum = MAX_PROGRESS;
                            pbarImportingProgress.Value = 0;

                            BitmapImage bitmap = new BitmapImage();

                            // A null or empty thumbnail path falls back to the packaged
                            // failed-thumbnail icon on a gray frame. Any other path is turned into
                            // a Uri, so it must be an absolute path or URI.
                            if (dlnaImportInfo.imagePathList[0] == null
                                || dlnaImportInfo.imagePathList[0].ToString() == "")
                            {
                                imgCurrentThumbnailImage.Height = 20;
                                imgCurrentThumbnailImage.Width = 20;
                                imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                                borderCurrentImage.Height = 60;
                                borderCurrentImage.Width = 60;
                                BrushConverter bc = new BrushConverter();
                                borderCurrentImage.BorderBrush = (Brush)bc.ConvertFromString("#FFBFBFBF");
                                borderCurrentImage.Background = (Brush)bc.ConvertFromString("#FFBFBFBF");

                                bitmap.BeginInit();
                                imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                                imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                                bitmap.UriSource = new System.Uri("pack://application:,,,/icons/icon-thumb-failed-m.png");
                                bitmap.EndInit();
                                imgCurrentThumbnailImage.Source = bitmap;
                            }
                            else
                            {
                                bitmap.BeginInit();
                                imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                                imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                                bitmap.UriSource = new System.Uri(dlnaImportInfo.imagePathList[0].ToString());
                                bitmap.EndInit();
                                imgCurrentThumbnailImage.Source = bitmap;
                            }

                        }
                        break;
                    }
                // HDD and Disc share this setup; only HDD adds the two timers.
                case OnimushaModule.HDD:
                case OnimushaModule.Disc:
                    {
                        // 初期化
                        virtualWnd = new CVirtualWndWrapper();
                        // From here on, drive changes can reach UpdateDeviceInfo.
                        virtualWnd.AttachObserver(this);

                        if (discImporter != null)
                        {
                            // The registry setting is read before the importer is told whether
                            // cancelling deletes copied files; the same value drives the delete
                            // choice in DoProgressCancel.
                            Get_LeaveContentsWhenCancel_Value();
                            if (this.isLeaveContentsWhenCancel == true)
                            {
                                discImporter.DeleteImportedFile(false);                                 // ファイル削除しない
                            }
                            else
                            {
                                //コピーされたファイルを削除する。
                                discImporter.DeleteImportedFile(true);
                            }

                            // Detaching first means this window is registered only once, even if
                            // it was already attached to this importer.
                            discImporter.DetacheObserver(this);
                            discImporter.AttacheObserver(this);
                            Util.WriteStartImportInfo();                               // ログ書き込み　コピー開始


                            if (discType == OnimushaModule.HDD)
                            {
                                // bTimer starts running now. Its first tick only sets isTimeUp,
                                // which is already true, so throttling takes effect once
                                // nDisplayProgressTimes has reached zero.
                                bTimer = new System.Timers.Timer();
                                bTimer.Elapsed += OnBTimerTimedEvent;
                                bTimer.Interval = 5000;
                                bTimer.Start();

                                // Checks the source drive every second; each tick leads to
                                // newDeviceDetectedThreadFunc.
                                DeviceDetectTimer = new System.Timers.Timer();
                                DeviceDetectTimer.Elapsed += OnDeviceDetectedTimedEvent;
                                DeviceDetectTimer.Interval = 1000;

                                DeviceDetectTimer.Start();
                            }


                            // Starts the copy. Progress, requests for the next file, and end or
                            // error events come back through Update.
                            discImporter.ImportDiscContents(
                                            discImportInfo.importList,
                                            discImportInfo.destPath,
                                            discImportInfo.importAllPictures,
                                            discImportInfo.dontImportTwice
                                            );

                            strText = GetMovieName(discImportInfo.destName, MOVIENAMEWIDTH);
                            // 読み込み対象表示
                            txtImportingProgressDescription.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_3), strText);
                            discImporter.SetFlags(powerStatus.powerLimit);
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread because it has no synchronizing
        /// object; the check itself runs on yet another new thread.
        /// </summary>
        private void OnDeviceDetectedTimedEvent(Object source, EventArgs e)
        {
            DeviceDetectedThread();
        }

        private void DeviceDetectedThread()
        {
            // A new thread is created for every tick.
            newDeviceThread = new Thread(new ThreadStart(newDeviceDetectedThreadFunc));
            newDeviceThread.Start();
        }

        private void newDeviceDetectedThreadFunc()
        {
            try
            {
                // The timer is stopped while the drive is checked so that ticks cannot overlap. It
                // is started again only when the drive is ready, so polling ends at the first
                // not-ready result or exception.
                DeviceDetectTimer.Stop();
                // 指定したドライブのディスク空き容量を取得する
                DriveInfo db = new DriveInfo(discImportInfo.driveName);
                // A ready drive means the source is still there; a drive that is not ready but
                // still listed by GetDrives is handled as a removal.
                if (db != null && db.IsReady == true)
                {
                    DeviceDetectTimer.Start();
                }
                else if(db != null && db.IsReady == false)
                {
                    bool bDeviceExist = false;
                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                    foreach (DriveInfo d in allDrives)
                    {
                        // Exact, case-sensitive comparison with DriveInfo.Name, which has the form
                        // "E:\", so driveName must be written the same way.
                        if (d.Name.Equals(discImportInfo.driveName))
                        {
                            bDeviceExist = true;
                        }
                    }

                    if (bDeviceExist == true)
                    {
                        // Goes through the same entry point as a reported removal, so the flags
                        // and the removal message follow the usual path; the label argument is not
                        // used by that path.
                        UpdateDeviceInfo(deviceEvent.DEVICE_EVT_REMOVE, discImportInfo.driveName, "true");
                    }
                }
            }
            catch
            {
                // 起こり得ない
            }
        }

        /// <summary>
        /// ファイル名、フォルダ名を指定した表示幅以内で省略する
        /// </summary>
        /// <param name="str">ファイル名、フォルダ名</param>
        /// <returns>返還後の名前</returns>
        private string GetMovieName(string str, int maxLength)
        {
            // Names shorter than three characters are returned without measuring.
            if (str.Length < 3)
            {
                return str;
            }
            int charWidth = 0;
            // The search starts from the middle. The first half plus one character is measured,
            // then the prefix is shortened or lengthened one character at a time until it crosses
            // maxLength.
            charWidth = GetCharWidth(str.Substring(0, (str.Length / 2) + 1));
            if (charWidth > maxLength)
            {
                // Too wide: walk down from half the length and return the longest prefix narrower
                // than maxLength, followed by "...". If even one character is too wide, the loop
                // ends and the whole string is returned.
                for (int length = (str.Length / 2); length > 0; length--)
                {
                    int width = GetCharWidth(str.Substring(0, length));
                    if (width < maxLength)
                    {
                        return str.Substring(0, length) + "...";
                    }
                }
            }
            else
            {
                if (charWidth < maxLength)
                {
                    // Narrower: walk up from half plus two, since half plus one is already
                    // measured, and cut just before the first prefix wider than maxLength.
                    // Example: a 10-character name at 50 units per character with maxLength 370
                    // measures 6 characters as 300, then 7 as 350 and 8 as 400, so the result is
                    // the first 7 characters plus "...".
                    for (int length = (str.Length / 2) + 2; length <= str.Length; length++)
                    {
                        int width = GetCharWidth(str.Substring(0, length));
                        if (width > maxLength)
                        {
                            // The ellipsis itself is not measured, so the returned text can exceed
                            // maxLength by the ellipsis width.
                            return str.Substring(0, length - 1) + "...";
                        }
                    }
                    // No prefix exceeded the width, so the full name fits.
                    return str;
                }
                else
                {
                    // A measured width exactly equal to maxLength also keeps the full name.
                    return str;
                }
            }
            return str;
        }

        private int GetCharWidth(string text)
        {
            // A new Control and Graphics are created, and released, for every measurement, and
            // GetMovieName may call this once per character.
            using (System.Windows.Forms.Control cControl = new WForm.Control())
            using (System.Drawing.Graphics g = cControl.CreateGraphics())
            using (System.Drawing.Font fFont = new System.Drawing.Font(txtImportingProgressDescription.FontFamily.Source, (float)(int)txtImportingProgressDescription.FontSize))
            {
                // The font comes from txtImportingProgressDescription with its size truncated to a
                // whole number (12.5 becomes 12), and the GDI+ width is truncated to int.
                return (int)(g.MeasureString(text, fFont).Width);
            }
        }

        private void Get_LeaveContentsWhenCancel_Value()
        {
            // Reads the per-module LeaveContentsWhenCancel registry value; only HDD and Disc are
            // looked up.
            string getLeaveContentsWhenCancelValue = null;

            switch (discType)
            {
                case OnimushaModule.HDD:
                    getLeaveContentsWhenCancelValue = RegisterEditor.Read(
                             OnimushaType.IMPORTER,
                             OnimushaModule.HDD,
                             DiskRegisterItem.LeaveContentsWhenCancel.ToString());
                    break;
                case OnimushaModule.Disc:
                    getLeaveContentsWhenCancelValue = RegisterEditor.Read(
                             OnimushaType.IMPORTER,
                             OnimushaModule.Disc,
                             DiskRegisterItem.LeaveContentsWhenCancel.ToString());
                    break;
            }

            // Only the exact string "1" keeps copied files. A missing value, any other text, or
            // another module type leaves isLeaveContentsWhenCancel false, so files are deleted on
            // cancel.
            if (getLeaveContentsWhenCancelValue != null)
            {
                if (getLeaveContentsWhenCancelValue == "1")
                {
                    this.isLeaveContentsWhenCancel = true;
                }
                else
                {
                    this.isLeaveContentsWhenCancel = false;
                }
            }
            else
            {
                this.isLeaveContentsWhenCancel = false;
            }
        }

        /// <summary>
        /// 画面から離れる前の処理を記述
        /// </summary>
        private void DiskImportingProgressUI_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only HDD owns timers that are released here; the DLNA server timer is closed by
            // CallJudgeServerActived, and aTimer is not touched.
            switch (discType)
            {
                case OnimushaModule.Disc:
                    break;

                case OnimushaModule.HDD:
                    // The drive poll and the remaining-time throttle end with the window, so no
                    // tick starts a check or calls back into it once it is closed.
                    if (bTimer != null)
                    {
                        bTimer.Close();
                    }
                    if (DeviceDetectTimer != null)
                    {
                        DeviceDetectTimer.Close();
                    }
                    break;

                case OnimushaModule.iLINK:
                    break;

                case OnimushaModule.Analog:
                    break;

                case OnimushaModule.DLNA:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        ///  キャンセルボタンを押された時の処理を行なう
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The flag is raised for the length of DoProgressCancel, so that if it closes the
            // window by setting DialogResult, OnClosing does not start a second cancel dialog. It
            // is lowered afterwards so a later close still asks.
            isBtnCancelEvent = true;
            // Each cancel round starts with isCancel cleared, so only a No answer in this round
            // sets it.
            isCancel = false;
            DoProgressCancel();
            isBtnCancelEvent = false;

            // Runs after every cancel attempt, whatever the answer.
            Util.ReSetOmakaseWaithandle();
        }

        /// <summary>
        /// 画面が閉じたときの処理
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A close that came neither from the cancel button nor from a handler ending the
            // import goes through the same cancel dialog. A No answer leaves isCancel set, and the
            // close is then refused and logged.
            if (isBtnCancelEvent == false)
            {
                DoProgressCancel();
                isBtnCancelEvent = false;
                if (isCancel == true)
                {
                    e.Cancel = true;
                    Util.WriteExceptionInfo("MES-03");
                }
            }

            Util.ReSetOmakaseWaithandle();
        }

        private void DiskImportingProgressUI_Closing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 取り込みをキャンセルした後の処理
        /// </summary>
        private bool DoProgressCancel()
        {
            // Returns false only when an exception escapes the dialogs or importer calls; every
            // other outcome, including asking nothing, returns true.
            try
            {
                #region ビデオデバイス(HDD)の場合
                // HDD: once the copy has completed, nothing is asked or cancelled and true is
                // returned.
                if (discType == OnimushaModule.HDD)
                {
                    #region もし、コピーが完了している場合は取り込みキャンセルを押さずに 決定ボタンを押したような感じになり、設定した各種情報を反映させて元画面へ戻る。
                    if (isComplete == false)
                    {
                        // If the importer will not pause, no dialog is shown and true is returned
                        // at once.
                        if (discImporter.ContentsCopyPause() == false)
                        {
                            return true;
                        }
                        //■　「コピーを中止しますか？」確認ダイアログ
                        myMesIsSureDeleteFromDrive = new MesIsSureDeleteFromDrive(discType);
                        myMesIsSureDeleteFromDrive.Owner = this;
                        myMesIsSureDeleteFromDrive.SetImporting(this);

                        // Counted before ShowDialog, so that handlers running during the dialog
                        // (device removal, errors) see that a box is still open.
                        nModalDialogCount++;
                        if (myMesIsSureDeleteFromDrive.ShowDialog().Value == true)
                        {
                            #region
                            // Yes: copied files are deleted or kept per isLeaveContentsWhenCancel,
                            // the copy is cancelled, and only then is the cancel message shown.
                            nModalDialogCount--;
                            // 「コピーを中止しますか？」確認ダイアログ
                            // はい を押された時の処理
                            if (this.isLeaveContentsWhenCancel == false)
                            {
                                discImporter.DeleteImportedFile(true);                                 // ファイル削除する
                            }
                            else
                            {
                                discImporter.DeleteImportedFile(false);
                            }

                            discImporter.ContentsCopyCancel();
                            Activate();
                            Util.WriteExceptionInfo("MES-03");
                            nModalDialogCount++;
                            ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORT_CANCEL, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Asterisk);                 // ログ書き込み　コピー中止させる
                            nModalDialogCount--;
                            isCancel = false;
                            DiskImporterUI.NormalCancel = true;
                            // Closes only when no other box is open; otherwise the window stays
                            // open for now.
                            if (nModalDialogCount == 0)
                            {
                                discImporter.DetacheObserver(this);
                                virtualWnd.DetachObserver(this);

                                this.DialogResult = false;
                            }
                            #endregion
                        }
                        else
                        {
                            // 「コピーを中止しますか？」確認ダイアログ
                            // いいえ を押された時の処理
                            nModalDialogCount--;
                            // No: the copy resumes only when the drive is connected and was not
                            // added again meanwhile, and isCancel then makes OnClosing refuse the
                            // close. If the drive was removed or added again, the window closes
                            // instead.
                            if (bDeviceConnected == true)
                            {
                                if (bDeviceConnectAgain == false)
                                {
                                    discImporter.ContentsCopyContinue();
                                    isCancel = true;
                                }
                                else
                                {
                                    if (nModalDialogCount == 0)
                                    {
                                        discImporter.DetacheObserver(this);
                                        virtualWnd.DetachObserver(this);

                                        this.DialogResult = false;
                                    }
                                }
                            }
                            else
                            {
                                if (nModalDialogCount == 0)
                                {
                                    discImporter.DetacheObserver(this);
                                    virtualWnd.DetachObserver(this);

                                    this.DialogResult = false;
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
                #region ディスクの場合
                else if (discType == OnimushaModule.Disc)
                {
                    // Disc follows the HDD flow, but without the completed check, and with the
                    // messages shown before the copy is cancelled.
                    if (discImporter.ContentsCopyPause() == false)
                    {
                        return true;
                    }
                    //■　「コピーを中止しますか？」確認ダイアログ
                    myMesIsSureDeleteFromDrive = new MesIsSureDeleteFromDrive(discType);
                    myMesIsSureDeleteFromDrive.Owner = this;
                    myMesIsSureDeleteFromDrive.SetImporting(this);

                    nModalDialogCount++;
                    if (myMesIsSureDeleteFromDrive.ShowDialog().Value == true)
                    {
                        nModalDialogCount--;
                        // 「コピーを中止しますか？」確認ダイアログ
                        // はい を押された時の処理
                        if (this.isLeaveContentsWhenCancel == false)
                        {
                            discImporter.DeleteImportedFile(true);                                 // ファイル削除する
                        }
                        else
                        {
                            discImporter.DeleteImportedFile(false);
                        }

                        Activate();
                        // A delete failure reported during DeleteImportedFile takes the single
                        // ShowOneMessage slot, so in that case the cancel message below is not
                        // shown.
                        if (isDelFileFailed)
                        {
                            isDelFileFailed = false;
                            Util.WriteExceptionInfo("MES-33");
                            nModalDialogCount++;
                            ShowOneMessage(this, MessageBoxManager.IMP_MES_CANNOT_DELETE_ORIGINAL_CONTENTS, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Asterisk);
                            nModalDialogCount--;
                        }
                        Util.WriteExceptionInfo("MES-03");
                        nModalDialogCount++;
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORT_CANCEL, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Asterisk);                 // ログ書き込み　コピー中止させる
                        nModalDialogCount--;
                        // Cancelled only after the messages are dismissed; the copy stays paused
                        // meanwhile.
                        discImporter.ContentsCopyCancel();
                        isCancel = false;
                        DiskImporterUI.NormalCancel = true;
                        if (nModalDialogCount == 0)
                        {
                            discImporter.DetacheObserver(this);
                            virtualWnd.DetachObserver(this);

                            this.DialogResult = false;
                        }
                    }
                    else
                    {
                        // 「コピーを中止しますか？」確認ダイアログ
                        // いいえ を押された時の処理
                        nModalDialogCount--;
                        if (bDeviceConnected == true)
                        {
                            if (bDeviceConnectAgain == false)
                            {
                                discImporter.ContentsCopyContinue();
                                isCancel = true;
                            }
                            else
                            {
                                if (nModalDialogCount == 0)
                                {
                                    discImporter.DetacheObserver(this);
                                    virtualWnd.DetachObserver(this);

                                    this.DialogResult = false;
                                }
                            }
                        }
                        else
                        {
                            if (nModalDialogCount == 0)
                            {
                                discImporter.DetacheObserver(this);
                                virtualWnd.DetachObserver(this);

                                this.DialogResult = false;
                            }
                        }
                    }
                }
                #endregion
                #region DLNAの場合
                else if (discType == OnimushaModule.DLNA)
                {
                    // DLNA: the download is paused, and the server check timer runs for as long as
                    // the dialog is open.
                    dlnaImporter.SetPlayPause(true);

                    //■　「コピーを中止しますか？」確認ダイアログ
                    myMesIsSureDeleteFromDrive = new MesIsSureDeleteFromDrive(discType);
                    myMesIsSureDeleteFromDrive.Owner = this;
                    myMesIsSureDeleteFromDrive.SetImporting(this);
                    
                    nModalDialogCount++;
                    this.dlnaJudgeServerTimer.Start();
                    // Allows the timed server check to act once for this dialog.
                    this.isJudgeServerTimer = false;
                    if (myMesIsSureDeleteFromDrive.ShowDialog().Value == true)
                    {
                        this.dlnaJudgeServerTimer.Stop();
                        nModalDialogCount--;
                        // Yes: the cancel request is set before the download is unpaused.
                        dlnaImporter.SetCancel(true);
                        dlnaImporter.SetPlayPause(false);
                        if (isLeaveContentsWhenCancel == false)
                        {
                            // The copied file is deleted only when contents are not kept; there is
                            // no call for the keep case as in the disc branches.
                            dlnaImporter.DeleteFile();      //コピー先ファイル削除
                        }
                        Activate();
                        Util.WriteExceptionInfo("MES-03");
                        nModalDialogCount++;
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORT_CANCEL, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Asterisk);                 // ログ書き込み　コピー中止させる
                        nModalDialogCount--;
                        isCancel = false;
                        // DLNA has no device observer to detach, so only DialogResult is set.
                        if (nModalDialogCount == 0)
                        {
                            this.DialogResult = false;
                        }
                    }
                    else
                    {
                        // 「コピーを中止しますか？」確認ダイアログ
                        // いいえ を押された時の処理
                        this.dlnaJudgeServerTimer.Stop();
                        nModalDialogCount--;
                        // No: the download resumes. If a finish notice arrived while the dialog
                        // was open, it is posted again through BeginInvoke, so it runs after the
                        // caller returns.
                        dlnaImporter.SetPlayPause(false);
                        isCancel = true;
                        if (isDLNAFinish == true)
                        {
                            DLNAShowFinishInfo();
                        }
                    }
                }
                #endregion
            }
            catch
            {
                // Any exception drops the dialog reference and reports false.
                myMesIsSureDeleteFromDrive = null;
                return false;
            }

            // Cleared on every return, so ShowOneMessage and the removal handler stop treating the
            // dialog as open.
            myMesIsSureDeleteFromDrive = null;
            return true;
        }

        #region IMPORTER から情報を受け取ったときの処理
        /// <summary>
        /// IMPORTER から情報を受け取る
        /// </summary>
        /// <param name="importer">IDiscImporter</param>
        /// <returns>設定できた場合はTrue</returns>
        public bool SetImporter(IDiscImporterWrapper importer)
        {
            // Only the first importer is kept; later calls return false and change nothing.
            if (this.discImporter == null)
            {
                this.discImporter = importer;
                return true;
            }
            return false;
        }
        /// <summary>
        /// DLNAクラスから情報を受け取る
        /// </summary>
        /// <param name="importer">Importer</param>
        public bool SetImporter(CDLNAImporterWrapper importer)
        {
            // As with the disc overload, the first DLNA importer wins.
            if (this.dlnaImporter == null)
            {
                this.dlnaImporter = importer;
                return true;
            }
            return false;
        }

        /// <summary>
        /// メッセージを表示するかどうか
        /// </summary>
        /// <param name="bShowMessage">true : 表示する</param>
        /// <returns>常にTRUE</returns>
        public bool SetShowMessage(bool bShowMessage)
        {
            // Takes effect for device removals handled after this call.
            this.isShowMessage = bShowMessage;
            return true;
        }
        #endregion
        #region 前画面から情報を受け取る

        /// <summary>
        /// 前画面から情報を受け取り、DiscImportInitInfoを参照させる
        /// </summary>
        public DiscImportInitInfo SetDiscImportInfo
        {
            // Read by Loaded and by every disc callback, so it must be assigned before the window
            // is shown.
            get { return this.discImportInfo; }
            set { this.discImportInfo = value; }
        }

        /// <summary>
        /// 前画面から情報を受け取り、DLNAImportInitInfoを参照させる
        /// </summary>
        public DLNAImportInitInfo SetDLNAImportInfo
        {
            // Read by Loaded, the DLNA progress handlers and both server checks, so it must be
            // assigned before the window is shown.
            get { return this.dlnaImportInfo; }
            set { this.dlnaImportInfo = value; }
        }

        /// <summary>
        /// 前画面から情報を受け取り、arrayListを参照させる
        /// </summary>
        public ArrayList SetDLNAImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        public ArrayList SetDLNAImageNameList
        {
            get { return imageNameList; }
            set { imageNameList = value;}
        }
        #endregion
       
        public IsDelWinReturnValue GetDelWinReturnReslut
        {
            get { return this.returnReslut; }
            set { this.returnReslut = value; }
        }

        public bool IsLeaveContentsWhenCancel
        {
            // Loaded overwrites this from the registry for HDD and Disc, so setting it beforehand
            // only lasts for DLNA.
            get { return this.isLeaveContentsWhenCancel; }
            set { this.isLeaveContentsWhenCancel = value; }
        }

        // Observerパターンからの変更点の通知を受け取るメソッド
        public void Update(discEventCode eventCode, string fileName, string ThumbName, int currentNo, int TotalNum, int progress, int totalProgress, int remainTime, string desFileName, CopyFileInfo copyFileInfo)
        {

            // Called by the disc importer. Every case hands off to a method that reaches the UI
            // thread through the Dispatcher, except DISC_NTY_REQUIRE_NEXT_FILE, which runs on the
            // calling thread and calls the importer back directly. Unlisted codes are ignored.
            switch (eventCode) 
            {
                case discEventCode.DISC_NTY_COPY_INFO:
                    // This uses Invoke, so the importer waits until the display is updated.
                    DiscShowCopyInfo(fileName, ThumbName, currentNo, TotalNum, progress, totalProgress, remainTime, desFileName, copyFileInfo);
                    break;

                case discEventCode.DISC_NTY_COPY_COMP:
                    DiscDoCopyComplete();
                    break;

                case discEventCode.DISC_NTY_REQUIRE_NEXT_FILE:
                    {
                        // currentNo is used directly as a zero-based index here, while
                        // GetTitleAndChapter treats it as 1-based. For isBDJDisc the title and
                        // chapter come from contentList; otherwise they come from the
                        // totalImageList entry that importList points to.
                        bool nextFileQueued = false;
                        if (discImportInfo.isBDJDisc)
                        {
                            BDJDataCollection.Content contentItem = discImportInfo.contentList[currentNo];
                            nextFileQueued = discImporter.ImportNextFile((int)contentItem.Title, (int)contentItem.Chapter);
                        }
                        else
                        {
                            ImageItem imageItem = discImportInfo.totalImageList[(int)discImportInfo.importList[currentNo]];
                            nextFileQueued = discImporter.ImportNextFile(imageItem.VideoTitle, imageItem.VideoChapter);
                        }
                        // A refused request counts as a copy error only while the drive is not
                        // flagged as removed.
                        if ((nextFileQueued == false) && (bDeviceDisConnect == false))
                        {
                            DiskDoCopyError();
                        }
                    }
                    break;

                case discEventCode.DISC_NTY_UPDATE_STOP_PROGRAM:
                    DiscUpdatePowerProgram();
                    break;

                case discEventCode.DISC_NTY_DISKSPACE_FULL:
                    DiscNotifyDiskSpaceFull();
                    break;

                case discEventCode.DISC_NTY_EXIST_IMPORTING_FILE:
                    CannotDelImportingFile();
                    break;

                case discEventCode.DISC_NTY_READ_WRITE_ERROR:
                    // Read/write errors that arrive while the drive is flagged as removed are left
                    // to the removal handling.
                    if (bDeviceDisConnect == false)
                    {
                        DiskDoCopyError();
                    }
                    break;

                case discEventCode.DISC_NTY_DEST_SIZE_ZERO:
                    // The DISC_NTY_DEST_SIZE_ZERO notice is handled as a destination name that is
                    // too long.
                    DestFilePathTooLong();
                    break;

                case discEventCode.DISC_NTY_DEST_FILE_NAME:
                    NotifyDestName(currentNo, desFileName, copyFileInfo);
                    break;

                case discEventCode.DISC_NTY_NAS_READ_ONLY:
                    DiscNotifyNASReadOnly();
                    break;

                case discEventCode.DISC_NTY_DESTINATION_LOST:
                    DiscNotifyDestinationLost();
                    break;
            }
        }

        private delegate void DlgtNotifyDestName(int currentNo,string desFileName, CopyFileInfo copyFileInfo);
        private void NotifyDestName(int currentNo, string desFileName, CopyFileInfo copyFileInfo)
        {
            // This Dispatcher.BeginInvoke overload spreads currentNo and the params array into the
            // three delegate parameters, and the call returns without waiting.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DlgtNotifyDestName(CallNotifyDestName),
                                        currentNo,
                                        new object[] { desFileName, copyFileInfo });

        }
        private void CallNotifyDestName(int currentNo, string desFileName, CopyFileInfo copyFileInfo)
        {
            // Records one copied file. Its destination path and title go into ImportXmlParser when
            // that exists; when the importer was started ByExpExe, an ImportFileInfo with dates
            // also goes into ImportArray. Any exception is swallowed and the entry is dropped.
            int videoTitle = 0;
            int videoChapter = 0;
            string title = "";
            try
            {
                // GetTitleAndChapter treats currentNo as 1-based. If it fails, videoTitle stays -1 and
                // "-1" is recorded as the title.
                if (!discImportInfo.isBDJDisc)
                {
                    GetTitleAndChapter(currentNo, out videoTitle, out videoChapter);
                    title = videoTitle.ToString();
                }
                else
                {
                    // For isBDJDisc the title text comes from the parser item and stays empty if
                    // none is found.
                    ImageItem imageItem = this.GetImageItemByNo(currentNo);
                    if (imageItem != null)
                    {
                        title = imageItem.Title;
                    }
                }
                if (ImportXmlParser.Parser != null)
                {
                    // When the importer supplies copyFileInfo, its destPath is used instead of
                    // desFileName.
                    if (copyFileInfo != null)
                    {
                        if (!discImportInfo.isBDJDisc)
                        {
                            ImportXmlParser.Parser.AddItemList(copyFileInfo.destPath, videoTitle.ToString());
                        }
                        else
                        {
                            // IsBDjava is set on the parser again before each isBDJDisc entry is
                            // added.
                            ImportXmlParser.Parser.IsBDjava = true;
                            ImportXmlParser.Parser.AddItemList(copyFileInfo.destPath, title);
                        }
                    }
                    else
                    {
                        if (!discImportInfo.isBDJDisc)
                        {
                            ImportXmlParser.Parser.AddItemList(desFileName, videoTitle.ToString());
                        }
                        else
                        {
                            ImportXmlParser.Parser.IsBDjava = true;
                            ImportXmlParser.Parser.AddItemList(desFileName, title);
                        }
                    }
                }

                // ImportFileInfo entries are built only for ByExpExe starts, and only when a
                // destination path is known.
                if (ImporterStartupor.ImporterOperator == ImporterStarupOperator.ByExpExe)
                {
                    CMaterialAccessorWrapper materialHelper = new CMaterialAccessorWrapper();
                    string strTime = "";
                    DateTime dtime = new DateTime();
                    ImportFileInfo finfo = new ImportFileInfo();

                    if (copyFileInfo != null || !string.IsNullOrEmpty(desFileName))
                    {
                        FileInfo desFile;
                        // Without copyFileInfo, the original date is the recording time from
                        // GetRecDataTime when that is non-empty, otherwise the file's creation
                        // time; the modified date is the last write time.
                        if (copyFileInfo == null)
                        {
                            desFile = new FileInfo(desFileName);
                            strTime = materialHelper.GetRecDataTime(desFileName);
                            if (!String.IsNullOrEmpty(strTime))
                            {
                                DateTimeConvertor.DateTimeFromString(strTime, ref dtime);
                                finfo.DateTimeOriginal = dtime;
                            }
                            else
                            {
                                finfo.DateTimeOriginal = desFile.CreationTime;
                            }
                            finfo.DateTimeModified = desFile.LastWriteTime;
                        }
                        else
                        {
                            // With copyFileInfo, the original date is its fileCreateTime,
                            // otherwise the recording time, otherwise the creation time. The
                            // modified date is its lastModifyTime, otherwise the creation time
                            // (not the last write time).
                            desFile = new FileInfo(copyFileInfo.destPath);
                            if (copyFileInfo.fileCreateTime != null)
                            {
                                finfo.DateTimeOriginal = (DateTime)copyFileInfo.fileCreateTime;
                            }
                            else
                            {
                                strTime = materialHelper.GetRecDataTime(copyFileInfo.destPath);
                                if (!String.IsNullOrEmpty(strTime))
                                {
                                    DateTimeConvertor.DateTimeFromString(strTime, ref dtime);
                                    finfo.DateTimeOriginal = dtime;
                                }
                                else
                                {
                                    finfo.DateTimeOriginal = desFile.CreationTime;
                                }
                            }
                            if (copyFileInfo.lastModifyTime != null)
                            {
                                finfo.DateTimeModified = (DateTime)copyFileInfo.lastModifyTime;
                            }
                            else
                            {
                                finfo.DateTimeModified = desFile.CreationTime;
                            }
                        }
                        //以下の設定は、ViewerのViewFilesListItemを作成している時にDetailsViewのソートのために作成日時を必要になるので
                        //ここで設定しておきます。
                        finfo.DateTimeCreated = desFile.CreationTime;

                        finfo.Name = desFile.FullName;
                        finfo.ImportDirPath = desFile.DirectoryName;
                        finfo.Tittle = title;
                        ImportArray.GetInstance().AddItemList(finfo);
                    }

                }
            }
            catch
            {
            }
        }

        private delegate void delegDestFilePathTooLong();
        private void DestFilePathTooLong()
        {
            // When called from another thread, it posts itself to the UI thread and returns; the
            // posted run passes CheckAccess and does the work.
            if (!this.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                    new delegDestFilePathTooLong(DestFilePathTooLong));
                return;
            }

            {
                // The copy is cancelled before the message, so nothing more is written while the
                // message is shown.
                discImporter.ContentsCopyCancel();
                Util.WriteExceptionInfo("MES-30");
                nModalDialogCount++;
                ShowOneMessage(
                    this,
                    stringLoader.GetString("IMP_MES_TOO_LONG_FILE_NAME"),
                    stringLoader.GetString("IMP-ENT-02_RES_3_1"),
                    WForm.MessageBoxButtons.OK,
                    WForm.MessageBoxIcon.Warning);
                nModalDialogCount--;
                // Raised so that the close does not pass through the cancel dialog in OnClosing;
                // it is not lowered again here.
                isBtnCancelEvent = true;
                DiskImporterUI.NormalCancel = true;
                if (nModalDialogCount == 0)
                {
                    discImporter.DetacheObserver(this);
                    virtualWnd.DetachObserver(this);

                    this.DialogResult = false;
                }
            }
        }

        private void DiskDoCopyError()
        {
            // Posts without waiting, so the importer thread is not held by the message box.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                new DiscUpdate_UICopyError(cllDiskDoCopyError));
        }

        private delegate void DiscUpdate_UICopyError();
        private void cllDiskDoCopyError()
        {
            // HDD: the copy is cancelled first. The error is reported and the window closed only
            // when the drive is still ready; otherwise nothing further happens here.
            if (discType == OnimushaModule.HDD)
            {
                discImporter.ContentsCopyCancel();

                // 指定したドライブのディスク空き容量を取得する
                DriveInfo db = new DriveInfo(discImportInfo.driveName);
                if (db != null && db.IsReady == true)
                {
                    Activate();
                    Util.WriteExceptionInfo("MES-28");
                    nModalDialogCount++;
                    ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生
                    nModalDialogCount--;
                    isBtnCancelEvent = true;
                    if (nModalDialogCount == 0)
                    {
                        discImporter.DetacheObserver(this);
                        virtualWnd.DetachObserver(this);

                        this.DialogResult = false;
                    }
                }
            }

            else if (discType == OnimushaModule.Disc)
            {
                // コピー中にディスクが取り出されたのか、デバイスと接続が切れたのか
                // どちらへしても書き込みが出来ないことには変わりないので
                // メッセージは同じ扱い
                try
                {
                    // 指定したドライブのディスク空き容量を取得する
                    DriveInfo db = new DriveInfo(discImportInfo.driveName);
                    if (db != null && db.IsReady == false)
                    {
                        // 取り込みデバイスが壊れた場合には取り込みをキャンセルやり直しの機能は不要のため抜けます。
                        return;
                    }

                    // Disc: the copy is only paused while the message is shown, and it is
                    // cancelled only when the window actually closes. If another box is still
                    // open, the copy stays paused.
                    discImporter.ContentsCopyPause();

                    Activate();
                    Util.WriteExceptionInfo("MES-28");
                    nModalDialogCount++;
                    ShowOneMessage(this,
                        MessageBoxManager.IMP_MES_IMPORTING_ERROR,
                        MessageBoxManager.MES_TITLE,
                        WForm.MessageBoxButtons.OK,
                        WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生
                    nModalDialogCount--;
                    // The close is also recorded as an ordinary cancel in
                    // DiskImporterUI.NormalCancel.
                    isBtnCancelEvent = true;
                    DiskImporterUI.NormalCancel = true;
                    if (nModalDialogCount == 0)
                    {
                        discImporter.ContentsCopyCancel();
                        discImporter.DetacheObserver(this);
                        virtualWnd.DetachObserver(this);

                        this.DialogResult = false;
                    }
                }
                catch
                {
                    // 起こり得ない
                }
            }
        }

        private delegate void delegCannotDelImportingFile();
        private void CannotDelImportingFile()
        {
            // Invoke waits, so the flag is already set when the importer's callback returns.
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                new delegCannotDelImportingFile(cllCannotDelImportingFile));
        }

        private void cllCannotDelImportingFile()
        {
            isDelFileFailed = true;
        }

        private delegate void delegDiscUpdatePowerProgram();
        private void DiscUpdatePowerProgram()
        {
            // Waits on the UI thread. The DISC_NTY_UPDATE_STOP_PROGRAM notice ends the window with
            // DialogResult true, without detaching observers or cancelling the copy.
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                                        new delegDiscUpdatePowerProgram(
                                                                        cllDiscUpdatePowerProgram
                                                                        ));
        }

        private void cllDiscUpdatePowerProgram()
        {
            // Raised so that OnClosing skips the cancel dialog.
            isBtnCancelEvent = true;
            this.DialogResult = true;
        }

        private delegate void delegDiscUpdatePowerCurrent();
        private void DiscUpdatePowerCurrent()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                                        new delegDiscUpdatePowerCurrent(
                                                                        cllDiscUpdatePowerCurrent
                                                                        ));
        }

        /// <summary>
        /// Detaches both observers and ends with DialogResult false; the flag keeps OnClosing from
        /// asking.
        /// </summary>
        private void cllDiscUpdatePowerCurrent()
        {
            isBtnCancelEvent = true;
            discImporter.DetacheObserver(this);
            virtualWnd.DetachObserver(this);

            this.DialogResult = false;
        }

        /// <summary>
        /// デバイス変化を検知する
        /// </summary>
        /// <param name="devent">追加 または 削除</param>
        /// <param name="drive">ドライブレター名</param>
        /// <remarks></remarks>
        #region デバイス変化を検知する
        public void UpdateDeviceInfo(deviceEvent devent, string drive, string driveWithLabel)
        {
            // Runs on the caller's thread: the flags change at once, and only the dialog work is
            // posted to the UI thread. Drive names are matched to discImportInfo.driveName by
            // exact string equality.
            switch (devent)
            {
                // The import drive coming back marks it as connected and added again, so a No
                // answer in the cancel dialog will close the window rather than resume.
                case deviceEvent.DEVICE_EVT_ADD:
                    if (drive.Equals(discImportInfo.driveName))
                    {
                        bDeviceConnected = true;
                        bDeviceConnectAgain = true;
                        DiskImporterUI.ReLoadUI = true;
                        bDeviceDisConnect = false;
                    }
                    break;

                // Every removal is posted to cllOccurDeviceDeleted, even for other drives; for
                // those it only records the drive name.
                case deviceEvent.DEVICE_EVT_REMOVE:
                    if (drive.Equals(discImportInfo.driveName))
                    {
                        bDeviceConnected = false;
                        bDeviceConnectAgain = false;
                        DiskImporterUI.ReLoadUI = true;                     // デバイスを抜いた時の一覧情報の再読み込み
                        bDeviceDisConnect = true;
                    }
                    OccurDeviceDeleted(drive, driveWithLabel);
                    break;
            }
        }

        private delegate void UpdateDeviceWhenDeviceDeleted(string drive, string driveWithLabel);
        private void OccurDeviceDeleted(string drive, string driveWithLabel)
        {
            // driveWithLabel travels in the params array as the second delegate argument.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new UpdateDeviceWhenDeviceDeleted(cllOccurDeviceDeleted),
                                        drive,
                                        new object[] { driveWithLabel });
        }

        private void cllOccurDeviceDeleted(string drive, string driveWithLabel)
        {
            // Once any message has gone through ShowOneMessage, later removals are ignored
            // entirely, including the cancel and the close below.
            if (OnlyOneMessage == false)
            {
                return;
            }
            try
            {
                if (discImportInfo.driveName == drive)
                {
                    if (discType == OnimushaModule.HDD)
                    {
                        // HDD: the copy is paused, and the removal message is shown only if
                        // SetShowMessage allowed it; the copy is cancelled after the messages.
                        discImporter.ContentsCopyPause();

                        Activate();
                        // An open cancel dialog is brought forward along with this window.
                        if (myMesIsSureDeleteFromDrive != null)
                        {
                            myMesIsSureDeleteFromDrive.Activate();
                        }

                        if (isShowMessage == true)
                        {
                            Util.WriteExceptionInfo("MES-37");
                            nModalDialogCount++;
                            ShowOneMessage(this, MessageBoxManager.IMP_MES_HDD_CAMERA_REMOVED, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生
                            nModalDialogCount--;
                        }

                        // Closing the open cancel dialog also gives back the count that
                        // DoProgressCancel took for it.
                        if (myMesIsSureDeleteFromDrive != null)
                        {
                            // 「コピーを中止しますか？」確認ダイアログを閉じる
                            nModalDialogCount--;
                            myMesIsSureDeleteFromDrive.Close();
                        }
                    }
                    else if (discType == OnimushaModule.Disc)
                    {
                        // Disc: same as HDD, except that the removal message is always attempted.
                        discImporter.ContentsCopyPause();

                        Activate();
                        if (myMesIsSureDeleteFromDrive != null)
                        {
                            myMesIsSureDeleteFromDrive.Activate();
                        }

                        Util.WriteExceptionInfo("MES-36");
                        nModalDialogCount++;
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_DISC_REMOVED, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生
                        nModalDialogCount--;

                        if (myMesIsSureDeleteFromDrive != null)
                        {
                            // 「コピーを中止しますか？」確認ダイアログを閉じる
                            nModalDialogCount--;
                            myMesIsSureDeleteFromDrive.Close();
                        }
                    }
                    // Cancelled in both branches, after the messages.
                    discImporter.ContentsCopyCancel();
                    isBtnCancelEvent = true;

                    bDeviceConnected = false;
                    // The removed drive name is left in DiskImporterUI.DeviceDeletedName, both
                    // here and in the other-drive case.
                    DiskImporterUI.DeviceDeletedName = drive;

                    if (nModalDialogCount == 0)
                    {
                        discImporter.DetacheObserver(this);
                        virtualWnd.DetachObserver(this);

                        this.DialogResult = false;
                    }
                }
                else
                {
                    DiskImporterUI.DeviceDeletedName = drive;
                }
            }
            catch
            {
            }
        }
        #endregion

        private void DiskDoCopyCancel()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DiscUpdate_UICopyCancel(cllDiskDoCopyCancel));
        }

        private delegate void DiscUpdate_UICopyCancel();
        private void cllDiskDoCopyCancel()
        {
            // Detaches both observers before showing the cancel message, then closes with
            // DialogResult true.
            discImporter.DetacheObserver(this);
            virtualWnd.DetachObserver(this);

            Activate();
            Util.WriteExceptionInfo("MES-03");
            ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORT_CANCEL, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Information);                 // ログ書き込み　コピー中止させる
            this.DialogResult = true;
        }

        #region 《cllDiscShowCopyInfo( )メソッドに関連するメソッド》

        private delegate bool DiscUpdateCopyInfo(string fileName, string ThumbName, int currentNo, int TotalNum, int progress, int totalProgress, int remainTime, string desFileName, CopyFileInfo copyFileInfo);
        private void DiscShowCopyInfo(string fileName, string ThumbName, int currentNo, int TotalNum, int progress, int totalProgress, int remainTime, string desFileName, CopyFileInfo copyFileInfo)
        {
            // Invoke waits for cllDiscShowCopyInfo, so the importer thread is held until the
            // display is updated; the bool result is discarded.
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                                        new DiscUpdateCopyInfo(cllDiscShowCopyInfo),
                                        fileName,
                                        ThumbName, currentNo, TotalNum, progress, totalProgress, remainTime, desFileName, copyFileInfo);
        }

        /// <summary>
        /// currentNo is 1-based: 3 reads importList[2], and that value indexes totalImageList. A
        /// number below 1, or either index past the end of its list, returns false with both
        /// outputs at -1.
        /// </summary>
        private bool GetTitleAndChapter(int currentNo, out int videoTitle, out int videoChapter)
        {
            bool res = false;
            videoTitle = -1;
            videoChapter = -1;
            if (currentNo >= 1)
            {
                int index = currentNo - 1;
                if (this.discImportInfo.importList != null
                    && this.discImportInfo.importList.Count > index)
                {
                    int imageIndex = (int)this.discImportInfo.importList[index];
                    if (this.discImportInfo.totalImageList != null
                        && this.discImportInfo.totalImageList.Count > imageIndex)
                    {
                        ImageItem item = this.discImportInfo.totalImageList[imageIndex];
                        videoTitle = item.VideoTitle;
                        videoChapter = item.VideoChapter;
                        res = true;
                    }
                }
            }

            return res;
        }

        private ImageItem GetImageItemByNo(int currentNo)
        {
            // Maps a 1-based number through importList to an index that bdjparser resolves;
            // returns null when the number is past the end of importList.
            ImageItem vItem = null;
            int index = currentNo - 1;
            if (this.discImportInfo.importList != null
                && this.discImportInfo.importList.Count > index)
            {
                int imageIndex = (int)this.discImportInfo.importList[index];
                vItem = this.discImportInfo.bdjparser.GetImageItemByEssentialInex(imageIndex);
            }
            return vItem;
        }

        private bool cllDiscShowCopyInfo(string fileName, string ThumbName, int currentNo, int TotalNum, int progress, int totalProgress, int remainTime, string desFileName, CopyFileInfo copyFileInfo)
        {
            // Updates the thumbnail, file name, percentages and remaining time for the current
            // file; for Disc it also records the file the way CallNotifyDestName does. Any
            // exception returns false and skips the rest of the update.
            int videoTitle = 0;
            int videoChapter = 0;
            string title = "";
            try
            {
                #region サムネイルの表示
                string tempFileNameText = null;

                BitmapImage bitmap = new BitmapImage();
                // With no thumbnail from the importer, isBDJDisc items use the parser's image, and
                // other discs show the failed-thumbnail icon.
                if (String.IsNullOrEmpty(ThumbName) || ThumbName == "")
                {
                    if (discImportInfo.isBDJDisc)
                    {
                        ImageItem item = this.GetImageItemByNo(currentNo);

                        imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                        imgFailedThumbnailImage.Visibility = Visibility.Collapsed;

                        bitmap.BeginInit();
                        // OnLoad reads the whole image at EndInit, so the file is not kept open,
                        // and DecodePixelWidth 96 decodes only a small copy.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.UriSource = new System.Uri(item.ImagePath);
                        bitmap.DecodePixelWidth = 96;
                        bitmap.EndInit();
                        imgCurrentThumbnailImage.Source = bitmap;
                    }
                    else
                    {
                        #region  OMK#0019-Diskのエラー時のサムネイル管理　エラー時は一律のアイコンにする
                        imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                        imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                        imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.None;

                        BrushConverter bc = new BrushConverter();
                        borderCurrentImage.BorderBrush = (Brush)bc.ConvertFromString("#FFBFBFBF");
                        borderCurrentImage.Background = (Brush)bc.ConvertFromString("#FFBFBFBF");

                        bitmap.BeginInit();
                        imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                        imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                        bitmap.UriSource = new System.Uri("pack://application:,,,/icons/icon-thumb-failed-m.png");
                        bitmap.EndInit();
                        imgCurrentThumbnailImage.Source = bitmap;
                        #endregion
                    }
                }
                else
                {
                    imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                    imgFailedThumbnailImage.Visibility = Visibility.Collapsed;

                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new System.Uri(ThumbName);
                    bitmap.DecodePixelWidth = 96;
                    bitmap.EndInit();
                    imgCurrentThumbnailImage.Source = bitmap;
                }
                #endregion
                if (String.IsNullOrEmpty(fileName))
                {
                    // With no name from the importer, isBDJDisc clears the name, and other discs
                    // show importTitle at the 1-based position currentNo.
                    if (discImportInfo.isBDJDisc)
                    {
                        txtCurrentImageName.Text = string.Empty;
                    }
                    else
                    {
                        int currentImageCount = discImportInfo.importTitle.Count;
                        if ((currentNo - 1) <= currentImageCount)
                        {
                            tempFileNameText = discImportInfo.importTitle[currentNo - 1].ToString();
                            tempFileNameText = GetMovieName(tempFileNameText, 240);
                            txtCurrentImageName.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_12), tempFileNameText);
                        }
                    }
                }
                else
                {
                    tempFileNameText = GetMovieName(fileName, 240);
                    txtCurrentImageName.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_12), tempFileNameText);
                }

                //■　映写機情報を記録する
                if (!discImportInfo.isBDJDisc)
                {
                    GetTitleAndChapter(currentNo, out videoTitle, out videoChapter);
                    title = videoTitle.ToString();
                }
                else
                {
                    ImageItem imageItem = this.GetImageItemByNo(currentNo);
                    if (imageItem != null)
                    {
                        title = imageItem.Title;
                    }
                }
                // Only Disc imports are recorded here, on every progress callback; NotifyDestName
                // records without checking the module type.
                if (ImportXmlParser.Parser != null && discType == OnimushaModule.Disc)
                {
                    if (copyFileInfo != null)
                    {
                        if (!discImportInfo.isBDJDisc)
                        {
                            ImportXmlParser.Parser.AddItemList(copyFileInfo.destPath, videoTitle.ToString());
                        }
                        else
                        {
                            ImportXmlParser.Parser.IsBDjava = true;
                            ImportXmlParser.Parser.AddItemList(copyFileInfo.destPath, title);
                        }

                    }
                    else
                    {
                        if (!discImportInfo.isBDJDisc)
                        {
                            ImportXmlParser.Parser.AddItemList(desFileName, videoTitle.ToString());
                        }
                        else
                        {
                            ImportXmlParser.Parser.IsBDjava = true;
                            ImportXmlParser.Parser.AddItemList(desFileName, title);
                        }
                    }
                }

                // Same ImportFileInfo date rules as in CallNotifyDestName, for Disc imports only.
                if (discType == OnimushaModule.Disc
                    && ImporterStartupor.ImporterOperator == ImporterStarupOperator.ByExpExe)
                {
                    CMaterialAccessorWrapper materialHelper = new CMaterialAccessorWrapper();
                    string strTime = "";
                    DateTime dtime = new DateTime();
                    ImportFileInfo finfo = new ImportFileInfo();

                    if (copyFileInfo != null || !string.IsNullOrEmpty(desFileName))
                    {
                        FileInfo desFile;
                        if (copyFileInfo == null)
                        {
                            desFile = new FileInfo(desFileName);
                            strTime = materialHelper.GetRecDataTime(desFileName);
                            if (!String.IsNullOrEmpty(strTime))
                            {
                                DateTimeConvertor.DateTimeFromString(strTime, ref dtime);
                                finfo.DateTimeOriginal = dtime;
                            }
                            else
                            {
                                finfo.DateTimeOriginal = desFile.CreationTime;
                            }
                            finfo.DateTimeModified = desFile.LastWriteTime;
                        }
                        else
                        {
                            desFile = new FileInfo(copyFileInfo.destPath);
                            if (copyFileInfo.fileCreateTime != null)
                            {
                                finfo.DateTimeOriginal = (DateTime)copyFileInfo.fileCreateTime;
                            }
                            else
                            {
                                strTime = materialHelper.GetRecDataTime(copyFileInfo.destPath);
                                if (!String.IsNullOrEmpty(strTime))
                                {
                                    DateTimeConvertor.DateTimeFromString(strTime, ref dtime);
                                    finfo.DateTimeOriginal = dtime;
                                }
                                else
                                {
                                    finfo.DateTimeOriginal = desFile.CreationTime;
                                }
                            }
                            if (copyFileInfo.lastModifyTime != null)
                            {
                                finfo.DateTimeModified = (DateTime)copyFileInfo.lastModifyTime;
                            }
                            else
                            {
                                finfo.DateTimeModified = desFile.CreationTime;
                            }
                        }
                        //以下の設定は、ViewerのViewFilesListItemを作成している時にDetailsViewのソートのために作成日時を必要になるので
                        //ここで設定しておきます。
                        finfo.DateTimeCreated = desFile.CreationTime;

                        finfo.Name = desFile.FullName;
                        finfo.ImportDirPath = desFile.DirectoryName;
                        finfo.Tittle = title;
                        ImportArray.GetInstance().AddItemList(finfo);
                    }
                }

                // A report of 0% is shown only when the last shown value was 0 or 100, so a late 0
                // in the middle of a file does not pull the bar back. Example: after 40%, a 0 is
                // ignored; after 100%, the 0 of the next file is shown.
                if ((progress > 0) || (lastProgress == 0) || (lastProgress == MAX_PROGRESS))
                {
                    #region コピー中の動画のコピー進行状況
                    // コピー中の動画のコピー進行状況（パーセンテージ）
                    txtCurrentImageProgress.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_4), progress);
                    pbarCurrentImageProgress.Minimum = 0;
                    pbarCurrentImageProgress.Maximum = MAX_PROGRESS;
                    pbarCurrentImageProgress.Value = progress;

                    // コピー動画数
                    txtFrameNum.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_9), currentNo, TotalNum);
                    pbarImportingProgress.Minimum = 0;
                    pbarImportingProgress.Maximum = MAX_PROGRESS;

                    // 全体のコピー進行状況
                    if (totalProgress > 0)
                    {
                        // The overall bar moves only when a positive total arrives; a 0 keeps the
                        // last value.
                        pbarImportingProgress.Value = totalProgress;
                    }
                    #endregion
                    // Remembered only when the update was actually shown.
                    lastProgress = progress;
                }

                // コピーの残り時間
                long tmptime = 0;
                bool showRemainTime = false;
                // HDD: shown when HDDCamRemainTime returns a rounded time, or when the importer
                // reports exactly 0; a throttled 0 keeps the old text. Other types show the raw
                // value whenever it or the total is positive.
                if (discType == OnimushaModule.HDD)
                {
                    tmptime = HDDCamRemainTime(remainTime);
                    if (tmptime == 0 && remainTime == 0)
                    {
                        showRemainTime = true;
                    }
                    else if (tmptime > 0)
                    {
                        showRemainTime = true;
                    }
                }
                else
                {
                    tmptime = remainTime;
                    if (remainTime > 0 || totalProgress > 0)
                    {
                        showRemainTime = true;
                    }
                }
                if (showRemainTime)
                {
                    // Split into minutes and seconds. Example: 125 gives 2 and 5 and uses the
                    // minutes text. Exactly 60 gives 1 and 0 and is shown as 60 with the
                    // seconds-only text. 45 is shown as 45 seconds.
                    long mintue = tmptime / 60;
                    tmptime = tmptime - (mintue * 60);
                    long second = tmptime;

                    if (mintue > 1)
                    {
                        txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_1), mintue.ToString(), second.ToString());
                    }
                    else if (mintue == 1 & second > 0)
                    {
                        txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_1), mintue.ToString(), second.ToString());
                    }
                    else if (mintue == 1 & second == 0)
                    {
                        second = 60L;
                        txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_2), second.ToString());
                    }
                    else
                    {
                        txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_2), second.ToString());
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 《cllDiscShowCopyInfo( )メソッドに関連するメソッド》
        private long HDDCamRemainTime(int remaintime)
        {
            // Zero or negative times return 0.
            if (remaintime <= 0)
            {
                return 0;
            }

            try
            {
                if (nDisplayProgressTimes > 0)
                {
                    // Rounded to the nearest multiple of 5 by adding half a step before
                    // truncating. 123 gives 24.6 + 0.5 = 25.1, cut to 25, times 5 = 125; 122 gives
                    // 24.9, cut to 24, so 120.
                    nDisplayProgressTimes--;
                    // ５秒単位にする
                    return (long)(((double)remaintime / 5) + 0.5) * 5;
                }
                else
                {
                    if (isTimeUp == true)
                    {
                        // After the first five calls, a rounded value comes back only when bTimer
                        // has fired since the last one. Starting the timer here opens the next
                        // 5-second wait, and 0 is returned meanwhile.
                        bTimer.Start();
                        isTimeUp = false;
                        // ５秒単位にする
                        return (long)(((double)remaintime / 5) + 0.5) * 5;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch
            {
                return 0;
            }
        }

        private void OnBTimerTimedEvent(Object source, EventArgs e)
        {
            // Runs on a pool thread. Stopping keeps it to one tick per Start, so the next
            // throttled update has to restart it.
            bTimer.Stop();
            isTimeUp = true;
        }
        #endregion


        private delegate void DiscUpdtaCopyCompleteInfo();
        private void DiscDoCopyComplete()
        {
            // Posts without waiting.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DiscUpdtaCopyCompleteInfo(cllDiscDoCopyComplete));
        }

        private void cllDiscDoCopyComplete()
        {
            // Completion is honoured only if the source drive is still ready; otherwise nothing
            // happens here.
            try
            {
                // 指定したドライブのディスク空き容量を取得する
                DriveInfo db = new DriveInfo(discImportInfo.driveName);
                // 取り込みデバイスが壊れた場合はコピー中止です。 
                if (db != null && db.IsReady == true)
                {
                    isComplete = true;

                    Activate();
                    // The importer is detached and destroyed before the window closes, so no later
                    // callback reaches it; the close itself waits 500 ms on aTimer.
                    Util.FinishImporter();
                    discImporter.DetacheObserver(this);
                    discImporter.Destroy();
                    virtualWnd.DetachObserver(this);

                    // Raised so that the delayed close does not pass through the cancel dialog in
                    // OnClosing.
                    isBtnCancelEvent = true;
                    aTimer = new System.Timers.Timer();
                    aTimer.Elapsed += OnTimedEvent;
                    aTimer.Interval = 500;

                    aTimer.Start();
                }
            }
            catch
            {
                // 起こり得ない
            }
        }

        private void OnTimedEvent(Object source, EventArgs e)
        {
            // Pool-thread tick: it stops the timer so it fires once, then posts the close to the
            // UI thread.
            aTimer.Stop();
            DialogReturn();
        }

        private delegate void dlgtDialogReturn();
        private void DialogReturn()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtDialogReturn(calldlgtDialogReturn));
        }
        private void calldlgtDialogReturn()
        {
            // Setting DialogResult closes the modal window and becomes the value ShowDialog
            // returns, which needs the window to have been opened with ShowDialog.
            this.DialogResult = true;
        }

        private delegate void dlgtDiscNotifyDiskSpaceFull();
        private void DiscNotifyDiskSpaceFull()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtDiscNotifyDiskSpaceFull(callDiscNotifyDiskSpaceFull));
        }
        private void callDiscNotifyDiskSpaceFull()
        {
            // Skipped when another path is already ending the import, and also when the importer
            // will not pause.
            if (isBtnCancelEvent)
            {
                return;
            }

            if (!(discImporter.ContentsCopyPause()))
            {
                return;
            }
            // The importer is detached before the message, so no further notices arrive while it
            // is shown.
            isBtnCancelEvent = true;
            discImporter.DetacheObserver(this);

            Activate();
            Util.WriteExceptionInfo("MES-19");
            ShowOneMessage(this, MessageBoxManager.IMP_MES_FULLDISK_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　ディスクフル

            virtualWnd.DetachObserver(this);
            discImporter.ContentsCopyCancel();
            // OnClosing, raised while DialogResult is being set, still sees the flag raised; the
            // flag is lowered only after the close has started.
            this.DialogResult = false;
            isBtnCancelEvent = false;
        }

        private delegate void dlgtDiscNotifyNASReadOnly();
        private void DiscNotifyNASReadOnly()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtDiscNotifyNASReadOnly(callDiscNotifyNASReadOnly));
        }
        private void callDiscNotifyNASReadOnly()
        {
            // Only non-HDD imports react to this notice, and only when no other path is ending the
            // import.
            if (!isBtnCancelEvent && discType != OnimushaModule.HDD)
            {

                if (!(discImporter.ContentsCopyPause()))
                {
                    return;
                }
                isBtnCancelEvent = true;
                discImporter.DetacheObserver(this);

                Activate();
                Util.WriteExceptionInfo("MES-28");
                ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生

                virtualWnd.DetachObserver(this);
                discImporter.ContentsCopyCancel();
                this.DialogResult = false;
                isBtnCancelEvent = false;
            }
        }

        private delegate void dlgtDiscNotifyDestinationLost();
        private void DiscNotifyDestinationLost()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtDiscNotifyDestinationLost(callDiscNotifyDestinationLost));
        }
        private void callDiscNotifyDestinationLost()
        {
            if (!isBtnCancelEvent)
            {
                // HDD imports to a UNC destination ignore this notice; every other case is handled
                // like the read-only notice.
                if (discType != OnimushaModule.HDD || (discType == OnimushaModule.HDD &&
                    !DiskInfoManager.IsUNCPath(discImportInfo.destPath)))
                {
                    if (!(discImporter.ContentsCopyPause()))
                    {
                        return;
                    }

                    isBtnCancelEvent = true;

                    discImporter.DetacheObserver(this);

                    Activate();
                    Util.WriteExceptionInfo("MES-28");
                    ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生

                    virtualWnd.DetachObserver(this);
                    discImporter.ContentsCopyCancel();
                    this.DialogResult = false;
                    isBtnCancelEvent = false;
                }
            }
        }
        #region DLNAからの情報を受け取る内容

        public void OnContentChange(UPDATEINFOTYPE errorcode, uint num, uint percent, uint remainTime, int totalpercent)
        {
            // Entry point for DLNA progress and result notices; each case posts its work to the UI
            // thread without waiting, and unlisted codes are ignored.
            switch (errorcode)
            {
                case UPDATEINFOTYPE.PASS_UPDATE_IMAGE_INFO:
                    DLNAStartUpdateImage(num, percent);
                    break;

                case UPDATEINFOTYPE.PASS_UPDATE_INFO:
                    DLNAStartCopyFile(num, percent, remainTime, totalpercent);
                    break;

                case UPDATEINFOTYPE.PASS_DOWNLOAD_COMPLETE:
                    DLNAShowFinishInfo();
                    break;

                case UPDATEINFOTYPE.PASS_DOWNLOAD_ERROR:
                    DLNAShowErrorInfo(DLNAErrorType.CopyError);
                    break;

                case UPDATEINFOTYPE.PASS_TOO_LONG_FILE_NAME:
                    DLNAShowErrorInfo(DLNAErrorType.FileLenError);
                    break;

                case UPDATEINFOTYPE.PASS_DOWNLOAD_DISKFULL:
                    DLNAShowDiskFullInfo();
                    break;

                case UPDATEINFOTYPE.PASS_NO_DESTINATION:
                    DLNAShowErrorInfo(DLNAErrorType.Error_NoDestination);
                    break;

                case UPDATEINFOTYPE.PASS_NAS_READ_ONLY:
                    DLNAShowNASReadOnly();
                    break;
            }

        }
        #region DLNA処理内容

        private void DLNAStartCopyFile(uint num, uint percent, uint remainTime , int totalpercent)
        {
            // percent, remainTime and totalpercent follow num in the params array.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new UpdateCopyFile(cllDLNAStartCopyFile),
                                        num,
                                        new object[] {percent, remainTime, totalpercent});
        }

        private delegate bool UpdateCopyFile(uint num, uint percent, uint remainTime, int totalpercent);
        private bool cllDLNAStartCopyFile(uint num, uint percent, uint remainTime, int totalpercent)
        {
            try
            {
                // num is 1-based, so file 1 reads entry 0 of the name and thumbnail lists.
                int imageIndex = (int)num - 1;
                // 現在保存を実施しているイメージ名を取得する型を文字列に変更する。
                string currentFileName = dlnaImportInfo.imageNameList[imageIndex].ToString();

                // 現在コピー中のイメージ名
                string fullFileName = currentFileName;
                currentFileName = GetMovieName(currentFileName, 330);

                txtCurrentImageName.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_12), currentFileName);

                // 現在コピー中の動画のコピー進行状況（パーセンテージ）
                txtCurrentImageProgress.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_4), percent);
                pbarCurrentImageProgress.Minimum = 0;
                pbarCurrentImageProgress.Maximum = MAX_PROGRESS;
                pbarCurrentImageProgress.Value = percent;

                // When zero-byte files are in the list, the file count and the overall bar are
                // left to cllDLNAStartUpdateImage, which counts finished files instead of percent.
                if (!dlnaImportInfo.hasZeroFile)
                {
                    int importFileCount = dlnaImportInfo.importList.Count;

                    txtFrameNum.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_9), num, importFileCount);

                    pbarImportingProgress.Minimum = 0;
                    pbarImportingProgress.Maximum = MAX_PROGRESS;
                    pbarImportingProgress.Value = totalpercent;
                }

                // Same thumbnail rules as in Loaded: a null or empty path gets the failed icon on
                // a gray 60 by 60 frame, and any other path is loaded as a Uri.
                BitmapImage bitmap = new BitmapImage();

                // 初期化
                if (dlnaImportInfo.imagePathList[imageIndex] == null
                    || dlnaImportInfo.imagePathList[imageIndex].ToString() == "")
                {
                    imgCurrentThumbnailImage.Height = 20;
                    imgCurrentThumbnailImage.Width = 20;
                    imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    borderCurrentImage.Height = 60;
                    borderCurrentImage.Width = 60;
                    BrushConverter bc = new BrushConverter();
                    borderCurrentImage.BorderBrush = (Brush)bc.ConvertFromString("#FFBFBFBF");
                    borderCurrentImage.Background = (Brush)bc.ConvertFromString("#FFBFBFBF");

                    bitmap.BeginInit();
                    imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                    imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                    bitmap.UriSource = new System.Uri("pack://application:,,,/icons/icon-thumb-failed-m.png");
                    bitmap.EndInit();
                    imgCurrentThumbnailImage.Source = bitmap;

                }
                // サムネイルの表示
                else
                {
                    imgCurrentThumbnailImage.Height = 60;
                    imgCurrentThumbnailImage.Width = 60;
                    imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    borderCurrentImage.Height = 60;
                    borderCurrentImage.Width = 60;
                    borderCurrentImage.Background = System.Windows.Media.Brushes.Black;

                    bitmap.BeginInit();
                    imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                    imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                    bitmap.UriSource = new System.Uri(dlnaImportInfo.imagePathList[imageIndex].ToString());
                    bitmap.EndInit();
                    imgCurrentThumbnailImage.Source = bitmap;
                }

                // コピーの残り時間
                uint tmptime = remainTime;
                // Unlike the disc display, any whole minute uses the minutes text: 75 gives 1
                // minute 15 seconds, 60 gives 1 minute 0 seconds, and 45 gives 45 seconds.
                uint mintue = tmptime / 60;
                tmptime = tmptime - (mintue * 60);
                uint second = tmptime;
                if (mintue > 0)
                {
                    txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_1), mintue.ToString(), second.ToString());
                }
                else
                {
                    txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_2), second.ToString());
                }

                if (ImportXmlParser.Parser != null)
                {
                    // The destination path is built from the unshortened name kept in fullFileName, not from
                    // the display text.
                    string destFullFileName = dlnaImportInfo.destPath + "\\" + fullFileName;
                    // Added on every progress callback for the current file.
                    ImportXmlParser.Parser.AddItemList(destFullFileName);
                }
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void DLNAStartUpdateImage(uint num, uint percent)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNAUpdateCopyImage(cllDLNAStartUpdateImage),
                                        num,
                                        new object[] { percent });
        }

        private delegate bool DLNAUpdateCopyImage(uint num, uint percent);
        /// <summary>
        /// Handles the end of one file by setting the per-file bar to 100%. Only when zero-byte
        /// files are present does it also update the name, the count and the overall bar, scaled to
        /// files: with 4 files, finishing file 2 sets it to 2 of 4.
        /// </summary>
        private bool cllDLNAStartUpdateImage(uint num, uint percent)
        {
            try
            {
                // 現在コピー中の動画のコピー進行状況（パーセンテージ）
                pbarCurrentImageProgress.Value = MAX_PROGRESS;
                txtCurrentImageProgress.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_4), MAX_PROGRESS);

                // ０バイトファイルを含まないときは終了
                if (!dlnaImportInfo.hasZeroFile)
                {
                    return true;
                }

                int importFileCount = dlnaImportInfo.importList.Count;

                int imageIndex = (int)num - 1;
                // 現在保存を実施しているイメージ名を取得する型を文字列に変更する。
                string currentFileName = dlnaImportInfo.imageNameList[imageIndex].ToString();
                currentFileName = GetMovieName(currentFileName, 330);
                txtCurrentImageName.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_12), currentFileName);
                txtFrameNum.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_9), num, importFileCount);
                pbarImportingProgress.Minimum = 0;
                pbarImportingProgress.Maximum = importFileCount;
                pbarImportingProgress.Value = num;

                BitmapImage bitmap = new BitmapImage();
                if (string.IsNullOrEmpty(dlnaImportInfo.imagePathList[imageIndex].ToString()))
                {
                    imgCurrentThumbnailImage.Height = 20;
                    imgCurrentThumbnailImage.Width = 20;
                    imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    borderCurrentImage.Height = 60;
                    borderCurrentImage.Width = 60;
                    BrushConverter bc = new BrushConverter();
                    borderCurrentImage.BorderBrush = (Brush)bc.ConvertFromString("#FFBFBFBF");
                    borderCurrentImage.Background = (Brush)bc.ConvertFromString("#FFBFBFBF");
                    bitmap.BeginInit();
                    imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                    imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                    bitmap.UriSource = new System.Uri("pack://application:,,,/icons/icon-thumb-failed-m.png");
                    bitmap.EndInit();
                    imgCurrentThumbnailImage.Source = bitmap;
                }
                else
                {
                    imgCurrentThumbnailImage.Height = 60;
                    imgCurrentThumbnailImage.Width = 60;
                    imgCurrentThumbnailImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    borderCurrentImage.Height = 60;
                    borderCurrentImage.Width = 60;
                    borderCurrentImage.Background = System.Windows.Media.Brushes.Black;

                    bitmap.BeginInit();
                    imgCurrentThumbnailImage.Visibility = Visibility.Visible;
                    imgFailedThumbnailImage.Visibility = Visibility.Collapsed;
                    bitmap.UriSource = new System.Uri(dlnaImportInfo.imagePathList[imageIndex].ToString());
                    bitmap.EndInit();
                    imgCurrentThumbnailImage.Source = bitmap;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private delegate bool DLNAUpdateFinishInfo();
        private void DLNAShowFinishInfo()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNAUpdateFinishInfo(cllDLNAShowFinishInfo));
        }

        private bool cllDLNAShowFinishInfo()
        {
            try
            {
                // Recorded first, so that a finish not carried out now can be replayed from
                // DoProgressCancel.
                isDLNAFinish = true;

                // Finishes only while isBtnCancelEvent is down, which it is not while the cancel
                // button's dialog is open. On finishing, the bar is filled, 0 seconds is shown,
                // the callbacks are detached, and the window closes with true after 500 ms.
                if (isBtnCancelEvent == false)
                {
                    pbarImportingProgress.Value = MAX_PROGRESS;
                    txtRetainedTime.Text = string.Format(stringLoader.GetString(IMP_DI_02_RES_10_2), 0);
                    Activate();

                    Util.FinishImporter();
                    dlnaImporter.DetachNotify();

                    isBtnCancelEvent = true;
                    aTimer = new System.Timers.Timer();
                    aTimer.Elapsed += OnTimedEvent;
                    aTimer.Interval = 500;
                    aTimer.Start();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private delegate void DLNANotifyDiskFull();
        private void DLNAShowDiskFullInfo()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNANotifyDiskFull(cllDLNAShowDiskFullInfo));
        }

        private void cllDLNAShowDiskFullInfo()
        {
            try
            {
                // Shows the disk-full message, detaches the callbacks and closes with DialogResult
                // false; isBtnCancelEvent is not checked first.
                Activate();
                Util.WriteExceptionInfo("MES-19");
                ShowOneMessage(this, MessageBoxManager.IMP_MES_FULLDISK_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　ディスクフルの為中止
                dlnaImporter.DetachNotify();
                isBtnCancelEvent = true;


                this.DialogResult = false;
            }
            catch
            {
                // 起こり得ない
            }
        }

        private delegate void DLNANotifyNASReadOnly();
        private void DLNAShowNASReadOnly()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNANotifyNASReadOnly(cllDLNAShowNASReadOnly));
        }

        private void cllDLNAShowNASReadOnly()
        {
            try
            {
                // Same sequence as the disk-full case, using the write-error message.
                Activate();
                Util.WriteExceptionInfo("MES-28");
                ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　書き込みエラー発生
                dlnaImporter.DetachNotify();
                isBtnCancelEvent = true;


                this.DialogResult = false;
            }
            catch
            {
                // 起こり得ない
            }
        }
        #endregion

        public void OnContentChange(UPDATEINFOTYPE errorcode, int index, string thumbnailPath)
        {
            // nothing
        }

        /// <summary>
        /// Server state changes: closed or disconnected ends the import as a lost server, protected
        /// ends it as content removed, and other states are ignored.
        /// </summary>
        public void OnContentChange(serverStatus errorcode, uint num, uint percent)
        {
            switch (errorcode)
            {
                case serverStatus.SERVER_STATUS_CLOSED:
                    DLNAShowErrorInfo(DLNAErrorType.serverStatusClosed);
                    break;

                case serverStatus.SERVER_STATUS_DISCONNECT:
                    DLNAShowErrorInfo(DLNAErrorType.serverStatusDisConnect);
                    break;

                case serverStatus.SERVER_STATUS_PROTECTED:
                    DLNAShowErrorInfo(DLNAErrorType.serverStatusProtected);
                    break;
                default:
                    break;
            }
        }


        private void DLNAShowErrorInfo(DLNAErrorType errorType)
        {
            // The error type is posted as the single delegate argument.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNAUpdateErrorInfo(cllDLNAShowErrorInfo),
                                        errorType);
        }

        private delegate bool DLNAUpdateErrorInfo(DLNAErrorType errorType);
        /// <summary>
        /// Each handled case detaches the DLNA callbacks before its message, raises
        /// isBtnCancelEvent, and closes with DialogResult false.
        /// </summary>
        private bool cllDLNAShowErrorInfo(DLNAErrorType errorType)
        {
            try
            {
                switch (errorType)
                {
                    case DLNAErrorType.Error_NoDestination:
                        Activate();
                        Util.WriteExceptionInfo("MES-28");
                        dlnaImporter.DetachNotify();
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　コピー先がない
                        isBtnCancelEvent = true;

                        this.DialogResult = false;
                        break;

                    case DLNAErrorType.FileLenError:
                        Activate();
                        Util.WriteExceptionInfo("MES-30");
                        dlnaImporter.DetachNotify();
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　コピー先ファイル名が長すぎます
                        isBtnCancelEvent = true;

                        this.DialogResult = false;
                        break;
                    case DLNAErrorType.serverStatusClosed:
                        // Marks the server as lost so that cllDLNAUpdateServerStatus does not
                        // report it again; IsLostedServer is also set on DLNAImporterUI.
                        this.bServerDisConnect = true;
                        Activate();
                        Util.WriteExceptionInfo("MES-52");
                        dlnaImporter.DetachNotify();
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_SERVER_LOST_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　サーバを見つけられない。
                        isBtnCancelEvent = true;
                        DLNAImporterUI.IsLostedServer = true;
                        this.DialogResult = false;
                        break;

                    case DLNAErrorType.serverStatusDisConnect:
                        this.bServerDisConnect = true;
                        Activate();
                        Util.WriteExceptionInfo("MES-52");
                        dlnaImporter.DetachNotify();
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_SERVER_LOST_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　サーバが見つけられない。
                        isBtnCancelEvent = true;
                        DLNAImporterUI.IsLostedServer = true;
                        this.DialogResult = false;
                        break;

                    case DLNAErrorType.serverStatusProtected:
                        Activate();
                        Util.WriteExceptionInfo("MES-50");
                        dlnaImporter.DetachNotify();
                        ShowOneMessage(this, MessageBoxManager.IMP_MES_CONTENT_REMOVED_FROM_SERVER, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　サーバから消去された。
                        isBtnCancelEvent = true;

                        this.DialogResult = false;
                        break;
                }
                return true;
            }
            catch
            {
                // 起こり得ない
                return false;
            }
        }
        public void OnContentChange(serverStatusEffect errorcode, string name)
        {
            //nothing
        }

        public void OnContentChange(UPDATEINFOTYPE errorcode, ArrayList fileInfo)
        {
            //nothing
        }
        public void OnContentChange(stopProgram errorCode)
        {

            // OTHER_PROGRAM_START ends the window with false and OTHER_PROGRAM_END with true; both
            // wait for the UI thread through Invoke.
            switch (errorCode)
            {
                case ImporterWrapper.stopProgram.OTHER_PROGRAM_START:
                    DLNAUpdatePowerCurrent();
                    break;

                case ImporterWrapper.stopProgram.OTHER_PROGRAM_END:
                    DLNAUpdatePowerProgram();
                    break;
            }
        }

        private delegate void delegDLNAUpdatePowerCurrent();
        private void DLNAUpdatePowerCurrent()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                new delegDLNAUpdatePowerCurrent(
                cllDLNAUpdatePowerCurrent
                ));
        }

        private void cllDLNAUpdatePowerCurrent()
        {
            isBtnCancelEvent = true;
            this.DialogResult = false;
        }

        private delegate void delegDLNAUpdatePowerProgram();
        private void DLNAUpdatePowerProgram()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Send,
                new delegDLNAUpdatePowerProgram(
                cllDLNAUpdatePowerProgram
                ));
        }

        private void cllDLNAUpdatePowerProgram()
        {
            isBtnCancelEvent = true;
            this.DialogResult = true;
        }
        public void OnContentChange(UPDATEINFOTYPE errorcode, uint Remaintime)
        {
            //nothing
        }
        #endregion

        #region サーバが消えたことを検知
        private delegate void delegDLNAServerOnContentChange(serverNotify errorcode);
        private void DLNAServerOnContentChange(serverNotify errorcode)
        {
            // Posts without waiting.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new delegDLNAServerOnContentChange(cllDLNAUpdateServerStatus),
                                        errorcode);
        }

        public void OnContentChange(serverNotify errorcode)
        {
            this.DLNAServerOnContentChange(errorcode);
        }

        private void cllDLNAUpdateServerStatus(serverNotify errorcode)
        {
            try
            {
                // Acts only for the selected server, and only if the loss was not already handled;
                // the cancel request goes to the downloader before the message is shown.
                if (!bServerDisConnect && errorcode.subRootID.Equals(SetDLNAImportInfo.selectedServerID))
                {
                    dlnaImporter.SetCancel(true);
                    Activate();
                    Util.WriteExceptionInfo("MES-52");
                    dlnaImporter.DetachNotify();
                    ShowOneMessage(this, MessageBoxManager.IMP_MES_SERVER_LOST_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　サーバを見つけられない。
                    isBtnCancelEvent = true;
                    DLNAImporterUI.IsLostedServer = true;
                    this.DialogResult = false;
                }
            }
            catch
            {
            }
        }

        public void OnContentChange(UPDATEINFOTYPE errorcode, ValueType[] svrList)
        {
             //nothing
        }

        public void OnContentChange(UPDATEINFOTYPE errorcode, string[,] folderList)
        {
            //nothing
        }
        #endregion

        #region サーバーの状態を5秒間隔で取得する
        /// <summary>
        /// Raised every 5 seconds on a pool thread while the DLNA cancel dialog is open.
        /// </summary>
        private void OnJudgeServerActived(Object sender, EventArgs e)
        {
            JudgeServerActived();
        }

        private delegate void DLNAJudgeServerActived();
        private void JudgeServerActived()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new DLNAJudgeServerActived(
                                                                    CallJudgeServerActived
                                                                    ));
        }

        private void CallJudgeServerActived()
        {
            try
            {
                // An inactive server is handled once. The timer is stopped and disposed, isCancel
                // is cleared so the close is not refused, the message is shown over the cancel
                // dialog, the download is cancelled, the dialog is closed, and the window closes
                // with false.
                if ((!dlnaImporter.GetActiveServer(SetDLNAImportInfo.selectedServerID)) && (!this.isJudgeServerTimer))
                {
                    this.isJudgeServerTimer = true;
                    dlnaJudgeServerTimer.Stop();
                    dlnaJudgeServerTimer.Close();
                    bServerDisConnect = true;
                    isCancel = false;
                    DLNAImporterUI.IsLostedServer = true;
                    Util.WriteExceptionInfo("MES-52");
                    Activate();
                    // The timer is started just before the cancel dialog is shown, so
                    // myMesIsSureDeleteFromDrive is expected to be set here.
                    myMesIsSureDeleteFromDrive.Activate();
                    ShowOneMessage(this, MessageBoxManager.IMP_MES_SERVER_LOST_IMPORTING, MessageBoxManager.MES_TITLE, WForm.MessageBoxButtons.OK, WForm.MessageBoxIcon.Warning); // ログ書き込み　サーバを見つけられない。
                    dlnaImporter.SetCancel(true);
                    myMesIsSureDeleteFromDrive.Close();
                    this.DialogResult = false;
                }
            }
            catch
            {
             
            }
        }
        #endregion

        #region OMK#0019-20131028 MessageBoxを親子関係を決めて表示させる処理

        /// <summary>
        /// Shows a WinForms message box at most once per window and returns its result, or
        /// DialogResult.None when the single message has already been used.
        /// </summary>
        public WForm.DialogResult ShowOneMessage(System.Windows.Window owner, string messageBoxText, string caption,
            WForm.MessageBoxButtons button, WForm.MessageBoxIcon icon)
        {
            WForm.DialogResult result = WForm.DialogResult.None;

            if (this.OnlyOneMessage == true)
            {
                // Flipped before showing, so a handler running inside the box's message loop
                // already finds the slot taken.
                this.OnlyOneMessage = !this.OnlyOneMessage;

                this.Activate();
                Window messageBoxOwner = null;
                // While a cancel dialog is open, it is brought forward instead of owner. The box
                // itself is shown without an owner window, so the owner here only decides which
                // window is activated.
                if (myMesIsSureDeleteFromDrive == null)
                {
                    messageBoxOwner = null;
                    messageBoxOwner = owner;
                }
                else
                {
                    myMesIsSureDeleteFromDrive.Activate();
                    messageBoxOwner = myMesIsSureDeleteFromDrive;
                }
                if (this != messageBoxOwner)
                {
                    messageBoxOwner.Activate();
                }
                result = WForm.MessageBox.Show(messageBoxText, caption, button, icon);

                // The cancel dialog is closed after the box, whichever path showed the message.
                if (myMesIsSureDeleteFromDrive != null)
                {
                    myMesIsSureDeleteFromDrive.Close();
                }
            }
            return result;
        }
        #endregion
    }
}
