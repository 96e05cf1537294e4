/*
 * Runs the importer as a single-instance application: OnStartup checks that no blocking program or
 * other session is running, reads the command line, and then shows either an importer window or
 * the entrance. Launch arguments set two pieces of shared state that the rest of the class depends
 * on: the static ImporterStartupor.ImporterOperator, taken from the last argument and sometimes
 * overridden by CommandLineParse, and the fields importerModal, OmakaseType and handleArg.
 * GetParentWindowHandle must run after CommandLineParse, because it reads handleArg.
 * ShowModalDialog disables the parent window while the window is open. In command-line mode,
 * PreExitApp then ends the process with ExitProcess and an exit code that reports the import
 * result.
 */
using System;
using System.IO;
using System.Windows;
using System.Data;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop;


using Microsoft.VisualBasic.ApplicationServices;


using ImporterWrapper;
using CommonWrapper;

using UICommon;
using OnimushaUICommon;

namespace Importer
{
  /// <summary>
  /// シングルインスタンスとしての動作を実現するクラス
  /// </summary>
  public class SingleInstanceManager: WindowsFormsApplicationBase
  {
		#region クラス定数
		/// <summary>
		/// AutoPlayからの起動であることを示すパラメータ文字列　
		/// </summary>
		private const string IMPORTER = "VCImporter";
		/// <summary>
		/// テムジンから起動であることを示すパラメータ文字列
		/// </summary>
		private const string TEMUJIN = "ctdEditor";
		/// <summary>
		/// プールバーから起動であることを示すパラメータ文字列
		/// </summary>
		private const string POOLBAR = "VMStory";
		/// <summary>
		/// メイン画面から起動であることを示すパラメータ文字列
		/// </summary>
		private const string OMAKASE = "ClickToDisc";
		/// <summary>
		/// エントランスのプロセス名
		/// </summary>
		private const string ENTRANCEA = "VCAutoModeEntrance";

		/// <summary>
		/// VCレコーダーのプロセス名
		/// </summary>
		private const String VCAUTOMODE = "VCAutoMode";

        /// <summary>
        /// Values accepted as the second argument after /IMPORTPMB; CommandLineParse stores the
        /// matching one in importerModal, and PMBStartupImporter picks a window from it.
        /// </summary>
        private const string STILL = "STILL";
        private const string DISC = "DISC";
        private const string HDD = "HDD";
        private const string ILNK = "ILNK";
        private const string PMB_XML_NAME = "import.xml";
        private const string PMB_COMMANDLINE_ARG = "/i ";
        private const string XML_VALUE_SOURCE_APP = "VCImporter";

        /// <summary>
        /// Values compared against ImportXmlParser.Parser.Type, or against OmakaseType when there
        /// is no parser, to choose the importer window in OnStartup.
        /// </summary>
        private const string IMPORTTYPE_PHOTO = "Photo";
        private const string IMPORTTYPE_HDDCAM = "HDDCam";
        private const string IMPORTTYPE_DRIVE = "Drive";
        private const string IMPORTTYPE_ILINKCAM = "iLINKCam";
        private const string IMPORTTYPE_DLNA = "DLNA";
        private const string IMPORTTYPE_ANALOG = "Analog";			// #8  2010.08.25 #ANALOG#
		#endregion

		/// <summary>
		/// 親プロセス
		/// </summary>
		private Process parentProcess = null;

		/// <summary>
		/// 親プロセスウィンドウのハンドル
		/// </summary>
		private IntPtr parentMainWindowHandle = IntPtr.Zero;

		/// <summary>
		/// 次のインスタンスの引数情報
		/// </summary>
		private static ReadOnlyCollection<string> nextInstanceEventArgs = null;
		/// <summary>
		/// Set from the second argument of "/OMAKASE". It is used only when no ImportXmlParser was
		/// created, and it stays empty otherwise, which leads to the entrance branch.
		/// </summary>
		private string OmakaseType = string.Empty;

		/// <summary>
		/// モーダル表示するウィンドウ
		/// </summary>
		private Window CurWindow;

		/// <summary>
		/// 模擬起動パラメータを保持する変数
		/// </summary>
		public static bool IsCommandLine = false;

		/// <summary>
		/// Ends the process at once with the given exit code; PreExitApp calls it on both its
		/// normal and its exception path.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		static extern void ExitProcess(int exitcode);

