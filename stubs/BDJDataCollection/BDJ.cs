// Stand-in for the maker's BDJDataCollection assembly: the list rows the disc and DLNA windows bind to,
// and the BD-J play-list parser. Parsing a BD-J disc is not rebuilt: the parser answers that a disc has
// no BD-J data, so the windows take their normal (one row per content) path. See README, "Stubs".
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace BDJDataCollection
{
    /// <summary>
    /// How a list row is shown. The windows use three sets of names for it: SF_* (disc window and its
    /// XAML), Thumbnail/List/Detail/Wait (DLNA window) and SPF_* (the unused item style selector). Names
    /// that mean the same view share a value.
    /// </summary>
    public enum SpecialFeatures
    {
        SF_THUMBNAIL = 0,
        SF_LIST = 1,
        SF_DETAIL = 2,
        SF_READING = 3,
        Thumbnail = SF_THUMBNAIL,
        List = SF_LIST,
        Detail = SF_DETAIL,
        Wait = SF_READING,
        SPF_NOT_IMPOARTING = 4,
        SPF_DLNA_LOADING_VIEW_LIST_MODE,
        SPF_DLNA_COPY_CONTENTS_MODE,
        SPF_DISK_LOADING_VIEW_LIST_MODE,
        SPF_DLNA_LOADING_SELECT_LIST_MODE,
        SPF_DLNA_LOADING_NOW_MODE,
        SPF_DISK_LOADING_NOW_MODE
    }

    /// <summary>Whether a DLNA row shows its duration (used as text).</summary>
    public enum DurationVisibility { Visible, Collapsed }

    /// <summary>One row of a content list; raises change notice for every property, as the windows change rows after binding.</summary>
    public class ImageItem : INotifyPropertyChanged
    {
        private string title, duration, inTimes, date, imagePath, type, url, objectID, passWord;
        private string startDateTime, endDateTime, startMargin, stopMargin, referenceDateTime, dlnaDurationVisibility;
        private bool status, questionMarkVisible, blackBackgroundConverter;
        private int currentIndex, videoTitle, videoChapter;
        private long size;
        private SpecialFeatures specialFeatures;
        private ImageSource images;

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Title { get { return title; } set { Set(ref title, value); } }
        public bool Status { get { return status; } set { Set(ref status, value); } }
        public int CurrentIndex { get { return currentIndex; } set { Set(ref currentIndex, value); } }
        public SpecialFeatures SpecialFeatures { get { return specialFeatures; } set { Set(ref specialFeatures, value); } }
        public string Duration { get { return duration; } set { Set(ref duration, value); } }
        public string InTimes { get { return inTimes; } set { Set(ref inTimes, value); } }
        public long Size { get { return size; } set { Set(ref size, value); } }
        public string Date { get { return date; } set { Set(ref date, value); } }
        public int VideoTitle { get { return videoTitle; } set { Set(ref videoTitle, value); } }
        public int VideoChapter { get { return videoChapter; } set { Set(ref videoChapter, value); } }
        public ImageSource Images { get { return images; } set { Set(ref images, value); } }
        public bool QuestionMarkVisible { get { return questionMarkVisible; } set { Set(ref questionMarkVisible, value); } }
        public bool BlackBackgroundConverter { get { return blackBackgroundConverter; } set { Set(ref blackBackgroundConverter, value); } }
        public string ImagePath { get { return imagePath; } set { Set(ref imagePath, value); } }
        public string Type { get { return type; } set { Set(ref type, value); } }
        public string URL { get { return url; } set { Set(ref url, value); } }
        public string ObjectID { get { return objectID; } set { Set(ref objectID, value); } }
        public string PassWord { get { return passWord; } set { Set(ref passWord, value); } }
        public string StartDateTime { get { return startDateTime; } set { Set(ref startDateTime, value); } }
        public string EndDateTime { get { return endDateTime; } set { Set(ref endDateTime, value); } }
        public string StartMargin { get { return startMargin; } set { Set(ref startMargin, value); } }
        public string StopMargin { get { return stopMargin; } set { Set(ref stopMargin, value); } }
        public string ReferenceDateTime { get { return referenceDateTime; } set { Set(ref referenceDateTime, value); } }
        public string DLNADurationVisibility { get { return dlnaDurationVisibility; } set { Set(ref dlnaDurationVisibility, value); } }
    }

    /// <summary>The bindable list of rows.</summary>
    public class ImageList : ObservableCollection<ImageItem>
    {
    }

    /// <summary>A BD-J play unit: the group a content belongs to.</summary>
    public class PlayUnit
    {
        public int ID { get; set; }
    }

    /// <summary>One file (content) of a BD-J play unit.</summary>
    public class Content
    {
        public int ID { get; set; }
        public PlayUnit Parent { get; set; }
        public int EssentialListIndex { get; set; }
        public uint Title { get; set; }
        public uint Chapter { get; set; }
        public long Size { get; set; }
        public long Duration { get; set; }
        public string InTimes { get; set; }
        public string ImagePath { get; set; }
    }

    /// <summary>
    /// The BD-J play-list parser. Reading BD-J data is not rebuilt: every disc is answered as having
    /// none, so no play unit, content or row is ever made here.
    /// </summary>
    public class BDJXmlParser
    {
        public static bool IsExist(string drive) { return false; }

        public bool InitializeParser(string drive) { return false; }

        public void CreatePlayUnits() { }

        public void SetInnerImageList(ImageList list) { }

        public void UpdatePlayUnits() { }

        public bool GetPlayUnitKeyValue(ref List<KeyValuePair<int, int>> playUnits) { return false; }

        public List<Content> GetMarkedContents(ImageList marked) { return new List<Content>(); }

        public ImageItem UpdateAllList(Content content, SpecialFeatures mode) { return null; }

        public bool IsNewPlayUnit() { return false; }

        public List<Content> GetSelectedContentsByUnitID(int unitID) { return new List<Content>(); }

        public ImageItem GetImageItemByEssentialInex(int index) { return null; }
    }
}
