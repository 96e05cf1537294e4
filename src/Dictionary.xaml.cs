using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

using UICommon;

namespace Importer
{
	/// <summary>
	/// OmakasePlayer表示用辞書クラス
	/// </summary>
	public partial class Dictionary : ResourceDictionary
	{
		/// <summary>
		/// 文字列情報処理クラス
		/// </summary>
		private StringLoader stringLoader;

		/// <summary>
		/// Dictionaryコンストラクタ
		/// </summary>
		public Dictionary()
		{
			//初期化
			InitializeComponent();
			// Expects StringLoaderKey to be an ObjectDataProvider in the application resources; if
			// it is missing, constructing this dictionary throws.
			stringLoader = (StringLoader)((ObjectDataProvider)Application.Current.Resources["StringLoaderKey"]).Data;
		}
	}

	/// <summary>
	/// 時間変換クラス（秒→時・分・秒）
	/// </summary>
	internal class Second2MinSec : IValueConverter
	{
		#region IValueConverter メンバ

		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力秒</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>変換後のパラメータ</returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// "-1" is checked before parsing and shows as an unknown duration.
			if ( ( string )value == "-1" )
			{
				return "--:--:--";
			}

			if ( ( string )value == null || ( string )value == "" )
			{
				return "00:00:00";
			}

			// Throws on text that is not numeric. Negative values show their magnitude, e.g. 3725
			// and -3725 both become "01:02:05".
			int sec = int.Parse( value.ToString() );

			if ( sec < 0 )
			{
				sec = sec * -1;
			}

			// Hours are not wrapped at 24; for example 90000 seconds gives "25:00:00".
			int hour = sec / 3600;
			sec = sec - hour * 3600;
			int minute = sec / 60;
			sec = sec - minute * 60;

			return hour.ToString( "00" ) + ":" + minute.ToString( "00" ) + ":" + sec.ToString( "00" );
		}
		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力値</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>戻り値</returns>
		/// <remarks>今のところ、何もしない</remarks>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// 時間変換クラス（ミリ秒→時・分・秒）
	/// </summary>
	internal class MSecond2MinSec: IValueConverter
	{
		#region IValueConverter メンバ

		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力ミリ秒</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>変換後のパラメータ</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// There is no "-1" marker here, so -1 ms divides to 0 and shows "00:00:00".
			if ((string)value == null || (string)value == "")
			{
				return "00:00:00";
			}

			int sec = int.Parse(value.ToString());

			// Integer division truncates, so 1999 ms shows as 1 second.
			sec = sec / 1000;

			if (sec < 0)
			{
				sec = sec * -1;
			}

			int hour = sec / 3600;
			sec = sec - hour * 3600;
			int minute = sec / 60;
			sec = sec - minute * 60;

			return hour.ToString("00") + ":" + minute.ToString("00") + ":" + sec.ToString("00");
		}
		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力値</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>戻り値</returns>
		/// <remarks>今のところ、何もしない</remarks>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// 時間変換クラス（文字列→日付型）
	/// </summary>
	class DateTimeConverter : IValueConverter
	{
		#region IValueConverter メンバ

		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力値</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>変換後の値</returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			//引数を代入
			string dateText = ( string )value;

			try
			{
				//nullでなければ
				if ( !string.IsNullOrEmpty( dateText ) )
				{
					//空白を"/"に置換
					dateText = dateText.Trim().Replace( ' ', '/' );
					// Spaces and colons both become separators, so "2010/08/25 14:30" splits into
					// five fields: 2010, 8, 25, 14, 30.
					dateText = dateText.Replace( ':', '/' );
					//日時情報を分割
					Array fields;
					// Fields beyond the fifth, such as seconds, are ignored; fewer than five
					// fields gives an empty string.
					fields = dateText.Split( '/' );
					//5項目あれば
					if ( 5 <= fields.Length )
					{
						//日付データに変換
						DateTime dt = new DateTime(
							int.Parse( fields.GetValue( 0 ).ToString() ),
							int.Parse( fields.GetValue( 1 ).ToString() ),
							int.Parse( fields.GetValue( 2 ).ToString() ),
							int.Parse( fields.GetValue( 3 ).ToString() ),
							int.Parse( fields.GetValue( 4 ).ToString() ),
							0 );
						// 文字に戻して返す
						return dt.ToString( "g" );
					}
					// Out-of-range parts make the DateTime constructor throw, and the catch block
					// then returns an empty string.
					return string.Empty;
				}
				else
				{
					//空文字を返す
					return string.Empty;
				}
			}
			catch ( Exception )
			{
				//空文字を返す
				return string.Empty;
			}
		}
		/// <summary>
		/// 値の変換クラス
		/// </summary>
		/// <param name="value">入力値</param>
		/// <param name="targetType">出力の型</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>戻り値</returns>
		/// <remarks>今のところ、何もしない</remarks>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// リソースローダークラス
	/// </summary>
	internal class StringLoader
	{
		/// <summary>
		/// リソースマネージャオブジェクト
		/// </summary>
		private System.Resources.ResourceManager myResourceManager;
		/// <summary>
		/// カルチャオブジェクト
		/// </summary>
		private System.Globalization.CultureInfo myCultureInfo;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StringLoader()
		{
			// Reads Importer.*.resources files from the StringTables folder beside the executable.
			myResourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager( "Importer", System.AppDomain.CurrentDomain.BaseDirectory + "StringTables",null );
			myCultureInfo = UICommon.Localize.GetCultureInfo();
		}
		/// <summary>
		/// 文字列を返すメソッド
		/// </summary>
		/// <param name="param">テーブルで使用する名前</param>
		/// <returns>文字列</returns>
		public string GetString( string param )
		{
			// Returns null for an unknown key; a culture without its own table falls back to the
			// neutral resources.
			return myResourceManager.GetString( param, myCultureInfo );
		}
		/// <summary>
		/// リソースローダークラスを返すプロパティ
		/// </summary>
		public StringLoader GetStringLoader
		{
			get
			{
				// Exposes this instance so bindings through the ObjectDataProvider can reach
				// GetString.
				return this;
			}
		}
	}
}