        /// <summary>
        /// Both are created on first access by CurrentApp and GetSingleInstanceManager and are
        /// reused afterwards.
        /// </summary>
        private static App app = null;
        private static SingleInstanceManager manager = null;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

		[DllImport("user32")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32")]
		private static extern IntPtr SetActiveWindow(IntPtr hWnd);

		[DllImport("Kernel32")]
		private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

		[DllImport("Kernel32")]
		private static extern Boolean Process32First(IntPtr hSnapshot, ref PROCESS32 lpte);

		[DllImport("Kernel32")]
		private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESS32 lpte);

		[DllImport("Kernel32")]
		private static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// entranceAHandle is filled only when there are launch arguments and an entrance process
		/// exists. handleArg is filled from the fourth /IMPORTMODAL argument when the operator is
		/// TEMUJIN, and when nonzero it replaces the parent's main window handle as owner.
		/// </summary>
		private static IntPtr entranceAHandle = IntPtr.Zero;
		private IntPtr handleArg = IntPtr.Zero;

		/// <summary>
		/// 次のインスタンスの引数情報を返す
		/// </summary>
		public static ReadOnlyCollection<string> NextInstanceEventArgs
		{
			get { return nextInstanceEventArgs; }
		}

		/// <summary>
		/// アプリケーションのインスタンスを返す
		/// </summary>
		public static App CurrentApp
		{
			// Creates the App lazily, so every caller shares the same instance.
			get
			{
				if ( null == app )
				{
					app = new App();
				}
				return app;
			}
		}

		/// <summary>
		/// エントランスのウィンドウハンドル
		/// </summary>
		public static IntPtr EntranceAHandle
		{
			get { return entranceAHandle; }
		}

		/// <summary>
		/// インポーターの呼出し種別
		/// </summary>
		private String importerModal = "";

		/// <summary>
		/// PROCESS32構造体
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct PROCESS32
		{
			/// <summary>
			/// dwSize must hold Marshal.SizeOf(PROCESS32) before Process32First is called;
			/// GetParentProcess sets it in the initializer. szExeFile is a fixed 260-character
			/// buffer so the managed layout matches the native structure.
			/// </summary>
			public int dwSize;
			public int cntUsage;
			public int th32ProcessID;
			public IntPtr th32DefaultHeapID;
			public int th32ModuleID;
			public int cntThreads;
			public int th32ParentProcessID;
			public int pcPriClassBase;
			public int dwFlags;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szExeFile;
		}

		/// <summary>
		/// 新たに SingleInstanceManager クラスの新しいインスタンスを初期化
		/// コンストラクタ
		/// </summary>
		private SingleInstanceManager()
		{
			// With IsSingleInstance set, the base class sends later launches to
			// OnStartupNextInstance in the running process instead of starting a second copy.
			IsSingleInstance = true;
		}

		/// <summary>
		/// SingleInstanceManager クラスのインスタンスを作成するメソッド
		/// </summary>
		/// <returns>SingleInstanceManager クラスのインスタンス</returns>
		public static SingleInstanceManager GetSingleInstanceManager()
		{
			// The constructor is private, so this is the only way to get the manager, and repeated
			// calls return the same object.
			if ( null == manager )
			{
				manager = new SingleInstanceManager();
			}
			return manager;
		}

