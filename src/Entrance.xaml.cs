/*
 * Shows the importer's entry window and routes to one of several importer windows, either picked
 * by the user through buttons or picked from the command line when launched by AutoPlay. Instances
 * come only from GetEntrance. ExecuteImport runs AutoPlayManager, which reads the command-line
 * switch and drive name, classifies the device and opens the matching importer modally; only when
 * nothing was launched does the entry window itself show. On load the window records its Win32
 * handle for message boxes and collapses the analog option when CheckAnalog finds no input
 * channel. The activation handlers bring this window, or its first owned importer window, to the
 * foreground, attaching to the foreground thread's input when another thread holds it.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Resources;
using Importer;
using ImporterWrapper;
using OnimushaUICommon;

namespace Importer
{
	/// <summary>
	/// Entrance.xaml の相互作用ロジック
	/// </summary>
	public partial class Entrance : Window, IAnalogCallbackRef, System.Windows.Forms.IWin32Window
	{
		/// <summary>
		/// Resolved from the application resources in Entrance_Loaded; it is null before the window
		/// has loaded, so GetString calls must come after that.
		/// </summary>
		private StringLoader stringLoader;
		/// <summary>
		/// Created anew on each AutoPlayManager call and used only to classify the drive named on
		/// the command line.
		/// </summary>
		private CDeviceChecker deviceChecker;
		#region グローバル変数
		#region ヘルプ関連
		/// <summary>
		/// Routed command whose owner type is DCFImporterUI, not this class.
		/// </summary>
		public static RoutedCommand btnHelpGetFocusCommand = new RoutedCommand("btnHelp", typeof(DCFImporterUI));
		/// <summary>
		/// Help name handed to HelpLoader.GetHelpPath by both help handlers.
		/// </summary>
		private const string HELP_NAME = "VCImporter";
		#endregion

		#region IEを呼び出すコマンド関連
		/// <summary>
		/// SystemParametersInfo actions that read and write the foreground lock timeout;
		/// Importer_Activated reads the current value, zeroes it around SetForegroundWindow, then
		/// writes the old value back.
		/// </summary>
		private const uint SPI_GETFOREGROUNDLOCKTIMEOUT = 0x2000;
		private const uint SPI_SETFOREGROUNDLOCKTIMEOUT = 0x2001;

		[DllImport("user32", EntryPoint = "GetForegroundWindow")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32", EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32", EntryPoint = "GetWindowThreadProcessId")]
		private static extern uint GetWindowThreadProcessId(
										 IntPtr hWnd,
										 uint lpdwProcessId);

		[DllImport("user32", EntryPoint = "AttachThreadInput")]
		private static extern bool AttachThreadInput(
										uint idAttach,
										uint idAttachTo,
										bool fAttach);

		[DllImport("user32", EntryPoint = "SystemParametersInfo")]
		private static extern int SystemParametersInfo(
										 uint uiAction,
										 uint uiParam,
										 IntPtr pvParam,
										 uint fWinIni);

		[DllImport("user32", EntryPoint = "SystemParametersInfo")]
		private static extern int SystemParametersInfo(
										 uint uiAction,
										 uint uiParam,
										 ref uint pvParam,
										 uint fWinIni);

		[DllImport("Kernel32", EntryPoint = "GetCurrentThreadId")]
		private static extern uint GetCurrentThreadId();
		#endregion

		/// <summary>
		/// Switch compared case-sensitively with the second command-line argument; on a match the
		/// drive is treated as a still camera without probing it.
		/// </summary>
		private const string WIA_IMPORTPICTURE = "/WIAImportPicture";

		/// <summary>
		/// Win32 handle of this window, filled in Entrance_Loaded; until then it is IntPtr.Zero,
		/// and the IWin32Window Handle property returns it as it stands.
		/// </summary>
		IntPtr m_Handle = System.IntPtr.Zero;
		/// <summary>
		/// The one instance handed out by GetEntrance.
		/// </summary>
		static Entrance m_Entrance = null;
		/// <summary>
		/// Set in AutoPlayManager; it stays Unknown when fewer than three command-line arguments
		/// are present.
		/// </summary>
		private deviceType imDeviceType = deviceType.Unknown;
		#endregion

		#region プロパティ

		/// <summary>
		/// Handle取得プロパティ
		/// </summary>
		public IntPtr Handle
		{
			get { return m_Handle; }
		}
		#endregion

		///============================================================
		/// <summary>
		/// 他プロジェクトからのプロパティ参照用に作成。
		/// 呼び出し元のWindowのハンドル。
		/// </summary>
		///============================================================
		IntPtr parentWindowHandle = System.IntPtr.Zero;

		/// <summary>
		/// Private, so every instance comes through GetEntrance.
		/// </summary>
		private Entrance()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Creates the window on the first call and returns that same instance on every later call.
		/// </summary>
		public static Entrance GetEntrance()
		{
			if (m_Entrance == null) 
			{
				m_Entrance = new Entrance();
			}

			return m_Entrance;
		}

		/// <summary>
		/// 起動時
		/// </summary>
		void Entrance_Loaded(object sender, RoutedEventArgs e)
		{
			//言語情報を取得。
			//既存リソースからリソースを取得。
			//既存リソースに存在しない場合はファイルを検索して挿入する。
			stringLoader = (System.Windows.Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider).Data as StringLoader;

			// The title comes from the string resources, so it follows the loaded language.
			Title = stringLoader.GetString("IMP-ENT-01_RES_1");

			//ウィンドウハンドラの設定
			//MessageBoxで使用します
			WindowInteropHelper wih = new WindowInteropHelper(this);
			// At Loaded the Win32 window already exists, so the helper returns a real handle here.
			m_Handle = wih.Handle;
			// Registers this window, as IWin32Window, as the owner the shared MessageBox uses.
			OnimushaUICommon.MessageBox.Win32Window = this;

			//分離前の起動時の挙動と合わせるため
			//アナログが撮れない状態であれば、最初から非表示にしておく。
			if (CheckAnalog() == false)
			{
				// Collapsed, unlike Hidden, also removes the space the analog option took in the
				// layout.
				borderShowAnalog.Visibility = Visibility.Collapsed;
			}
		}

		#region 起動処理
		/// <summary>
		/// Autoplay起動クラスから起動する場合はこのメソッドが呼び出される
		/// </summary>
		public void ExecuteImport()
		{
			int ret = 0;
			// Example: launched as "app.exe /WIAImportPicture E:", AutoPlayManager opens the still
			// importer and returns 1, so nothing more happens here; launched with no arguments it
			// returns 0 and the entry window is shown modally.
			ret = AutoPlayManager();

			//インポーターを起動していない(他にアプリケーションが動いている時等)場合はシャットダウンする
			switch (ret)
			{
				case 0:
					this.ShowDialog();
					break;
				case -1:
					// -1 comes only from the Unknown device case when no video device answers; the
					// whole application then ends instead of showing the entry window.
					System.Windows.Application.Current.Shutdown();
					break;
				case 1:
				default:
					break;

			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns>  0=インポーターを起動していない     </returns>
		/// <returns> -1=インポートする内容が無い         </returns>
		/// <returns>  1=Autoplayでインポーターを起動した</returns>
		private int AutoPlayManager()
		{
			// Stays 0 when the arguments are too few or the device type reaches the default case,
			// which makes ExecuteImport show the entry window.
			int returnResult = 0;

			deviceChecker = new CDeviceChecker();
			ArrayList arguments = new ArrayList();

			// Index 0 holds the program path, so the switch sits at index 1 and the drive name at
			// index 2; hence the check for more than two entries.
			string[] args = Environment.GetCommandLineArgs();

			//引数の個数分ループ
			foreach (string arg in args)
			{
				//引数をArrayListに格納
				arguments.Add(arg);
			}

			//起動時の引数が２つ以上の場合
			if (2 < arguments.Count)
			{
				//起動時引数
				string driveName = arguments[2].ToString();

				//"/WIAImportPicture"が引数として渡された場合
				if (string.Compare(arguments[1].ToString(), WIA_IMPORTPICTURE) == 0)
				{
					//"/WIAImportPicture"の場合はdeviceTypeをスチルに設定する
					imDeviceType = deviceType.DCFStill;
				}
				else
				{
					//デバイスのタイプを判定
					imDeviceType = deviceChecker.CheckDeviceType(driveName);
				}

				//タイプによれば移動
				switch (imDeviceType)
				{
					// Still images: the registry setting ImportAutomatically decides between
					// importing from the drive at once and showing the importer with the drive
					// preselected.
					case deviceType.DCFStill:  //DCFインポーター
						this.Hide();
						//新しくスチルのインポーターを表示する
						DCFImporterUI dcfImporterUI = new DCFImporterUI();
						dcfImporterUI.IsAutoplay = true;

						//外部実行設定を読み込む。
						string autoExecute = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Still, DCFRegisterItem.ImportAutomatically.ToString());

						//文字列から数値に変換する
						int autoExecuteAsNumber = 0;
						if (autoExecute != null)
						{
							// A missing value keeps 0; a stored value that is not an integer makes
							// int.Parse throw out of this method.
							autoExecuteAsNumber = int.Parse(autoExecute);
						}

						//外部実行設定が1の場合は、外部実行の動作を取る。
						if (autoExecuteAsNumber == 1)
						{
							// Only the value 1 imports right away; every other number, including
							// 0, takes the normal dialog path below.
							dcfImporterUI.InitializeAutoPlay(driveName);
						}
						else
						{
							//外部実行設定が0 or nullの場合は通常の動作を取る。
							//通常起動での上書き処理を行う。
							dcfImporterUI.DefaultDrive = driveName;
							dcfImporterUI.ShowDialog();
						}

						// Each launching case returns 1 and closes this window once the child
						// dialog returns, so ExecuteImport does nothing further.
						returnResult = 1;
						this.Close();
						break;

					// Both hard-disk style types open the disk importer in HDD mode on the given
					// drive.
					case deviceType.Disk:			//Diskインポーター
					case deviceType.SecureDisk:		// change from mpeg to disk
						//新しくムービーのインポーターを表示する
						this.Hide();
						DiskImporterUI diskImporterUI = new DiskImporterUI(OnimushaModule.HDD);
						diskImporterUI.IsAutoPlay = true;
						diskImporterUI.DeviceDisk = driveName;

						diskImporterUI.ShowDialog();

						returnResult = 1;
						this.Close();
						break;

					// All optical types share the disk importer in Disc mode.
					case deviceType.CDDVD: //ディスクインポーター(DVD、BD系列)
					case deviceType.DVD:
					case deviceType.DVDR:
					case deviceType.DVDRW:
					case deviceType.BDMovie:
					case deviceType.BDRWMovie:
					case deviceType.BDROM:
						this.Hide();
						DiskImporterUI discImporterUI = new DiskImporterUI(OnimushaModule.Disc);
						discImporterUI.IsAutoPlay = true;
						discImporterUI.DeviceDisk = driveName;
						discImporterUI.ShowDialog();

						returnResult = 1;
						this.Close();
						break;

					// A drive of unknown type is probed as an IEEE1394 video device; when none
					// answers, the user is told there is nothing to import and -1 is returned.
					case deviceType.Unknown:		//インポートデバイス判標識
						CILinkImporterWrapper ilinkImporterWrapper = new CILinkImporterWrapper();
						if (!ilinkImporterWrapper.InitializeVideoDevice())
						{
							OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NO_CONTENTS_TO_IMPORT, 
															 MessageBoxManager.MES_TITLE, 
															 System.Windows.MessageBoxButton.OK, 
															 System.Windows.MessageBoxImage.Exclamation);
							ilinkImporterWrapper.Dispose();
							return -1;
						}
						else
						{
							// The wrapper only probed for the device, so it is released before the
							// importer opens the device itself.
							ilinkImporterWrapper.Dispose();
							//新しくリンクのインポーターを表示する
							this.Hide();
							IlinkImporterUI ilinkImporterUI = new IlinkImporterUI();
							ilinkImporterUI.IsAutoPlay = true;
							// Unlike the other branches, the i.LINK importer is given no drive
							// name.
							ilinkImporterUI.ShowDialog();

							returnResult = 1;
							this.Close();
						}
						break;
					// Any other device type launches nothing and leaves the result at 0.
					default:
						break;
				}
			}

			return returnResult;
		}

		/// <summary>
		///  アナログが取れるかを判定する
		/// </summary>
		private bool CheckAnalog()
		{
			// Returns true only when the analog device initialises and reports at least one input
			// channel; any exception counts as false.
			CAnalogDeviceImporterWrapper analogWrapper = new CAnalogDeviceImporterWrapper();

			try
			{
				analogWrapper.InitializeAnalogDevice(this);

				//入力件数を取得
				ArrayList channels = new ArrayList();
				analogWrapper.QueryInputResult(channels);

				//入力件数が0以下であれば、false
				if (channels.Count < 1)
				{
					return false;
				}
			}
			catch //それ以外は握りつぶす
			{
				return false;
			}
			finally
			{
				// Runs on every path, including the early returns, so the device is uninitialised
				// whatever the check found.
				analogWrapper.UninitializeAnalogDevice();
			}
			return true;
		}
		#endregion

		#region アクティベート
		///============================================================
		/// <summary>
		/// アクティブになった時に呼ばれる処理
		/// AutoPlay Managerから起動させた際、ウィンドウが最小化になったりするので
		/// この処理を挿入
		/// </summary>
		///============================================================
		public void Importer_Activated(object sender, EventArgs e)
		{
			// Any failure during the activation sequence is swallowed, leaving the window as it
			// is.
			try
			{
				//最小化になった時に戻す
				WindowState = System.Windows.WindowState.Normal;
				//所持しているウィンドウをアクティブ化
				if (0 != this.OwnedWindows.Count)
				{
					// Only the first owned window is activated; any further owned windows are left
					// as they are.
					this.OwnedWindows[0].Activate();
				}

				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;

				//一番前ではない場合
				if (GetForegroundWindow() != intPtr)
				{
					uint foreThreadId = 0;
					uint thisThreadId = 0;
					// ID is passed by value as 0, which the API receives as a null pointer, so no
					// process ID is written and only the returned thread ID is used.
					uint ID = 0;

					//プロセスIDを取得
					foreThreadId = GetWindowThreadProcessId(GetForegroundWindow(), ID);
					//自分で作ったスレッドのIDを取得
					thisThreadId = GetCurrentThreadId();

					//自分で作ったスレッドが一番前ではない場合
					if (thisThreadId != foreThreadId)
					{
						//自分のスレッドに、一番前のスレッドの処理を渡す
						AttachThreadInput(thisThreadId, foreThreadId, true);
						
						// SetForegroundWindow called from a thread that does not own the
						// foreground can be refused; with input attached to the foreground thread
						// and the lock timeout zeroed, the call goes through, and the saved
						// timeout is written back right after.
						uint oldTimeOut = 0;
						//自分のスレッドの処理を一番前に変更
						SystemParametersInfo(SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref oldTimeOut, 0);
						SystemParametersInfo(SPI_SETFOREGROUNDLOCKTIMEOUT, 0, (IntPtr)0, 0);
						SetForegroundWindow(intPtr);
						SystemParametersInfo(SPI_SETFOREGROUNDLOCKTIMEOUT, 0, (IntPtr)oldTimeOut, 0);
						
						// Detaching after the switch makes the two threads' input states separate
						// again.
						AttachThreadInput(thisThreadId, foreThreadId, false);
					}
					else
					{
						//一番前に渡す
						SetForegroundWindow(intPtr);

					}
				}
			}
			catch
			{
				//例外処理は省く
			}
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// Closedは呼ばれないのでこっちで設定
		/// </summary>
		private void Entrance_Unloaded(object sender, RoutedEventArgs e)
		{
			// Unloading this window ends the whole application, so closing it from any handler
			// shuts the importer down.
			System.Windows.Application.Current.Shutdown();
		}

		/// <summary>
		/// ヘルプボタン押下処理
		/// </summary>
		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			// Help.ShowHelp takes a Windows Forms control as parent; a new TextBox fills that
			// role.
			TextBox txt = new TextBox();

			try
			{
				//ヘルプファイルパスを取得
				string helpPath = HelpLoader.GetHelpPath(HELP_NAME);

				// Any exception from path lookup or ShowHelp is swallowed and the click does
				// nothing.
				Help.ShowHelp(txt, helpPath, HelpNavigator.TableOfContents);
			}
			catch
			{
				//例外は出さずにリターン
				return;
			}
		}
		/// <summary>
		/// Closeボタンを押した時の処理
		/// </summary>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Closing leads to Entrance_Unloaded, which shuts the application down.
			Close();
		}

		/// <summary>
		/// スチルのインポーター画面表示処理
		/// </summary>
		private void ShowDCFImporterUI_Click(object sender, RoutedEventArgs e)
		{
			// Each Show...Click handler follows one pattern: when started by another program the
			// new window is owned through the caller's Win32 handle and kept off the taskbar; when
			// stand-alone this window owns it; then this window hides while the child runs
			// modally.
			DCFImporterUI DCFImporterWindow = new DCFImporterUI();

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(DCFImporterWindow);
				helper.Owner = ParentWindowHandle;

				DCFImporterWindow.ShowInTaskbar = false;
				DCFImporterWindow.ParentWindowHandle = ParentWindowHandle;
			}
			else
			{
				DCFImporterWindow.Owner = this;
			}

			this.Hide();
			DCFImporterWindow.ShowDialog();
			// Only the still importer closes the entry window after its dialog returns; the other
			// importer handlers leave it hidden.
			Close();
		}
		
		/// <summary>
		/// Aboutボタンを押した時の処理
		/// </summary>
		private void btnShowAboutBoxUI_Click(object sender, RoutedEventArgs e)
		{
			// Any failure while building or showing the About box is ignored.
			try
			{
				AboutBoxUI aboutBoxUI = new AboutBoxUI();
				aboutBoxUI.Owner = this;
				aboutBoxUI.ShowDialog();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// ディスクインポーター画面表示処理
		/// </summary>
		private void ShowDiscImporterUI_Click(object sender, RoutedEventArgs e)
		{
			DiskImporterUI discImporterWindow = new DiskImporterUI(OnimushaModule.Disc);

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(discImporterWindow);
				helper.Owner = ParentWindowHandle;

				discImporterWindow.ParentWindowHandle = ParentWindowHandle;
				discImporterWindow.ShowInTaskbar = false;
			}
			else
			{
				discImporterWindow.Owner = this;
			}
			this.Hide();
			discImporterWindow.ShowDialog();
		}

		/// <summary>
		/// HDDインポーター画面表示処理
		/// </summary>
		private void ShowHDDImporterUI_Click(object sender, RoutedEventArgs e)
		{
			// Same disk importer class as the disc button, here in HDD mode.
			DiskImporterUI diskImporterWindow = new DiskImporterUI(OnimushaModule.HDD);

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(diskImporterWindow);
				helper.Owner = ParentWindowHandle;

				diskImporterWindow.ParentWindowHandle = ParentWindowHandle;
				diskImporterWindow.ShowInTaskbar = false;
			}
			else
			{
				diskImporterWindow.Owner = this;
			}
			this.Hide();
			diskImporterWindow.ShowDialog();
		}

		/// <summary>
		/// IEEE1394ビデオインポーター画面表示処理
		/// </summary>
		private void ShowIlinkImporterUI_Click(object sender, RoutedEventArgs e)
		{
			IlinkImporterUI ilinkImporterWindow = new IlinkImporterUI();

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(ilinkImporterWindow);
				helper.Owner = ParentWindowHandle;

				ilinkImporterWindow.ParentWindowHandle = ParentWindowHandle;
				ilinkImporterWindow.ShowInTaskbar = false;
			}
			else
			{
				ilinkImporterWindow.Owner = this;
			}
			this.Hide();
			ilinkImporterWindow.ShowDialog();
		}


		/// <summary>
		/// アナログキャプチャー画面表示処理
		/// </summary>
		private void ShowAnalogImporterUI_Click(object sender, RoutedEventArgs e)
		{
			AnalogImporterUI analogImporterWindow = new AnalogImporterUI();

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(analogImporterWindow);
				helper.Owner = ParentWindowHandle;

				analogImporterWindow.ParentWindowHandle = ParentWindowHandle;
				analogImporterWindow.ShowInTaskbar = false;
			}
			else
			{
				analogImporterWindow.Owner = this;
			}
			this.Hide();
			analogImporterWindow.ShowDialog();
		}

		/// <summary>
		/// DLNA画面表示処理
		/// </summary>
		private void ShowDLNAImporterUI_Click(object sender, RoutedEventArgs e)
		{
			DLNAImporterUI dlnaImporterWindow = new DLNAImporterUI();

			if (ImporterStartupor.ImporterOperator != ImporterStarupOperator.Stand_Alone)
			{
				WindowInteropHelper helper = new WindowInteropHelper(dlnaImporterWindow);
				helper.Owner = ParentWindowHandle;

				dlnaImporterWindow.ParentWindowHandle = ParentWindowHandle;
				dlnaImporterWindow.ShowInTaskbar = false;
			}
			else
			{
				dlnaImporterWindow.Owner = this;
			}
			this.Hide();
			dlnaImporterWindow.ShowDialog();
		}
		

		/// <summary>
		/// コマンドライン上を経由したヘルプメソッド
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
		{
			TextBox txt = new TextBox();

			// Like btnHelp_Click, this takes the help file's path from HelpLoader, and returns
			// quietly when the file is absent.
			string path = HelpLoader.GetHelpPath(HELP_NAME);
			//ヘルプファイルがない場合は普通に表示してリターン
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				Help.ShowHelp(txt, path, HelpNavigator.TableOfContents);
			}
			catch
			{
				//ヘルプメソッドが失敗した場合、ヘルプコマンドは広げない
				return;
			}
		}
		#endregion

		#region 自分のプロパティ

		#region ParentWindowHandle
		///*********************************************
		/// <summary>
		/// 他プロジェクトからのプロパティ参照用に作成。
		/// 呼び出し元のWindowのハンドル。
		/// </summary>
		///*********************************************
		public IntPtr ParentWindowHandle
		{
			// Stays IntPtr.Zero until assigned; the Show...Click handlers pass it as the Win32
			// owner of each child window when not started stand-alone.
			get { return parentWindowHandle; }
			set { parentWindowHandle = value; }
		}
		#endregion

		#endregion

		#region アナログキャプチャークラスのデリゲートメソッド
		/// <summary>
		/// アナログキャプチャリング終了通知
		/// </summary>
		public void CapturingCompleted()
		{
			
		}
		/// <summary>
		/// TickTiming の値を書き込む
		/// </summary>
		/// <param name="tickTime">TickTimingの値</param>
		public void WritingTickTime(uint tickTime)
		{
		}
		/// <summary>
		/// アナログキャプチャリング予約実行終了通知メソッド
		/// </summary>
		public void NotifyAnalogCapturingScheduled()
		{
		}
		/// <summary>
		/// アナログキャプチャ、MCEUI.EXE起動中メッセージ表示デリゲート
		/// </summary>
		public void NotifyAnalogCapturingExistMceUIExe()
		{
		}
		/// <summary>
		/// アナログキャプチャ、ハードディスク満杯メッセージ表示デリゲート
		/// </summary>
		public void NotifyAnalogCapturingDiskIsFull()
		{
		}
		/// <summary>
		/// 各デバイス、プログラム終了通知
		/// </summary>
		public void NotifyStopProgram(stopProgram method)
		{
		}
		/// <summary>
		/// 外部処理失敗通知(詳細に原因を表示する) 
		/// </summary>
		/// <param name="errorcode">エラーコード</param>
		public void NotifyCapturingFailed(int errorcode)
		{
		}
		/// <summary>
		/// コピーガードに変化があったことの通知
		/// </summary>
		/// <param name="bChange">コピーガードの有無</param>
		public void NotifyCopyProtectChanged(bool bChange)
		{
		}
		/// <summary>
		/// チューナー解放のぼうとメッセージの表示
		/// </summary>
		public void NotifyTunerReleased()
		{
		}
		/// <summary>
		/// NASの容量オーバーメッセージ表示
		/// </summary>
		public void NotifyNASReadOnly()
		{
		}
		#endregion

		#region SingleInstance用
		/// <summary>
		/// SingleInstance用クラスのデリゲートメソッド
		/// </summary>
		public void ResponseActive()
		{
			// Called for the single-instance mechanism: with no owned window this window is
			// brought to the front, otherwise its first owned window is.
			CActivateWindow ac = new CActivateWindow();

			if (0 == this.OwnedWindows.Count)
			{
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;

				ac.ActiveFrontWindow(intPtr);
				return;
			}

			// For each known importer type the owned window's state is first taken from that
			// window's own GetWindowState, so a minimised importer returns to the state it reports
			// before it is activated.
			if (this.OwnedWindows[0] is AnalogImporterUI)
			{
				this.OwnedWindows[0].WindowState 
					= (this.OwnedWindows[0] as AnalogImporterUI).GetWindowState();

				//アナログインポーターのメソッドを使用して、アクティブにする
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
			else if (this.OwnedWindows[0] is DiskImporterUI)
			{
				this.OwnedWindows[0].WindowState 
					= (this.OwnedWindows[0] as DiskImporterUI).GetWindowState();

				//ディスクインポーターのメソッドを使用して、アクティブにする
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
			else if (this.OwnedWindows[0] is DCFImporterUI)
			{
				this.OwnedWindows[0].WindowState 
					= (this.OwnedWindows[0] as DCFImporterUI).GetWindowState();

				//DCFインポーターのメソッドを使用して、アクティブにする
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
			else if (this.OwnedWindows[0] is IlinkImporterUI)
			{
				this.OwnedWindows[0].WindowState 
					= (this.OwnedWindows[0] as IlinkImporterUI).GetWindowState();

				//i.LINKインポーターのメソッドを使用して、アクティブにする
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
			else if (this.OwnedWindows[0] is DLNAImporterUI)
			{
				this.OwnedWindows[0].WindowState
					= (this.OwnedWindows[0] as DLNAImporterUI).GetWindowState();

				//DLNAインポーターのメソッドを使用して、アクティブにする
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
			else //それ以外の場合
			{
				// Owned windows of other types are activated without restoring their state.
				IntPtr intPtr = new System.Windows.Interop.WindowInteropHelper(this.OwnedWindows[0]).Handle;

				ac.ActiveFrontWindow(intPtr);
			}
		}
		#endregion

	}
}
