/*
 * Runs a WPF progress window for one content copy driven by a CIDCFImporterWrapper, and receives
 * that importer's status callbacks through IDCFCallback. The caller hands over the importer with
 * SetImporter and sets SettingInfo and DisplayName before the window loads. Loaded then
 * initialises the copy manager, attaches this window as observer, starts a thread-pool thumbnail
 * worker and begins the copy. Callbacks may arrive off the UI thread, so each one is marshalled
 * through the Dispatcher to update progress, remaining time and the thumbnail, or to cancel. Exits
 * go through WayOutGuide, which records an OutFlag in defaultFlag and sets outHandle; OnClosing
 * reads defaultFlag to decide whether a close may proceed. ReleaseResource takes a writer lock
 * that pairs with the thumbnail reader lock before it uninitialises the copy manager.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using OnimushaUICommon;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using ImporterWrapper;
using MessageBox = OnimushaUICommon.MessageBox;

namespace Importer
{
    /// <summary>
    /// DCFImportingProgressUI.xaml 的交互逻辑
    /// </summary>
	public partial class DCFImportingProgressUI : System.Windows.Window, IDCFCallback
	{
		/// <summary>
		/// Widest display name, in pixels as measured by GetCharWidth, that GetMovieName keeps
		/// before it cuts the name and adds "...".
		/// </summary>
		private const int MOVIENAMEWIDTH = 370;
		/// <summary>
		/// Matches a whole string made of one drive letter, a colon and zero or more backslashes,
		/// such as "E:" or "E:\"; any other sourceDrive selects WIA mode.
		/// </summary>
		private const string DRIVEEXP = "^[a-zA-Z]:\\\\*$";
		/// <summary>
		/// Base resource key; CallUpdateImage and WayOutGuide append "_1" or "_2" to choose the
		/// remaining-time format.
		/// </summary>
		private const string REMAINED_TIME = "IMP_DCF-03_RES_6";
		private const string MESSAGE_KEY_TITLE = "IMP-ENT-02_RES_3_1";
		/// <summary>
		/// Names shorter than this many characters are returned by GetMovieName without being
		/// measured.
		/// </summary>
		private const int THREE_DOT = 3;
		/// <summary>
		/// Thumbnail width used for 4:3 sources; other sources use 160, and SIDE_LENGTH is the
		/// height in both cases.
		/// </summary>
		private const int TWOSIDE_LENGTH = 120;
		private const int SIDE_LENGTH = 90;
		/// <summary>
		/// Divisor that splits a remaining time in seconds into minutes and seconds.
		/// </summary>
		private const uint SIXTY_SECOND = 60;

		#region private define: Enum
		/// <summary>
		/// Chosen in Loaded from the form of sourceDrive; it decides how a failed start is handled
		/// and whether a placeholder image is shown when no thumbnail can be read.
		/// </summary>
		private enum DeviceMode
		{
			USB_Mode = 0,
			WIA_MODE = 1
		}

		/// <summary>
		/// Reason the window is leaving; it is stored in defaultFlag and read by OnClosing.
		/// </summary>
		private enum OutFlag
		{
			USERCANCEL = 0,
			USERCLOSE,
			COPYFINISH,
			ERRORCANCEL,
			POWERCANCEL
		}
		#endregion

		#region private define: Member
		private DeviceMode deviceMode;
        /// <summary>
        /// Starts as USERCLOSE, so a close that begins before any other exit path asks the user to
        /// confirm.
        /// </summary>
        private OutFlag defaultFlag = OutFlag.USERCLOSE;
		private InitInfo settingInfo;
        private StringLoader stringLoader;
        private CIDCFImporterWrapper importer;
        private LoadDCFImportingInfo importingInfo;
        private System.Array thumbnailPixels;
		/// <summary>
		/// Set only in calldlgtDialogReturn; until then OnClosing cancels any close while
		/// defaultFlag is COPYFINISH.
		/// </summary>
		private bool copyFinished = false;
		/// <summary>
		/// Set when the importer reports ENDOF_COPY, so CancelFunc can start the finish path if the
		/// user declines to cancel.
		/// </summary>
		private bool copyFinishedNotify = false;
		/// <summary>
		/// Created in the COPYFINISH branch to delay DialogReturn by 500 ms.
		/// </summary>
		private System.Timers.Timer aTimer;
		// 排他制御
		static private ReaderWriterLock writeLock = new ReaderWriterLock();
		private static Mutex mut = new Mutex(true, "ImageMutex");
		/// <summary>
		/// Manual-reset signal that wakes the thumbnail worker; a THUMBNAIL_TAKING_NULL
		/// notification and OnClosing set it.
		/// </summary>
		private EventWaitHandle eventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
		/// <summary>
		/// Starts signalled but is reset in GetThumbnailLoop; once OnClosing sets it again, the
		/// worker exits at its next wake.
		/// </summary>
		private EventWaitHandle breakHandle = new EventWaitHandle(true, EventResetMode.ManualReset);
		/// <summary>
		/// Cleared while WayOutGuide runs an exit path and restored when the user backs out of
		/// cancelling.
		/// </summary>
		private bool isRunning = true;
		/// <summary>
		/// Set once an exit has begun; while it is set WayOutGuide returns at once, so two exit
		/// paths cannot run together. CancelFunc resets it when the user declines.
		/// </summary>
		private EventWaitHandle outHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
		private string displayName = string.Empty;
        /// <summary>
        /// Remains true unless a confirmed cancel dialog asks for the copied contents to be
        /// removed.
        /// </summary>
        private bool _isLeaveImportedContents = true;
		#endregion

		#region constructor, Loaded and Closing
		public DCFImportingProgressUI()
		{
			this.InitializeComponent();
			// The application resource "StringLoaderKey" must be an ObjectDataProvider; otherwise
			// the .Data access throws before the window is usable.
			this.stringLoader = (System.Windows.Application.Current.Resources["StringLoaderKey"] as System.Windows.Data.ObjectDataProvider).Data as StringLoader;
		}

		private void DCFImportingProgressUI_Loaded(object sender, RoutedEventArgs e)
		{
			// DisplayName is read here, so it must be set before the window loads; if it was never
			// set it is string.Empty and the text shows an empty name.
			string movieName = GetMovieName(DisplayName);
			this.txtImportingProgressPresentation.Text = string.Format(this.stringLoader.GetString("IMP_DCF-03_RES_3"), movieName);
			// Bound data object; progress text, remaining time and the thumbnail are written to it
			// and not to the controls.
			this.importingInfo = (this.Resources["loadDCFImportingInfo"] as System.Windows.Data.ObjectDataProvider).Data as LoadDCFImportingInfo;
			// <DCFImporterの初期化>
			if (this.importer != null)
			{
				// Runs only when SetImporter was called first. The copy manager is initialised
				// before observers are attached, so the importer has somewhere to send callbacks
				// once the copy starts.
				this.importer.InitCopyManager();
				this.importer.CopyAttatchObserver(this);
				this.importer.AttachPowerObserver(this);
				this.importer.SetFlags(powerStatus.POWER_OBSERVER);
				// A drive-letter path is treated as a USB drive; anything else is treated as a WIA
				// device.
				if (Regex.IsMatch(this.settingInfo.sourceDrive, DRIVEEXP))
				{
					this.deviceMode = DeviceMode.USB_Mode;
				}
				else
				{
					this.deviceMode = DeviceMode.WIA_MODE;
				}

				// The worker is started before the copy so it is already waiting when the first
				// thumbnail notification arrives.
				GetThumbnailLoop();
				Util.WriteStartImportInfo();
				// A false return means the copy did not start.
				bool isStarted = this.importer.StartCopyContents();
				// コンテンツコピーの開始に失敗する場合
				if (!isStarted)
				{
					// A WIA failure is always reported as hardware trouble; a USB failure is
					// reported only when the drive is not ready. CancelImport is queued at Send
					// priority instead of being called directly, so it runs after Loaded returns.
					if (this.deviceMode == DeviceMode.WIA_MODE)
					{
						// 選択されている機器が接続されていない場合
						this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new DelCancelImporter(CancelImport), ERRORTYPE.HARDWARE_TROUBLE);
					}
					else
					{
						System.IO.DriveInfo drvInfo = new System.IO.DriveInfo(this.settingInfo.sourceDrive);
						if (drvInfo != null && !drvInfo.IsReady)
						{
							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new DelCancelImporter(CancelImport), ERRORTYPE.HARDWARE_TROUBLE);
						}
					}
				}
			}
		}
		#endregion

		#region private method
		/// <summary>
		/// Prepares and starts the single background thread that reloads the thumbnail each time
		/// eventHandle is signalled.
		/// </summary>
		private void GetThumbnailLoop()
		{
			// すべてをリセットする
			eventHandle.Reset();
			// breakHandle starts signalled; without this reset the worker would exit on its first
			// wake.
			breakHandle.Reset();
			ThreadPool.QueueUserWorkItem(new WaitCallback(ExtractThumbnailsProc));
		}

		/// <summary>
		/// Blocks until eventHandle is signalled, then checks breakHandle without waiting. If
		/// breakHandle is set the loop ends; otherwise it runs one thumbnail update.
		/// </summary>
		private void ExtractThumbnailsProc(Object state)
		{
			while (eventHandle.WaitOne())
			{
				if (breakHandle.WaitOne(0, false))
				{
					break;
				}

				// Resetting before the update means a signal that arrives during UpdateThumbnails
				// is kept and triggers another pass.
				eventHandle.Reset();
				// Called on the pool thread, so UpdateThumbnails re-enters itself on the UI thread
				// through the synchronous Dispatcher.Invoke, and the worker waits until it
				// finishes.
				UpdateThumbnails();
			}
		}
		private delegate void DelegUpdateThumbnails();
		/// <summary>
		/// On the UI thread, picks a thumbnail size from the source aspect, reads the pixels from
		/// the importer and publishes a Bgr24 bitmap, or a placeholder for USB sources, to
		/// importingInfo.
		/// </summary>
		private void UpdateThumbnails()
		{
			try
			{
				if (this.Dispatcher.CheckAccess())
				{
					if (DCFImportingProgressUI.writeLock != null)
					{
						// Reader lock pairs with the writer lock in ReleaseResource, so the
						// thumbnail cannot be read while the importer is being uninitialised. If an
						// exception comes before the release below, the catch releases the lock.
						DCFImportingProgressUI.writeLock.AcquireReaderLock(-1);
					}

					int w = 0;
					int h = 0;
					uint width = 0;
					uint height = 0;
					// An aspect of 0/0 means the importer gave no ratio, and the frame size is
					// read in its place.
					uint aspectden = this.importer.GetAspectDen();
					uint aspectnum = this.importer.GetAspectNum();
					// When only one of the two aspect values is zero, width and height stay 0 and
					// the 160x90 layout is used.
					if ((aspectden == 0) && (aspectnum == 0))
					{
						width = this.importer.GetWidthSize();
						height = this.importer.GetHeightSize();
					}
					// Picks 4:3 when the aspect is 4 over 3 or the frame size is proportional. For
					// example 640x480 gives 480*4 = 1920 = 640*3, so 120x90; 1920x1080 gives 4320
					// against 5760, so 160x90.
					if (((aspectden == 4) && (aspectnum == 3)) || ((aspectden == 0) && (aspectnum == 0) && ((height * 4 == width * 3))))
					{
						w = TWOSIDE_LENGTH;
						h = SIDE_LENGTH;
					}
					else
					{
						w = 160;
						h = SIDE_LENGTH;
					}
					// Bgr24 takes 3 bytes per pixel and each uint holds 4 bytes, so w*h*3/4 uints
					// hold the image exactly: 120x90 needs 8100 uints, which is 32400 bytes or
					// 120*90*3.
					this.thumbnailPixels = System.Array.CreateInstance(typeof(uint), w * h * 3 / 4);
					if (this.importer.GetThumbnail(this.thumbnailPixels, (uint)w, (uint)h))
					{
						BrushConverter converter = new BrushConverter();
						this.imgCurrentThumbnailImage.Stretch = Stretch.Uniform;
						this.imgBorder.Background = (Brush)converter.ConvertFromString("#FF000000");
						// The stride is w*3 bytes per row to match Bgr24 packing, and the buffer
						// is passed as it was filled by GetThumbnail.
						this.importingInfo.CurrentThumbnailImage = BitmapSource.Create(w, h, 50, 50, System.Windows.Media.PixelFormats.Bgr24,
															System.Windows.Media.Imaging.BitmapPalettes.Halftone256, this.thumbnailPixels, (w * 3));
					}
					else
					{
						// When a WIA source gives no thumbnail, the previous image stays on
						// screen.
						if (this.deviceMode == DeviceMode.USB_Mode)
						{
							// Thumbnailが取得できない場合は
							BitmapImage bmpImage = new BitmapImage();
							this.imgCurrentThumbnailImage.Stretch = Stretch.None;
							BrushConverter converter = new BrushConverter();
							this.imgBorder.BorderBrush = (Brush)converter.ConvertFromString("#FFBFBFBF");
							this.imgBorder.Background = (Brush)converter.ConvertFromString("#FFBFBFBF");
							bmpImage.BeginInit();
							bmpImage.UriSource = new Uri("pack://application:,,,/icons/icon-thumb-failed-m.png");
							bmpImage.EndInit();

							this.importingInfo.CurrentThumbnailImage = bmpImage;
						}
					}

					// Releases the lock on the normal path; the catch below handles the
					// exceptional path.
					if (DCFImportingProgressUI.writeLock != null)
					{
						DCFImportingProgressUI.writeLock.ReleaseReaderLock();
					}
				}
				else
				{
					// UIスレッドで動作し、リソースにアクセスするため、マルチスレッドはUpdateUIの場合に、もう一度上記の操作を実行し、UIスレッドにアクセス
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new DelegUpdateThumbnails(UpdateThumbnails));
				}
			}
			catch
			{
				// Exceptions are swallowed; the reader lock is released only when this thread
				// holds it, so ReleaseResource cannot be blocked indefinitely by a failed update.
				if (DCFImportingProgressUI.writeLock != null && DCFImportingProgressUI.writeLock.IsReaderLockHeld)
				{
					DCFImportingProgressUI.writeLock.ReleaseReaderLock();
				}
			}
		}

		/// <summary>
		/// 动画、文件名称保持要求
		/// 
		/// 名称宽度充，逐一检查名称缺失缩略名和;“计算适合上面的部分”，否则，“...”添加
		/// </summary>
		/// <returns>动画需要展示的名称</returns>
		private string GetMovieName(string str)
		{
			// Finds the longest prefix that fits MOVIENAMEWIDTH by measuring the first half plus
			// one character and then stepping down or up one character at a time. Only the prefix
			// is measured; the width of the added "..." is not counted.
			if (str.Length < THREE_DOT)
			{
				return str;
			}

			int width = 0;

			width = GetCharWidth(str.Substring(0, str.Length / 2 + 1));

			// Too wide: tries prefixes of length half, half-1, and so on, and returns the first
			// that is narrower than the limit. If even one character is too wide, the loop ends
			// and the full name is returned below.
			if (width > MOVIENAMEWIDTH)
			{
				for (int i = str.Length / 2; i > 0; i--)
				{
					int prefixWidth = GetCharWidth(str.Substring(0, i));

					if (prefixWidth < MOVIENAMEWIDTH)
					{
						return str.Substring(0, i) + "...";
					}
				}
			}
			else if (width < MOVIENAMEWIDTH)
			{
				// Fits: tries longer prefixes, starting past the one already measured. For a
				// 10-character name it tries lengths 7 to 10; if length 8 is the first too wide,
				// it returns the first 7 characters plus "...". If none exceeds the limit, the
				// whole name is returned.
				for (int i = str.Length / 2 + 2; i <= str.Length; i++)
				{
					int prefixWidth = GetCharWidth(str.Substring(0, i));

					if (prefixWidth > MOVIENAMEWIDTH)
					{
						return str.Substring(0, i - 1) + "...";
					}
				}

				return str;
			}
			else
			{
				// A prefix exactly as wide as the limit leaves the name unchanged.
				return str;
			}

			return str;
		}

		/// <summary>
		/// 取得文字宽度
		/// </summary>
		/// <param name="text">计算的文本</param>
		/// <returns>System.Int32</returns>
		private int GetCharWidth(string text)
		{
			// Builds a throwaway WinForms control only to get a GDI+ Graphics, and creates a font
			// from the progress text's family with its FontSize cast to int. The measured width is
			// truncated to int.
			using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
			using (System.Drawing.Graphics graphics = control.CreateGraphics())
			using (System.Drawing.Font font = new System.Drawing.Font(this.txtImportingProgressPresentation.FontFamily.Source, (int)this.txtImportingProgressPresentation.FontSize))
			{
				return (int)graphics.MeasureString(text, font).Width;
			}
		}
		#endregion

		#region public Method
		/// <summary>
		/// Accepts an importer only while none is stored; a second call returns false and keeps the
		/// first importer. Passing null leaves the slot open for a later call.
		/// </summary>
		public bool SetImporter(CIDCFImporterWrapper importer)
		{
			if (this.importer == null)
			{
				this.importer = importer;
				return true;
			}

			return false;
		}
		#endregion

		#region override method OnClosing

		protected override void OnClosing(CancelEventArgs e)
		{
            // Closing by USERCLOSE asks the user to confirm, through WayOutGuide. Closing under
            // COPYFINISH is held back until calldlgtDialogReturn sets copyFinished. Every other
            // flag closes at once.
            Util.ReSetOmakaseWaithandle();
			// WayOutGuide returns true only after the user confirms the cancel dialog, and by then
			// the copy is stopped and resources are released.
			if (this.defaultFlag == OutFlag.USERCLOSE)
			{
				if (WayOutGuide(defaultFlag))
				{
					e.Cancel = false;
				}
				else
				{
					e.Cancel = true;
					return;
				}
			}
			else if (defaultFlag == OutFlag.COPYFINISH)
			{
				// Closes requested before calldlgtDialogReturn runs are dropped silently.
				if (!this.copyFinished)
				{
					e.Cancel = true;
					return;
				}
			}

			// breakHandle is set before eventHandle, so the woken worker sees the break and exits
			// instead of reading a thumbnail.
			e.Cancel = false;
			breakHandle.Set();
			eventHandle.Set();

			base.OnClosing(e);
		}
		#endregion

		#region Property
		/// <summary>
		/// Only WayOutGuide changes this flag in the code shown here.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return this.isRunning;
			}
			set
			{
				this.isRunning = value;
			}
		}
		#endregion

		#region WayOutGuide
		/// <summary>
		/// Central exit handler. It does nothing and returns false when there is no importer or an
		/// exit is already under way. It returns true only for a confirmed USERCLOSE, which lets
		/// OnClosing go on. Each branch sets defaultFlag before it calls Close, so OnClosing does
		/// not prompt again.
		/// </summary>
		private bool WayOutGuide(OutFlag flag)
		{
			bool ret = false;
			Activate();
			if (this.importer != null)
			{
                if (outHandle.WaitOne(0, false))
                {
                    return ret;
                }

				try
				{
					IsRunning = false;
					switch (flag)
					{
						// Shows the finished state: remaining time 0, the bar at 1000 and the
						// frame count as total of total. After 500 ms the timer hands the finish
						// dialogs to DialogReturn.
						case OutFlag.COPYFINISH:
							outHandle.Set();
							defaultFlag = OutFlag.COPYFINISH;
                            importingInfo.RetainedTime = string.Format(this.stringLoader.GetString(REMAINED_TIME + "_2"), "0");
                            this.pbarImportingProgress.Value = 1000;
                            importingInfo.FrameNum = string.Format(this.stringLoader.GetString("IMP_DCF-03_RES_4"), importingInfo.TotalImageNum, importingInfo.TotalImageNum);
                            aTimer = new System.Timers.Timer();
                            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                            aTimer.Interval = 500;
                            aTimer.Start();
							break;
						// Stops the copy, waits for its thread and releases resources before
						// Close; DialogResult false reports the failure to the caller.
						case OutFlag.ERRORCANCEL:
							outHandle.Set();
							defaultFlag = OutFlag.ERRORCANCEL;
							this.importer.StopCopyContents();
							this.importer.WaitForThreadOver();
							ReleaseResource();
							this.DialogResult = false;
							Close();
							break;
						// Same teardown as ERRORCANCEL, but DialogResult is true.
						case OutFlag.POWERCANCEL:
							outHandle.Set();
							defaultFlag = OutFlag.POWERCANCEL;
							this.importer.StopCopyContents();
							this.importer.WaitForThreadOver();
							ReleaseResource();
							this.DialogResult = true;
							Close();
							break;
						case OutFlag.USERCANCEL:
							// A user cancel is ignored once the copy has been reported as
							// finished.
							if (this.defaultFlag != OutFlag.COPYFINISH)
							{
								if (CancelFunc())
								{
									defaultFlag = OutFlag.USERCANCEL;
									if (this.Owner != null && this.Owner is DiskImporterUI)
									{
										// DriveInfo.Name carries a trailing backslash, such as
										// "E:\", so only a sourceDrive written the same way
										// matches. A matching drive that is no longer ready is
										// recorded as removed for the owning DiskImporterUI.
										System.IO.DriveInfo[] drvInfo = System.IO.DriveInfo.GetDrives();
										foreach (System.IO.DriveInfo dInfo in drvInfo)
										{
											bool isReady = false;
											if (dInfo.Name.Equals(settingInfo.sourceDrive))
											{
												if (dInfo.IsReady)
												{
													isReady = true;
												}
												if (!isReady)
												{
													DiskImporterUI.DeviceDeletedName = this.settingInfo.sourceDrive;
												}
											}
										}
									}
                                    this.DialogResult = false;
                                    Close();
								}
								else
								{
									// The user kept the copy running, so the running state is
									// restored.
									IsRunning = true;
								}
							}
							break;
						// Reached from OnClosing while a close is already in progress, so this
						// branch does not call Close; it returns true so that the close goes
						// ahead.
						case OutFlag.USERCLOSE:
							defaultFlag = OutFlag.USERCLOSE;
                            if (CancelFunc())
                            {
                                this.DialogResult = false;
                                ret = true;   
                            }
                            else
                            {
                                IsRunning = true;
                            }
							break;
						default:
							break;
					}
				}
				catch(Exception)
				{
					// Any exception during an exit sets outHandle first, so later exit requests
					// return at once. It then stops the copy and closes.
					outHandle.Set();
					this.importer.StopCopyContents();
					this.importer.WaitForThreadOver();
					ReleaseResource();
					Close();
				}
            }
			return ret;
		}

		/// <summary>
		/// Runs on a timer thread; stopping the timer first makes it fire only once.
		/// </summary>
		private void OnTimedEvent(object source, EventArgs e)
		{
			this.aTimer.Stop();
            DialogReturn();
		}

		private delegate void dlgtDialogReturn();
		/// <summary>
		/// Posts the finish steps to the UI thread and returns without waiting.
		/// </summary>
		private void DialogReturn()
		{
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dlgtDialogReturn(calldlgtDialogReturn));
		}
		private void calldlgtDialogReturn()
		{
			// copyFinished must be set before Close; otherwise OnClosing, still under COPYFINISH,
			// would cancel the close.
			this.copyFinished = true;
			this.DialogResult = true;
			// The window is hidden so that only the deletion prompt and the finish message are
			// visible.
			Hide();
			if (SettingInfo.removeImportedContents)
			{
				// Asks whether to delete the copied contents from the media; the default button is
				// the second one, No.
				if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show(stringLoader.GetString("IMP_MES_CERTIFY_TO_DELETE_FROM_MEDIA"),
									this.stringLoader.GetString(MESSAGE_KEY_TITLE), System.Windows.Forms.MessageBoxButtons.YesNo, 
                                    System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button2))
				{
					DCFDeletingProgressUI dcfDelProgressUI = new DCFDeletingProgressUI();
					// This window's observers are detached while the deletion dialog drives the
					// importer, then attached again so that ReleaseResource below can detach them.
					this.importer.DetachPowerObserver(this);
		            this.importer.CopyDetatchObserver(this);
					dcfDelProgressUI.SetImporter(this.importer);
					dcfDelProgressUI.ShowDialog();
		            this.importer.AttachPowerObserver(this);
		            this.importer.CopyAttatchObserver(this);
				}
			}

            Util.FinishImporter();

            Activate();
			MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORT_FINISH"),
				this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Asterisk);
			// Waits for the copy thread, then releases; Close now passes OnClosing because
			// copyFinished is true.
			this.importer.WaitForThreadOver();
			ReleaseResource();
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
            Util.ReSetOmakaseWaithandle();
			// The cancel button always takes the USERCANCEL path.
			WayOutGuide(OutFlag.USERCANCEL);
		}

		/// <summary>
		/// Pauses the copy and asks the user to confirm cancelling; the two branches differ only in
		/// the module argument, chosen by whether the owner is a DiskImporterUI. Returns true once
		/// the copy is stopped and released, and false when the user declines or no importer is
		/// set; in the no-importer case outHandle stays set.
		/// </summary>
		private bool CancelFunc()
		{
			// Set before the dialog opens, so notifications that arrive while it is shown cannot
			// start another exit.
			outHandle.Set();
			Activate();
			bool ret = true;
			if (this.Owner != null && this.Owner is DiskImporterUI)
			{
				MesIsSureDeleteFromDrive mesDel = new MesIsSureDeleteFromDrive(OnimushaModule.HDD);
				mesDel.Owner = this;
				if (this.importer != null)
				{
					this.importer.PauseCopyContents(true);
					if ((bool)mesDel.ShowDialog())
					{
						this.importer.StopCopyContents();
						this.importer.WaitForThreadOver();
						// The dialog's choice decides whether the contents copied so far are
						// removed from the drive.
						this._isLeaveImportedContents = mesDel.LeaveContentsWhenCancel;
                        if (!this._isLeaveImportedContents)
                        {
                            this.importer.RemoveContentsFromDrive(true);
                        }
						ReleaseResource();
						Util.WriteExceptionInfo("MES-03");
						MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORT_CANCEL"),
							this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
					else
					{
						// Clears the exit flag so that later exits work again.
						outHandle.Reset();
						this.importer.PauseCopyContents(false);
						// A finish that arrived while paused runs now, as in the branch below.
						if (this.copyFinishedNotify)
						{
							// An ENDOF_COPY that arrived while the dialog was open reached
							// WayOutGuide while outHandle was set, so it was dropped; the finish
							// path starts here instead.
							this.defaultFlag = OutFlag.COPYFINISH;
							DialogReturn();
						}
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
			}
			else
			{
				MesIsSureDeleteFromDrive mesDel = new MesIsSureDeleteFromDrive(OnimushaModule.Still);
				mesDel.Owner = this;
				if (this.importer != null)
				{
					this.importer.PauseCopyContents(true);
					if ((bool)mesDel.ShowDialog())
					{
						this.importer.StopCopyContents();
						this.importer.WaitForThreadOver();
						this._isLeaveImportedContents = mesDel.LeaveContentsWhenCancel;
                        if (!this._isLeaveImportedContents)
                        {
                            this.importer.RemoveContentsFromDrive(true);
                        }
						ReleaseResource();
						Util.WriteExceptionInfo("MES-03");
						MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORT_CANCEL"),
							this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
					else
					{
						outHandle.Reset();
						this.importer.PauseCopyContents(false);
						if (this.copyFinishedNotify)
						{
							this.defaultFlag = OutFlag.COPYFINISH;
							DialogReturn();
						}

						ret = false;
					}
				}
				else
				{
					ret = false;
				}
			}
			
			return ret;
		}
        #endregion

		#region ReleaseResource
		// Importerの停止、資源の確保したResourceをリリース
		private bool ReleaseResource()
		{
            if (this.importer != null)
            {
                writeLock.AcquireWriterLock(-1);
                try
                {
                    this.importer.SetFlags(powerStatus.POWER_UI);
                    this.importer.DetachPowerObserver(this);
                    this.importer.CopyDetatchObserver(this);
                    while (!this.importer.WaitForThreadOver())
                    {
                        Thread.Sleep(0);
                    }
                    this.importer.UnInitCopyManager();
                }
                finally
                {
                    writeLock.ReleaseWriterLock();
                }
            }

			return true;
		}
		#endregion

		#region IDCFCallback implement

        /// <summary>
        /// Notifications that carry only a file name are ignored by this window.
        /// </summary>
        public void OnNotifyStatus(UPDATEINFOTYPE type, string fileName, ERRORTYPE error)
        {

        }

		/// <summary>
		/// コピーファイル情報を(create copy device file information)
		/// </summary>
		/// <param name="type"></param>
		/// <param name="copyFileInfo"></param>
		/// <param name="error"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, CopyFileInfo copyFileInfo, ERRORTYPE error)
        {
            // STOP cancels the import. A successful ADDITEM records the destination path and, in
            // importer-plus-exporter mode, builds file metadata for the exporter.
            switch (type)
            {
                case UPDATEINFOTYPE.ONSTATUS_STOP:
                    CancelImport(error);
                    break;
                case UPDATEINFOTYPE.ONSTATUS_ADDITEM:
                    if (error == ERRORTYPE.SUCCESSED_FILLING_ADDITEM)
                    {
						// コピーファイル情報を(create copy device file information)
						if (ImportXmlParser.Parser != null && copyFileInfo != null && !String.IsNullOrEmpty(copyFileInfo.destPath))
						{
							// Only runs when the parser exists and the copied file has a
							// destination path.
							ImportXmlParser.Parser.AddItemList(copyFileInfo.destPath);
						}

						//「インポート後連携動作」によりMEX出力前処理(Temporary output of Exporter)
						if (ImporterStartupor.ImporterOperator == ImporterStarupOperator.ImporterPlusExporter)
						{
							// Created even for an empty path, but it is added to ImportArray only
							// when destPath is present.
							ImportFileInfo fileInfo = new ImportFileInfo();
							if (copyFileInfo != null && !String.IsNullOrEmpty(copyFileInfo.destPath))
							{
								ExporterWrapper.CMaterialAccessorWrapper accessor = new ExporterWrapper.CMaterialAccessorWrapper();
								String strDataTime = "";
								System.DateTime createDate = new System.DateTime();

								FileInfo destFile = new FileInfo(copyFileInfo.destPath);
								fileInfo.Name = destFile.FullName;
								fileInfo.ImportDirPath = destFile.DirectoryName;
								fileInfo.Tittle = "";
								fileInfo.DateTimeCreated = destFile.CreationTime;
								fileInfo.DateTimeModified = destFile.LastWriteTime;
								// Source of the original time, in order of priority: the copied
								// file's own create time converted to local time, then the
								// recorded time read from the file, then the destination file's
								// creation time.
								if (copyFileInfo.fileCreateTime != null)
								{
									fileInfo.DateTimeOriginal = ((DateTime)copyFileInfo.fileCreateTime).ToLocalTime();
								}
								else
								{
									strDataTime = accessor.GetRecDataTime(copyFileInfo.destPath);
									if (!String.IsNullOrEmpty(strDataTime))
									{
										// createDate keeps its default DateTime value unless
										// DateTimeFromString writes a value through the ref.
										DateTimeConvertor.DateTimeFromString(strDataTime, ref createDate);
										fileInfo.DateTimeOriginal = createDate;
									}
									else
									{
										fileInfo.DateTimeOriginal = destFile.CreationTime;
									}
								}
								ImportArray.GetInstance().AddItemList(fileInfo);
							}
						}
					}
                    break;
                default:
                    break;
            }
        }

		/// <summary>
		/// Despite its name, updates only the remaining-time text. Zero leaves the text unchanged
		/// and uint.MaxValue or more clears it. Above 60 it shows minutes and seconds, for example
		/// 125 as 2 and 5; 60 or less is shown as seconds only, for example 60 as "60". Any
		/// exception cancels the import as FILE_CREATING_TROUBLE.
		/// </summary>
		private void CallUpdateImage(ProgressInfo progressInfo)
		{
			if(this.imgCurrentThumbnailImage.Dispatcher.CheckAccess())
			{
				try
				{
					if (progressInfo.remainedTime != 0)
					{
						if (progressInfo.remainedTime >= uint.MaxValue)
						{
                            importingInfo.RetainedTime = null;
						}
						else if (progressInfo.remainedTime > SIXTY_SECOND)
						{
							importingInfo.RetainedTime = string.Format(this.stringLoader.GetString(REMAINED_TIME + "_1"),
								(progressInfo.remainedTime / SIXTY_SECOND), (progressInfo.remainedTime % SIXTY_SECOND));
						}
						else
						{
							importingInfo.RetainedTime = string.Format(this.stringLoader.GetString(REMAINED_TIME + "_2"),
								progressInfo.remainedTime.ToString());
						}
					}
                    this.UpdateLayout();
				}
				catch(Exception)
				{
					CancelImport(ERRORTYPE.FILE_CREATING_TROUBLE);
				}
			}
			else
			{
				// Queued at Send priority when called from the importer's thread.
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new DelUpdateImage(CallUpdateImage), progressInfo);
			}
		}

        /// <summary>
		/// 前終了時間、状態(befor/after process time)
		/// </summary>
		/// <param name="type"></param>
		/// <param name="progressInfo"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInfo progressInfo)
        {
            // Only PROGRESS notifications carry data this window uses.
            switch (type)
            {
                case UPDATEINFOTYPE.ONSTATUS_PROGRESS:
                    CallUpdateImage(progressInfo);
                    break;
                case UPDATEINFOTYPE.ONSTATUS_ADDITEM:
                    break;
                default:
                    break;
            }
        }

        public void OnNotifyStatus(UPDATEINFOTYPE type, ERRORTYPE error)
        {
            switch (type)
            {
                case UPDATEINFOTYPE.ONSTATUS_PROGRESS:
                    // copyFinishedNotify is set before the finish path runs, so a cancel dialog
                    // that is open can see the finish when the user declines.
                    if (error == ERRORTYPE.ENDOF_COPY)
                    {
                        copyFinishedNotify = true;
						DelCopyFinish();
                    }
					else if (error == ERRORTYPE.HARDWARE_TROUBLE)
					{
						CancelImport(error);
					}
                    else if (error == ERRORTYPE.THUMBNAIL_TAKING_NULL)
                    {
                        // Wakes the thumbnail worker to read the current thumbnail.
                        eventHandle.Set();
                    }
					else if (error == ERRORTYPE.ERROR_LONGFILENAME)
					{
						CancelImport(error);
					}
                    else if (error == ERRORTYPE.BACKUP_SOFTWARE_TRUBLE || error == ERRORTYPE.BACKUP_SOFTWARE_FINISHED)
                    {
                        CancelImport(error);
                    }
                    break;
				case UPDATEINFOTYPE.ONSTATUS_STOP:
					CancelImport(error);
                    break;
			default:
                    break;
            }
        }

		private delegate void CopyFinish();
		/// <summary>
		/// Runs the COPYFINISH exit on the UI thread, queueing itself at Send priority when called
		/// from another thread.
		/// </summary>
		private void DelCopyFinish()
		{
            if (this.Dispatcher.CheckAccess())
			{
				WayOutGuide(OutFlag.COPYFINISH);
			}
			else
			{
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new CopyFinish(DelCopyFinish));
			}
		}

		private delegate void DelStopImporter(stopProgram status);
		// Stop操作の前の準備作業
		private void StopImporterByPowerManager(stopProgram status)
		{
			WayOutGuide(DCFImportingProgressUI.OutFlag.POWERCANCEL);
		}
		/// <summary>
		/// A power notification becomes an asynchronous POWERCANCEL exit on the UI thread.
		/// </summary>
		private void StopImporter(stopProgram status)
		{
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new DelStopImporter(StopImporterByPowerManager), status);
		}

		private delegate void DelCancelImporter(ERRORTYPE error);
		/// <summary>
		/// On the UI thread, shows a message and logs a code that depends on the error, then leaves
		/// through ERRORCANCEL. Errors not listed show no message but still leave. If an exit is
		/// already under way, the message still appears but WayOutGuide returns at once.
		/// </summary>
		private void CancelImport(ERRORTYPE error)
		{
            if (this.Dispatcher.CheckAccess())
            {
                if (this.importer != null)
                {
                    Activate();
                    // For a full disk the message depends on whether the DisplayName path still
                    // exists.
                    if (error == ERRORTYPE.ERROR_NOSPACE)
                    {
                        if (DiskInfoManager.PathExists(this.DisplayName))
                        {
                            Util.WriteExceptionInfo("MES-19");
                            MessageBox.Show(this.stringLoader.GetString("IMP_MES_FULLDISK_IMPORTING"),
                                this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            Util.WriteExceptionInfo("MES-28");
                            MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                                this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else if (error == ERRORTYPE.ERROR_EXCEPTION)
                    {
                        Util.WriteExceptionInfo("MES-28");
                        MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                            this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (ERRORTYPE.ERROR_NOTFOUND == error)
                    {
                        Util.WriteExceptionInfo("MES-28");
                        MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                            this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (error == ERRORTYPE.FILE_CREATING_TROUBLE)
                    {
                        Util.WriteExceptionInfo("MES-28");
                        MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                            this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (error == ERRORTYPE.HARDWARE_TROUBLE)
                    {
                        // The copy is stopped and released before the message is shown, so it is
                        // not running while the user reads the message.
                        this.importer.StopCopyContents();
                        this.importer.WaitForThreadOver();
                        ReleaseResource();
                        if (this.Owner != null && this.Owner is DiskImporterUI)
                        {
                            DiskImporterUI.DeviceDeletedName = this.settingInfo.sourceDrive;
                            Util.WriteExceptionInfo("MES-37");
                            MessageBox.Show(this.stringLoader.GetString("IMP_MES_HDD_CAMERA_REMOVED"),
                                this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            // Removal is reported as a memory card only for a path that is neither
                            // a UNC path nor a read-only NAS; other paths get the general import
                            // error.
                            if (!DiskInfoManager.IsUNCPath(this.DisplayName) && !DiskInfoManager.IsNASReadOnly(this.DisplayName))
                            {
                                Util.WriteExceptionInfo("MES-35");
                                MessageBox.Show(this.stringLoader.GetString("IMP_MES_MEMORY_CARD_REMOVED"),
                                    this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                            else
                            {
                                Util.WriteExceptionInfo("MES-28");
                                MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                                    this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                    }
                    else if (error == ERRORTYPE.ERROR_LONGFILENAME)
                    {
                        Util.WriteExceptionInfo("MES-30");
                        MessageBox.Show(this.stringLoader.GetString("IMP_MES_TOO_LONG_FILE_NAME"),
                            this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (error == ERRORTYPE.BACKUP_SOFTWARE_TRUBLE || error == ERRORTYPE.BACKUP_SOFTWARE_FINISHED)
                    {
                        Util.WriteExceptionInfo("MES-28");
                        MessageBox.Show(this.stringLoader.GetString("IMP_MES_IMPORTING_ERROR"),
                            this.stringLoader.GetString(MESSAGE_KEY_TITLE), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
					WayOutGuide(OutFlag.ERRORCANCEL);
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new DelCancelImporter(CancelImport), error);
			}
		}
		#endregion

		#region Not Implemented Interface
		/// <summary>
		/// Only PROGRESS notifications that carry PROGRESS_INFO update the bar and the counts.
		/// </summary>
		public void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInTime percentage, ERRORTYPE error)
		{
			switch (type)
			{
				case UPDATEINFOTYPE.ONSTATUS_PROGRESS:
					if (error == ERRORTYPE.PROGRESS_INFO)
					{
						CallUpdatePercentage(percentage);
					}
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// Sets the bar to the reported percentage and the frame text to passed of total counts.
        /// From another thread the update is queued at SystemIdle priority, so it runs only after
        /// queued Send-priority work such as cancel or finish.
        /// </summary>
        private void CallUpdatePercentage(ProgressInTime percent)
		{
			if (this.pbarImportingProgress.Dispatcher.CheckAccess())
            {
				this.pbarImportingProgress.Value = percent.percentage;
				this.importingInfo.CurrentImageNum = percent.passedCounts.ToString();
				this.importingInfo.TotalImageNum = percent.totalCounts.ToString();
				this.importingInfo.FrameNum = string.Format(this.stringLoader.GetString("IMP_DCF-03_RES_4"), importingInfo.CurrentImageNum, importingInfo.TotalImageNum);
				this.UpdateLayout();
			}
			else
			{
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new DelUpdatePercentage(this.CallUpdatePercentage), percent);
			}
		}

		private delegate void DelUpdateImage(ProgressInfo progressInfo);
		private delegate void DelUpdatePercentage(ImporterWrapper.ProgressInTime percent);
		private void UpdatePercentage(uint percent)
		{
			this.pbarImportingProgress.Value = percent;
		}

		/// <summary>
		/// Only MORECHARGE stops the import; MORESWITCH and other states are ignored.
		/// </summary>
		public void OnNotifyStatus(stopProgram status)
		{
			switch (status)
			{
				case stopProgram.MORESWITCH:
					break;
				case stopProgram.MORECHARGE:
					StopImporter(status);
					break;
				default:
					break;
			}
		}
        #endregion
		#region Props
		/// <summary>
		/// Must be set before the window loads: Loaded reads sourceDrive when an importer is set,
		/// and the finish path reads removeImportedContents.
		/// </summary>
		public InitInfo SettingInfo
		{
			get
			{
				return this.settingInfo;
			}
			set
			{
				this.settingInfo = value;
			}
		}

		/// <summary>
		/// Used both for the shortened name in the progress text and for the path checks in
		/// CancelImport.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				if (this.displayName != value)
				{
					this.displayName = value;
				}
			}
		}

        /// <summary>
        /// imported movie files remove was unselected or not.
        /// true: not removed
        /// false: removed
        /// </summary>
        public bool IsLeaveImportedContents
        {
            // Changed only in CancelFunc, after the user confirms cancelling.
            get { return _isLeaveImportedContents; }
        }
        #endregion
    }
}
