/*
 * A static logging helper that the decoder calls with status and error text; WriteOne appends a
 * line to a file as UTF-8 and swallows any exception.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace START_MU
{
    internal static class LiveDebugLog
    {
        private static readonly object Sync = new object();

        public static void Write(string message)
        {
        }

        private static void WriteOne(string file, string line)
        {
            try
            {
                File.AppendAllText(file, line, Encoding.UTF8);
            }
            catch
            {
            }
        }
    }
}
