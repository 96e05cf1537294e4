/*
 * Asks the user to confirm a cancel during import and whether the files already imported should be
 * kept, remembering that choice per module in the registry. The module name given to the
 * constructor picks which registry section Loaded reads to preset the check box and which section
 * OK writes back. OK stores 1 or 0, passes the choice to the progress window given through
 * SetImporting and closes with DialogResult true; Cancel and any other way of closing give false.
 * IsClosed tells OnClosing whether a button has already set the result.
 */
using System.Windows;
using System.Resources;
using OnimushaUICommon;
using Importer;

namespace Importer
{
	/// <summary>
	/// MesIsSureDeleteFromDrive.xaml の相互作用ロジック
	/// </summary>
	public partial class MesIsSureDeleteFromDrive : Window
	{
		#region 定数
		/// <summary>
		/// Title and message keys name the same string resource; they are looked up through
		/// stringLoader once the window has loaded.
		/// </summary>
		private const string TITLE_TEXT   = "IMP_IM-MES5_RES_1";
		private const string MES_TITLE    = "IMP_IM-MES5_RES_1";
		private const string MES_CANCEL   = "IMP_MES_IMPORT_CANCEL";
		#endregion

		#region メンバー変数
		private StringLoader stringLoader;

		/// <summary>
		/// Progress window that receives the user's choice; assigned only through SetImporting and
		/// may stay null, in which case OK only writes the registry.
		/// </summary>
		private DiskImportingProgressUI progressImport;
		/// <summary>
		/// Module name as text, such as "HDD" or "Disc", matched by the switch statements in Loaded
		/// and btnOK_Click.
		/// </summary>
		private string strOnimushaModule;

		/// <summary>
		/// Set by both buttons before they assign DialogResult, so OnClosing knows the result is
		/// already chosen.
		/// </summary>
		private bool IsClosed;
		#endregion

