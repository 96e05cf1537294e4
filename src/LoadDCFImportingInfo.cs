/*
 * Holds the state of an import progress display as bindable properties: a thumbnail bitmap, a
 * retained time, current and total image counts and a frame number, the last four as strings. Each
 * setter stores the value and then raises PropertyChanged with the property's name, so bound views
 * refresh. LoadDCFImportingInfos is an observable list of these entries that starts with one entry
 * built from fixed values and an image from the application's resources.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Importer
{
    class DCFImportingInfo
    {
        public DCFImportingInfo() { }
    }

    public class LoadDCFImportingInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; the name passed must match the
        /// property name exactly or bindings will not refresh.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        // image
        BitmapSource _CurrentThumbnailImage;
        public BitmapSource CurrentThumbnailImage
        {
            get { return _CurrentThumbnailImage; }
            set
            {
                _CurrentThumbnailImage = value;
                NotifyPropertyChanged("CurrentThumbnailImage");
            }
        }

        string _RetainedTime = string.Empty;
        public string RetainedTime
        {
            get { return _RetainedTime; }
            set
            {
                _RetainedTime = value;
                NotifyPropertyChanged("RetainedTime");
            }
        }

        /// <summary>
        /// The counts start as the text "0" rather than empty, so a bound view shows zero before
        /// any update.
        /// </summary>
        private string _CurrentImageNum = "0";
        public string CurrentImageNum
        {
            get { return _CurrentImageNum; }
            set
            {
                _CurrentImageNum = value;
                NotifyPropertyChanged("CurrentImageNum");
            }
        }

        private string _TotalImageNum = "0";
        public string TotalImageNum
        {
            get { return _TotalImageNum; }
            set
            {
                _TotalImageNum = value;
                NotifyPropertyChanged("TotalImageNum");
            }
        }

        /// <summary>
        /// The backing field of FrameNum, which raises notification under "FrameNum".
        /// </summary>
        private string frameNum = string.Empty;
        public string FrameNum
        {
            get { return frameNum; }
            set { frameNum = value; NotifyPropertyChanged("FrameNum"); }
        }

        public LoadDCFImportingInfo() { }

        /// <summary>
        /// Assigns through the properties, so each assignment raises its own change notification;
        /// the BitmapImage is stored as a BitmapSource.
        /// </summary>
        public LoadDCFImportingInfo(string retainedTime, string currentImageNum, string totalImageNum, BitmapImage thumbnailImage)
        {
            RetainedTime = retainedTime;
            CurrentImageNum = currentImageNum;
            TotalImageNum = totalImageNum;
            CurrentThumbnailImage = thumbnailImage;
        }
    }

    public class LoadDCFImportingInfos : ObservableCollection<LoadDCFImportingInfo>
    {
        public LoadDCFImportingInfos()
        {
            // UriSource must be set between BeginInit and EndInit; the pack URI points at
            // icons/dragon.jpg inside the application's own resources.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("pack://application:,,,/icons/dragon.jpg");
            bitmap.EndInit();

            this.Add(new LoadDCFImportingInfo("555", "66", "88", bitmap));
        }
    }
}
