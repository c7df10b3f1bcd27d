using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherRuntime472
{
    /// <summary>
    /// A video or animated GIF element of the design, played by a MediaElement with the element's
    /// loop, mute, speed and opacity. The chroma-key shader the editor previews with is not in
    /// this source, so the media plays without keying.
    /// </summary>
    internal sealed class ChromaKeyVideoControl : Border
    {
        private readonly MediaElement media = new MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            Stretch = Stretch.Fill
        };
        private bool loop;

        public ChromaKeyVideoControl()
        {
            Child = media;
            media.MediaEnded += (s, e) =>
            {
                if (!loop) return;
                media.Position = TimeSpan.Zero;
                media.Play();
            };
        }

        public void Apply(ElementData item, string path)
        {
            loop = item.MediaLoop;
            media.IsMuted = item.MediaMuted;
            media.Opacity = item.MediaOpacity <= 0 ? 1 : Math.Min(1, item.MediaOpacity);
            media.SpeedRatio = item.MediaSpeedRatio <= 0 ? 1 : item.MediaSpeedRatio;
            if (string.IsNullOrWhiteSpace(path)) return;
            media.Source = new Uri(path, UriKind.Absolute);
            media.Play();
        }

        /// <summary>
        /// While the window is dragged the video is drawn from a cached bitmap.
        /// </summary>
        public void SetInteractivePerformanceMode(bool enabled)
        {
            CacheMode = enabled ? new BitmapCache() : null;
        }

        public void Stop()
        {
            media.Stop();
            media.Close();
        }
    }
}
