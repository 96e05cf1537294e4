/*
 * Tracks a selected file count, a total file count and a selected byte size, and raises
 * PropertyChanged so bound UI can refresh. Each of the three setters ignores an unchanged value;
 * otherwise it stores the value, notifies, then rebuilds Briefing from a localized template.
 * Briefing notifies only when its text differs. The constructor needs Application.Current to be
 * running and a "StringLoaderKey" resource to be present.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows;

namespace Importer
{
    //@brief ダイアログ下部の選択ファイル数、容量を表す
    public class SelectedMediaInfos : INotifyPropertyChanged
    {
        StringLoader stringLoader = null;
        private PropertyChangedEventHandler propertyChangedHandler;
        public SelectedMediaInfos()
        {
            // The casts throw if the resource is missing or is not an ObjectDataProvider wrapping
            // a StringLoader.
            stringLoader = (StringLoader)((ObjectDataProvider)Application.Current.Resources["StringLoaderKey"]).Data;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyChangedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyChangedHandler -= value;
            }
        }

        public void OnNotifyPropertyChanged(string info)
        {
            // With no subscribers, nothing is raised.
            if (propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Key passed to the StringLoader to fetch the Briefing format template.
        /// </summary>
        String SELECTED_FILE_SUM = "IMP_DI-01A_RES_6";
        //@brief　ファイル総数
        private int totalNum;
        public int TotalNum
        {
            get { return totalNum; }
            set
            {
                if (totalNum != value)
                {
                    totalNum = value;
                    // The property notification comes before the Briefing notification, so
                    // listeners see the raw value first.
                    this.OnNotifyPropertyChanged("TotalNum");
                    this.Briefing = string.Format(stringLoader.GetString(SELECTED_FILE_SUM), selectedNum, totalNum, selectedSize);
                }
            }
        }

        //@brief　選択中のファイル数
        private int selectedNum;
        public int SelectedNum
        {
            get { return selectedNum; }
            set
            {
                if (selectedNum != value)
                {
                    selectedNum = value;
                    this.OnNotifyPropertyChanged("SelectedNum");
                    // Briefing is rebuilt whenever any of the three values changes. The format
                    // string receives selected count as {0}, total as {1} and size as {2}.
                    this.Briefing = string.Format(stringLoader.GetString(SELECTED_FILE_SUM), selectedNum, totalNum, selectedSize);
                }
            }
        }

        //@brief　選択中のファイルの容量
        private long selectedSize;
        public long SelectedSize
        {
            get { return selectedSize; }
            set
            {
                if (selectedSize != value)
                {
                    selectedSize = value;
                    this.OnNotifyPropertyChanged("SelectedSize");
                    // For example, selectedNum 3, totalNum 10 and selectedSize 2048 format the
                    // template with 3, 10 and 2048; the size is passed as a raw long.
                    this.Briefing = string.Format(stringLoader.GetString(SELECTED_FILE_SUM), selectedNum, totalNum, selectedSize);
                }
            }
        }

        private String briefing;
        public String Briefing
        {
            get { return briefing; }
            set
            {
                // Comparing by string value means a rebuild that yields the same text raises no
                // Briefing notification.
                if (briefing != value)
                {
                    briefing = value;
                    this.OnNotifyPropertyChanged("Briefing");
                }
            }
        }
    }
}
