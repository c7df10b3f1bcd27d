/*
 * Feeds H.264 data to an external ffmpeg process and returns decoded frames as raw RGB565
 * little-endian pixels. Push writes each chunk to ffmpeg's stdin under a lock. It starts the
 * process on first use, after the process exits, or when the frame size changes. A background
 * thread reads stdout in fixed blocks of width*height*2 bytes and passes a copy of each block to
 * onFrame, while a second thread copies stderr lines to the debug log. Push and both threads share
 * the process, width, height and running fields; DisposeProcess ends the current process and
 * clears it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace START_MU
{
    internal sealed class H264LiveDecoder : IDisposable
    {
        /// <summary>
        /// Receives each decoded frame with its width and height; it is called on the read thread,
        /// not the caller's thread.
        /// </summary>
        private readonly Action<byte[], int, int> onFrame;
        private readonly Action<string> onError;
        private readonly object writeLock = new object();
        private Process process;
        private Thread readThread;
        private Thread errorThread;
        /// <summary>
        /// Size the current process was started for; ReadLoop's block size depends on it, so a
        /// different size in Push restarts ffmpeg.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Read by both loops on their own threads; volatile so that DisposeProcess clearing it is
        /// seen there.
        /// </summary>
        private volatile bool running;
        /// <summary>
        /// Counters for the once-per-second rate log; the timestamps below start at MinValue to
        /// mean that no window has begun yet.
        /// </summary>
        private int inputFrames;
        private long inputBytes;
        private int outputFrames;
        private DateTime inputStatAt = DateTime.MinValue;
        private DateTime outputStatAt = DateTime.MinValue;

        public H264LiveDecoder(Action<byte[], int, int> onFrame, Action<string> onError)
        {
            this.onFrame = onFrame;
            this.onError = onError;
        }

        /// <summary>
        /// True when ffmpeg.exe exists next to the application or in a PATH directory.
        /// </summary>
        public static bool IsAvailable()
        {
            return !String.IsNullOrWhiteSpace(FindFfmpeg());
        }

        /// <summary>
        /// Returns false for empty data, a non-positive size, a failed start or a failed write, and
        /// true once the whole chunk is written and flushed.
        /// </summary>
        public bool Push(byte[] h264, int frameWidth, int frameHeight)
        {
            if (h264 == null || h264.Length == 0 || frameWidth <= 0 || frameHeight <= 0)
            {
                return false;
            }
            // Example: after pushes at 640x480, a push at 1280x720 disposes the running process
            // and starts a new one, because its reader sized its buffer for 640*480*2 = 614400
            // bytes.
            if (process == null || process.HasExited || width != frameWidth || height != frameHeight)
            {
                DisposeProcess();
                if (!Start(frameWidth, frameHeight))
                {
                    return false;
                }
            }
            try
            {
                lock (writeLock)
                {
                    process.StandardInput.BaseStream.Write(h264, 0, h264.Length);
                    // Flushing hands the chunk to ffmpeg at once instead of waiting for the stream
                    // buffer to fill.
                    process.StandardInput.BaseStream.Flush();
                }
                StatInput(h264.Length, frameWidth, frameHeight);
                return true;
            }
            catch (Exception ex)
            {
                LiveDebugLog.Write("DECODER WRITE ERROR: " + ex.Message);
                if (onError != null)
                {
                    onError(ex.Message);
                }
                // After a failed write the pipe cannot be reused, so the process is dropped and
                // the next Push starts a fresh one.
                DisposeProcess();
                return false;
            }
        }

        /// <summary>
        /// Records the size, sets running, launches ffmpeg with all three standard streams
        /// redirected and starts both reader threads; returns false when ffmpeg.exe cannot be
        /// found.
        /// </summary>
        private bool Start(int frameWidth, int frameHeight)
        {
            var ffmpeg = FindFfmpeg();
            if (String.IsNullOrWhiteSpace(ffmpeg))
            {
                LiveDebugLog.Write("DECODER START FAIL: missing ffmpeg");
                if (onError != null)
                {
                    onError("Missing ffmpeg.exe for H.264 live decode.");
                }
                return false;
            }
            width = frameWidth;
            height = frameHeight;
            running = true;
            process = new Process();
            process.StartInfo.FileName = ffmpeg;
            // ffmpeg reads an H.264 elementary stream from stdin with minimal probing and
            // buffering, drops audio, subtitle and data streams, and writes rgb565le frames to
            // stdout with no container.
            process.StartInfo.Arguments = "-loglevel error -fflags nobuffer -flags low_delay -probesize 32 -analyzeduration 0 -f h264 -i pipe:0 -an -sn -dn -threads 1 -fflags nobuffer -flags low_delay -f rawvideo -pix_fmt rgb565le pipe:1";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            LiveDebugLog.Write("DECODER START ffmpeg=" + ffmpeg + " size=" + width + "x" + height);
            // The threads start only after width, height and process are set, because ReadLoop
            // copies them once on entry.
            readThread = new Thread(ReadLoop);
            readThread.IsBackground = true;
            readThread.Start();
            errorThread = new Thread(ErrorLoop);
            errorThread.IsBackground = true;
            errorThread.Start();
            return true;
        }

        /// <summary>
        /// Snapshots the process and size, so a restart at a new size cannot change this loop's
        /// block size. The loop stops when running is cleared, the process is replaced or exits, or
        /// stdout reaches its end.
        /// </summary>
        private void ReadLoop()
        {
            var proc = process;
            var frameWidth = width;
            var frameHeight = height;
            // RGB565 uses two bytes per pixel; for example, 640x480 gives 614400 bytes per frame.
            var frameSize = frameWidth * frameHeight * 2;
            var buffer = new byte[frameSize];
            var stream = proc.StandardOutput.BaseStream;
            while (running && proc == process && !proc.HasExited)
            {
                var offset = 0;
                try
                {
                    // A single Read may return only part of a frame, so reads accumulate until a
                    // full frame is present.
                    while (offset < frameSize)
                    {
                        var read = stream.Read(buffer, offset, frameSize - offset);
                        if (read <= 0)
                        {
                            return;
                        }
                        offset += read;
                    }
                    // The frame is copied out because buffer is reused by the next read, so the
                    // callback may keep the array.
                    var frame = new byte[frameSize];
                    Buffer.BlockCopy(buffer, 0, frame, 0, frameSize);
                    StatOutput(frameSize);
                    // The proc == process check suppresses frames from a process that has already
                    // been replaced.
                    if (onFrame != null && proc == process)
                    {
                        onFrame(frame, frameWidth, frameHeight);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from a replaced or disposed process are not reported.
                    if (proc == process)
                    {
                        LiveDebugLog.Write("DECODER READ ERROR: " + ex.Message);
                        if (onError != null)
                        {
                            try
                            {
                                onError(ex.Message);
                            }
                            catch
                            {
                            }
                        }
                    }
                    try
                    {
                        // The output is no longer drained, so the process is ended and the next
                        // Push starts a new one.
                        if (!proc.HasExited)
                        {
                            proc.Kill();
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads stderr line by line and logs each non-blank line, so ffmpeg's error pipe keeps
        /// being drained; it reads the process field directly instead of a snapshot.
        /// </summary>
        private void ErrorLoop()
        {
            try
            {
                while (running && process != null && !process.HasExited)
                {
                    var line = process.StandardError.ReadLine();
                    if (line == null)
                    {
                        return;
                    }
                    if (!String.IsNullOrWhiteSpace(line))
                    {
                        LiveDebugLog.Write("DECODER STDERR: " + line);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts pushes and bytes and logs them once at least one second has passed since the
        /// window began, then resets the counts; for example, 30 pushes within a second log fps=30.
        /// </summary>
        private void StatInput(int bytes, int frameWidth, int frameHeight)
        {
            var now = DateTime.Now;
            if (inputStatAt == DateTime.MinValue)
            {
                inputStatAt = now;
            }
            inputFrames++;
            inputBytes += bytes;
            if ((now - inputStatAt).TotalSeconds >= 1.0)
            {
                LiveDebugLog.Write(String.Format("DECODER IN fps={0} bytes={1} size={2}x{3}", inputFrames, inputBytes, frameWidth, frameHeight));
                inputFrames = 0;
                inputBytes = 0;
                inputStatAt = now;
            }
        }

        /// <summary>
        /// Uses the same windowed counting for decoded frames, but bytes is the size of the latest
        /// frame, not a total.
        /// </summary>
        private void StatOutput(int bytes)
        {
            var now = DateTime.Now;
            if (outputStatAt == DateTime.MinValue)
            {
                outputStatAt = now;
            }
            outputFrames++;
            if ((now - outputStatAt).TotalSeconds >= 1.0)
            {
                LiveDebugLog.Write(String.Format("DECODER OUT fps={0} bytesPerFrame={1} size={2}x{3}", outputFrames, bytes, width, height));
                outputFrames = 0;
                outputStatAt = now;
            }
        }

        /// <summary>
        /// Prefers ffmpeg.exe in the application directory, then tries each semicolon-separated
        /// PATH entry in order and skips entries that make path building throw; returns an empty
        /// string if none exists.
        /// </summary>
        private static string FindFfmpeg()
        {
            var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
            if (File.Exists(local))
            {
                return local;
            }
            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(';'))
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(dir))
                    {
                        continue;
                    }
                    var candidate = Path.Combine(dir.Trim(), "ffmpeg.exe");
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
                catch
                {
                }
            }
            return "";
        }

        public void Dispose()
        {
            DisposeProcess();
        }

        /// <summary>
        /// Clears running first so the loops stop, closes stdin to signal end of input, then kills
        /// the process if it is running and disposes it. Each step catches its own exception so the
        /// remaining steps still run; with no process, it only logs and clears the flag.
        /// </summary>
        private void DisposeProcess()
        {
            running = false;
            LiveDebugLog.Write("DECODER STOP");
            try
            {
                if (process != null && process.StandardInput != null)
                {
                    process.StandardInput.Close();
                }
            }
            catch
            {
            }
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
            }
            catch
            {
            }
            try
            {
                if (process != null)
                {
                    process.Dispose();
                }
            }
            catch
            {
            }
            // A null process makes the next Push start a new one and tells the old read loop,
            // through proc == process, that it is stale.
            process = null;
        }
    }
}
