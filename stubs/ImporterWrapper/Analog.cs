// Stand-in for the maker's ImporterWrapper assembly: the analog capture device. See README, "Stubs".
// No capture card is driven: the file named by the environment variable IMPORTER_ANALOG_SOURCE stands
// for the signal on every input. Without it the device lists no input. A capture copies that file,
// over and over, at the chosen bit rate into a new file named by the time.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ImporterWrapper
{
    /// <summary>The answer of QueryCanCapturing.</summary>
    public enum ErrorCode
    {
        ERROR_IMPORTER_SUCCESS, ERROR_IMPORTER_INSUFFICIENT_RESERVED_DISK, ERROR_IMPORTER_TUNER_IN_USE,
        ERROR_IMPORTER_VIDEO_QUALITY_NOT_SET
    }

    /// <summary>An input terminal of the device.</summary>
    public struct videoInput
    {
        public string Name;
        public int iIndex;
    }

    /// <summary>What the analog engine reports to its window; it may call from any thread.</summary>
    public interface IAnalogCallbackRef
    {
        void CapturingCompleted();
        void WritingTickTime(uint tickTime);
        void NotifyAnalogCapturingScheduled();
        void NotifyAnalogCapturingExistMceUIExe();
        void NotifyAnalogCapturingDiskIsFull();
        void NotifyCapturingFailed(int errorcode);
        void NotifyCopyProtectChanged(bool bChange);
        void NotifyTunerReleased();
        void NotifyStopProgram(stopProgram method);
        void NotifyNASReadOnly();
    }

    /// <summary>
    /// The analog capture engine. Captures run on a worker thread, which reports the elapsed time about
    /// every second and calls CapturingCompleted after every stop. StopCapturing only asks the worker to
    /// stop, so the window may call it from inside a callback.
    /// </summary>
    public class CAnalogDeviceImporterWrapper
    {
        private const string SourceVariable = "IMPORTER_ANALOG_SOURCE";

        private static readonly string[] InputNames = { "VIDEO INPUT", "S VIDEO INPUT" };
        private static readonly uint[] BitRates = { 8000000, 6000000, 4000000 };

        private IAnalogCallbackRef callback;
        private string source;
        private uint bitRate;
        private string folder;
        private string savePath;
        // Set when the current capture stops; each capture has its own.
        private ManualResetEvent stopped;

        public void InitializeAnalogDevice(IAnalogCallbackRef callback)
        {
            this.callback = callback;
            source = Environment.GetEnvironmentVariable(SourceVariable);
            bitRate = BitRates[0];
        }

        public void UninitializeAnalogDevice()
        {
            callback = null;
            StopCapturing();
            source = null;
        }

        public void QueryInputResult(ArrayList result)
        {
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
            {
                return;
            }
            for (int i = 0; i < InputNames.Length; i++)
            {
                result.Add(new videoInput { Name = InputNames[i], iIndex = i });
            }
        }

        public void QueryCapturingBitRates(ArrayList bitRates)
        {
            bitRates.AddRange(BitRates);
        }

        /// <summary>
        /// Whether a capture of the given minutes fits on the disk of the folder last set, at the
        /// quality last set.
        /// </summary>
        public ErrorCode QueryCanCapturing(uint minutes)
        {
            if (bitRate == 0)
            {
                return ErrorCode.ERROR_IMPORTER_VIDEO_QUALITY_NOT_SET;
            }
            ulong free, total, totalFree;
            if (folder != null && GetDiskFreeSpaceEx(folder, out free, out total, out totalFree)
                && free < bitRate / 8UL * 60 * minutes)
            {
                return ErrorCode.ERROR_IMPORTER_INSUFFICIENT_RESERVED_DISK;
            }
            return ErrorCode.ERROR_IMPORTER_SUCCESS;
        }

        /// <summary>The stand-in's signal is held by no one, so there is nothing to take or release.</summary>
        public void SetFlags(powerStatus flag) { }

        public void SelectInput(uint index)
        {
            if (index >= InputNames.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        public void SetCapturingQualityByBitRate(uint bitRate)
        {
            this.bitRate = bitRate;
        }

        public void SetFilePath(string folderPath)
        {
            folder = folderPath;
        }

        /// <summary>
        /// Creates the file and starts writing it on a worker thread; GetSavePathName names it from now on.
        /// The capture stops by itself after the given minutes.
        /// </summary>
        public void StartCapturing(uint minutes)
        {
            FileStream signal = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(source));
            FileStream output;
            try
            {
                output = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Read);
            }
            catch
            {
                signal.Dispose();
                throw;
            }
            savePath = path;
            ManualResetEvent stop = new ManualResetEvent(false);
            stopped = stop;
            long length = minutes * 60000L;
            uint rate = bitRate;
            Thread worker = new Thread(() => Capture(signal, output, stop, length, rate));
            worker.IsBackground = true;
            worker.Start();
        }

        public void GetSavePathName(ref string fileName)
        {
            fileName = savePath;
        }

        /// <summary>The capture volume (0 is muted) last put; no sound is played.</summary>
        public int Volume { get; private set; }

        public void PutVolume(int volume)
        {
            Volume = volume;
        }

        /// <summary>Asks the capture to stop and returns at once; the worker then calls CapturingCompleted.</summary>
        public void StopCapturing()
        {
            ManualResetEvent stop = stopped;
            if (stop != null)
            {
                stop.Set();
            }
        }

        /// <summary>The stand-in keeps no recording schedule, so there is no reservation check to stop.</summary>
        public void StopReserveChecker() { }

        public bool IsAnalogCapturing()
        {
            ManualResetEvent stop = stopped;
            return stop != null && !stop.WaitOne(0);
        }

        /// <summary>
        /// The worker: at each whole second it writes the bytes due for the time elapsed at the bit rate
        /// (the signal repeats from its start) and reports the elapsed milliseconds.
        /// </summary>
        private void Capture(FileStream signal, FileStream output, ManualResetEvent stop, long length, uint rate)
        {
            Action<IAnalogCallbackRef> failure = null;
            Stopwatch clock = Stopwatch.StartNew();
            byte[] buffer = new byte[65536];
            long written = 0;
            try
            {
                using (signal)
                using (output)
                {
                    while (!stop.WaitOne((int)(1000 - clock.ElapsedMilliseconds % 1000)))
                    {
                        long elapsed = Math.Min(clock.ElapsedMilliseconds, length);
                        for (long due = elapsed * rate / 8000; written < due && signal.Length > 0; )
                        {
                            int read = signal.Read(buffer, 0, (int)Math.Min(buffer.Length, due - written));
                            if (read == 0)
                            {
                                signal.Position = 0;
                                continue;
                            }
                            output.Write(buffer, 0, read);
                            written += read;
                        }
                        Notify(c => c.WritingTickTime((uint)elapsed));
                        if (elapsed >= length)
                        {
                            break;
                        }
                    }
                }
            }
            catch (IOException e) when (WriteErrors.IsDiskFull(e))
            {
                failure = c => c.NotifyAnalogCapturingDiskIsFull();
            }
            catch (Exception)
            {
                failure = c => c.NotifyCapturingFailed(1);
            }
            stop.Set();
            try
            {
                if (failure != null)
                {
                    Notify(failure);
                }
                Notify(c => c.CapturingCompleted());
            }
            catch
            {
                // The window is gone; no one is left to tell.
            }
        }

        private void Notify(Action<IAnalogCallbackRef> call)
        {
            IAnalogCallbackRef target = callback;
            if (target != null)
            {
                call(target);
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetDiskFreeSpaceEx(string directory, out ulong freeBytesAvailable,
            out ulong totalBytes, out ulong totalFreeBytes);
    }
}