		#region プロパティ
		///=================================================================================
		/// <summary>
		/// 取り込んだファイルを残すかどうかのプロパティ。
		/// </summary>
		///=================================================================================
		public bool LeaveContentsWhenCancel
		{
			get
			{
				// True only for the stored value 1; 0 or any other number reads as false.
				if (m_IsLeaveContentsWhenCancel == 1)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Starts at 1, so files are kept when no registry value exists or the module is not one of
		/// the four handled ones.
		/// </summary>
		private int m_IsLeaveContentsWhenCancel = 1;
		#endregion
		
		///=================================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="onimushaModule">オニムーシャ内の行動</param>
		///=================================================================================
		public MesIsSureDeleteFromDrive(OnimushaModule onimushaModule)
		{
			InitializeComponent();

			// The result is ignored; if the icon cannot be loaded the image stays empty.
			LoadWarningIcon();

			strOnimushaModule = onimushaModule.ToString();
		}
		
		///=================================================================================
		/// <summary>
		/// 確認画像を読み込みます
		/// </summary>
		/// <returns>画像を読み込んだかどうか</returns>
		///=================================================================================
		private bool LoadWarningIcon()
		{
			// Converts the system warning icon to a WPF image; the GDI bitmap is disposed once
			// converted, and any failure returns false.
			try
			{
				//使用する画像の取得
				System.Drawing.Bitmap warningSystemIcons
					= System.Drawing.SystemIcons.Warning.ToBitmap();
				System.Windows.Media.Imaging.BitmapImage warningSystemIconsImage
					= FolderSelector.ExtractIcons.GetBitmap(warningSystemIcons);
				warningSystemIcons.Dispose();

				imgWarning.Source = warningSystemIconsImage;

				return true;
			}
			catch
			{
				return false;
			}
		}
		
		///=================================================================================
		/// <summary>
		/// Form読み込み直後に実行される処理.
		/// </summary>
		///=================================================================================
		private void MesIsSureDeleteFromDrive_Loaded(object sender, RoutedEventArgs e)
		{
			//言語情報を取得。
			//既存リソースからリソースを取得。
			//既存リソースに存在しない場合はファイルを検索して挿入する。
			stringLoader = (Application.Current.Resources["StringLoaderKey"] as System.Windows.Data.ObjectDataProvider).Data as StringLoader;

			//タイトルの設定
			Title = stringLoader.GetString(TITLE_TEXT);

			//前回使用時の状態から、「取り込んだファイルを残す」のチェク状態を決定
			string historyIsLeaveContentsWhenCancelString = null;

			// Only HDD, Disc, Still and DLNA have a stored setting; other modules keep the default
			// of 1.
			switch (strOnimushaModule)
			{
				case "HDD":
					historyIsLeaveContentsWhenCancelString = RegisterEditor.Read(
						OnimushaType.IMPORTER, OnimushaModule.HDD, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
					break;
				case "Disc":
					historyIsLeaveContentsWhenCancelString = RegisterEditor.Read(
						OnimushaType.IMPORTER, OnimushaModule.Disc, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
					break;
				case "Still":
					historyIsLeaveContentsWhenCancelString = RegisterEditor.Read(
						OnimushaType.IMPORTER, OnimushaModule.Still, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
					break;
				case "DLNA":
					historyIsLeaveContentsWhenCancelString = RegisterEditor.Read(
						OnimushaType.IMPORTER, OnimushaModule.DLNA, DiskRegisterItem.LeaveContentsWhenCancel.ToString());
					break;
				default:
					historyIsLeaveContentsWhenCancelString = null;
					break;
			}

			//String型からInt型に変換する。
			if (historyIsLeaveContentsWhenCancelString != null)
			{
				// A stored value that is not an integer makes int.Parse throw out of this handler.
				m_IsLeaveContentsWhenCancel = int.Parse(historyIsLeaveContentsWhenCancelString);
			}

			//前回の状態で設定する
			if (m_IsLeaveContentsWhenCancel == 1)
			{
				chkLeaveImportedFiles.IsChecked = true;
			}
			else
			{
				chkLeaveImportedFiles.IsChecked = false;
			}
		}

		///=================================================================================
		/// <summary>
		/// FormがCloseされる直前の処理.
		/// </summary>
		///=================================================================================
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Closing by other means than the buttons, such as the title-bar close, counts as a
			// cancel.
			if (!IsClosed)
			{
				DialogResult = false;
			}
		}

		///=================================================================================
		/// <summary>
		/// Formが閉じられた直後の処理.
		/// </summary>
		///=================================================================================
		private void MesIsSureDeleteFromDrive_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		public void SetImporting(DiskImportingProgressUI progressImport)
		{
			// Only the first non-null window is kept; later calls cannot replace it.
			if (this.progressImport == null)
			{
				this.progressImport = progressImport;
			}
		}

		///=================================================================================
		/// <summary>
		/// OKボタンを押したときの処理.
		/// </summary>
		///=================================================================================
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			//「取り込んだファイルを残す」　にチェックを入れていた場合はレジストリを更新
			if (chkLeaveImportedFiles.IsChecked == true)
			{
				m_IsLeaveContentsWhenCancel = 1;
				if (progressImport != null)
				{
					progressImport.IsLeaveContentsWhenCancel = true;
				}
			}
			else //チェックなし/ロードしていない場合はレジストリを更新
			{
				m_IsLeaveContentsWhenCancel = 0;
				if (progressImport != null)
				{
					progressImport.IsLeaveContentsWhenCancel = false;
				}
			}

			// Set before DialogResult, because assigning DialogResult closes the window and runs
			// OnClosing, which would otherwise set the result back to false.
			IsClosed = true;

			// For a module outside these four, nothing is written and DialogResult is not
			// assigned, so the window stays open.
			switch(strOnimushaModule)
			{
				case "HDD":
					RegisterEditor.Write(
						OnimushaType.IMPORTER, OnimushaModule.HDD,
						DiskRegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
					DialogResult = true;
					break;
				case "Disc":
					RegisterEditor.Write(
						OnimushaType.IMPORTER, OnimushaModule.Disc,
						DiskRegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
					DialogResult = true;
					break;
				case "Still":
					RegisterEditor.Write(
						OnimushaType.IMPORTER, OnimushaModule.Still,
						DCFRegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
					DialogResult = true;
					break;
				case "DLNA":
					RegisterEditor.Write(
						OnimushaType.IMPORTER, OnimushaModule.DLNA,
						DLNARegisterItem.LeaveContentsWhenCancel.ToString(), m_IsLeaveContentsWhenCancel);
					DialogResult = true;
					break;
			}
		}

		///=================================================================================
		/// <summary>
		/// キャンセルボタンを押した時の処理
		/// </summary>
		///=================================================================================
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Set first, so OnClosing leaves the false result as it is.
			IsClosed = true;
			DialogResult = false;
		}
	}
}
