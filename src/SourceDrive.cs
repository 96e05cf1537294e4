/*
 * Holds one source drive for data binding: its drive name, volume label, camera type, the count
 * and total size of its files, and the count and size of the files currently selected from it.
 * SourceDrives is the observable collection of such entries. Drive, DriveVolumn, FileCounts and
 * FileTotalSize raise PropertyChanged on every assignment. Camera_Type and the two filtered values
 * are plain stores and raise nothing, so bound views do not refresh when they change.
 */
using System;
using System.Collections.ObjectModel;


namespace Importer
{
    /// <summary>
    /// ソースドライブの構造体クラス
    /// </summary>
    public class SourceDrive : System.ComponentModel.INotifyPropertyChanged
    {
        // フィールドの定義
        private string _driveVolumn;
        private string _drive;
        /// <summary>
        /// Totals for the whole drive; the filtered pair below covers only the selected files.
        /// </summary>
        private ulong fileCounts;
        private ulong fileTotalSize;
        private ulong filteredFileCount;
        private ulong filteredFileTotalSize;

        private ImporterWrapper.CameraType cameraType;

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
            if (PropertyChanged != null)
            {
                // プロパティ変更イベントを発生させる
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// カメラタイプ判定プロパティ
        /// </summary>
        public ImporterWrapper.CameraType Camera_Type
        {
            get { return cameraType; }
            set
            {
                // No notification here, unlike Drive, so a binding on Camera_Type keeps showing
                // its old value after a change.
                cameraType = value;
            }
        }

        // プロパティの定義
        /// <summary>
        /// ドライブ名プロパティ
        /// </summary>
        public string Drive
        {
            get { return _drive; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _drive = value;
                // Raised even when the new value equals the old one.
                NotifyPropertyChanged("Drive");
            }
        }

        /// <summary>
        /// ドライブボリュームプロパティ
        /// </summary>
        public string DriveVolumn
        {
            get { return _driveVolumn; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _driveVolumn = value;
                NotifyPropertyChanged("DriveVolumn");
            }
        }

        /// <summary>
        /// ファイルカウントプロパティ
        /// </summary>
        public ulong FileCounts
        {
            get { return fileCounts; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                fileCounts = value;
                NotifyPropertyChanged("FileCounts");
            }
        }

        /// <summary>
        /// ファイル総サイズプロパティ
        /// </summary>
        public ulong FileTotalSize
        {
            get { return fileTotalSize; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                fileTotalSize = value;
                NotifyPropertyChanged("FileTotalSize");
            }
        }

        /// <summary>
        /// ソース選択中のファイル数
        /// </summary>
        public ulong FilteredFileCounts
        {
            get {
                return filteredFileCount;
            }
            set
            {
                // Plain assignment; anything that shows this count has to read it again itself.
                filteredFileCount = value;
            }
        }

        /// <summary>
        /// ソース選択中のトータルのファイルサイズ
        /// </summary>
        public ulong FilteredFileTotalSize
        {
            get
            {
                return filteredFileTotalSize;
            }
            set
            {
                filteredFileTotalSize = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: null strings, zero counts and sizes, and the zero
        /// value of CameraType.
        /// </summary>
        public SourceDrive()
        {
        }
    }

    /// <summary>
    /// SourceDriveクラスのコレクション用のクラス
    /// </summary>
    public class SourceDrives : System.Collections.ObjectModel.ObservableCollection<SourceDrive>
    {
        /// <summary>
        /// インスタンスの初期化を行うコンストラクタ
        /// </summary>
        public SourceDrives() : base() { }
    }
}
