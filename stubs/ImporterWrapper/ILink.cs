// Stand-in for the maker's ImporterWrapper assembly: the i.LINK (IEEE 1394) tape camcorder. A camcorder is a
// device and is not rebuilt: the file named by the environment variable IMPORTER_ILINK_TAPE stands for the tape
// in a DV camcorder in VTR mode. Without the variable there is no device; when the file is missing the
// camcorder has no tape. The transport moves a position on that file in real time; a capture copies its bytes
// from that position into a new file in the capture folder. No picture or sound is played. See README, "Stubs".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ImporterWrapper
{
    /// <summary>What the transport is doing, as the window asks for it.</summary>
    public enum videoDeviceState
    {
        CAMCORDER_IN_STOP, CAMCORDER_IN_PLAY, CAMCORDER_IN_RECORD, CAMCORDER_IN_RECORD_PAUSE, CAMCORDER_IN_ERROR
    }

    /// <summary>The HDV recording mode of the tape; HDV_NONE for a DV tape.</summary>
    public enum videoDeviceHdvMode { HDV_NONE, HDV_18M_INTERLACE, HDV_18M_PROGRESIVE }

    public enum camcorderMode { CAMCORDER_IN_VTR }

    /// <summary>What the engine tells the window, always from its own thread.</summary>
    public interface ILinkCallbackRef
    {
        void DeviceStateChanged(int devicestate);

        void onCloseCaptureFileComplete(CopyFileInfo info);
    }

    /// <summary>
    /// The tape camcorder on i.LINK. Transport and capture calls come from the window's thread; a worker
    /// thread moves the tape every 100 ms, copies what a capture has passed and sends the reports.
    /// </summary>
    public class CILinkImporterWrapper : IDisposable
    {
        // DV 525/60: one frame is 120000 bytes; the timecode counts 30 frames a second.
        private const int FRAME_BYTES = 120000;
        private const int FRAMES_PER_SECOND = 30;
        private const int TICK = 100;
        private const uint DV_DEVICE = 0x22;    // neither MicroMV (0x42) nor HDV (0x32)

        // The transport states and the device codes the window reads.
        private const int STATE_PLAY = 1, STATE_PAUSE = 2, STATE_STOP = 3, STATE_FAST_REVERSE = 6,
            STATE_FAST_FORWARD = 7, STATE_SLOW_FORWARD = 9, STATE_SLOW_REVERSE = 11, STATE_STEP_FORWARD = 12,
            STATE_STEP_REVERSE = 13;
        private const int CAPTURE_SUCCESSED = 260, ERROR_DISK_FULL = 264, ERROR_UNKNOWN = 272,
            ERROR_VIDEO_STREAM_STOPPED = 275, CAMMODE_VTR = 288, TAPE_EXSIT = 291, TAPE_NOT_EXSIT = 292,
            ERROR_FOLDER_READ_ONLY = 0x400, ERROR_DESTINATION_LOST = 0x401;

        private readonly object gate = new object();
        private readonly Queue<object> reports = new Queue<object>();
        private readonly AutoResetEvent tapeHandled = new AutoResetEvent(false);
        private readonly byte[] buffer = new byte[64 * 1024];
        private ILinkCallbackRef notify;
        private ManualResetEvent stopping;
        private Thread worker;
        private FileStream tape;
        private long position;              // tape position in bytes
        private int state = STATE_STOP;     // transport state code
        private int speed;                  // frames a second, negative in reverse
        private string folder;
        private FileStream output;          // the capture file while capturing
        private long captured;              // tape position copied up to
        private long captureEnd;            // a timed capture stops here
        private bool captureStopsTape;      // timed and automatic captures stop the tape when they end

        public void AttachNotify(ILinkCallbackRef callback)
        {
            lock (gate) { notify = callback; }
        }

        public void DetachNotify()
        {
            lock (gate) { notify = null; }
        }

        /// <summary>
        /// False when no tape stand-in is set. Otherwise the worker starts and reports the tape (or its
        /// absence), then VTR mode. It may be called again; the device is then set up anew.
        /// </summary>
        public bool InitializeVideoDevice()
        {
            string path = Environment.GetEnvironmentVariable("IMPORTER_ILINK_TAPE");
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            UninitializeVideoDevice();
            tape = File.Exists(path) ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : null;
            stopping = new ManualResetEvent(false);
            worker = new Thread(Run);
            worker.IsBackground = true;
            worker.Start(stopping);
            return true;
        }

        public void UninitializeVideoDevice()
        {
            if (worker == null)
            {
                return;
            }
            stopping.Set();
            worker.Join();
            worker = null;
            lock (gate)
            {
                if (output != null)
                {
                    output.Dispose();
                    output = null;
                }
                if (tape != null)
                {
                    tape.Dispose();
                    tape = null;
                }
                reports.Clear();
            }
        }

        public void Destroy()
        {
            UninitializeVideoDevice();
        }

        public void Dispose()
        {
            UninitializeVideoDevice();
        }

        public uint GetVideoDeviceCapabilities()
        {
            return DV_DEVICE;
        }

        /// <summary>The window asks for this while it handles the tape report; VTR mode follows then.</summary>
        public videoDeviceHdvMode GetHdvMode()
        {
            tapeHandled.Set();
            return videoDeviceHdvMode.HDV_NONE;
        }

        public camcorderMode GetCamcorderMode()
        {
            return camcorderMode.CAMCORDER_IN_VTR;
        }

        public videoDeviceState GetDeviceState()
        {
            lock (gate)
            {
                return state == STATE_STOP ? videoDeviceState.CAMCORDER_IN_STOP : videoDeviceState.CAMCORDER_IN_PLAY;
            }
        }

        /// <summary>The tape position as hours:minutes:seconds:frames; empty without a tape.</summary>
        public void GetTimecode(ref string timecode)
        {
            lock (gate)
            {
                if (tape == null)
                {
                    timecode = "";
                    return;
                }
                long frame = position / FRAME_BYTES;
                long second = frame / FRAMES_PER_SECOND;
                timecode = string.Format("{0:00}:{1:00}:{2:00}:{3:00}",
                    second / 3600, second / 60 % 60, second % 60, frame % FRAMES_PER_SECOND);
            }
        }

        /// <summary>The stand-in plays no sound.</summary>
        public void SetPreviewVolume(uint volume)
        {
        }

        /// <summary>What the window is doing, for the real engine's power handling; the stand-in has none.</summary>
        public void SetFlags(powerStatus status)
        {
        }

        public void Play() { Move(STATE_PLAY, FRAMES_PER_SECOND); }

        public void Pause() { Move(STATE_PAUSE, 0); }

        public void Stop() { Move(STATE_STOP, 0); }

        public void FastForward() { Move(STATE_FAST_FORWARD, 10 * FRAMES_PER_SECOND); }

        public void FastReverse() { Move(STATE_FAST_REVERSE, -10 * FRAMES_PER_SECOND); }

        public void SlowForward() { Move(STATE_SLOW_FORWARD, FRAMES_PER_SECOND / 5); }

        public void SlowReverse() { Move(STATE_SLOW_REVERSE, -FRAMES_PER_SECOND / 5); }

        public void StepForward() { StepFrame(STATE_STEP_FORWARD, 1); }

        public void StepReverse() { StepFrame(STATE_STEP_REVERSE, -1); }

        public void SetCapturingFolder(string capturingFolder)
        {
            lock (gate) { folder = capturingFolder; }
        }

        /// <summary>Plays the tape and captures until StopCapturing or the tape's end.</summary>
        public void StartCapturing()
        {
            BeginCapture(false, long.MaxValue, false);
        }

        /// <summary>Plays the tape and captures for the minutes, then stops the tape.</summary>
        public void StartBatchCapturing(uint minutes)
        {
            BeginCapture(false, minutes * 60L * FRAMES_PER_SECOND * FRAME_BYTES, true);
        }

        /// <summary>Plays the tape, from its head if asked, and captures to its end.</summary>
        public void StartAutoCapturing(bool captureFromHead)
        {
            BeginCapture(captureFromHead, long.MaxValue, true);
        }

        public void StopCapturing()
        {
            lock (gate)
            {
                if (output != null && CopyTo(position))
                {
                    EndCapture(CAPTURE_SUCCESSED);
                }
            }
        }

        private void Move(int code, int framesPerSecond)
        {
            lock (gate) { SetState(code, framesPerSecond); }
        }

        private void StepFrame(int code, int frames)
        {
            lock (gate)
            {
                position = Math.Max(0, Math.Min(tape.Length, position + frames * FRAME_BYTES));
                SetState(code, 0);
            }
        }

        private void SetState(int code, int framesPerSecond)
        {
            state = code;
            speed = framesPerSecond;
            reports.Enqueue(code);
        }

        /// <summary>The capture file is named by the start time and keeps the tape file's extension.</summary>
        private void BeginCapture(bool fromHead, long length, bool stopsTape)
        {
            lock (gate)
            {
                if (tape == null || output != null)
                {
                    return;
                }
                if (fromHead)
                {
                    position = 0;
                }
                string name = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                string extension = Path.GetExtension(tape.Name);
                string path = name + extension;
                for (int n = 2; File.Exists(path); n++)
                {
                    path = name + "_" + n + extension;
                }
                try
                {
                    output = new FileStream(path, FileMode.CreateNew, FileAccess.Write);
                }
                catch (Exception e)
                {
                    reports.Enqueue(ErrorCode(e));
                    return;
                }
                captured = position;
                captureEnd = length == long.MaxValue ? length : position + length;
                captureStopsTape = stopsTape;
                SetState(STATE_PLAY, FRAMES_PER_SECOND);
            }
        }

        /// <summary>Copies the tape from where the capture is up to the given position.</summary>
        private bool CopyTo(long to)
        {
            try
            {
                tape.Position = captured;
                while (captured < to)
                {
                    int read = tape.Read(buffer, 0, (int)Math.Min(buffer.Length, to - captured));
                    if (read == 0)
                    {
                        break;
                    }
                    output.Write(buffer, 0, read);
                    captured += read;
                }
                return true;
            }
            catch (Exception e)
            {
                EndCapture(ErrorCode(e));
                return false;
            }
        }

        /// <summary>Closes the capture file, reports it, then reports how the capture ended.</summary>
        private void EndCapture(int code)
        {
            string path = output.Name;
            try
            {
                output.Dispose();
            }
            catch (IOException)
            {
                // the last bytes did not fit on a full disk; the file is closed all the same
            }
            output = null;
            CopyFileInfo info = new CopyFileInfo();
            info.filePath = path;
            info.fileCreateTime = File.GetLastWriteTime(tape.Name);
            reports.Enqueue(info);
            if (captureStopsTape && state != STATE_STOP)
            {
                SetState(STATE_STOP, 0);
            }
            reports.Enqueue(code);
        }

        private static int ErrorCode(Exception e)
        {
            if (e is UnauthorizedAccessException)
            {
                return ERROR_FOLDER_READ_ONLY;
            }
            if (e is DirectoryNotFoundException)
            {
                return ERROR_DESTINATION_LOST;
            }
            return WriteErrors.IsDiskFull(e) ? ERROR_DISK_FULL : ERROR_UNKNOWN;
        }

        /// <summary>
        /// The worker: reports the tape, waits until the window has handled that (VTR mode is dropped
        /// before), reports VTR mode, then moves the tape and feeds the capture every tick.
        /// </summary>
        private void Run(object stop)
        {
            WaitHandle stopped = (WaitHandle)stop;
            tapeHandled.Reset();
            lock (gate) { reports.Enqueue(tape != null ? TAPE_EXSIT : TAPE_NOT_EXSIT); }
            Report();
            if (tape == null || WaitHandle.WaitAny(new WaitHandle[] { stopped, tapeHandled }) == 0)
            {
                return;
            }
            lock (gate) { reports.Enqueue(CAMMODE_VTR); }
            Report();
            Stopwatch clock = Stopwatch.StartNew();
            while (!stopped.WaitOne(TICK))
            {
                double seconds = clock.Elapsed.TotalSeconds;
                clock.Restart();
                lock (gate)
                {
                    Advance(seconds);
                }
                Report();
            }
        }

        private void Advance(double seconds)
        {
            if (speed != 0)
            {
                position = Math.Max(0, Math.Min(tape.Length, position + (long)(speed * seconds * FRAME_BYTES)));
                if (position == (speed > 0 ? tape.Length : 0))
                {
                    SetState(STATE_STOP, 0);
                }
            }
            if (output == null || !CopyTo(Math.Min(position, captureEnd)))
            {
                return;
            }
            if (captured >= captureEnd)
            {
                EndCapture(CAPTURE_SUCCESSED);
            }
            else if (state == STATE_STOP)
            {
                EndCapture(ERROR_VIDEO_STREAM_STOPPED);
            }
        }

        /// <summary>Sends what is queued, outside the lock, on the worker thread.</summary>
        private void Report()
        {
            while (true)
            {
                object report;
                ILinkCallbackRef callback;
                lock (gate)
                {
                    if (reports.Count == 0)
                    {
                        return;
                    }
                    report = reports.Dequeue();
                    callback = notify;
                }
                if (callback == null)
                {
                    continue;
                }
                if (report is CopyFileInfo)
                {
                    callback.onCloseCaptureFileComplete((CopyFileInfo)report);
                }
                else
                {
                    callback.DeviceStateChanged((int)report);
                }
            }
        }
    }
}
