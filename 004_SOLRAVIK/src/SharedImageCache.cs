using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SOLRAVIK
{
    /// <summary>
    /// Downloads each image URL once and hands the image to controls on their UI thread. An empty
    /// URL or a failed download leaves the control as it is.
    /// </summary>
    internal static class SharedImageCache
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private static readonly ConcurrentDictionary<string, Task<Image>> Images = new ConcurrentDictionary<string, Task<Image>>(StringComparer.OrdinalIgnoreCase);

        public static void LoadPictureBox(PictureBox pictureBox, string url)
        {
            LoadControlImage(pictureBox, url, image => pictureBox.Image = image);
        }

        public static async void LoadControlImage(Control control, string url, Action<Image> apply)
        {
            if (control == null || apply == null || string.IsNullOrWhiteSpace(url)) return;
            Image image = await Images.GetOrAdd(url.Trim(), Download).ConfigureAwait(false);
            if (image == null) Images.TryRemove(url.Trim(), out _);
            if (image == null || control.IsDisposed) return;
            try
            {
                if (control.InvokeRequired) control.BeginInvoke((Action)(() => { if (!control.IsDisposed) apply(image); }));
                else apply(image);
            }
            catch (InvalidOperationException)
            {
                // The control's handle is gone; nothing to show it in.
            }
        }

        private static async Task<Image> Download(string url)
        {
            try
            {
                byte[] data = await Client.GetByteArrayAsync(url).ConfigureAwait(false);
                using (var stream = new MemoryStream(data))
                using (Image image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
            catch
            {
                return null;
            }
        }
    }
}
