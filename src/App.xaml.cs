/*
 * Starts the importer process, and when start-up fails for a guest user it forwards the arguments
 * to a window that is already open. Main exits at once on the score switch. It then warns when the
 * DPI-scaled 1024x568 window would not fit the screen, and hands the arguments to
 * SingleInstanceManager.Run. If anything in that start-up throws and the user is a guest, it
 * instead sends the arguments through WM_COPYDATA to the window whose handle is read from a file
 * map. EncodeCommandLine and DecodeCommandLine define the ';'-joined text carried in that message.
 * Activate either brings a window forward or reports an error, depending on
 * SingleInstanceManager.IsCommandLine and the arguments in NextInstanceEventArgs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using OnimushaUICommon;
using ImporterWrapper;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
namespace Importer
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region programe kind const
		////////////////////////////////////////////////////////////////////////////
		//引数指定しての起動と、メイン機能起動の構分け
		private const string IMPORTER = "VCImporter";
		/// <summary>
		/// These names are matched against the last argument in NextInstanceEventArgs inside
		/// Activate. PREM_PMB is instead compared with the first argument after upper-casing, so
		/// /importpmb also matches.
		/// </summary>
		private const string TEMUJIN = "ctdEditor";
		private const string POOLBAR = "VMStory";
		private const string OMAKASE = "ClickToDisc";
		private const string PREM_PMB = "/IMPORTPMB";
		private const string MUTEX_MSG = "mutexMsg";
		#endregion
		#region command line const
		////////////////////////////////////////////////////////////////////////////
		
		private const string IMPORTER_SCORE = "/importscore";

		#endregion

		#region === kernel32 ===
		////////////////////////////////////////////////////////////////////////////

		[DllImport("kernel32.dll", EntryPoint = "ExitProcess", CharSet = CharSet.Auto)]
		static extern void ExitProcess(int exitcode);

		#endregion === kernel32 ===



		#region === Entry Point ===
		////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// The guest's named mutex, held here so that it lives as long as the process.
		/// </summary>
		private static Mutex guestMutex;

		/// <summary>
		/// エントリーポイント
		/// </summary>
		/// <param name="args">コマンドライン引数</param>
		[STAThread]
		public static void Main(string[] args)
		{
			// The scan uses an exact, case-sensitive match. ExitProcess ends the process with code
			// 0 before any window, mutex or string loading happens, so /importscore anywhere in
			// the list stops the launch.
			for(var i = 0; i < args.Length; ++i)
			{
				if(args[i] == IMPORTER_SCORE)
				{
					ExitProcess(0);
				}
			}

			////////////////////////////////////////////////////////////////////////////
			//Studioからだと引数なしが渡ってくるので
			//WindowManager.RunWinFormsEnviron()の有無に関わらずここでHighContrast
			WindowManager.RunWinFormEnviron();

			MessageBoxResult dpiScaleResult;
			MessageBoxResult resolutionResult;
			int dpi = SystemInfo.GetSystemDPI();
			// The 1024x568 design size is scaled from 96 DPI to the system DPI with integer
			// division. At 144 DPI it becomes 1536x852, and 30 pixels, scaled to 45, are taken off
			// the screen height before the comparison.
			int width = 1024 * dpi / 96;
			int height = 568 * dpi / 96;
			int nScreenWidth = SystemInfo.GetWindowScreenWidth();
			int nScreenHeight = SystemInfo.GetWindowScreenHeight() - 30 * dpi / 96;

			StringLoader strLoader = new StringLoader();
			// The strings are loaded before the try block, so the catch path can also use
			// strLoader for the window title it searches for.
			string title = strLoader.GetString("IMP_IM-MES5_RES_1");
			string mesConfirmDpiScale = strLoader.GetString("IMP_MES_CONFIRM_TO_LAUNCH_DPI_SCALE");
			string mesConfirmResolution = strLoader.GetString("IMP_MES_CONFIRM_TO_LAUNCH_SCREEN_RESOLUTION");


			try
			{
				OnimushaUICommon.SystemMessage.setErrorMode();
				SingleInstanceManager singleMan = SingleInstanceManager.GetSingleInstanceManager();
				SingleInstanceManager.CurrentApp.InitializeComponent();
				// For a guest user, a named mutex is created without initial ownership. Modify and
				// Synchronize rights are granted to the world SID, so processes running under
				// other accounts can open it.
				if(SingleInstanceManager.CheckIsGuestUser())
				{
				
		            // MutexAccessRule に指定するアクセス権を設定する
		            bool isCreatedNew = false;
		            var mSecurity = new MutexSecurity();
		            var everyOneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
		            mSecurity.AddAccessRule(
		                new MutexAccessRule(
		                    everyOneSid,
		                    MutexRights.Modify | MutexRights.Synchronize,
		                    AccessControlType.Allow));
		            guestMutex = new Mutex(false, "Global\\.net clr networking", out isCreatedNew, mSecurity);
				}
		        // When either scaled dimension exceeds the screen, the user must confirm before
		        // the launch goes on. A dpi above 96 picks the DPI-scale message, otherwise the
		        // resolution message is used, and answering No returns from Main without calling
		        // Run.
		        if ((height > nScreenHeight) || (width > nScreenWidth))
		        {
                    //あほだけど、IDで判別するよりか明示的に。。。
		            if (dpi > 96)
		            {
		                dpiScaleResult = OnimushaUICommon.MessageBox.Show(mesConfirmDpiScale, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
		                if (dpiScaleResult == MessageBoxResult.Yes)
		                {
		                    singleMan.Run(args);
		                }
		                else
		                {
		                    return;
		                }

		            }
		            else
		            {
		                resolutionResult = OnimushaUICommon.MessageBox.Show(mesConfirmResolution, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
		                if (resolutionResult == MessageBoxResult.Yes)
		                {
		                    singleMan.Run(args);
		                }
		                else
		                {
		                    return;
		                }

		            }
		        }
		        else
		        {
		            singleMan.Run(args);
		        }
				
			}
			catch
			{
                // invoked by someone else. read ommand line, check WMCopyData, and if received, post to main window       
				if(SingleInstanceManager.CheckIsGuestUser())
				{
					// This is reached when anything in the try block above throws, not only when
					// another instance exists. The target handle is read from the file map between
					// two Release calls and stays 0 when no map exists. The window found by its
					// title is brought to the foreground separately from the one that receives the
					// message.
					try
					{
                        // 戻り値に対応するウィンドウのハンドルを送る
                        int nTopWindow = 0;
                        CFileMapWrapper.Release();

                        if (CFileMapWrapper.IsFileMapExist())
                            nTopWindow = CFileMapWrapper.GetFileMapContent();
                        CFileMapWrapper.Release();

                        int nHwnd = WindowManager.FindWindow(null, strLoader.GetString("IMP-ENT-01_RES_1"));

						IntPtr intPtrWindow = new IntPtr(nHwnd);
						IntPtr intPtrTopWindow = new IntPtr(nTopWindow);

						if(intPtrWindow != System.IntPtr.Zero)
						{
							WindowManager.SetForegroundWindow(intPtrWindow);
						}

						if(args.Length > 0)
						{
							WindowManager.COPYDATASTRUCT cds;
							cds = new WindowManager.COPYDATASTRUCT();
							// The arguments are joined with ';', and cbData is the byte count for
							// UTF-16 at two bytes per char, with the terminating null, which the
							// receiver reads the string up to.
							cds.lpData = EncodeCommandLine(args);

							// For example, the arguments a and b encode to a;b; which is four
							// chars, giving (4 + 1) * 2 = 10 bytes.
							cds.cbData = (cds.lpData.Length + 1) * 2; // For Unicode 

							// COPYDATASTRUCT is copied into unmanaged memory because SendMessage
							// receives a pointer. The block is freed only after SendMessage
							// returns.
							IntPtr dataPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WindowManager.COPYDATASTRUCT)));

							Marshal.StructureToPtr(cds, dataPointer, false);
							WindowManager.SendMessage(intPtrTopWindow, WindowManager.WM_COPYDATA, IntPtr.Zero, dataPointer);
							Marshal.FreeHGlobal(dataPointer);
						}
						else
						{
							// Without arguments, only the custom activate message is sent to the
							// same target window.
							WindowManager.SendMessage(intPtrTopWindow, GetMessageWindow.WM_USER_ACTIVATE, IntPtr.Zero, IntPtr.Zero);
						}
					}
					catch
					{
						//既になんかのMessage出してるからメッセージなしでいいだろう・・・・。とりあいずね。
						Application.Current.Shutdown();
					}
				}
				else
				{
					//ゲスト以外だと、ありえないしねぇ～～～
					Application.Current.Shutdown();
				}
			}
		}

		/// <summary>
		/// エンコードする
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public static string EncodeCommandLine(string[] args)
		{
			// Each argument is followed by a separator, so { a, b } becomes a;b; and an empty
			// array gives an empty string. An argument that itself contains ';' comes back from
			// DecodeCommandLine as several entries.
			string encoded = string.Empty;

			if(args.Length > 0)
			{
				foreach(var arg in args)
				{
					encoded += arg;
					encoded += ";";
				}
			}

			return encoded;
		}

		/// <summary>
		/// デコードする
		/// </summary>
		/// <param name="commandline"></param>
		/// <returns></returns>
		public static ReadOnlyCollection<string> DecodeCommandLine(string commandline)
		{
			IList<string> commandLines = new List<string>();

			// Empty pieces are dropped, including the one after the trailing separator and any
			// empty argument. So a;b; decodes back to a and b, and an empty string gives an empty
			// collection.
			foreach(var s in commandline.Split(';'))
			{
				if(string.IsNullOrEmpty(s) == false)
					commandLines.Add(s);
			}

			return new ReadOnlyCollection<string>(commandLines);
		}

		#endregion === Entry Point

		#region === Override Methods ===
		////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// アプリケーションアクティブ化処理
		/// </summary>
		public void Activate()
		{
			//コマンドライン起動機能に依存なしで起動するソフトのなのでチェック
			if(SingleInstanceManager.IsCommandLine == true)
			{
				//コマンドライン投げるだけプロセスの処理

				if(WindowState.Minimized != MainWindow.WindowState)
				{
					// ウィンドウが存在する
					CActivateWindow activateWindow = new CActivateWindow();
					// This is only reached when the main window is not minimized; otherwise the
					// entrance window handle is shown instead.
					activateWindow.ActiveFrontWindow(new System.Windows.Interop.WindowInteropHelper(MainWindow).Handle);
				}
				else
				{
					// ウィンドウが存在しない
					IntPtr intPtr = SingleInstanceManager.EntranceAHandle;
					if(IntPtr.Zero != intPtr)
					{
						// The entrance window is enabled just long enough to be shown normally and
						// is then disabled again, so it ends up visible but not accepting input. A
						// zero handle skips this.
						WindowManager.EnableWindow(intPtr, true);
						WindowManager.ShowWindow(intPtr, WindowManager.ShowNormal);
						WindowManager.EnableWindow(intPtr, false);
					}

				}

				// The last argument selects the case. Every case returns, so the PREM_PMB check
				// below only runs when the last argument is none of these names, as with a single
				// /IMPORTPMB argument.
				if(SingleInstanceManager.NextInstanceEventArgs.Count > 0)
				{
					// コマンドライン投げるだけプロセスがコマンドライン付きで起動してきた

					switch(SingleInstanceManager.NextInstanceEventArgs[SingleInstanceManager.NextInstanceEventArgs.Count - 1])
					{
					// In this branch, OMAKASE as the last argument ends activation with no further
					// action.
					case OMAKASE:
						return;

					case TEMUJIN:
					case POOLBAR:
						// Looks for a standard dialog-class window titled MES_TITLE. When none
						// exists, the cannot-launch-modal message is shown, and either way
						// Activate returns here.
						int nHwnd = WindowManager.FindWindow("#32770", MessageBoxManager.MES_TITLE);
						IntPtr intPtrWindow = new IntPtr(nHwnd);

						if(IntPtr.Zero == intPtrWindow)
						{
							OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_MODAL_MODE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
							return;
						}
						return;
					}
					//モーダルダイアログが開かれている時の処理
					if(string.Equals(SingleInstanceManager.NextInstanceEventArgs[0].ToUpper(), PREM_PMB))
					{
						int nHwnd = WindowManager.FindWindow("#32770", MessageBoxManager.MES_TITLE);
						IntPtr intPtrWindow = new IntPtr(nHwnd);

						if(IntPtr.Zero == intPtrWindow)
						{
							OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_MODAL_MODE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
							return;
						}
					}
				}
				else
				{
					//モーダルダイアログが開かれている時の処理
					int nHwnd = WindowManager.FindWindow("#32770", MessageBoxManager.MES_TITLE);
					// With no arguments the same dialog lookup runs, and the message is shown only
					// when no such dialog is found.
					IntPtr intPtrWindow = new IntPtr(nHwnd);

					if(IntPtr.Zero == intPtrWindow)
					{
						OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_MODAL_MODE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
						return;
					}
				}
			}
			else
			{
				// 他のランチャーから起動されるときの送ET
				Entrance entrance = Entrance.GetEntrance();
				// ResponseActive runs first in this branch, whatever the arguments are.
				entrance.ResponseActive();

				if(SingleInstanceManager.NextInstanceEventArgs.Count > 0)
				{
					// 呼出し元はPorter、Temujinどちらかの可能性が高い
					switch(SingleInstanceManager.NextInstanceEventArgs[SingleInstanceManager.NextInstanceEventArgs.Count - 1])
					{
					case TEMUJIN:
					case POOLBAR:
						{
							//ダイアログ開いている場合はエラー
							int nHwnd = WindowManager.FindWindow("#32770", MessageBoxManager.MES_TITLE);
							IntPtr intPtrWindow = new IntPtr(nHwnd);

							if(IntPtr.Zero == intPtrWindow)
							{
								OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_MODAL_MODE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
								return;
							}

							// Unlike the command-line branch, a found dialog is brought to the
							// front before returning.
							CActivateWindow activateWindow = new CActivateWindow();
							activateWindow.ActiveFrontWindow(intPtrWindow);
							return;
						}

					case OMAKASE:
						{
							//エラー
							if(ImporterStartupor.IsImporting)
							{
								// OMAKASE always ends in an error message here. IsImporting only
								// chooses which message is shown, with the Hand icon when an
								// import is running.
								OnimushaUICommon.MessageBox.Show(MessageBoxManager.OMK_CANNOT_LAUNCH_ALREADY_IMP_LAUNCHING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
								return;
							}
							else
							{
								OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
								return;
							}
						}
					}

					//モーダルダイアログが開かれている時の処理
					if(string.Equals(SingleInstanceManager.NextInstanceEventArgs[0].ToUpper(), PREM_PMB))
					{
						int nHwnd = WindowManager.FindWindow("#32770", MessageBoxManager.MES_TITLE);
						IntPtr intPtrWindow = new IntPtr(nHwnd);

						if(IntPtr.Zero == intPtrWindow)
						{
							OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_LAUNCH_MODAL_MODE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
							return;
						}

						// After the found dialog is brought forward, Activate simply ends.
						CActivateWindow activateWindow = new CActivateWindow();
						activateWindow.ActiveFrontWindow(intPtrWindow);
					}
				}
			}
		}

		#endregion === Override Methods ===

		#region Event Handlers

		/// <summary>
		/// Dispatcher例外発生時ハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		void DispatcherExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs args)
		{
			//万が一すぎない限りは出ないし、
			//ハングアップさせるよりかエラーメッセージだして続行させたいので。

			OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_UNKNOWN_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			// Marking the exception handled stops WPF from shutting the application down. Every
			// unhandled dispatcher exception gets the same generic message, and args.Exception is
			// never shown.
			args.Handled = true;
		}

		#endregion Event Handlers
	}
}
