// Stand-in for the maker's ImporterWrapper assembly (device engines): the values and classes that
// several importer windows share. See README, "Stubs".
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace ImporterWrapper
{
    /// <summary>What the windows tell an engine about their state, and what they tell each other.</summary>
    public enum powerStatus
    {
        WORKING, PLAYING, CLOSING, Displaying, noImport, powerLimit, POWER_UI, POWER_OBSERVER,
        PLAY_MODE, NOTHING_MODE, CAPTURE_MODE, powerStatus_Acquire, powerStatus_Disacquire
    }

    /// <summary>Why an engine asks the window to stop.</summary>
    public enum stopProgram
    {
        stopProgram_All, stopProgram_Current, currentPwroff, systemPwroff, MORECHARGE, MORESWITCH,
        OTHER_PROGRAM_START, OTHER_PROGRAM_END
    }

    /// <summary>Kinds of notice the memory-card and DLNA engines send.</summary>
    public enum UPDATEINFOTYPE
    {
        ATTATCHOBSERVER, UPDATEMEDIADRIVELIST, ONSTATUS_ADDITEM, ONSTATUS_PROGRESS, ONSTATUS_STOP,
        UD_FILE_REMOVE, UD_CLOSE_PROGRESS, TASKENDED, CHECKFOLDERSTATUS, CHECKSERVERSTATUS,
        SERVERSEARCHINGEND, ALLCONTENTLOADED, ONERECONTENTLOADED, NOCONTENTLOADED,
        PASS_UPDATE_INFO, PASS_UPDATE_IMAGE_INFO, PASS_DOWNLOAD_COMPLETE, PASS_DOWNLOAD_DISKFULL,
        PASS_DOWNLOAD_ERROR, PASS_NAS_READ_ONLY, PASS_NO_DESTINATION, PASS_TOO_LONG_FILE_NAME
    }

    /// <summary>The result or error that goes with a notice.</summary>
    public enum ERRORTYPE
    {
        COMPLETED, INITIALIZED, WARNING, FAILED, PROGRESS_INFO, ENDOF_COPY, SUCCESSED_FILLING_ADDITEM,
        THUMBNAIL_TAKING_NULL, ERROR_EXCEPTION, ERROR_LONGFILENAME, ERROR_NOSPACE, ERROR_NOTFOUND,
        ER_REMOVED_END, FILE_CREATING_TROUBLE, HARDWARE_TROUBLE, BACKUP_SOFTWARE_FINISHED,
        BACKUP_SOFTWARE_TRUBLE
    }

    /// <summary>Errors the engines meet while writing.</summary>
    internal static class WriteErrors
    {
        private const int ERROR_HANDLE_DISK_FULL = 39, ERROR_DISK_FULL = 112;

        /// <summary>True when the destination disk is full.</summary>
        public static bool IsDiskFull(Exception e)
        {
            int code = e.HResult & 0xFFFF;
            return e is System.IO.IOException && (code == ERROR_DISK_FULL || code == ERROR_HANDLE_DISK_FULL);
        }
    }

    /// <summary>A file an engine has copied: where it went and its times.</summary>
    public class CopyFileInfo
    {
        public string filePath;
        public string destPath;
        public DateTime? fileCreateTime;
        public DateTime? lastModifyTime;
    }

    /// <summary>Volume changes made on the preview, reported to the window.</summary>
    public interface IVolumeCallback
    {
        void OnNotifyVolumeStatus(bool IsMute);
        void OnNotifyVolumeChange(int volume);
    }

    /// <summary>The preview's volume; the stand-in keeps it.</summary>
    public class VolumeControl
    {
        public int Volume { get; private set; } = 100;
        public bool IsMute { get; private set; }

        public void SetVolume(int volume) { Volume = volume; }

        public void SetMute(bool mute) { IsMute = mute; }
    }

    /// <summary>
    /// Stand-in for the engines' video renderer window: a plain child window at the given place.
    /// No picture is drawn; the volume control keeps its values.
    /// </summary>
    public class CPreviewHwndHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000, WS_CLIPSIBLINGS = 0x04000000;
        private readonly int x, y, width, height;
        private object managedClass;
        private IVolumeCallback volumeCallback;

        public CPreviewHwndHost(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public VolumeControl pVolumeControl { get; } = new VolumeControl();

        public bool IsDVD { get; private set; }

        public bool IsIlink { get; private set; }

        public void SetDVDFlags(bool flag) { IsDVD = flag; }

        public void SetIlinkFlag(bool flag) { IsIlink = flag; }

        public void SetManagedClass(IDiscImporterWrapper importer) { managedClass = importer; }

        public void SetManagedClass(CAnalogDeviceImporterWrapper importer) { managedClass = importer; }

        public void SetManagedClass(CILinkImporterWrapper importer) { managedClass = importer; }

        public void SetWindowToHandler() { }

        public void SetVolumnCallback(IVolumeCallback callback) { volumeCallback = callback; }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            IntPtr hwnd = CreateWindowEx(0, "static", "", WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS,
                0, 0, width, height, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