		/// <summary>
		/// コマンドライン情報を取得する
		/// </summary>
		/// <param name="commandline">起動引数</param>
		public void SetCommandLine( String commandline )
		{
			// Decodes a raw command-line string with App.DecodeCommandLine and handles it like a
			// second launch, passing true for bringing the window to the foreground.
			OnStartupNextInstance(new StartupNextInstanceEventArgs(App.DecodeCommandLine(commandline), true));
		}
		/// <summary>
		/// アプリケーションの初回起動時に処理する関数
		/// </summary>
		/// <param name="eventArgs">イベントハンドラーへの引数</param>
		/// <returns>true成功 false失敗</returns> 
		protected override bool OnStartup( Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs )
		{
			try
			{
				// ----- エントランスの二重起動チェック -----(20100129)
				Process[] entrances = Process.GetProcessesByName( ENTRANCEA );
				// VCレコーダーの二重起動チェック
				Process[] vcrecorder = Process.GetProcessesByName( VCAUTOMODE );
				// インポーターの二重起動チェック
				Process[] importerTest = Process.GetProcessesByName("VCImporter");

				// The operator comes from the last argument only. For example, "/OMAKASE Photo
				// ClickToDisc" ends in ClickToDisc, so the operator is OMAKASE. With no arguments
				// the operator is IMPORTER. If the last argument matches none of the cases, the
				// operator keeps its previous value.
				if ( eventArgs.CommandLine.Count > 0 )
				{
					// コマンドラインの最後のみしか見ない
					int index = eventArgs.CommandLine.Count;
					switch ( eventArgs.CommandLine[index-1] )
					{
					case TEMUJIN:
						OnimushaUICommon.ImporterStartupor.ImporterOperator = OnimushaUICommon.ImporterStarupOperator.TEMUJIN;
						break;
					case POOLBAR:
						OnimushaUICommon.ImporterStartupor.ImporterOperator = OnimushaUICommon.ImporterStarupOperator.POOLBAR;
						break;
					case OMAKASE:
						OnimushaUICommon.ImporterStartupor.ImporterOperator = OnimushaUICommon.ImporterStarupOperator.OMAKASE;
						break;
					default:
						break;
					}
					// The entrance handle is stored only in the branch with arguments; a launch
					// without arguments leaves it at IntPtr.Zero.
					if ( 0 < entrances.Length )
					{
						entranceAHandle = entrances[0].MainWindowHandle;
					}
				}
				else
				{
					OnimushaUICommon.ImporterStartupor.ImporterOperator = OnimushaUICommon.ImporterStarupOperator.IMPORTER;
				}
				
				// A running entrance blocks every launch except OMAKASE: a warning is shown, the
				// entrance window is brought to the front, and startup fails. This check uses the
				// operator as it was before CommandLineParse can change it to PMB.
				if( ( 0 < entrances.Length ) && ( OnimushaUICommon.ImporterStartupor.ImporterOperator != OnimushaUICommon.ImporterStarupOperator.OMAKASE ) )
				{
					OnimushaUICommon.MessageBox.Show( MessageBoxManager.IMP_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING, MessageBoxManager.MES_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning );
					CActivateWindow activateWindow = new CActivateWindow();
					IntPtr entranceHandle = entrances[0].MainWindowHandle;
					activateWindow.ActiveFrontWindow( entranceHandle );
					return false;
				}

				// VCレコーダーが起動しているかのチェック
				if ( 0 < vcrecorder.Length )
				{
					// A running recorder blocks the launch no matter what the operator is.
					OnimushaUICommon.MessageBox.Show( MessageBoxManager.IMP_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING, MessageBoxManager.MES_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning );
					CActivateWindow activateWindow = new CActivateWindow();
					IntPtr recorderHandle = vcrecorder[0].MainWindowHandle;
					activateWindow.ActiveFrontWindow( recorderHandle );
					return false;
				}

				// 二重起動チェックは行わない

				// 模擬起動かをチェックする
				IsCommandLine = CommandLineParse( eventArgs.CommandLine );

				// ----- ユーザーの判定処理 -----(20100129)
				// セッションチェック			
				if ( !CheckUserCount() )
				{
					// Another session is running this executable. When an ImportXmlParser exists,
					// the error is logged and PreExitApp ends the process with ExitProcess, so the
					// Shutdown call below runs only when there is no parser.
					OnimushaUICommon.MessageBox.Show( MessageBoxManager.IMP_MES_CANNOT_LAUNCH_ANOTHER_USER, MessageBoxManager.MES_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand );
					if ( ImportXmlParser.Parser != null )
					{
						Util.WriteExceptionInfo( "MES-60" );
						PreExitApp();
					}
					App.Current.Shutdown(0);
					return false;
				}

				// ゲストのチェック
				if ( !CheckIsGuestUser() )
				{
					// ----- VAIO判定処理 ----- (2010/02/01)
					CSonyCheckWrapper sonycheck = new CSonyCheckWrapper();
					// Only non-guest users go through the wrapper's Check; if it returns false, a
					// message is shown and the application shuts down.
					if (!sonycheck.Check())
					{
						OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NOT_VAIO, MessageBoxManager.MES_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
						App.Current.Shutdown(0);
						return false;
					}
				}
				// Must run after CommandLineParse, because GetParentWindowHandle prefers the
				// handleArg that CommandLineParse may set.
				this.parentMainWindowHandle = this.GetParentWindowHandle();

				if( IsCommandLine )
				{
					// The operator is PMB only when CommandLineParse saw "/IMPORTPMB".
					if( OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB )
						PMBStartupImporter();
					else
					{
						// The window type comes from the parser's Type when a .VCI file pair
						// created a parser, and from OmakaseType otherwise.
						String type = null;
						if ( ImportXmlParser.Parser != null )
						{
							type = ImportXmlParser.Parser.Type;
						}
						else
						{
							type = this.OmakaseType;
						}

						// Each case builds its window, hides it from the taskbar, passes the
						// parent handle, shows a GetMessageWindow first for guest users, and then
						// blocks in ShowModalDialog. Photo, HDDCam, Drive and iLINKCam also set
						// autoplay; DLNA and Analog do not.
						GetMessageWindow messagewindow = null;
						switch ( type )
						{
						case IMPORTTYPE_PHOTO:
							DCFImporterUI photoui;
							photoui = new DCFImporterUI();
							photoui.ShowInTaskbar = false;
							photoui.IsAutoplay = true;
							photoui.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( photoui );
							break;
						case IMPORTTYPE_HDDCAM:
							DiskImporterUI hddui;
							hddui = new DiskImporterUI(OnimushaModule.HDD);
							hddui.ShowInTaskbar = false;
							hddui.IsAutoPlay = true;
							hddui.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( hddui );
							break;
						case IMPORTTYPE_DRIVE:
							DiskImporterUI driveui;
							driveui = new DiskImporterUI(OnimushaModule.Disc);
							driveui.ShowInTaskbar = false;
							driveui.IsAutoPlay = true;
							driveui.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( driveui );
							break;
						case IMPORTTYPE_ILINKCAM:
							IlinkImporterUI ilinkui;
							ilinkui = new IlinkImporterUI();
							ilinkui.ShowInTaskbar = false;
							ilinkui.IsAutoPlay = true;
							ilinkui.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( ilinkui );
							break;
						case IMPORTTYPE_DLNA:
							DLNAImporterUI dlnaui;
							dlnaui = new DLNAImporterUI();
							dlnaui.ShowInTaskbar = false;
							dlnaui.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( dlnaui );
							break;
						case IMPORTTYPE_ANALOG:												// #8  2010.08.25 #ANALOG#
							AnalogImporterUI analogui;
							analogui = new AnalogImporterUI();
							analogui.ShowInTaskbar = false;
							analogui.ParentWindowHandle = this.parentMainWindowHandle;
							if (CheckIsGuestUser())
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog(analogui);
							break;
						// Any unmatched type, including an empty one, opens the entrance instead.
						default:
							// エントランスの開始
							Entrance entrance = Entrance.GetEntrance();
							entrance.ParentWindowHandle = this.parentMainWindowHandle;
							if ( CheckIsGuestUser() )
							{
								messagewindow = new GetMessageWindow();
								messagewindow.ShowInTaskbar = false;
								messagewindow.Show();
								messagewindow.SetMessageWindowHandle();
							}
							ShowModalDialog( entrance );
							break;
						}
					}

					// Runs after the modal window has closed and ends the process through
					// ExitProcess, so on this path OnStartup does not return normally.
					this.PreExitApp();
				}
				else
				{
					// Launch without a recognised command line: the entrance has no parent window
					// and starts its import itself, and the process keeps running instead of
					// exiting here.
					Entrance entrance = Entrance.GetEntrance();
					entrance.ParentWindowHandle = System.IntPtr.Zero;
					if ( CheckIsGuestUser() )
					{
						GetMessageWindow messagewindow = new GetMessageWindow();
						messagewindow.ShowInTaskbar = false;
						messagewindow.Show();
						messagewindow.SetMessageWindowHandle();
					}
					entrance.ExecuteImport();
				}
			}
			catch
			{
				// Any exception during startup ends the process through PreExitApp, with exit code
				// 0 unless a result file was written.
				this.PreExitApp();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 2回目以降のアプリケーションの起動時に処理する関数
		/// </summary>
		/// <param name="eventArgs">イベントハンドラーへの引数</param>
		protected override void OnStartupNextInstance( StartupNextInstanceEventArgs eventArgs )
		{
			// Stores the new launch's arguments in a static field for other code to read through
			// NextInstanceEventArgs, then activates the existing application.
			nextInstanceEventArgs = eventArgs.CommandLine;
			CurrentApp.Activate();
		}

		/// <summary>
		/// アプリケーション終了前の処理をする
		/// </summary>
		public void PreExitApp()
		{
			// Exit code 0 is the default. It becomes 1 when the parser writes its result file, and
			// it is always 1 for a PMB launch.
			int exitcode = 0;
			try
			{
				// The parent window, which ShowModalDialog had disabled, is enabled and brought to
				// the front again, except for PMB launches or when there is no parent window.
				if( OnimushaUICommon.ImporterStartupor.ImporterOperator != OnimushaUICommon.ImporterStarupOperator.PMB &&
					parentMainWindowHandle != System.IntPtr.Zero )
				{
					// 親ウィンドウの活性化
					EnableWindow( parentMainWindowHandle, true );
					SetForegroundWindow( parentMainWindowHandle );
					SetActiveWindow( parentMainWindowHandle );
				}

				// 取り込み終了したか、エラーになったか
				if ( ImportXmlParser.Parser != null )
				{
					// Exit code 1 means the result file was written because the import finished or
					// an error was recorded; 0 means neither happened or the file could not be
					// written.
					if ( ImportXmlParser.Parser.IsFinishImporter
						 || !String.IsNullOrEmpty( ImportXmlParser.Parser.ErrorType ) )
					{
						ImportXmlParser.Parser.WriteroutputFile();
						exitcode = 1;
					}
				}
		

				// pmb起動を行う場合
				if( OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.PMB )
				{
					// The browser is started only when ImportArray has at least one item; the exit
					// code is 1 even when it has none.
					if( ImportArray.GetInstance().ItemList != null && 
						ImportArray.GetInstance().ItemList.Count > 0 )
						StartupSUPBrowser();

					exitcode = 1;
				}

				// Ends the process right away, so code after a PreExitApp call does not run.
				ExitProcess( exitcode );
			}
			catch
			{
				// A failure on the way, such as a result file that cannot be written, still ends
				// the process, with the exit code reached so far.
				ExitProcess( exitcode );
			}
		}
		/// <summary>
		/// 取り込み結果を渡してPMBを起動する
		/// </summary>
		private void StartupSUPBrowser()
		{
			// The program path comes from GetAppPath, and the result XML goes to the temp folder.
			// The command line becomes /i followed by the quoted XML path, for example /i
			// "<temp>import.xml", because GetTempPath ends with a separator. Any failure is
			// ignored, so no browser starts.
			string pmbPath = "";
			try
			{
				// ショートカットからパスとコマンドライン引数を取得
				OnimushaUICommon.PMBOptions.GetAppPath( ref pmbPath );
				// xmlファイルパスを取得
				string pmbXmlPath = Path.GetTempPath() + PMB_XML_NAME;
				// コマンドライン引数生成
				string pmbCommandLine = PMB_COMMANDLINE_ARG + "\"" + pmbXmlPath + "\"";
				// fix #153  2009.08.12
				OnimushaUICommon.PMBXmlCreater.CreateInstance().WriteOutputFile(XML_VALUE_SOURCE_APP, pmbXmlPath);

				// プロセス起動
				Process.Start( pmbPath, pmbCommandLine );
			}
			catch { }
		}

		/// <summary>
		/// ゲストかどうかを返す
		/// </summary>
		/// <returns></returns>
		public static bool CheckIsGuestUser()
		{
			// Returns true only when the user is in the Guest role and in no built-in role other
			// than Guest or User. For example, a member of Guests and Users gets true, while a
			// member of Administrators gets false. Any exception gives false.
			bool ret = false;
			try
			{
				WindowsIdentity CurrentUser = WindowsIdentity.GetCurrent();
				if ( CurrentUser != null )
				{
					WindowsPrincipal Principal = new WindowsPrincipal(CurrentUser);
					if ( Principal != null )
					{
						bool otherRole = false;
						Array Roles = Enum.GetValues(typeof(WindowsBuiltInRole));
						for ( int i = 0; i < Roles.Length; i++ )
						{
							WindowsBuiltInRole role = (WindowsBuiltInRole)Roles.GetValue(i);
							if ( (role != WindowsBuiltInRole.Guest) && (role != WindowsBuiltInRole.User) )
							{
								otherRole = otherRole || Principal.IsInRole(role);
							}
						}
						if ( !otherRole )
						{
							ret = Principal.IsInRole(WindowsBuiltInRole.Guest);
						}
					}
				}
			}
			catch { }
			return ret;
		}
		/// <summary>
		/// 他のセッションで起動されていないかを返す
		/// </summary>
		/// <returns>true 他のセッションで起動なし false 他のセッションで起動中</returns>
		private bool CheckUserCount()
		{
			// Lists processes with this executable's name, including the current one, and returns
			// false as soon as one of them is in a different session from the current process.
			bool bRet = true;
			Process[] processes = Process.GetProcessesByName( Process.GetCurrentProcess().ProcessName );
			int SessionId = Process.GetCurrentProcess().SessionId;
			foreach ( Process theprocess in processes )
			{
				if ( SessionId != theprocess.SessionId )
				{
					bRet = false;
					break;
				}
			}

			return bRet;
		}

		/// <summary>
		/// 起動引数の解析を行う
		/// </summary>
		/// <param name="Args">起動時引数</param>
		/// <returns>成功 失敗</returns>
		protected bool CommandLineParse( ReadOnlyCollection<string> Args )
		{
			// The first argument, in any case, chooses the mode. For example, "/IMPORTMODAL a.vci
			// b.vci 1234" with operator TEMUJIN creates the parser from the two .VCI paths and
			// sets handleArg to 1234. If a required argument is missing, indexing throws and the
			// method returns false.
			bool bRet = false;
			bool bFlopLink = false;
			try
			{
				if( Args.Count > 0 )
				{
					switch ( Args[0].ToUpper() )
					{
					case "/IMPORTMODAL":
						{
							// 外部取込動作

							// ファイル検索を行う
							if ( Path.GetExtension( Args[1] ).ToUpper().Equals( ".VCI" )
								 && Path.GetExtension( Args[2] ).ToUpper().Equals( ".VCI" ) )
							{
								ImportXmlParser.CreateInstance( Args[1], Args[2] );
							}
							if ( OnimushaUICommon.ImporterStartupor.ImporterOperator == OnimushaUICommon.ImporterStarupOperator.TEMUJIN )
							{
								handleArg = new System.IntPtr( int.Parse( Args[3] ) );
							}
							bRet = true;
						}
						break;
					case "/OMAKASE":
						OmakaseType = Args[1];
						bRet = true;
						break;
					case "/IMPORTPMB":
						{
							bFlopLink = true;
							bRet = true;
						}
						break;

					default:
						break;
					}

					// PMBフロップリンクの場合
					if( bFlopLink )
					{
						OnimushaUICommon.ImporterStartupor.ImporterOperator = OnimushaUICommon.ImporterStarupOperator.PMB;
						switch( Args[1].ToUpper() )
						{
						case STILL:
							importerModal = STILL;
							break;
						case DISC:
							importerModal = DISC;
							break;
						case HDD:
							importerModal = HDD;
							break;
						case ILNK:
							importerModal = ILNK;
							break;
						default:
							break;
						}
					}
				}

				return bRet;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// PMBフロップリンク起動時処理
		/// </summary>
		private void PMBStartupImporter()
		{
			try
			{
				// Unlike the command-line branch in OnStartup, these windows get no
				// ParentWindowHandle or taskbar setting here. ShowModalDialog still sets their
				// owner when a parent process was found, and any exception is ignored.
				switch( importerModal )
				{
				case STILL:
					DCFImporterUI dcfui = new DCFImporterUI();
					dcfui.IsAutoplay = true;
					ShowModalDialog( dcfui );
					break;
				case DISC:
					DiskImporterUI diskui = new DiskImporterUI( OnimushaModule.Disc );
					diskui.IsAutoPlay = true;
					ShowModalDialog( diskui );
					break;
				case HDD:
					DiskImporterUI hddui = new DiskImporterUI(OnimushaModule.HDD);
					hddui.IsAutoPlay = true;
					ShowModalDialog( hddui );
					break;
				case ILNK:
					IlinkImporterUI ilinkui = new IlinkImporterUI();
					ilinkui.IsAutoPlay = true;
					ShowModalDialog( ilinkui );
					break;
				default:
					Entrance entrance = Entrance.GetEntrance();
					ShowModalDialog( entrance );
					break;
				}
			}
			catch { }
		}

		/// <summary>
		/// 親プロセスを返す
		/// </summary>
		/// <returns>親プロセス</returns>
		private Process GetParentProcess()
		{
			// Walks a process snapshot until it finds the entry for the current PID and looks up
			// that entry's parent ID. If the parent has already exited, GetProcessById throws and
			// the method returns null.
			IntPtr handle = IntPtr.Zero;
			try
			{
				int currentPid = Process.GetCurrentProcess().Id;
				Process pProcess = null;
				PROCESS32 process =
						 new PROCESS32 { dwSize = Marshal.SizeOf( typeof( PROCESS32 ) ) };
				handle = CreateToolhelp32Snapshot( 0x00000002, 0 );
				Process32First( handle, ref process );
				do
				{
					if ( currentPid == process.th32ProcessID )
					{
						pProcess = Process.GetProcessById( process.th32ParentProcessID );
						break;
					}
				} while ( Process32Next( handle, ref process ) );
				CloseHandle( handle );
				return pProcess;
			}
			catch
			{
				CloseHandle( handle );
				return null;
			}
		}
		/// <summary>
		/// 親プロセスのウィンドウハンドルを取得する
		/// </summary>
		/// <returns>親プロセスのウィンドウハンドル</returns>
		private IntPtr GetParentWindowHandle()
		{
			// handleArg takes priority, but only when the parent process was found; with no parent
			// process the result is IntPtr.Zero even if handleArg is set.
			IntPtr parentWindowHandle = IntPtr.Zero;
			try
			{
				this.parentProcess = this.GetParentProcess();
				
				if ( this.parentProcess != null )
				{
					if ( handleArg != System.IntPtr.Zero )
					{
							parentWindowHandle = handleArg;
					}
					else
					{
							parentWindowHandle = this.parentProcess.MainWindowHandle;
					}
				}
				return parentWindowHandle;
			}
			catch
			{
				return System.IntPtr.Zero;
			}
		}

		private void WaitforParentProcess()
		{
			// The watcher thread is a background thread, so it does not keep the process alive
			// after the dialog closes.
			Thread t = new Thread( new ThreadStart( WaitforParentProcessThread ) );
			t.IsBackground = true;
			t.Start();
		}
		private void WaitforParentProcessThread()
		{
			// Blocks until the parent process exits, then kills this process, so the importer does
			// not outlive the program that launched it.
			this.parentProcess.WaitForExit();
			Process.GetCurrentProcess().Kill();
		}

		/// <summary>
		/// モーダル表示する
		/// </summary>
		/// <param name="pWindow">モーダルとして表示するウィンドウ</param>
		protected void ShowModalDialog( Window pWindow )
		{
			// Sets the owner when a parent process is known. When there is a parent window, it
			// disables that window, centres the dialog and starts the watcher thread. Exceptions
			// are swallowed, and the finally block always enables the parent again.
			try
			{
				this.CurWindow = pWindow;

				if( this.parentProcess != null )
				{
					WindowInteropHelper wih = new WindowInteropHelper( pWindow );
					if ( handleArg != System.IntPtr.Zero )
					{
						wih.Owner = handleArg;
					}
					else
					{
						wih.Owner = this.parentProcess.MainWindowHandle;
					}
				}

				if( parentMainWindowHandle != System.IntPtr.Zero )
				{
					// 親プロセスウィンドウの無効化
					EnableWindow( parentMainWindowHandle, false );

					// 画面の中央にウィンドウを表示するように設定
					pWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					// タスクバーを非表示
					pWindow.ShowInTaskbar = false;


					// 親プロセスの終了を待つ
					WaitforParentProcess();
				}

				// Blocks until the window closes; OnStartup continues only after this call
				// returns.
				pWindow.ShowDialog();
			}
			catch { }
			finally
			{
				// Runs even if ShowDialog throws, so the parent window is never left disabled by
				// this method.
				if( parentMainWindowHandle != System.IntPtr.Zero )
				{
					// 親ウィンドウの活性化
					EnableWindow( parentMainWindowHandle, true );
					SetForegroundWindow( parentMainWindowHandle );
					SetActiveWindow( parentMainWindowHandle );
				}
			}
		}
	}
}
