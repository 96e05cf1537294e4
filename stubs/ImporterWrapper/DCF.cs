// Stand-in for the maker's ImporterWrapper assembly: the memory-card engine. See README, "Stubs".
// A card is a drive of this PC that holds a DCIM folder. Its photos and movies are copied with System.IO
// on a worker thread, and the windows are told through IDCFCallback. The files imported before are listed,
// one path a line relative to the card's root, in IMPORTED.TXT at the card's root (an optical drive's
// record is kept on this PC, see RecordPath). A camera given by a device id (WIA) has no stand-in
// device: it is reported as no drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImporterWrapper
{
    public enum CameraType { CAMERA_UNKNOWN, CAMERA_NEX_VG20 }

    /// <summary>What the memory-card engine tells a window.</summary>
    public interface IDCFCallback
    {
        void OnNotifyStatus(UPDATEINFOTYPE type, string fileName, ERRORTYPE error);
        void OnNotifyStatus(UPDATEINFOTYPE type, ERRORTYPE error);
        void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInTime percentage, ERRORTYPE error);
        void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInfo progressInfo);
        void OnNotifyStatus(stopProgram status);
        void OnNotifyStatus(UPDATEINFOTYPE type, CopyFileInfo copyFileInfo, ERRORTYPE error);
    }

    /// <summary>What to import and where: set by the window before the copy starts.</summary>
    public class InitInfo
    {
        public string sourceDrive;
        public string destDir;
        public bool removeImportedContents;
        public bool leaveContentsWhenCancel;
        public bool notduplicates;
        /// <summary>Plain hard disk only: the movies to copy (see CIUnKnownImporterWrapper).</summary>
        public ArrayList fileList;
        /// <summary>Plain hard disk only: copy all the disk's photos as well.</summary>
        public bool importpicture;
    }

    /// <summary>A card: its drive ("E:"), label, and the count and size of all its files and of those not imported before.</summary>
    public struct DriveContentsInfo
    {
        public string drive;
        public string dirveVolumn;
        public ulong fileCounts;
        public ulong fileTotalSize;
        public ulong filteredFileCounts;
        public ulong filteredTotalSize;
        public CameraType cameraType;
    }

    /// <summary>Remaining seconds, files done / total, and percent (0-100 for deleting).</summary>
    public class ProgressInfo
    {
        public uint remainedTime;
        public uint passedCounts;
        public uint totalCounts;
        public uint percentage;
    }

    /// <summary>Copy progress: per-mille of the bytes, and the file being copied / total.</summary>
    public class ProgressInTime
    {
        public uint percentage;
        public uint passedCounts;
        public uint totalCounts;
    }

    /// <summary>The files the engine handles, and the record of those imported before.</summary>
    public static class DCFFiles
    {
        public const string RecordName = "IMPORTED.TXT";
        private static readonly string[] photos = { ".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".gif" };
        private static readonly string[] movies = { ".mp4", ".m4v", ".mov", ".avi", ".mts", ".m2ts", ".mpg", ".mpeg", ".mod", ".tod", ".wmv", ".3gp" };

        public static bool IsPhoto(string path) { return photos.Contains(Path.GetExtension(path).ToLowerInvariant()); }

        public static bool IsMovie(string path) { return movies.Contains(Path.GetExtension(path).ToLowerInvariant()); }

        public static bool IsMedia(string path) { return IsPhoto(path) || IsMovie(path); }

        /// <summary>The files under root of the given kind, in ordinal path order; unreadable folders are skipped.</summary>
        public static List<string> Find(string root, Func<string, bool> kind)
        {
            List<string> found = new List<string>();
            Stack<string> folders = new Stack<string>();
            folders.Push(root);
            while (folders.Count > 0)
            {
                string folder = folders.Pop();
                try
                {
                    found.AddRange(Directory.GetFiles(folder).Where(kind));
                    foreach (string sub in Directory.GetDirectories(folder))
                    {
                        folders.Push(sub);
                    }
                }
                catch (Exception)
                {
                }
            }
            found.Sort(StringComparer.OrdinalIgnoreCase);
            return found;
        }

        /// <summary>The drive root ("E:\") of a drive name such as "E:" or "E:\"; null for anything else.</summary>
        public static string Root(string drive)
        {
            return drive != null && Regex.IsMatch(drive, "^[a-zA-Z]:\\\\*$") ? drive.Substring(0, 1).ToUpperInvariant() + ":\\" : null;
        }

        /// <summary>
        /// Where a drive's record is kept: at its root, or, for an optical drive, which cannot be written, in
        /// this PC's local application data under Importer\Records, one file per volume named by its label and
        /// total size.
        /// </summary>
        private static string RecordPath(string root)
        {
            try
            {
                DriveInfo volume = new DriveInfo(root);
                if (volume.DriveType == DriveType.CDRom)
                {
                    string name = volume.VolumeLabel + "_" + volume.TotalSize + ".txt";
                    name = string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Importer", "Records", name);
                }
            }
            catch (Exception)
            {
            }
            return Path.Combine(root, RecordName);
        }

        public static HashSet<string> ReadRecord(string root)
        {
            HashSet<string> record = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string path = RecordPath(root);
                if (File.Exists(path))
                {
                    record.UnionWith(File.ReadAllLines(path));
                }
            }
            catch (Exception)
            {
            }
            return record;
        }

        /// <summary>Adds files (full paths under root) to the record; a card that cannot be written keeps none.</summary>
        public static void AddToRecord(string root, IEnumerable<string> files)
        {
            List<string> lines = files.Select(f => f.Substring(root.Length)).ToList();
            if (lines.Count == 0)
            {
                return;
            }
            try
            {
                string path = RecordPath(root);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllLines(path, lines);
            }
            catch (Exception)
            {
            }
        }

        public static List<string> NotImported(string root, List<string> files)
        {
            HashSet<string> record = ReadRecord(root);
            return files.Where(f => !record.Contains(f.Substring(root.Length))).ToList();
        }
    }

    /// <summary>
    /// The memory-card engine: finds the cards, copies their photos and movies, and deletes the
    /// originals of a finished import.
    /// </summary>
    public class CIDCFImporterWrapper
    {
        private const int PollMilliseconds = 2000;
        private readonly object sync = new object();
        private readonly List<IDCFCallback> finderObservers = new List<IDCFCallback>();
        private readonly List<IDCFCallback> copyObservers = new List<IDCFCallback>();
        private List<string> cards = new List<string>();
        private Timer finder;
        protected InitInfo initInfo;
        private Thread worker;
        private volatile bool stop;
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private readonly Stopwatch clock = new Stopwatch();
        // This run's copies: { original, copy }.
        private readonly List<string[]> copied = new List<string[]>();
        private string thumbnailPath;

        public void InitImporter() { }

        public void InitDCFFinder() { }

        /// <summary>Watches the drives every 2 s and reports each card inserted or removed.</summary>
        public void StartFindDCFDrives()
        {
            lock (sync)
            {
                if (finder == null)
                {
                    cards = FindCards();
                    finder = new Timer(Poll, null, PollMilliseconds, Timeout.Infinite);
                }
            }
        }

        public void UnInitDCFFinder()
        {
            lock (sync)
            {
                if (finder != null)
                {
                    finder.Dispose();
                    finder = null;
                }
            }
        }

        public void AttatchObserver(IDCFCallback callback)
        {
            lock (sync)
            {
                finderObservers.Add(callback);
            }
            callback.OnNotifyStatus(UPDATEINFOTYPE.ATTATCHOBSERVER, ERRORTYPE.INITIALIZED);
        }

        public void DetatchObserver(IDCFCallback callback)
        {
            lock (sync)
            {
                finderObservers.Remove(callback);
            }
        }

        /// <summary>Adds a boxed DriveContentsInfo for each card.</summary>
        public void GetSourceDriveList(ArrayList list)
        {
            List<string> found = FindCards();
            lock (sync)
            {
                cards = found;
            }
            foreach (string card in found)
            {
                DriveContentsInfo info = new DriveContentsInfo();
                if (GetDriveInfo(card, ref info))
                {
                    list.Add(info);
                }
            }
        }

        public bool GetDriveInfo(string drive, ref DriveContentsInfo info)
        {
            string root = DCFFiles.Root(drive);
            try
            {
                if (root == null || !Directory.Exists(Path.Combine(root, "DCIM")))
                {
                    return false;
                }
                string label = new DriveInfo(root).VolumeLabel;
                List<string> files = DCFFiles.Find(root, DCFFiles.IsMedia);
                List<string> notImported = DCFFiles.NotImported(root, files);
                info.drive = root.Substring(0, 2);
                info.dirveVolumn = string.IsNullOrEmpty(label) ? info.drive : label + " (" + info.drive + ")";
                info.fileCounts = (ulong)files.Count;
                info.fileTotalSize = (ulong)files.Sum(f => new FileInfo(f).Length);
                info.filteredFileCounts = (ulong)notImported.Count;
                info.filteredTotalSize = (ulong)notImported.Sum(f => new FileInfo(f).Length);
                info.cameraType = CameraType.CAMERA_UNKNOWN;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static List<string> FindCards()
        {
            List<string> found = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.IsReady && Directory.Exists(Path.Combine(drive.Name, "DCIM")))
                    {
                        found.Add(drive.Name.Substring(0, 2));
                    }
                }
                catch (Exception)
                {
                }
            }
            return found;
        }

        private void Poll(object state)
        {
            List<string> found = FindCards();
            List<string> added, removed;
            IDCFCallback[] observers;
            lock (sync)
            {
                if (finder == null)
                {
                    return;
                }
                added = found.Except(cards).ToList();
                removed = cards.Except(found).ToList();
                cards = found;
                observers = finderObservers.ToArray();
                finder.Change(PollMilliseconds, Timeout.Infinite);
            }
            foreach (IDCFCallback callback in observers)
            {
                removed.ForEach(card => callback.OnNotifyStatus(UPDATEINFOTYPE.UPDATEMEDIADRIVELIST, card, ERRORTYPE.COMPLETED));
                added.ForEach(card => callback.OnNotifyStatus(UPDATEINFOTYPE.UPDATEMEDIADRIVELIST, card, ERRORTYPE.WARNING));
            }
        }

        public void SetInitInfo(InitInfo info) { initInfo = info; }

        public void InitCopyManager()
        {
            lock (sync)
            {
                copied.Clear();
            }
        }

        public void CopyAttatchObserver(IDCFCallback callback)
        {
            lock (sync)
            {
                copyObservers.Add(callback);
            }
        }

        public void CopyDetatchObserver(IDCFCallback callback)
        {
            lock (sync)
            {
                copyObservers.Remove(callback);
            }
        }

        // The stand-in watches no power source: it never asks the window to stop.
        public void AttachPowerObserver(IDCFCallback callback) { }

        public void DetachPowerObserver(IDCFCallback callback) { }

        public void SetFlags(powerStatus status) { }

        /// <summary>Starts the copy on a worker thread; false when the source is not a drive that is there.</summary>
        public bool StartCopyContents()
        {
            string root = DCFFiles.Root(initInfo.sourceDrive);
            if (root == null || !Directory.Exists(root))
            {
                return false;
            }
            List<string> files = SourceFiles(root);
            stop = false;
            running.Set();
            clock.Restart();
            worker = new Thread(() => Copy(root, files)) { IsBackground = true };
            worker.Start();
            return true;
        }

        /// <summary>A card's photos and movies, without those imported before when notduplicates is set.</summary>
        protected virtual List<string> SourceFiles(string root)
        {
            List<string> files = DCFFiles.Find(root, DCFFiles.IsMedia);
            return initInfo.notduplicates ? DCFFiles.NotImported(root, files) : files;
        }

        public void PauseCopyContents(bool pause)
        {
            if (pause)
            {
                running.Reset();
                clock.Stop();
            }
            else
            {
                clock.Start();
                running.Set();
            }
        }

        public void StopCopyContents()
        {
            stop = true;
            running.Set();
        }

        /// <summary>Waits for the worker (copy or delete) to end.</summary>
        public bool WaitForThreadOver()
        {
            Thread thread = worker;
            if (thread != null)
            {
                thread.Join();
            }
            return true;
        }

        /// <summary>Ends the run: the originals copied in it are added to the card's record.</summary>
        public void UnInitCopyManager()
        {
            lock (sync)
            {
                string root = initInfo == null ? null : DCFFiles.Root(initInfo.sourceDrive);
                if (root != null)
                {
                    DCFFiles.AddToRecord(root, copied.Select(c => c[0]));
                }
                copied.Clear();
            }
        }

        /// <summary>Deletes the copies made in this run (after a cancel).</summary>
        public void RemoveContentsFromDrive(bool remove)
        {
            lock (sync)
            {
                if (!remove)
                {
                    return;
                }
                foreach (string[] pair in copied)
                {
                    try
                    {
                        File.Delete(pair[1]);
                    }
                    catch (Exception)
                    {
                    }
                }
                copied.Clear();
            }
        }

        /// <summary>Deletes this run's originals on a worker thread: UD_FILE_REMOVE per file, then one UD_CLOSE_PROGRESS.</summary>
        public void RemoveImportedContents()
        {
            List<string[]> items;
            lock (sync)
            {
                items = copied.ToList();
            }
            worker = new Thread(() =>
            {
                Stopwatch time = Stopwatch.StartNew();
                bool failed = false;
                for (int i = 0; i < items.Count; i++)
                {
                    try
                    {
                        File.Delete(items[i][0]);
                        lock (sync)
                        {
                            copied.Remove(items[i]);
                        }
                    }
                    catch (Exception)
                    {
                        failed = true;
                    }
                    ProgressInfo progress = new ProgressInfo();
                    progress.passedCounts = (uint)(i + 1);
                    progress.totalCounts = (uint)items.Count;
                    progress.percentage = (uint)((i + 1) * 100 / items.Count);
                    progress.remainedTime = (uint)(time.Elapsed.TotalSeconds * (items.Count - i - 1) / (i + 1));
                    Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.UD_FILE_REMOVE, progress));
                }
                Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.UD_CLOSE_PROGRESS, failed ? ERRORTYPE.ER_REMOVED_END : ERRORTYPE.COMPLETED));
            }) { IsBackground = true };
            worker.Start();
        }

        private void Notify(Action<IDCFCallback> call)
        {
            IDCFCallback[] observers;
            lock (sync)
            {
                observers = copyObservers.ToArray();
            }
            foreach (IDCFCallback callback in observers)
            {
                call(callback);
            }
        }

        private void Copy(string root, List<string> files)
        {
            byte[] buffer = new byte[1 << 20];
            long total = 0, done = 0;
            TimeSpan lastProgress = TimeSpan.Zero;
            string dest = null;
            try
            {
                total = files.Sum(f => new FileInfo(f).Length);
                for (int i = 0; i < files.Count; i++)
                {
                    FileInfo source = new FileInfo(files[i]);
                    dest = FreeName(initInfo.destDir, source.Name);
                    using (FileStream input = source.OpenRead())
                    using (FileStream output = new FileStream(dest, FileMode.CreateNew))
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            running.WaitOne();
                            if (stop)
                            {
                                break;
                            }
                            output.Write(buffer, 0, read);
                            done += read;
                            if (clock.Elapsed - lastProgress > TimeSpan.FromMilliseconds(250))
                            {
                                lastProgress = clock.Elapsed;
                                Progress(i + 1, files.Count, done, total);
                            }
                        }
                    }
                    if (stop)
                    {
                        File.Delete(dest);
                        return;
                    }
                    File.SetCreationTimeUtc(dest, source.CreationTimeUtc);
                    File.SetLastWriteTimeUtc(dest, source.LastWriteTimeUtc);
                    lock (sync)
                    {
                        copied.Add(new string[] { source.FullName, dest });
                    }
                    CopyFileInfo copy = new CopyFileInfo();
                    copy.filePath = source.FullName;
                    copy.destPath = dest;
                    copy.fileCreateTime = source.LastWriteTimeUtc;
                    copy.lastModifyTime = source.LastWriteTimeUtc;
                    dest = null;
                    Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_ADDITEM, copy, ERRORTYPE.SUCCESSED_FILLING_ADDITEM));
                    thumbnailPath = copy.destPath;
                    Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_PROGRESS, ERRORTYPE.THUMBNAIL_TAKING_NULL));
                    Progress(i + 1, files.Count, done, total);
                }
                Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_PROGRESS, ERRORTYPE.ENDOF_COPY));
            }
            catch (Exception e)
            {
                ERRORTYPE error = ErrorOf(e, root, files);
                try
                {
                    if (dest != null)
                    {
                        File.Delete(dest);
                    }
                }
                catch (Exception)
                {
                }
                Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_STOP, error));
            }
        }

        private void Progress(int current, int count, long done, long total)
        {
            ProgressInTime percent = new ProgressInTime();
            percent.percentage = (uint)(total > 0 ? done * 1000 / total : 1000);
            percent.passedCounts = (uint)current;
            percent.totalCounts = (uint)count;
            Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_PROGRESS, percent, ERRORTYPE.PROGRESS_INFO));
            double seconds = clock.Elapsed.TotalSeconds;
            if (seconds >= 1 && done > 0)
            {
                ProgressInfo info = new ProgressInfo();
                info.remainedTime = (uint)Math.Max(1, Math.Ceiling((total - done) * seconds / done));
                Notify(callback => callback.OnNotifyStatus(UPDATEINFOTYPE.ONSTATUS_PROGRESS, info));
            }
        }

        /// <summary>The error the window is told for what stopped the copy.</summary>
        private static ERRORTYPE ErrorOf(Exception e, string root, List<string> files)
        {
            if (!Directory.Exists(root))
            {
                return ERRORTYPE.HARDWARE_TROUBLE;
            }
            if (e is PathTooLongException)
            {
                return ERRORTYPE.ERROR_LONGFILENAME;
            }
            if (WriteErrors.IsDiskFull(e))
            {
                return ERRORTYPE.ERROR_NOSPACE;
            }
            if (!files.All(File.Exists))
            {
                return ERRORTYPE.ERROR_NOTFOUND;
            }
            if (e is IOException || e is UnauthorizedAccessException)
            {
                return ERRORTYPE.FILE_CREATING_TROUBLE;
            }
            return ERRORTYPE.ERROR_EXCEPTION;
        }

        /// <summary>name in folder, or name(1), name(2)... when that file exists.</summary>
        internal static string FreeName(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            for (int n = 1; File.Exists(path); n++)
            {
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "(" + n + ")" + Path.GetExtension(name));
            }
            return path;
        }

        // The thumbnail is taken from the last file copied; its pixel size is given, not an aspect.
        public uint GetAspectDen() { return 0; }

        public uint GetAspectNum() { return 0; }

        public uint GetWidthSize() { return (uint)FrameSize().Width; }

        public uint GetHeightSize() { return (uint)FrameSize().Height; }

        private System.Windows.Size FrameSize()
        {
            try
            {
                using (FileStream stream = File.OpenRead(thumbnailPath))
                {
                    BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                    return new System.Windows.Size(frame.PixelWidth, frame.PixelHeight);
                }
            }
            catch (Exception)
            {
                return new System.Windows.Size(0, 0);
            }
        }

        /// <summary>Fills buffer with the last copied image as packed Bgr24 pixels, width x height; false when it cannot be decoded.</summary>
        public bool GetThumbnail(Array buffer, uint width, uint height)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                using (FileStream stream = File.OpenRead(thumbnailPath))
                {
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.DecodePixelWidth = (int)width;
                    image.DecodePixelHeight = (int)height;
                    image.EndInit();
                }
                FormatConvertedBitmap pixels = new FormatConvertedBitmap(image, PixelFormats.Bgr24, null, 0);
                byte[] bytes = new byte[width * height * 3];
                pixels.CopyPixels(bytes, (int)width * 3, 0);
                Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The same copy for a plain hard disk (DiskImporterUI): the movies InitInfo.fileList names by their
    /// index in the disc engine's list of the disk's contents, and the photos of the disk's DCIM folder when
    /// importpicture is set (without those imported before when notduplicates is set).
    /// </summary>
    public class CIUnKnownImporterWrapper : CIDCFImporterWrapper
    {
        protected override List<string> SourceFiles(string root)
        {
            List<string> movies = IDiscImporterWrapper.FindVideos(root);
            List<string> files = new List<string>();
            foreach (int index in initInfo.fileList ?? new ArrayList())
            {
                if (index < movies.Count)
                {
                    files.Add(movies[index]);
                }
            }
            if (initInfo.importpicture)
            {
                List<string> photos = DCFFiles.Find(Path.Combine(root, "DCIM"), DCFFiles.IsPhoto);
                files.AddRange(initInfo.notduplicates ? DCFFiles.NotImported(root, photos) : photos);
            }
            return files;
        }
    }
}
