// Stand-in for the maker's ImporterWrapper assembly: the disc and HDD camcorder engine. Reading disc
// formats is not rebuilt: the stand-in works on the drive's files with System.IO. A content is one video
// file in the drive's known video folders, photos are the photo files under DCIM, the preview keeps only a
// play position that moves with time (nothing is drawn), and an import copies files on a worker thread.
// The photos it has imported are kept in the memory-card engine's record (DCFFiles): on the drive, or on
// this PC for an optical drive.
// See README, "Stubs".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace ImporterWrapper
{
    public enum dvdDiscType
    {
        DVD_NONE, DVD_VIDEO, DVD_VR1, DVD_VR2, HD_DISC, AVCHD_DISC, BDAV_DISC, BDMV_DISC, DVD_HDD_DISC, HDD_DISC
    }

    public enum discEventCode
    {
        UPDATE_PREVIEW_INFO, RELOAD_VIDEO_IMAGE, PREVIEW_FILE_CORRUPTED, UPDATE_MESSAGE, DEVICE_QUERYSUSPEND,
        DEVICE_QUERYSTANDBY, DEVICE_QUERYRESUME, DISC_NTY_COPY_COMP, DISC_NTY_COPY_INFO, DISC_NTY_DESTINATION_LOST,
        DISC_NTY_DEST_FILE_NAME, DISC_NTY_DEST_SIZE_ZERO, DISC_NTY_DISKSPACE_FULL, DISC_NTY_EXIST_IMPORTING_FILE,
        DISC_NTY_NAS_READ_ONLY, DISC_NTY_READ_WRITE_ERROR, DISC_NTY_REQUIRE_NEXT_FILE, DISC_NTY_UPDATE_STOP_PROGRAM
    }

    /// <summary>A drive came or went. The two windows name these codes differently; each pair is one code.</summary>
    public enum deviceEvent
    {
        DEVICE_ARRIVAL, DEVICE_DELETED, DEVICE_EVT_ADD = DEVICE_ARRIVAL, DEVICE_EVT_REMOVE = DEVICE_DELETED
    }

    public interface DiscEventObserverRef
    {
        void Update(discEventCode eventCode, string fileName, string ThumbName, int currentNo, int TotalNum,
            int progress, int totalProgress, int remainTime, string desFileName, CopyFileInfo copyFileInfo);
    }

    public interface IDeviceObserverRef
    {
        void UpdateDeviceInfo(deviceEvent devent, string drive, string driveWithLabel);
    }

    /// <summary>The disc engine: drive list and types, contents, preview position and import.</summary>
    public class IDiscImporterWrapper
    {
        // Values GetContentsStringValue answers.
        private const int CreatedDateTime = 301, Size = 400, Duration = 401, SubTitle = 211, CoverArt = 504;
        private const int DvdVideoTitle = 11227, DvdVideoChapter = 11228, ContentInTimes = 11229;

        // Folders below a drive's root that hold video, in listing order.
        private static readonly string[] VideoFolders =
            { "VIDEO_TS", "DVD_RTAV", "BDAV", "AVCHD", "BDMV", @"PRIVATE\AVCHD", "MP_ROOT" };
        private static readonly string[] VideoExtensions = { ".vob", ".vro", ".m2ts", ".mts", ".mp4", ".mpg" };

        private class DiscContent
        {
            public string Path, Cover;
            public int Title, Chapter;
            public long Duration = -2;
        }

        private readonly List<DiscEventObserverRef> observers = new List<DiscEventObserverRef>();
        private string drive;
        private List<DiscContent> contents = new List<DiscContent>();
        private List<string> photos = new List<string>();

        private int currentFile = -1;
        private long basePos;
        private DateTime playStart;
        private bool playing;
        private int volume;
        private powerStatus flags;
        private List<KeyValuePair<int, int>> playUnits;

        private bool importing, cancel, deleteOnCancel;
        private string nextFile;
        private readonly List<string> copiedFiles = new List<string>();
        private readonly ManualResetEvent resume = new ManualResetEvent(true);
        private readonly ManualResetEvent cancelled = new ManualResetEvent(false);

        public void SetFlags(powerStatus status) { flags = status; }

        public void SetAudioVolume(int value) { volume = value; }

        public void SetPlayUnitKeyValue(List<KeyValuePair<int, int>> units) { playUnits = units; }

        public void AttacheObserver(DiscEventObserverRef observer) { lock (observers) observers.Add(observer); }

        public void DetacheObserver(DiscEventObserverRef observer) { lock (observers) observers.Remove(observer); }

        private void Notify(discEventCode code, string fileName = "", string thumb = "", int currentNo = 0, int total = 0,
            int progress = 0, int totalProgress = 0, int remain = 0, string dest = "", CopyFileInfo info = null)
        {
            DiscEventObserverRef[] list;
            lock (observers) list = observers.ToArray();
            foreach (DiscEventObserverRef observer in list)
            {
                observer.Update(code, fileName, thumb, currentNo, total, progress, totalProgress, remain, dest, info);
            }
        }

        /// <summary>Optical drives when isDisk, else the other drives that are ready; labels as the combo shows them.</summary>
        public void GetDiscDriveList(ArrayList driveLetters, ArrayList driveLabels, bool isDisk)
        {
            foreach (DriveInfo info in DriveInfo.GetDrives())
            {
                bool optical = info.DriveType == DriveType.CDRom;
                if (optical == isDisk && (optical || info.IsReady))
                {
                    driveLetters.Add(info.Name);
                    driveLabels.Add(DisplayName(info));
                }
            }
        }

        /// <summary>"Label (E:)", or the drive type in place of a missing or unreadable label.</summary>
        internal static string DisplayName(DriveInfo info)
        {
            string label = null;
            try
            {
                label = info.IsReady ? info.VolumeLabel : null;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return (string.IsNullOrEmpty(label) ? info.DriveType.ToString() : label) + " (" + info.Name.TrimEnd('\\') + ")";
        }

        /// <summary>The type from the drive type and the video folders found on it.</summary>
        public dvdDiscType GetDiscType(string driveName, bool isDisk)
        {
            DriveInfo info = new DriveInfo(driveName);
            Func<string, bool> has = folder => Directory.Exists(Path.Combine(driveName, folder));
            if (info.DriveType == DriveType.CDRom)
            {
                if (!info.IsReady) return dvdDiscType.DVD_NONE;
                if (has("VIDEO_TS")) return dvdDiscType.DVD_VIDEO;
                if (has("DVD_RTAV")) return dvdDiscType.DVD_VR1;
                if (has("BDAV")) return dvdDiscType.BDAV_DISC;
                if (has("AVCHD")) return dvdDiscType.AVCHD_DISC;
                if (has("BDMV")) return dvdDiscType.BDMV_DISC;
                return dvdDiscType.DVD_NONE;
            }
            if (info.DriveType == DriveType.Removable && info.IsReady && VideoFolders.Any(has))
            {
                return dvdDiscType.DVD_HDD_DISC;
            }
            return dvdDiscType.HDD_DISC;
        }

        /// <summary>Lists the drive's video files (the contents, by index) and photos.</summary>
        public void SelectDiscDrive(string driveName, ref bool copyProtection)
        {
            List<DiscContent> found = new List<DiscContent>();
            foreach (string file in FindVideos(driveName))
            {
                // DVD-Video files VTS_tt_c.VOB are title tt, part c; other files are numbered in order.
                string name = Path.GetFileNameWithoutExtension(file).ToUpperInvariant();
                int title, chapter;
                string[] parts = name.Split('_');
                if (!(parts.Length == 3 && parts[0] == "VTS" && int.TryParse(parts[1], out title) && int.TryParse(parts[2], out chapter)))
                {
                    title = found.Count + 1;
                    chapter = 1;
                }
                string cover = new[] { ".THM", ".JPG" }.Select(ext => Path.ChangeExtension(file, ext)).FirstOrDefault(File.Exists);
                found.Add(new DiscContent { Path = file, Cover = cover ?? "", Title = title, Chapter = chapter });
            }
            photos = DCFFiles.Find(Path.Combine(driveName, "DCIM"), DCFFiles.IsPhoto);
            contents = found;
            drive = driveName;
        }

        /// <summary>The video files in the drive's video folders, in the order the contents are numbered.</summary>
        internal static List<string> FindVideos(string driveName)
        {
            List<string> files = new List<string>();
            foreach (string folder in VideoFolders)
            {
                string dir = Path.Combine(driveName, folder);
                if (!Directory.Exists(dir)) continue;
                files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Where(f => VideoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .Where(f => !Path.GetFileName(f).ToUpperInvariant().StartsWith("VIDEO_TS") && !f.ToUpperInvariant().EndsWith("_0.VOB"))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
            }
            return files;
        }

        /// <summary>Stops the preview before another drive is chosen.</summary>
        public void PrepareChanageDriver()
        {
            Stop();
            currentFile = -1;
        }

        /// <summary>Sends one UPDATE_PREVIEW_INFO per content, then UPDATE_MESSAGE, from a worker thread.</summary>
        public void RefreshContents()
        {
            string name = drive;
            int count = contents.Count;
            Thread thread = new Thread(() =>
            {
                for (int index = 0; index < count; index++)
                {
                    Notify(discEventCode.UPDATE_PREVIEW_INFO, name, progress: index);
                }
                Notify(discEventCode.UPDATE_MESSAGE, name);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void GetContentsStringValue(ref string value, int flag, int index)
        {
            List<DiscContent> list = contents;
            value = "";
            if (index < 0 || index >= list.Count) return;
            DiscContent content = list[index];
            // A content on a medium taken out since it was listed can no longer be read: it is answered empty.
            try
            {
                FileInfo file = new FileInfo(content.Path);
                if (!file.Exists) return;
                switch (flag)
                {
                    case SubTitle: value = file.Name; break;
                    case DvdVideoTitle: value = content.Title.ToString(); break;
                    case DvdVideoChapter: value = content.Chapter.ToString(); break;
                    case Size: value = file.Length.ToString(); break;
                    case Duration:
                        if (content.Duration == -2) content.Duration = ReadDuration(content.Path);
                        value = content.Duration.ToString();
                        break;
                    case CreatedDateTime: value = file.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss"); break;
                    case ContentInTimes: value = "0"; break;
                    case CoverArt: value = content.Cover; break;
                }
            }
            catch (Exception)
            {
                value = "";
            }
        }

        /// <summary>Photo count and size on the drive, and the size of those imported before.</summary>
        public void GetPhotoInfo(ref int count, ref long totalSize, ref long importedSize)
        {
            string root = DCFFiles.Root(drive);
            HashSet<string> record = DCFFiles.ReadRecord(root);
            count = 0;
            totalSize = 0;
            importedSize = 0;
            foreach (string photo in photos)
            {
                // A photo on a drive taken out since it was read is no longer there to count.
                FileInfo file = new FileInfo(photo);
                if (!file.Exists) continue;
                count++;
                totalSize += file.Length;
                if (record.Contains(photo.Substring(root.Length))) importedSize += file.Length;
            }
        }

        #region preview: a play position in milliseconds that moves while playing

        public bool SetCurrentFile(int index)
        {
            List<DiscContent> list = contents;
            if (index < 0 || index >= list.Count || !File.Exists(list[index].Path)) return false;
            currentFile = index;
            playing = false;
            basePos = 0;
            return true;
        }

        public bool Play()
        {
            if (currentFile < 0) return false;
            if (!playing)
            {
                playStart = DateTime.Now;
                playing = true;
            }
            return true;
        }

        public void Pause()
        {
            basePos = GetPreviewPos();
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            basePos = 0;
        }

        public void SetPreviewPos(long pos)
        {
            basePos = pos;
            playStart = DateTime.Now;
        }

        public long GetPreviewPos()
        {
            return playing ? basePos + (long)(DateTime.Now - playStart).TotalMilliseconds : basePos;
        }

        #endregion

        #region import

        /// <summary>Copies the chosen contents, then the photos when asked, into destPath on a worker thread.</summary>
        public bool ImportDiscContents(ArrayList importList, string destPath, bool importAllPictures, bool dontImportTwice)
        {
            List<DiscContent> list = contents;
            List<string> sources = importList.Cast<int>().Select(index => list[index].Path).ToList();
            List<string> photoList = importAllPictures
                ? (dontImportTwice ? DCFFiles.NotImported(DCFFiles.Root(drive), photos) : photos)
                : new List<string>();
            copiedFiles.Clear();
            cancel = false;
            cancelled.Reset();
            resume.Set();
            importing = true;
            bool disc = new DriveInfo(drive).DriveType == DriveType.CDRom;
            Thread thread = new Thread(() => ImportThread(sources, photoList, importList.Count, destPath, disc));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        /// <summary>Names the next content to copy (asked for by DISC_NTY_REQUIRE_NEXT_FILE).</summary>
        public bool ImportNextFile(int title, int chapter)
        {
            DiscContent content = contents.FirstOrDefault(c => c.Title == title && c.Chapter == chapter);
            nextFile = content?.Path;
            return content != null;
        }

        private void ImportThread(List<string> videos, List<string> photoList, int videoCount, string destPath, bool disc)
        {
            long totalBytes = videos.Concat(photoList).Where(File.Exists).Sum(f => new FileInfo(f).Length), doneBytes = 0;
            int total = videoCount + photoList.Count;
            DateTime start = DateTime.Now;
            byte[] buffer = new byte[1 << 20];
            List<KeyValuePair<string, string>> copiedPhotos = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < total; i++)
            {
                string source = i < videoCount ? null : photoList[i - videoCount];
                if (source == null)
                {
                    nextFile = null;
                    Notify(discEventCode.DISC_NTY_REQUIRE_NEXT_FILE, currentNo: i, total: total);
                    source = nextFile;
                    if (source == null)
                    {
                        // The window reports the error and cancels.
                        cancelled.WaitOne();
                        break;
                    }
                }
                string name = Path.GetFileName(source), thumb = i < videoCount ? "" : source;
                string dest = CIDCFImporterWrapper.FreeName(destPath, name);
                try
                {
                    using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (FileStream output = new FileStream(dest, FileMode.CreateNew, FileAccess.Write))
                    {
                        long length = input.Length, done = 0;
                        int read;
                        Notify(discEventCode.DISC_NTY_COPY_INFO, name, thumb, i + 1, total, 0,
                            (int)(doneBytes * 100 / Math.Max(1, totalBytes)));
                        while (!cancel && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            doneBytes += read;
                            double seconds = (DateTime.Now - start).TotalSeconds;
                            Notify(discEventCode.DISC_NTY_COPY_INFO, name, thumb, i + 1, total, (int)(done * 100 / length),
                                (int)(doneBytes * 100 / Math.Max(1, totalBytes)), (int)(seconds * (totalBytes - doneBytes) / doneBytes));
                            resume.WaitOne();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!cancel) Notify(ErrorCode(ex, disc));
                    cancelled.WaitOne();
                }
                if (cancel)
                {
                    TryDelete(dest);
                    break;
                }
                File.SetCreationTime(dest, File.GetCreationTime(source));
                File.SetLastWriteTime(dest, File.GetLastWriteTime(source));
                lock (copiedFiles) copiedFiles.Add(dest);
                if (i >= videoCount) copiedPhotos.Add(new KeyValuePair<string, string>(source, dest));
                CopyFileInfo info = new CopyFileInfo
                {
                    destPath = dest, fileCreateTime = File.GetCreationTime(source), lastModifyTime = File.GetLastWriteTime(source)
                };
                Notify(discEventCode.DISC_NTY_DEST_FILE_NAME, name, thumb, i + 1, total, 100, 0, 0, dest, info);
            }
            if (cancel && deleteOnCancel) DeleteImportedFile(true);
            // Photos still in the destination count as imported.
            DCFFiles.AddToRecord(DCFFiles.Root(drive), copiedPhotos.Where(pair => File.Exists(pair.Value)).Select(pair => pair.Key));
            bool complete = !cancel;
            importing = false;
            if (complete) Notify(discEventCode.DISC_NTY_COPY_COMP);
        }

        /// <summary>
        /// The notice the window handles for an error met while copying. The progress window of an HDD
        /// camcorder (a source that is not a disc) handles no read-only notice and no lost network
        /// destination, so from there those come as read/write errors.
        /// </summary>
        private static discEventCode ErrorCode(Exception ex, bool disc)
        {
            if (ex is PathTooLongException) return discEventCode.DISC_NTY_DEST_SIZE_ZERO;
            if (WriteErrors.IsDiskFull(ex)) return discEventCode.DISC_NTY_DISKSPACE_FULL;
            if (!disc) return discEventCode.DISC_NTY_READ_WRITE_ERROR;
            if (ex is UnauthorizedAccessException) return discEventCode.DISC_NTY_NAS_READ_ONLY;
            if (ex is DirectoryNotFoundException || ex is DriveNotFoundException) return discEventCode.DISC_NTY_DESTINATION_LOST;
            return discEventCode.DISC_NTY_READ_WRITE_ERROR;
        }

        public bool ContentsCopyPause()
        {
            if (!importing) return false;
            resume.Reset();
            return true;
        }

        public bool ContentsCopyContinue()
        {
            resume.Set();
            return importing;
        }

        public bool ContentsCopyCancel()
        {
            bool wasImporting = importing;
            cancel = true;
            cancelled.Set();
            resume.Set();
            return wasImporting;
        }

        /// <summary>
        /// Whether a cancelled import removes the files it copied. Asked during a stopped import, those
        /// files are removed now; any that cannot be are reported with DISC_NTY_EXIST_IMPORTING_FILE.
        /// </summary>
        public bool DeleteImportedFile(bool delete)
        {
            deleteOnCancel = delete;
            if (!delete || !importing) return true;
            bool deletedAll = true;
            lock (copiedFiles)
            {
                foreach (string file in copiedFiles)
                {
                    deletedAll &= TryDelete(file);
                }
                copiedFiles.Clear();
            }
            if (!deletedAll) Notify(discEventCode.DISC_NTY_EXIST_IMPORTING_FILE);
            return deletedAll;
        }

        private static bool TryDelete(string file)
        {
            try
            {
                File.Delete(file);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public void Destroy()
        {
            Stop();
            currentFile = -1;
        }

        #endregion

        #region duration read from the file's own time stamps

        /// <summary>
        /// The length in milliseconds: MPEG program streams (VOB, VRO, MPG) from the first and last pack
        /// clock, MPEG transport streams (M2TS, MTS) from the first and last PCR, MP4 from its movie
        /// header; -1 when not found.
        /// </summary>
        private static long ReadDuration(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    if (ext == ".mp4") return Mp4Duration(stream);
                    bool ts = ext == ".m2ts" || ext == ".mts";
                    long first = Clock(ReadAt(stream, 0), ts, true);
                    long last = Clock(ReadAt(stream, Math.Max(0, stream.Length - (1 << 20))), ts, false);
                    return first < 0 || last < first ? -1 : (last - first) / 90;
                }
            }
            catch (IOException) { return -1; }
        }

        private static byte[] ReadAt(FileStream stream, long pos)
        {
            byte[] data = new byte[Math.Min(1 << 20, stream.Length - pos)];
            stream.Position = pos;
            int read = 0, n;
            while (read < data.Length && (n = stream.Read(data, read, data.Length - read)) > 0) read += n;
            return data;
        }

        /// <summary>The first or last 90 kHz clock in the data: a pack SCR (program stream) or a PCR base (transport stream).</summary>
        private static long Clock(byte[] b, bool ts, bool first)
        {
            if (ts) return PcrClock(b, first);
            long found = -1;
            for (int i = 0; i + 11 < b.Length; i++)
            {
                long clock = -1;
                if (b[i] == 0 && b[i + 1] == 0 && b[i + 2] == 1 && b[i + 3] == 0xBA && (b[i + 4] & 0xC0) == 0x40)
                {
                    clock = ((long)(b[i + 4] & 0x38) << 27) | ((long)(b[i + 4] & 0x03) << 28) | ((long)b[i + 5] << 20)
                        | ((long)(b[i + 6] & 0xF8) << 12) | ((long)(b[i + 6] & 0x03) << 13) | ((long)b[i + 7] << 5) | ((long)b[i + 8] >> 3);
                }
                if (clock >= 0)
                {
                    found = clock;
                    if (first) break;
                }
            }
            return found;
        }

        /// <summary>
        /// The first or last PCR base of a transport stream. The packets are 188 bytes, or 192 with a 4-byte
        /// header before the sync byte: the stride and offset are those where 0x47 repeats. A PCR is read
        /// only from a packet whose adaptation field says that one is there.
        /// </summary>
        private static long PcrClock(byte[] b, bool first)
        {
            foreach (int stride in new[] { 188, 192 })
            {
                for (int start = 0; start < stride && start < b.Length; start++)
                {
                    int packets = Math.Min(8, (b.Length - start - 1) / stride + 1);
                    if (Enumerable.Range(0, packets).Any(k => b[start + k * stride] != 0x47)) continue;
                    long found = -1;
                    for (int p = start; p + 11 < b.Length; p += stride)
                    {
                        if (b[p] != 0x47 || (b[p + 3] & 0x20) == 0 || b[p + 4] < 7 || (b[p + 5] & 0x10) == 0) continue;
                        found = ((long)b[p + 6] << 25) | ((long)b[p + 7] << 17) | ((long)b[p + 8] << 9) | ((long)b[p + 9] << 1) | ((long)b[p + 10] >> 7);
                        if (first) break;
                    }
                    return found;
                }
            }
            return -1;
        }

        private static long Mp4Duration(FileStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            Func<int, long> bigEndian = count => reader.ReadBytes(count).Aggregate(0L, (value, b) => (value << 8) | b);
            long end = stream.Length;
            for (long pos = 0; pos + 8 <= end;)
            {
                stream.Position = pos;
                long size = bigEndian(4);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int header = 8;
                if (size == 1)
                {
                    size = bigEndian(8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - pos;
                }
                if (type == "moov")
                {
                    end = pos + size;
                    pos += header;
                    continue;
                }
                if (type == "mvhd")
                {
                    bool version1 = reader.ReadByte() == 1;
                    reader.ReadBytes(3 + (version1 ? 16 : 8));
                    long scale = bigEndian(4), duration = bigEndian(version1 ? 8 : 4);
                    return scale > 0 ? duration * 1000 / scale : -1;
                }
                if (size < 8) break;
                pos += size;
            }
            return -1;
        }

        #endregion
    }

    /// <summary>
    /// Stand-in for the hidden window that passes on the system's device notices: it looks at the
    /// drives every second and reports a drive that became ready (arrival) or went away or stopped
    /// being ready (removal), such as a disc put in or taken out.
    /// </summary>
    public class CVirtualWndWrapper
    {
        private readonly List<IDeviceObserverRef> observers = new List<IDeviceObserverRef>();
        private Dictionary<string, bool> drives;
        private Timer timer;

        public void CreateMyWindow() { }

        public void AttachObserver(IDeviceObserverRef observer)
        {
            lock (observers)
            {
                observers.Add(observer);
                if (timer == null)
                {
                    drives = Snapshot();
                    timer = new Timer(Poll, null, 1000, Timeout.Infinite);
                }
            }
        }

        /// <summary>With no observer left, the drives are no longer watched.</summary>
        public void DetachObserver(IDeviceObserverRef observer)
        {
            lock (observers)
            {
                observers.Remove(observer);
                if (observers.Count == 0 && timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private static Dictionary<string, bool> Snapshot()
        {
            return DriveInfo.GetDrives().ToDictionary(info => info.Name, info => info.IsReady);
        }

        private void Poll(object state)
        {
            Timer current = timer;
            if (current == null) return;
            Dictionary<string, bool> now = Snapshot();
            foreach (KeyValuePair<string, bool> pair in now)
            {
                bool wasReady;
                bool known = drives.TryGetValue(pair.Key, out wasReady);
                if (pair.Value && !(known && wasReady))
                {
                    Raise(deviceEvent.DEVICE_ARRIVAL, pair.Key, IDiscImporterWrapper.DisplayName(new DriveInfo(pair.Key)));
                }
                else if (!pair.Value && known && wasReady)
                {
                    Raise(deviceEvent.DEVICE_DELETED, pair.Key, pair.Key);
                }
            }
            foreach (KeyValuePair<string, bool> pair in drives)
            {
                if (pair.Value && !now.ContainsKey(pair.Key)) Raise(deviceEvent.DEVICE_DELETED, pair.Key, pair.Key);
            }
            drives = now;
            lock (observers)
            {
                if (timer == current) current.Change(1000, Timeout.Infinite);
            }
        }

        private void Raise(deviceEvent code, string drive, string label)
        {
            IDeviceObserverRef[] list;
            lock (observers) list = observers.ToArray();
            foreach (IDeviceObserverRef observer in list)
            {
                observer.UpdateDeviceInfo(code, drive, label);
            }
        }
    }
}
