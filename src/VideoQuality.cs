/*
 * Pairs a display name with an unsigned numeric value for data binding, and VideoQualitys gathers
 * such pairs in an observable collection. Both properties raise PropertyChanged on every
 * assignment, whether or not the value changed.
 */
using System;
using System.Collections.ObjectModel;

namespace Importer
{
    /// <summary>
    /// 録画品質の構造体クラス
    /// </summary>
    public class VideoQuality : System.ComponentModel.INotifyPropertyChanged
    {
        // フィールドの定義
        private string _name;
        /// <summary>
        /// Unsigned, so the range starts at zero; a new instance holds 0 and a null name until they
        /// are set.
        /// </summary>
        private uint _value;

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

        // プロパティの定義
        /// <summary>
        /// 名称プロパティ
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
        /// 値プロパティ
        /// </summary>
        public uint Value
        {
            get { return _value; }
            set
            {
                // プロパティが変更される場合はイベントを発行する
                _value = value;
                // Notifies under the exact property name Value, which a binding path must match.
                NotifyPropertyChanged("Value");
            }
        }
    }

    /// <summary>
    /// VideoQualityクラスのコレクション用のクラス
    /// </summary>
    public class VideoQualitys : ObservableCollection<VideoQuality>
    {
        /// <summary>
        /// インスタンスの初期化を行うコンストラクタ
        /// </summary>
        public VideoQualitys() : base() { }
    }
}
