/*
 * Builds date-named folder names and creates folders, reporting the outcome as a ResultInfo
 * instead of throwing. BuildFolderName only chooses a free name under a parent folder and creates
 * nothing. Its result fits the two-argument CreateFolder, which joins parent and name with a
 * single backslash in the same way.
 */
using System;
using System.IO;
using System.Text;

namespace Importer
{
	/// <summary>
	/// フォルダ作成クラス
	/// </summary>
	internal class FolderCreator
	{
		#region public methods

		/// <summary>
		/// フォルダ名作成
		/// </summary>
		/// <param name="parentPath">親フォルダパス</param>
		/// <returns>作成フォルダ名</returns>
		public static string BuildFolderName(string parentPath)
		{
			DateTime date = System.DateTime.Now;
			string dest_path = parentPath;

			// 日付から、YYYY-MM-DD(重複する場合は枝番付Xを付加)
			StringBuilder builder = new StringBuilder();
			// The name is the local date as a four-digit year, month and day joined by hyphens,
			// zero-padded to YYYY-MM-DD.
			builder.Append(date.Year.ToString("0000"));
			builder.Append("-");
			builder.Append(date.Month.ToString("00"));
			builder.Append("-");
			builder.Append(date.Day.ToString("00"));

			string folder_name = builder.ToString();

			// フォルダ作成してみて、存在しなかったら、それを利用。
			if(dest_path.EndsWith("\\"))
				dest_path += folder_name;
			else
				dest_path = dest_path + "\\" + folder_name;

			try
			{
				// If the date folder exists, the suffixes (1), (2) and so on are tried until a
				// free name is found. So when the date folder and its (1) variant are both taken,
				// the result is the date with (2). The loop has no upper bound, and if
				// Directory.Exists throws, the last name built is returned.
				if(Directory.Exists(dest_path))
				{
					// 存在する。このフォルダを流用しない。
					for(int nIndex = 0; ; )
					{
						nIndex++;
						// フォルダ名を組み立てる
						dest_path = parentPath;
						folder_name = builder.ToString() + "(" + nIndex + ")";
						if(dest_path.EndsWith("\\"))
							dest_path += folder_name;
						else
							dest_path = dest_path + "\\" + folder_name;
						// ディレクトリがなければループを出る
						if(!Directory.Exists(dest_path))
							break;
					}
				}
			}
			catch(Exception)
			{
				// 途中でフォルダ手動で削除等でエラーなら、今日のフォルダで頑張る
			}
			// Only the folder name is returned, not the combined path.
			return folder_name;
		}

		/// <summary>
		/// フォルダ作成
		/// </summary>
		/// <param name="path">生成するフォルダ名</param>
		/// <returns>
		/// OK					成功
		/// EXISTED				フォルダがすでに存在する
		/// UNAUTHORIZEDACCESS	アクセス権がない
		/// UNKNOW				その他のエラー
		/// </returns>
		public static ResultInfo CreateFolder(string path)
		{
			ResultInfo result = ResultInfo.UNKNOW;

			try
			{
				// A null or empty path fails Directory.Exists and then the emptiness check, so it
				// stays UNKNOW. Any exception outside the inner catch also leaves UNKNOW.
				if(!Directory.Exists(path))
				{
					if(!string.IsNullOrEmpty(path))
					{
						// フォルダを生成
						DirectoryInfo info;
						try
						{
							info = Directory.CreateDirectory(path);

							if(info.Exists)
								result = ResultInfo.OK;
						}
						catch(System.UnauthorizedAccessException)
						{
							result = ResultInfo.UNAUTHORIZEDACCESS;
						}
						catch(Exception)
						{
							result = ResultInfo.UNKNOW;
						}
					}
				}
				else
				{
					result = ResultInfo.EXISTED;
				}
			}
			catch(Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// フォルダ作成
		/// </summary>
		/// <param name="parentPath">親フォルダパス</param>
		/// <param name="folderName">作成フォルダ名</param>
		/// <returns>
		/// OK					成功
		/// EXISTED				フォルダがすでに存在する
		/// UNAUTHORIZEDACCESS	アクセス権がない
		/// UNKNOW				その他のエラー
		/// </returns>
		public static ResultInfo CreateFolder(string parentPath, string folderName)
		{
			ResultInfo result = ResultInfo.UNKNOW;

			string dest_path;

			try
			{
				if(!Directory.Exists(parentPath))
				{
					result = ResultInfo.UNKNOW;
					return result;
				}

				// Both parts are trimmed, but the separator test uses the untrimmed parent. A null
				// folderName throws inside the try and yields UNKNOW.
				if(parentPath.EndsWith("\\"))
					dest_path = parentPath.Trim() + folderName.Trim();
				else
					dest_path = parentPath.Trim() + "\\" + folderName.Trim();

				if(Directory.Exists(dest_path))
				{
					result = ResultInfo.EXISTED;
					return result;
				}
			}
			catch(Exception)
			{
				result = ResultInfo.UNKNOW;
				return result;
			}

			DirectoryInfo info;
			try
			{
				// Creation failures are split into UNAUTHORIZEDACCESS for access errors and UNKNOW
				// for everything else. OK is returned only when the returned info reports that the
				// folder exists.
				info = Directory.CreateDirectory(dest_path);

				if(info.Exists)
					result = ResultInfo.OK;
			}
			catch(System.UnauthorizedAccessException)
			{
				result = ResultInfo.UNAUTHORIZEDACCESS;
			}
			catch(Exception)
			{
				result = ResultInfo.UNKNOW;
			}

			return result;
		}

		#endregion
	}
}
