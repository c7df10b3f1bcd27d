using System.Diagnostics;
using System.Windows.Forms;

namespace SOLRAVIK
{
    /// <summary>
    /// Timings of the shop and account pages, written to Logs\performance.log. Paints are logged
    /// only when one takes a frame (16 ms) or longer.
    /// </summary>
    internal static class PerformanceLog
    {
        private const long SlowPaintMs = 16;

        public static Stopwatch StartTimer()
        {
            return Stopwatch.StartNew();
        }

        public static void Write(string message)
        {
            SolravikLog.Append(Application.StartupPath, "performance.log", message);
        }

        public static void RecordPaint(string name, long elapsedMs)
        {
            if (elapsedMs >= SlowPaintMs)
                Write("event=paint name=" + name + " elapsed_ms=" + elapsedMs);
        }

        /// <summary>
        /// The control and everything below it.
        /// </summary>
        public static int CountControls(Control control)
        {
            if (control == null) return 0;
            int count = 1;
            foreach (Control child in control.Controls) count += CountControls(child);
            return count;
        }
    }
}
