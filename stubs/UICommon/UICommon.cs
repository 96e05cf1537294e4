// Stand-in for the maker's UICommon assembly. See README, "Stubs".
// The shared UI library: message boxes, window helpers over user32, system information, string
// lookup, file and disk helpers, the guest hand-off file map and the browser (PMB) hand-off.
// The program sees one library under two namespace names: most members as OnimushaUICommon,
// Localize as UICommon.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Xml;

namespace OnimushaUICommon
{
    /// <summary>Message boxes over WPF's MessageBox, owned by the window set in Win32Window.</summary>
    public static class MessageBox
    {
        public static System.Windows.Forms.IWin32Window Win32Window { get; set; }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // The owner is used only while it is shown and on this thread.
            Window owner = null;
            if (Win32Window != null)
            {
                HwndSource source = HwndSource.FromHwnd(Win32Window.Handle);
                owner = source == null ? null : source.RootVisual as Window;
            }
            if (owner != null && owner.CheckAccess() && owner.IsVisible)
            {
                return System.Windows.MessageBox.Show(owner, text, caption, button, image);
            }
            return System.Windows.MessageBox.Show(text, caption, button, image);
        }
    }

    /// <summary>Window helpers over user32.</summary>
    public static class WindowManager
    {
        public const int WM_COPYDATA = 0x004A;
        public const int ShowNormal = 1;
        public const int Minimize = 6;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindWindowW")]
        private static extern IntPtr FindWindowNative(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static int FindWindow(string lpClassName, string lpWindowName)
        {
            return FindWindowNative(lpClassName, lpWindowName).ToInt32();
        }

        /// <summary>Windows Forms visual styles (and high-contrast colours) for the WinForms parts.</summary>
        public static void RunWinFormEnviron()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
        }
    }

    /// <summary>Brings a window (restored if minimised) to the front.</summary>
    public class CActivateWindow
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        public void ActiveFrontWindow(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            if (IsIconic(hWnd))
            {
                WindowManager.ShowWindow(hWnd, SW_RESTORE);
            }
            // A process that is not in the foreground (as when a second launch asks this one to come
            // forward) may take the foreground only while its input is attached to the foreground thread.
            uint foreThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint thisThread = GetCurrentThreadId();
            bool attached = foreThread != 0 && foreThread != thisThread && AttachThreadInput(thisThread, foreThread, true);
            WindowManager.SetForegroundWindow(hWnd);
            if (attached)
            {
                AttachThreadInput(thisThread, foreThread, false);
            }
        }
    }

    /// <summary>The system's DPI and the primary screen's size in pixels.</summary>
    public static class SystemInfo
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        public static int GetSystemDPI()
        {
            // A process reads the real DPI and screen size only once it is DPI aware. The program asks
            // before its first window, that is before WPF makes the process DPI aware.
            SetProcessDPIAware();
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)g.DpiX;
            }
        }

        public static int GetWindowScreenWidth()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
        }

        public static int GetWindowScreenHeight()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
        }
    }

    /// <summary>The process error mode: no system boxes for critical errors or missing media.</summary>
    public static class SystemMessage
    {
        private const uint SEM_FAILCRITICALERRORS = 0x0001;
        private const uint SEM_NOOPENFILEERRORBOX = 0x8000;

        [DllImport("kernel32.dll")]
        private static extern uint SetErrorMode(uint uMode);

        public static void setErrorMode()
        {
            SetErrorMode(SEM_FAILCRITICALERRORS | SEM_NOOPENFILEERRORBOX);
        }
    }

    /// <summary>
    /// The guest hand-off: the first instance's message window handle, kept in a named shared
    /// memory map so that a second launch can find it.
    /// </summary>
    public static class CFileMapWrapper
    {
        private const string MAP_NAME = "Local\\ImporterMessageWindow";
        private static MemoryMappedFile map = null;

        public static bool IsFileMapExist()
        {
            try
            {
                using (MemoryMappedFile.OpenExisting(MAP_NAME))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static int GetFileMapContent()
        {
            using (MemoryMappedFile existing = MemoryMappedFile.OpenExisting(MAP_NAME))
            using (MemoryMappedViewAccessor view = existing.CreateViewAccessor(0, sizeof(int)))
            {
                return view.ReadInt32(0);
            }
        }

        public static void SetFileMapContent(int hwnd)
        {
            Release();
            map = MemoryMappedFile.CreateNew(MAP_NAME, sizeof(int));
            using (MemoryMappedViewAccessor view = map.CreateViewAccessor(0, sizeof(int)))
            {
                view.Write(0, hwnd);
            }
        }

        public static void Release()
        {
            if (map != null)
            {
                map.Dispose();
                map = null;
            }
        }
    }

    /// <summary>
    /// Who started the importer. The program names two launches twice: a launch on its own is set as
    /// IMPORTER and tested as Stand_Alone; the browser (PMB) launch is set as PMB and tested as
    /// ParseXml, ImporterPlusExporter and ByExpExe. Each pair is one value.
    /// </summary>
    public enum ImporterStarupOperator
    {
        Stand_Alone, IMPORTER = Stand_Alone, TEMUJIN, POOLBAR, OMAKASE, PMB,
        ParseXml = PMB, ImporterPlusExporter = PMB, ByExpExe = PMB
    }

    /// <summary>Who started the importer, shared by all windows.</summary>
    public static class ImporterStartupor
    {
        public static ImporterStarupOperator ImporterOperator { get; set; }

        /// <summary>True while the named event "VCImporter" is set: the program sets it when copying
        /// starts (Util.WriteStartImportInfo) and resets it when the progress window ends.</summary>
        public static bool IsImporting
        {
            get
            {
                if (!System.Threading.EventWaitHandle.TryOpenExisting("VCImporter", out var importing))
                    return false;
                using (importing) return importing.WaitOne(0);
            }
        }
    }

    /// <summary>One imported file, for the hand-off to the browser.</summary>
    public class ImportFileInfo
    {
        public string Name { get; set; }
        public string ImportDirPath { get; set; }
        public string Tittle { get; set; }
        public DateTime DateTimeCreated { get; set; }
        public DateTime DateTimeModified { get; set; }
        public DateTime DateTimeOriginal { get; set; }
    }

    /// <summary>The files imported in this session.</summary>
    public class ImportArray
    {
        private static ImportArray instance = new ImportArray();
        private readonly List<ImportFileInfo> itemList = new List<ImportFileInfo>();

        public static ImportArray GetInstance()
        {
            return instance;
        }

        public List<ImportFileInfo> ItemList
        {
            get { return itemList; }
        }

        public void AddItemList(ImportFileInfo info)
        {
            itemList.Add(info);
        }
    }

    /// <summary>Writes the imported items (ImportArray) as XML for the browser.</summary>
    public class PMBXmlCreater
    {
        public static PMBXmlCreater CreateInstance()
        {
            return new PMBXmlCreater();
        }

        public void WriteOutputFile(string sourceApp, string xmlPath)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(xmlPath, settings))
            {
                writer.WriteStartElement("importList");
                writer.WriteAttributeString("sourceApp", sourceApp);
                foreach (ImportFileInfo info in ImportArray.GetInstance().ItemList)
                {
                    writer.WriteStartElement("item");
                    writer.WriteAttributeString("path", info.Name);
                    writer.WriteAttributeString("folder", info.ImportDirPath);
                    writer.WriteAttributeString("title", info.Tittle ?? "");
                    writer.WriteAttributeString("created", XmlConvert.ToString(info.DateTimeCreated, XmlDateTimeSerializationMode.Local));
                    writer.WriteAttributeString("modified", XmlConvert.ToString(info.DateTimeModified, XmlDateTimeSerializationMode.Local));
                    writer.WriteAttributeString("original", XmlConvert.ToString(info.DateTimeOriginal, XmlDateTimeSerializationMode.Local));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>The browser's path, from the setting IMPORTER_BROWSER_PATH.</summary>
    public static class PMBOptions
    {
        public static void GetAppPath(ref string path)
        {
            path = Environment.GetEnvironmentVariable("IMPORTER_BROWSER_PATH") ?? "";
        }
    }

    /// <summary>Reads a recorded date/time text ("yyyy:MM:dd HH:mm:ss" as in EXIF, or any date text).</summary>
    public static class DateTimeConvertor
    {
        public static bool DateTimeFromString(string s, ref DateTime result)
        {
            return DateTime.TryParseExact(s, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(s, out result);
        }
    }

    /// <summary>Path of a help file beside the program: &lt;name&gt;.htm.</summary>
    public static class HelpLoader
    {
        public static string GetHelpPath(string helpName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, helpName + ".htm");
        }
    }

    /// <summary>Path of the copyright file beside the program.</summary>
    public static class CurrentCultureManager
    {
        public static string GetCopyrightFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Copyright.txt");
        }
    }

    /// <summary>Folder and disk queries over System.IO.</summary>
    public static class DiskInfoManager
    {
        public static bool PathExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        public static bool IsUNCPath(string path)
        {
            return !string.IsNullOrEmpty(path) && (path.StartsWith(@"\\") || path.StartsWith("//"));
        }

        /// <summary>True when a file cannot be created in the folder; a folder not there yet is not read-only.</summary>
        public static bool IsNASReadOnly(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }
            string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (IOException)
            {
                return true;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetDiskFreeSpaceExW")]
        private static extern bool GetDiskFreeSpaceExNative(string lpDirectoryName, out long lpFreeBytesAvailable,
            out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);

        public static bool GetDiskFreeSpaceEx(string path, out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes)
        {
            return GetDiskFreeSpaceExNative(path, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);
        }
    }

    /// <summary>Path helpers.</summary>
    public static class FileOperation
    {
        /// <summary>Number of levels in a path: "C:\a\b" is 3.</summary>
        public static int FolderLevel(string path)
        {
            return path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    /// <summary>Strings from StringTables\Importer*.resources beside the program.</summary>
    public class StringLoader
    {
        private readonly ResourceManager resourceManager = ResourceManager.CreateFileBasedResourceManager(
            "Importer", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StringTables"), null);

        public string GetString(string key)
        {
            return resourceManager.GetString(key, UICommon.Localize.GetCultureInfo());
        }
    }
}

namespace UICommon
{
    /// <summary>The user interface culture.</summary>
    public static class Localize
    {
        public static CultureInfo GetCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
