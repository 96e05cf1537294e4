/*
 * Describes one import destination folder for data binding, with a name, a path, an icon image and
 * a watched flag, and gathers such items in an observable collection. Name, Path and Image raise
 * PropertyChanged on every assignment, while IsWatched raises it only when the value actually
 * changes. Two static helpers return the user's Pictures folder and a Videos folder derived from
 * it.
 */
using System;
using System.Collections.ObjectModel;

namespace Importer
{
    public class LoadDestinationFolder : System.ComponentModel.INotifyPropertyChanged
    {
        // フィールドの定義
        private string _name = "";
        private string _path = "";
        /// <summary>
        /// Icon shown for the folder, set only by the constructor or the Image property.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage _image;
        private bool iswatched;

        /// <summary>
        /// プロパティ変更時に発生するイベント
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更通知メソッド
        /// </summary>
        /// <param name="info">変更されたプロパティの名前</param>
        private void NotifyPropertyChanged(String info)
        {
            // The check avoids invoking the event when no binding or other handler is attached.
            if (PropertyChanged != null)
            {
                // プロパティ変更イベントを発生させる
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        // プロパティの定義
        /// <summary>
        /// アイコンプロパティ
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return _image; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _image = value;
                NotifyPropertyChanged("Image");
            }
        }

        /// <summary>
        /// フォルダ名プロパティ
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }


         /// <summary>
        /// ファイルパスプロパティ
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _path = value;
                NotifyPropertyChanged("Path");
            }
        }

        /// <summary>
        /// 監視対象プロパティ
        /// </summary>
        public bool IsWatched
        {
            get { return iswatched; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                if( iswatched != value )
                {
                    // Assigning the same value again raises no notification, so repeated sets to
                    // one state cause no refresh.
                    iswatched = value;
                    NotifyPropertyChanged("IsWatched");
                }
            }
        }

        /// <summary>
        /// インスタンスの初期化を行うコンストラクタ
        /// </summary>
        public LoadDestinationFolder(string name, string path, System.Windows.Media.Imaging.BitmapImage image)
        {
            // Fields are set directly, so constructing an instance raises no PropertyChanged.
            _name = name;
            _path = path;
            _image = image;
        }

        /// <summary>
        /// ユーザーのビデオパスを取得するヘルパーメソッド
        /// </summary>
        /// <returns>ユーザーのビデオパス</returns>
        public static string GetVideosPath()
        {
            string picturesPath = Environment.GetFolderPath(
                        Environment.SpecialFolder.MyPictures);
            // Cuts off the last path segment and appends Videos, so C:\Users\name\Pictures becomes
            // C:\Users\name\Videos. If the path has no backslash, LastIndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            int intLastIndex = picturesPath.LastIndexOf( "\\" );
            return picturesPath.Substring(0,intLastIndex) + "\\" + "Videos";
        }

        /// <summary>
        /// ユーザーのピクチャパスを取得するヘルパーメソッド
        /// </summary>
        /// <returns>ユーザーのピクチャパス</returns>
        public static string GetPicturesPath()
        {
            // Returns the MyPictures folder unchanged; GetVideosPath starts from the same value.
            return Environment.GetFolderPath(
                        Environment.SpecialFolder.MyPictures);
        }
    }

    /// <summary>
    /// LoadDestinationFolderクラスのコレクション用のクラス
    /// </summary>
    public class LoadDestinationFolders : ObservableCollection<LoadDestinationFolder>
    {
        /// <summary>
        /// インスタンスの初期化を行うコンストラクタ
        /// </summary>
        public LoadDestinationFolders() : base() { }
    }

}
