/*
 * Supplies the pieces that let a ListView show import and deletion progress. A StyleSelector picks
 * one named item style for the whole list from the special-feature flag of the first bound image
 * item. LoadDiskImportingInfo holds remaining time, image counts, progress and a thumbnail for one
 * entry, and raises a change notification from each setter so bound views refresh. FrameNum is
 * derived from the two counts. LoadDiskImportingInfos is an observable list of such entries,
 * seeded with one sample entry.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using OnimushaUICommon;


namespace Importer
{
    #region ListViewのデータソースとしてBindしたリストがその要素の変更通知を行うため
    /// <summary>
    /// ListViewのスタイル（インポート中、削除中、ファイル表示）を切り替えるStyleSelecter
    /// </summary>
    public class ListViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// The choice depends on items[0] of the parent's ItemsSource, not on the item passed in,
        /// so every row gets the same style. The container must belong to a ListView whose
        /// ItemsSource is an ObservableCollection of ImageItem holding at least one element.
        /// </summary>
        public override Style
          SelectStyle(Object item, DependencyObject container)
        {
            ListView parent = ItemsControl.ItemsControlFromItemContainer(container) as ListView;
            ObservableCollection<BDJDataCollection.ImageItem> items = parent.ItemsSource as ObservableCollection<BDJDataCollection.ImageItem>; ;
            BDJDataCollection.ImageItem imageItem = items[0];
 
            string styleName = null;
            Style itemStyle = null;
            // Returning null leaves the ListView's default item style in place.
            if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_NOT_IMPOARTING)
            {
                return null;
            }

            // Each remaining feature value maps to one resource key, e.g.
            // SPF_DISK_LOADING_NOW_MODE selects "DiskWaitingMode".
            if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DLNA_LOADING_VIEW_LIST_MODE)
            {
                styleName = "DLNAThumbnailMode";
            }
            else if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DLNA_COPY_CONTENTS_MODE)
            {
                styleName = "DiskListMode";
            }
            else if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DISK_LOADING_VIEW_LIST_MODE)
            {
                styleName = "DiskThumbnailMode";
            }
            else if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DLNA_LOADING_SELECT_LIST_MODE)
            {
                styleName = "DLNAListMode";
            }
            else if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DLNA_LOADING_NOW_MODE)
            {
                styleName = "DLNAWaitingMode";
            }
            else if (imageItem.SpecialFeatures == BDJDataCollection.SpecialFeatures.SPF_DISK_LOADING_NOW_MODE)
            {
                styleName = "DiskWaitingMode";
            }

            // FindResource searches the ListView's resource chain and throws when no resource has
            // the key; the as-cast yields null if the resource is not a Style.
            itemStyle = parent.FindResource(styleName) as Style;

            return itemStyle;
        }
    }

    #endregion

    #region ListViewのデータソースとしてBindするクラス

    #region BDJDataCollection.ImageItemがINotifyPropertyChangedを実装できないため
    class DiskImportingInfo
    {
        public DiskImportingInfo()
        {
        }
    }
    #region ビジュアルメディアデータの取込み、削除中画面用ListViewのDataSourceとしてのImageItems定義
    /// <summary>
    /// 残り時間、現在選択した画像の枚数/全体の比率とサムネイルを格納したリスト
    /// </summary>
    public class LoadDiskImportingInfos : ObservableCollection<LoadDiskImportingInfo>
    {
        /// <summary>
        /// Seeds the list with one sample entry so the collection is not empty when bound.
        /// </summary>
        public LoadDiskImportingInfos()
        {
            // sample data
            BitmapImage sampleImage = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit; the pack URI points at an
            // image compiled into the application.
            sampleImage.BeginInit();
            sampleImage.UriSource = new Uri("pack://application:,,,/icons/dragon.jpg");
            sampleImage.EndInit(); 
            // Arguments follow the constructor order: progress 6, remaining time "555", current
            // count "66", total "88", so FrameNum reads "66/88".
            Add(new LoadDiskImportingInfo(6, "555", "66", "88", sampleImage));
        }
    }
    #endregion
    /// <summary>
    /// 残り時間、現在選択した画像の枚数/全体の比率とサムネイルを格納したクラス
    /// </summary>
    public class LoadDiskImportingInfo : INotifyPropertyChanged
    {
        #region プロパティ
        /// <summary>
        /// 残り時間
        /// </summary>
        private String _RetainedTime;
        /// <summary>
        /// 現在選択した画像の枚数
        /// </summary>
        private String _CurrentImageNum;
        /// <summary>
        /// 全体の枚数
        /// </summary>
        private String _TotalImageNum;
        /// <summary>
        /// 現在終わった進捗率
        /// </summary>
        private long _CurrentImageProgress;
        /// <summary>
        /// サムネイル
        /// </summary>
        private BitmapImage _CurrentThumbnailImage;
        /// <summary>
        /// PropertyChangedイベントのデリゲート
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// プロパティの変更通知
        /// </summary>
        /// <param name="info">変更したプロパティの名称</param>
        private void NotifyPropertyChanged(String info)
        {
            // With no subscriber attached, the change is stored but no event is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// サムネイル
        /// </summary>
        public BitmapImage CurrentThumbnailImage
        {
            get { return _CurrentThumbnailImage; }
            set
            {
                _CurrentThumbnailImage = value;
                NotifyPropertyChanged("CurrentThumbnailImage");
            }
        }
        /// <summary>
        /// 現在終わった進捗率
        /// </summary>
        public long CurrentImageProgress
        {
            get { return _CurrentImageProgress; }
            set
            {
                _CurrentImageProgress = value;
                NotifyPropertyChanged("CurrentImageProgress");
            }
        }
        /// <summary>
        /// 残り時間
        /// </summary>
        public String RetainedTime
        {
            get { return _RetainedTime; }
            set
            {
                _RetainedTime = value;
                NotifyPropertyChanged("RetainedTime");
            }
        }
        /// <summary>
        /// 現在選択した画像の枚数
        /// </summary>
        public String CurrentImageNum
        {
            get { return _CurrentImageNum; }
            set
            {
                _CurrentImageNum = value;
                NotifyPropertyChanged("CurrentImageNum");
                // FrameNum is built from this value, so its change is announced too.
                NotifyPropertyChanged("FrameNum");
            }
        }
        /// <summary>
        /// 全体の枚数
        /// </summary>
        public String TotalImageNum
        {
            get { return _TotalImageNum; }
            set
            {
                _TotalImageNum = value;
                NotifyPropertyChanged("TotalImageNum");
                // FrameNum also depends on the total, so it is announced again here.
                NotifyPropertyChanged("FrameNum");
            }
        }
        /// <summary>
        /// 全体の枚数対現在選択した画像の枚数の比率
        /// </summary>
        public String FrameNum
        {
            // Computed only; the CurrentImageNum and TotalImageNum setters raise its change
            // notification. Values "3" and "10" give "3/10".
            get { return _CurrentImageNum + "/" + _TotalImageNum; }
        }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Fields are assigned directly, so construction raises no PropertyChanged events; only
        /// later changes through the properties notify bound views.
        /// </summary>
        public LoadDiskImportingInfo(long currentImageProgress, String retainedTime, String currentImageNum, String totalImageNum, BitmapImage currentThumbnailImage)
        {
            _CurrentImageProgress = currentImageProgress;
            _RetainedTime = retainedTime;
            _CurrentImageNum = currentImageNum;
            _TotalImageNum = totalImageNum;
            _CurrentThumbnailImage = currentThumbnailImage;
        }
        #endregion
    }
    #endregion

    #endregion
}
