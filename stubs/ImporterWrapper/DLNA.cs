// Stand-in for the maker's ImporterWrapper assembly: the DLNA media-server client. See README, "Stubs".
// A media server is another machine's program and is not rebuilt. The folder named by the environment
// variable IMPORTER_DLNA_SERVER stands for one media server: its "video" and "picture" subfolders are the
// server's two roots, their subfolders the containers, the photo and video files in them the items (a
// video's thumbnail is the .jpg of the same name beside it). Without the variable no server is found.
// Replies come on worker threads through the one attached IDLNACallbackRef.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ImporterWrapper
{
    public enum folderType { Video, Photo }

    public enum serverStatus { SERVER_STATUS_CLOSED, SERVER_STATUS_DISCONNECT, SERVER_STATUS_PROTECTED }

    public enum serverStatusEffect { }

    /// <summary>What the DLNA engine tells the window that is attached to it.</summary>
    public interface IDLNACallbackRef
    {
        void OnContentChange(UPDATEINFOTYPE errorcode, uint num, uint percent, uint remainTime, int totalpercent);
        void OnContentChange(UPDATEINFOTYPE errorcode, int index, string thumbnailPath);
        void OnContentChange(serverStatus errorcode, uint num, uint percent);
        void OnContentChange(serverStatusEffect errorcode, string name);
        void OnContentChange(UPDATEINFOTYPE errorcode, ArrayList fileInfo);
        void OnContentChange(stopProgram errorCode);
        void OnContentChange(UPDATEINFOTYPE errorcode, uint Remaintime);
        void OnContentChange(serverNotify errorcode);
        void OnContentChange(UPDATEINFOTYPE errorcode, ValueType[] svrList);
        void OnContentChange(UPDATEINFOTYPE errorcode, string[,] folderList);
    }

    /// <summary>A media server found on the network.</summary>
    public struct serverProp
    {
        public string serverID;
        public string serverName;
        public string svrActiveStatus;
        public string mediaServerStatus;
    }

    /// <summary>A server that came ("1") or went ("2").</summary>
    public struct serverNotify
    {
        public string changeType;
        public string subRootID;
        public string svrType;
        public string svrName;
    }

    /// <summary>An entry of a container: a sub-container (objectSpecID) or an item.</summary>
    public struct fileProp
    {
        public string objectSpecID;
        public string objectName;
        public string objID;
        public string Format;
        public string size;
        public string Duration;
        public string referenceDateTime;
        public string fileName;
        public string passwordProtection;
        public string StartDateTime;
        public string EndDateTime;
        public string StartMargin;
        public string StopMargin;
        public string parentFolder;
        public int index;
    }

    /// <summary>An item to download.</summary>
    public struct propertyDL
    {
        public string fileName;
        public string URL;
        public string ObjectID;
        public string pszPassword;
        public ulong size;
        public bool fWriteOnce;
        public string StartDateTime;
        public string StartMargin;
        public string StopMargin;
        public string EndDateTime;
        public string referenceDateTime;
        public string DestinationPath;
    }

    /// <summary>The DLNA engine over the server folder (see the top of this file).</summary>
    public class CDLNAImporterWrapper
    {
        private const string SERVER_SETTING = "IMPORTER_DLNA_SERVER";
        private const string VIDEO_CONTAINER = "303", PHOTO_CONTAINER = "203";
        private const int THUMBNAIL_WIDTH = 160;
        /// <summary>Least time between two progress reports of one item, as a network download gives.</summary>
        private const int REPORT_INTERVAL = 250;

        /// <summary>Item format codes by extension; codes below 768 are photos.</summary>
        private static readonly Dictionary<string, int> formats = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", 512 }, { ".jpeg", 512 }, { ".gif", 513 }, { ".bmp", 514 }, { ".png", 515 }, { ".tif", 516 }, { ".tiff", 516 },
            { ".mpg", 769 }, { ".mpeg", 769 }, { ".m2ts", 770 }, { ".mts", 770 }, { ".mp4", 771 }, { ".avi", 772 }, { ".wmv", 773 }
        };

        private volatile IDLNACallbackRef sink;
        private string serverFolder;
        private readonly string thumbnailFolder = Path.Combine(Path.GetTempPath(), "ImporterDLNA");
        /// <summary>Whether the window was told the server is there (1), is not (0), or nothing yet (-1).</summary>
        private int announced = -1;
        private readonly object serverLock = new object();
        private int request;
        private volatile bool stopThreads, cancel;
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private Thread download;
        private readonly List<string> written = new List<string>();

        public bool Initialize()
        {
            serverFolder = Environment.GetEnvironmentVariable(SERVER_SETTING);
            serverFolder = string.IsNullOrEmpty(serverFolder) ? null : Path.GetFullPath(serverFolder);
            stopThreads = false;
            if (serverFolder != null)
            {
                Start(Watch);
            }
            return true;
        }

        public void UnInitialize()
        {
            stopThreads = true;
            SetCancel(true);
            sink = null;
            try
            {
                Directory.Delete(thumbnailFolder, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The stand-in has no power handling.</summary>
        public void SetFlags(powerStatus status)
        {
        }

        public void SetStopThreadFlag(bool flag)
        {
            stopThreads = flag;
        }

        public void AttachNotify(IDLNACallbackRef callback)
        {
            sink = callback;
        }

        public void DetachNotify()
        {
            sink = null;
        }

        /// <summary>Replies with the server list (ALLCONTENTLOADED) or that no server was found (NOCONTENTLOADED).</summary>
        public bool GetServer()
        {
            Interlocked.Increment(ref request);
            Start(() =>
            {
                // The reply goes to the window attached next, as a search on the network outlasts
                // the moment the window re-attaches after a lost server.
                while (sink == null && !stopThreads)
                {
                    Thread.Sleep(50);
                }
                bool found;
                lock (serverLock)
                {
                    found = ServerActive();
                    announced = found ? 1 : 0;
                }
                if (found)
                {
                    serverProp server = new serverProp();
                    server.serverID = serverFolder;
                    server.serverName = Path.GetFileName(serverFolder.TrimEnd(Path.DirectorySeparatorChar));
                    server.svrActiveStatus = "Active";
                    server.mediaServerStatus = "Other";
                    sink?.OnContentChange(UPDATEINFOTYPE.ALLCONTENTLOADED, new ValueType[] { server });
                }
                else
                {
                    sink?.OnContentChange(UPDATEINFOTYPE.NOCONTENTLOADED, new ValueType[0]);
                }
            });
            return true;
        }

        public bool GetActiveServer(string serverID)
        {
            return serverID == serverFolder && ServerActive();
        }

        /// <summary>Replies with the containers of the server's video or picture root: rows of ID and name.</summary>
        public bool GetFolderByServerID(string serverID, folderType type)
        {
            int mine = Interlocked.Increment(ref request);
            Start(() =>
            {
                string root = Path.Combine(serverID, type == folderType.Video ? "video" : "picture");
                string[] folders = new string[0];
                try
                {
                    folders = serverID == serverFolder ? Directory.GetDirectories(root) : folders;
                }
                catch (Exception)
                {
                }
                Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
                string[,] list = new string[folders.Length, 2];
                for (int i = 0; i < folders.Length; i++)
                {
                    list[i, 0] = folders[i];
                    list[i, 1] = Path.GetFileName(folders[i]);
                }
                if (mine == request)
                {
                    sink?.OnContentChange(folders.Length > 0 ? UPDATEINFOTYPE.ALLCONTENTLOADED : UPDATEINFOTYPE.NOCONTENTLOADED, list);
                }
            });
            return true;
        }

        /// <summary>Replies with the sub-containers and the photo or video items of a container.</summary>
        public bool onGetFileByFolderID(string folderID, folderType type)
        {
            int mine = Interlocked.Increment(ref request);
            Start(() =>
            {
                ArrayList list = new ArrayList();
                try
                {
                    DirectoryInfo folder = new DirectoryInfo(folderID);
                    foreach (DirectoryInfo sub in folder.GetDirectories())
                    {
                        fileProp container = new fileProp();
                        container.objectSpecID = type == folderType.Video ? VIDEO_CONTAINER : PHOTO_CONTAINER;
                        container.objectName = sub.Name;
                        container.objID = sub.FullName;
                        list.Add(container);
                    }
                    foreach (FileInfo file in folder.GetFiles())
                    {
                        int format;
                        if (!formats.TryGetValue(file.Extension, out format) || (format < 768) != (type == folderType.Photo))
                        {
                            continue;
                        }
                        fileProp item = new fileProp();
                        item.objectName = file.Name;
                        item.objID = file.FullName;
                        item.fileName = file.FullName;
                        item.Format = format.ToString();
                        item.size = file.Length.ToString();
                        item.referenceDateTime = file.LastWriteTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                        list.Add(item);
                    }
                }
                catch (Exception)
                {
                    list.Clear();
                }
                if (mine == request)
                {
                    sink?.OnContentChange(list.Count > 0 ? UPDATEINFOTYPE.ALLCONTENTLOADED : UPDATEINFOTYPE.NOCONTENTLOADED, list);
                }
            });
            return Directory.Exists(folderID);
        }

        public void LoadThumbnailFromPhoto(ArrayList files)
        {
            LoadThumbnails(files, false);
        }

        public void LoadThumbnailFromVideo(ArrayList files)
        {
            LoadThumbnails(files, true);
        }

        /// <summary>Starts copying the items into their destination folder.</summary>
        public bool DownLoad(ArrayList items, ulong totalSize, string destinationPath)
        {
            lock (written)
            {
                written.Clear();
            }
            running.Set();
            download = new Thread(() => Copy(items, totalSize)) { IsBackground = true };
            download.Start();
            return true;
        }

        public void SetPlayPause(bool pause)
        {
            if (pause)
            {
                running.Reset();
            }
            else
            {
                running.Set();
            }
        }

        public void SetCancel(bool flag)
        {
            cancel = flag;
            if (flag)
            {
                running.Set();
            }
        }

        /// <summary>Removes the files this download wrote.</summary>
        public bool DeleteFile()
        {
            download?.Join(10000);
            lock (written)
            {
                foreach (string path in written)
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
                written.Clear();
            }
            return true;
        }

        private bool ServerActive()
        {
            return serverFolder != null && Directory.Exists(serverFolder);
        }

        private static void Start(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        /// <summary>Tells the window when the server folder goes or comes back; during a download the copy reports it.</summary>
        private void Watch()
        {
            while (!stopThreads)
            {
                Thread.Sleep(1000);
                serverNotify notice = new serverNotify();
                lock (serverLock)
                {
                    int now = ServerActive() ? 1 : 0;
                    if (announced == -1 || announced == now || (download != null && download.IsAlive))
                    {
                        continue;
                    }
                    announced = now;
                    notice.changeType = now == 1 ? "1" : "2";
                }
                notice.subRootID = serverFolder;
                notice.svrType = "Other";
                notice.svrName = Path.GetFileName(serverFolder.TrimEnd(Path.DirectorySeparatorChar));
                sink?.OnContentChange(notice);
            }
        }

        /// <summary>Replies per row with a thumbnail file (empty when there is none), then ALLCONTENTLOADED.</summary>
        private void LoadThumbnails(ArrayList files, bool video)
        {
            int mine = request;
            Start(() =>
            {
                foreach (fileProp file in files)
                {
                    if (stopThreads || mine != request)
                    {
                        return;
                    }
                    string source = video ? Path.ChangeExtension(file.fileName, ".jpg") : file.fileName;
                    string thumbnail = Path.Combine(thumbnailFolder, file.parentFolder ?? "", file.objectName);
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(thumbnail));
                        using (Image image = Image.FromFile(source))
                        {
                            int width = Math.Min(THUMBNAIL_WIDTH, image.Width);
                            using (Bitmap small = new Bitmap(image, width, Math.Max(1, image.Height * width / image.Width)))
                            {
                                small.Save(thumbnail, ImageFormat.Jpeg);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        thumbnail = "";
                    }
                    sink?.OnContentChange(UPDATEINFOTYPE.ONERECONTENTLOADED, file.index, thumbnail);
                }
                if (mine == request)
                {
                    sink?.OnContentChange(UPDATEINFOTYPE.ALLCONTENTLOADED, (uint)0);
                }
            });
        }

        /// <summary>The download: each item to DestinationPath\fileName, with progress, until done, cancelled or failed.</summary>
        private void Copy(ArrayList items, ulong total)
        {
            DateTime start = DateTime.Now;
            ulong done = 0;
            byte[] buffer = new byte[1 << 20];
            for (int i = 0; i < items.Count; i++)
            {
                propertyDL item = (propertyDL)items[i];
                uint num = (uint)(i + 1);
                string target = null;
                bool whole = false;
                try
                {
                    if (!ServerActive())
                    {
                        Lost(serverStatus.SERVER_STATUS_DISCONNECT, num);
                        return;
                    }
                    if (!File.Exists(item.URL))
                    {
                        Lost(serverStatus.SERVER_STATUS_PROTECTED, num);
                        return;
                    }
                    if (!Directory.Exists(item.DestinationPath))
                    {
                        Report(UPDATEINFOTYPE.PASS_NO_DESTINATION, num);
                        return;
                    }
                    string path = Path.Combine(item.DestinationPath, item.fileName);
                    using (FileStream source = new FileStream(item.URL, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (FileStream destination = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        target = path;
                        lock (written)
                        {
                            written.Add(path);
                        }
                        long copied = 0;
                        int read = -1;
                        DateTime reported = DateTime.MinValue;
                        while (read != 0)
                        {
                            // The window redraws the item on every report; reports are spaced out.
                            if ((DateTime.Now - reported).TotalMilliseconds >= REPORT_INTERVAL)
                            {
                                reported = DateTime.Now;
                                uint percent = source.Length > 0 ? (uint)(copied * 100 / source.Length) : 0;
                                double seconds = (DateTime.Now - start).TotalSeconds;
                                uint remain = done > 0 && total > done ? (uint)(seconds * (total - done) / done) : 0;
                                int totalPercent = total > 0 ? (int)(Math.Min(done, total) * 100 / total) : (int)(i * 100 / items.Count);
                                sink?.OnContentChange(UPDATEINFOTYPE.PASS_UPDATE_INFO, num, percent, remain, totalPercent);
                            }
                            running.WaitOne();
                            if (cancel || stopThreads)
                            {
                                return;
                            }
                            if (!ServerActive())
                            {
                                Lost(serverStatus.SERVER_STATUS_DISCONNECT, num);
                                return;
                            }
                            read = source.Read(buffer, 0, buffer.Length);
                            destination.Write(buffer, 0, read);
                            copied += read;
                            done += (ulong)read;
                        }
                        whole = true;
                    }
                    sink?.OnContentChange(UPDATEINFOTYPE.PASS_UPDATE_IMAGE_INFO, num, 100, 0, 0);
                }
                catch (PathTooLongException)
                {
                    Report(UPDATEINFOTYPE.PASS_TOO_LONG_FILE_NAME, num);
                    return;
                }
                catch (UnauthorizedAccessException)
                {
                    Report(UPDATEINFOTYPE.PASS_NAS_READ_ONLY, num);
                    return;
                }
                catch (IOException e) when (WriteErrors.IsDiskFull(e))
                {
                    Report(UPDATEINFOTYPE.PASS_DOWNLOAD_DISKFULL, num);
                    return;
                }
                catch (Exception)
                {
                    if (!ServerActive())
                    {
                        Lost(serverStatus.SERVER_STATUS_DISCONNECT, num);
                        return;
                    }
                    Report(UPDATEINFOTYPE.PASS_DOWNLOAD_ERROR, num);
                }
                finally
                {
                    // A file that was not copied whole is not kept.
                    if (!whole && target != null)
                    {
                        lock (written)
                        {
                            written.Remove(target);
                        }
                        try
                        {
                            File.Delete(target);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            if (!cancel)
            {
                sink?.OnContentChange(UPDATEINFOTYPE.PASS_DOWNLOAD_COMPLETE, (uint)items.Count, 100, 0, 100);
            }
        }

        private void Report(UPDATEINFOTYPE error, uint num)
        {
            if (!cancel)
            {
                sink?.OnContentChange(error, num, 0, 0, 0);
            }
        }

        private void Lost(serverStatus status, uint num)
        {
            if (!cancel)
            {
                sink?.OnContentChange(status, num, 0);
            }
        }
    }
}
